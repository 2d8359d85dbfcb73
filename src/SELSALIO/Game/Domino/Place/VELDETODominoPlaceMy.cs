/*
 * Model of the seat that VELDETODomino creates for the local player's place. It has the same hand
 * and score lifecycle as the other seats, and also sets a blue light when the hand is empty at
 * game end. It keeps a lock flag and a flag for showing the lock control, and each setter pushes
 * both flags to the view when one is attached.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using UnityEngine;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Bone;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Context;

namespace SELSALIO.Game.Domino.Place
{
public class VELDETODominoPlaceMy : VELDETOGamePlaceMy
{
    public VELDETOBoneHand m_hand;
    protected bool m_lock = false;
    protected bool m_lockShow = false;
    
    public VELDETODominoPlaceMy()
    {
    }
    
    public VELDETODominoPlaceMy(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
    {
    }

    protected sealed override void onSetView(ILGVGamePlace view)
    {
        base.onSetView(view);
    }
    
    protected sealed override bool onCreate()
    {
        m_hand = VELDETOBoneHand.hand();
        // Hand bones are flagged m_nullify only when this is not the player's own place.
        m_hand.m_nullify = !isMyPlace();
        return true;
    }
    
	protected sealed override void onGameBegin(bool begin)
	{
        m_hand.clean();
	}
	
	protected sealed override void onRoundBegin(bool begin)
	{
		m_scoreRound = 0;
	}
	
    protected sealed override void onGameEnd()
	{
		if (m_hand.boneCount() == 0)
		{
			m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
		}
		clear(1f);
	}
	
	protected sealed override void onRoundEnd()
	{
		clear(1f);
	}
	
	protected override void onClear()
	{
		// Unlike the other seat class, this also resets the round score when no round is running.
		if (!m_game.isRoundRun())
		{
		    m_hand.clean();
			m_scoreRound = 0;
		}
		if (!m_game.isGameRun())
		{
			m_scoreGame = 0;
		}
	}

    public bool isLock()
    {
        return m_lock;
    }
	
	public void setLock(bool lck)
    {
        m_lock = lck;
        if (m_view != null)
        {
            (m_view as ILGVDominoPlaceMy).setLock(m_lock, m_lockShow);
        }
    }

	/// <summary>
	/// Switching the display on also plays the lock animation; switching it off only updates the
	/// view.
	/// </summary>
	public void setLockShow(bool lck)
    {
        m_lockShow = lck;
        if (m_view != null)
        {
            (m_view as ILGVDominoPlaceMy).setLockShow(m_lock, m_lockShow);
            if (lck)
            {
                (m_view as ILGVDominoPlaceMy).locksAnimate();
            }
        }
    }
    
	/// <summary>
	/// Sends both current flags to the view again without changing them.
	/// </summary>
	public void locks()
    {
        if (m_view != null)
        {
            (m_view as ILGVDominoPlaceMy).setLock(m_lock, m_lockShow);
            (m_view as ILGVDominoPlaceMy).setLockShow(m_lock, m_lockShow);
        }
    }
}

}
