/*
 * Billiards settings panel that adds a yes/no swap-sides choice to the shared game convention.
 * onAwake labels the controls, onCreate swaps in a billiards model loaded from defaults, and
 * onStart copies that model's swap flag into the selector. The public handlers write the user's
 * picks back into the model.
 */
using SELSALIO.Common;
using SELSALIO.Game.Billiards.Convention;
using SELSALIO.Game.Common.Convention;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAPool8Convention : EVRONIAGameConvention
{
  [SerializeField]
  protected Text m_swapSidesTitle;
  [SerializeField]
  protected EVRONIASelectableGroup m_swapSidesSelectable;

  protected EVRONIAPool8Convention()
  {
  }

  protected override void onAwake()
  {
    base.onAwake();

    m_swapSidesTitle.text = localizable("billiards.convention.swapsides");

    m_swapSidesSelectable.getSelectable(0).text = localizable("billiards.convention.yes");
    m_swapSidesSelectable.getSelectable(1).text = localizable("billiards.convention.no");
  }

  protected override void onCreate()
  {
    base.onCreate();

    // Default Model
    VELDETOBilliardsConvention model = new VELDETOBilliardsConvention(m_adapter.gameHandle());
    // m_model is replaced only when the defaults load; otherwise it keeps whatever the base
    // onCreate left, and onStart then leaves the choice as it is.
    if (!model.loadDefault())
      return;

    m_model = model;
  }

  protected override void onStart()
  {
    base.onStart();

    // Fill Extend Values
    VELDETOBilliardsConvention model = m_model as VELDETOBilliardsConvention;
    if (model == null)
      return;
    // Value "1" means swap and "2" means no swap, matching the test against 1 in onSwapChange.
    m_swapSidesSelectable.setSelected(model.m_swapSides ? "1" : "2");
  }

  /// <summary>
  /// num indexes the turn-time, game-time and custom lists together, so it must be valid in all
  /// three; each time shows as two-digit minutes and seconds, e.g. 90 gives 01:30.
  /// </summary>
  public void onTimeChangeBilliards(int num)
  {
    m_model.m_timeTurn = m_model.m_timeTurnList[num];
    m_model.m_timeGame = m_model.m_timeGameList[num];

    m_timeTurn.text = (m_model.m_timeTurn / 60).ToString("00") + ":" + (m_model.m_timeTurn % 60).ToString("00");
    m_timeGame.text = (m_model.m_timeGame / 60).ToString("00") + ":" + (m_model.m_timeGame % 60).ToString("00");
    VELDETOBilliardsConvention model = m_model as VELDETOBilliardsConvention;
    model.m_custom = model.m_customList[num];
  }

  public void onSwapChange(bool b)
  {
    VELDETOBilliardsConvention model = m_model as VELDETOBilliardsConvention;
    // Any selected value other than 1 turns swapping off, e.g. "2" parses to 2 and gives false.
    model.m_swapSides = (LGCommon.stringToInt(m_swapSidesSelectable.selectedValue()) == 1 ? true : false);
  }

}
