/*
 * Dialog that asks the local player whether to swap a card with the trump card. Replace calls
 * replace(0) on the VELDETODebertzPlaceMy in m_data and closes the dialog. Continue, or the
 * modal's timer, only closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Debertz.Place;

namespace SELSALIO.Game.Debertz.Modal {
	public class EVRONIADebertzReplace : EVRONIAGameModal {

		public Text m_title;
		public Text m_message;
		public Button m_buttonReplace;
		public Text m_buttonReplaceLabel;
		public Button m_buttonContinue;
		public Text m_buttonContinueLabel;

		/// <summary>
		/// Sets all four captions from localized keys once, when the dialog wakes.
		/// </summary>
		protected override void onAwake() {
			base.onAwake();

			m_title.text = localizable("debertz.game.replace_title");

			m_message.text = localizable("debertz.game.replace_message");

			m_buttonReplaceLabel.text = localizable("debertz.game.replace_replace");

			m_buttonContinueLabel.text = localizable("debertz.game.replace_continue");
		}

		/// <summary>
		/// m_data must be an VELDETODebertzPlaceMy, because the cast result is used without a null
		/// check.
		/// </summary>
		public void onReplaceTouch() {
			(m_data as VELDETODebertzPlaceMy).replace(0.0f);
			hideModal();
		}

		public void onContinueTouch() {
			hideModal();
		}

		/// <summary>
		/// A timeout counts as declining the swap.
		/// </summary>
		protected override void onTimer() {
			onContinueTouch();
		}

		public void update() {
		}
	}
}
