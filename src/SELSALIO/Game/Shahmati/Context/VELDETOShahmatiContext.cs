/*
 * Holds the chess board state that the server sends with a game context, by keeping the
 * "data.game.board" node of the loaded data.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Context;

namespace SELSALIO.Game.Shahmati.Context
{
	public class VELDETOShahmatiContext : VELDETOGameContext
	{
		// Data members
		public LGData m_dataShahmati;

		public VELDETOShahmatiContext() : base()
		{
			m_dataShahmati = null;
		}

		public VELDETOShahmatiContext(VELDETOTable table, LGData data)
		{
			m_dataShahmati = null;
			load(table, data);
		}

		// protected

		protected override sealed void doLoad(VELDETOTable table, LGData data)
		{
			m_dataShahmati = data.node("data.game.board");
		}
	}
}
