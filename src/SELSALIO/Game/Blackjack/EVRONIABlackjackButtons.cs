/*
 * Drives the blackjack table's nine action buttons. On creation it labels them from localized
 * strings, hides them all and subscribes to the turn offer, turn error and state change events.
 * Those three handlers decide which buttons are shown and clickable, using the model's state and,
 * for an offer, the offered seat. The public action methods are the click targets: each checks
 * seats 1 to 3, disables buttons and sends a turn record on the send event. Buttons come back on
 * only when the next offer or error event arrives.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Blackjack.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackButtons : EVRONIAObject
    {
        /// <summary>
        /// Cast from m_context in onCreate; every handler and action method reads the state, the
        /// seats and the previous bets through it.
        /// </summary>
        protected VELDETOBlackjack m_model;

        public LGGameButton m_repeat;
        public LGGameButton m_clear;
        public LGGameButton m_deal;
        public LGGameButton m_hit;
        public LGGameButton m_stand;
        public LGGameButton m_double;
        public LGGameButton m_insurance;
        public LGGameButton m_newGame;
        public LGGameButton m_split;

        protected override void onCreate()
        {
            base.onCreate();

            // Every handler below reads m_model without a null check, so the context must be an
            // VELDETOBlackjack.
            m_model = m_context as VELDETOBlackjack;

            // A label is set only when the button has a Text child; a button without one keeps
            // what it already shows.
            if (m_repeat.GetComponentInChildren<Text>() != null)
            {
                m_repeat.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_repeat");
            }
            if (m_clear.GetComponentInChildren<Text>() != null)
            {
                m_clear.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_clear");
            }
            if (m_deal.GetComponentInChildren<Text>() != null)
            {
                m_deal.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_deal");
            }
            if (m_hit.GetComponentInChildren<Text>() != null)
            {
                m_hit.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_hit");
            }
            if (m_stand.GetComponentInChildren<Text>() != null)
            {
                m_stand.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_stand");
            }
            if (m_double.GetComponentInChildren<Text>() != null)
            {
                m_double.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_double");
            }
            if (m_insurance.GetComponentInChildren<Text>() != null)
            {
                m_insurance.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_insurance");
            }
            if (m_split.GetComponentInChildren<Text>() != null)
            {
                m_split.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_split");
            }
            if (m_newGame.GetComponentInChildren<Text>() != null)
            {
                m_newGame.GetComponentInChildren<Text>().text = localizable("blackjack.game.btn_new_game");
            }

            // All buttons start hidden; the first state change or turn offer decides which ones
            // appear.
            m_repeat.setActive(false);
            m_clear.setActive(false);
            m_deal.setActive(false);
            m_hit.setActive(false);
            m_stand.setActive(false);
            m_double.setActive(false);
            m_insurance.setActive(false);
            m_split.setActive(false);
            m_newGame.setActive(false);

            // Each subscription has a matching eventUnsign in onRetire, so a new handler needs a
            // line in both places.
            eventSign("/event/Blackjack/turn/offer/my", onTurnOfferMy);
            eventSign("/event/Blackjack/error/turn", onErrorTurn);
            eventSign("/event/Blackjack/change/state", onChangeState);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/Blackjack/turn/offer/my", onTurnOfferMy);
            eventUnsign("/event/Blackjack/error/turn", onErrorTurn);
            eventUnsign("/event/Blackjack/change/state", onChangeState);

            base.onRetire();
        }

        /// <summary>
        /// Sets visibility only, never the enabled state. In the Bet state it shows repeat, clear
        /// and deal and hides the rest. States other than Bet, Game and Finish change nothing. The
        /// parameter defaults to null and is not read, so the method can also be called directly.
        /// </summary>
        protected void onChangeState(LGEvent e = null)
        {
            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_repeat.setActive(true);
                m_clear.setActive(true);
                m_deal.setActive(true);
                m_hit.setActive(false);
                m_stand.setActive(false);
                m_double.setActive(false);
                m_insurance.setActive(false);
                m_split.setActive(false);
                m_newGame.setActive(false);
            }
            else if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                // In the Game state only the betting buttons and new game are hidden; hit, stand,
                // double, insurance and split keep their visibility until onTurnOfferMy sets them
                // from the offered seat.
                m_repeat.setActive(false);
                m_clear.setActive(false);
                m_deal.setActive(false);
                m_newGame.setActive(false);
            }
            else if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                // Finish hides everything except new game, which is left to the Finish branch of
                // onTurnOfferMy.
                m_repeat.setActive(false);
                m_clear.setActive(false);
                m_deal.setActive(false);
                m_hit.setActive(false);
                m_stand.setActive(false);
                m_double.setActive(false);
                m_insurance.setActive(false);
                m_split.setActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the buttons after a rejected turn, because the action methods disabled them
        /// before sending. It works from the model, not the event data, and in states other than
        /// Bet or Game it changes nothing.
        /// </summary>
        protected void onErrorTurn(LGEvent e)
        {
            var data = e.m_data;

            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_repeat.setActive(true);
                m_clear.setActive(true);
                m_deal.setActive(true);

                // Repeat is clickable only when the previous round's total is above zero; with
                // m_prevAllBets 0 it stays visible but disabled.
                m_repeat.enable(m_model.m_prevAllBets > 0);
                m_clear.enable(m_model.isActionClearBet());
                m_deal.enable(m_model.isActionDeal());
                m_hit.setActive(false);
                m_stand.setActive(false);
                m_double.setActive(false);
                m_insurance.setActive(false);
                m_newGame.setActive(false);
            }
            else if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                m_repeat.setActive(false);
                m_clear.setActive(false);
                m_deal.setActive(false);

                // Here the table-wide model checks are used, whereas onTurnOfferMy asks the
                // offered seat. Each button is shown and enabled by the same check, so a visible
                // action button is also clickable.
                m_hit.setActive(m_model.isActionHit());
                m_stand.setActive(m_model.isActionStand());
                m_double.setActive(m_model.isActionDouble());
                m_insurance.setActive(m_model.isActionInsurance());
                m_split.setActive(m_model.isActionSplit());

                m_hit.enable(m_model.isActionHit());
                m_stand.enable(m_model.isActionStand());
                m_double.enable(m_model.isActionDouble());
                m_insurance.enable(m_model.isActionInsurance());
                m_split.enable(m_model.isActionSplit());
                m_newGame.setActive(false);
            }
        }

        /// <summary>
        /// Sets both visibility and the enabled state for the current model state when a seat is
        /// offered a turn. The event data is cast with as, and the Game branch calls the seat's
        /// methods without a null check, so in that state the event must carry a
        /// VELDETOBlackjackPlace.
        /// </summary>
        protected void onTurnOfferMy(LGEvent e)
        {
            VELDETOBlackjackPlace place = e.m_data as VELDETOBlackjackPlace;

            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_repeat.setActive(true);
                m_clear.setActive(true);
                m_deal.setActive(true);

                m_repeat.enable(m_model.m_prevAllBets > 0);
                m_clear.enable(m_model.isActionClearBet());
                m_deal.enable(m_model.isActionDeal());
                m_hit.setActive(false);
                m_stand.setActive(false);
                m_double.setActive(false);
                m_insurance.setActive(false);
                m_newGame.setActive(false);
            }
            else if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                m_repeat.setActive(false);
                m_clear.setActive(false);
                m_deal.setActive(false);

                m_hit.setActive(place.isActionHit());
                m_stand.setActive(place.isActionStand());
                m_double.setActive(place.isActionDouble());
                m_insurance.setActive(place.isActionInsurance());
                m_split.setActive(place.isActionSplit());

                m_hit.enable(place.isActionHit());
                m_stand.enable(place.isActionStand());
                m_double.enable(place.isActionDouble());
                m_insurance.enable(place.isActionInsurance());
                m_split.enable(place.isActionSplit());
                m_newGame.setActive(false);
            }
            else if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                m_repeat.setActive(false);
                m_clear.setActive(false);
                m_deal.setActive(false);
                m_hit.setActive(false);
                m_stand.setActive(false);
                m_double.setActive(false);
                m_insurance.setActive(false);
                m_split.setActive(false);

                // In Finish only new game is left to decide; it is shown and enabled together from
                // the model's check.
                bool newGameEnable = m_model.isActionNewGame();
                m_newGame.setActive(newGameEnable);
                m_newGame.enable(newGameEnable);
            }
        }

        /// <summary>
        /// Uses enable rather than setActive, so the buttons stay on screen but ignore clicks until
        /// onTurnOfferMy or onErrorTurn enables them again.
        /// </summary>
        protected void disableButtons()
        {
            m_repeat.enable(false);
            m_clear.enable(false);
            m_deal.enable(false);
            m_hit.enable(false);
            m_stand.enable(false);
            m_double.enable(false);
            m_insurance.enable(false);
            m_split.enable(false);
            m_newGame.enable(false);
        }

        public void clearBets()
        {
            clearBet(1);
            clearBet(2);
            clearBet(3);
        }

        /// <summary>
        /// Sends nothing and leaves the buttons alone when the seat is missing, belongs to someone
        /// else or cannot clear. Only a seat that passes all three checks disables the buttons and
        /// sends a clear_bet turn.
        /// </summary>
        public void clearBet(int placeId)
        {
            VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
            if (place == null)
            {
                return;
            }

            if (!place.isMyPlace())
            {
                return;
            }

            if (!place.isActionClearBet())
            {
                return;
            }

            disableButtons();

            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", placeId);
            data.attrAdd("action", "clear_bet");
            eventSend("/event/Blackjack/turn/send", data);
        }

        /// <summary>
        /// Does nothing unless the previous total is above zero. Otherwise it calls the session's
        /// balance, disables the buttons and replays seats 1, 2 and 3 in that order.
        /// </summary>
        public void repeatBets()
        {
            if (m_model.m_prevAllBets > 0)
            {
                LGApplication.app().session().balance();

                disableButtons();
                repeatBet(1);
                repeatBet(2);
                repeatBet(3);
            }
        }

        /// <summary>
        /// Replays one seat's previous stake when the seat exists, is the player's and can take a
        /// bet. A seat already holding a bet goes through clearBet first, so its clear_bet turn is
        /// sent before the bet_add. clearBet can still return without sending.
        /// </summary>
        protected void repeatBet(int placeId)
        {
            VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
            if (place == null)
            {
                return;
            }

            if (!place.isMyPlace())
            {
                return;
            }

            if (!place.isActionBetAdd())
            {
                return;
            }

            if (place.m_allBet > 0)
            {
                clearBet(placeId);
                prevBetAdd(placeId);
            }
            else
            {
                prevBetAdd(placeId);
            }
        }

        /// <summary>
        /// Seat ids start at 1 and the previous stakes at index 0, so seat 2 sends m_prevBets[1].
        /// Seat ids must therefore stay within the array's length.
        /// </summary>
        protected void prevBetAdd(int placeId)
        {
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", placeId);
            data.attrAddInt("coins", m_model.m_prevBets[placeId - 1]);
            data.attrAdd("action", "bet_add");
            eventSend("/event/Blackjack/turn/send", data);
        }

        /// <summary>
        /// Each seat sends its own turn, so a player holding two staked seats sends two deal turns.
        /// </summary>
        public void deal()
        {
            dealToPlace(1);
            dealToPlace(2);
            dealToPlace(3);
        }

        public void dealToPlace(int placeId)
        {
            // Disabled before any check, so a call for a missing or foreign seat still leaves deal
            // off.
            m_deal.enable(false);

            VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
            if (place == null)
            {
                return;
            }

            if (!place.isMyPlace())
            {
                return;
            }

            disableButtons();

            // A player's seat with no stake is left rather than dealt. It sends a place record
            // with its id on the leave event and returns, so only staked seats send deal.
            if (place.m_allBet == 0)
            {
                LGData data2 = LGData.lgData("place");
                data2.attrAddInt("id", placeId);
                eventSend("/event/Blackjack/place/leave/send", data2);
                return;
            }

            LGData data = LGData.lgData("turn");
            data.attrAdd("action", "deal");
            data.attrAddInt("place", placeId);
            eventSend("/event/Blackjack/turn/send", data);
        }

        /// <summary>
        /// Like stand, double, insurance and split, only the first seat, in id order, that can hit
        /// sends a hit; the check also skips the isMyPlace test.
        /// </summary>
        public void hit()
        {
            // Disabled before the search, so hit stays off even when no seat can hit, until an
            // offer or error event enables it.
            m_hit.enable(false);
            for (int placeId = 1; placeId <= 3; ++placeId)
            {
                VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
                if (place != null && place.isActionHit())
                {
                    disableButtons();
                    LGData data = LGData.lgData("turn");
                    data.attrAdd("action", "hit");
                    data.attrAddInt("place", placeId);
                    eventSend("/event/Blackjack/turn/send", data);
                    break;
                }
            }
        }

        /// <summary>
        /// If no seat passes the stand check, no turn is sent and no button is touched.
        /// </summary>
        public void stand()
        {
            for (int placeId = 1; placeId <= 3; ++placeId)
            {
                VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
                if (place != null && place.isActionStand())
                {
                    disableButtons();
                    LGData data = LGData.lgData("turn");
                    data.attrAdd("action", "stand");
                    data.attrAddInt("place", placeId);
                    eventSend("/event/Blackjack/turn/send", data);
                    break;
                }
            }
        }

        public void insurance()
        {
            for (int placeId = 1; placeId <= 3; ++placeId)
            {
                VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
                if (place != null && place.isActionInsurance())
                {
                    disableButtons();
                    LGData data = LGData.lgData("turn");
                    data.attrAdd("action", "insurance");
                    data.attrAddInt("place", placeId);
                    eventSend("/event/Blackjack/turn/send", data);
                    break;
                }
            }
        }

        public void doubleDown()
        {
            for (int placeId = 1; placeId <= 3; ++placeId)
            {
                VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
                if (place != null && place.isActionDouble())
                {
                    disableButtons();
                    LGData data = LGData.lgData("turn");
                    data.attrAdd("action", "double_down");
                    data.attrAddInt("place", placeId);
                    eventSend("/event/Blackjack/turn/send", data);
                    break;
                }
            }
        }

        public void split()
        {
            for (int placeId = 1; placeId <= 3; ++placeId)
            {
                VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
                if (place != null && place.isActionSplit())
                {
                    disableButtons();
                    LGData data = LGData.lgData("turn");
                    data.attrAdd("action", "split");
                    data.attrAddInt("place", placeId);
                    eventSend("/event/Blackjack/turn/send", data);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike the other actions this loop has no break, so every seat whose new game check
        /// holds sends its own new_game turn; two such seats send two. Only the new game button is
        /// disabled, not the whole set.
        /// </summary>
        public void newGame()
        {
            for (int placeId = 1; placeId <= 3; ++placeId)
            {
                VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
                if (place != null && place.isActionNewGame())
                {
                    m_newGame.enable(false);
                    LGData data = LGData.lgData("turn");
                    data.attrAdd("action", "new_game");
                    data.attrAddInt("place", placeId);
                    eventSend("/event/Blackjack/turn/send", data);
                }
            }
        }
    }
}
