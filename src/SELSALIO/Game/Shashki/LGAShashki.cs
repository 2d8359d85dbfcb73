/*
 * Client-side controller for the checkers-family game. It owns the game model and view, reacts to
 * server events delivered as LGData trees, and turns them into board state. onCreate builds a
 * VELDETOShashki model and loads the view. onRoundBegin assigns player colours and places pieces,
 * onTurnOffer fills the board with the moves the local player may make, and onTurnMake replays a
 * player's moves as queued board steps. Server data is matched to seats by node position, so the
 * i-th child node is read against m_model.placeAt(i). Highlighted cells live in static fields on
 * EVRONIAShashkiCell, which every cell shares, and they are reset before a new offer is drawn.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Shashki.Context;
using SELSALIO.Game.Shashki.Convention;
using SELSALIO.Game.Shashki.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Shashki
{
    public class LGAShashki : LGGameCentralizedBase
    {
        /// <summary>
        /// Any view or model left from an earlier run is logged and torn down first, so only one of
        /// each exists. The new model and view are assigned before base.onCreate runs, and a false
        /// result from the base is passed on.
        /// </summary>
        protected override bool onCreate()
        {
            if (m_view != null)
            {
                logErr("onCreate% view is not null", "red");
                window.destroyGameView();
                m_view = null;
            }

            if (m_model != null)
            {
                logErr("onCreate% model is not null", "red");
                m_model.destroy();
                m_model = null;
            }

            m_model = new VELDETOShashki();
            m_view = (window as EVRONIAGameWindow).LoadGameView();

            if (!base.onCreate())
                return false;

            return true;
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }

        /// <summary>
        /// On a failed leave the convention view is shown again. On success it is hidden and
        /// destroyed, and the reference is dropped.
        /// </summary>
        protected sealed override void onLeaveAsCreator(LGError error)
        {
            if (error != null)
            {
                m_conventionView.showConvention();
            }
            else
            {
                m_conventionView.hide();
                m_conventionView.destroy();
                m_conventionView = null;
            }
        }

        /// <summary>
        /// Builds the convention for this game handle, fills it from the received data and returns
        /// the loaded object.
        /// </summary>
        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            VELDETOShashkiConvention convention = new VELDETOShashkiConvention(gameHandle());

            convention.loadConvention(data);

            return convention;
        }

        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            return new VELDETOShashkiContext(null, data);
        }

        protected sealed override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data)
        {

        }

        protected sealed override void onLeaveAsWaiter(LGError error)
        {

        }

        protected sealed override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data)
        {

        }

        protected sealed override void onLeaveAsPlayer(LGError error)
        {

        }

        protected sealed override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data)
        {

        }

        protected sealed override void onLeaveAsWatcher(LGError error)
        {

        }

        protected sealed override void onWaiterEnter(LGError error, VELDETOUser user)
        {

        }

        protected sealed override void onWaiterLeave(LGError error, VELDETOUser user)
        {

        }

        protected sealed override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place)
        {

        }

        protected sealed override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place)
        {

        }

        protected sealed override void onWatcherEnter(LGError error, VELDETOUser user)
        {

        }

        protected sealed override void onWatcherLeave(LGError error, VELDETOUser user)
        {

        }

        protected sealed override void onGameBeginOffer(LGError error)
        {

        }

        protected sealed override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote)
        {

        }

        protected sealed override void onGameBegin(LGError error, LGData data)
        {

        }

        protected sealed override void onGameEnd(LGError error, LGData data)
        {

        }

        protected sealed override void onRoundBeginOffer(LGError error)
        {

        }

        protected sealed override void onRoundBeginVote(LGError error, VELDETOPlace place, bool vote)
        {

        }

        /// <summary>
        /// Seats the players, sets the board orientation and places the starting pieces. Nothing
        /// happens when an error is reported.
        /// </summary>
        protected sealed override void onRoundBegin(LGError error, LGData data)
        {
            if (error != null) return;

            LGData usersData = data.node("users");
            
            // The loop index is also the seat index. Child nodes that are not users are skipped
            // but still advance i, so placeAt(i) lines up only when user nodes sit in seat order.
            for (int i = 0; i < usersData.nodeCount(); i++)
            {
                LGData userData = usersData.node(i);

                if (userData.isName("user"))
                {
                    VELDETOGamePlace place = m_model.placeAt(i);

                    // A mismatch between seat and user id is only logged. The colour from this
                    // node is still written to that seat.
                    if (place.m_user.m_id != userData.attrInt("id"))
                        logMsg("<color=red><b>onRoundBegin</b></color> invalid place order in context");

                    // The own place and the other places are separate classes, each with its own
                    // m_color, so the cast follows what isMyPlace reports.
                    if (place.isMyPlace())
                        (place as VELDETOShashkiPlaceMy).m_color = userData.attrInt("game.color");
                    else
                        (place as VELDETOShashkiPlace).m_color = userData.attrInt("game.color");
                }
            }
            var model= (m_model as VELDETOShashki);
            var placeM = model.placeMy() as VELDETOShashkiPlaceMy;
            
            // The board takes the local player's colour. With no own place, as for a watcher, it
            // falls back to 1.
            if (placeM != null)
            {
                model.m_board.m_color = placeM.m_color;
            }
            else
            {
                model.m_board.m_color = 1;
            }
            LGData boardData = data.node("game.board");
            
            if (boardData != null)
            {
                for (int i = 0; i < boardData.nodeCount(); i++)
                {
                    LGData shashkiesData = boardData.node(i);
                    
                    // Each chip node lists a comma-separated set of cells for one colour, and an
                    // empty set yields no pieces. For set "0,2,4" and color "1", pieces with ids
                    // 0, 1 and 2 and colour 1 go to cells 0, 2 and 4, because the position in the
                    // set is passed as the piece id.
                    if (shashkiesData.isName("chip"))
                    {
                        string[] cells = shashkiesData.attrStr("set").Length > 0 ? shashkiesData.attrStr("set").Split(',') : new string[0];
                        string color = shashkiesData.attrStr("color");

                        for (int j = 0; j < cells.Length; j++)
                        {
                            int cell = LGCommon.stringToInt(cells[j]);
                            VELDETOShashkiShashka shashka = VELDETOShashkiShashka.shashka(j, LGCommon.stringToInt(color));

                            model.m_board.addShashka(cell, shashka);
                        }
                    }
                }
                // The start sound plays only when the data carried a board.
                LGApplication.app().sounds().playGameBegin(0f, 1f);
            }
                
        }

        protected sealed override void onRoundEnd(LGError error, LGData data)
        {

        }

        protected sealed override void onSurrenderOffer(LGError error)
        {

        }

        protected sealed override void onSurrenderVote(LGError error, VELDETOPlace place, bool vote)
        {

        }

        protected sealed override void onSurrender(LGError error)
        {

        }

        protected sealed override void onDrawOffer(LGError error, VELDETOPlace place)
        {

        }

        protected sealed override void onDrawVote(LGError error, VELDETOPlace place, bool vote)
        {

        }

        protected sealed override void onDraw(LGError error)
        {

        }

        protected sealed override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
        {

        }

        /// <summary>
        /// Resolves the offered seat by id and ignores unknown seats. Selectable paths are built
        /// only for the local player; the handler for other seats is empty.
        /// </summary>
        protected sealed override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
        {
            LGData userData = data.node("user");

            VELDETOGamePlace uplace = m_model.placeById(place.m_id);

            if (uplace == null) return;

            // The own seat and the other seats are cast to their own classes before being handed
            // to the matching handler.
            if (uplace.isMyPlace())
                turnOfferUserMy(userData, uplace as VELDETOShashkiPlaceMy);
            else
                turnOfferUser(userData, uplace as VELDETOShashkiPlace);
        }

        protected sealed override void onTurnMake(LGError error, LGData data)
        {

        }

        /// <summary>
        /// Makes two passes over the user nodes. The first applies the turn for the node that
        /// carries a turn and belongs to the moving seat. The second echoes to the other seats,
        /// whose nodes carry no turn. The mover is always handled first.
        /// </summary>
        protected sealed override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            // A null data tree means there is nothing to replay.
            if (data == null) return;

            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData userData = data.node(i);

                if (userData.isName("user") && userData.isNode("turn"))
                {
                    VELDETOGamePlace uplace = m_model.placeAt(i);

                    if (uplace != null && uplace.m_id == place.m_id)
                    {
                        // A mismatch between seat and id aborts the whole method, including the
                        // echo pass, so no turn is applied to the wrong seat.
                        if (uplace.m_user.m_id != userData.attrInt("id"))
                        {
                            logMsg("<color=red><b>onTurnMake</b></color> invalid place order in turn!");
                            return;
                        }

                        if (uplace.isMyPlace())
                            turnMakeUserMy(userData, uplace as VELDETOShashkiPlaceMy);
                        else
                            turnMakeUser(userData, uplace as VELDETOShashkiPlace);
                    }
                }
            }

            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData userData = data.node(i);

                if (userData.isName("user") && !userData.isNode("turn"))
                {
                    VELDETOGamePlace uplace = m_model.placeAt(i);

                    if (uplace != null && uplace.m_id != place.m_id)
                    {
                        if (uplace.m_user.m_id != userData.attrInt("id"))
                        {
                            logMsg("<color=red><b>onTurnMake</b></color> invalid place order in turn!");
                            return;
                        }

                        if (uplace.isMyPlace())
                            turnMakeEchoMy(userData, uplace as VELDETOShashkiPlaceMy);
                        else
                            turnMakeEcho(userData, uplace as VELDETOShashkiPlace);
                    }
                }
            }
        }

        protected void turnOfferUser(LGData data, VELDETOShashkiPlace place)
        {

        }

        /// <summary>
        /// Builds the set of legal paths for the local player. Previous highlights are reset and
        /// cleared first, because pathBegin and pathEnd are static and would otherwise keep marks
        /// from the last offer.
        /// </summary>
        private void turnOfferUserMy(LGData data, VELDETOShashkiPlaceMy place)
        {
			if (EVRONIAShashkiCell.pathBegin != null) {
				EVRONIAShashkiCell.pathBegin.stateChange ("none");
				EVRONIAShashkiCell.pathBegin = null;
			}

			if (EVRONIAShashkiCell.pathEnd.Count > 0) {
				foreach (EVRONIAShashkiCell cell in EVRONIAShashkiCell.pathEnd) {
					cell.stateChange ("none");
				}

				EVRONIAShashkiCell.pathEnd.Clear ();
			}

            VELDETOShashki model = m_model as VELDETOShashki;

			// For game id 39, the same test VELDETOShashki.isUgolki uses, end cells arrive grouped
			// by ';' and then by ','. Each end cell becomes a plain path from begin: end
			// "10,12;20" gives pathAdd(begin, 10), pathAdd(begin, 12) and pathAdd(begin, 20).
			if (gameId () == 39) {
				for (int i = 0; i < data.nodeCount (); i++) {
					LGData stepData = data.node (i);

					if (stepData.isName ("step")) {
						string pathEs = stepData.attrStr ("end");
						string pathBs = stepData.attrStr ("begin");
						string beat = stepData.attrStr ("beat");

						string[] pathE = pathEs.Split(';');
						string pathB = pathBs;

						UnityEngine.Debug.Log ("BEAT:"+beat+"-Begin:"+pathB+"-END:"+ stepData.attrStr ("end"));

						for (int j=0;j<pathE.Length;j++) {
							string[] cellE = pathE [j].Split (',');

							for (int k = 0; k < cellE.Length; k++) {
								model.m_board.pathAdd (pathB, LGCommon.stringToInt (cellE [k]));
							}
						}
					}
				}
			} else {

				// Other games send begin as a comma chain of cells, end as comma-separated
				// targets, and del as the captured cells, one per hop.
				for (int i = 0; i < data.nodeCount (); i++) {
					LGData stepData = data.node (i);

					if (stepData.isName ("step")) {
						string pathB = stepData.attrStr ("begin");
						string del = stepData.attrStr ("del");
						string[] pathE = stepData.attrStr ("end").Split(',');
						UnityEngine.Debug.Log ("BEAT:"+del+"-Begin:"+pathB+"-END:"+ stepData.attrStr ("end"));

						for (int j = 0; j < pathE.Length; j++)
						{
							// With captures, each prefix of the chain is registered as its own
							// path with its capture, then the full chain to the end cell is added
							// with the last capture. For begin "9,18", del "14,23" and end "27",
							// the calls are pathWithDelAdd("9", 18, 14) and then
							// pathWithDelAdd("9,18", 27, 23). The prefix loop repeats for each end
							// cell.
							if (del != null && del != "") {
								string[] path = pathB.Split (',');
								string[] dell = del.Split (',');

								if (path.Length>1) {
									System.Collections.ArrayList arr = new System.Collections.ArrayList ();
									for (int k = 0; k < path.Length - 1; k++) {
										arr.Add (path [k]);
										model.m_board.pathWithDelAdd (LGCommon.arrayToString (arr,","), LGCommon.stringToInt (path [k + 1]), LGCommon.stringToInt (dell [k]));
									}
								}
								model.m_board.pathWithDelAdd (pathB, LGCommon.stringToInt (pathE [j]), LGCommon.stringToInt (dell [dell.Length-1]));
							}
							else 
							{
								// Without captures, a simple path from begin to the end cell is
								// added.
								model.m_board.pathAdd (pathB, LGCommon.stringToInt (pathE [j]));
							}

						}
					}
				}
			}

            // Called once, after every step node has been added to the board's paths.
            model.m_board.activateShashkas();
        }

        /// <summary>
        /// Replays another seat's turn as queued board steps.
        /// </summary>
        protected void turnMakeUser(LGData data, VELDETOShashkiPlace place)
        {
            VELDETOShashki model = m_model as VELDETOShashki;
            // Without an own place, as for a watcher, the highlight statics are reset here.
            // turnOfferUserMy, which normally resets them, runs only for the local player's seat.
            if (model.placeMy() == null)
            {
                if (EVRONIAShashkiCell.pathBegin != null)
                {
                    EVRONIAShashkiCell.pathBegin.stateChange("none");
                    EVRONIAShashkiCell.pathBegin = null;
                }

                if (EVRONIAShashkiCell.pathEnd.Count > 0)
                {
                    foreach (EVRONIAShashkiCell cell in EVRONIAShashkiCell.pathEnd)
                    {
                        cell.stateChange("none");
                    }

                    EVRONIAShashkiCell.pathEnd.Clear();
                }
            }
            // turn.set is the chain of cells the piece passed. turn.beat, when present, lists the
            // captured cells in hop order. turn.damka is a presence flag that asks for promotion.
            string[] shashkies = data.attrStr("turn.set").Length > 0 ? data.attrStr("turn.set").Split(',') : new string[0];
            string[] beaten = data.isAttr("turn.beat") ? data.attrStr("turn.beat").Length > 0 ? data.attrStr("turn.beat").Split(',') : new string[0] : new string[0];
            bool turnDamka = data.isAttr("turn.damka");

            // A chain needs a start and at least one target, so fewer than two cells queue
            // nothing.
            if (shashkies.Length < 1) 
                return;

            if (shashkies.Length < 2) 
                return;

            // The piece is read from the first cell before any step is queued, so the promotion
            // step refers to the moving piece wherever it ends.
            var shashka = model.m_board.cell(LGCommon.stringToInt(shashkies[0])).shashka();
            // Each hop queues a move, an optional capture and possibly a promotion, then calls
            // stepComplete. For set "9,18,27" and beat "14": hop 9→18 also deletes the piece on
            // 14, while hop 18→27 has no beat entry and only moves.
            for (int i = 1; i < shashkies.Length; i++)
            {
                int from = LGCommon.stringToInt(shashkies[i - 1]);
                int to = LGCommon.stringToInt(shashkies[i]);

                VELDETOBoardMove move = new VELDETOBoardMove();

                move.m_cellFrom = model.m_board.cell(from);

                move.m_cellTo = model.m_board.cell(to);

                model.m_board.m_steps.Add(move);

                if (i-1<beaten.Length)
                {
                    int beatenCell = (LGCommon.stringToInt(beaten[i - 1]));
                    VELDETOShashkaDel shashkeDel = new VELDETOShashkaDel(model.m_board.cell(beatenCell));

                    model.m_board.m_steps.Add(shashkeDel);
                }

                if (turnDamka)
                {
                    // The row is the cell index divided by the width, so cell 5 is row 0 and cell
                    // 60 is row 7 on the 8-wide board. Promotion is queued on the first hop that
                    // reaches row 0 or the last row, and the flag is then cleared so it happens
                    // only once.
                    int end = to / model.m_board.m_width;

                    if (end == 0 || end == model.m_board.m_height - 1)
                    {
                        VELDETOShashkaKing step = new VELDETOShashkaKing(shashka);

                        model.m_board.m_steps.Add(step);

                        turnDamka = false;
                    }
                }

                model.m_board.stepComplete();
            }
        }

        /// <summary>
        /// For the local player's own turn, each consecutive pair in turn.set resolves its cells
        /// and calls stepComplete once per hop. Fewer than two cells do nothing.
        /// </summary>
        protected void turnMakeUserMy(LGData data, VELDETOShashkiPlaceMy place)
        {
            VELDETOShashki model = m_model as VELDETOShashki;

            string[] shashkies = data.attrStr("turn.set").Length > 0 ? data.attrStr("turn.set").Split(',') : new string[0];
            
            if (shashkies.Length < 1) 
                return;

            
            if (shashkies.Length < 2) 
                return;

            for (int i = 1; i < shashkies.Length; i++)
            {
                int from = LGCommon.stringToInt(shashkies[i - 1]);
                int to = LGCommon.stringToInt(shashkies[i]);

                VELDETOBoardMove move = new VELDETOBoardMove();

                move.m_cellFrom = model.m_board.cell(from);

                move.m_cellTo = model.m_board.cell(to);

                model.m_board.stepComplete();
            }
        }

        protected void turnMakeEcho(LGData data, VELDETOShashkiPlace place)
        {

        }

        protected void turnMakeEchoMy(LGData data, VELDETOShashkiPlaceMy place)
        {

        }

        protected void turnOfferEcho(LGData data, VELDETOShashkiPlace place)
        {

        }

        protected void turnOfferEchoMy(LGData data, VELDETOShashkiPlaceMy place)
        {

        }
    }
}
