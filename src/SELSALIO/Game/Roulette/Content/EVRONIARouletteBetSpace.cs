/*
 * One clickable bet position on the roulette table: it turns clicks into add or delete turns,
 * highlights covered numbers on hover and settles its own ChipStack when the wheel stops. create,
 * called after m_id is set, loads the position's cells and limits, hides the area's mesh and
 * creates the ChipStack next to it. On a wheel stop, flightOfChips checks the result against the
 * covered cells and either pays through the stack with a 36 / cells multiplier or sends the pile
 * to the casino. Clicks pass seating, mode, minimum, maximum and balance checks before a turn
 * message is sent; chips are drawn later, through addStakeForMyPlace or addStakeForOtherPlace.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Roulette.Convention;

namespace SELSALIO.Game.Roulette.Content
{
    public class EVRONIARouletteBetSpace : EVRONIAObject
    {
        /// <summary>
        /// Numbers covered by this position; create replaces them from m_position.m_cells.
        /// </summary>
        [HideInInspector]
        public int[] winningNumbers = new int[1] { 1 };

        [HideInInspector]
        public ChipStack m_chipStack;

        protected GameObject chipStackGameObject;

        protected GameObject m_marker;

        /// <summary>
        /// Shared by all bet spaces: each winning space takes the next value as its order, which
        /// ChipStack uses to spread landing points.
        /// </summary>
        public static int m_countWinStack;

        protected VELDETORoulette m_model;
        protected EVRONIARoulette m_view;
        protected VELDETORouletteDescription m_desc;
        protected VELDETORoulettePosition m_position;

        public int m_id = 0; // в диапазоне 1..

        public void create(EVRONIARoulette view, VELDETORoulette model)
        {
            m_view = view;
            m_model = model;
            m_desc = m_model.m_desc;
            // m_id must be set before create, since it selects the description entry that supplies
            // cells, min and max.
            m_position = m_desc.position(m_id);
            winningNumbers = m_position.m_cells.ToArray();
            if (GetComponent<MeshRenderer>())
                GetComponent<MeshRenderer>().enabled = false;
            //fly chips

            chipStackGameObject = Instantiate(EVRONIARoulettePrefabs.chipStack);

            // The stack is a sibling at the same position, not a child, so it is retired
            // explicitly in onRetire.
            chipStackGameObject.transform.position = transform.position;
            chipStackGameObject.transform.parent = transform.parent;

            m_chipStack = chipStackGameObject.GetComponent<ChipStack>();
            m_chipStack.initStack(m_model, m_id);

            eventSign("/event/roulette/change/state", onChangeState);
            eventSign("/event/roulette/wheel/stop", onWheelStop);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/roulette/change/state", onChangeState);
            eventUnsign("/event/roulette/wheel/stop", onWheelStop);
            m_chipStack.retire(true);
            base.onRetire();
        }

        protected void onChangeState(LGEvent e = null)
        {
            // The hover highlight is dropped once betting stops.
            if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop && GetComponent<MeshRenderer>() != null)
            {
                GetComponent<MeshRenderer>().enabled = false;
            }
        }

        protected void onWheelStop(LGEvent e)
        {
            flightOfChips(m_model.m_numberLastOnRoulette);
        }

        public int flightOfChips(int numberOnRoulette)
        {
            // Integer 36 divided by the number of covered numbers: 1 gives 36, 2 give 18, 3 give
            // 12, 4 give 9, 6 give 6, 12 give 3, 18 give 2.
            int multiplier = 36 / winningNumbers.Length;
            bool win = false;
            foreach (int i in winningNumbers)
            {
                if (i == numberOnRoulette)
                {
                    win = true;
                    break;
                }
            }
            int chipsNum = 0;
            if (win == true)
            {
                // The first winning space gets index 0, the second 1, and so on.
                EVRONIARouletteBetSpace.m_countWinStack++;
                chipsNum = m_chipStack.multiplyAndWinToPlayers(multiplier, EVRONIARouletteBetSpace.m_countWinStack - 1);
            }
            else
            {
                m_chipStack.flyToCasino();
                chipsNum = 0;
            }
            return chipsNum;
        }

        public void OnMouseEnter()
        {
            // No hover in delete mode over a position without own chips, or when the model refuses
            // the current action.
            if (m_model.m_isDelPosition && m_chipStack.getValueMy() == 0)
                return;

            if (m_model.m_isDelPosition && m_model.isActionDel(true) == false)
                return;

            if (m_model.m_isDelPosition == false && m_model.isActionAdd(true) == false)
                return;

            highlightPosition(true);
        }

        protected void highlightPosition(bool h = true)
        {
            if (GetComponent<MeshRenderer>() != null)
                GetComponent<MeshRenderer>().enabled = h;
            for (int i = 0; i < m_position.m_cells.Count; i++)
            {
                int n = m_position.m_cells[i];
                // Cell 37 lights the same table space as 0; spaces is offset by one, so cell 5
                // maps to spaces[6], and both 0 and 37 map to spaces[1].
                if (n == 37)
                    n = 0;
                if (EVRONIARoulettePrefabs.spaces[n + 1].GetComponent<MeshRenderer>() != null)
                    EVRONIARoulettePrefabs.spaces[n + 1].GetComponent<MeshRenderer>().enabled = h;
            }
        }

        public void OnMouseExit()
        {
            highlightPosition(false);
        }

        public void OnMouseDown()
        {
            // On non-PC builds a click is ignored while the chat modal is open; a player without a
            // place id above 0 cannot bet.
            if (!LGApplication.app().isPc() && LGApplication.app().modalmanager().isModal(typeof(EVRONIAGameChatModal)))
                return;

            if (m_model.placeMy() == null || m_model.placeMy().m_id <= 0)
                return;

            int myPlaceId = m_model.placeMy().m_id;

            if (m_model.m_isDelPosition)
            {
                if (m_model.isActionDel(true) == false)
                    return;

                if (m_chipStack.getValueMy() == 0)
                    return;

                // The delete turn names the full own value here as "id:value", so the whole own
                // stake on this position is withdrawn.
                LGData delTurn = LGData.lgData("turn");
                delTurn.attrAddInt("place", myPlaceId);
                delTurn.attrAddStr("action", "del");
                delTurn.attrAddStr("stakes", m_id + ":" + m_chipStack.getValueMy());
                eventSend("/event/roulette/turn/send", delTurn, 0);
                m_model.actionDelDetach(); // прямо синхронно
                return;
            }

            // add
            if (m_model.isActionAdd(true) == false)
                return;

            VELDETORouletteCoin selectedValue = m_model.coinCurrent();
            Debug.LogWarning("EVRONIARouletteBetSpace::OnMouseDown id=" + m_id + " selectedValue=" + selectedValue.m_price);

            long balance = LGApplication.app().session().balance();

            // min
            int bet = m_model.m_convention.m_bet;
            // The coin price is compared with the position minimum in coin units; the tip shows
            // min × bet.
            if (selectedValue.m_price < m_position.m_min)
            { // минимум
                EVRONIARouletteMinMaxTip modal = m_view.modalCreate(EVRONIARoulettePrefabs.modalMinMaxTip, this, true) as EVRONIARouletteMinMaxTip;
                modal.showModal(0.01f, 3);
                modal.setTextMin(m_position.m_min * bet);
                return;
            }

            // max
            int value = selectedValue.m_price;
            // Over the maximum the tip is still shown, and the stake is cut to what remains: with
            // max 100, own 90 and coin 25, the turn sends 10; already at max, nothing is sent.
            if (m_chipStack.getValueMy() + selectedValue.m_price > m_position.m_max)
            {
                EVRONIARouletteMinMaxTip modal = m_view.modalCreate(EVRONIARoulettePrefabs.modalMinMaxTip, this, true) as EVRONIARouletteMinMaxTip;
                modal.showModal(0.01f, 3);
                modal.setTextMax(m_position.m_max * bet);

                if (m_chipStack.getValueMy() == m_position.m_max)
                    return;

                value = m_position.m_max - m_chipStack.getValueMy();
            }

            //  balance
            if (balance < value * m_model.m_convention.m_bet)
            { // нет средств
                EVRONIARouletteMinMaxTip modal = m_view.modalCreate(EVRONIARoulettePrefabs.modalMinMaxTip, this, true) as EVRONIARouletteMinMaxTip;
                modal.showModal(0.01f, 3);
                modal.setTextNoMoney();
                return;
            }

            // Reaching this point means value passed min, max and balance (value × bet ≤ balance);
            // the highlight stays on until addStakeForMyPlace clears it.
            highlightPosition(true);

            LGData t = LGData.lgData("turn");
            t.attrAddInt("place", myPlaceId);
            t.attrAddStr("action", "add");
            t.attrAddStr("stakes", m_id + ":" + value);
            eventSend("/event/roulette/turn/send", t, 0);
            m_model.actionAddDetach(); // прямо синхронно
        }

        // service
        public void addStakeForOtherPlace()
        {
            // Another player's stake changed here, so the whole pile is rebuilt, with other
            // players' chips first and own chips on top.
            AudioManager.getInstance().PlayChip();
            m_chipStack.setValueAll();
        }

        public void addStakeForMyPlace()
        {
            // Redraws only own chips, stacking them on the other-chip count left by the last full
            // redraw, then drops the hover highlight.
            AudioManager.getInstance().PlayChip();
            m_chipStack.setValueMy();
            highlightPosition(false);
        }

        /// <summary>
        /// Same pivot-preserving resize as ChipStack.setSize.
        /// </summary>
        protected void setSize(RectTransform trans, Vector2 newSize)
        {
            Vector2 oldSize = trans.rect.size;
            Vector2 deltaSize = newSize - oldSize;
            trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
            trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
        }

        protected void setWidth(RectTransform trans, float newSize)
        {
            setSize(trans, new Vector2(newSize, trans.rect.size.y));
        }
    }
}
