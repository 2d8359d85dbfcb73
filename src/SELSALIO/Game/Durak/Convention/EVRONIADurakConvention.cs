/*
 * A Unity settings panel for the Durak game options, which keeps its selector groups and a
 * VELDETODurakConvention model in sync. onAwake fills in the localized titles and on/off labels.
 * onCreate builds the model from the adapter's game handle and adopts it only if its defaults
 * load. onStart copies the model's values into the selectors, and the change handlers copy each
 * new selection back. Selector values are strings, with "2" meaning on and "1" meaning off. A
 * change in place count resets deck or neighbour choices that no longer fit, then enables or
 * disables those options after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Durak.Convention {

public class EVRONIADurakConvention : SELSALIO.Game.Common.Convention.EVRONIAGameConvention
{
	[SerializeField]
	protected Text
	m_gameTypeTitle;

	[SerializeField]
	protected EVRONIASelectableGroup
	m_gameTypeSelectable;

	[SerializeField]
	protected Text
	m_neighboursTitle;

	[SerializeField]
	protected EVRONIASelectableGroup
	m_neighboursSelectable;

	[SerializeField]
	protected Text
	m_priorityTitle;

	[SerializeField]
	protected EVRONIASelectableGroup
	m_prioritySelectable;

	protected override void
	onAwake()
	{
		base.onAwake();

		m_gameTypeTitle.text = localizable("durak.durak_convention_gametype");

		m_priorityTitle.text = localizable("durak.durak_convention_priority");
		m_prioritySelectable.getSelectable(1).text = localizable("durak.durak_convention_priority_on");
		m_prioritySelectable.getSelectable(0).text = localizable("durak.durak_convention_priority_off");

		m_neighboursTitle.text = localizable("durak.durak_convention_neighbours");
		m_neighboursSelectable.getSelectable(1).text = localizable("durak.durak_convention_neighbours_on");
		m_neighboursSelectable.getSelectable(0).text = localizable("durak.durak_convention_neighbours_off");
	}

	protected override void
	onCreate()
	{
		base.onCreate();

		VELDETODurakConvention	c = new VELDETODurakConvention(m_adapter.gameHandle());
		// If loadDefault fails, m_model is left as base.onCreate set it, so the handlers below
		// cast whatever model that is.
		if(!c.loadDefault()) return;
		m_model = c;
	}

	protected override void
	onStart()
	{
		base.onStart();

		VELDETODurakConvention	c = m_model as VELDETODurakConvention;
		if(c == null) return;
		// Team play fixes the table at 4 places, shown as "2 x 2", and locks every other count.
		// Nulling m_placeCountSelectable makes onPlacesChangeDurak return at its first check, so
		// the count cannot change later.
		if(c.m_teamplay)
		{
			m_model.m_placeCount = 4;
			m_placeCountTitle.text = "2 x 2";
			m_placeCountSelectable.setSelected("4");

			m_placeCountSelectable.getSelectable("2").interactable = false;
			m_placeCountSelectable.getSelectable("3").interactable = false;
			m_placeCountSelectable.getSelectable("5").interactable = false;
			m_placeCountSelectable.getSelectable("6").interactable = false;
			m_placeCountSelectable = null;
		}

		// The deck number 1, 2 or 3 is selected directly as its string value.
		m_gameTypeSelectable.setSelected(c.m_deck.ToString());
		m_prioritySelectable.setSelected(c.m_priority ? "2" : "1");
		m_neighboursSelectable.setSelected(c.m_addnearonly ? "2" : "1");
	}

	public void
	onPlacesChangeDurak(bool b)
	{
		if(m_placeCountSelectable == null || m_model == null) return;
		string	c = m_placeCountSelectable.selectedValue();

		m_model.m_placeCount = LGCommon.stringToInt(c);
		// Clears deck choices the new count cannot use. For example, deck 2 with 5 or 6 places, or
		// deck 3 with 2 or 3 places, falls back to "1"; neighbours-only falls back to "1" below 4
		// places.
		if((m_model as VELDETODurakConvention).m_deck == 2 && m_model.m_placeCount > 4) m_gameTypeSelectable.setSelected("1");
		if((m_model as VELDETODurakConvention).m_deck == 3 && m_model.m_placeCount < 4) m_gameTypeSelectable.setSelected("1");
		if((m_model as VELDETODurakConvention).m_addnearonly && m_model.m_placeCount < 4) m_neighboursSelectable.setSelected("1");

		try
		{
			StartCoroutine(onPlacesChange2());
		}
		catch
		{

		}
	}

	private IEnumerator
	onPlacesChange2()
	{
		// Runs 0.1 seconds after the place change.
		yield return new WaitForSeconds(0.1f);

		// Keeps the same limits as onPlacesChangeDurak: deck "2" only up to 4 places; deck "3" and
		// neighbours "2" only from 4 places up.
		if(m_model.m_placeCount > 4)
			m_gameTypeSelectable.getSelectable("2").interactable = false;
		else
			m_gameTypeSelectable.getSelectable("2").interactable = true;

		if(m_model.m_placeCount < 4)
		{
			m_gameTypeSelectable.getSelectable("3").interactable = false;
			m_neighboursSelectable.getSelectable("2").interactable = false;
		}
		else
		{
			m_gameTypeSelectable.getSelectable("3").interactable = true;
			m_neighboursSelectable.getSelectable("2").interactable = true;
		}
	}

	public void
	onGameTypeChange(bool b)
	{
		(m_model as VELDETODurakConvention).m_deck = LGCommon.stringToInt(m_gameTypeSelectable.selectedValue());
	}

	public void
	onPriorityChange(bool b)
	{
		(m_model as VELDETODurakConvention).m_priority = LGCommon.stringToInt(m_prioritySelectable.selectedValue()) == 2;
	}

	public void
	onNeighboursChange(bool b)
	{
		(m_model as VELDETODurakConvention).m_addnearonly = LGCommon.stringToInt(m_neighboursSelectable.selectedValue()) == 2;
	}

}
}
