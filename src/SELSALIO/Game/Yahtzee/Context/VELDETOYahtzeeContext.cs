/*
 * Holds the game-specific part of a table description: each time load runs, doLoad keeps only the
 * "data.game" node of the incoming data in m_dataYahtzee, which stays null until then.
 */
using System;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;
using UnityEngine;
using Object = UnityEngine.Object;
using SELSALIO.Game.Yahtzee.Convention;
using SELSALIO.Game.Common.Context;

namespace SELSALIO.Game.Yahtzee.Context
{
    public class VELDETOYahtzeeContext : VELDETOGameContext
    {
        public LGData m_dataYahtzee;

		public VELDETOYahtzeeContext()
		{
            m_dataYahtzee = null;
		}

		public VELDETOYahtzeeContext(VELDETOTable table, LGData data)
		{
			m_dataYahtzee = null;
			load(table, data);
		}

		protected override sealed void doLoad(VELDETOTable table, LGData data)
		{
			m_dataYahtzee = data.node("data.game");
		}
	}
}
