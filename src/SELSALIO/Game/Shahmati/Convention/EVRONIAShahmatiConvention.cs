/*
 * Drives the chess table settings screen. onAwake localizes the colour and side-swap labels,
 * onCreate builds a default VELDETOShahmatiConvention as the model, and onStart copies the model's
 * colour, swap flag and time control into the widgets. UI callbacks then write the user's choices
 * back into that shared model. The time dropdowns and their labels are optional: every step that
 * touches them checks that both dropdowns are set.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Shahmati.Convention
{
	/// <summary>
	/// Settings screen for chess tables, bound to an VELDETOShahmatiConvention model.
	/// </summary>
	public class EVRONIAShahmatiConvention : EVRONIAGameConvention
	{
		[SerializeField]
		protected Text m_vyborCvetaTitle;
		[SerializeField]
		protected EVRONIASelectableGroup m_vyborCvetaSelectable;
		[SerializeField]
		protected Text m_changeColorTitle;
		[SerializeField]
		protected EVRONIASelectableGroup m_changeColorSelectable;

		[SerializeField]
		protected Text m_timeGameShahmati;
		[SerializeField]
		protected Dropdown m_timeGameDropdownShahmati;
		[SerializeField]
		protected Text m_timeTurnShahmati;
		[SerializeField]
		protected Dropdown m_timeTurnDropdownShahmati;

		protected EVRONIAShahmatiConvention() : base()
		{
		}

		// view actions
		//// actions
		protected override void onAwake()
		{
			base.onAwake();

			m_vyborCvetaTitle.text = localizable("shahmati.convention.cvet");
			m_vyborCvetaSelectable.getSelectable(0).text = localizable("shahmati.convention.white");
			m_vyborCvetaSelectable.getSelectable(1).text = localizable("shahmati.convention.black");

			m_changeColorTitle.text = localizable("shahmati.convention.change_color");
			m_changeColorSelectable.getSelectable(0).text = localizable("shahmati.convention.change_color_on");
			m_changeColorSelectable.getSelectable(1).text = localizable("shahmati.convention.change_color_off");
		}

		/// <summary>
		/// If loadDefault fails, the model is not replaced, and onStart then returns early because
		/// the cast gives null.
		/// </summary>
		protected override void onCreate()
		{
			base.onCreate();
			VELDETOShahmatiConvention m = new VELDETOShahmatiConvention(m_adapter.gameHandle());
			if (!m.loadDefault()) {
				return;
			}

			m_model = m;

		}

		protected override void onStart()
		{
			base.onStart();
			VELDETOShahmatiConvention m = m_model as VELDETOShahmatiConvention;
			if (m == null) {
				return;
			}

			if (m_timeTurnDropdownShahmati != null && m_timeGameDropdownShahmati != null) {
				// Minutes have no padding and seconds have two digits: 352 s gives "5:52" and 600
				// s gives "10:00".
				m_timeGameShahmati.text = (m_model.m_timeGame / 60).ToString() + ":" + (m_model.m_timeGame % 60).ToString("00"); //352 seconds to 5m 52s
				m_timeTurnShahmati.text = (m_model.m_timeTurn / 60).ToString() + ":" + (m_model.m_timeTurn % 60).ToString("00");

				m_timeTitle.text = localizable("game.game_convention_time");
				m_timeGameDropdownShahmati.ClearOptions();
				m_timeGameDropdownShahmati.AddOptions(m_timesList);
				// The index is taken from m_timeGameList, so the current game time must be one of
				// its entries; otherwise IndexOf gives -1.
				m_timeGameDropdownShahmati.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);

				m_timeTurnDropdownShahmati.ClearOptions();
				m_timeTurnDropdownShahmati.AddOptions(m_timesList);
				m_timeTurnDropdownShahmati.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);
			}
			// Colour values are "1" (white) or "2" (black); the swap flag is shown as "1" for on
			// and "2" for off.
			m_vyborCvetaSelectable.setSelected(m.m_color.ToString());
			m_changeColorSelectable.setSelected(m.m_colorChange ? "1" : "2");

			if (m_timeTurnDropdownShahmati != null && m_timeGameDropdownShahmati != null) {
				m_timeGameDropdownShahmati.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);
				m_timeTurnDropdownShahmati.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);
			}
		}

		/// <summary>
		/// num is a dropdown index into the index-aligned turn and game time lists. For example,
		/// index 2 sets 5 s per turn and 1800 s per game, and the labels become "00:05" and "30:00"
		/// because minutes are zero-padded here.
		/// </summary>
		public void onTimeChangeShahmati(int num)
		{
			m_model.m_timeTurn = m_model.m_timeTurnList[num];
			m_model.m_timeGame = m_model.m_timeGameList[num];

			m_timeTurnShahmati.text = (m_model.m_timeTurn / 60).ToString("00") + ":" + (m_model.m_timeTurn % 60).ToString("00"); //352 seconds to 5m 52s
			m_timeGameShahmati.text = (m_model.m_timeGame / 60).ToString("00") + ":" + (m_model.m_timeGame % 60).ToString("00");
		}

		public void onVyborCvetaChange(bool b)
		{
			(m_model as VELDETOShahmatiConvention).m_color = LGCommon.stringToInt(m_vyborCvetaSelectable.selectedValue());
		}

		/// <summary>
		/// Only the value "1" turns swapping on; any other value turns it off.
		/// </summary>
		public void onChangeColorChange(bool b)
		{
			(m_model as VELDETOShahmatiConvention).m_colorChange = LGCommon.stringToInt(m_changeColorSelectable.selectedValue()) == 1;
		}
	}
}
