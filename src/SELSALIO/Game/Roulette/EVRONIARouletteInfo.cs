/*
 * Shows a status text for the local user's place: each spin's result, the current stake, a waiting
 * note and a prompt to bet. onCreate binds the model, writes the text for the current state at
 * once and subscribes to seven events; onRetire or clearAndHide drops them all. Money is always a
 * unit count times the convention bet, formatted with moneyFormatted2. Text is written only when
 * placeMy() is a VELDETORoulettePlace.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Game.Roulette.Content;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARouletteInfo : EVRONIAObject
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        public Text m_txt;

        // =================================================================================================================
        // Atributes

        protected VELDETORoulette m_model = null;
        protected VELDETORouletteDescription m_desc = null;
        /// <summary>
        /// Holds the stake last shown by onStakeAddMy or a delete handler; the delete handlers
        /// compare against it to skip unchanged text.
        /// </summary>
        protected int m_lasBet = 0;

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

        protected override void onStart()
        {
            // Clears any scene text before the first update arrives.
            m_txt.text = "";
        }


        protected sealed override void onCreate()
        {
            base.onCreate();

            m_model = m_context as VELDETORoulette;
            m_desc = m_model.m_desc;

            // Called once directly so the text matches the state the model is already in; e
            // defaults to null for this call.
            onChangeState();

            eventSign("/event/roulette/change/state", onChangeState);
            eventSign("/event/roulette/wheel/stop", onWheelStop);
            eventSign("/event/roulette/show/win/end", onShowWinEnd);
            eventSign("/event/roulette/turn_make/spin", onTurnMakeSpin);
            eventSign("/event/roulette/stake/add/my", onStakeAddMy);

            // The stakes-update event is handled by onStakesDelAll.
            eventSign("/event/roulette/stakes/update", onStakesDelAll);
            eventSign("/event/roulette/stake/del", onStakeDel);
        }


        // =================================================================================================================

        public void clearAndHide()
        {
            eventUnsign("/event/roulette/change/state", onChangeState);
            eventUnsign("/event/roulette/wheel/stop", onWheelStop);
            eventUnsign("/event/roulette/show/win/end", onShowWinEnd);
            eventUnsign("/event/roulette/turn_make/spin", onTurnMakeSpin);
            eventUnsign("/event/roulette/stake/add/my", onStakeAddMy);
            eventUnsign("/event/roulette/stakes/update", onStakesDelAll);
            eventUnsign("/event/roulette/stake/del", onStakeDel);

            // Subscriptions are dropped before the text is cleared, so the event handlers no
            // longer write into the hidden panel.
            m_txt.text = "";
            hide();
        }

        protected sealed override void onRetire()
        {
            eventUnsign("/event/roulette/change/state", onChangeState);
            eventUnsign("/event/roulette/wheel/stop", onWheelStop);
            eventUnsign("/event/roulette/show/win/end", onShowWinEnd);
            eventUnsign("/event/roulette/turn_make/spin", onTurnMakeSpin);
            eventUnsign("/event/roulette/stake/add/my", onStakeAddMy);
            eventUnsign("/event/roulette/stakes/update", onStakesDelAll);
            eventUnsign("/event/roulette/stake/del", onStakeDel);

            base.onRetire();
        }

        // =================================================================================================================
        // =================================================================================================================
        // ================    Event handlers   ============================================================================
        // =================================================================================================================
        // =================================================================================================================
        protected void onChangeState(LGEvent e = null)
        {
            VELDETORoulettePlace place = m_model.placeMy() as VELDETORoulettePlace;

            if (place != null)
            {
                // Only BetStop writes text here; every other state leaves the previous text in
                // place.
                if (m_model.m_state != VELDETORoulette.LGRouletteState.LGRouletteStateBetStart &&
                    m_model.m_state != VELDETORoulette.LGRouletteState.LGRouletteStateSpinStart)
                {
                    if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop)
                    {
                        m_txt.text = localizable("roulette.game.no_bets") + "\n" +
                                     localizable("roulette.game.log_yourbet") + ": " +
                                     LGCommon.moneyFormatted2(place.m_bet * m_model.m_convention.m_bet);
                    }
                }
            }
        }

        protected void onWheelStop(LGEvent e)
        {
            VELDETORoulettePlace place = m_model.placeMy() as VELDETORoulettePlace;
            if (place != null && m_desc != null)
            {
                int win_number = m_model.m_numberLastOnRoulette;

                // For a non-zero result the text has three parts: a rolled line with the number,
                // colour and parity, then the stake, then the win only when the last bet was above
                // zero. A result of 0 replaces the rolled line with the zero line. For example,
                // win 17, m_lastBet 4, m_lastWin 0 and a convention bet of 50 show the stake as
                // moneyFormatted2(200) and the win as moneyFormatted2(0).
                string sc = m_desc.isNumberRed(win_number)
                    ? localizable("roulette.game.color_red")
                    : localizable("roulette.game.color_black");
                string se = m_desc.isNumberEven(win_number) ? localizable("roulette.game.even") : localizable("roulette.game.odd");

                m_txt.text = (win_number == 0
                                 ? localizable("roulette.game.log_zero") + "\n"
                                 : localizable("roulette.game.log_rol") + " " + win_number.ToString() + " , " + sc + ", " +
                                   se + ".\n") +
                             localizable("roulette.game.log_yourbet") + ": " +
                             LGCommon.moneyFormatted2(place.m_lastBet * m_model.m_convention.m_bet) + "  " +
                             (place.m_lastBet > 0 ? localizable("roulette.game.log_yourwin") + ": " + LGCommon.moneyFormatted2(place.m_lastWin *
                                                                                                                               m_model.m_convention.m_bet)
                                  : "");
            }
        }
        protected void onShowWinEnd(LGEvent e)
        {
            // Invoke counts scaled time, so under the 3.0 time scale EVRONIARoulette sets on
            // entry, the prompt check runs after about 5 real seconds.
            Invoke("makeYourBet",15);
        }

        protected void onTurnMakeSpin(LGEvent e)
        {
            VELDETORoulettePlace place = m_model.placeMy() as VELDETORoulettePlace;
            // The waiting note appears only when userCount() is above 1; otherwise the text is
            // left alone.
            if (place != null && m_desc != null && m_model.userCount() > 1)
            {
                m_txt.text = localizable("roulette.game.log_wait") + "\n" +
                             localizable("roulette.game.log_yourbet") + ": " +
                             LGCommon.moneyFormatted2(place.m_bet * m_model.m_convention.m_bet);
            }
        }

        protected void onStakeAddMy(LGEvent e)
        {
            VELDETORoulettePlace place = m_model.placeMy() as VELDETORoulettePlace;
            if (place != null && m_desc != null)
            {
                // Recording the stake here arms the delete handlers, which act only while m_lasBet
                // is above zero.
                m_lasBet = place.m_bet;
                m_txt.text = localizable("roulette.game.log_yourbet") + ": " +
                             LGCommon.moneyFormatted2(place.m_bet * m_model.m_convention.m_bet) + "\n";
            }
        }

        protected void onStakesDelAll(LGEvent e)
        {
            VELDETORoulettePlace place = m_model.placeMy() as VELDETORoulettePlace;
            if (place != null && m_desc != null)
            {
                // Example: after a stake of 40, a delete leaving 25 shows 25 and stores it. A
                // later delete to 0 shows 0 and sets m_lasBet to 0, so further deletes change
                // nothing until onStakeAddMy runs again.
                if (m_lasBet > 0 && m_lasBet != place.m_bet)
                {
                    m_lasBet = place.m_bet;
                    m_txt.text = localizable("roulette.game.log_yourbet") + ": " +
                                 LGCommon.moneyFormatted2(place.m_bet * m_model.m_convention.m_bet) + "\n";
                }
            }
        }

        protected void onStakeDel(LGEvent e)
        {
            VELDETORoulettePlace place = m_model.placeMy() as VELDETORoulettePlace;
            if (place != null && m_desc != null)
            {
                // Same rule as onStakesDelAll.
                if (m_lasBet > 0 && m_lasBet != place.m_bet)
                {
                    m_lasBet = place.m_bet;
                    m_txt.text = localizable("roulette.game.log_yourbet") + ": " +
                                 LGCommon.moneyFormatted2(place.m_bet * m_model.m_convention.m_bet) + "\n";
                }
            }
        }

        /// <summary>
        /// This method is reached only by name through Invoke, so renaming it stops the delayed
        /// prompt without a compile error. It prompts only while the place has no stake and the
        /// state is BetStart or SpinStart.
        /// </summary>
        protected void makeYourBet()
        {
            if (m_model.placeMy() is VELDETORoulettePlace && (m_model.placeMy() as VELDETORoulettePlace).m_bet == 0)
            {
                if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStart ||
                    m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateSpinStart)
                {
                    m_txt.text = localizable("roulette.game.make_yourbet") + "\n";
                }
            }
        }
    }
}
