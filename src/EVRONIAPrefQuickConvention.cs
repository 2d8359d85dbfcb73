/*
 * Backs the quick-game panel for this card game, which comes in two variants chosen by m_key.
 * onCreate loads the preset. It then points the working progress and exit groups at either the
 * Sochi or the Piter widgets and hides the other pair. It also sets the fallback values used when
 * a group has zero or several selections. onStart restores the groups from m_filters and then runs
 * the handlers in order. Each handler writes the selection back to m_filters and sets one model
 * field.
 */
using System.Collections.Generic;
using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Pref.Convention;
using SELSALIO.Game.Pref;

public class EVRONIAPrefQuickConvention : EVRONIAGameQuickConvention {

    [SerializeField]
    protected Text m_raspasyProgressTitle;
    /// <summary>
    /// Not serialized; onCreate points this at the Sochi or Piter group, and it stays null if the
    /// preset fails to load.
    /// </summary>
    protected EVRONIASelectableMultiGroup m_raspasyProgressSelectable;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_raspasyProgressSelectableSochi;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_raspasyProgressSelectablePiter;



    [SerializeField]
    protected Text m_raspasyExitTitle;
    /// <summary>
    /// Assigned in onCreate in the same way as the progress group, never from the inspector.
    /// </summary>
    protected EVRONIASelectableMultiGroup m_raspasyExitSelectable;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_raspasyExitSelectableSochi;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_raspasyExitSelectablePiter;

    [SerializeField]
    protected Text m_bonusForPrikupTitle;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_bonusForPrikupSelectable;

    protected int m_preferProgress;
    protected int m_preferExit;
    protected bool m_preferbonus;

	protected override void onAwake() {
		base.onAwake();
		if (m_raspasyProgressTitle != null) {
			m_raspasyProgressTitle.text = localizable("pref.convention.raspasy_progress", "");
		}
        if (m_raspasyProgressSelectableSochi != null)
        {
			
			m_raspasyProgressSelectableSochi.getSelectable(0).text = localizable("pref.convention.raspasy_progress_no", "");
			m_raspasyProgressSelectableSochi.getSelectable(1).text = "1,2,3";
		}
        if(m_raspasyProgressSelectablePiter != null)
        {
			m_raspasyProgressSelectablePiter.getSelectable(0).text = "2,4,6";
			m_raspasyProgressSelectablePiter.getSelectable(1).text = "2,4,8";
        }

		if (m_raspasyExitTitle != null) {
			m_raspasyExitTitle.text = localizable("pref.convention.raspasy_exit", "");
		}
		if (m_raspasyExitSelectableSochi != null) {
			m_raspasyExitSelectableSochi.getSelectable(0).text = "6,6,6";
			m_raspasyExitSelectableSochi.getSelectable(1).text = "6,7,7";

		}
        if(m_raspasyExitSelectablePiter != null)
        {
			m_raspasyExitSelectablePiter.getSelectable(0).text = "6,7,7";
			m_raspasyExitSelectablePiter.getSelectable(1).text = "6,7,8";
		}
		if (m_bonusForPrikupTitle != null) {
			m_bonusForPrikupTitle.text = localizable("pref.convention.bonus_for_prikup", "");
		}
		if (m_bonusForPrikupSelectable != null) {
			// The "yes" label goes on index 1 and the "no" label on index 0.
			m_bonusForPrikupSelectable.getSelectable(1).text = localizable("pref.convention.bonus_for_prikup_yes", "");
			m_bonusForPrikupSelectable.getSelectable(0).text = localizable("pref.convention.bonus_for_prikup_no", "");
		}
	}

	protected override void onCreate() {
		base.onCreate();
		VELDETOPrefConvention m = new VELDETOPrefConvention(m_table.m_handle);
		if (!m.loadQuick(m_key)) {
			return;
		}
		m_model = m;
        // "sochi" and "soch" both select the Sochi widgets; every other key selects the Piter
        // widgets.
        if ((m_key == "sochi") || (m_key == "soch"))
        {
			m_raspasyExitSelectable = m_raspasyExitSelectableSochi;
			m_raspasyProgressSelectable = m_raspasyProgressSelectableSochi;
			m_raspasyExitSelectablePiter.gameObject.SetActive(false);
			m_raspasyProgressSelectablePiter.gameObject.SetActive(false);

			m_bonusForPrikupTitle.gameObject.SetActive(false);
			m_bonusForPrikupSelectable.gameObject.SetActive(false);
			// With the bonus fields nulled, onStart skips restoring them and onBonusChange returns
			// at once, so the model's bonus setting is never changed from this screen.
			m_bonusForPrikupTitle = null;
			m_bonusForPrikupSelectable = null;

			m_preferbonus = false;
			m_preferProgress = 0;
			m_preferExit = 1;
		}
        else
        {
			m_raspasyExitSelectable = m_raspasyExitSelectablePiter;
			m_raspasyProgressSelectable = m_raspasyProgressSelectablePiter;
			m_raspasyExitSelectableSochi.gameObject.SetActive(false);
			m_raspasyProgressSelectableSochi.gameObject.SetActive(false);

			// Fallbacks for the Piter variant: bonus on, progress 2, exit 2. Sochi uses bonus off,
			// progress 0, exit 1.
			m_preferbonus = true;
			m_preferProgress = 2;
			m_preferExit = 2;
		}
	}

	protected override void onStart() {
		base.onStart();
		VELDETOPrefConvention m = m_model as VELDETOPrefConvention;
		if (m == null) {
			return;
		}
		if (m_raspasyProgressSelectable != null) {
			m_raspasyProgressSelectable.setSelected(m.m_filters["progress"]);
		}
		if (m_raspasyExitSelectable != null) {
			m_raspasyExitSelectable.setSelected(m.m_filters["exitpass"]);
		}
        if (m_bonusForPrikupSelectable != null)
        {
            m_bonusForPrikupSelectable.setSelected(m.m_filters["bonuswidow"]);
        }
        onProgressChange(false);
		onExitChange(false);
        onBonusChange(false);
    }

    public void onProgressChange(bool b) {
		// Relies on onCreate having chosen the variant's group; the method does not check for
		// null.
		List<string> arr = m_raspasyProgressSelectable.selectedValues();
		m_model.m_filters["progress"] = arr;
		VELDETOPrefConvention m = m_model as VELDETOPrefConvention;
		if (arr.Count == 1) {
			m.m_raspasyProgress = LGCommon.stringToInt(arr[0]);
		}
		else {			
			// For example, with both options selected, Sochi stores 0 and Piter stores 2.
			m.m_raspasyProgress = m_preferProgress;
		}
	}

	public void onExitChange(bool b) {
		List<string> arr = m_raspasyExitSelectable.selectedValues();
		m_model.m_filters["exitpass"] = arr;
		VELDETOPrefConvention m = m_model as VELDETOPrefConvention;
		if (arr.Count == 1) {
			m.m_raspasyExit = LGCommon.stringToInt(arr[0]);
		}
		else {			
			m.m_raspasyExit = m_preferExit;
		}
	}

	public void onBonusChange(bool b) {
		if (m_bonusForPrikupSelectable == null) {
			return;
		}

		List<string> arr = m_bonusForPrikupSelectable.selectedValues();
		m_model.m_filters["bonuswidow"] = arr;
		VELDETOPrefConvention m = m_model as VELDETOPrefConvention;
		if (arr.Count == 1) {
			// Only the value "1" enables the bonus; any other single value disables it.
			m.m_bonusForPrikup = LGCommon.stringToInt(arr[0]) == 1;
		}
		else {			
			m.m_bonusForPrikup = m_preferbonus;
		}
	}
}
