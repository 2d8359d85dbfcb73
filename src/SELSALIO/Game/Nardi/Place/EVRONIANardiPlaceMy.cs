/*
 * Unity view for the local player's seat in nardi. On start it keeps the model as
 * VELDETONardiPlaceMy and finds the nick label under a fixed child path. The setPlace methods show
 * the nick, the green button or the red button, and each of them first hides all three.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi.Place
{
public class EVRONIANardiPlaceMy : EVRONIAGamePlaceMy
{
    public Transform m_nick;
    
    [NonSerialized]
    public VELDETONardiPlaceMy m_nardi;

    override protected void onSetModel(VELDETOGamePlace model) { base.onSetModel(model); }
    override protected void onCreate() { base.onCreate(); }

    override protected void onStart() {
        base.onStart();
        m_nardi = (m_model as VELDETONardiPlaceMy);

        // BasePlace and its clone child must exist for this chain to run. Only a missing last
        // child leaves m_nick null, and the methods below accept that.
        m_nick = transform.Find("BasePlace").Find("GameBasePlaceBoardMY(Clone)").Find("Label - Nick");
    }
			
	override protected sealed void onEnterAsCreator() {}
	override protected sealed void onLeaveAsCreator() {}

	override protected sealed void onEnterAsWaiter() {}
	/// <summary>
	/// Leaving as waiter, player or watcher all call onDestroy, which does nothing in this class.
	/// </summary>
	override protected sealed void onLeaveAsWaiter() { this.onDestroy(); }

	override protected sealed void onEnterAsPlayer() {}
	override protected sealed void onLeaveAsPlayer() { this.onDestroy(); }

	override protected sealed void onEnterAsWatcher() {}
	override protected sealed void onLeaveAsWatcher() { this.onDestroy(); }

	override protected sealed void onDestroy() {}

    override protected sealed void onGameEnd() {}
    override protected sealed void onRoundEnd() {}

	override protected void onUserUpdate() {}

    public void setPlaceButtonsHide() {
	    m_buttonGreen.gameObject.SetActive(false);
	    m_buttonRed.gameObject.SetActive(false);
	    if (m_nick != null) {
	    	m_nick.gameObject.SetActive(false);
	    }
    }

    public void setPlaceNickShow() {
	    setPlaceButtonsHide();
	    if (m_nick != null) {
	    	m_nick.gameObject.SetActive(true);
	    }
    }

    public void setPlaceDaveShow() {
	    setPlaceButtonsHide();
	    m_buttonGreen.gameObject.SetActive(true);
    }

    public void setPlaceCancelShow() {
	    setPlaceButtonsHide();
	    m_buttonRed.gameObject.SetActive(true);
    }

	public void setLock(Boolean lck, Boolean lckShow) {}
	public void setLockShow(Boolean lck, Boolean lckShow) {}
}
}
