/*
 * Model of a seat other than the local player's. It owns a hand whose bones are flagged m_nullify,
 * empties that hand at game start, and zeroes the round score at round start. At game end it marks
 * the seat as shining if its hand is empty, then calls clear(1f).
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
public class VELDETODominoPlace : VELDETOGamePlace
{
    public VELDETOBoneHand m_hand;
    
    public VELDETODominoPlace()
    {
    }
    
	public VELDETODominoPlace(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
    {
    }

    protected sealed override void onSetView(ILGVGamePlace view)
    {
        base.onSetView(view);
    }

    protected sealed override bool onCreate()
    {
        m_hand = VELDETOBoneHand.hand();
		m_hand.m_nullify = true;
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
		}
		clear(1f);
	}
	
	protected sealed override void onRoundEnd()
	{
		clear(1f);
	}
	
	/// <summary>
	/// The hand is kept while a round runs, and the game score is kept while the game runs.
	/// </summary>
	protected override void onClear()
	{
		if (!m_game.isRoundRun())
		{
		    m_hand.clean();
		}
		if (!m_game.isGameRun())
		{
			m_scoreGame = 0;
		}
	}
}

}
