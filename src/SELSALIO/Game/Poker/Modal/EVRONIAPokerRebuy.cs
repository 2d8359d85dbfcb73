/*
 * Rebuy prompt for a poker player. onAwake fills the title, question and both button labels from
 * localized keys. One button tops up coins through the place model held in m_data, and the other
 * leaves the game through the owner.
 */
using SELSALIO.Game.Common.Place;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Poker.Modal
{
	public class EVRONIAPokerRebuy : SELSALIO.Game.Common.Modal.EVRONIAGameModal
	{
		public Text		m_title;
		public Text		m_message;
		public Button	m_buttonRebuy;
		public Text		m_buttonRebuyLabel;
		public Button	m_buttonExit;
		public Text		m_buttonExitLabel;

		protected override void  onAwake()
		{
			base.onAwake();
			m_title.text = localizable("poker.poker_rebuy_title");
			m_message.text = localizable("poker.poker_rebuy_question");
			m_buttonRebuyLabel.text = localizable("poker.poker_rebuy");
			m_buttonExitLabel.text = localizable("poker.poker_rebuy_exit");
		}

		public void onRebuy()
		{
			(m_data as Place.VELDETOPokerPlaceMy).turnSetCoins();
			hideModal();
		}

		public void onExit()
		{
			hideModal();
			m_owner.gameDrop();
		}

		/// <summary>
		/// A timeout counts as declining the rebuy.
		/// </summary>
		protected override void onTimer()
		{
			onExit();
		}

		public void update()
		{
		}
	}    
}
