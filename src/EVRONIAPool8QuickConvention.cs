/*
 * Quick-game filter panel for billiards where the player may tick several time options and
 * swap-sides choices at once. onCreate loads a quick model for m_key and sets the tie-break
 * preferences, and onStart restores the saved filter selections. The two change handlers store the
 * ticked values under "times" and "swapsides" and turn them into one concrete game time, turn time
 * and swap flag.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Billiards.Convention;
using SELSALIO.Game.Common.Convention;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAPool8QuickConvention : EVRONIAGameQuickConvention
{
  [SerializeField]
  protected Text m_timeTitle;
  [SerializeField]
  protected EVRONIASelectableMultiGroup m_timeSelectable;
  protected int m_timeTurnPos;
  protected int m_timeGamePos;
  [SerializeField]
  protected Text m_swapTitle;
  [SerializeField]
  protected EVRONIASelectableMultiGroup m_swapSelectable;
  protected bool m_preferColor;
  /// <summary>
  /// Used as the swap flag whenever the swap filter has no choice or both choices ticked.
  /// </summary>
  protected bool m_preferSwap;
  /// <summary>
  /// When several time options are ticked, true takes the smallest game and turn times and false
  /// the largest.
  /// </summary>
  protected bool m_preferQuick;

  protected override void onAwake()
  {
    base.onAwake();

    if (m_timeTitle != null)
    {
      m_timeTitle.text = localizable("nardi.nardi_convention_time");
    }
    if (m_timeSelectable != null)
    {
      m_timeSelectable.getSelectable(0).text = "20 " + localizable("time.sec");
      m_timeSelectable.getSelectable(1).text = "1 " + localizable("time.min");
      m_timeSelectable.getSelectable(2).text = "3 " + localizable("time.min");
    }

    if (m_swapTitle != null)
    {
      m_swapTitle.text = localizable("billiards.convention.swapsides");
    }
    if (m_swapSelectable != null)
    {
      m_swapSelectable.getSelectable(0).text = localizable("billiards.convention.yes");
      m_swapSelectable.getSelectable(1).text = localizable("billiards.convention.no");
    }
  }

  protected override void onCreate()
  {
    base.onCreate();

    // Filters
    VELDETOBilliardsConvention model = new VELDETOBilliardsConvention(m_table.m_handle);
    // If the quick settings for m_key fail to load, the preferences keep their field defaults of
    // false and m_model stays as the base left it.
    if (!model.loadQuick(m_key))
      return;
    m_preferColor = false;
    m_preferQuick = true;
    m_preferSwap = true;
    m_model = model;
  }

  protected override void onStart()
  {
    base.onStart();

    VELDETOBilliardsConvention model = m_model as VELDETOBilliardsConvention;
    if (model == null)
      return;
    if (m_timeSelectable != null)
    {
      // The saved filter lists, keyed "times" and "swapsides", restore which options appear
      // ticked.
      m_timeSelectable.setSelected(model.m_filters["times"]);
    }
    if (m_swapSelectable != null)
    {
      m_swapSelectable.setSelected(model.m_filters["swapsides"]);
    }

    // Running the handlers after the selections are restored writes them back into the filters and
    // derives the swap flag and times before any user change.
    onSwapChange(false);
    onTimeChange(false);
  }

  /// <summary>
  /// Each ticked value must hold a game time and a turn time joined by '+'. Game and turn times are
  /// picked independently, so they may come from different entries: with "60+10" and "180+5" ticked
  /// and m_preferQuick true, game time becomes 60 and turn time 5. With none ticked, the times stay
  /// as they were.
  /// </summary>
  public void onTimeChange(bool b)
  {
    List<string> timeGames = m_timeSelectable.selectedValues();
    m_model.m_filters["times"] = timeGames;

    if (timeGames.Count == 1)
    {
      m_model.m_timeGame = LGCommon.stringToInt(timeGames[0].Split('+')[0]);
      m_model.m_timeTurn = LGCommon.stringToInt(timeGames[0].Split('+')[1]);
    }
    else if (timeGames.Count == 2)
    {
      if (m_preferQuick == false)
      {
        m_model.m_timeGame = Mathf.Max(LGCommon.stringToInt(timeGames[0].Split('+')[0]), LGCommon.stringToInt(timeGames[1].Split('+')[0]));
        m_model.m_timeTurn = Mathf.Max(LGCommon.stringToInt(timeGames[0].Split('+')[1]), LGCommon.stringToInt(timeGames[1].Split('+')[1]));
      }
      else
      {
        m_model.m_timeGame = Mathf.Min(LGCommon.stringToInt(timeGames[0].Split('+')[0]), LGCommon.stringToInt(timeGames[1].Split('+')[0]));
        m_model.m_timeTurn = Mathf.Min(LGCommon.stringToInt(timeGames[0].Split('+')[1]), LGCommon.stringToInt(timeGames[1].Split('+')[1]));
      }
    }
    else if (timeGames.Count == 3)
    {
      if (m_preferQuick == false)
      {
        m_model.m_timeGame = Mathf.Max(Mathf.Max(LGCommon.stringToInt(timeGames[0].Split('+')[0]), LGCommon.stringToInt(timeGames[1].Split('+')[0])), LGCommon.stringToInt(timeGames[2].Split('+')[0]));
        m_model.m_timeTurn = Mathf.Max(Mathf.Max(LGCommon.stringToInt(timeGames[0].Split('+')[1]), LGCommon.stringToInt(timeGames[1].Split('+')[1])), LGCommon.stringToInt(timeGames[2].Split('+')[1]));
      }
      else
      {
        m_model.m_timeGame = Mathf.Min(Mathf.Min(LGCommon.stringToInt(timeGames[0].Split('+')[0]), LGCommon.stringToInt(timeGames[1].Split('+')[0])), LGCommon.stringToInt(timeGames[2].Split('+')[0]));
        m_model.m_timeTurn = Mathf.Min(Mathf.Min(LGCommon.stringToInt(timeGames[0].Split('+')[1]), LGCommon.stringToInt(timeGames[1].Split('+')[1])), LGCommon.stringToInt(timeGames[2].Split('+')[1]));
      }
    }
  }

  public void onSwapChange(bool b)
  {
    List<string> swaps = m_swapSelectable.selectedValues();
    m_model.m_filters["swapsides"] = swaps;

    VELDETOBilliardsConvention model = m_model as VELDETOBilliardsConvention;
    // Exactly one ticked value decides directly, 1 meaning swap; none or both ticked fall back to
    // m_preferSwap.
    if (swaps.Count == 1)
    {
      model.m_swapSides = LGCommon.stringToInt(swaps[0]) == 1;
    }
    else
    {
      model.m_swapSides = m_preferSwap;
    }
  }
}
