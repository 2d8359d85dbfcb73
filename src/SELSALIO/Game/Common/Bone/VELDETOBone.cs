using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// One domino bone. The id is two digits, one per half, each pips + 1 (so 11 is 0:0 and 77 is
    /// 6:6); the server names bones by pips ("03"), 11 lower. Ids of 10 and less are field
    /// placeholders, 0 a bone whose face is not known. m_possibleMoves has bit k set when the bone
    /// may go to the end k (1..4) the server offered.
    /// </summary>
    public class VELDETOBone : VELDETOPiece<VELDETOBoneCollection>
    {
        public const int serverShift = 11;

        public static class PosibleType
        {
            public const int none = 0;
        }

        public ILGVBone m_view;
        public bool m_lock;
        public bool m_cross;
        public int m_possibleMoves;

        public int m_value1 { get { return m_id / 10; } }
        public int m_value2 { get { return m_id % 10; } }

        /// <summary>
        /// A bone of a client id ("35", "1" for a placeholder).
        /// </summary>
        public static VELDETOBone bone(string id)
        {
            VELDETOBone bone = new VELDETOBone();
            bone.m_id = LGCommon.stringToInt(id);
            return bone;
        }

        /// <summary>
        /// New bones for a comma list of server ids.
        /// </summary>
        public static VELDETOBone[] bones(string ids)
        {
            List<VELDETOBone> list = new List<VELDETOBone>();
            if (!string.IsNullOrEmpty(ids))
            {
                foreach (string word in ids.Split(','))
                {
                    if (word.Trim().Length == 0) continue;
                    VELDETOBone bone = new VELDETOBone();
                    bone.m_id = LGCommon.stringToInt(word.Trim()) + serverShift;
                    list.Add(bone);
                }
            }
            return list.ToArray();
        }

        public void move(VELDETOBoneCollection to)
        {
            move(null, to, -1, 0);
        }

        public void move(VELDETOBoneCollection to, int pos)
        {
            move(null, to, pos, 0);
        }

        public void move(VELDETOBoneCollection from, VELDETOBoneCollection to, float delay)
        {
            move(from, to, -1, delay);
        }

        /// <summary>
        /// Takes the bone out of its collection into to, at pos or (pos &lt; 0) at the end; from
        /// names where it comes from on screen when that is not its location (a bone drawn from
        /// the stock).
        /// </summary>
        public void move(VELDETOBoneCollection from, VELDETOBoneCollection to, int pos, float delay)
        {
            VELDETOBoneCollection.transfer(new List<VELDETOBone> { this }, new List<int> { pos }, from, to, delay);
        }
    }
}
