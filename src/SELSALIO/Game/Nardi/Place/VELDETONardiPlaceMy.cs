/*
 * Model for the local player's seat in nardi, which also sends this player's turns. Fields and
 * clearing follow the opponent seat, except that onCreate marks the seat occupied and m_auto
 * starts true. The offer methods answer prompts from the game: with m_auto they roll at once.
 * offerNoStep commits unless the view's auto toggle exists and is off, and then it asks through
 * the confirm window. Each turn method builds a "turn" node with one attribute and passes it to
 * the game's adapter helper as ILGGameCentralized2.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Game.Nardi;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi.Place
{
public class VELDETONardiPlaceMy : VELDETOGamePlaceMy {
    public Boolean m_auto;
    public int m_color;
    public int m_firstDice;
    public int m_dice1;
    public int m_dice2;
    public Boolean m_doublingCube;
    public Boolean m_doublingOffered;
    public UnityEngine.Transform m_nick;
	
	public VELDETONardiPlaceMy() {
		m_auto = true;
        m_color = 0;
        m_firstDice = 0;
	    m_dice1 = 0;
        m_dice2 = 0;
        m_doublingCube = false;
        m_doublingOffered = false;
	}

	public VELDETONardiPlaceMy(int id, VELDETOPlace place, VELDETOUser user): base(id, place, user) {
		m_auto = true;
        m_color = 0;
        m_firstDice = 0;
	    m_dice1 = 0;
        m_dice2 = 0;
        m_doublingCube = false;
        m_doublingOffered = false;
	}

	override protected sealed void onSetView(ILGVGamePlace view) { base.onSetView(view); }
	override protected sealed Boolean onCreate() {
		// The local seat counts as occupied from the moment it is created.
		m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
		m_auto = true;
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
        clear(0.1f);
    }

    override protected sealed void onGameEnd() {}
    
    override protected sealed void onRoundEnd() {
        clear(1.5f);
    }
    
	/// <summary>
	/// The local seat drives the panel's left highlight whatever its view alignment is.
	/// </summary>
	override protected sealed void onTimerUpdate() {
	    base.onTimerUpdate();
	    (m_game as VELDETONardi).m_panel.m_selectLeft = m_place.m_running;
	}

    public void parseData(LGData data) {
        LGData node = data.node("game");
	    m_color = node.attrInt("color");
	    if (node.isAttr("scoreraund"))  m_scoreRound = node.attrInt("scoreraund");
	    if (node.isAttr("score"))       m_scoreGame = node.attrInt("score");
	    if (node.isAttr("firstbrick"))  m_firstDice = node.attrInt("firstbrick");
        if (node.isAttr("brick")) {
	        int v = node.attrInt("brick");
	        // Same split as the opponent seat: brick 62 gives dice 6 and 2.
	        m_dice1 = v / 10;
	        m_dice2 = v % 10;
        }
    }

	public void offerFirstDice() {
		// With m_auto false nothing is sent here, and the roll needs a direct turnFirstDice call.
		if (m_auto) turnFirstDice();
	}

	public void offerDice() {
		if (m_auto) turnDice();
	}

	public void offerNoStep() {
		var view = m_game.m_view as EVRONIANardi;
		// A missing auto toggle counts as on, so the step is committed without asking.
		if (view.m_auto == null || view.m_auto.isOn) {
			turnCommit();
		}
		else {
			view.showVoteWindowWithRequestConfirmStepForPlace(this);
		}
	}
	
	public void turnFirstDice() {
        LGData x = new LGData("turn");
        x.attrAddInt("firstbrick", 1);
        (m_game.m_adapterHelper as ILGGameCentralized2).gameTurnMake( x );
	}

	/// <summary>
	/// flag is sent unchanged as upstake. The vote window uses 1, 0 and 2 for its three choices.
	/// </summary>
	public void turnDoubledStakes(int flag) {
        LGData x = new LGData("turn");
        x.attrAddInt("upstake", flag);
        (m_game.m_adapterHelper as ILGGameCentralized2).gameTurnMake( x );
	}

	public void turnDice() {
        LGData x = new LGData("turn");
        x.attrAddInt("brick", 1);
        (m_game.m_adapterHelper as ILGGameCentralized2).gameTurnMake( x );
	}

	public void turnMoveFrom(int from, int to) {
		LGData x = new LGData("turn");
        // Outside the long variant, source points 26 and 27 are both sent as 25. In every variant
        // a target of 25 is sent as 0. Example: in a game that is not long, moving 27 to 25 sends
        // begin 25 and end 0.
        if (!((VELDETONardi)m_game).isLong()) {
            if (from==26 || from==27) { from = 25; }
        }
        x.attrAddInt("begin", from);
        if (to==25) { to = 0; }
        x.attrAddInt("end", to);
        (m_game.m_adapterHelper as ILGGameCentralized2).gameTurnMake( x );
	}

	public void turnCommit() {
        LGData x = new LGData("turn");
        x.attrAddInt("commit", 1);
        (m_game.m_adapterHelper as ILGGameCentralized2).gameTurnMake( x );
	}

    public void turnBack() {
        LGData x = new LGData("turn");
        x.attrAddInt("back", 1);
        (m_game.m_adapterHelper as ILGGameCentralized2).gameTurnMake( x );
    }

    /// <summary>
    /// Button 1 of the confirm-step window sends this, while button 2 and the timer send
    /// turnCommit.
    /// </summary>
    public void turnRollback() {
        LGData x = new LGData("turn");
        x.attrAddInt("rollback", 1);
        (m_game.m_adapterHelper as ILGGameCentralized2).gameTurnMake( x );
    }
};
}
