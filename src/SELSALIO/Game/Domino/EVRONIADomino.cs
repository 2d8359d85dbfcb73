/*
 * Unity-side view of a domino table. It binds to a VELDETODomino model, builds the deck and field
 * views from it, and turns swipes, clicks, drags and button presses into calls on that model.
 * Entering as player or watcher attaches the model once, because a later entry returns early while
 * m_domino is set. Every leave path goes through onDestroy, which drops the model and tears down
 * the child objects, so a later entry can attach again. setAvailablePlaces adds temporary
 * placeholder bones to the field view for the bone about to be played, and restoreField removes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Bone;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Domino.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Domino {

public class EVRONIADomino : EVRONIAGame, ILGVDomino
{
    [NonSerialized] public EVRONIABoneDeck m_stock;
    [NonSerialized] public EVRONIABoneField m_field;
    
    [NonSerialized] public VELDETODomino m_domino;
    
    /// <summary>
    /// Cached HeapPanel transform. It stays null unless a four-seat entry found it; a watcher only
    /// looks it up when the stock is empty. While it is null, the round-start and turn-offer
    /// handlers leave the panel alone.
    /// </summary>
    [NonSerialized] RectTransform panel;
    
    protected sealed override void onEnterAsCreator()
    {
    }
    
    protected sealed override void onLeaveAsCreator()
    {
    }
    
    protected sealed override void onEnterAsWaiter()
    {
    }
    
    protected sealed override void onLeaveAsWaiter()
    {
        onDestroy();
    }
    
    protected sealed override void onEnterAsPlayer()
    {
        if (m_domino != null)
            return;
            
        m_domino = m_model as VELDETODomino;
        m_stock = EVRONIABoneDeck.deck(m_domino.m_stock, this, "Deck");
        m_field = EVRONIABoneField.field(m_domino.m_field, this, "Field");
        // At a four-seat table a player starts with the heap panel hidden.
        if (m_domino.placeCount() == 4)
        {
	        panel = find<RectTransform>("HeapPanel");
	        if (panel != null)
	        {
		        panel.gameObject.SetActive(false);
	        }
        }
    }
    
    protected sealed override void onLeaveAsPlayer()
    {
        onDestroy();
    }
    
    protected sealed override void onEnterAsWatcher()
    {
        if (m_domino != null)
            return;

        m_domino = m_model as VELDETODomino;
        m_stock = EVRONIABoneDeck.deck(m_domino.m_stock, this, "Deck");
        m_field = EVRONIABoneField.field(m_domino.m_field, this, "Field");
        if (m_domino.placeCount() == 4)
        {
			// A watcher only looks up and hides the panel when the stock holds no bones.
			if (m_domino.m_stock.boneCount() == 0)
			{
		        panel = find<RectTransform>("HeapPanel");
		        if (panel != null)
		        {
					panel.gameObject.SetActive(false);
		        }
	        }
        }
    }
    
    protected sealed override void onLeaveAsWatcher()
    {
        onDestroy();
    }
    
    protected sealed override void onGameBegin(bool begin)
    {
    }
    
    protected sealed override void onRoundBegin(bool begin)
    {
        if (panel != null)
        {
	        panel.gameObject.SetActive(true);
			if (m_domino.placeCount() == 4)
			{
	            // Invoke by name runs hideHeapPanel after 2 seconds; the panel only goes away if
	            // the stock is empty by then.
	            Invoke("hideHeapPanel", 2f);
            }
        }
    }

    protected void hideHeapPanel()
    {
        // The panel stays up while the stock still has bones, and onTurnOffer schedules the check
        // again on each later turn.
        if (m_domino.m_stock.boneCount() > 0)
        {
            return;
        }
        if (panel != null)
        {
	        panel.gameObject.SetActive(false);
	    }
    }
    
    protected sealed override void onDestroy()
    {
        m_domino = null;

        // GetComponentsInChildren also returns this object's own transform, hence the check. Each
        // child is detached before Destroy because Unity only carries out Destroy at the end of
        // the frame.
        foreach (Transform child in transform.GetComponentsInChildren<Transform>())
        {
            if (child != transform)
            {
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }

        base.onDestroy();
    }

    
    public void updateDomino()
    {
        if (m_domino == null)
            return;
    }
    
    protected override void onGameEnd(VELDETOGameResult result)
    {
        clear();
    }
    
    protected override void onTurnOffer(VELDETOGamePlace place)
    {
        if (panel != null && panel.gameObject.activeSelf)
        {
	        if (m_domino.placeCount() == 4)
	        {
	            Invoke("hideHeapPanel", 2f);
	        }
        }
    }
    
    protected override void onClear()
    {
        if (m_stock != null)
            m_stock.clean();

        if (m_field != null)
            m_field.clean();
    }

    public override bool onSwipe(EVRONIAGameObject obj, int direction)
    {
        EVRONIABone bone = obj as EVRONIABone;
        // Directions 1 and 2 play the bone with place 0, which lets myTurnWithBone pick the arm;
        // any other direction is reported as unhandled by returning false.
        if (direction == 2 || direction == 1)
        {
            m_domino.myTurnWithBone(bone.m_model, 0);
            return true;
        }
        return false;
    }
    public override bool onClick(EVRONIAGameObject obj)
    {
        EVRONIABone bone = obj as EVRONIABone;
        m_domino.myTurnWithBone(bone.m_model, 0);
        return true;
    }
    
    public override bool onDrag(EVRONIAGameObject obj, int place, EVRONIAGameObject dst)
    {
        EVRONIABone bone = obj as EVRONIABone;
        // Placeholder bones left in the field's m_availBones are destroyed and their models reset
        // to id 1 before the real move is sent to the dragged-to place.
        if (m_field.m_availBones.Count > 0)
        {
            for (int i = 0; i < m_field.m_availBones.Count; i++)
            {
				EVRONIABone availBone = m_field.m_availBones[i];
				Destroy(availBone.gameObject);
				availBone.m_model.m_id = 1;
            }
            m_field.m_availBones.Clear();
        }
        m_domino.myTurnWithBone(bone.m_model, place);
        return true;
    }
    
    public override void onButtonYellowTouch(ILGVGamePlaceMy user)
    {
        m_domino.lockOn();
    }
    
    public override void onButtonGreenTouch(ILGVGamePlaceMy user)
    {
        m_domino.lockOn();
    }
    
    /// <summary>
    /// The red button locks while the player's place still has animations running (m_animCount &gt;
    /// 0) and unlocks otherwise.
    /// </summary>
    public override void onButtonRedTouch(ILGVGamePlaceMy user)
    {
        EVRONIADominoPlaceMy place = user as EVRONIADominoPlaceMy;
        if (place.m_animCount > 0)
        {
            m_domino.lockOn();
        }
        else
        {
            m_domino.lockOff();
        }
    }

    /// <summary>
    /// Returns true when no placeholders are shown: the bone is a double, the field holds fewer
    /// than two bones, or no pair of arm ends matches the bone's two halves. Otherwise it adds a
    /// placeholder after the last bone of each arm whose end matches either half, redraws the field
    /// and returns false.
    /// </summary>
    public override bool setAvailablePlaces(int card)
    {
		EVRONIADominoPlaceMy place = placeMy() as EVRONIADominoPlaceMy;
		VELDETOBoneField field = m_field.m_model as VELDETOBoneField;
        VELDETOBone bone = place.m_hand.m_model.boneFind(card);
        if (bone.m_value1 == bone.m_value2)
        {
            return true;
        }
		if (field.boneCount() < 2)
		{
		    return true;
		}
        // Arms 1 and 3 count only in the domino_osel game when the first field bone is a double;
        // otherwise their ends start at 0.
        bool cross = m_model.m_adapterHelper.gameHandle() == "domino_osel" && field.boneAt(0).m_value1 == field.boneAt(0).m_value2;
        // values holds the open end of each of the four arms, seeded from the first field bone.
        // indexes holds the last occupied slot per arm, seeded to -3..0 so that index + 4 gives
        // the first-row slots 1..4.
        int[] values = new int[4] {field.boneAt(0).m_value1, cross ? field.boneAt(0).m_value1 : 0, field.boneAt(0).m_value2, cross ? field.boneAt(0).m_value1 : 0};
        int[] indexes = new int[4] {-3, -2, -1, 0};
        bool availableExists = false;
		// The field is slot 0 plus rows of four, so slot i belongs to arm (i-1)%4. An id above 10
		// marks an occupied slot, whose value2 becomes that arm's open end, or 0 if that bone is
		// locked. Example: a bone in slot 5 updates values[0] and sets indexes[0] to 5.
		for (int i = 1; i < field.boneCount(); i++)
        {
            VELDETOBone x = field.boneAt(i);
            if (x.m_id > 10)
            {
                values[(i - 1) % 4] = x.m_lock ? 0 : x.m_value2;
                indexes[(i - 1) % 4] = i;
            }
        }
        // Any ordered pair counts, including i equal to j. With ends {3,0,5,0}, a 3-5 bone passes
        // and a 3-4 bone does not.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (values[i] == bone.m_value1 && values[j] == bone.m_value2)
                {
                    availableExists = true;
                }
            }
        }
        if (!availableExists)
        {
            return true;
        }
        availableExists = false;
        for (int i = 0; i < 4; i++)
        {
            if (values[i] == bone.m_value1 || values[i] == bone.m_value2)
            {
                // Without a cross, only arms 0 and 2 take placeholders.
                if (cross || i == 0 || i == 2)
                {
					VELDETOBone bone2 = VELDETOBone.bone("1");
					bone2.m_view = EVRONIABone.bone(EVRONIABoneSpriteStorage.current.BonePrefab, this, bone2);
					((bone2.m_view as EVRONIABone)).transform.SetParent(m_field.transform);
					// When the target slot lies past the end of the view list, a whole row of four
					// empty entries is appended first.
					if (indexes[i] + 4 >= m_field.bones().Count)
					{
					    m_field.bones().Add(null);
					    m_field.bones().Add(null);
					    m_field.bones().Add(null);
					    m_field.bones().Add(null);
					}
					(bone2.m_view as EVRONIABone).m_index = i + 1;
	                // The placeholder fills the slot after the arm's last bone. For example, it
	                // goes into slot 1 on an empty arm 0, or into slot 5 when slot 1 is occupied.
	                m_field.bones()[indexes[i] + 4] = bone2.m_view;
	                if (values[i] == bone.m_value1)
	                {
					    bone2.m_id = bone.m_id;
	                }
	                else
	                {
					    bone2.m_id = bone.m_id;
	                }
	                bone2.m_view.templated = true;
	                (bone2.m_view as EVRONIABone).m_active = true;
					place.m_hand.m_availBones.Add(bone2.m_view as EVRONIABone);
                }
            }
        }
    	m_field.displayBones(0f);
        return false;
    }
    
    /// <summary>
    /// Removes each placeholder in the field's m_availBones by nulling its slot and destroying it,
    /// then animates the field from the remaining slot list. The list is emptied even when it held
    /// nothing.
    /// </summary>
    public override void restoreField()
    {
		if (m_field.m_availBones.Count > 0)
        {
            for (int i = 0; i < m_field.m_availBones.Count; i++)
            {
				EVRONIABone availBone = m_field.m_availBones[i];
				int index = m_field.bones().IndexOf(availBone);
				m_field.bones()[index] = null;
				availBone.destroy();
            }
			List<EVRONIABone> list = new List<EVRONIABone>();
			for (int i = 0; i < m_field.bones().Count; i++)
			{
				list.Add(m_field.bones()[i] as EVRONIABone);
			}
			LGEvent e = LGEvent.lgEvent("", 0, this, list);
			m_field.Animate(e);
		}
		m_field.m_availBones.Clear();
    }
}

}
