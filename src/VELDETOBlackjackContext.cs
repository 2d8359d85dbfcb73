/*
 * Blackjack game context that keeps the "data.game.blackjack" node from the loaded data in
 * m_dataBlackjack. doLoad logs the incoming data as a warning before storing it.
 */
using UnityEngine;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Blackjack;

public class VELDETOBlackjackContext : VELDETOCasinoGameContext
{
	public LGData m_dataBlackjack;

	public VELDETOBlackjackContext()
	{
		m_dataBlackjack = null;
	}

	public VELDETOBlackjackContext(VELDETOTable table, LGData data)
	{
		m_dataBlackjack = null;
		load(table, data);
	}

	protected sealed override void doLoad(VELDETOTable table, LGData data)
	{
		Debug.LogWarning("VELDETOBlackjackContext doLoad data=" + data.toString());
		m_dataBlackjack = data.node("data.game.blackjack");
	}
}
