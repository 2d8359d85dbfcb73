/*
 * Game context for the slot template: the constructor passes table and data to load, and doLoad
 * adds nothing beyond the base class.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Context;

namespace SELSALIO.Game.Slots.Context
{
public class VELDETOSlotTemplateContext : VELDETOGameContext
{
public VELDETOSlotTemplateContext(VELDETOTable table,LGData data): base()
                  {
                  load(table,data);
                  }

protected override
void          doLoad(VELDETOTable table,LGData data)
                  {
                  }
}
}
