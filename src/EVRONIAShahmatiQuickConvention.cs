/*
 * Drives the quick-match filter form for shahmati. onAwake labels whichever optional controls are
 * wired up, onCreate loads a VELDETOShahmatiConvention for m_key, and onStart restores each
 * multi-select group from the model's m_filters and then runs the change handlers once. Each
 * handler stores the raw selection list back into m_filters, then collapses it into the single
 * value the model holds, using a prefer flag to pick the smallest or largest of several choices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

using SELSALIO.Game.Shahmati.Convention;

public class EVRONIAShahmatiQuickConvention : EVRONIAGameQuickConvention {
    [SerializeField] protected Text m_timeTitle;
    [SerializeField] protected EVRONIASelectableMultiGroup m_timeSelectable;
    protected int m_timeTurnPos;
    protected int m_timeGamePos;

    [SerializeField] protected Text m_colorTitle;
	[SerializeField] protected EVRONIASelectableMultiGroup m_colorSelectable;

	[SerializeField] protected Text m_swapTitle;
	[SerializeField] protected EVRONIASelectableMultiGroup m_swapSelectable;

	/// <summary>
	/// These tie-break flags decide how several ticked options collapse into one. They stay false
	/// if loading fails.
	/// </summary>
	protected bool m_preferColor;
	protected bool m_preferSwap;
	protected bool m_preferQuick;

	protected override void onAwake() {
		base.onAwake();
        if (m_timeTitle != null)
			m_timeTitle.text = this.localizable("nardi.nardi_convention_time", "");

        if (m_timeSelectable != null) {
			// The time labels are fixed text, not localization keys.
			m_timeSelectable.getSelectable(0).text = "3m";
			m_timeSelectable.getSelectable(1).text = "10m";
			m_timeSelectable.getSelectable(2).text = "30m";
        }

        if (m_colorTitle != null)
            m_colorTitle.text = this.localizable("shahmati.convention.cvet", "");
		if (m_colorSelectable != null) {
			// Option 1 carries the white label and option 0 the black one.
			m_colorSelectable.getSelectable(1).text = this.localizable("shahmati.convention.white", "");
			m_colorSelectable.getSelectable(0).text = this.localizable("shahmati.convention.black", "");
		}

		if (m_swapTitle != null)
			m_swapTitle.text = this.localizable("shahmati.convention.change_color", "");
		if (m_swapSelectable != null) {
			m_swapSelectable.getSelectable(1).text = this.localizable("shahmati.convention.change_color_on", "");
			m_swapSelectable.getSelectable(0).text = this.localizable("shahmati.convention.change_color_off", "");
		}
    }

    protected override void onCreate() {
		base.onCreate();

		VELDETOShahmatiConvention model = new VELDETOShahmatiConvention(this.m_table.m_handle);
        // On a failed load neither the flags nor m_model are set, and onStart then stops at its
        // type check.
        if (!model.loadQuick(this.m_key)) return;

		m_preferColor = false;
		m_preferQuick = true;
		m_preferSwap = true;

		m_model = model;
    }

	protected override void onStart() {
		base.onStart();
		VELDETOShahmatiConvention model = m_model as VELDETOShahmatiConvention;
		if (model == null) return;
        if (m_timeSelectable != null) {
			// m_filters must already hold "times", "color" and "swapsides" entries after
			// loadQuick, since they are read here without a check.
			m_timeSelectable.setSelected(model.m_filters["times"]);
		}

		if (m_colorSelectable != null) {
            
            m_colorSelectable.setSelected(model.m_filters["color"]);
          
		}

		if (m_swapSelectable != null) {
            m_swapSelectable.setSelected(model.m_filters["swapsides"]);
        }

		// Running the handlers here turns the restored selections into model fields, so the model
		// matches the form even if the player changes nothing.
		onColorChange(false);
		onSwapChange(false);
		onTimeChange(false);
    }

	public void onTimeChange(bool b) {
		if (m_timeSelectable == null) return;

        // Each value has the form game+turn and must contain a '+', because the part after it is
        // read. For example, "10+5" sets m_timeGame 10 and m_timeTurn 5.
        List<string> times = m_timeSelectable.selectedValues();
		m_model.m_filters["times"] = times;
		if (times.Count == 1) {
			m_model.m_timeGame = LGCommon.stringToInt(times[0].Split('+')[0]);
			m_model.m_timeTurn = LGCommon.stringToInt(times[0].Split('+')[1]);
		} else if (times.Count == 2) {
			// With m_preferQuick true, as onCreate sets it, game and turn times are minimised
			// separately. So "10+0" and "3+5" give 3 and 0, a pair neither option offers. An empty
			// selection leaves both times unchanged.
			if (!m_preferQuick) {
				m_model.m_timeGame = Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[0]), LGCommon.stringToInt(times[1].Split('+')[0]));
				m_model.m_timeTurn = Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[1]), LGCommon.stringToInt(times[1].Split('+')[1]));
			} else {
				m_model.m_timeGame = Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[0]), LGCommon.stringToInt(times[1].Split('+')[0]));
				m_model.m_timeTurn = Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[1]), LGCommon.stringToInt(times[1].Split('+')[1]));
			}
		} else if (times.Count == 3) {
            if (!m_preferQuick) {
                m_model.m_timeGame = Mathf.Max(Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[0]),
                    LGCommon.stringToInt(times[1].Split('+')[0])), LGCommon.stringToInt(times[2].Split('+')[0]));
                m_model.m_timeTurn = Mathf.Max(Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[1]),
                    LGCommon.stringToInt(times[1].Split('+')[1])), LGCommon.stringToInt(times[2].Split('+')[1]));
            }
            else {
				m_model.m_timeGame = Mathf.Min(Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[0]),
                    LGCommon.stringToInt(times[1].Split('+')[0])), LGCommon.stringToInt(times[2].Split('+')[0]));
				m_model.m_timeTurn = Mathf.Min(Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[1]),
                    LGCommon.stringToInt(times[1].Split('+')[1])), LGCommon.stringToInt(times[2].Split('+')[1]));
            }
        }
    }

	public void onColorChange(bool b) {
		if (m_colorSelectable == null) return;
		List<string> colors = m_colorSelectable.selectedValues();
		m_model.m_filters["color"] = colors;
		// A single pick is stored as 3 minus its value, so "1" stores 2. Two or more picks store
		// the smaller or larger raw value of the first two, without that step.
		if (colors.Count == 1) {
			(m_model as VELDETOShahmatiConvention).m_color = 3 - LGCommon.stringToInt(colors[0]);
		} else if (colors.Count >= 2) {
			// With an empty selection m_color keeps its previous value.
			if (m_preferColor) (m_model as VELDETOShahmatiConvention).m_color = Mathf.Max(LGCommon.stringToInt(colors[0]), LGCommon.stringToInt(colors[1]));
			else (m_model as VELDETOShahmatiConvention).m_color = Mathf.Min(LGCommon.stringToInt(colors[0]), LGCommon.stringToInt(colors[1]));
		}
    }

	public void onSwapChange(bool b) {
		if (m_swapSelectable == null) return;
		List<string> swap = m_swapSelectable.selectedValues();
		m_model.m_filters["swapsides"] = swap;
		// Only a lone "1" turns swapping on, and a lone other value turns it off. None or both
		// fall back to m_preferSwap.
		if (swap.Count == 1) {
			(m_model as VELDETOShahmatiConvention).m_colorChange = LGCommon.stringToInt(swap[0]) == 1;
		} else {
			(m_model as VELDETOShahmatiConvention).m_colorChange = m_preferSwap;
		}
    }
}
