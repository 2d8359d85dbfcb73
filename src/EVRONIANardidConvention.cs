/*
 * Runs the table-creation form for one nardi variant. onAwake fills the titles and the two-option
 * groups with localized text. onCreate builds a VELDETONardiConvention from its defaults, and
 * onStart copies that model's settings into the groups. Each change handler then writes its
 * group's selected string back into the shared m_model. For the on/off groups, "1" means true and
 * any other value means false. The bet handler enables the create button only while the stake,
 * doubled when m_mars is on, fits in the session balance.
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

public class EVRONIANardidConvention : EVRONIANardiConvention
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
	protected Text m_changeMarsTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_changeMarsSelectable;
	
	protected EVRONIANardidConvention()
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
		
		m_changeMarsTitle.text = localizable("nardi.nardi_convention_mars");
		
		m_changeMarsSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_mars_on");
		m_changeMarsSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_mars_off");
	}	
	
	protected override void onCreate()
	{	
		base.onCreate();
				
		VELDETONardiConvention model = new VELDETONardiConvention(m_adapter.gameHandle());
		
		// If loading the defaults fails, m_model is not assigned here, and onStart then returns
		// early unless m_model already holds a VELDETONardiConvention.
		if (!model.loadDefault()) return;
		
		m_model = model;
	}	
	
	protected override void onStart()
	{
		base.onStart();
				
		VELDETONardiConvention model = m_model as VELDETONardiConvention;
		if (model == null) return;
		
		// The colour group is selected by the text of m_color, while the bool groups are selected
		// with "1" for true and "2" for false.
		m_vyborCvetaSelectable.setSelected(model.m_color.ToString());
		m_changeColorSelectable.setSelected(model.m_colorChange ? "1" : "2");
		m_changeMarsSelectable.setSelected(model.m_mars ? "1" : "2");
    }
	
	//----------
	public void onBetChangeNardi(int num)
	{	
		// The stake is parsed from the dropdown's visible caption and multiplied by 100, so the
		// caption "5" gives an m_bet and m_chipPrice of 500.
		int val = LGCommon.stringToInt(m_betDropdown.captionText.text);
		
		m_model.m_bet = val * 100;
		m_model.m_chipPrice = m_model.m_bet;
			
		// With m_mars on, the required amount doubles. For example, a bet of 500 needs a balance
		// of at least 1000, and 500 is enough when m_mars is off. The button is disabled only when
		// the amount exceeds the balance.
		if ((m_model.m_bet + (((VELDETONardiConvention)m_model).m_mars ? m_model.m_bet : 0)) > LGApplication.app().session().balance())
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

	public void onChangeMarsChange(Boolean b)
	{
		String mars_val = m_changeMarsSelectable.selectedValue();
		
		(m_model as VELDETONardiConvention).m_mars = LGCommon.stringToInt(mars_val) == 1;
		
		// In isLong games the chip count follows m_mars: 2 chips when it is on, 1 when it is off.
		if((m_model as VELDETONardiConvention).isLong())
		{
			(m_model as VELDETONardiConvention).m_chipCount = (m_model as VELDETONardiConvention).m_mars ? 2 : 1;
		}

		// The affordability check depends on m_mars, so it is rerun after every change to that
		// setting.
		onBetChangeNardi(LGCommon.stringToInt(m_betDropdown.captionText.text));
	}
}
