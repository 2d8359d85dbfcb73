/*
 * Game context that keeps the "data.game.thousand" node of the loaded data in m_dataTysacha. The
 * two-argument constructor passes the table and data to the inherited load, and the doLoad
 * override picks the node out.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Models;

namespace SELSALIO.Game.Tysacha.Context
{

public class VELDETOTysachaContext : VELDETOGameContext
{
	public LGData m_dataTysacha;

	public VELDETOTysachaContext()
	{
		m_dataTysacha = null;
	}

	public VELDETOTysachaContext(VELDETOTable table, LGData data)
	{
		m_dataTysacha = null;
		load(table, data);
	}

	/// <summary>
	/// data must not be null, since node is called on it directly.
	/// </summary>
	override protected void doLoad(VELDETOTable table, LGData data)
	{
		m_dataTysacha = data.node("data.game.thousand");
	}
}
} // namespace SELSALIO.Game.Tysacha.Context
