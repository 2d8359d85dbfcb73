/*
 * Keeps one info text line in step with the local player's betting: it shows the total bet in
 * money, adds a turn prompt when it is the player's turn, and adds the win amount when results are
 * shown. The model is taken from the context on creation. The same six event subscriptions are
 * added in onCreate and removed in onRetire. Each handler rebuilds the whole text from the model
 * rather than from event data, so the order in which events arrive does not matter.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Game.Poker;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using TMPro;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackInfo : EVRONIAObject
    {
        public Text m_txt;                    // Текст инфо строки.
        protected VELDETOBlackjack m_model;       // модель игры.

        protected override void onCreate()
        {
            base.onCreate();

            m_model = m_context as VELDETOBlackjack;

            // Bets are kept in chips and converted to cents with the chip price; for example, 5
            // chips at a price of 20 give 100 cents.
            int cents = m_model.allBet() * m_model.m_convention.m_chipPrice;
            m_txt.text = localizable("blackjack.game.log_yourbet") + ": " + LGCommon.moneyFormatted2(cents) + "\n";

            eventSign("/event/Blackjack/change/state", onChangeState);
            eventSign("/event/Blackjack/bet/add", onBetChange);
            eventSign("/event/Blackjack/bet/del", onBetChange);
            eventSign("/event/Blackjack/bet/clear", onBetChange);
            eventSign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
            eventSign("/event/Blackjack/show/win/places/start", onShowWinForPlacesStart);
        }

        protected override void onRetire()
        {
            // Stops any Invoke calls still pending on this component before it is torn down.
            CancelInvoke();

            eventUnsign("/event/Blackjack/change/state", onChangeState);
            eventUnsign("/event/Blackjack/bet/add", onBetChange);
            eventUnsign("/event/Blackjack/bet/del", onBetChange);
            eventUnsign("/event/Blackjack/bet/clear", onBetChange);
            eventUnsign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
            eventUnsign("/event/Blackjack/show/win/places/start", onShowWinForPlacesStart);

            base.onRetire();
        }

        // Любые изменения ставок во всех местах.
        protected void onBetChange(LGEvent e)
        {

            int cents = m_model.allBet() * m_model.m_convention.m_chipPrice;
            m_txt.text = localizable("blackjack.game.log_yourbet") + ": " + LGCommon.moneyFormatted2(cents) + "\n";
        }

        // Получить ход в игре.
        protected void onTurnOfferGame(LGEvent e)
        {
            // Turn offers are only shown while the game is in the play phase.
            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                return;
            }

            // The event data is expected to be the boxed int id of the place that has the turn.
            int id = (int)e.m_data;
            VELDETOBlackjackPlace placeModel = m_model.placeById(id) as VELDETOBlackjackPlace;
            // The turn prompt is added only when the offered place belongs to the local user; for
            // other seats the text falls back to the bet alone.
            if (placeModel.isMyPlace())
            {
                int cents = m_model.allBet() * m_model.m_convention.m_chipPrice;
                m_txt.text = localizable("blackjack.game.log_yourbet") + ": " + LGCommon.moneyFormatted2(cents) + "\n" +
                             localizable("blackjack.game.log_yourturn");
            }
            else
            {
                int cents = m_model.allBet() * m_model.m_convention.m_chipPrice;
                m_txt.text = localizable("blackjack.game.log_yourbet") + ": " + LGCommon.moneyFormatted2(cents) + "\n";
            }
        }

        // Начало подсветки победителей для мест.
        protected void onShowWinForPlacesStart(LGEvent e)
        {
            int cents_bet = m_model.allBet() * m_model.m_convention.m_chipPrice;
            // The win is converted with the same chip price as the bet.
            int cents_win = m_model.allWin() * m_model.m_convention.m_chipPrice;
            m_txt.text = localizable("blackjack.game.log_yourbet") + ": " + LGCommon.moneyFormatted2(cents_bet) + "\n" +
                         localizable("blackjack.game.log_yourwin") + ": " + LGCommon.moneyFormatted2(cents_win);
        }

        // смена состояния игры.
        protected void onChangeState(LGEvent e)
        {
            // Entering the bet phase resets the text to the bet line. Entering the play phase
            // leaves the text as it is, and any other state also changes nothing.
            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                int cents = m_model.allBet() * m_model.m_convention.m_chipPrice;
                m_txt.text = localizable("blackjack.game.log_yourbet") + ": " + LGCommon.moneyFormatted2(cents) + "\n";
                return;
            }
            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                return;
            }
        }

    }

}
