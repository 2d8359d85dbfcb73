/*
 * Unity view for the nardi panel, which shows which colour sits on the left and which side is
 * highlighted. The model setter links the model back to this view and builds it. panel()
 * instantiates a prefab under the game object and places it at a given transform. onAwake
 * registers seven states and binds the found skins to them. update picks one state from the
 * model's m_colorLeft and its two selection flags, and destroy detaches the panel from its owning
 * game.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Nardi;
using SELSALIO.Models;

namespace SELSALIO.Game.Nardi
{
public class EVRONIANardiPanel : EVRONIAGameObject, ILGVNardiPanel
{
    [NonSerialized]
    private VELDETONardiPanel      _m_model;
    /// <summary>
    /// Setting a new model links it back to this view and builds it. Assigning the same model
    /// again does nothing, and assigning null only destroys.
    /// </summary>
    public VELDETONardiPanel      m_model {
    	get { return _m_model; }
    	set {
    		if (_m_model == value) return;
    		VELDETONardiPanel old = _m_model;
    		_m_model = value;
    		// Destroy runs only when a live model is replaced by null. Swapping one model for
    		// another skips destroy and goes straight to create.
    		if (old != null && _m_model == null) {
             	destroy();
            }
    		if (_m_model != null) {
    			// Each new model gets its back link here, so from now on the model refers to this
    			// panel.
    			_m_model.m_view = this;
    			create();
    		}
    	}
    }
    
    [NonSerialized]
    private EVRONIAGame      m_owner;
    
    /// <summary>
    /// Parents the instance with worldPositionStays false, so it takes the parent's space. It then
    /// copies the place's world position and local rotation, and records the owner for a later
    /// destroy().
    /// </summary>
    static public EVRONIANardiPanel panel(EVRONIAObject prefab, EVRONIAGame parent, RectTransform place) {
        GameObject obj =  prefab.instantiate();
        obj.transform.SetParent(parent.transform, false);
        EVRONIANardiPanel panel = obj.GetComponent<EVRONIANardiPanel>();
        
        panel.transform.position = place.position;
        panel.transform.localRotation = place.localRotation;
        panel.m_owner = parent;
        return panel;
    }

    protected override void onAwake() {
        base.onAwake();
        
        m_name = "nardi_panel";
        
    	// These state names are the keys update() passes to stateChange. A skin shows in every
    	// state it is added to below.
    	stateAdd("none");
    	stateAdd("left_white");
    	stateAdd("left_white_select_left");
    	stateAdd("left_white_select_right");
    	stateAdd("left_black");
    	stateAdd("left_black_select_left");
    	stateAdd("left_black_select_right");
    	
    	// Every skin key is registered here before any skinAdd refers to it.
    	skinFind("skin_shashka_white_left", "FishkaWhiteLeft");
    	skinFind("skin_shashka_white_right", "FishkaWhiteRight");
    	skinFind("skin_shashka_black_left", "FishkaBlackLeft");
    	skinFind("skin_shashka_black_right", "FishkaBlackRight");

    	skinFind("skin_shashka_white_left1", "FishkaWhiteLeft1");
    	skinFind("skin_shashka_white_right1", "FishkaWhiteRight1");
    	skinFind("skin_shashka_black_left1", "FishkaBlackLeft1");
    	skinFind("skin_shashka_black_right1", "FishkaBlackRight1");

    	skinFind("skin_shashka_white_select_left", "SvetWhiteLeft");
    	skinFind("skin_shashka_white_select_right", "SvetWhiteRight");
    	skinFind("skin_shashka_black_select_left", "SvetBlackLeft");
    	skinFind("skin_shashka_black_select_right", "SvetBlackRight");

    	// left_white combines the white-left and black-right skins, in both the plain and the "1"
    	// sets.
    	skinAdd("skin_shashka_white_left", "left_white");
    	skinAdd("skin_shashka_black_right", "left_white");

    	skinAdd("skin_shashka_white_left1", "left_white");
    	skinAdd("skin_shashka_black_right1", "left_white");


    	skinAdd("skin_shashka_white_left", "left_white_select_left");
    	skinAdd("skin_shashka_black_right", "left_white_select_left");
    	skinAdd("skin_shashka_white_left1", "left_white_select_left");
    	skinAdd("skin_shashka_black_right1", "left_white_select_left");
    	// A left selection in left_white adds the white-select-left highlight. A right selection
    	// below adds black-select-right, so each highlight matches the colour on that side.
    	skinAdd("skin_shashka_white_select_left", "left_white_select_left");

    	skinAdd("skin_shashka_white_left", "left_white_select_right");
    	skinAdd("skin_shashka_black_right", "left_white_select_right");
    	skinAdd("skin_shashka_white_left1", "left_white_select_right");
    	skinAdd("skin_shashka_black_right1", "left_white_select_right");
    	skinAdd("skin_shashka_black_select_right", "left_white_select_right");

    	// The left_black states mirror the left_white ones with the colours swapped.
    	skinAdd("skin_shashka_black_left", "left_black");
    	skinAdd("skin_shashka_white_right", "left_black");
    	skinAdd("skin_shashka_black_left1", "left_black");
    	skinAdd("skin_shashka_white_right1", "left_black");

    	skinAdd("skin_shashka_black_left", "left_black_select_left");
    	skinAdd("skin_shashka_white_right", "left_black_select_left");
    	skinAdd("skin_shashka_black_left1", "left_black_select_left");
    	skinAdd("skin_shashka_white_right1", "left_black_select_left");
    	skinAdd("skin_shashka_black_select_left", "left_black_select_left");

    	skinAdd("skin_shashka_black_left", "left_black_select_right");
    	skinAdd("skin_shashka_white_right", "left_black_select_right");
    	skinAdd("skin_shashka_black_left1", "left_black_select_right");
    	skinAdd("skin_shashka_white_right1", "left_black_select_right");
    	skinAdd("skin_shashka_white_select_right", "left_black_select_right");
	}

    protected override void onStart() {
        base.onStart();
        // Shows the model's current state as soon as the object starts.
        update();
	}
	
    /// <summary>
    /// The model setter calls this when the model is set to null. It removes the panel from its
    /// owner's children and drops the owner reference.
    /// </summary>
    public void destroy() {
        m_owner.removeChild(this);
        m_owner = null;
    }

    /// <summary>
    /// Colour picks the white or black group, and within that group a left selection wins over a
    /// right one. Example: m_colorLeft 2 with both flags true gives left_black_select_left. Any
    /// colour other than 1 or 2, such as 0, gives none.
    /// </summary>
    public void update() {
        if (m_model.m_colorLeft==1) {
            if (m_model.m_selectLeft) {
                stateChange("left_white_select_left");
            }
            else if (m_model.m_selectRight) {
            	stateChange("left_white_select_right");
            }
            else {
                stateChange("left_white");
            }
        }
        else if (m_model.m_colorLeft==2) {
            if (m_model.m_selectLeft) {
                stateChange("left_black_select_left");
            }
            else if (m_model.m_selectRight) {
            	stateChange("left_black_select_right");
            }
            else {
                stateChange("left_black");
            }
        }
        else {
            stateChange("none");
        }
    }
}
}
