/*
 * A chip-denomination toggle: its label shows the coin's price, and switching it on tells the
 * model which coin or mode is selected.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine.UI;
using SELSALIO.Game.Blackjack.Common;

namespace SELSALIO.Game.Blackjack {
	public class EVRONIABlackjackCoin : EVRONIAObject {
		public Text m_txt;
		public int m_id;
		public LGGameToggleGroup m_group;
		protected Toggle m_selfToggle;
		protected VELDETOBlackjack m_model;
		protected override void onCreate() {
			base.onCreate();
			m_model = (VELDETOBlackjack)m_context;
			m_selfToggle = GetComponent<Toggle>();
			// m_id is 1-based into m_coins. A price of 50 and a coin of 10 give a label of 500 /
			// 100 = 5.
			if (m_txt != null && m_id > 0) {
				int chipPrice = m_model.m_convention.m_chipPrice;
				int chipValue = m_model.m_coins[m_id - 1];
				m_txt.text = LGCommon.moneyFormattedPokerShort((chipPrice * chipValue) / 100);
			}
		}
		public void onChangeCoin() {
			if (m_model == null) return;
			if (m_selfToggle.isOn == true) {
				m_model.coinIdSet(m_id);
				if (m_group) {
					m_group.selectToggle(m_selfToggle);
				}
			}
			// The sound plays on every toggle change, including switching off.
			AudioManager.instance().toggleBet();
		}
		/// <summary>
		/// Sets the model's delete-position flag instead of a coin id, and only when the toggle
		/// turns on.
		/// </summary>
		public void onSelectClear() {
			if (m_model == null) return;
			if (m_selfToggle.isOn == true) {
				Debug.LogWarning("onSelectClear  id=" + m_id);
				m_model.m_isDelPosition = true;
				if (m_group) {
					m_group.selectToggle(m_selfToggle);
				}
			}
			AudioManager.instance().toggleBet();
		}
	}
}
