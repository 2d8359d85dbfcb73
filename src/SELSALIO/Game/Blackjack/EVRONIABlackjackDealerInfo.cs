/*
 * Shows the dealer's hand value and backdrop image for each game state, and reveals the final
 * value after the dealer's finish event. State changes go through setState. The finish event
 * writes the final text and fades the text object back in.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using System;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack {
	public class EVRONIABlackjackDealerInfo : EVRONIAObject {
		public Text m_txt;
		public EVRONIAObject m_txtObj;
		public Image m_image;
		protected VELDETOBlackjack m_model;
		protected override void onCreate() {
			base.onCreate();
			m_model = (VELDETOBlackjack)m_context;
			setState();
			eventSign("/event/Blackjack/change/state", onChangeState);
			eventSign("/event/Blackjack/Finish/show/dealer/end", new System.Action<LGEvent>(onFinishShowDealerEnd));
        }
		protected override void onRetire() {
			CancelInvoke();
			eventUnsign("/event/Blackjack/change/state", new System.Action<LGEvent>(onChangeState));
			eventUnsign("/event/Blackjack/Finish/show/dealer/end", new System.Action<LGEvent>(onFinishShowDealerEnd));
			base.onRetire();
		}
		protected void onChangeState(LGEvent e) {
			setState();
		}
		protected void onTurnOfferGame(LGEvent e) {
			setState();
		}
		/// <summary>
		/// In the betting state, clears the text and makes the image fully transparent. In the game
		/// state, shows the image and the full weight string. In the finish state, fades the text
		/// object out over 0.5. Other states change nothing.
		/// </summary>
		protected void setState() {
			if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet) {
				m_txt.text = "";
				if (m_image != null) {
					m_image.color = new Color(1, 1, 1, 0);
				}
			} else
			if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame) {
				if (m_image != null) {
					m_image.color = Color.white;
				}
                m_txt.text = m_model.m_dealerWeights;
            } else
			if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish) {
				if (m_image != null) {
					m_image.color = Color.white;
				}
				if (m_txtObj != null) {
					m_txtObj.alphaTo(0f, 0.5f, 0);
				}
			}
        }
		protected void onFinishShowDealerEnd(LGEvent e) {
			if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet) {
				return;
			}
            // Keeps only the part before the first '/': "a/b" shows "a", and a string with no '/'
            // is shown whole.
            m_txt.text = m_model.m_dealerWeights.Split('/')[0];
            // A weight flag of 1 replaces the number with the word.
            if (m_model.m_weightBlackjack == 1) {
                m_txt.text = "BLACKJACK";
            }
            if (m_txtObj != null) {
				m_txtObj.alphaTo(1f, 0.5f, 0);
			}
		}
    }
}
