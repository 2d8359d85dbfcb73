using System.Collections.Generic;

namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// Bones picked out of the collections they lie in, to be moved or marked together; they keep
    /// their location. A set laid out with boneSet puts each bone at its slot where it goes, any
    /// other set appends its bones there.
    /// </summary>
    public class VELDETOBoneSet : VELDETOBoneCollection
    {
        private bool m_positioned;

        public static VELDETOBoneSet set(List<VELDETOBone> bones)
        {
            VELDETOBoneSet set = new VELDETOBoneSet();
            if (bones != null) set.m_pieces.AddRange(bones);
            return set;
        }

        public void boneSet(VELDETOBone bone, int pos)
        {
            m_positioned = true;
            pieceSet(bone, pos);
        }

        public void move(VELDETOBoneCollection to)
        {
            move(null, to, 0);
        }

        public void move(VELDETOBoneCollection from, VELDETOBoneCollection to)
        {
            move(from, to, 0);
        }

        public void move(VELDETOBoneCollection from, VELDETOBoneCollection to, float delay)
        {
            List<int> positions = new List<int>();
            for (int i = 0; i < m_pieces.Count; ++i) positions.Add(m_positioned ? i : -1);
            transfer(new List<VELDETOBone>(m_pieces), positions, from, to, delay);
        }
    }
}
