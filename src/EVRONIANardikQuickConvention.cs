/*
 * Backs a quick-game settings panel for this game. onAwake labels the four selection groups.
 * onCreate loads a preset for m_key and sets the fallback preference flags. onStart restores each
 * group from the model's m_filters lists and then runs every change handler once. Each handler
 * writes the selected values back into m_filters and derives one model field: it takes the value
 * itself when exactly one option is chosen, and otherwise uses a fallback driven by the preference
 * flags.
 */
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Common.Convention;
using TMPro;
using SELSALIO.Game.Nardi.Convention;

/// <summary>
/// Quick-table settings screen for backgammon. It maps the multi-select groups for time, dave,
/// match length and type onto an VELDETONardiConvention, and falls back to per-key presets when the
/// choice is not a single value.
/// </summary>
public class EVRONIANardikQuickConvention : EVRONIAGameQuickConvention {
	[SerializeField]
	protected Text m_timeTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_timeSelectable;

	[SerializeField]
	protected Text m_daveTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_daveSelectable;

	[SerializeField]
	protected Text m_maxscoreTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_maxscoreSelectable;

	[SerializeField]
	protected Text m_typeTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_typeSelectable;

	/// <summary>
	/// These preference flags decide the outcome whenever a group has zero or several selections;
	/// only onCreate assigns them, and a key it does not recognise leaves all four false.
	/// </summary>
	protected bool m_preferQuick;
	protected bool m_preferDave;
	protected bool m_preferLong;

	protected bool m_preferType;	
	
	protected EVRONIANardikQuickConvention() {
	}

	protected override void onAwake() {
		base.onAwake();

		if (m_timeTitle != null) {
			m_timeTitle.text = localizable("nardi.nardi_convention_time", "");
		}
		if (m_timeSelectable != null) {
			m_timeSelectable.getSelectable(0).text = "1m <i>+20s</i>";
			m_timeSelectable.getSelectable(1).text = "3m <i>+50s</i>";
		}

		if (m_daveTitle != null) {
			m_daveTitle.text = localizable("nardi.nardi_convention_dave", "");
		}
		if (m_daveSelectable != null) {
			m_daveSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_dave_on", "");
			m_daveSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_dave_off", "");
		}

		if (m_maxscoreTitle != null) {
			m_maxscoreTitle.text = localizable("nardi.nardi_convention_maxscore", "");
		}
		if (m_maxscoreSelectable != null) {
			m_maxscoreSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_maxscore_1", "");
			m_maxscoreSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_maxscore_3", "");
			m_maxscoreSelectable.getSelectable(2).text = localizable("nardi.nardi_convention_maxscore_5", "");
			m_maxscoreSelectable.getSelectable(3).text = localizable("nardi.nardi_convention_maxscore_7", "");

		}
	
		if (m_typeTitle != null) {
			m_typeTitle.text = localizable("nardi.nardi_convention_type", "");
		}
		if (m_typeSelectable != null) {
			m_typeSelectable.getSelectable(0).text = localizable("nardi.nardi_convention_type_on", "");
			m_typeSelectable.getSelectable(1).text = localizable("nardi.nardi_convention_type_off", "");
		}
	}

	protected override void onCreate() {
		base.onCreate();
		base.onCreate();
		VELDETONardiConvention m = new VELDETONardiConvention(m_table.m_handle);
		// When the preset for m_key cannot be loaded, the method returns before assigning m_model
		// and before touching the preference flags.
		if (!m.loadQuick(m_key)) {
			return;
		}
		// "dave" prefers dave on, the longest match and the quick time; "nodave" differs only by
		// dave off and the shortest match; "type" and "qtype" are "nodave" with the type flag
		// turned on.
		if (m_key == "dave") {
			m_preferDave = true;
			m_preferLong = true;
			m_preferQuick = true;
			m_preferType = false;
		}
		if (m_key == "nodave") {
			m_preferDave = false;
			m_preferLong = false;
			m_preferQuick = true;
			m_preferType = false;
		}

		if (m_key == "type" || m_key == "qtype") {
			m_preferDave = false;
			m_preferLong = false;
			m_preferQuick = true;
			m_preferType = true;
		}

		m_model = m;
	}

	protected override void onStart() {
		base.onStart();
		VELDETONardiConvention m = m_model as VELDETONardiConvention;
		if (m == null) {
			return;
		}
		// Each group is seeded from the list the model loaded under a fixed filter key, so the
		// model must carry "times", "upstake", "maxscore" and "type" entries.
		if (m_timeSelectable != null) {
			m_timeSelectable.setSelected(m.m_filters["times"]);
		}
		if (m_daveSelectable != null) {
			m_daveSelectable.setSelected(m.m_filters["upstake"]);
		}
		if (m_maxscoreSelectable != null) {
			m_maxscoreSelectable.setSelected(m.m_filters["maxscore"]);
		}
		if (m_typeSelectable != null) {
			m_typeSelectable.setSelected(m.m_filters["type"]);
		}
		// Running the handlers once here pushes the restored selection into the model fields, so
		// the model matches the screen before the user changes anything.
		onChangeTimeChange(false);
		onChangeDaveChange(false);
		onChangeTypeChange(false);
		onMaxscoreChange(false);
	}

	/// <summary>
	/// A single selection is compared with the first game time joined to the first turn time by
	/// "+". For example, with a game time of "60" and a turn time of "20", the value "60+20" picks
	/// index 0 and any other value picks index 1. With no selection or several, the code picks
	/// index 0 when m_preferQuick is set and index 1 otherwise.
	/// </summary>
	public void onChangeTimeChange(bool b) {
		List<string> arr = m_timeSelectable.selectedValues();
		m_model.m_filters["times"] = arr;
		if (arr.Count == 1) {
			m_model.m_timeTurn = m_model.m_timeTurnList[arr[0] == m_model.m_timeGameList[0] + "+" + m_model.m_timeTurnList[0] ? 0 : 1];
			m_model.m_timeGame = m_model.m_timeGameList[arr[0] == m_model.m_timeGameList[0] + "+" + m_model.m_timeTurnList[0] ? 0 : 1];
		}
		else {			
			m_model.m_timeTurn = m_model.m_timeTurnList[m_preferQuick ? 0 : 1];
			m_model.m_timeGame = m_model.m_timeGameList[m_preferQuick ? 0 : 1];
		}
	}

	public void onChangeDaveChange(bool b) {
		if (m_daveSelectable == null) {
			return;
		}
		List<string> arr = m_daveSelectable.selectedValues();
		m_model.m_filters["upstake"] = arr;
		VELDETONardiConvention m = m_model as VELDETONardiConvention;
		if (arr.Count == 1) {
			// Only the value "1" turns dave on; any other single value turns it off.
			m.m_dave = LGCommon.stringToInt(arr[0]) == 1;
		}
		else {			
			m.m_dave = m_preferDave;
		}
	}

	public void onChangeTypeChange(bool b) {
		if (m_typeSelectable == null) {
			return;
		}
		List<string> arr = m_typeSelectable.selectedValues();
		m_model.m_filters["type"] = arr;
		VELDETONardiConvention m = m_model as VELDETONardiConvention;
		if (arr.Count == 1) {
			// Only the value "2" sets m_type; any other single value clears it.
			m.m_type = LGCommon.stringToInt(arr[0]) == 2 ;
		}
		else {			
			m.m_type = m_preferType;
		}
	}

	/// <summary>
	/// With two to four values selected, the largest wins when m_preferLong is set and the smallest
	/// otherwise; for example "3" and "7" give 7 under the "dave" key and 3 under "nodave". With
	/// none or more than four selected, m_winsNumber keeps its previous value.
	/// </summary>
	public void onMaxscoreChange(bool b) {
		if (m_maxscoreSelectable == null) {
			return;
		}
		List<string> arr = m_maxscoreSelectable.selectedValues();
		m_model.m_filters["maxscore"] = arr;
		VELDETONardiConvention m = m_model as VELDETONardiConvention;
		if (arr.Count == 1) {		
			m.m_winsNumber = LGCommon.stringToInt(arr[0]);			
		}
		else {			
			if (arr.Count == 2) {
				if (m_preferLong) {
					m.m_winsNumber = Mathf.Max(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1]));
				}
				else {
					m.m_winsNumber = Mathf.Min(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1]));
				}
			}		
			else {
				if (arr.Count == 3)
				{
					if (m_preferLong) {
						m.m_winsNumber = Mathf.Max(Mathf.Max(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1])), LGCommon.stringToInt(arr[2]));
					}
					else {
						m.m_winsNumber = Mathf.Min(Mathf.Min(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1])), LGCommon.stringToInt(arr[2]));
					}
				}
				else {
					if (arr.Count == 4)
					{
						if (m_preferLong) {
							m.m_winsNumber = Mathf.Max(Mathf.Max(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1])), Mathf.Max(LGCommon.stringToInt(arr[2]), LGCommon.stringToInt(arr[3])));
						}
						else {
							m.m_winsNumber = Mathf.Min(Mathf.Min(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1])), Mathf.Min(LGCommon.stringToInt(arr[2]), LGCommon.stringToInt(arr[3])));
						}
					}
				}
			}
		}
	}
}
