using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Convention
{
	/// <summary>
	/// Quick-play form over a lobby preset. create(table) takes the table whose convention node is
	/// named by the preset key; the game's subclass loads m_model with loadQuick(m_key). The stake
	/// range runs from m_betPos to m_betMaxPos in m_betsList, and create starts the quick search.
	/// </summary>
	public class EVRONIAGameQuickConvention : EVRONIAObject
	{
		[SerializeField] protected Text m_betTitle;
		[SerializeField] protected Text m_bet;
		[SerializeField] protected Text m_betMax;
		[SerializeField] protected Button m_createButton;

		public VELDETOGameConvention m_model;
		protected VELDETOTable m_table;
		protected string m_key;

		protected List<int> m_betsList;
		protected int m_betPos;
		protected int m_betMaxPos;

		protected override void onCreate()
		{
			base.onCreate();
			m_table = m_context as VELDETOTable;
			m_key = (m_table != null && m_table.m_convention.m_xml != null) ? m_table.m_convention.m_xml.name() : "";
		}

		protected override void onStart()
		{
			base.onStart();
			if (m_model == null)
				return;

			m_betsList = m_model.m_betsList;
			m_betPos = Mathf.Max(0, m_betsList.IndexOf(m_model.m_bet));
			m_betMaxPos = Mathf.Max(m_betPos, m_betsList.IndexOf(m_model.m_betMax));

			if (m_betTitle != null)
				m_betTitle.text = localizable("game.game_convention_bet");
			if (m_betMax != null)
				m_betMax.text = (m_model.m_chipCount * m_model.m_betMax / 100).ToString();
			if (m_createButton != null)
				m_createButton.onClick.AddListener(onCreateTouch);

			onBetUpdate();
		}

		/// <summary>
		/// Shows the stake and allows the search only when the balance covers it.
		/// </summary>
		protected virtual void onBetUpdate()
		{
			if (m_bet != null)
				m_bet.text = (m_model.m_chipCount * m_model.m_chipPrice / 100).ToString();
			if (m_createButton != null)
				m_createButton.interactable = m_model.checkBalance();
		}

		/// <summary>
		/// The table goes to the game scene as a quick search: its convention carries the filters,
		/// and they stay the current filter, so "better table" searches alike.
		/// </summary>
		protected void onCreateTouch()
		{
			if (m_model == null || m_table == null || !m_model.checkBalance())
				return;

			LGData convention = m_model.saveConvention(true);
			if (convention == null)
				return;

			VELDETOGameConvention.g_currentFilter = convention.node("filters").clone("conditions");
			m_table.m_convention.m_xml = convention;
			m_table.m_wantToQuickPlay = true;
			eventSend("/game/quick/apply_quick_convention", m_table);
		}
	}
}
