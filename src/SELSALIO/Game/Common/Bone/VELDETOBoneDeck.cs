namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// The stock of bones to draw from; the last bone is the top one.
    /// </summary>
    public class VELDETOBoneDeck : VELDETOBoneCollection
    {
        public static VELDETOBoneDeck deck()
        {
            return new VELDETOBoneDeck();
        }

        /// <summary>
        /// The stock holds count bones whose faces are not known.
        /// </summary>
        public void fill(int count)
        {
            release();
            for (int i = 0; i < count; ++i) put(new VELDETOBone());
            if (m_view is ILGVBoneDeck) (m_view as ILGVBoneDeck).onShuffle();
        }
    }
}
