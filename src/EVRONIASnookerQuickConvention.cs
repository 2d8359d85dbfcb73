/*
 * Drives the quick-match filter screen for billiards, where each option can have several values
 * ticked at once. onCreate loads quick filters for m_key and keeps the model only on success.
 * onStart restores the three groups from m_filters under the keys "times", "swapsides" and
 * "safety", then runs every handler so the model matches. Each handler stores the ticked list
 * under its filter key and reduces it to a single model value using the preference flags set in
 * onCreate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Billiards.Convention;

public class EVRONIASnookerQuickConvention : EVRONIAGameQuickConvention
{
	// Time
	[SerializeField] protected Text m_timeTitle;
	[SerializeField] protected EVRONIASelectableMultiGroup m_timeSelectable;

	protected int m_timeTurnPos;
	protected int m_timeGamePos;

	// Swap
	[SerializeField] protected Text m_swapTitle;
	[SerializeField] protected EVRONIASelectableMultiGroup m_swapSelectable;

	//safety
	[SerializeField] protected Text m_safetyTitle;
	[SerializeField] protected EVRONIASelectableMultiGroup m_safetySelectable;

	/// <summary>
	/// These flags decide how several ticked values become one: higher or lower safety, shortest or
	/// longest times, and the swap value used when the swap choice is not a single one.
	/// </summary>
	protected bool m_preferSafety;
	protected bool m_preferSwap;
	protected bool m_preferQuick;

	protected override void onAwake()
	{
		base.onAwake();
		// Every widget here is optional, and unset ones are left unlabelled.
		if (m_timeTitle != null)
		{
			m_timeTitle.text = localizable("nardi.nardi_convention_time", "");
		}
		if (m_timeSelectable != null)
		{
			// The three time options are labelled 20 seconds, 1 minute and 3 minutes in that
			// order.
			m_timeSelectable.getSelectable(0).text = "20 " + localizable("time.sec");
			m_timeSelectable.getSelectable(1).text = "1 " + localizable("time.min");
			m_timeSelectable.getSelectable(2).text = "3 " + localizable("time.min");
		}
		if (m_swapTitle != null)
		{
			m_swapTitle.text = localizable("billiards.convention.swapsides", "");
		}
		if (m_swapSelectable != null)
		{
			m_swapSelectable.getSelectable(0).text = localizable("billiards.convention.yes", "");
			m_swapSelectable.getSelectable(1).text = localizable("billiards.convention.no", "");
		}
		if (m_safetyTitle != null)
		{
			m_safetyTitle.text = localizable("billiards.convention.safety", "");
		}
		if (m_safetySelectable != null)
		{
			m_safetySelectable.getSelectable(0).text = localizable("billiards.convention.yes", "");
			m_safetySelectable.getSelectable(1).text = localizable("billiards.convention.no", "");
		}
	}

	protected override void onCreate()
	{
		base.onCreate();

		// The handle comes from m_table rather than an adapter, and quick filters are loaded by
		// m_key.
		VELDETOBilliardsConvention convention = new VELDETOBilliardsConvention(m_table.m_handle);
		// Without quick filters the model stays unset and onStart skips the filter lookups.
		if (convention.loadQuick(m_key) == false)
		{
			return;
		}
		// With these defaults, several ticked safety values resolve to the lowest, times resolve
		// to the shortest, and an ambiguous swap choice means swapping.
		m_preferSafety = false;
		m_preferQuick = true;
		m_preferSwap = true;

		m_model = convention;
	}

	protected override void onStart()
	{
		base.onStart();
		VELDETOBilliardsConvention convention = m_model as VELDETOBilliardsConvention;
		if (convention == null)
		{
			return;
		}
		if (m_timeSelectable != null)
		{
			// These keys are the same ones the handlers write, so a restored selection
			// round-trips.
			m_timeSelectable.setSelected(convention.m_filters["times"]);
		}
		if (m_swapSelectable != null)
		{
			m_swapSelectable.setSelected(convention.m_filters["swapsides"]);
		}
		if (m_safetySelectable != null)
		{
			m_safetySelectable.setSelected(convention.m_filters["safety"]);
		}

		// The bool argument is unused; the calls push the restored selections into the model's
		// concrete values.
		onSafetyChange(false);
		onSwapChange(false);
		onTimeChange(false);
	}

	public void onTimeChange(bool b)
	{
		// Each value is a "game+turn" pair of seconds split on '+', and the selected list replaces
		// the stored filter.
		List<string> ls = m_timeSelectable.selectedValues();
		m_model.m_filters["times"] = ls;

		// One to three ticks are handled. With none ticked, the model times stay unchanged.
		if (ls.Count == 1)
		{
			m_model.m_timeGame = ls[0].Split('+')[0].stringToInt();
			m_model.m_timeTurn = ls[0].Split('+')[1].stringToInt();
		}
		else if (ls.Count == 2)
		{
			// The minimum or maximum is taken separately for game and turn time, so the pair can
			// mix options; for example, with quick preferred, "100+30" and "200+10" give game 100
			// and turn 10.
			if (m_preferQuick == false)
			{
				m_model.m_timeGame = Mathf.Max(ls[0].Split('+')[0].stringToInt(), ls[1].Split('+')[0].stringToInt());
				m_model.m_timeTurn = Mathf.Max(ls[0].Split('+')[1].stringToInt(), ls[1].Split('+')[1].stringToInt());
			}
			else
			{
				m_model.m_timeGame = Mathf.Min(ls[0].Split('+')[0].stringToInt(), ls[1].Split('+')[0].stringToInt());
				m_model.m_timeTurn = Mathf.Min(ls[0].Split('+')[1].stringToInt(), ls[1].Split('+')[1].stringToInt());
			}
		}
		else if (ls.Count == 3)
		{
			// Same rule as for two ticks, folded over three values with nested Max or Min.
			if (m_preferQuick == false)
			{
				m_model.m_timeGame = Mathf.Max(Mathf.Max(ls[0].Split('+')[0].stringToInt(), ls[1].Split('+')[0].stringToInt()), ls[2].Split('+')[0].stringToInt());
				m_model.m_timeTurn = Mathf.Max(Mathf.Max(ls[0].Split('+')[1].stringToInt(), ls[1].Split('+')[1].stringToInt()), ls[2].Split('+')[1].stringToInt());
			}
			else
			{
				m_model.m_timeGame = Mathf.Min(Mathf.Min(ls[0].Split('+')[0].stringToInt(), ls[1].Split('+')[0].stringToInt()), ls[2].Split('+')[0].stringToInt());
				m_model.m_timeTurn= Mathf.Min(Mathf.Min(ls[0].Split('+')[1].stringToInt(), ls[1].Split('+')[1].stringToInt()), ls[2].Split('+')[1].stringToInt());
			}
		}
	}

	public void onSafetyChange(bool b)
	{
		List<string> ls = m_safetySelectable.selectedValues();
		m_model.m_filters["safety"] = ls;

		// A single tick is parsed and used as is.
		if (ls.Count == 1)
		{
			(m_model as VELDETOBilliardsConvention).m_safety = ls[0].stringToInt();
		}
		else if (ls.Count >= 2)
		{
			// More than one selection uses only the first two values; with none selected the
			// previous safety stays.
			if (m_preferSafety == true)
			{
				(m_model as VELDETOBilliardsConvention).m_safety = Mathf.Max(ls[0].stringToInt(), ls[1].stringToInt());
			}
			else
			{
				(m_model as VELDETOBilliardsConvention).m_safety = Mathf.Min(ls[0].stringToInt(), ls[1].stringToInt());
			}
		}
	}

	public void onSwapChange(bool b)
	{
		List<string> ls = m_swapSelectable.selectedValues();
		m_model.m_filters["swapsides"] = ls;

		// Only one ticked value decides explicitly, with "1" meaning swap. No ticks or both ticks
		// fall back to m_preferSwap.
		if (ls.Count == 1)
		{
			(m_model as VELDETOBilliardsConvention).m_swapSides = ls[0].stringToInt() == 1;
		}
		else
		{
			(m_model as VELDETOBilliardsConvention).m_swapSides = m_preferSwap;
		}
	}
}
