/*
 * Dialog in which the local player names a trump suit or passes. update fills up to three suit
 * buttons from 1-based suit numbers. Each suit button stores its suit in m_suit and dims the other
 * two. Bet and Pass hand the choice to the VELDETODebertzPlaceMy in m_data and then close the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Debertz.Place;

namespace SELSALIO.Game.Debertz.Modal {
	public class EVRONIADebertzBet : EVRONIAGameModal {
		/// <summary>
		/// Suit chosen so far. 0 means no choice, and while it stays 0 the Bet button does nothing.
		/// </summary>
		[HideInInspector]
		public int m_suit;

		public Text m_title;
		public Button m_buttonSuit1;
		public Image m_imageSuit1;
		public int m_suit1;
		public Button m_buttonSuit2;
		public Image m_imageSuit2;
		public int m_suit2;
		public Button m_buttonSuit3;
		public Image m_imageSuit3;
		public int m_suit3;

		/// <summary>
		/// Indexed by suit number minus one, so suit 3 shows m_suits[2].
		/// </summary>
		public Sprite[] m_suits;

		public Button m_buttonBet;
		public Text m_buttonBetLabel;
		public Button m_buttonPass;
		public Text m_buttonPassLabel;

		protected override void onAwake() {
			base.onAwake();

			m_title.text = localizable("debertz.game.bet_title");

			if (m_buttonBetLabel != null)
				m_buttonBetLabel.text = localizable("debertz.game.bet_make");

			if (m_buttonPassLabel != null)
				m_buttonPassLabel.text = localizable("debertz.game.bet_pass");
		}

		protected override void onStart() {
			base.onStart();
		}

		/// <summary>
		/// The chosen suit gets full alpha and the others drop to 0.4. The next two handlers do the
		/// same for their own button.
		/// </summary>
		public void onButtonSuit1Touch() {
			m_suit = m_suit1;
			m_imageSuit1.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			m_imageSuit2.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
			m_imageSuit3.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
		}

		public void onButtonSuit2Touch() {
			m_suit = m_suit2;
			m_imageSuit1.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
			m_imageSuit2.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			m_imageSuit3.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
		}

		public void onButtonSuit3Touch() {
			m_suit = m_suit3;
			m_imageSuit1.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
			m_imageSuit2.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
			m_imageSuit3.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		/// <summary>
		/// With no suit chosen the dialog stays open. m_data is used right after the cast, so it
		/// must be a VELDETODebertzPlaceMy. The bet is sent only during stateTrump, but the dialog
		/// closes either way.
		/// </summary>
		public void onButtonBetTouch() {
			if (m_suit == 0)
				return;
			VELDETODebertzPlaceMy place = m_data as VELDETODebertzPlaceMy;
			if (place.m_gameDebertz.m_state == VELDETODebertz.stateTrump)
				place.bet(0.01f, m_suit);
			hideModal();
		}

		public void onButtonPassTouch() {
			VELDETODebertzPlaceMy place = m_data as VELDETODebertzPlaceMy;
			if (place.m_gameDebertz.m_state == VELDETODebertz.stateTrump)
				place.pass(0.01f);
			hideModal();
		}

		public void update(int s1, int s2, int s3) {
			m_suit1 = s1;
			m_suit2 = s2;
			m_suit3 = s3;
			if (s1 == 0)
				m_buttonSuit1.gameObject.SetActive(false);
			else
				m_imageSuit1.overrideSprite = m_suits[s1 - 1];
			if (s1 == 0)
				m_buttonSuit2.interactable = false;
			else {
				m_imageSuit1.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
				m_imageSuit2.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
				m_imageSuit3.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
			}
			m_imageSuit2.overrideSprite = m_suits[s2 - 1];
			if (s3 == 0)
				m_buttonSuit3.gameObject.SetActive(false);
			else
				m_imageSuit3.overrideSprite = m_suits[s3 - 1];
			
			// For update(0, 2, 0), buttons 1 and 3 are hidden, button 2 cannot be pressed and
			// m_suit is preset to 2, so Bet works at once. Otherwise all three start dimmed and a
			// choice is needed.
			if (s1 == 0) {
				m_suit = s2;
			} else {
				m_suit = 0;
			}
		}
	}
}
