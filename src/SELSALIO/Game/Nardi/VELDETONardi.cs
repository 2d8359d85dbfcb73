/*
 * Runs a client-side nardi game in two forms, long (game id 7) and short (game id 6). It builds a
 * board and a two-colour panel, reads the server's board and per-place data, and replays server
 * turn messages as board steps. Replays and offers pass through an animation hold counter,
 * m_animate. Dice-roll events and each non-empty replay raise it, the board lowers it when its
 * moves end, and each time it reaches zero one queued turn and then one queued offer are released.
 * Short games use cells 26 and 27 as bars, so the parsing and replay methods map the server's cell
 * 25 onto the right bar before they touch the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Nardi.Data;
using SELSALIO.Game.Common.Result;

namespace SELSALIO.Game.Nardi
{
	//================================================
	public class VELDETONardi : VELDETOGame
	{
		//------------------------------------------------
		public enum LGNardiState
		{
			LGNardiStateNone = 0,
			LGNardiStateFirstDice = 1,
			LGNardiStateVote = 2,
			LGNardiStateDoubledStakes = 3,
			LGNardiStateDice = 4,
			LGNardiStateTurn = 5,
			LGNardiStateCommit = 6,
			LGNardiStateRollback = 7
		}

		public ILGVNardi m_nardi;
		public VELDETONardiBoard m_board;
		public VELDETONardiPanel m_panel;

		/// <summary>
		/// Pending offer callbacks. They run only when no hold is taken and, at the time they are
		/// added, only if no turn is waiting.
		/// </summary>
		public Queue<LGCallback> m_offerQueue;
		public Queue<LGCallback> m_turnQueue;
		public LGNardiState m_state;
		/// <summary>
		/// Set from the first part of the board's stake attribute, and only in games that are not
		/// long.
		/// </summary>
		public int m_stake;
		/// <summary>
		/// Counts finished rounds; set back to zero when a player leaves.
		/// </summary>
		public int m_partiya;

		protected int _m_animate;
		/// <summary>
		/// Number of animation holds in effect. Lowering it to zero while the game runs releases at
		/// most one queued turn and then at most one queued offer. A negative value is clamped to
		/// zero without releasing anything.
		/// </summary>
		public int m_animate
		{
			set
			{
				if (value < 0)
				{
					_m_animate = 0;
					return;
				}

				_m_animate = value;

				if (_m_animate > 0) return;
				if (! isGameRun()) return;

				if (m_turnQueue != null && m_turnQueue.Count > 0)
				{
					LGCallback c = m_turnQueue.Dequeue();
					if (c != null) c.execute();
				}

				if (m_offerQueue != null && m_offerQueue.Count > 0)
				{
					LGCallback c = m_offerQueue.Dequeue();
					if (c != null) c.execute();
				}
			}
			get
			{
				return _m_animate;
			}
		}

		/// <summary>
		/// Long is game id 7 and short is game id 6. Any other id is neither, so code that tests
		/// only isLong treats it like short.
		/// </summary>
		public bool isLong()
		{
			return gameId() == 7;
		}

		public bool isShort()
		{
			return gameId() == 6;
		}

		//--------------------------------------------------
		public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
		{
			// A null place still gets a generic place with id 0. The local player's place gets the
			// My subclass, and the other methods tell the two apart by exact type.
			VELDETOGamePlace gp;
			if (place == null)
			{
				gp = new VELDETONardiPlace(0, place, null);
			}
			else if (place.isMyPlace())
			{
				gp = new VELDETONardiPlaceMy(place.m_id, place, place.m_user);
			}
			else
			{
				gp = new VELDETONardiPlace(place.m_id, place, place.m_user);
			}

			gp.m_game = this;
			return gp;
		}

		#region onCreate。。。
		//--------------------------------------------------
		protected sealed override bool onCreate()
		{
			// If the view is not an ILGVNardi, m_nardi stays null and onClear skips hiding the
			// dice and the cube.
			m_nardi = m_view as ILGVNardi;

			m_state = LGNardiState.LGNardiStateNone;
			_m_animate = 0;

			m_offerQueue = new Queue<LGCallback>();
			m_turnQueue = new Queue<LGCallback>();
			m_stake = 0;
			m_partiya = 0;

			// Cells 0 and 25 are the bear-off cells and 1 to 24 lie between them. Short games add
			// cells 26 and 27 for the bars, which the board's bar accessors read.
			int cells = 26;
			if (! isLong()) cells = 28;

			m_board = new VELDETONardiBoard(cells);
			m_board.create();
			m_board.m_model = this;

			m_panel = new VELDETONardiPanel();
			m_panel.create();
			m_panel.m_colorLeft = 1;

			// clear comes after the queues, board and panel exist, because onClear returns early
			// while any of them is null.
			clear();


			// Drops earlier subscriptions first, so a repeated create does not sign the dice
			// handlers twice.
			eventUnsignAll();
			eventSign("LG_EVENT_ROLL_DICE_START", startRollingDice);
			eventSign("LG_EVENT_ROLL_DICE_STOP", stopRollingDice);

			return true;
		}

		public void parseBoard(LGData board)
		{
			string white;
			string black;

			// Games that are not long read stake as "stake" or "stake,cubePlace". When the dave
			// convention is on and there is a second part, 0 gives every place the doubling cube
			// and any other value gives it only to the place of that colour. Example: "4,2" sets
			// m_stake to 4 and gives the cube to the colour-2 place.
			if (! isLong())
			{
				string[] dataStake = board.attrStr("stake").Split(',');
				m_stake = dataStake[0].stringToInt();

				if ((m_convention as VELDETONardiConvention).m_dave && dataStake.Length == 2)
				{
					int davenPlace = dataStake[1].stringToInt();
					foreach (VELDETOGamePlace gp in m_places)
					{
						if (gp.isMyPlace())
						{
								VELDETONardiPlaceMy nardiPlaceMy = gp as VELDETONardiPlaceMy;

								if (davenPlace == 0)
								{
									nardiPlaceMy.m_doublingCube = true;
								}
								else
								{
									nardiPlaceMy.m_doublingCube = (nardiPlaceMy.m_color == davenPlace);
								}
							}
						else
						{
								VELDETONardiPlace nardiPlace = gp as VELDETONardiPlace;

								if (davenPlace == 0)
								{
									nardiPlace.m_doublingCube = true;
								}
								else
								{
									nardiPlace.m_doublingCube = (nardiPlace.m_color == davenPlace);
								}
						}
					}
				}
			}



			// Without white and black attributes the board is left as it is. Each attribute is a
			// comma list of cell:count pairs.
			if (board.attrCount() == 0) return;

			white = board.attrStr("white");
			if (white == null) return;

			black = board.attrStr("black");
			if (black == null) return;

			// Example: white "1:15" adds fifteen white pieces to cell 1, and in a short game white
			// "25:1" puts one piece on the white bar, cell 26.
			string[] datasWhite = white.Split(',');
			string[] datasBlack = black.Split(',');

			foreach(string d in datasWhite)
			{
				string[] datas = d.Split(':');

				for (int cc = 0; cc < datas[1].stringToInt(); cc ++)
				{
					int index = datas[0].stringToInt();
					if (! isLong() && index == 25) index = 26;
					VELDETONardiShashka shashka = new VELDETONardiShashka(index, 1);
					m_board.addShashka(index, shashka);
				}
			}

			foreach(string d in datasBlack)
			{
				string[] datas = d.Split(':');

				for (int cc = 0; cc < datas[1].stringToInt(); cc ++)
				{
					int index = datas[0].stringToInt();
					// The bar mapping has to come before the 0 to 25 mapping. In the other order,
					// a black piece on server cell 0 in a short game would end up on the black
					// bar, 27, instead of black's bear-off cell 25.
					if (! isLong() && index == 25) index = 27;

					if (index == 0) index = 25;

					VELDETONardiShashka shashka = new VELDETONardiShashka(index, 2);
					m_board.addShashka(index, shashka);
				}
			}
		}

		//--------------------------------------------------
		protected sealed override void onContext(VELDETOGameContext context)
		{
			VELDETONardiContext nardiContext = context as VELDETONardiContext;

			// Places with no entry in m_dataUsers, or with a null entry, keep their earlier data.
			foreach (VELDETOGamePlace gp in m_places)
			{
				if (nardiContext.m_dataUsers.ContainsKey(gp.m_id))
				{
					LGData ld = nardiContext.m_dataUsers[gp.m_id];
					if (ld != null)
					{
						// Exact type test, because VELDETONardiPlaceMy has its own parseData.
						if (gp.GetType() == typeof(VELDETONardiPlace))
							(gp as VELDETONardiPlace).parseData(ld);
						else
							(gp as VELDETONardiPlaceMy).parseData(ld);
					}
				}
			}

			// Without an own place, the board is shown from colour 1.
			VELDETONardiPlaceMy nardiPlaceMy = placeMy() as VELDETONardiPlaceMy;

			if (nardiPlaceMy != null)
			{
				m_board.m_color = nardiPlaceMy.m_color;
			}
			else
			{
				m_board.m_color = 1;
			}

			// The panel takes the board colour on the left; the setter fills in the right.
			m_panel.m_colorLeft = m_board.m_color;

			// The board node is parsed after the places, because parseBoard reads each place's
			// colour to decide who holds the doubling cube.
			LGData boardData = nardiContext.m_dataGame.node("board");
			if (boardData != null)
				parseBoard(boardData);

		}

		//--------------------------------------------------
		protected sealed override void onDestroy()
		{
			clear();


			eventUnsign("LG_EVENT_ROLL_DICE_START", startRollingDice);
			eventUnsign("LG_EVENT_ROLL_DICE_STOP", stopRollingDice);
		}

		//--------------------------------------------------
		protected sealed override void onClear()
		{
			if (m_offerQueue == null || m_turnQueue == null ||
				m_board == null  || m_panel == null) return;

			if (isRoundRun()) 
				return; //чистим только после окончания раунда

			m_state = LGNardiState.LGNardiStateNone;
			_m_animate = 0;

			m_offerQueue.Clear();
			m_turnQueue.Clear();

			m_board.clean();
			m_panel.clean();

			if (m_nardi != null)
			{
				m_nardi.hideDices();
				m_nardi.hideDoubligCube();
			}
		}
		#endregion

		#region onStart... onEnd...
		//--------------------------------------------------
		protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
		{
			m_partiya ++;

			// Swaps the colours of places 0 and 1. The exact type tests choose which class's
			// m_color is read and written, and both places must exist.
			if ((m_convention as VELDETONardiConvention).m_colorChange)
			{
				int leftColor;
				if(m_places[0].GetType() == typeof(VELDETONardiPlace))
				{
					leftColor = (m_places[0] as VELDETONardiPlace).m_color;
				}
				else
				{
					leftColor = (m_places[0] as VELDETONardiPlaceMy).m_color;
				}

				int rightColor;
				if(m_places[1].GetType() == typeof(VELDETONardiPlace))
				{
					rightColor = (m_places[1] as VELDETONardiPlace).m_color;
				}
				else
				{
					rightColor = (m_places[1] as VELDETONardiPlaceMy).m_color;
				}
					
				if(m_places[0].GetType() == typeof(VELDETONardiPlace))
				{
					(m_places[0] as VELDETONardiPlace).m_color = rightColor;
				}
				else
				{
					(m_places[0] as VELDETONardiPlaceMy).m_color = rightColor;
				}

				if(m_places[1].GetType() == typeof(VELDETONardiPlace))
				{
					(m_places[1] as VELDETONardiPlace).m_color = leftColor;
				}
				else
				{
					(m_places[1] as VELDETONardiPlaceMy).m_color = leftColor;
				}
			}


			clear(1.5f);
		}

		//--------------------------------------------------
		protected sealed override void onGameEnd(VELDETOGameResult result)
		{
			clear(1.5f);
		}
		#endregion
		#region onPlayerExit...
		//------------------------------------------
		protected override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place) 
		{
			m_partiya = 0;
		}
		#endregion

		//############################################
		public void addOfferToTheQueue(LGCallback offer)
		{
			// An offer runs at once only if no hold is taken and no turn is waiting. Otherwise the
			// m_animate setter releases it later, right after the next released turn.
			if (offer == null) return;

			m_offerQueue.Enqueue(offer);

			if (_m_animate > 0) return;
			if (m_turnQueue.Count > 0) return;

			LGCallback c = m_offerQueue.Dequeue();
			if (c != null) c.execute();
		}

		//--------------------------------
		public void addTurnToTheQueue(LGCallback turn)
		{
			// With no hold taken, the head of the queue runs at once; that is this turn only if
			// the queue was empty. Offers waiting behind it are not released here.
			if (turn == null) return;

			m_turnQueue.Enqueue(turn);
			if (_m_animate > 0) return;

			LGCallback c = m_turnQueue.Dequeue();
			if (c != null) c.execute();
		}

		//------------------------------------------
		//--------------------------------------------------
		private void startRollingDice(LGEvent e)
		{
			// A dice roll counts as a hold, so queued turns and offers wait until the roll stops.
			this.m_animate ++;
		}

		//--------------------------------------------------
		private void stopRollingDice(LGEvent e)
		{
			this.m_animate --;
		}
		///////////////////////////////////
		public VELDETONardiPlace opponent()
		{
			// Returns the first place that is not marked as mine, or null if there is none. The
			// cast yields null if that place is not a VELDETONardiPlace.
			foreach (VELDETOGamePlace gp in m_places)
			{
				if (! gp.isMyPlace()) return gp as VELDETONardiPlace;
			}
			return null;
		}



		///////////////////////
		public void doTurnWithSet(List<object> o)
		{
			// o carries the turn data and the moving place. "set" is a semicolon list of from,to
			// pairs. Short games may also send "del", a comma list of destination cells whose
			// piece is knocked to its bar.
			LGData turnData = o[0] as LGData;
			VELDETONardiPlace nardiPlace = o[1] as VELDETONardiPlace;

			string[] set = turnData.attrStr("set").Split(';');

			List<string> dels = null; 
			if (! isLong())
			{
				string addx = turnData.attrStr("del");
				if (addx != null) dels = new List<string>(addx.Split(','));
			}

			foreach(string s in set)
			{
				string[] ss = s.Split(',');

				int from = ss[0].stringToInt();
				int to = ss[1].stringToInt();

				// In short games, server cell 25 is the mover's own bar. For black, a destination
				// of 0 is its bear-off cell 25. Example: black "25,20" in a short game becomes a
				// move from 27 to 20.
				if (! isLong())
				{
					if (nardiPlace.m_color == 1)
					{
						if (from == 25) from = 26;

						if (to == 25) to = 26;
					}
					if (nardiPlace.m_color == 2)
					{
						if (from == 25) from = 27;

						if (to == 25) to = 27;
					}
				}

				if (nardiPlace.m_color == 2 && to == 0) to = 25;

				VELDETOBoardMove move = new VELDETOBoardMove();
				move.m_cellFrom = m_board.cell(from);
				move.m_cellTo = m_board.cell(to);
				m_board.m_steps.Add(move);

				if (! isLong())
				{
					if (dels != null && dels.Count > 0)
					{
						// The match compares the raw server text of the destination, before any
						// mapping. The entry is then removed, so a cell listed once knocks only
						// one piece.
						int del = dels.IndexOf(ss[1]);	//to 
						if (del != -1)
						{
							// Adds a step that carries the knocked piece to the bar of its own
							// colour. Then it adds a step whose from and to are both the
							// destination cell, carrying the piece that cell(from) returns.
							VELDETONardiCell cell = m_board.cell(to) as VELDETONardiCell;
							VELDETONardiShashka shashka = cell.shashka() as VELDETONardiShashka;
							move = new VELDETOBoardMove(shashka);
							move.m_cellFrom = cell;

							if (shashka.isWhite())
								move.m_cellTo = m_board.whiteBarCell();
							else
								move.m_cellTo = m_board.blackBarCell();

							m_board.m_steps.Add(move);

							dels.RemoveAt(del);

							//timer zaderghki------------------
							cell = m_board.cell(from) as VELDETONardiCell;
							shashka = cell.shashka() as VELDETONardiShashka;
							move = new VELDETOBoardMove(shashka);
							move.m_cellFrom = m_board.cell(to);
							move.m_cellTo = m_board.cell(to);
							m_board.m_steps.Add (move);
						}


					}
				}
			}

			// One hold covers the whole batch of steps, and the board's doOnTheEndOfMoves lowers
			// it again.
			if (m_board.m_steps.Count > 0)
			{
				this.m_animate ++;
			}

			m_board.stepComplete();
		}

		//--------------------------------------
		public void doTurnWithStep()
		{
			// Calls stepComplete without adding any steps or taking a hold.
			m_board.stepComplete();
		}

		//-----------------------------------------
		public void doTurnWithBack(List<object> o)
		{
			// Undoes one move. "back" is from,to, or in short games from,to:flag, where a flag
			// above 0 means the move had knocked a piece. The path and the active pieces are
			// dropped before the data is checked.
			LGData turnData = o[0] as LGData;
			VELDETONardiPlace place = o[1] as VELDETONardiPlace;

			m_board.dropPath();
			m_board.deActivateShashkasExcept(null);

			string back = turnData.attrStr("back");

			bool del = false;
			if (! isLong())
			{
				string[] back2 = back.Split(':');
				back = back2[0];
				del = back2[1].stringToInt() > 0;
			}

			string[] ss = back.Split(',');
			if (ss.Length != 2) return;

			int from = ss[0].stringToInt();
			int to = ss[1].stringToInt();

			if (! isLong())
			{
				if (place.m_color == 1)
				{
					if (from == 25) from = 26;

					if (to == 25) to = 26;
				}
				if (place.m_color == 2)
				{
					if (from == 25) from = 27;

					if (to == 25) to = 27;
				}
			}

			// Here it is from that maps black's 0 to 25, because an undone bear-off starts from
			// the bear-off cell.
			if (place.m_color == 2 && from == 0) from = 25;

			VELDETONardiShashka shashka = m_board.cell(from).shashka() as VELDETONardiShashka;
			VELDETOBoardMove move = null;

			if (! isLong())
			{
				//если убранная в падение и сейчас вэтился наверх - ходим вниз
				if (del)
				{
					// The restore step is queued before the main move. It takes a piece from the
					// opponent's bar back onto the cell being vacated; a black mover restores from
					// the white bar.
					VELDETONardiCell cFrom = m_board.cell(from) as VELDETONardiCell;
					VELDETONardiCell cTo = null;
					if (shashka.isBlack())
						cTo = m_board.whiteBarCell() as VELDETONardiCell;
					else
						cTo = m_board.blackBarCell() as VELDETONardiCell;

					move = new VELDETOBoardMove(cTo.shashka() as VELDETONardiShashka);
					move.m_cellFrom = cTo;
					move.m_cellTo = cFrom;
					m_board.m_steps.Add(move);
				}
			}

			move = new VELDETOBoardMove(shashka);
			move.m_cellFrom = m_board.cell(from);
			move.m_cellTo = m_board.cell(to);
			m_board.m_steps.Add(move);

			if (m_board.m_steps.Count > 0)
			{
				this.m_animate ++;
			}

			m_board.stepComplete();
		}

		//-------------------------------------------
		public void doTurnWithRollBack(List<object> o)
		{
			// Undoes several moves. "rollback" is a semicolon list of entries in the same format
			// as "back", using placeMy's colour. Unlike doTurnWithBack, each main move is queued
			// before its restore step, and every step carries a null piece.
			LGData turnData = o[0] as LGData;
			VELDETONardiPlaceMy placeMy = o[1] as VELDETONardiPlaceMy;

			m_board.dropPath();
			m_board.deActivateShashkasExcept(null);

			string back = turnData.attrStr("rollback");

			logErr ("===!!!!!!!!!!!!!!!!!!!!!!=_" + back + "_");


			string[] backs =null;
			backs = back.Split(';');

			for (int cB = 0; cB < backs.Length; cB ++)
			{
				string sback = backs[cB];

				bool del = false;
				if (! isLong())
				{
					string[] backdel = sback.Split(':');
					sback = backdel[0];
					del = backdel[1].stringToInt() > 0;
				}

				string[] ss = sback.Split(',');
				// A malformed entry returns at once; steps already added for earlier entries stay
				// in m_steps.
				if (ss.Length != 2) return;

				int from = ss[0].stringToInt();
				int to = ss[1].stringToInt();

				logErr ("===!!!!!!!!!!!!!!!!!!!!! i=_" + cB+ "_from=" + from+ "to=_" + to + "_");

				if (! isLong())
				{
					if (placeMy.m_color == 1)
					{
						if (from == 25) from = 26;

						if (to == 25) to = 26;
					}
					if (placeMy.m_color == 2)
					{
						if (from == 25) from = 27;

						if (to == 25) to = 27;
					}
				}

				if (placeMy.m_color == 2 && from == 0) from = 25;

				VELDETONardiShashka shashka = m_board.cell(from).shashka() as VELDETONardiShashka;
				VELDETOBoardMove move = null;

				move = new VELDETOBoardMove(null);
				move.m_cellFrom = m_board.cell(from);
				move.m_cellTo = m_board.cell(to);
				m_board.m_steps.Add(move);


				if (! isLong())
				{
					//если убранная в падение и сейчас вэтился наверх - ходим вниз
					if (del)
					{
						VELDETONardiCell cFrom = m_board.cell(from) as VELDETONardiCell;
						VELDETONardiCell cTo = null;
						// The restore side depends on placeMy's colour: colour 2 restores from the
						// white bar, any other colour from the black bar.
						if (placeMy.m_color == 2)
							cTo = m_board.whiteBarCell() as VELDETONardiCell;
						else
							cTo = m_board.blackBarCell() as VELDETONardiCell;

						move = new VELDETOBoardMove(null);
						move.m_cellFrom = cTo;
						move.m_cellTo = cFrom;
						m_board.m_steps.Add(move);
					}
				}
			}

			if (m_board.m_steps.Count > 0)
			{
				this.m_animate ++;
			}

			m_board.stepComplete();
		}
		public VELDETONardi() {}
	}
}
