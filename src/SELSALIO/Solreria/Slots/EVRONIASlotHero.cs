/*
 * Adds nothing to EVRONIAObject and serves as its own component type.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotHero : EVRONIAObject
    {
    } // EVRONIASlotHero
}
