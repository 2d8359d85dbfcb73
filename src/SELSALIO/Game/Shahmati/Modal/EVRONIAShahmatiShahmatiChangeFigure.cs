/*
 * Asks the local player which figure a pawn becomes and sends that choice as part of the pending
 * move. onStart shows the black or the white set of buttons depending on the player's colour. Each
 * button, and the timer, calls doMove with the stored from, to and path id and a change code of
 * colour*10 plus the figure digit, then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Shahmati.Place;

namespace SELSALIO.Game.Shahmati.Modal
{
	/// <summary>
	/// Pawn-promotion dialog; m_data must be the local player's VELDETOShahmatiPlaceMy, and m_from,
	/// m_to and m_pathId must be set before a button is pressed.
	/// </summary>
	public class EVRONIAShahmatiShahmatiChangeFigure : EVRONIAGameModal
	{
		[HideInInspector]
		public int m_betStep;
     // properties
		public Text m_title;
		public Button m_buttonQueenBlack;
		public Button m_buttonQueen;
		public Text m_buttonQueenLabel;
		public Button m_buttonRookBlack;
		public Button m_buttonRook;
		public Text m_buttonRookLabel;
		public Button m_buttonBishopBlack;
		public Button m_buttonBishop;
		public Text m_buttonBishopLabel;
		public Button m_buttonKnightBlack;
		public Button m_buttonKnight;
        public Text m_buttonKnightLabel;
		public Button m_buttonChange;
		public Text m_buttonChangeLabel;
		public int m_pathId;
		public int m_from;
		public int m_to;

		protected override void onAwake()
		{
			base.onAwake();
			if (m_title != null) {
				m_title.text = localizable("shahmati.game.modal_pawn");
			}
			m_buttonQueenLabel.text = localizable("shahmati.game.modal_queen");
			m_buttonRookLabel.text = localizable("shahmati.game.modal_rook");
			m_buttonBishopLabel.text = localizable("shahmati.game.modal_bishop");
			m_buttonKnightLabel.text = localizable("shahmati.game.modal_knight");

		}

		protected override void onStart()
		{
			base.onStart();


			// Colour 2 shows the black buttons; any other colour shows the white ones.
			if ((m_data as VELDETOShahmatiPlaceMy).m_color == 2) {
				m_buttonQueenBlack.gameObject.SetActive(true);
				m_buttonRookBlack.gameObject.SetActive(true);
				m_buttonBishopBlack.gameObject.SetActive(true);
				m_buttonKnightBlack.gameObject.SetActive(true);

				m_buttonQueen.gameObject.SetActive(false);
				m_buttonRook.gameObject.SetActive(false);
				m_buttonBishop.gameObject.SetActive(false);
				m_buttonKnight.gameObject.SetActive(false);
			} else {

				m_buttonQueenBlack.gameObject.SetActive(false);
				m_buttonRookBlack.gameObject.SetActive(false);
				m_buttonBishopBlack.gameObject.SetActive(false);
				m_buttonKnightBlack.gameObject.SetActive(false);

				m_buttonQueen.gameObject.SetActive(true);
				m_buttonRook.gameObject.SetActive(true);
				m_buttonBishop.gameObject.SetActive(true);
				m_buttonKnight.gameObject.SetActive(true);
			}
		}

		// delegetes
		public void onButtonMinusTouch()
		{
		}

		public void onButtonPlusTouch()
		{
		}

		public void onButtonQueenTouch()
		{
			VELDETOShahmatiPlaceMy q = m_data as VELDETOShahmatiPlaceMy;
			// Queen is digit 5, rook 4, bishop 3 and knight 2, so for colour 2 a queen sends
			// change code 25.
			q.doMove(m_from, m_to, m_pathId, q.m_color * 10 + 5);
			hideModal();
		}

		public void onButtonRookTouch()
		{
			VELDETOShahmatiPlaceMy q = m_data as VELDETOShahmatiPlaceMy;
			q.doMove(m_from, m_to, m_pathId, q.m_color * 10 + 4);
			hideModal();
		}

		public void onButtonBishopTouch()
		{
			VELDETOShahmatiPlaceMy q = m_data as VELDETOShahmatiPlaceMy;
			q.doMove(m_from, m_to, m_pathId, q.m_color * 10 + 3);
			hideModal();
		}

		public void onButtonKnightTouch()
		{
			VELDETOShahmatiPlaceMy q = m_data as VELDETOShahmatiPlaceMy;
			q.doMove(m_from, m_to, m_pathId, q.m_color * 10 + 2);
			hideModal();
		}

        /// <summary>
        /// When time runs out, the pawn becomes a queen, the same as pressing the queen button.
        /// </summary>
        protected override void onTimer()
		{
			VELDETOShahmatiPlaceMy q = m_data as VELDETOShahmatiPlaceMy;
			q.doMove(m_from, m_to, m_pathId, q.m_color * 10 + 5);
			hideModal();
		}
	};
};
