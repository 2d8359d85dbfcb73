/*
 * Model for an opponent seat in nardi: it keeps colour, first-die and dice values and doubling
 * flags next to the base place's scores. onClear resets round values only when no round is
 * running, and game values only when no game is running. parseData fills the fields from the
 * server's game node. onTimerUpdate copies this seat's running flag onto the panel side chosen by
 * the view's alignment.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi.Place {
public class VELDETONardiPlace : VELDETOGamePlace
{
    public int m_color;
    public int m_firstDice;
    public int m_dice1;
    public int m_dice2;
    public Boolean m_doublingCube;
    public Boolean m_doublingOffered;
    
	public VELDETONardiPlace() {
        m_color = 0;
        m_firstDice = 0;
        m_dice1 = 0;
        m_dice2 = 0;
        m_doublingCube = false;
        m_doublingOffered = false;
	}

	public VELDETONardiPlace(int id, VELDETOPlace place, VELDETOUser user): base(id, place, user) {
        m_color = 0;
        m_firstDice = 0;
        m_dice1 = 0;
        m_dice2 = 0;
        m_doublingCube = false;
        m_doublingOffered = false;
	}

	override protected sealed void onSetView(ILGVGamePlace view) { base.onSetView(view); }
	override protected sealed Boolean onCreate() {
        m_color = 0;
        m_firstDice = 0;
        m_dice1 = 0;
        m_dice2 = 0;
        m_doublingCube = false;
        m_doublingOffered = false;
        clear();
		return true;
	}

	override protected sealed void onDestroy() {
        clear();
	}

    override protected sealed void onClear()
    {
        // A clear during play keeps dice and doubling state until the round ends, and keeps score
        // and colour until the game ends.
        if (!m_game.isRoundRun())
        {
            m_scoreRound = 0;
            m_firstDice = 0;
            m_dice1 = 0;
            m_dice2 = 0;
            m_doublingCube = false;
            m_doublingOffered = false;
        }
    	
        if (!m_game.isGameRun())
        {
            m_scoreGame = 0;
            m_color = 0;
        }
    }
    
    override protected sealed void onPlayerEnter(VELDETOGameUser user) {
        clear();
    }

    override protected sealed void onPlayerLeave(VELDETOGameUser user) {
        // Leaving and the end of a round clear with a delay argument, while entering clears at
        // once.
        clear(0.1f);
    }

    override protected sealed void onGameEnd() {}
    
    override protected sealed void onRoundEnd() {
        clear(1.5f);
    }

	override protected sealed void onTimerUpdate() {
	    base.onTimerUpdate();
	    ILGVGamePlace view = m_view;

	    // A view aligned DL drives the panel's left highlight and DR the right; any other
	    // alignment leaves the panel unchanged.
	    if (view.m_align.Equals("DL")) {
		    (m_game as VELDETONardi).m_panel.m_selectLeft = m_place.m_running;
	    }
	    if (view.m_align.Equals("DR")) {
		    (m_game as VELDETONardi).m_panel.m_selectRight = m_place.m_running;
	    }
	}

    public void parseData(LGData data) {
        LGData node = data.node("game");
	    // color is read every time, while each other attribute keeps its old value when absent.
	    m_color = node.attrInt("color");
	    if (node.isAttr("scoreraund")) m_scoreRound = node.attrInt("scoreraund");
	    if (node.isAttr("score")) m_scoreGame = node.attrInt("score");
	    if (node.isAttr("firstbrick")) m_firstDice = node.attrInt("firstbrick");
        if (node.isAttr("brick")) {
	        int v = node.attrInt("brick");
	        // brick packs both dice into one two-digit number, so 53 gives dice 5 and 3.
	        m_dice1 = v / 10;
	        m_dice2 = v % 10;
        }
    }
};
}
