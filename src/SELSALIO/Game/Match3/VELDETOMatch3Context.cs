/*
 * Match3 game context with no state of its own: the constructor runs the base load with the table
 * and data, and doLoad adds nothing.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Match3
{
	public class VELDETOMatch3Context : VELDETOGameContext
	{
		public VELDETOMatch3Context(VELDETOTable table, LGData data)
		{
			load(table, data);
		}
		
		protected override void doLoad(VELDETOTable table, LGData data)
		{
		}
	}
}
