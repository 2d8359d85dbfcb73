/*
 * Runs the trump-choice dialog for the local player. It starts with no suit chosen and all four
 * suit images dimmed. Touching a suit stores its code and lights only that image. Bet sends the
 * chosen suit, and Pass or the timer sends suit 0. Either sends it through the local player's
 * place, only while the game is still in the trump phase, and then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;


using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;

using SELSALIO.Game.Joker.Place;

namespace SELSALIO.Game.Joker.Modal
{
    public class EVRONIAJokerTrump : EVRONIAGameModal
    {
        /// <summary>
        /// 0 means no suit is chosen; the suit buttons set 4, 3, 2 or 1, so the image order is the
        /// reverse of the code order.
        /// </summary>
        [HideInInspector]  public int m_suit;

        public Text m_title;
        public Image m_imageSuit1;
        public Image m_imageSuit2;
        public Image m_imageSuit3;
        public Image m_imageSuit4;
        public Button m_buttonBet;
        public Text m_buttonBetLabel;
        public Button m_buttonPass;
        public Text m_buttonPassLabel;

        #region LGView: private methods

        protected override void onAwake()
        {
            base.onAwake();

            m_title.text = localizable("joker.game.trump_title", "");
            if (m_buttonBetLabel != null)
                m_buttonBetLabel.text = localizable("joker.game.trump_bet", "");
            if (m_buttonPassLabel != null)
                m_buttonPassLabel.text = localizable("joker.game.trump_pass", "");

            // The choice is reset here, so Bet stays disabled until a suit is touched.
            m_suit = 0;
            // Alpha 0.4 marks a suit image that is not chosen, and alpha 1 marks the chosen one.
            m_imageSuit1.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit2.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit3.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit4.color = new Color(1f, 1f, 1f, 0.4f);
        }

        #endregion

        #region EVRONIAJokerTrump: handlers

        public void onButtonSuit1Touch()
        {
            m_suit = 4;
            m_imageSuit1.color = new Color(1f, 1f, 1f, 1f);
            m_imageSuit2.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit3.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit4.color = new Color(1f, 1f, 1f, 0.4f);
        }

        public void onButtonSuit2Touch()
        {
            m_suit = 3;
            m_imageSuit1.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit2.color = new Color(1f, 1f, 1f, 1f);
            m_imageSuit3.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit4.color = new Color(1f, 1f, 1f, 0.4f);
        }

        public void onButtonSuit3Touch()
        {
            m_suit = 2;
            m_imageSuit1.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit2.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit3.color = new Color(1f, 1f, 1f, 1f);
            m_imageSuit4.color = new Color(1f, 1f, 1f, 0.4f);
        }

        public void onButtonSuit4Touch()
        {
            m_suit = 1;
            m_imageSuit1.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit2.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit3.color = new Color(1f, 1f, 1f, 0.4f);
            m_imageSuit4.color = new Color(1f, 1f, 1f, 1f);
        }

        public void onButtonBetTouch()
        {
            // With no suit chosen, the touch is ignored and the dialog stays open.
            if (m_suit == 0) 
            {
                return;
            }

            // m_data must be the local player's place; the trump call is sent through that place's
            // own trump method.
            VELDETOJokerPlaceMy place = m_data as VELDETOJokerPlaceMy;
            // If the game has already left the trump phase, nothing is sent, but the dialog still
            // closes.
            if (place.m_gameJoker.m_state == VELDETOJoker.stateTrump) 
            {
                place.trump(0f, m_suit);
            }

            hideModal();
        }

        public void onButtonPassTouch()
        {
            VELDETOJokerPlaceMy place = m_data as VELDETOJokerPlaceMy;
            if (place.m_gameJoker.m_state == VELDETOJoker.stateTrump) 
            {
                // Passing is sent as suit 0, the same value that means no suit in m_suit.
                place.trump(0f, 0);
            }

            hideModal();
        }

        /// <summary>
        /// When the dialog's time runs out, it acts as if the player pressed Pass.
        /// </summary>
        protected override void onTimer()
        {
            onButtonPassTouch();
        }

        #endregion

        public void update()
        {
        }
    }
}
