/*
 * Keeps the game state of a chess seat for a player other than the local one: its colour and its
 * round and game scores. Clearing resets the round score only when no round is running, and the
 * game score and colour only when no game is running. The round-end and leave delays are passed to
 * clear. Each timer tick copies the seat's running flag into the left or right highlight of the
 * game panel, based on the view's alignment.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Shahmati.Place
{
	public class VELDETOShahmatiPlace : VELDETOGamePlace
	{
		// Data members
		public int m_color;

		public VELDETOShahmatiPlace() : base()
		{
			m_color = 0;
		}

		public VELDETOShahmatiPlace(int id, VELDETOPlace place, VELDETOUser user)
		: base(id, place, user)
		{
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
			m_color = 0;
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

			ILGVGamePlace view = m_view;
			// "DL" sets the left highlight, while "DR" and "UL" both set the right one.
			if (view.m_align.Equals("DL")) {
				(m_game as VELDETOShahmati).m_panel.m_selectLeft = m_place.m_running;
			} else if (view.m_align.Equals("DR")) {
				(m_game as VELDETOShahmati).m_panel.m_selectRight = m_place.m_running;
			} else if (view.m_align.Equals("UL")) {
				(m_game as VELDETOShahmati).m_panel.m_selectRight = m_place.m_running;
			}
		}

		/// <summary>
		/// Reads the "game" child of the given data. Colour is always assigned, and the scores only
		/// when their attributes ("scoreraund", "score") are present.
		/// </summary>
		public void parseData(LGData data)
		{
			LGData p = data.node("game");
			m_color = p.attrInt("color");

			if (p.isAttr("scoreraund")) {
				m_scoreRound = p.attrInt("scoreraund");
			}

			if (p.isAttr("score")) {
				m_scoreGame = p.attrInt("score");
			}
		}
	}
}
