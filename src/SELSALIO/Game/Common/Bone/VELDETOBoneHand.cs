namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// A player's bones; an opponent's hand is nullified, so its bones stay unknown.
    /// </summary>
    public class VELDETOBoneHand : VELDETOBoneCollection
    {
        public static VELDETOBoneHand hand()
        {
            return new VELDETOBoneHand();
        }
    }
}
