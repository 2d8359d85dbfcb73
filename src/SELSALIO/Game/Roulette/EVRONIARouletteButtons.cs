/*
 * Drives the repeat, clear and spin buttons for the local user's place. Their enabled states are
 * recomputed from the model on three events: a turn offer, a state change and the end of a win
 * show. A click sends a "turn" request through "/event/roulette/turn/send" carrying the place id
 * and an action. Spin and clear disable their button before sending, while repeat disables it only
 * after a request has gone out. onCreate must run before any handler, as every path reads m_model,
 * and onRetire drops the same three subscriptions.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Sound;
using SELSALIO.Game.Common;
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Game.Roulette.Content;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARouletteButtons : EVRONIAObject
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        protected VELDETORoulette m_model = null;

        protected VELDETORouletteDescription m_desc = null;

        /// <summary>
        /// The three buttons are assigned in the scene, and onCreate reads a child Text from each,
        /// so all three must be set.
        /// </summary>
        public LGGameButton
            m_repeat =
                null;

        public LGGameButton m_clear = null;
        public LGGameButton m_spin = null;


        // =================================================================================================================
        // =================================================================================================================
        // ================    Methods          ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        // =================================================================================================================
        // =================================================================================================================
        // ================    EVRONIADialog methods    ========================================================================
        // =================================================================================================================

        // =================================================================================================================

        protected sealed override void onCreate()
        {
            base.onCreate();

            // The context must be an VELDETORoulette. If it is not, m_model is null and the next line
            // throws.
            m_model = m_context as VELDETORoulette;
            m_desc = m_model.m_desc;

            // Labels are optional: a button without a child Text keeps its scene text and is still
            // wired to the events.
            Text repeatText = m_repeat.GetComponentInChildren<Text>();
            Text clearText = m_clear.GetComponentInChildren<Text>();
            Text spinText = m_spin.GetComponentInChildren<Text>();
            if (repeatText != null)
            {
                repeatText.text = localizable("roulette.game.btn_repeat");
            }

            if (clearText != null)
            {
                clearText.text = localizable("roulette.game.btn_cancel");
            }

            if (spinText != null)
            {
                spinText.text = localizable("roulette.game.btn_spin");
            }

            eventSign("/event/roulette/turn/offer/my", onTurnOfferMy);
            eventSign("/event/roulette/change/state", onChangeState);
            eventSign("/event/roulette/show/win/end", onShowWinEnd);
        }

        // =================================================================================================================

        protected sealed override void onRetire()
        {
            eventUnsign("/event/roulette/turn/offer/my", onTurnOfferMy);
            eventUnsign("/event/roulette/change/state", onChangeState);
            eventUnsign("/event/roulette/show/win/end", onShowWinEnd);

            base.onRetire();
        }

        // =================================================================================================================
        // =================================================================================================================
        // ================    Event handlers   ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        protected void onShowWinEnd(LGEvent e)
        {
            // Repeat is offered only when all of these hold: the place has an m_id of at least 1,
            // it has no stake yet, the model allows an add, and a previous stake string exists.
            // Any other case disables it. placeMy() must be a VELDETORoulettePlace here, because
            // the as-cast result is read without a check.
            if (m_model.placeMy() != null && m_model.placeMy().m_id >= 1)
            {
                if ((m_model.placeMy() as VELDETORoulettePlace).m_bet == 0 && m_model.isActionAdd(false) &&
                    m_model.m_lastStakes != "")
                {
                    m_repeat.enable(true, true);
                }
                else
                {
                    m_repeat.enable(false, true);
                }
            }
        }


        /// <summary>
        /// The outer test rules out BetStart and SpinStart and the inner one keeps only BetStop. In
        /// effect only BetStop disables all three buttons, and other states leave them as they are
        /// until the next turn offer.
        /// </summary>
        protected void onChangeState(LGEvent e = null)
        {
            //force button state to stop for future participants.
            if (m_model.placeMy() is VELDETORoulettePlace &&
                m_model.m_state != VELDETORoulette.LGRouletteState.LGRouletteStateBetStart &&
                m_model.m_state != VELDETORoulette.LGRouletteState.LGRouletteStateSpinStart)
            {
                if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop)
                {
                    m_repeat.enable(false, true);
                    m_clear.enable(false, true);
                    m_spin.enable(false, true);
                }
            }
        }

        // =================================================================================================================

        protected void onTurnOfferMy(LGEvent e)
        {
            // Uses the same repeat rule as onShowWinEnd, except that isActionAdd is called with
            // true.
            if (m_model.placeMy() != null && m_model.placeMy().m_id >= 1)
            {
                VELDETORoulettePlace place = (VELDETORoulettePlace)m_model.placeMy();
                if (place.m_bet == 0 && m_model.isActionAdd(true) && m_model.m_lastStakes != "")
                {
                    m_repeat.enable(true, true);
                }
                else
                {
                    m_repeat.enable(false, true);
                }

                // BetStop and SpinStop lock clear and spin whatever the stake.
                if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop)
                {
                    m_clear.enable(false, true);
                    m_spin.enable(false, true);
                }
                else if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateSpinStop)
                {
                    m_clear.enable(false, true);
                    m_spin.enable(false, true);
                }
                else
                {
                    // In other states, clear and spin need a stake on the place and a state of
                    // BetStart or WatLockStart. Each is then enabled only when its own action
                    // check passes. A failed check leaves that button as it was rather than
                    // disabling it.
                    if (place.m_bet > 0)
                    {
                        if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStart ||
                            m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateWatLockStart)
                        {
                            if (m_model.isActionDelAll(true))
                            {
                                m_clear.enable(true, true);
                            }

                            if (m_model.isActionSpin(true))
                            {
                                m_spin.enable(true, true);
                            }
                        }
                        else
                        {
                            m_clear.enable(false, true);
                            m_spin.enable(false, true);
                        }
                    }
                    else
                    {
                        m_clear.enable(false, true);
                        m_spin.enable(false, true);
                    }
                }
            }
        }

        // ================================================================================================================
        public void Spin()
        {
            Debug.LogWarning("!!!! *** !!!!");
            Debug.LogWarning("!!!! Spin !!!!");

            // The button is disabled first and regardless of the place, so further clicks send
            // nothing until onTurnOfferMy enables it again.
            m_spin.enable(false, true);
            if (m_model.placeMy() != null && m_model.placeMy().m_id >= 1)
            {
                int placeId = m_model.placeMy().m_id;

                // All three buttons use this request shape: a "turn" node with an int place
                // attribute and an action string, here "spin".
                LGData request = LGData.lgData("turn");
                request.attrAddInt("place", placeId);
                request.attrAdd("action", "spin");
                eventSend("/event/roulette/turn/send", request);
            }
        }


        // =================================================================================================================
        public void clearAllBets()
        {
            // Same pattern as Spin, with the action "del_all".
            m_clear.enable(false, true);

            if (m_model.placeMy() != null && m_model.placeMy().m_id >= 1)
            {
                int placeId = m_model.placeMy().m_id;

                LGData request = LGData.lgData("turn");
                request.attrAddInt("place", placeId);
                request.attrAdd("action", "del_all");
                eventSend("/event/roulette/turn/send", request);
            }
        }


        // =================================================================================================================
        public void repeatBets()
        {
            // An empty m_lastStakes means there is nothing to repeat, and the click does nothing.
            if (m_model.m_lastStakes != "")
            {
                Debug.LogWarning("repeatBets m_model.m_lastStakes=" + m_model.m_lastStakes);

                if (m_model.placeMy() != null && m_model.placeMy().m_id >= 1)
                {
                    // show modal pop up no more money;
                    if (LGApplication.app().session().balance() < m_model.m_lastStakesInCoins *
                        m_model.m_convention.m_bet)
                    {
                        // This branch runs when the session balance is below m_lastStakesInCoins
                        // times the convention bet. For example, 12 coins at a bet of 50 need 600,
                        // so a balance of 599 lands here. m_model.m_view must be an EVRONIAGame to
                        // host the modal. The method then returns with the repeat button left
                        // enabled and no request sent.
                        EVRONIARouletteMinMaxTip tip = (m_model.m_view as EVRONIAGame).modalCreate(EVRONIARoulettePrefabs.modalMinMaxTip, this, true) as
                            EVRONIARouletteMinMaxTip;
                        tip.showModal(0.01f, 3f);
                        tip.setTextNoMoney();
                        return;
                    }

                    int placeId = m_model.placeMy().m_id;

                    LGData request = LGData.lgData("turn");
                    request.attrAddInt("place", placeId);
                    request.attrAdd("action", "add");
                    // The stake string is sent back unchanged from m_lastStakes.
                    request.attrAdd("stakes", m_model.m_lastStakes);
                    eventSend("/event/roulette/turn/send", request);


                    if (m_repeat != null)
                    {
                        m_repeat.enable(false, true);
                    }
                }
            }
        }
    }
}
