/*
 * Holds one seat's billiards state: game score, break values, fault details from the last turn,
 * and the stripe and solid ball numbers assigned to that seat. onCreate binds m_billiards and
 * allocates the lists, and onGameBegin resets score and break and empties the lists.
 * updatePlaceModelByXmlData and turnMakeUser copy incoming LGData into these fields. isSolids and
 * isStripes scan every place in m_billiards.m_places to work out which ball group this seat's user
 * plays.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game.Billiards.Place
{
    public class VELDETOBilliardsPlace : VELDETOGamePlace
    {
        public VELDETOBilliardsPlace(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user) { }

        /// <summary>
        /// Null when m_game is not a VELDETOBilliards; isSolids and isStripes then return false.
        /// </summary>
        public VELDETOBilliards m_billiards;
        public int m_maxBreak;
        public int m_break;
        /// <summary>
        /// Filled from the turn's collision.fault node and reset to zero and null when that node is
        /// absent.
        /// </summary>
        public bool m_isFault;
        public int m_faultReason;
        public int m_faultData;
        public int m_faultSnooker;
        public string m_faultPlace;

        /// <summary>
        /// Only updated for the pool_8 handle; while it is true, isSolids and isStripes report no
        /// group.
        /// </summary>
        public bool m_isTableOpen;
        public List<int> m_stripes;
        public List<int> m_solids;

        protected sealed override bool onCreate()
        {
            m_billiards = m_game as VELDETOBilliards;

            m_stripes = new List<int>();
            m_solids = new List<int>();

            m_isTableOpen = false;

            return true;
        }

        protected sealed override void onSetView(ILGVGamePlace view)
        {
            base.onSetView(view);
            (m_view as ILGVBilliardsPlace)?.updateBilliardsPlace();
        }

        protected sealed override void onGameBegin(bool begin)
        {
            m_scoreGame = 0;

            m_break = 0;
            // Reset to 147 at game begin and replaced by break.count when a turn carries a break
            // node.
            m_maxBreak = 147;

            // The lists are null until onCreate runs, so they are cleared only if present.
            if (m_stripes != null)
            {
                m_stripes.Clear();
            }
            if (m_solids != null)
            {
                m_solids.Clear();
            }
        }

        protected sealed override void onGameEnd()
        {

        }

        public void updatePlaceModelByXmlData(LGData data)
        {
            // Data arriving while the game is not running is ignored, including the score.
            if (!m_billiards.isGameRun())
            {
                return;
            }

            if (data.isNode("info") && data.isAttr("info.score"))
            {
                setScoreGame(data.attrInt("info.score"));
            }

            if (data.isNode("info") && data.isAttr("info.stripes"))
            {
                // Comma-separated ball numbers, so "9,10,12" becomes [9, 10, 12].
                string[] ss = data.attrStr("info.stripes").Split(",");
                // When a player is newly given stripes after holding solids, the solids move to
                // the other seat. The last seat with a different user wins, and if there is none
                // the solids are not moved.
                if (m_solids.Count > 0)
                {
                    VELDETOBilliardsPlace pl = null;
                    foreach (VELDETOBilliardsPlace item in m_billiards.m_places)
                    {
                        if (item.m_user != null && m_user != null && item.m_user.m_id != m_user.m_id)
                        {
                            pl = item;
                        }
                    }

                    if (pl != null)
                    {
                        pl.m_solids.Clear();
                        pl.m_solids.AddRange(m_solids);
                    }
                }
                // Both lists are cleared before one is filled, so after this call the seat holds
                // only the group just received.
                m_stripes.Clear();
                m_solids.Clear();
                for (int i = 0; i < ss.Length; i++)
                {
                    m_stripes.Add(LGCommon.stringToInt(ss[i]));
                }
            }

            if (data.isNode("info") && data.isAttr("info.solids"))
            {
                string[] ss = data.attrStr("info.solids").Split(",");
                // Mirrors the stripes branch: stripes held here move to the last seat with a
                // different user before this seat takes solids.
                if (m_stripes.Count > 0)
                {
                    VELDETOBilliardsPlace pl = null;
                    foreach (VELDETOBilliardsPlace item in m_billiards.m_places)
                    {
                        if (item.m_user != null && m_user != null && item.m_user.m_id != m_user.m_id)
                        {
                            pl = item;
                        }
                    }

                    if (pl != null)
                    {
                        pl.m_stripes.Clear();
                        pl.m_stripes.AddRange(m_stripes);
                    }
                }
                m_stripes.Clear();
                m_solids.Clear();
                for (int i = 0; i < ss.Length; i++)
                {
                    m_solids.Add(LGCommon.stringToInt(ss[i]));
                }
            }
        }

        public void turnMakeUser(LGData u)
        {
            LGData turn = u.node("turn");
            // Without a turn node nothing changes, including the table flag and the break.
            if (turn == null) { return; }
            if (VELDETOBilliardsParam.handle == "pool_8")
            {
                m_isTableOpen = u.attrInt("table.open") == 1;
                if (!m_isTableOpen)
                {
                    foreach (VELDETOGamePlace item in m_billiards.m_places)
                    {
                        (item as VELDETOBilliardsPlace).m_isTableOpen = false;
                    }
                }
            }

            LGData fault = turn.node("collision.fault");
            // A turn without a fault clears every fault field, so an earlier fault is not carried
            // over.
            if (fault == null)
            {
                m_isFault = false;
                m_faultReason = 0;
                m_faultData = 0;
                m_faultSnooker = 0;
                m_faultPlace = null;
            }
            else
            {
                m_isFault = true;
                m_faultReason = fault.attrInt("reason");
                m_faultData = fault.attrInt("data");
                m_faultSnooker = fault.attrInt("snooker");
                m_faultPlace = fault.attrStr("place");
            }

            if (u.isNode("break"))
            {
                m_maxBreak = u.attrInt("break.count");
            }
        }

        public bool isSolidsCount()
        {
            return m_solids.Count > 0;
        }

        public bool isStripesCount()
        {
            return m_stripes.Count > 0;
        }

        public int ballsCount()
        {
            // Returns the larger list size; for example, 3 solids and 0 stripes give 3.
            return Mathf.Max(m_solids.Count, m_stripes.Count);
        }

        public bool isCount()
        {
            // True once this seat's group is known either way.
            return isSolids() || isStripes();
        }

        public bool isSolids()
        {
            if (m_billiards == null)
            {
                return false;
            }
            if (m_isTableOpen)
            {
                return false;
            }

            // This place is included in the scan. This seat's user plays solids when any same-user
            // place holds solids, or any other user's place holds stripes; the first match
            // returns. For example, an empty own seat and an opponent holding [9, 10] give true.
            foreach (VELDETOBilliardsPlace item in m_billiards.m_places)
            {
                if (m_user != null && item.m_user != null && m_user.m_id == item.m_user.m_id && item.isSolidsCount())
                {
                    return true;
                }
                if (m_user != null && item.m_user != null && m_user.m_id != item.m_user.m_id && item.isStripesCount())
                {
                    return true;
                }
            }
            return false;
        }

        public bool isStripes()
        {
            if (m_billiards == null)
            {
                return false;
            }

            if (m_isTableOpen)
            {
                return false;
            }

            // Mirror of isSolids: a same-user place holding stripes, or another user's place
            // holding solids, means stripes.
            foreach (VELDETOBilliardsPlace item in m_billiards.m_places)
            {
                if (m_user != null && item.m_user != null && m_user.m_id == item.m_user.m_id && item.isStripesCount())
                {
                    return true;
                }
                if (m_user != null && item.m_user != null && m_user.m_id != item.m_user.m_id && item.isSolidsCount())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
