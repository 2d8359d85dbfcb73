/*
 * Keeps the local player's chess seat and sends its moves to the server. move and doMove build a
 * "turn" node with path id, start and end cells, plus a promotion code when one is given, and hand
 * it to the chess adapter. Promotion takes two steps: possibleVariantsForChanges first stores the
 * offered variants, then createWindowForChangesWithPathWithId opens the figure dialog, passes it
 * the move and uses up the stored variants. Scores and colour are reset the same way as for other
 * seats.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Shahmati.Modal;

namespace SELSALIO.Game.Shahmati.Place
{
	public class VELDETOShahmatiPlaceMy : VELDETOGamePlaceMy
	{
		// Data members
		public VELDETOShahmati m_gameShahmati;
		public bool m_auto;
		public int m_color;
		public List<string> m_changes;

		public VELDETOShahmatiPlaceMy() : base()
		{
			m_auto = true;
			m_color = 0;
		}

		public VELDETOShahmatiPlaceMy(int id, VELDETOPlace place, VELDETOUser user)
		: base(id, place, user)
		{
			m_auto = true;
			m_color = 0;
		}

		// MODEL ------------------------------------------------------------------
		//
		protected override sealed void onSetView(ILGVGamePlace view)
		{
			base.onSetView(view);
		}

		protected override sealed bool onCreate()
		{
			// The local seat is marked occupied when it is created.
			m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
			m_auto = true;
			m_color = 0;
			m_changes = null;
			m_gameShahmati = m_game as VELDETOShahmati;
			clear();
			return true;
		}

		protected override sealed void onDestroy()
		{
			clear();
		}

		protected override sealed void onClear()
		{
			if (!m_game.isRoundRun()) {
				m_scoreRound = 0;
			}
			if (!m_game.isGameRun()) {
				m_scoreGame = 0;
				m_color = 0;
			}
		}

		protected override sealed void onPlayerEnter(VELDETOGameUser user)
		{
			clear();
		}

		protected override sealed void onPlayerLeave(VELDETOGameUser user)
		{
			clear(0.1f);
		}

		protected override sealed void onGameEnd()
		{
		}

		protected override sealed void onRoundEnd()
		{
			clear(1.5f);
		}

		protected override sealed void onTimerUpdate()
		{
			base.onTimerUpdate();

			(m_game as VELDETOShahmati).m_panel.m_selectLeft = m_place.m_running;
		}

		/// <summary>
		/// A plain move with no promotion: a change of 0 leaves out the "change" attribute.
		/// </summary>
		public void move(int from, int to, int pathId)
		{
			doMove(from, to, pathId, 0);
		}

		public void doMove(int from, int to, int pathId, int change)
		{
			LGData turn = new LGData("turn");
			turn.attrAddInt("id", pathId);
			turn.attrAddInt("begin", from);
			turn.attrAddInt("end", to);
			// Only positive codes are sent, e.g. 15 for a queen of colour 1.
			if (change > 0) {
				turn.attrAddInt("change", change);
			}
			(m_game.m_adapterHelper as LGAShahmati).gameTurnMake(turn);
		}

		public void possibleVariantsForChanges(List<string> changes)
		{
			m_changes = changes;
		}

		/// <summary>
		/// This does nothing unless variants were stored first. After the dialog opens they are
		/// cleared, so each stored list opens at most one dialog.
		/// </summary>
		public void createWindowForChangesWithPathWithId(int from, int to, int pathId)
		{
			if (m_changes == null) {
				return;
			}
			EVRONIAShahmatiShahmatiChangeFigure w = (m_gameShahmati.m_view as EVRONIAShahmati).showChangeFigure(this);
			w.m_pathId = pathId;
			w.m_from = from;
			w.m_to = to;
			m_changes = null;
		}
	}
}
