/*
 * Runs the table-creation form for another nardi variant with five option groups: vyborCveta,
 * colour change, dave, type and maxscore. onAwake localizes the titles and option labels. onCreate
 * builds a VELDETONardiConvention from its defaults, and onStart reflects the model's fields into
 * the groups. Each change handler parses its group's selected string and writes it back into the
 * shared m_model as an int or a bool. The bet handler enables the create button only while the
 * single stake fits in the session balance.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Convention;
using UnityEngine.Events;

public class EVRONIANardikConvention : EVRONIANardiConvention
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
	protected Text m_changeDaveTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_changeDaveSelectable;
	
	[SerializeField]
	protected Text m_changeTypeTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_changeTypeSelectable;
	
	[SerializeField]
	protected Text m_maxscoreTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_maxscoreSelectable;
	
	protected EVRONIANardikConvention()
	{
		
	}
	
	protected override void onAwake()
	{	
		base.onAwake();
		
		m_vyborCvetaTitle.text = localizable("nardi.nardi_convention_cvet");
		
		m_vyborCvetaSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_color_white");
		m_vyborCvetaSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_color_black");
		
		m_changeColorTitle.text = localizable("nardi.nardi_convention_change_color");
		
		m_changeColorSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_change_color_on");
		m_changeColorSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_change_color_off");
		
		m_changeDaveTitle.text = localizable("nardi.nardi_convention_dave");
		
		m_changeDaveSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_dave_on");
		m_changeDaveSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_dave_off");
		
		m_changeTypeTitle.text = localizable("nardi.nardi_convention_type");
		
		m_changeTypeSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_type_on");
		m_changeTypeSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_type_off");
		
		// The maxscore group has four options. onStart selects one by the text of m_winsNumber,
		// and onMaxscoreChange parses the chosen value straight back into m_winsNumber.
		m_maxscoreTitle.text = localizable("nardi.nardi_convention_maxscore");
		
		m_maxscoreSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_maxscore_1");
		m_maxscoreSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_maxscore_3");
		m_maxscoreSelectable.getSelectable(2).text = localizable("nardi.nardi_convention_maxscore_5");
		m_maxscoreSelectable.getSelectable(3).text = localizable("nardi.nardi_convention_maxscore_7");
	}
	
	protected override void onCreate()
	{	
		base.onCreate();
				
		VELDETONardiConvention model = new VELDETONardiConvention(m_adapter.gameHandle());
		
		// If default loading fails, m_model is not assigned here, and onStart returns early unless
		// it already holds a VELDETONardiConvention.
		if (!model.loadDefault()) return;
		
		m_model = model;
	}
	
	protected override void onStart()
	{
		base.onStart();
				
		VELDETONardiConvention model = m_model as VELDETONardiConvention;
		if (model == null) return;
		
		m_vyborCvetaSelectable.setSelected(model.m_color.ToString());
		// For colour change and dave, "1" marks true and "2" marks false, and their handlers treat
		// only 1 as true.
		m_changeColorSelectable.setSelected(model.m_colorChange ? "1" : "2");
		m_maxscoreSelectable.setSelected(model.m_winsNumber.ToString());
		m_changeDaveSelectable.setSelected(model.m_dave ? "1" : "2");
		// Type uses the reverse mapping: true selects "2", and onChangeTypeChange sets m_type to
		// true only when "2" is chosen.
		m_changeTypeSelectable.setSelected(model.m_type ? "2" : "1");
    }
	
	//----------
	public void onBetChangeNardi(int num)
	{	
		// The stake comes from the dropdown caption scaled by 100, so the caption "3" gives an
		// m_bet and m_chipPrice of 300.
		int val = LGCommon.stringToInt(m_betDropdown.captionText.text);
		
		m_model.m_bet = val * 100;
		m_model.m_chipPrice = m_model.m_bet;
			
		// Only the single stake is compared, with no doubling. A bet of 300 against a balance of
		// 300 keeps the button enabled.
		if (m_model.m_bet > LGApplication.app().session().balance())
		{
			m_createButton.interactable = false;
		}
		else
		{
			m_createButton.interactable = true;
		}
	}
	
	//----------
	public void onVyborCvetaChange(Boolean b)
	{
		(m_model as VELDETONardiConvention).m_color = LGCommon.stringToInt(m_vyborCvetaSelectable.selectedValue());
	}	
	
	public void onChangeColorChange(Boolean b)
	{	
		(m_model as VELDETONardiConvention).m_colorChange = LGCommon.stringToInt(m_changeColorSelectable.selectedValue()) == 1;	
	}
	
	public void onChangeDaveChange(Boolean b)
	{	
		String dave_val = m_changeDaveSelectable.selectedValue();
		
		(m_model as VELDETONardiConvention).m_dave = LGCommon.stringToInt(dave_val) == 1;	
	}
	
	public void onChangeTypeChange(Boolean b)
	{
		// A value that does not parse to 2, including "1", leaves m_type false.
		String type_val = m_changeTypeSelectable.selectedValue();
		
		(m_model as VELDETONardiConvention).m_type = LGCommon.stringToInt(type_val) == 2;
	}
	
	public void onMaxscoreChange(Boolean b)
	{	
		(m_model as VELDETONardiConvention).m_winsNumber = LGCommon.stringToInt(m_maxscoreSelectable.selectedValue());	
	}
}
