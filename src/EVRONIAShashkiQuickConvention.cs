/*
 * Drives the quick-match filter form for shashki, with time, colour, side-swap and board-layout
 * groups. onAwake labels whichever controls are wired up, and onCreate loads a
 * VELDETOShashkiConvention for m_key and sets the tie-break flags. onStart restores each group
 * from the model's m_filters and then runs all four change handlers, so the model's fields match
 * the form from the start. Each handler writes its raw selection list back into m_filters under
 * its own key, then reduces it to one model value, choosing the minimum or maximum of several
 * picks by a prefer flag. A group left unassigned makes its handler return without touching the
 * model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

using SELSALIO.Game.Shashki.Convention;

public class EVRONIAShashkiQuickConvention : EVRONIAGameQuickConvention {

    [SerializeField]
    protected Text m_timeTitle;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_timeSelectable;
    protected int m_timeTurnPos;
    protected int m_timeGamePos;

    [SerializeField]
    protected Text m_colorTitle;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_colorSelectable;

    [SerializeField]
    protected Text m_swapTitle;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_swapSelectable;

    [SerializeField]
    protected Text m_layoutTitle;
    [SerializeField]
    protected EVRONIASelectableMultiGroup m_layoutSelectable;

    /// <summary>
    /// These flags choose between the smallest and largest value when several options are ticked.
    /// onCreate sets them, and they keep their false default if loading fails.
    /// </summary>
    protected bool m_preferColor;
    protected bool m_preferSwap;
    protected bool m_preferLayout;
    protected bool m_preferQuick;

    protected override void onAwake()
    {
        base.onAwake();
        if (m_timeTitle != null)
            m_timeTitle.text = this.localizable("nardi.nardi_convention_time", "");

        if (m_timeSelectable != null)
        {
            // The time labels are literal text rather than localization keys, unlike the other
            // groups.
            m_timeSelectable.getSelectable(0).text = "3m";
            m_timeSelectable.getSelectable(1).text = "10m";
            m_timeSelectable.getSelectable(2).text = "30m";
        }

        if (m_colorTitle != null)
            m_colorTitle.text = this.localizable("shashki.convention.cvet", "");
        if (m_colorSelectable != null)
        {
            // Option 1 is labelled with the white key and option 0 with the black key, the reverse
            // of their index order.
            m_colorSelectable.getSelectable(1).text = this.localizable("shashki.convention.white", "");
            m_colorSelectable.getSelectable(0).text = this.localizable("shashki.convention.black", "");
        }

        if (m_swapTitle != null)
            m_swapTitle.text = this.localizable("shashki.convention.change_color", "");
        if (m_swapSelectable != null)
        {
            m_swapSelectable.getSelectable(1).text = this.localizable("shashki.convention.change_color_on", "");
            m_swapSelectable.getSelectable(0).text = this.localizable("shashki.convention.change_color_off", "");
        }

        if (m_layoutTitle != null)
            m_layoutTitle.text = this.localizable("shashki.convention.layout", "");
        if (m_layoutSelectable != null)
        {
            // The label keys are attached in the order 9, 12, 10, so option positions do not
            // follow the numbers in the keys.
            m_layoutSelectable.getSelectable(0).text = this.localizable("shashki.convention.layout_9", "");
            m_layoutSelectable.getSelectable(1).text = this.localizable("shashki.convention.layout_12", "");
            m_layoutSelectable.getSelectable(2).text = this.localizable("shashki.convention.layout_10", "");
        }
    }

    protected override void onCreate()
    {
        base.onCreate();

        VELDETOShashkiConvention model = new VELDETOShashkiConvention(this.m_table.m_handle);
        // If loadQuick fails, m_model and the flags stay as they were, and onStart returns at its
        // type check.
        if (!model.loadQuick(this.m_key)) return;

        m_preferColor = false;
        m_preferQuick = true;
        m_preferSwap = true;
        m_preferLayout = false;

        m_model = model;
    }

    protected override void onStart()
    {
        base.onStart();
        VELDETOShashkiConvention model = m_model as VELDETOShashkiConvention;
        if (model == null) return;
        // "times" and "config" are checked for presence before use, while "color" and "swapsides"
        // below are read directly and so must come with the loaded filters.
        if (m_timeSelectable != null && model.m_filters.ContainsKey("times"))
        {
            m_timeSelectable.setSelected(model.m_filters["times"]);
        }

        if (m_colorSelectable != null)
        {

            m_colorSelectable.setSelected(model.m_filters["color"]);
          
        }

        if (m_swapSelectable != null)
        {
            m_swapSelectable.setSelected(model.m_filters["swapsides"]);
        }

        if (m_layoutSelectable != null && model.m_filters.ContainsKey("config"))
        {
            m_layoutSelectable.setSelected(model.m_filters["config"]);
        }

        // Replaying the handlers converts the restored selections into model fields. Without this,
        // those fields would keep whatever loadQuick set until the player touched a control.
        onColorChange(false);
        onSwapChange(false);
        onTimeChange(false);
        onLayoutChange(false);
    }

    public void onTimeChange(bool b)
    {
        if (m_timeSelectable == null)
        {
            return;
        }
        // The list is stored back under "times" before parsing, so the filter records every pick
        // even though the model gets one game and one turn time.
        List<string> times = m_timeSelectable.selectedValues();
        m_model.m_filters["times"] = times;
        // Each value must contain a '+', because the part after it is read as the turn time. For
        // example, "3+2" gives m_timeGame 3 and m_timeTurn 2.
        if (times.Count == 1)
        {
            m_model.m_timeGame = LGCommon.stringToInt(times[0].Split('+')[0]);
            m_model.m_timeTurn = LGCommon.stringToInt(times[0].Split('+')[1]);
        }
        else if (times.Count == 2)
        {
            // Game and turn times are reduced independently, so "10+0" and "3+5" give 3 and 0 when
            // m_preferQuick is true. Zero ticks, or more than three, leave both times unchanged.
            if (!m_preferQuick)
            {
                m_model.m_timeGame = Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[0]), LGCommon.stringToInt(times[1].Split('+')[0]));
                m_model.m_timeTurn = Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[1]), LGCommon.stringToInt(times[1].Split('+')[1]));
            }
            else
            {
                m_model.m_timeGame = Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[0]), LGCommon.stringToInt(times[1].Split('+')[0]));
                m_model.m_timeTurn = Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[1]), LGCommon.stringToInt(times[1].Split('+')[1]));
            }
        }
        else if (times.Count == 3)
        {
            if (!m_preferQuick)
            {
                m_model.m_timeGame = Mathf.Max(Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[0]),
                    LGCommon.stringToInt(times[1].Split('+')[0])), LGCommon.stringToInt(times[2].Split('+')[0]));
                m_model.m_timeTurn = Mathf.Max(Mathf.Max(LGCommon.stringToInt(times[0].Split('+')[1]),
                    LGCommon.stringToInt(times[1].Split('+')[1])), LGCommon.stringToInt(times[2].Split('+')[1]));
            }
            else
            {
                m_model.m_timeGame = Mathf.Min(Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[0]),
                    LGCommon.stringToInt(times[1].Split('+')[0])), LGCommon.stringToInt(times[2].Split('+')[0]));
                m_model.m_timeTurn = Mathf.Min(Mathf.Min(LGCommon.stringToInt(times[0].Split('+')[1]),
                    LGCommon.stringToInt(times[1].Split('+')[1])), LGCommon.stringToInt(times[2].Split('+')[1]));
            }
        }
    }

    public void onColorChange(bool b)
    {
        if (m_colorSelectable == null)
        {
            return;
        }
        List<string> colors = m_colorSelectable.selectedValues();
        m_model.m_filters["color"] = colors;
        // One pick is stored as 3 minus its value, so "2" stores 1. Two or more picks store the
        // raw minimum or maximum of the first two, without that subtraction.
        if (colors.Count == 1)
        {
            (m_model as VELDETOShashkiConvention).m_color = 3 - LGCommon.stringToInt(colors[0]);
        }
        else if (colors.Count >= 2) {
            // With no colour ticked, m_color keeps its previous value.
            if (m_preferColor) (m_model as VELDETOShashkiConvention).m_color = Mathf.Max(LGCommon.stringToInt(colors[0]), LGCommon.stringToInt(colors[1]));
            else (m_model as VELDETOShashkiConvention).m_color = Mathf.Min(LGCommon.stringToInt(colors[0]), LGCommon.stringToInt(colors[1]));
        }
    }

    public void onSwapChange(bool b)
    {
        if (m_swapSelectable == null)
        {
            return;
        }
        List<string> swap = m_swapSelectable.selectedValues();
        m_model.m_filters["swapsides"] = swap;
        // A single "1" enables swapping, and a single other value disables it. An empty or double
        // selection uses m_preferSwap, which onCreate sets to true.
        if (swap.Count == 1)
        {
            (m_model as VELDETOShashkiConvention).m_colorChange = LGCommon.stringToInt(swap[0]) == 1;
        }
        else
        {
            (m_model as VELDETOShashkiConvention).m_colorChange = m_preferSwap;
        }
    }

    public void onLayoutChange(bool b)
    {
        if (m_layoutSelectable == null)
        {
            return;
        }
        // Layout values are used as parsed, with no mapping, and are recorded under the "config"
        // filter key.
        List<string> layouts = m_layoutSelectable.selectedValues();
        m_model.m_filters["config"] = layouts;
        if (layouts.Count == 1)
        {
            (m_model as VELDETOShashkiConvention).m_layout = LGCommon.stringToInt(layouts[0]);
        }
        else if (layouts.Count == 2)
        {
            // With m_preferLayout false, as onCreate sets it, the smallest ticked value wins;
            // picks of 2 and 5 store 2. An empty selection leaves m_layout unchanged.
            if (m_preferLayout) (m_model as VELDETOShashkiConvention).m_layout = Mathf.Max(LGCommon.stringToInt(layouts[0]), LGCommon.stringToInt(layouts[1]));
            else (m_model as VELDETOShashkiConvention).m_layout = Mathf.Min(LGCommon.stringToInt(layouts[0]), LGCommon.stringToInt(layouts[1]));
        }
        else if (layouts.Count == 3)
        {
            if (m_preferLayout)
            {
                (m_model as VELDETOShashkiConvention).m_layout = Mathf.Max(Mathf.Max(LGCommon.stringToInt(layouts[0]),
                    LGCommon.stringToInt(layouts[1])), LGCommon.stringToInt(layouts[2]));
            }
            else {
                (m_model as VELDETOShashkiConvention).m_layout = Mathf.Min(Mathf.Min(LGCommon.stringToInt(layouts[0]),
                    LGCommon.stringToInt(layouts[1])), LGCommon.stringToInt(layouts[2]));
            }
        }
    }
}
