/*
 * Lets the local player step through the trick-count variants held by the VELDETOPrefPlaceMy in
 * m_data and submit one, or submit the place's self-game order instead.
 * updateWindowDataWithSelfGameVariants must run before any touch handler: it resets the index to
 * 0, shows the first variant and sets which buttons are enabled. onUpTouch and onDownTouch move
 * the index, then recompute Up and Down through the two predicates. Each submitting handler calls
 * turnRequestSelfGame and then hideModal.
 */
using UnityEngine;

using UnityEngine.UI;

using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Pref.Place;

namespace SELSALIO.Game.Pref.Modal
{
	/// <summary>
	/// Modal for choosing a trick count to play alone; m_data must be an VELDETOPrefPlaceMy, since
	/// every handler casts it with "as" and dereferences the result.
	/// </summary>
	public class EVRONIAPrefSelfGameRequest : EVRONIAGameModal
	{
		public Text m_title;
		public Button m_buttonSelfGame;
		public Text m_buttonSelfGameLabel;
		public Text m_vzyatkaLabel;
		public Text m_vzyatka;
		public Button m_buttonUp;
		public Text m_buttonUpLabel;
		public Button m_buttonDown;
		public Text m_buttonDownLabel;
		public Button m_buttonOk;
		public Text m_buttonOkLabel;
		public Button m_buttonCancel;
		public Text m_buttonCancelLabel;
		/// <summary>
		/// Position in place.m_selfGameVariants of the value shown in m_vzyatka.
		/// </summary>
		private int m_selfGameValueIndex;

		protected override void onAwake()
		{
			base.onAwake();
		}

		private bool isPossibleUpSelfGame()
		{
			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			// True while a later variant exists; with three variants, Up is enabled at index 0 and
			// 1 and disabled at 2.
			return m_selfGameValueIndex < place.m_selfGameVariants.Count - 1;
		}
		
		private bool isPossibleDownSelfGame()
		{
			return m_selfGameValueIndex > 0;	
		}

		public void updateWindowDataWithSelfGameVariants()
		{
			m_title.text = localizable("pref.game.request_self_game_title");
			m_vzyatkaLabel.text = localizable("pref.game.request_self_game_take");

			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;

			// Index 0 is read straight away, so the variant list must hold at least one entry.
			m_selfGameValueIndex = 0;
			m_vzyatka.text = place.m_selfGameVariants[m_selfGameValueIndex].ToString();

			m_buttonUp.interactable = isPossibleUpSelfGame();
			m_buttonDown.interactable = isPossibleDownSelfGame();
			// Enabled only when the enum's numeric value is above 1.
			m_buttonSelfGame.interactable = (int)place.m_selfGameOrder > 1;
			
			if (m_buttonSelfGameLabel != null)
			{
				m_buttonSelfGameLabel.text = localizable("pref.game.request_self_game_self_game");
			}

			if (m_buttonOkLabel != null)
			{
				m_buttonOkLabel.text = localizable("pref.game.request_self_game_ok");
			}
			
			if (m_buttonCancelLabel != null)
			{
				m_buttonCancelLabel.text = localizable("pref.game.request_self_game_cancel");
			}	
		}
		
		// методы-события вьюхи
		public void onSelfGameTouch()
		{
			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			// Sends the order's integer value, not the chosen variant.
			place.turnRequestSelfGame((int)place.m_selfGameOrder);

			hideModal();
		}
		
		public void onUpTouch()
		{
			// There is no bound check here; this relies on Up being non-interactable at the last
			// index.
			m_selfGameValueIndex ++;

			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			m_vzyatka.text = place.m_selfGameVariants[m_selfGameValueIndex].ToString();
			
			m_buttonUp.interactable = isPossibleUpSelfGame();
			m_buttonDown.interactable = isPossibleDownSelfGame();
		}

		public void onDownTouch()
		{
			// This likewise relies on Down being disabled at index 0.
			m_selfGameValueIndex --;

			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			m_vzyatka.text = place.m_selfGameVariants[m_selfGameValueIndex].ToString();
			
			m_buttonUp.interactable = isPossibleUpSelfGame();
			m_buttonDown.interactable = isPossibleDownSelfGame();
		}

		public void onOkTouch()
		{
			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			// Sends the variant value itself, not its index.
			place.turnRequestSelfGame(place.m_selfGameVariants[m_selfGameValueIndex]);

			hideModal();
		}

		public void onCancelTouch()
		{
			hideModal();	
		}
	}
}
