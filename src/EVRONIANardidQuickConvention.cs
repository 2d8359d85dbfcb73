/*
 * Runs the quick-game form for nardi, where the time and mars groups allow several selections and
 * store them as filters on a VELDETONardiConvention model. onCreate loads the model for m_key. For
 * the keys "mars" and "nomars" it also records a preferred mars setting and prefers the first time
 * pair. onStart restores the saved filters into the groups and runs both change handlers, so the
 * model's concrete fields match what is shown. When a group does not have exactly one value
 * selected, the preference flags choose the value. onBetUpdate recomputes mars, chip count, the
 * displayed stake and the create button's state; the lower-bet stepper calls it after each step.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Convention;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;


public class EVRONIANardidQuickConvention : EVRONIAGameQuickConvention
{
	[SerializeField]
	protected Text m_timeTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_timeSelectable;
	
	[SerializeField]
	protected Text m_marsTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_marsSelectable;
	
	protected Boolean m_preferQuick = false;
	protected Boolean m_preferMars = false;
	
	
	protected EVRONIANardidQuickConvention()
	{
		
	}
	protected override void onAwake()
	{	
		base.onAwake();
		
		if (m_timeTitle != null)
		{
			m_timeTitle.text = localizable("nardi.nardi_convention_time");
		}
		
		if (m_timeSelectable != null)
		{
			// These time labels are fixed rich-text strings with italics; they are not looked up
			// through localizable.
			m_timeSelectable.getSelectable(0).text = "1m <i>+20s</i>";
			m_timeSelectable.getSelectable(1).text = "3m <i>+50s</i>";
		}
		
		if (m_marsTitle != null)
		{
			m_marsTitle.text = localizable("nardi.nardi_convention_mars");
		}
			
		if (m_marsSelectable != null)
		{
			m_marsSelectable.getSelectable(0).text = localizable("nardi.nardi_info_yes");
			m_marsSelectable.getSelectable(1).text = localizable("nardi.nardi_info_no");
		}
	}
	
	protected override void onCreate()
	{		
		base.onCreate();
				
		VELDETONardiConvention model = new VELDETONardiConvention(m_table.m_handle);
		
		// If loadQuick fails, both preferences stay false and m_model is not assigned here.
		if (!model.loadQuick(m_key)) return;
		
		// Any other key leaves both flags false, so an ambiguous selection falls back to index 1
		// of the time lists and to mars off.
		if (m_key == "mars")
		{
			m_preferMars = true;
			m_preferQuick = true;
		}
		
		if (m_key == "nomars")
		{
			m_preferMars = false;
			m_preferQuick = true;
		}
		
		m_model = model;
	}
	
	protected override void onStart()
	{
		base.onStart();
				
		VELDETONardiConvention model = m_model as VELDETONardiConvention;
		if (model == null) return;
		
		if (m_timeSelectable != null)
		{
			m_timeSelectable.setSelected(model.m_filters["times"]);
		}
		
		if (m_marsSelectable != null)
		{
			m_marsSelectable.setSelected(model.m_filters["mars"]);
		}
		
		if((m_model as VELDETONardiConvention).isLong())
		{
			(m_model as VELDETONardiConvention).m_chipCount = (m_model as VELDETONardiConvention).m_mars ? 2 : 1;
		}
		
		onChangeTimeChange(false);
		onChangeMarsChange(false);
		// Integer arithmetic. For example, 2 chips and an m_betMax of 500 display "10".
		m_betMax.text = (m_model.m_chipCount * m_model.m_betMax / 100).ToString();
    }
	
	//----------
	public void onBetChangeNardi()
	{
		// Steps the bet down and wraps from below 0 up to m_betMaxPos, so the bet never moves past
		// the current maximum. For example, with m_betPos 0 and m_betMaxPos 3, the next bet
		// position is 3.
		m_betPos--;
		if (m_betPos < 0)
		{
			m_betPos = m_betMaxPos;
		}
		
		m_model.m_bet = m_model.m_betsList[m_betPos];
		m_model.m_chipPrice = m_model.m_bet;
		
		onBetUpdate();
	}
	
	public void onBetMaxChangeNardi()
	{	
		// Steps the maximum up and, on reaching the list's end, jumps back to m_betPos, so the
		// maximum never drops below the bet. For example, with 5 entries, m_betPos 2 and
		// m_betMaxPos 4, the position goes to 5 and is reset to 2.
		m_betMaxPos++;
		if (m_betMaxPos == m_betsList.Count)
		{
			m_betMaxPos = m_betPos;
		}
		
		m_model.m_betMax = m_model.m_betsList[m_betMaxPos];
		m_betMax.text = (m_model.m_chipCount * m_model.m_betMax / 100).ToString();
	}
	
	protected override void onBetUpdate()
	{
		List<String> mars_val = m_marsSelectable.selectedValues();
		
		m_model.m_filters["mars"] = mars_val;
		
		// A single selection sets m_mars directly. No selection, or both selected, falls back to
		// m_preferMars.
		if (mars_val.Count == 1)
		{
			(m_model as VELDETONardiConvention).m_mars = LGCommon.stringToInt(mars_val[0]) == 1;
		}
		else
		{
			(m_model as VELDETONardiConvention).m_mars = m_preferMars;
		}
		
		// If "0" is selected and mars is on, but the balance covers one bet and not two, mars is
		// switched off. For example, with a balance of 800 and a bet of 500: 500 ≤ 800 and 1000 >
		// 800, so m_mars becomes false.
		if (mars_val.Contains("0") && (m_model as VELDETONardiConvention).m_mars && m_model.m_bet <= LGApplication.app().session().balance() && m_model.m_bet*2 > LGApplication.app().session().balance())
		{
			(m_model as VELDETONardiConvention).m_mars = false; 
		}
		
		if((m_model as VELDETONardiConvention).isLong())
		{
			m_model.m_chipCount = (m_model as VELDETONardiConvention).m_mars ? 2 : 1;
		}
		
		// The displayed stake is chipCount × chipPrice / 100. For example, 2 × 500 / 100 gives
		// "10".
		m_bet.text = (m_model.m_chipCount * m_model.m_chipPrice / 100).ToString();
		
		// The required amount is doubled unless "0" is among the selections. A bet of 500 with
		// only "1" selected needs a balance of 1000.
		if ((m_model.m_bet + (m_marsSelectable.selectedValues().Contains("0")? 0 : m_model.m_bet)) > LGApplication.app().session().balance())
		{
			m_createButton.interactable = false;
		}
		else
		{
			m_createButton.interactable = true;
		}
	}
	
	public void onChangeTimeChange(Boolean b)
	{
		List<String> times_val = m_timeSelectable.selectedValues();
		
		m_model.m_filters["times"] = times_val;
		
		// A single time value is compared with "game+turn" built from the first entries of each
		// list. A match picks index 0 for both lists, and anything else picks index 1. For
		// example, if those entries are 60 and 20, the value "60+20" selects index 0.
		if (times_val.Count == 1)
		{	
			m_model.m_timeTurn = m_model.m_timeTurnList[ times_val[0] == (m_model.m_timeGameList[0]).ToString() + "+" + (m_model.m_timeTurnList[0]).ToString() ? 0 : 1];
			m_model.m_timeGame = m_model.m_timeGameList[ times_val[0] == (m_model.m_timeGameList[0]).ToString() + "+" + (m_model.m_timeTurnList[0]).ToString() ? 0 : 1];
		}
		else
		{
			// With zero or several times selected, m_preferQuick chooses index 0, and otherwise
			// index 1 is used.
			m_model.m_timeTurn = m_model.m_timeTurnList[ m_preferQuick ? 0:1 ];
			m_model.m_timeGame = m_model.m_timeGameList[ m_preferQuick ? 0:1 ];
		}
	}
	
	public void onChangeMarsChange(Boolean b)
	{
		// Mars affects chip count, the displayed stake and affordability, so the full bet update
		// is rerun.
		onBetUpdate();
	}
}
