/*
 * View for the player's own place in the slot template. It keeps the model cast to the slot
 * template place and otherwise passes lifecycle calls to the base class.
 */
using UnityEngine;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Slots.Place
{
  public class EVRONIASlotTemplatePlaceMy : EVRONIAGamePlaceMy
  {
    [HideInInspector]
    public VELDETOSlotTemplatePlaceMy m_pref;

    protected override void onAwake()
    {
      base.onAwake();
    }

    protected override void onSetModel(VELDETOGamePlace model)
    {
      base.onSetModel(model);
      // m_pref is null if the model is not an VELDETOSlotTemplatePlaceMy.
      m_pref = model as VELDETOSlotTemplatePlaceMy;
    }
    //------------------------------------------------
    protected override void onCreate()
    {
      base.onCreate();
    }

    protected override void onDestroy()
    {
      base.onDestroy();
    }

    /// <summary>
    /// Player entry and exit, the round offer, round end and game end have no effect on this view.
    /// </summary>
    protected override void onPlayerEnter()
    {
      
    }

    protected override void onPlayerLeave()
    {
      
    }

    protected override void onRoundBeginOffer()
    {
    }

    protected override void onRoundEnd()
    {
    }

    protected override void onGameEnd()
    {
    }

    //------------------------------------------------

  }
}
