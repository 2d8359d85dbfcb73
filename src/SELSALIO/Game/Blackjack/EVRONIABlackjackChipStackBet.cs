/*
 * Shows one seat's stake as a stack of chip objects and animates it at the end of a hand. setValue
 * rebuilds the stack from the seat's bet or from a given amount. The bet, state, hit, double and
 * win events redraw the stack, clear it or start a flight for the matching seat. Both flights end
 * in onFlyEnd, which clears the chips and returns the holder to the position recorded by the last
 * setValue.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Blackjack.Common;
using SELSALIO.Game.Blackjack.Convention;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackChipStackBet : EVRONIAObject
    {
        public int m_placeId;
        public EVRONIAObject m_dealer;
        /// <summary>
        /// The amount the stack shows: set by setValue, reset to 0 by clear, and doubled on a
        /// double down.
        /// </summary>
        private int m_value;

        private Vector3 m_initialPosition;
        private List<GameObject> m_chips;
        private Vector3 m_targetPosition;
        private VELDETOBlackjack m_model;

        /// <summary>
        /// True when the convention's m_hideBet is above zero; other players' chip labels are then
        /// left blank.
        /// </summary>
        private bool m_hideBet;

        /// <summary>
        /// Hidden in Awake and used only for its rect size, which every chip copies.
        /// </summary>
        private Image m_chipImage;

        private void Awake()
        {
            m_chipImage = GetComponent<UnityEngine.UI.Image>();
            m_chipImage.enabled = false;
         }

        protected override void onRetire()
        {
            // Drops any pending delayed clear or flyToDealer before the handlers are unsubscribed.
            CancelInvoke();

            eventUnsign("/event/Blackjack/bet/add", onBetAdd);
            eventUnsign("/event/Blackjack/bet/del", onBetDel);
            eventUnsign("/event/Blackjack/bet/clear", onBetClear);
            eventUnsign("/event/Blackjack/change/state", onChangeState);
            eventUnsign("/event/Blackjack/hit", onHit);
            eventUnsign("/event/Blackjack/double_down", onDoubleDown);
            eventUnsign("/event/Blackjack/show/win/place", onShowWinForPlace);
            base.onRetire();
        }

        protected override void onCreate()
        {
            base.onCreate();

            m_model = m_context as VELDETOBlackjack;

            var conv = m_model.m_convention as VELDETOBlackjackConvention;
            m_hideBet = false;
            if(conv != null)
            {
                if(conv.m_hideBet > 0)
                {
                    m_hideBet = true;
                }
            }

            m_chips = new List<GameObject>();

            m_initialPosition = transform.position;

            setValue(-1);
            
            eventSign("/event/Blackjack/bet/add", onBetAdd);
            eventSign("/event/Blackjack/bet/del", onBetDel);
            eventSign("/event/Blackjack/bet/clear", onBetClear);
            eventSign("/event/Blackjack/change/state", onChangeState);
            eventSign("/event/Blackjack/hit", onHit);
            eventSign("/event/Blackjack/double_down", onDoubleDown);
            eventSign("/event/Blackjack/show/win/place", onShowWinForPlace);

            CancelInvoke();
        }

        protected void onHit(LGEvent e)
        {
            int placeId = (int)e.m_data;
            if (m_placeId != placeId)
            {
                return;
            }

            VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;

            // Only the first value before '/' is tested; for 24/14 the 24 exceeds 21, so the stack
            // flies to the dealer.
            var weights = place.m_weights.Split('/');

            if (LGCommon.stringToInt(weights[0]) > 21)
            {
                flyToDealer();
            }
        }

        protected void onDoubleDown(LGEvent e)
        {
            int placeId = (int)e.m_data;
            if (m_placeId != placeId)
            {
                return;
            }

            VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;

            if (place.m_split)
            {
                // When split we do not control bets by client. Event bet/add controls.
                return;
            }

            // Doubles the amount shown rather than rereading the model; 50 becomes 100.
            setValue(m_value * 2);

            // Unlike onHit, this parses the whole weights text. The flight starts 0.6 s later by
            // name, so onRetire's CancelInvoke can drop it.
            if (LGCommon.stringToInt(place.m_weights) > 21)
            {
                Invoke("flyToDealer", 0.6f);
            }
        }

        /// <summary>
        /// Acts only in Finish and only for this seat. A positive win is redrawn and flown to the
        /// player, with the bet sound only when the win exceeds the stake: a stake of 100 with a
        /// win of 200 plays it, a win of 100 does not. Otherwise a staked seat flies to the dealer.
        /// </summary>
        protected void onShowWinForPlace(LGEvent e)
        {
            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }

            int placeId = (int)e.m_data;
            if (m_placeId != placeId)
            {
                return;
            }

            VELDETOBlackjackPlace place = m_model.placeById(m_placeId) as VELDETOBlackjackPlace;
            if (place.m_winBet > 0)
            {
                setValue(place.m_winBet);
                if (place.m_winBet > place.m_bet)
                {
                    AudioManager.instance().bet();
                }
                flyToMe();
            }
            else if (place.m_allBet > 0)
            {
                flyToDealer();
            }
        }

        public void clear(float delay)
        {
            Invoke("clear", delay);
        }

        /// <summary>
        /// Leaves the holder's position untouched; only the chips and m_value are reset.
        /// </summary>
        public void clear()
        {
            m_value = 0;

            if (m_chips != null)
            {
                foreach (var ob in m_chips)
                {
                    Destroy(ob);
                }
            }

            m_chips = new List<GameObject>();
        }

        public int getValue()
        {
            return m_value;
        }

        protected void onStakesDel(LGEvent e)
        {
            if ((int)e.m_data == m_placeId)
            {
                clear();
            }
        }

        protected void onBetAdd(LGEvent e)
        {
            int placeId = (int)e.m_data;
            if (m_placeId != placeId)
            {
                return;
            }

            setValue(-1);
        }

        protected void onBetDel(LGEvent e)
        {
            int placeId = (int)e.m_data;
            if (m_placeId != placeId)
            {
                return;
            }

            setValue(-1);
        }

        protected void onBetClear(LGEvent e)
        {
            int placeId = (int)e.m_data;
            if (m_placeId != placeId)
            {
                return;
            }

            clear();
        }

        /// <summary>
        /// Entering Bet empties the stack so the new round starts with no chips.
        /// </summary>
        protected void onChangeState(LGEvent e)
        {
            bringToFront();

            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                clear();
            }
        }

        /// <summary>
        /// Clears first, then uses the seat's bet, or the given value when it is 0 or more. With no
        /// seat found it stops after clearing, leaving m_value at 0. The current position becomes
        /// the one onFlyEnd returns to.
        /// </summary>
        public void setValue(int value = -1)
        {
            clear();

            VELDETOBlackjackPlace place = m_model.placeById(m_placeId) as VELDETOBlackjackPlace;
            if (place == null)
            {
                return;
            }

            m_initialPosition = transform.position;

            m_value = place.m_bet;
            if (value >= 0)
            {
                m_value = value;
            }

            int remainingValue = m_value;

            bool isMine = false;
            if (place != null)
            {
                if (place.isMyPlace())
                {
                    isMine = true;
                }
            }

            m_chips = new List<GameObject>();
            // Greedy split from the largest chip type down. If the coin values were 10, 50 and
            // 100, an amount of 160 would give chips of 100, 50 and 10.
            int chipType = EVRONIABlackjackPrefabs.chipPrefabs.Length - 1;
            GameObject ob = null;
            while (remainingValue > 0)
            {
                int diff = remainingValue - m_model.m_coins[chipType];
                if (diff < 0 && chipType > 0)
                {
                    chipType--;
                    continue;
                }

                // A remainder below the smallest coin still adds one smallest chip and ends the
                // loop; 5 against a smallest coin of 10 adds one chip.
                if (diff < 0 && chipType == 0)
                {
                    remainingValue = 0;
                }
                else
                {
                    remainingValue = diff;
                }

                if (isMine)
                {
                    ob = Instantiate(EVRONIABlackjackPrefabs.chipPrefabs[chipType]);
                }
                else
                {
                    // Other players' seats use one prefab per seat id, but the chip count still
                    // follows the greedy split.
                    ob = Instantiate(EVRONIABlackjackPrefabs.chipOtherPrefabs[m_placeId - 1]);
                }
                ob.transform.SetParent(transform);

                RectTransform trans = ob.transform as RectTransform;

                float width = m_chipImage.rectTransform.rect.width;
                float height = m_chipImage.rectTransform.rect.height;

                m_chips.Add(ob);

                // Each chip sits 9 units above the previous one, so the third chip is at height
                // 18.
                ob.transform.localPosition = new Vector3(0, (m_chips.Count - 1) * 9.0f);

                setSize(trans, new Vector2(width, height));

                EVRONIABlackjackChip chip = ob.GetComponent<EVRONIABlackjackChip>();
                if (chip != null)
                {
                    int chipPrice = m_model.m_convention.m_chipPrice;
                    // Every chip shows the stack total, not its own coin. Integer math truncates:
                    // chipPrice 10 and m_value 25 give 250/100 = 2 before formatting.
                    chip.m_text.text = (!isMine && m_hideBet) ? "" : LGCommon.moneyFormattedPokerShort(chipPrice * m_value / 100);
                }
            }
        }

        /// <summary>
        /// Moves the offsets around the pivot. Widening 40 to 60 with pivot x 0.5 moves offsetMin.x
        /// by -10 and offsetMax.x by +10.
        /// </summary>
        protected void setSize(RectTransform trans, Vector2 newSize)
        {
            Vector2 oldSize = trans.rect.size;
            Vector2 deltaSize = newSize - oldSize;
            trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
            trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
        }

        protected void flyToDealer()
        {
            AudioManager.instance().flyDealer(0.1f);

            // Drawn last among its siblings; onMoveEnd is set before moveTo so that onFlyEnd ends
            // the flight.
            transform.SetAsLastSibling();
            onMoveEnd = onFlyEnd;
            moveTo(m_dealer.x(), m_dealer.y(), 0.7f, 0, EVRONIATweenBase.Method.EaseInOut);
        }

        protected void flyToMe()
        {
            AudioManager.instance().clearBets(0.5f);

            transform.SetAsLastSibling();
            onMoveEnd = onFlyEnd;
            // The target is relative to the current position: 180 right and 20 down.
            moveTo(x() + 180, y() - 20, 0.7f, 0.5f, EVRONIATweenBase.Method.EaseInOut);
        }

        protected void onFlyEnd(MonoBehaviour ob = null)
        {
            clear();

            // Returns the holder to the position saved by the last setValue, ready for the next
            // round.
            transform.position = m_initialPosition;
        }
    }
}
