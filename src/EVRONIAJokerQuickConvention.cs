/*
 * Quick-play convention panel for the Joker game with three multi-select groups: players, time and
 * game type. onCreate loads the saved quick convention for m_key and installs it as the model.
 * onStart restores the saved selections and runs the three change handlers. Each handler stores
 * the selected values in the model's filters and then picks one concrete model value. When several
 * values are selected, that choice depends on m_key or the preference flags.
 */
using SELSALIO.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAJokerQuickConvention : SELSALIO.Game.Common.Convention.EVRONIAGameQuickConvention
{
    [SerializeField]
        protected Text m_placesTitle;
    [SerializeField]
        protected EVRONIASelectableMultiGroup m_placesSelectable;
    [SerializeField]
        protected Text m_timeTitle;
    [SerializeField]
        protected EVRONIASelectableMultiGroup m_timeSelectable;
    [SerializeField]
        protected Text m_typeTitle;
    [SerializeField]
        protected EVRONIASelectableMultiGroup m_typeSelectable;

    /// <summary>
    /// Tie-breakers for multiple selections. onCreate sets multi and mini to false and quick to
    /// true.
    /// </summary>
    protected bool  m_preferMulti;
    protected bool  m_preferMini;
    protected bool  m_preferQuick;

    protected override void onAwake()
    {
        base.onAwake();

        if (m_placesTitle != null)
            m_placesTitle.text = localizable("game.game_convention_players", "");

        if (m_timeTitle != null)
            m_timeTitle.text = localizable("nardi.nardi_convention_time", "");

        if (m_timeSelectable != null)
        {
            // Labels are written only to the first two time selectables, which must therefore
            // exist.
            m_timeSelectable.getSelectable(0).text = "1m <i>+20s</i>";
            m_timeSelectable.getSelectable(1).text = "3m <i>+50s</i>";
        }

        if (m_typeTitle != null)
            m_typeTitle.text = localizable("joker.convention.gametype", "");

        if (m_typeSelectable != null)
        {
            m_typeSelectable.getSelectable(0).text = localizable("joker.convention.gametype_full", "");
            m_typeSelectable.getSelectable(1).text = localizable("joker.convention.gametype_mini", "");
        }
    }

    protected override void onCreate()
    {
        base.onCreate();

        SELSALIO.Game.Joker.Convention.VELDETOJokerConvention convention = new SELSALIO.Game.Joker.Convention.VELDETOJokerConvention(m_table.m_handle);
        // On a failed load m_model stays unset and the preference flags keep their defaults, so
        // onStart then skips restoring the selections.
        bool loaded = convention.loadQuick(m_key);

        if (!loaded)
            return;

        m_preferMulti = false;
        m_preferQuick = true;
        m_preferMini = false;

        m_model = convention;
    }

    /// <summary>
    /// Selections come from the "places", "times" and "type_game" filter entries. The handlers run
    /// with false in the order places, type, time.
    /// </summary>
    protected override void onStart()
    {
        base.onStart();

        SELSALIO.Game.Joker.Convention.VELDETOJokerConvention convention = m_model as SELSALIO.Game.Joker.Convention.VELDETOJokerConvention;
        if (convention == null)
            return;
        if (m_placesSelectable != null)
            m_placesSelectable.setSelected(convention.m_filters["places"]);
        if (m_timeSelectable != null)
            m_timeSelectable.setSelected(convention.m_filters["times"]);
        if (m_typeSelectable != null)
            m_typeSelectable.setSelected(convention.m_filters["type_game"]);

        onPlacesChange(false);
        onTypeChange(false);
        onTimeChange(false);
    }

    /// <summary>
    /// With exactly one selection, the value is compared with the first game time and first turn
    /// time joined by "+". A match picks index 0 of both lists and anything else picks 1. Example:
    /// if the first entries were 60 and 20, "60+20" picks 0. With zero or several selections,
    /// m_preferQuick picks index 0.
    /// </summary>
    public void onTimeChange(bool b)
    {
        List<string> values = m_timeSelectable.selectedValues();
        m_model.m_filters["times"] = values;

        if (values.Count==1)
        {
            m_model.m_timeTurn = m_model.m_timeTurnList[values[0]==m_model.m_timeGameList[0].ToString() + "+" + m_model.m_timeTurnList[0].ToString() ? 0 : 1];
            m_model.m_timeGame = m_model.m_timeGameList[values[0]==m_model.m_timeGameList[0].ToString() + "+" + m_model.m_timeTurnList[0].ToString() ? 0 : 1];
        }
        else
        {
            m_model.m_timeTurn = m_model.m_timeTurnList[m_preferQuick ? 0 : 1];
            m_model.m_timeGame = m_model.m_timeGameList[m_preferQuick ? 0 : 1];
        }
    }

    /// <summary>
    /// A single value is parsed directly. With several values, duel takes 2 and mini or classic
    /// take 4 when that value is among them. Otherwise two or three values resolve to the largest
    /// if m_preferMulti, else the smallest. Example: "2","3" with m_preferMulti false gives 2. Zero
    /// values, or more than three, leave m_placeCount unchanged.
    /// </summary>
    public void onPlacesChange(bool b)
    {
        List<string> values = m_placesSelectable.selectedValues();
        m_model.m_filters["places"] = values;

        if (values.Count==1)
        {
            m_model.m_placeCount = values[0].stringToInt();
        }
        else if (values.Contains("2") && m_key == "duel")
            m_model.m_placeCount = 2;
        else if (values.Contains("4") && m_key == "mini")
            m_model.m_placeCount = 4;
        else if (values.Contains("4") && m_key == "classic")
            m_model.m_placeCount = 4;
        else if (values.Count==2)
        {
            if (m_preferMulti)
                m_model.m_placeCount = Mathf.Max(values[0].stringToInt(), values[1].stringToInt());
            else
                m_model.m_placeCount = Mathf.Min(values[0].stringToInt(), values[1].stringToInt());
        }
        else if (values.Count==3)
        {
            if (m_preferMulti)
                m_model.m_placeCount = Mathf.Max(Mathf.Max(values[0].stringToInt(), values[1].stringToInt()), values[2].stringToInt());
            else
                m_model.m_placeCount = Mathf.Min(Mathf.Min(values[0].stringToInt(), values[1].stringToInt()), values[2].stringToInt());
        }      
    }

    /// <summary>
    /// A single value is parsed directly. With several values, duel and mini take 7 and classic
    /// takes 6 when that value is among them. Otherwise two values give the larger if m_preferMini,
    /// else the smaller. Any other count leaves m_gameType unchanged.
    /// </summary>
    public void onTypeChange(bool b)
    {
        List<string> values = m_typeSelectable.selectedValues();
        m_model.m_filters["type_game"] = values;

        if (values.Count==1)
        {
            (m_model as SELSALIO.Game.Joker.Convention.VELDETOJokerConvention).m_gameType = values[0].stringToInt();
        }
        else if (values.Contains("7") && m_key == "duel")
            (m_model as SELSALIO.Game.Joker.Convention.VELDETOJokerConvention).m_gameType = 7;
        else if (values.Contains("7") && m_key == "mini")
            (m_model as SELSALIO.Game.Joker.Convention.VELDETOJokerConvention).m_gameType = 7;
        else if (values.Contains("6") && m_key == "classic")
            (m_model as SELSALIO.Game.Joker.Convention.VELDETOJokerConvention).m_gameType = 6;
        else if (values.Count==2 && m_preferMini)
            (m_model as SELSALIO.Game.Joker.Convention.VELDETOJokerConvention).m_gameType = Mathf.Max(values[0].stringToInt(), values[1].stringToInt());
        else if (values.Count==2)
            (m_model as SELSALIO.Game.Joker.Convention.VELDETOJokerConvention).m_gameType = Mathf.Min(values[0].stringToInt(), values[1].stringToInt());     
    }
}
