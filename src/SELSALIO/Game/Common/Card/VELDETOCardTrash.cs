namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The discard pile: cards put here leave play.
    /// </summary>
    public class VELDETOCardTrash : VELDETOCardCollection
    {
        public static VELDETOCardTrash trash()
        {
            return new VELDETOCardTrash();
        }
    }
}
