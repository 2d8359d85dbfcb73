namespace SELSALIO.Game.Common.Card
{

    /// <summary>
    /// Factory for a new trick; its storage behaviour comes from VELDETOCardTrash.
    /// </summary>
    public class VELDETOCardTrick : VELDETOCardTrash
    {
        public static VELDETOCardTrick trick()
        {
            return new VELDETOCardTrick();
        }
    }
}
