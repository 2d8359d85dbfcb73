namespace SELSALIO.Game.Slots
{
    /// <summary>
    /// Marks a gamble view under the slot window; handled by LGWSlot the same way as ILGVSlotBonus.
    /// </summary>
    public interface ILGVSlotGamble
    {
    }
}
