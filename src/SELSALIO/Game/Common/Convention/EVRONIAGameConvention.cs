using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Convention
{
	/// <summary>
	/// "Create table" form. create(adapter) sets m_adapter; the game's subclass then sets m_model
	/// in its onCreate (loadDefault), and onStart shows the model in the common widgets: seats,
	/// stake, time, and the create button, which hands the model to the adapter.
	/// </summary>
	public class EVRONIAGameConvention : EVRONIAObject, ILGVGameConvention
	{
		[SerializeField] protected Text m_placeCountTitle;
		[SerializeField] protected EVRONIASelectableGroup m_placeCountSelectable;
		[SerializeField] protected Text m_betTitle;
		[SerializeField] protected Dropdown m_betDropdown;
		[SerializeField] protected Text m_timeTitle;
		[SerializeField] protected Dropdown m_timeGameDropdown;
		[SerializeField] protected Text m_timeGame;
		[SerializeField] protected Text m_timeTurn;
		[SerializeField] protected Button m_createButton;

		public LGAGame m_adapter { get; set; }
		public VELDETOGameConvention m_model;

		// The model's choice lists, as the widgets show them.
		protected List<int> m_betsList;
		protected List<string> m_timesList;

		protected override void onCreate()
		{
			base.onCreate();
			LGAGame adapter = m_context as LGAGame;
			if (adapter != null)
				m_adapter = adapter;
		}

		protected override void onStart()
		{
			base.onStart();
			if (m_model == null)
				return;

			m_betsList = m_model.m_betsList;
			m_timesList = m_model.m_timesList;

			if (m_placeCountTitle != null)
				m_placeCountTitle.text = localizable("game.game_convention_players");
			if (m_placeCountSelectable != null)
			{
				foreach (EVRONIASelection s in m_placeCountSelectable.m_toggles)
				{
					EVRONIASelection selection = s;
					s.m_toggle.isOn = s.m_value == m_model.m_placeCount.ToString();
					s.m_toggle.onValueChanged.AddListener(on => { if (on) onPlacesChange(selection.m_value); });
				}
			}

			if (m_betTitle != null)
				m_betTitle.text = localizable("game.game_convention_bet");
			if (m_betDropdown != null)
			{
				List<string> bets = new List<string>();
				foreach (int bet in m_betsList)
					bets.Add(LGCommon.moneyFormatted(bet / 100));
				m_betDropdown.ClearOptions();
				m_betDropdown.AddOptions(bets);
				m_betDropdown.value = m_betsList.IndexOf(m_model.m_bet);
				m_betDropdown.RefreshShownValue();
				m_betDropdown.onValueChanged.AddListener(onBetChange);
			}

			if (m_timeTitle != null)
				m_timeTitle.text = localizable("game.game_convention_time");
			if (m_timeGameDropdown != null)
			{
				m_timeGameDropdown.ClearOptions();
				m_timeGameDropdown.AddOptions(m_timesList);
				m_timeGameDropdown.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);
				m_timeGameDropdown.RefreshShownValue();
				m_timeGameDropdown.onValueChanged.AddListener(onTimeChange);
			}
			showTimes();

			if (m_createButton != null)
			{
				m_createButton.interactable = m_model.checkBalance();
				m_createButton.onClick.AddListener(onCreateTouch);
			}
		}

		protected void onPlacesChange(string value)
		{
			if (m_model != null)
				m_model.m_placeCount = LGCommon.stringToInt(value);
		}

		/// <summary>
		/// A stake is bought as chips: the chip price follows it, and the table can only be made
		/// when the balance covers it.
		/// </summary>
		protected void onBetChange(int index)
		{
			if (m_model == null || index < 0 || index >= m_betsList.Count)
				return;

			m_model.m_bet = m_betsList[index];
			m_model.m_betMax = m_model.m_bet;
			m_model.m_chipPrice = m_model.m_chipCount > 0 ? m_model.m_bet / m_model.m_chipCount : 0;
			if (m_createButton != null)
				m_createButton.interactable = m_model.checkBalance();
		}

		protected void onTimeChange(int index)
		{
			if (m_model == null || index < 0 || index >= m_model.m_timeGameList.Count || index >= m_model.m_timeTurnList.Count)
				return;

			m_model.m_timeGame = m_model.m_timeGameList[index];
			m_model.m_timeTurn = m_model.m_timeTurnList[index];
			showTimes();
		}

		// Seconds as mm:ss: 180 shows "03:00".
		protected void showTimes()
		{
			if (m_timeGame != null)
				m_timeGame.text = (m_model.m_timeGame / 60).ToString("00") + ":" + (m_model.m_timeGame % 60).ToString("00");
			if (m_timeTurn != null)
				m_timeTurn.text = (m_model.m_timeTurn / 60).ToString("00") + ":" + (m_model.m_timeTurn % 60).ToString("00");
		}

		/// <summary>
		/// A table made from this form is no quick-search result, so the search filter is dropped.
		/// </summary>
		protected void onCreateTouch()
		{
			if (m_model == null || m_adapter == null || !m_model.checkBalance())
				return;

			VELDETOGameConvention.g_currentFilter = null;
			m_adapter.gameApplyConvention(m_model);
		}

		/// <summary>
		/// Back to the form after the server refused the convention.
		/// </summary>
		public void showConvention()
		{
			if (m_adapter != null && m_adapter.window != null)
			{
				m_adapter.window.SetActiveBackload(false);
				m_adapter.window.SetActiveConvention(true);
			}
			show();
		}

		public void destroy()
		{
			retire(true);
		}
	}
}
