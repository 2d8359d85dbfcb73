/*
 * Drives one seat button, identified by m_id, on the blackjack table. During betting it lets the
 * player join an empty seat or add or remove chips; during play it is switched off, and its image
 * alpha marks the current turn or the winners. Every handler reads the place model again by m_id.
 * A click sends a turn or join request as an event and locks the button, and later turn-offer or
 * error events unlock it. Joining a seat adds a one-shot subscription that places the first bet
 * once the seat is offered to the user.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackPlaceButton : EVRONIAObject
    {

        protected VELDETOBlackjack m_model;      // наша модель.
        protected Button m_btn;              // Кнопка.
        protected Image m_image;             // Текущая картинка.
        /// <summary>
        /// Must match the place ids used by the model and carried in event data.
        /// </summary>
        public int m_id;                   // ID этой кнопки.

        protected override void onCreate()
        {
            base.onCreate();

            m_model = m_context as VELDETOBlackjack;
            m_image = GetComponent<Image>();
            m_btn = GetComponent<Button>();
            // The Button component may be absent; the object is then display-only and is drawn at
            // half alpha outside the play phase.
            if (m_btn != null)
            {
                m_btn.interactable = false;
            }

            // Если это моя ставка и я смогу сделать ход, то позволяем ставить.
            VELDETOBlackjackPlace placeModel = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_image.color = (m_btn != null ? (Color.white) : (new Color(1.0f, 1.0f, 1.0f, 0.5f)));
                // The checks run in this order: an empty seat can be joined, the user's own seat
                // can take chips, and every other seat is locked.
                if (placeModel != null && placeModel.m_user == null && m_btn != null)
                {
                    // Это место, которое сейчас доступно для присоединения.
                    m_btn.interactable = true;
                }
                else if (placeModel != null && placeModel.isActionBetAdd() && m_btn != null)
                {
                    // Это место где я.
                    m_btn.interactable = true;
                }
                else if (m_btn != null)
                {
                    // И у всех остальных на кнопку не нажмешь.
                    m_btn.interactable = false;
                }
            }
            else if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                if (m_btn != null)
                {
                    // Disabling the component turns the button off for the whole play phase;
                    // onChangeState enables it again when betting returns.
                    m_btn.enabled = false;
                }
                // Only the seat that has the turn is drawn at full alpha. placeModel must exist
                // here.
                m_image.color = (placeModel.m_isTurnGame ? (Color.white) : (new Color(1.0f, 1.0f, 1.0f, 0.5f)));
            }
            else
            {
                m_image.color = (m_btn != null ? (Color.white) : (new Color(1.0f, 1.0f, 1.0f, 0.5f)));
            }

            // Реакция на события игры.
            eventSign("/event/Blackjack/place/leave", onPlaceLeave);
            eventSign("/event/Blackjack/turn/offer/my", onTurnOfferMy);
            eventSign("/event/Blackjack/error/turn", onErrorTurn);
            eventSign("/event/Blackjack/turn/offer/bet", onTurnOfferBet);
            eventSign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
            eventSign("/event/Blackjack/change/state", onChangeState);
            eventSign("/event/Blackjack/show/win/place", onShowWinForPlace);
            eventSign("/event/Blackjack/show/win/end", onShowWinEnd);
        }

        protected override void onRetire()
        {
            // Stops any Invoke calls still pending on this component before it is torn down.
            CancelInvoke();

            eventUnsign("/event/Blackjack/place/leave", onPlaceLeave);
            eventUnsign("/event/Blackjack/turn/offer/my", onTurnOfferMy);
            eventUnsign("/event/Blackjack/error/turn", onErrorTurn);
            // onFirstTurnOfferMy is subscribed only by placeJoin, but it is removed here as well
            // so a pending one-shot subscription does not outlive the button.
            eventUnsign("/event/Blackjack/turn/offer/my", onFirstTurnOfferMy);
            eventUnsign("/event/Blackjack/turn/offer/bet", onTurnOfferBet);
            eventUnsign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
            eventUnsign("/event/Blackjack/change/state", onChangeState);
            eventUnsign("/event/Blackjack/show/win/place", onShowWinForPlace);
            eventUnsign("/event/Blackjack/show/win/end", onShowWinEnd);

            base.onRetire();
        }

        // смена состояния игры.
        protected void onChangeState(LGEvent e)
        {
            VELDETOBlackjackPlace placeModel = m_model.placeById(m_id) as VELDETOBlackjackPlace;

            // When betting returns, only empty seats become clickable; the user's own seat is
            // unlocked by the later turn-offer events.
            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                // Делаем кнопку как обычную.
                m_image.color = (m_btn != null ? (Color.white) : (new Color(1.0f, 1.0f, 1.0f, 0.5f)));
                if (m_btn != null)
                {
                    m_btn.enabled = true;
                }

                if (placeModel != null && placeModel.m_user == null)
                {
                    // Это место, которое сейчас доступно для присоединения.
                    if (m_btn != null)
                    {
                        m_btn.interactable = true;
                    }
                }
                else
                {
                    // Не возможно присоединиться.
                    if (m_btn != null)
                    {
                        m_btn.interactable = false;
                    }
                }
                return;
            }

            // In the play phase the button is both locked and disabled.
            if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                if (m_btn != null)
                {
                    m_btn.interactable = false;
                    m_btn.enabled = false;
                }
                return;
            }
        }

        // сервер говорит, что теперь может делаться ставка для месте.
        protected void onTurnOfferBet(LGEvent e)
        {
            // The event data is the boxed int id of the seat that may now bet.
            if (m_id != (int)e.m_data)
            {
                // это не моя кнопка.
                return;
            }

            VELDETOBlackjackPlace placeModel = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            // Only seats that are not the user's are locked here; the user's own seat keeps its
            // current state.
            if (placeModel != null && !placeModel.isMyPlace() && m_btn != null)
            {
                // И у всех остальных на кнопку не нажмешь.
                m_btn.interactable = false;
            }
        }

        // наблюдаем за выходы человека из игры.
        protected void onPlaceLeave(LGEvent e)
        {
            // Seats freed outside the bet phase are not offered for joining.
            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                // Неподходящее время для этого.
                return;
            }

            if (m_id != (int)e.m_data)
            {
                // это не моя кнопка.
                return;
            }

            VELDETOBlackjackPlace placeModel = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            if (placeModel != null && placeModel.m_user == null && m_btn != null)
            {
                // Это место больше не занято.
                m_btn.interactable = true;
            }
        }

        // ход в игре.
        protected void onTurnOfferGame(LGEvent e)
        {
            // The seat that has the turn is drawn at full alpha, and the others at 0.4.
            if (m_id == (int)e.m_data)
            {
                m_image.color = Color.white;
            }
            else
            {
                m_image.color = (new Color(1.0f, 1.0f, 1.0f, 0.4f));
            }
        }

        // ошибки в игре.
        protected void onErrorTurn(LGEvent e)
        {
            // After a rejected turn in the bet phase, the user's seat is unlocked again so the
            // player can retry, since sending the request locked it.
            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                // Неподходящее время для этого.
                return;
            }
            VELDETOBlackjackPlace placeModel = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            if (placeModel != null && placeModel.isActionBetAdd() && m_btn != null)
            {
                // Это место где я.
                m_btn.interactable = true;
            }

        }

        // наблюдаем за появившимся моим правом заменить его.
        protected void onTurnOfferMy(LGEvent e)
        {
            // Unlike the other turn events, this one carries the place model itself rather than an
            // id.
            VELDETOBlackjackPlace placeModel = e.m_data as VELDETOBlackjackPlace;
            if (placeModel.m_id != m_id)
            {
                // Не наше преимущество.
                return;
            }

            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                // Неподходящее время для этого.
                return;
            }

            if (placeModel.isActionBetAdd() && m_btn != null)
            {
                // Это место где я.
                m_btn.interactable = true;
            }

        }

        /// <summary>
        /// One-shot handler that places the first bet after a join. It unsubscribes itself on the
        /// first match, before the state check, so it runs at most once per join even when the
        /// phase is no longer betting.
        /// </summary>
        protected void onFirstTurnOfferMy(LGEvent e)
        {
            VELDETOBlackjackPlace placeModel = e.m_data as VELDETOBlackjackPlace;
            if (placeModel.m_id != m_id)
            {
                // Не наше преимущество.
                return;
            }

            eventUnsign("/event/Blackjack/turn/offer/my", onFirstTurnOfferMy);

            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                // Неподходящее время для этого.
                return;
            }

            if (placeModel.isActionBetAdd())
            {
                // Это место где я.
                betAdd();
            }
        }

        // Клик по этой кнопке.
        public void click()
        {
            // The order of checks is: remove chips when delete mode is on and removal is allowed,
            // otherwise add chips, otherwise join an empty seat.
            VELDETOBlackjackPlace placeModel = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            if (placeModel == null)
            {
                // Каша.
                return;
            }
            // Remove chips only when delete mode is on and this seat allows removal.
            if (m_model.m_isDelPosition && placeModel.isActionBetDel())
            {
                // Выполнить уменьшение ставки.
                betDel();
                return;
            }
            if (placeModel != null && placeModel.isActionBetAdd())
            {
                // Выполнить увеличение ставки.
                betAdd();
                return;
            }
            if (placeModel != null && placeModel.m_user == null)
            {
                // Занять эту позицию.
                placeJoin();
            }
        }

        // Добавить фишки.
        protected void betAdd()
        {
            // Bet values are kept as chip counts; multiplying by the chip price gives cents for
            // the limit check.
            int currentBetCoins = (m_model.placeById(m_id) as VELDETOBlackjackPlace).m_allBet;
            int price = m_model.m_convention.m_chipPrice;

            // Example: with 8 chips on the seat, 5 selected, a top coin of 10 and a price of 100,
            // newBet is 1300, which exceeds maxBet of 1000. The message is shown and only 10 - 8 =
            // 2 chips are sent.
            int newBet = (currentBetCoins + m_model.coinsCurrent()) * price;
            int maxBet = m_model.m_coins[m_model.m_coins.Count - 1] * price;
            int coinsBet = m_model.coinsCurrent();

            if (newBet > maxBet)
            {

                // maxBet is passed in cents and setTextMax shows it in whole units.
                EVRONIABlackjackMessage m = (m_model.m_view as EVRONIAGame).modalCreate(EVRONIABlackjackPrefabs.modalMessage, this, true) as EVRONIABlackjackMessage;
                m.showModal(0.01f, 3.0f);
                m.setTextMax(maxBet);

                // A seat already at or above the top coin gets only the message and no request.
                if (currentBetCoins >= m_model.m_coins[m_model.m_coins.Count - 1])
                {
                    // Макс. ставка.
                    return;
                }

                // Ставим столько, сколько можно.
                coinsBet = m_model.m_coins[m_model.m_coins.Count - 1] - currentBetCoins;
            }

            // The button stays locked until a turn-offer or error event unlocks it again.
            if (m_btn != null)
            {
                // Не дать дважды нажать на ставку
                m_btn.interactable = false;
            }

            // Начать выполнение хода.
            LGData d = LGData.lgData("turn");
            d.attrAddInt("place", m_id);
            d.attrAddInt("coins", coinsBet);
            d.attrAdd("action", "bet_add");
            eventSend("/event/Blackjack/turn/send", d);
        }

        // Удалить фишки.
        protected void betDel()
        {
            int price = m_model.m_coins[0];

            int currentBetCoins = (m_model.placeById(m_id) as VELDETOBlackjackPlace).m_allBet;
            if (currentBetCoins == 0)
            {
                // Уже удалили.
                return;
            }

            // Берем последний элемент из массива фишек.
            int pos = m_model.m_coins.Count - 1;

            // Проверяем: текущая ставка целиком делится на номинал фишки?
            for (pos = m_model.m_coins.Count - 1; 0 <= pos; pos--)
            {
                // Walks the coins from largest to smallest, reducing the bet to its remainder, and
                // removes the coin at which the remainder first reaches zero. With coins [1, 5,
                // 25], a bet of 30 removes 5, a bet of 25 removes 25, and a bet of 7 removes 1.
                if (currentBetCoins >= m_model.m_coins[pos])
                {
                    currentBetCoins %= m_model.m_coins[pos];
                    if (currentBetCoins == 0)
                    {
                        break;
                    }
                }
            }

            // Не вышли за зону.
            if (pos < 0)
            {
                // If no coin brings the remainder to zero, the loop ends at -1 and the smallest
                // coin is removed instead; for example, coins [5, 25] and a bet of 3 remove 5.
                pos = 0;
            }

            if (m_btn != null)
            {
                // Не дать дважды нажать на ставку
                m_btn.interactable = false;
            }

            // Начать выполнение хода.
            LGData d = LGData.lgData("turn");
            d.attrAddInt("place", m_id);
            d.attrAddInt("coins", m_model.m_coins[pos]);
            d.attrAdd("action", "bet_del");
            eventSend("/event/Blackjack/turn/send", d);
        }

        // Начать процесс присоединения.
        protected void placeJoin()
        {
            UnityEngine.Debug.LogWarning("!!!! place_join !!!!");
            // The handler is subscribed before the join request is sent, so a seat offer arriving
            // in reply triggers the first bet automatically.
            eventSign("/event/Blackjack/turn/offer/my", onFirstTurnOfferMy);

            if (m_btn != null)
            {
                // Не дать дважды нажать на ставку
                m_btn.interactable = false;
            }

            // Начать выполнение хода.
            LGData d = LGData.lgData("place");
            d.attrAddInt("id", m_id);
            eventSend("/event/Blackjack/place/join/send", d);
        }

        // Выделяем победителя.
        protected void onShowWinForPlace(LGEvent e)
        {
            // Winner highlighting applies only in the finish phase.
            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }

            int id = (int)e.m_data;
            if (m_id == id)
            {
                m_image.color = (Color.white);
            }
            else
            {
                m_image.color = (new Color(1.0f, 1.0f, 1.0f, 0.3f));
            }
        }

        // Все закончилось (Очищаем цветовую подсветку мест).
        protected void onShowWinEnd(LGEvent e)
        {
            if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }

            // When the results display ends, every seat, including the winner's, is dimmed to 0.3
            // alpha.
            m_image.color = (new Color(1.0f, 1.0f, 1.0f, 0.3f));
        }

    }
}
