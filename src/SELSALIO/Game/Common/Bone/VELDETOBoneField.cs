namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// The line of played bones: slot 0 the first bone, then rows of four arms. A bone put at a
    /// slot takes the place of what is there (a placeholder).
    /// </summary>
    public class VELDETOBoneField : VELDETOBoneCollection
    {
        public static VELDETOBoneField field()
        {
            return new VELDETOBoneField();
        }

        protected override void pieceIn(VELDETOBone bone, int pos)
        {
            if (pos < 0) pieceAdd(bone);
            else
            {
                if (pos < m_pieces.Count && m_pieces[pos] != null && m_pieces[pos].location() == this) m_pieces[pos].locate(null);
                pieceSet(bone, pos);
            }
        }
    }
}
