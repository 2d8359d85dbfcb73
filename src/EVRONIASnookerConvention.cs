/*
 * Drives the snooker table-creation screen. onAwake localizes the labels, and onCreate builds a
 * billiards convention from defaults and stores it as the model only if those load. onStart shows
 * the stored swap and safety choices and applies a time preset. A preset index selects the turn
 * time, game time and strength text together from three parallel lists in the model, and the
 * toggle handlers map the selectable values back into the model.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Billiards.Convention;

public class EVRONIASnookerConvention : EVRONIAGameConvention
{
	//swap sides
	[SerializeField] protected Text m_swapSidesTitle;
	[SerializeField] protected EVRONIASelectableGroup m_swapSidesSelectable;

	//safety
	[SerializeField] protected Text m_safetyTitle;
	[SerializeField] protected EVRONIASelectableGroup m_safetySelectable;

	//strength
	[SerializeField] protected Text m_strengthTitle;
	[SerializeField] protected Text m_strength;

	protected EVRONIASnookerConvention() {}

	protected override void onAwake()
	{
		base.onAwake();

		m_swapSidesTitle.text = localizable("billiards.convention.swapsides", "");
		m_swapSidesSelectable.getSelectable(0).text = localizable("billiards.convention.yes", "");
		m_swapSidesSelectable.getSelectable(1).text = localizable("billiards.convention.no", "");

		m_safetyTitle.text = localizable("billiards.convention.safety", "");
		m_safetySelectable.getSelectable(0).text = localizable("billiards.convention.yes", "");
		m_safetySelectable.getSelectable(1).text = localizable("billiards.convention.no", "");

		m_strengthTitle.text = localizable("billiards.convention.strength", "");
	}

	protected override void onCreate()
	{
		base.onCreate();

		VELDETOBilliardsConvention convention = new VELDETOBilliardsConvention(m_adapter.gameHandle());
		if (convention.loadDefault() == false)
		{
			return;
		}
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
		// The group uses "1" for yes and "2" for no, and onSwapChange maps "1" back to true.
		m_swapSidesSelectable.setSelected(convention.m_swapSides ? "1" : "2");
		// Safety is stored as 1 or 0 but shown as "1" or "2"; onSafetyChange turns anything but 1
		// into 0.
		m_safetySelectable.setSelected(convention.m_safety == 1 ? "1" : "2");

		// The preset is found by matching the stored game time; when nothing matches, preset 0 is
		// applied and overwrites the model's times.
		int turnTimeIndex = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);
		if (turnTimeIndex == -1)
		{
			turnTimeIndex = 0;
		}
		onTimeChangeSnooker(turnTimeIndex);
	}
	/// <summary>
	/// num indexes m_timeTurnList, m_timeGameList and m_customList in parallel, so all three need
	/// an entry at num in matching order.
	/// </summary>
	public void onTimeChangeSnooker(int num)
	{
		m_model.m_timeTurn = m_model.m_timeTurnList[num];
		m_model.m_timeGame = m_model.m_timeGameList[num];

		// Seconds are shown as two-digit minutes and seconds; for example, 90 becomes "01:30".
		m_timeTurn.text = (m_model.m_timeTurn/60).ToString("00") + ":" + (m_model.m_timeTurn%60).ToString("00");
		m_timeGame.text = (m_model.m_timeGame/60).ToString("00") + ":" + (m_model.m_timeGame%60).ToString("00");

		VELDETOBilliardsConvention convention = m_model as VELDETOBilliardsConvention;
		convention.m_custom = convention.m_customList[num];
		// m_custom must hold at least two comma-separated fields; for example, "3,5" is shown as
		// "3 - 5".
		m_strength.text = convention.m_custom.Split(',')[0] + " - " + convention.m_custom.Split(',')[1];
	}

	public void onSwapChange(bool b)
	{
		(m_model as VELDETOBilliardsConvention).m_swapSides = m_swapSidesSelectable.selectedValue().stringToInt() == 1;
	}

	public void onSafetyChange(bool b)
	{
		if (m_safetySelectable.selectedValue().stringToInt() == 1)
		{
			(m_model as VELDETOBilliardsConvention).m_safety = 1;
		}
		else
		{
			(m_model as VELDETOBilliardsConvention).m_safety = 0;
		}
	}
}
