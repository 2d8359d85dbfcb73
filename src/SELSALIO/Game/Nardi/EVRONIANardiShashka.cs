/*
 * Unity view of one nardi checker. onAwake registers colour and activity states with their skins,
 * and onFrame picks the state again every frame from the model. onTouch passes touches on active
 * checkers to the board. The step callbacks hide the count label while a move runs and play
 * sounds. A static m_skip flag, shared by all checkers, silences the move sound right after a move
 * to the bar. hitTest and hitTestAux test a point against a normal and an enlarged touch
 * rectangle, and both rectangles are empty while the checker is inactive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Nardi
{
public class EVRONIANardiShashka : EVRONIAShashka
{
    /// <summary>
    /// Shared by every checker. A move to the bar sets it, and the next ordinary move clears it
    /// instead of playing its sound.
    /// </summary>
    static public Boolean m_skip = false;
    
    public Text m_text;
    
	protected override void onAwake() {
	    base.onAwake();
	    
	    m_name = "nardi_shashka";
	    
	    stateAdd("empty");
	    stateAdd("white");
	    stateAdd("white_active");
	    stateAdd("white_active_select");
	    stateAdd("black");
	    stateAdd("black_active");
	    stateAdd("black_active_select");
	    
		skinFind("skin_white", "FishkaWhite");
		skinFind("skin_black", "FishkaRed");
		skinFind("skin_white_active", "PlaceWhite");
		skinFind("skin_black_active", "PlaceRed");
		skinFind("skin_white_select", "SvetWhite");
		skinFind("skin_black_select", "SvetRed");
		
		skinAdd("skin_white", "white");
		skinAdd("skin_white", "white_active");
		skinAdd("skin_white_active", "white_active");
		skinAdd("skin_white", "white_active_select");
		skinAdd("skin_white_select", "white_active_select");
		skinAdd("skin_black", "black");
		skinAdd("skin_black", "black_active");
		skinAdd("skin_black_active", "black_active");
		skinAdd("skin_black", "black_active_select");
		skinAdd("skin_black_select", "black_active_select");
		
		// The label starts blank and the state starts as empty until onFrame sees a model.
		m_text.text = "";
		stateChange("empty");
	}

    /// <summary>
    /// A null model or an empty checker shows empty. Active plus select gives the _active_select
    /// state, active alone gives _active, and anything else gives the plain colour.
    /// </summary>
    protected override void onFrame() {
    	if (m_model != null) {
            if (m_model.isEmpty()) {
	            stateChange("empty");
            }
            else if (m_model.isWhite()) {
	            if (m_model.m_active && m_model.m_select) {
		            stateChange("white_active_select");
	            }
                else if (m_model.m_active) {
     	            stateChange("white_active");
                }
                else {
	                stateChange("white");
                }
            }
            else if (m_model.isBlack()) {
	            if (m_model.m_active && m_model.m_select){
	            	stateChange("black_active_select");
                }
	            else if (m_model.m_active) {
	            	stateChange("black_active");
                }
                else { 
	                stateChange("black");
                }
            }
    	}
    	else {
	        stateChange("empty");
    	}
    }

    protected override void onTouch() {
		// Inactive checkers ignore touches. In an _active state a touch asks the board to step
		// this checker by its id; in an _active_select state it drops the current path.
		if (!m_model.m_active) return;
		
		if (stateCurrent() == "white_active") {
	        m_model.m_board.stepNextShashka(m_model.m_id);
		}
		else if (stateCurrent() == "white_active_select"){
	        m_model.m_board.dropPath();
		}
		else if (stateCurrent() == "black_active") {
	        m_model.m_board.stepNextShashka(m_model.m_id);
		}
		else if (stateCurrent() == "black_active_select") {
	        m_model.m_board.dropPath();
		}
    }
    
    public override void onStepBegin() {
        m_text.setAlpha(0.0f);
    }

    public override void onStepGo() {
        var cell = m_model.m_cell as VELDETONardiCell;
        // Moves to bear-off or to the bar play the blot sound, and only a bar move sets m_skip.
        if (cell.isBearOff() || cell.isBar()) {
            LGApplication.app().sounds().playNardiBlotToBar(0.5f, 1.0f);

            if (cell.isBar()) { m_skip = true; }
        }
        else {
            // The first ordinary move after a bar move is silent and resets m_skip; later moves
            // play the move sound.
            if (m_skip) { m_skip = false; } else {
                LGApplication.app().sounds().playNardiMove(0.5f, 1.0f);
            }
        }
    }
    
    public override void onStepEnd() {
       m_text.setAlpha(1.0f);
    }
    
    public override Boolean hitTest(Vector3 pos) {
        if (GetComponent<RectTransform>() == null) return false;
        // The point is scaled by the app scale and mapped into local space, then shifted by xMin
        // and yMin and checked against plus or minus width and height. Example: a 100x60 checker
        // gives w 50 and h 30, so local points within 50 across and 30 up or down of the pivot
        // hit.
        Vector3 x = transform.worldToLocalMatrix.MultiplyPoint(pos * LGApplication.app().scale());
        Rect    r = touchRect();
        float   w = r.width;
        float   h = r.height;
        x.x+= r.xMin;
        x.y+= r.yMin;
		if (x.x>=-w && x.x<=+w && x.y>=-h && x.y<=+h) return true;
        return false;
    }

    public override Boolean hitTestAux(Vector3 pos) {
        if (GetComponent<RectTransform>() == null) return false;
        Vector3 x = transform.worldToLocalMatrix.MultiplyPoint(pos * LGApplication.app().scale());
        Rect    r = touchRectAux();
        float   w = r.width;
        float   h = r.height;
        x.x+= r.xMin;
        x.y+= r.yMin;
		if (x.x>=-w && x.x<=+w && x.y>=-h && x.y<=+h) return true;
        return false;
    }

    /// <summary>
    /// Inactive checkers get a zero rect, so hitTest accepts only a point exactly at the local
    /// origin.
    /// </summary>
    private Rect touchRect() {
        if (!this.m_model.m_active) {
            return new Rect(0, 0, 0, 0);
        }
        var rect = GetComponent<RectTransform>();
        return new Rect(0, 0, rect.rect.width / 2f, rect.rect.height / 2f);
    }

    private Rect touchRectAux() {
        if (!this.m_model.m_active) {
            return new Rect(0, 0, 0, 0);
        }
        var rect = GetComponent<RectTransform>();
        // Both half-sizes are scaled by 2.3. Setting xMin keeps xMax, so the width grows further.
        // Example: a 100x60 checker gives width 115 and height 69, then xMin -65 with xMax 115
        // makes the width 180. hitTestAux then accepts local x from -115 to 245 and y within plus
        // or minus 69.
        var r  = new Rect(0, 0, rect.rect.width / 2f, rect.rect.height / 2f);
        var r1 = new Rect(0, 0, rect.rect.width / 2f, rect.rect.height / 2f);
        r.height = r1.height*2.3f;
        r.width  = r1.width*2.3f;
        r.xMin   = r1.width - r.width;

        return r;
    }

}
}
