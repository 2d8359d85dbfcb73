/*
 * Game model for domino that creates the seats, the stock and the field, and applies each move to
 * the field. When a running game is restored from a server context, it rebuilds all three. The
 * field is a flat list with the first-played bone at slot 0, followed by rows of four slots, one
 * per arm. Empty positions hold placeholder bones made from "1", and ids above 10 mark real bones.
 * turnWithBone places a bone on an arm, rebuilding the whole layout when a cross is made.
 * myTurnWithBone turns the local player's choice into an LGADomino adapter call, and the lock
 * methods drive the lock flags on the player's own place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Models;
using UnityEngine;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Context;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Bone;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Domino.Place;
using SELSALIO.Game.Domino.Context;

namespace SELSALIO.Game.Domino {

public class VELDETODomino : VELDETOGame
{
    /// <summary>
    /// Shared across instances, so every scheduled lock event gets a unique name.
    /// </summary>
    public static int g_dominoLockCtr = 0;
    
    public VELDETOBoneDeck m_stock;
    public VELDETOBoneField m_field;
    public bool m_wasReplace;
    public bool m_cross;

	/// <summary>
	/// The local player's place gets a VELDETODominoPlaceMy. Every other place gets a
	/// VELDETODominoPlace, and so does a missing place, with id 0 and no user.
	/// </summary>
	public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
	{
		VELDETOGamePlace p;
		if (place != null)
		{
			if (place.isMyPlace())
				p = new VELDETODominoPlaceMy(place.m_id, place, place.m_user);
			else
				p = new VELDETODominoPlace(place.m_id, place, place.m_user);
		}
		else 
			p = new VELDETODominoPlace(0, place, null);
		p.m_game = this;
        return p;
	}

    protected sealed override bool onCreate()
    {
        m_stock = VELDETOBoneDeck.deck();
        m_stock.m_nullify = true;
        m_field = VELDETOBoneField.field();
        m_wasReplace = false;
        return true;
    }

    /// <summary>
    /// Rebuilds hands, field and stock only while the adapter reports the game running, and then
    /// sets m_wasReplace. boneCount tallies every bone placed, so the stock can be filled with the
    /// rest.
    /// </summary>
    protected override void onContext(VELDETOGameContext context)
    {
        if (!m_adapterHelper.isGameRun())
            return;

        m_wasReplace = true;
        
        int boneCount = 0;
        
        VELDETODominoContext dctx = context as VELDETODominoContext;
		foreach (VELDETOGamePlace place in m_places)
        {
			if (!dctx.m_dataUsers.ContainsKey(place.m_id))
				continue;

		    LGData node = dctx.m_dataUsers[place.m_id];
			if (node == null)
                continue;

			place.m_scoreGame = node.attrInt("game.score");
            
            VELDETOBone[] bonesDeal = VELDETOBone.bones(node.attrStr("cards.deal"));
            foreach (VELDETOBone bone in bonesDeal)
            {
                boneCount++;
				// The exact runtime type decides which hand to use, because the two place classes
				// each declare their own m_hand.
				if (place.GetType() == typeof(VELDETODominoPlace))
					bone.move((place as VELDETODominoPlace).m_hand);
				else
					bone.move((place as VELDETODominoPlaceMy).m_hand);
            }
        }
        
        LGData nodePlayers = dctx.m_dataDomino.node("players");
		int displayMax = 0;
        List<VELDETOBone>[] displays = new List<VELDETOBone>[4];
		displays[0] = new List<VELDETOBone>();
		displays[1] = new List<VELDETOBone>();
		displays[2] = new List<VELDETOBone>();
		displays[3] = new List<VELDETOBone>();
        for (int index = 0; index < nodePlayers.nodeCount(); index++)
        {
            LGData nodePlayer = nodePlayers.node(index);

            string bonesCross = nodePlayer.attrStr("cross");
            // Only the first player entry, read while the field is still empty, supplies slot 0; a
            // double in domino_osel makes that bone a cross.
            if (m_field.boneCount() == 0)
            {
                boneCount++;
                VELDETOBone bone = VELDETOBone.bone(bonesCross);
                if (bone.m_value1 == bone.m_value2 && m_adapterHelper.gameHandle() == "domino_osel")
                {
                    bone.m_cross = true;
                    m_cross = true;
                }
                m_field.boneAdd(bone);
            }
            
			int displayCount = 0;
            string bonesDisplay = nodePlayer.attrStr("die");
            string[] bonesDisplayText = bonesDisplay.Split(',');
			VELDETOBone boneLocked = null;
            // Entries are read in pairs starting at index 1, and each pair is joined into one bone
            // string. The last bone read is the one marked locked when the player's lock attribute
            // is 1.
            for (int i = 1; i < bonesDisplayText.Length; i+=2)
            {
                VELDETOBone bone = VELDETOBone.bone(bonesDisplayText[i] + bonesDisplayText[i + 1]);
                boneLocked = bone;
				displays[index].Add(bone);
				boneCount++;
				displayCount++;
            }
			if (nodePlayer.attrInt("lock") == 1 && boneLocked != null)
			{
				boneLocked.m_lock = true;
			}
			if (displayCount > displayMax)
				displayMax = displayCount;
        }
		// Bones are laid row by row, one slot per player, with players 1 and 2 swapped and a
		// placeholder where a player has fewer bones. Example: if player 0 has a,b and player 1
		// has c, the field becomes center, a, ph, c, ph, b, ph, ph, ph.
		for (int i = 0; i < displayMax; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				var display = displays[j];
				if (j == 1)
					display = displays[2];
				if (j == 2)
					display = displays[1];
				if (display.Count < (i + 1))
				{
					m_field.boneAdd(VELDETOBone.bone("1"));
				}
				else
				{
					VELDETOBone bone = display[i];
					m_field.boneAdd(bone);
				}
			}
		}
        
        // A double-six set has 28 bones, so the stock is filled with the count not already in
        // hands or on the field.
        m_stock.fill(28 - boneCount);
    }
        
    protected override void onClear()
    {
        // While a round runs, the field, stock and cross flag are kept.
        if (isRoundRun())
            return;

        m_field.clean();
        m_stock.clean();
        m_cross = false;
    }
    
    protected sealed override void onGameEnd(VELDETOGameResult result)
    {
        clear(1f);
    }
    
    protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
    {
        clear(1f);
    }
    
    protected sealed override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
    {
        clear();
    }
    
	/// <summary>
	/// Applies one move, where place is the field offset 1..4. On an empty field the bone becomes
	/// slot 0. When cross is set, the layout is rebuilt around the new bone. Otherwise the bone
	/// goes into its arm's first free slot or into a new row. Only the two branches for a field of
	/// five or more entries go on to light seats whose hand is empty.
	/// </summary>
	public void turnWithBone(VELDETOBone bone, int place, bool cross, bool lck)
	{
		if (m_field.boneCount() == 0)
		{
			if (bone.m_value1 == bone.m_value2 && m_adapterHelper.gameHandle() == "domino_osel")
			{
				bone.m_cross = true;
				m_cross = true;
			}
			bone.move(m_field);
			LGApplication.app().sounds().playDominoMove(0.2f, 1f);
			return;
		}
		if (cross)
		{
			m_cross = true;
			bone.m_cross = true;
			VELDETOBoneSet boneSet = new VELDETOBoneSet();
			boneSet.boneSet(bone, 0);
			List<VELDETOBone> arm1Bones = new List<VELDETOBone>();
			List<VELDETOBone> arm3Bones = new List<VELDETOBone>();
			// Arm 1 bones sit in slots 1, 5, 9, and so on, and arm 3 bones in slots 3, 7, 11, and
			// so on; placeholders are skipped.
			for (int i = 1; i < m_field.boneCount(); i+=4)
			{
				if (m_field.boneAt(i).m_id > 10)
				{
					arm1Bones.Add(m_field.boneAt(i));
				}
				if (m_field.boneAt(i+2).m_id > 10)
				{
					arm3Bones.Add(m_field.boneAt(i+2));
				}
			}
			// With place 1, the old line is laid along offset 2 of the new layout. It runs from
			// arm 1's bones (far end first, ids flipped), through the old first bone, to arm 3's
			// bones, each bone in its own row of placeholders.
			if (place == 1)
			{
				for (int j = arm1Bones.Count - 1; j > -1; j--)
				{
					for (int j1 = 1;j1 < 5;j1++)
					{
						if (j1 != 3)
						{
							VELDETOBone bone2 = VELDETOBone.bone("1");
							bone2.m_view = EVRONIABone.bone(null, null, bone2);
							boneSet.boneAdd(bone2);
						}
						else
						{
							VELDETOBone bone22 = arm1Bones[j];
							// m_id % 10 * 10 + m_id / 10 swaps the id's two decimal digits, so 35
							// becomes 53. Elsewhere this is done whenever the bone's value1 does
							// not meet the end it joins.
							bone22.m_id = bone22.m_id % 10 * 10 + bone22.m_id / 10;
							boneSet.boneAdd(bone22);
						}
					}
				}
				for (int j = 1;j < 5;j++)
				{
					if (j != 3)
					{
						VELDETOBone bone2 = VELDETOBone.bone("1");
						bone2.m_view = EVRONIABone.bone(null, null, bone2);
						boneSet.boneAdd(bone2);
					}
					else
					{
						VELDETOBone bone22 = m_field.boneAt(0);
						boneSet.boneAdd(bone22);
					}
				}
				for (int j = 0; j < arm3Bones.Count; j++)
				{
					for (int j1 = 1;j1 < 5;j1++)
					{
						if (j1 != 3)
						{
							VELDETOBone bone2 = VELDETOBone.bone("1");
							bone2.m_view = EVRONIABone.bone(null, null, bone2);
							boneSet.boneAdd(bone2);
						}
						else
						{
							VELDETOBone bone22 = arm3Bones[j];
							boneSet.boneAdd(bone22);
						}
					}
				}
			}
			else
			{
				// Otherwise the line is laid along offset 0. It runs from arm 3 reversed, through
				// the old first bone (also flipped), to arm 1.
				for (int j = arm3Bones.Count - 1; j > -1; j--)
				{
					for (int j1 = 1;j1 < 5;j1++)
					{
						if (j1 != 1)
						{
							VELDETOBone bone2 = VELDETOBone.bone("1");
							bone2.m_view = EVRONIABone.bone(null, null, bone2);
							boneSet.boneAdd(bone2);
						}
						else
						{
							VELDETOBone bone22 = arm3Bones[j];
							bone22.m_id = bone22.m_id % 10 * 10 + bone22.m_id / 10;
							boneSet.boneAdd(bone22);
						}
					}
				}
				for (int j = 1;j < 5;j++)
				{
					if (j != 1)
					{
						VELDETOBone bone2 = VELDETOBone.bone("1");
						bone2.m_view = EVRONIABone.bone(null, null, bone2);
						boneSet.boneAdd(bone2);
					}
					else
					{
						VELDETOBone bone22 = m_field.boneAt(0);
						bone22.m_id = bone22.m_id % 10 * 10 + bone22.m_id / 10;
						boneSet.boneAdd(bone22);
					}
				}
				for (int j = 0; j < arm1Bones.Count; j++)
				{
					for (int j1 = 1;j1 < 5;j1++)
					{
						if (j1 != 1)
						{
							VELDETOBone bone2 = VELDETOBone.bone("1");
							bone2.m_view = EVRONIABone.bone(null, null, bone2);
							boneSet.boneAdd(bone2);
						}
						else
						{
							VELDETOBone bone22 = arm1Bones[j];
							boneSet.boneAdd(bone22);
						}
					}
				}
			}
			// The old list is emptied before the rebuilt set moves in, so slot 0 becomes the
			// crossing bone.
			m_field.bones().Clear();
			boneSet.move(m_field);
			LGApplication.app().sounds().playDominoMove(0.2f, 1f);
			return;
		}
		else
		{
			if (lck)
			{
				bone.m_lock = true;
				// The counter keeps each event name unique; onLock removes the handler when the
				// event fires.
				string lockSignEvent = "domino_lock" + (++g_dominoLockCtr);
				eventSign(lockSignEvent, onLock);
				eventSchedule(lockSignEvent, 1, 1000, 1000, bone.m_view);
			}
	        // rx is the number of rows after slot 0; for example, 1 entry gives 0 and 9 entries
	        // give 2.
	        int rx = (m_field.boneCount() - 1) / 4;
			if (rx == 0)
			{
				VELDETOBoneSet boneSet = new VELDETOBoneSet();
		        for (int t = 1; t < 5; t++)
		        {
					if (t == place)
					{
						// A bone joining a double is flipped unless its value1 equals the double's
						// value. Otherwise its value1 must match slot 0's value1 on arm 1 and slot
						// 0's value2 on the other arms.
						if (m_field.boneAt(0).m_value2 == m_field.boneAt(0).m_value1)
						{
							if (m_field.boneAt(0).m_value2 != bone.m_value1)
							{
								bone.m_id = bone.m_id % 10 * 10 + bone.m_id / 10;
							}
						}
						else
						{
							if (bone.m_value1 != (place == 1 ? m_field.boneAt(0).m_value1 : m_field.boneAt(0).m_value2))
							{
								bone.m_id = bone.m_id % 10 * 10 + bone.m_id / 10;
							}
						}
						boneSet.boneAdd(bone);
					}
					else
					{
						VELDETOBone bone2 = VELDETOBone.bone("1");
						bone2.m_view = EVRONIABone.bone(null, null, bone2);
						boneSet.boneAdd(bone2);
					}
		        }
		        boneSet.move(bone.location(), m_field);
				LGApplication.app().sounds().playDominoMove(0.2f, 1f);
				return;
			}
	        // rx1 is this arm's slot in the last row; for example, 9 entries and place 3 give slot
	        // 7.
	        int rx1 = (rx - 1) * 4 + place;
			if (m_field.boneAt(rx1).m_id > 10)
			{
				// The last row already holds a bone on this arm, so a new row is appended, with
				// the bone oriented against that slot's value2.
				VELDETOBoneSet boneSet = new VELDETOBoneSet();
		        for (var j = 1; j < 5; j++)
		        {
						if (j == place)
					{
						if (m_field.boneAt(rx1).m_value2 != bone.m_value1)
						{
							bone.m_id = bone.m_id % 10 * 10 + bone.m_id / 10;
						}
						boneSet.boneAdd(bone);
					}
					else
					{
						VELDETOBone bone2 = VELDETOBone.bone("1");
						bone2.m_view = EVRONIABone.bone(null, null, bone2);
						boneSet.boneAdd(bone2);
					}
		        }
		        boneSet.move(bone.location(), m_field);
				LGApplication.app().sounds().playDominoMove(0.2f, 1f);
			}
			else
			{
				int slot = place;
				// The arm is scanned from its first slot in steps of 4 for the first placeholder.
				// The bone is oriented against the bone one row closer to slot 0, or against slot
				// 0 itself in the first row.
				for (; slot < (rx * 4 + 1); slot += 4)
				{
					if (m_field.boneAt(slot).m_id < 10)
					{
						if (slot > 4)
						{
							if (m_field.boneAt(slot - 4).m_value2 != bone.m_value1)
							{
								bone.m_id = bone.m_id % 10 * 10 + bone.m_id / 10;
							}
						}
						else
						{
							if (m_field.boneAt(0).m_value2 == m_field.boneAt(0).m_value1)
							{
								if (m_field.boneAt(0).m_value2 != bone.m_value1)
								{
									bone.m_id = bone.m_id % 10 * 10 + bone.m_id / 10;
								}
							}
							else
							{
								if (bone.m_value1 != (place == 1 ? m_field.boneAt(0).m_value1 : m_field.boneAt(0).m_value2))
								{
									bone.m_id = bone.m_id % 10 * 10 + bone.m_id / 10;
								}
							}
						}
						bone.move(m_field, slot);
						LGApplication.app().sounds().playDominoMove(0.2f, 1f);
						break;
					}
				}
			}
		}
		// Each seat left with an empty hand is set to shining with a blue light, and its view is
		// refreshed.
		foreach (VELDETOGamePlace p in m_places)
		{
			VELDETOBoneHand hand = null;
			if (p.GetType() == typeof(VELDETODominoPlace))
				hand = (p as VELDETODominoPlace).m_hand;
			else
				hand = (p as VELDETODominoPlaceMy).m_hand;
			if (hand.boneCount() == 0)
			{
				p.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
				p.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
				p.m_view.update();
			}
		}
	}

    /// <summary>
    /// Removes the handler registered under this event's unique name.
    /// </summary>
    void onLock(LGEvent e)
    {
        eventUnsign(e.m_name, onLock);
        if (!isRoundRun())
            return;
    }

	/// <summary>
	/// A nonzero place comes from onDrag; 2 and 3 are swapped, and the bone id minus 11 is sent.
	/// The lock flag is sent only for a double played on a non-empty field while the place is
	/// locked.
	/// </summary>
	public void myTurnWithBone(VELDETOBone bone, int place)
	{
		VELDETODominoPlaceMy placeMy = this.placeMy() as VELDETODominoPlaceMy;
		if (place != 0)
		{
			if (place == 2)
				place = 3;
			else if (place == 3)
				place = 2;
			(m_adapterHelper as LGADomino).turnMakeSelf(bone.m_id - 11, place, false);
			return;	
		}
		// With place 0, the arm is chosen from bits 1..4 of m_possibleMoves as the one holding the
		// fewest real bones. Ties keep the lower bit, and no set bit leaves 0. Example: with bits
		// 1 and 2 set, arm 1 holding two bones and offset 3 holding one, the result is 2.
		int rtc = 100;
		int rt = 0;
		for (int i = 1; i < 5; i++)
		{
			if ((bone.m_possibleMoves & (1 << i)) != 0)
			{
				int rp = 0;
				int j = 1;
				// Bit 2 is counted on field offset 3 and bit 3 on offset 2, the same swap as for
				// an explicit place.
				switch (i)
				{
					case 2:
						j = 3;
						break;
					case 3:
						j = 2;
						break;
					default:
						j = i;
						break;
				}
				for (; j < m_field.boneCount(); j+=4)
				{
					if (m_field.boneAt(j).m_id > 10)
					{
						rp++;
					}
				}
				if (rp < rtc)
				{
					rtc = rp;
					rt = i;
				}
			}
		}
		(m_adapterHelper as LGADomino).turnMakeSelf(bone.m_id - 11, rt, placeMy.isLock() && (bone.m_value1 == bone.m_value2) && m_field.boneCount() > 0);
	}
    
    public void onOptions()
    {
    }
    
    public void lockOn()
    {
        (placeMy() as VELDETODominoPlaceMy).setLock(true);
    }
    
    public void lockOff()
    {
        (placeMy() as VELDETODominoPlaceMy).setLock(false);
    }
    
    /// <summary>
    /// Clears the lock and shows the lock control; locksHide clears the lock and hides the control.
    /// </summary>
    public void locksOffer()
    {
        VELDETODominoPlaceMy placeMy = this.placeMy() as VELDETODominoPlaceMy;
        placeMy.setLock(false);
        placeMy.setLockShow(true);
    }
    
    public void locksHide()
    {
        VELDETODominoPlaceMy placeMy = this.placeMy() as VELDETODominoPlaceMy;
        placeMy.setLock(false);
        placeMy.setLockShow(false);
    }
}

}
