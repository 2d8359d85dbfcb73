namespace SELSALIO.Game.Slots
{
    /// <summary>
    /// Marks a bonus view under the slot window; LGWSlot finds them with GetComponentsInChildren and
    /// creates, hides and retires them as EVRONIAObject.
    /// </summary>
    public interface ILGVSlotBonus
    {
    }
}
