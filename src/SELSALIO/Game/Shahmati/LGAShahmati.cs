/*
 * Drives the client side of the chess-style game. onCreate builds a VELDETOShahmati model and
 * loads the game view; after that, server messages arrive as LGData trees through the overridden
 * callbacks. Convention and context data become VELDETOShahmatiConvention and
 * VELDETOShahmatiContext objects. onRoundBegin gives each place its colour, orients the board and
 * places the pieces. onTurnOffer registers the local player's legal paths, and onTurnMake queues
 * board steps for a move that was played. Places in the data are matched to model places by child
 * position, with the user id checked against it, and most lobby, vote and surrender callbacks do
 * nothing here.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Shahmati.Convention;
using SELSALIO.Game.Shahmati.Context;
using SELSALIO.Game.Shahmati.Place;
using System;
using System.Collections.Generic;

namespace SELSALIO.Game.Shahmati
{
    /// <summary>
    /// Every server callback is sealed, so subclasses cannot change this routing; only onCreate and
    /// onDestroy stay overridable, and the turn helpers are non-virtual.
    /// </summary>
    public class LGAShahmati : LGGameCentralizedBase
    {
        //--------------------------------------------------------------------------
        protected override bool onCreate()
        {
            // A view or model left over from an earlier creation is logged in red and torn down
            // first, so a repeated onCreate does not keep a stale view or model alive next to the
            // new ones.
            if (m_view != null) { logErr("onCreate% view is not null", "red"); window.destroyGameView(); m_view = null; }
            if (m_model != null) { logErr("onCreate% model is not null", "red"); m_model.destroy(); m_model = null; }

            // The model is created before the view is loaded, and base.onCreate runs only after
            // both fields are set; its false result is passed straight back.
            m_model = new VELDETOShahmati();

            // The cast expects window to be an EVRONIAGameWindow; with any other window type the
            // as yields null and this call throws.
            m_view = (window as EVRONIAGameWindow).LoadGameView();

            if (!base.onCreate()) return false;

            return true;
        }
        //--------------------------------------------------------------------------
        protected override void onDestroy()
        {
            base.onDestroy();
        }
        //--------------------------------------------------------------------------
        protected sealed override void onEnterAsCreator(LGError error, Models.VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }
        //--------------------------------------------------------------------------
        protected sealed override void onLeaveAsCreator(LGError error)
        {
            // With an error the convention view is shown again and kept; without one it is hidden,
            // destroyed and released. Both branches use m_conventionView, so it must be set
            // whenever this runs.
            if (error != null)
            {
                m_conventionView.showConvention(); return;
            }

            m_conventionView.hide();
            m_conventionView.destroy();
            m_conventionView = null;
        }
        //--------------------------------------------------------------------------
        protected sealed override Game.Common.Convention.VELDETOGameConvention onConventionReceive(LGData data)
        {
            // The convention is bound to this game's handle before loadConvention parses the
            // received data into it.
            VELDETOShahmatiConvention ret = new VELDETOShahmatiConvention(gameHandle());
            ret.loadConvention(data);
            return ret;
        }
        //--------------------------------------------------------------------------
        protected sealed override Game.Common.Context.VELDETOGameContext onContextReceive(LGData data)
        {
            // The context is built with null as its first argument; VELDETOShahmati.onContext
            // later reads its m_dataUsers and m_dataShahmati.
            return new SELSALIO.Game.Shahmati.Context.VELDETOShahmatiContext(null, data);
        }
        //--------------------------------------------------------------------------
        protected sealed override void onEnterAsWaiter(LGError error, Models.VELDETOTable table, LGData data)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onLeaveAsWaiter(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onEnterAsPlayer(LGError error, Models.VELDETOTable table, LGData data)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onLeaveAsPlayer(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onEnterAsWatcher(LGError error, Models.VELDETOTable table, LGData data)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onLeaveAsWatcher(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onWaiterEnter(LGError error, Models.VELDETOUser user)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onWaiterLeave(LGError error, Models.VELDETOUser user)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onPlayerEnter(LGError error, Models.VELDETOUser user, Models.VELDETOPlace place)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onPlayerLeave(LGError error, Models.VELDETOUser user, Models.VELDETOPlace place)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onWatcherEnter(LGError error, Models.VELDETOUser user)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onWatcherLeave(LGError error, Models.VELDETOUser user)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onGameBeginOffer(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onGameBeginVote(LGError error, Models.VELDETOPlace place, bool vote)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onGameBegin(LGError error, LGData data)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onGameEnd(LGError error, LGData data)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onRoundBeginOffer(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onRoundBeginVote(LGError error, Models.VELDETOPlace place, bool vote)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onRoundBegin(LGError error, LGData data)
        {
            // On error no colours, board orientation or pieces are set for the round.
            if (error != null) return;

            //для определения кто какие пешки
            LGData users = data.node("users");
            // Children of the users node are matched to model places by position, so child i
            // belongs to placeAt(i). The index counts every child, so a child with another name
            // still uses up a place slot.
            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                if (user.isName("user"))
                {
                    VELDETOGamePlace place = m_model.placeAt(i);
                    // A mismatch between the place's user id and the child's id attribute is only
                    // logged; the colour is still written to that place.
                    if (place.m_user.m_id != user.attrInt("id"))
                    {
                        logMsg("<color=red><b>onRoundBegin</b></color> invalid place order in context");
                    }
                    // The colour field lives on the concrete place class, so the local place and
                    // other places are each cast to their own type before game.color is stored.
                    if (place.isMyPlace()) (place as VELDETOShahmatiPlaceMy).m_color = user.attrInt("game.color");
                    else (place as VELDETOShahmatiPlace).m_color = user.attrInt("game.color");
                }
            }

            // The board takes the local player's colour; without an own place, as for a spectator,
            // it falls back to 1, the same rule VELDETOShahmati.onContext uses.
            VELDETOShahmati shahmati = m_model as VELDETOShahmati;
            VELDETOShahmatiPlaceMy placeMy = shahmati.placeMy() as VELDETOShahmatiPlaceMy;
            if (placeMy != null)
            {
                shahmati.m_board.m_color = placeMy.m_color;
            }
            else
            {
                shahmati.m_board.m_color = 1;
            }
            //расстановка фигур
            LGData shashki = data.node("game.board");
            // Pieces are placed only when a game.board node is present, and the start sound plays
            // only in that case, once after all pieces are added.
            if (shashki != null)
            {
                string set = shashki.attr("set");
                // set is a list of id,type pairs joined by ';'. An empty string gives no pairs
                // rather than one empty pair, which would fail when figure[1] is read.
                string[] str = set.Length != 0 ? set.Split(';') : new string[0];
                foreach (string pair in str)
                {
                    string[] figure = pair.Split(',');
                    int id = LGCommon.stringToInt(figure[0]);
                    int type = LGCommon.stringToInt(figure[1]);
                    // type packs two digits: the units digit is the figure kind and the tens digit
                    // the colour. For example, the pair 5,23 calls shahmata(3, 2) and hands it to
                    // addShashka with id 5.
                    VELDETOShahmatiShahmata shashka = VELDETOShahmatiShahmata.shahmata(type % 10, type / 10);
                    shahmati.m_board.addShashka(id, shashka);
                }
                LGApplication.app().sounds().playGameBegin(0, 1.0f);
            }
        }
        //--------------------------------------------------------------------------
        protected sealed override void onRoundEnd(LGError error, LGData data)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onSurrenderOffer(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onSurrenderVote(LGError error, Models.VELDETOPlace place, bool vote)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onSurrender(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onDrawOffer(LGError error, Models.VELDETOPlace place)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onDrawVote(LGError error, Models.VELDETOPlace place, bool vote)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onDraw(LGError error)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onTurnOffers(LGError error, LGData data, List<Models.VELDETOPlace> places)
        {

        }
        //--------------------------------------------------------------------------
        protected sealed override void onTurnOffer(LGError error, LGData data, Models.VELDETOPlace place)
        {
            // The user node carries the offered turns. The place is looked up by id, not by
            // position, and a place the model does not know is ignored.
            LGData user = data.node("user");

            VELDETOGamePlace p = m_model.placeById(place.m_id);
            if (p == null) return;

            // Only the local player's offer registers paths; for other places turnOfferUser is
            // called, but its body is empty.
            if (p.isMyPlace())
            {
                turnOfferUserMy(user, p as VELDETOShahmatiPlaceMy);
            }
            else
            {
                turnOfferUser(user, p as VELDETOShahmatiPlace);
            }
        }
        //--------------------------------------------------------------------------
        protected sealed override void onTurnMake(LGError error, LGData data)
        {
        }
        //--------------------------------------------------------------------------
        protected sealed override void onTurnMake(LGError error, LGData data, Models.VELDETOPlace place)
        {
            if (data == null) return;

            //логика с игроками
            for (int j = 0; j < data.nodeCount(); j++)
            {
                // First pass: only a user child that has a turn node and sits at the moving
                // place's index is applied as the actual move. Children map to placeAt(j) by
                // position, as in onRoundBegin.
                LGData user = data.node(j);
                if (user.isName("user") && user.isNode("turn"))
                {
                    VELDETOGamePlace p = m_model.placeAt(j);

                    if (p != null && p.m_id == place.m_id)
                    {
                        // Unlike onRoundBegin, an id mismatch here ends the whole method, so the
                        // second pass does not run either.
                        if (p.m_user.m_id != user.attrInt("id"))
                        {
                            logMsg("<color=red><b>onTurnMake</b></color> invalid place order in turn!");
                            return;
                        }
                        // The local player's move and an opponent's move are queued differently;
                        // see turnMakeUserMy and turnMakeUser.
                        if (p.isMyPlace()) turnMakeUserMy(user, p as VELDETOShahmatiPlaceMy);
                        else turnMakeUser(user, p as VELDETOShahmatiPlace);
                    }
                }
            }
            //логика с обзорами
            for (int j = 0; j < data.nodeCount(); j++)
            {
                // Second pass: user children without a turn node, at every other place, go to the
                // echo handlers. These are empty, so the pass only checks the place order and can
                // stop the method on a mismatch.
                LGData user = data.node(j);
                if (user.isName("user") && !user.isNode("turn"))
                {
                    VELDETOGamePlace p = m_model.placeAt(j);
                    if (p != null && p.m_id != place.m_id)
                    {
                        if (p.m_user.m_id != user.attrInt("id"))
                        {
                            logMsg("<color=red><b>onTurnMake</b></color> invalid place order in turn!");
                            return;
                        }
                        if (p.isMyPlace()) turnMakeEchoMy(user, p as VELDETOShahmatiPlaceMy);
                        else turnMakeEcho(user, p as VELDETOShahmatiPlace);
                    }
                }
            }
        }
        //--------------------------------------------------------------------------
        protected void turnOfferUser(LGData data, VELDETOShahmatiPlace place)
        {

        }
        //--------------------------------------------------------------------------
        private void turnOfferUserMy(LGData data, VELDETOShahmatiPlaceMy place)
        {
            // Registers every path the server allows the local player for this turn, then calls
            // activateShashkas once after all turn children are read.
            VELDETOShahmati shahmati = m_model as VELDETOShahmati;

            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData ur = data.node(i);
                // Only turn children with both an id and an end attribute are used; any others are
                // skipped.
                if (ur.isName("turn") && ur.isAttr("id") && ur.isAttr("end"))
                {
                    // id is a comma list. Its first field becomes from, and its third field
                    // becomes the path id string shared by every path of this turn; fewer than
                    // three fields throw.
                    string id = ur.attrStr("id");
                    string[] splittingPath = id.Split(',');
                    id = splittingPath[2];
                    int from = LGCommon.stringToInt(splittingPath[0]);

                    string end = ur.attrStr("end");
                    // end holds destinations separated by ';'. Each destination is a comma list
                    // whose first field is the target cell, whose second field is a flag and whose
                    // optional fourth field is another cell number.
                    string[] ends = end.Split(';');
                    for (int j = 0; j < ends.Length; j++)
                    {
                        //координаты конечной точки пути с удалением
                        end = ends[j].Split(',')[0];
                        // Every entry needs at least two fields. A non-zero second field adds a
                        // removal path with -1, independent of the branch below. For example, 20,1
                        // adds pathWithDelAddWithId(id, 20, from, -1) and then pathAddWithId(id,
                        // 20, from); 20,0,0,28 adds only pathWithDelAddWithId(id, 20, from, 28);
                        // and 20,1,0,28 adds both removal paths.
                        if (ends[j].Split(',')[1] != "0")
                        {
                            shahmati.m_board.pathWithDelAddWithId(id, LGCommon.stringToInt(end), from, -1);
                        }

                        //координаты конечной точки пути со взятием
                        if (ends[j].Split(',').Length > 3)
                        {
                            shahmati.m_board.pathWithDelAddWithId(id, LGCommon.stringToInt(end), from, LGCommon.stringToInt(ends[j].Split(',')[3]));
                        }
                        else
                        {
                            //координаты конечной точки пути
                            shahmati.m_board.pathAddWithId(id, LGCommon.stringToInt(end), from);
                        }
                    }
                    // The left and right attributes each add one more plain path, to the first
                    // field of their value.
                    if (ur.isAttr("left"))
                    {
                        end = ur.attrStr("left");
                        end = end.Split(',')[0];
                        shahmati.m_board.pathAddWithId(id, LGCommon.stringToInt(end), from);
                    }
                    if (ur.isAttr("right"))
                    {
                        end = ur.attrStr("right");
                        end = end.Split(',')[0];
                        shahmati.m_board.pathAddWithId(id, LGCommon.stringToInt(end), from);
                    }
                    //варианты фигур для обмена
                    if (ur.isAttr("change"))
                    {
                        // change is a ';' list of figure variants handed to the place. Each
                        // element is already free of ';', so the inner Split keeps it whole.
                        string variants = ur.attrStr("change");

                        string[] variant = variants.Split(';');
                        List<string> ChangeVariants = new List<string>();
                        for (int j = 0; j < variant.Length; j++)
                        {
                            variants = variant[j].Split(';')[0];
                            ChangeVariants.Add(variants);
                        }
                        place.possibleVariantsForChanges(ChangeVariants);
                    }
                }
            }

            shahmati.m_board.activateShashkas();

        }
        //--------------------------------------------------------------------------
        protected void turnMakeUser(LGData data, VELDETOShahmatiPlace place)
        {
            // For an opponent's move, steps go into m_board.m_steps in this order: removals, the
            // move, an optional figure change, an optional castle move, then stepComplete. Here
            // from is the third field of the turn id.
            LGData turn = data.node("turn");
            //получение данных
            VELDETOShahmati shahmati = m_model as VELDETOShahmati;
            //начальная точка хода
            int from = LGCommon.stringToInt(turn.attrStr("id").Split(',')[2]);
            //конечная точка хода
            string[] end = turn.attrStr("end").Split(',');
            // end is a comma list. Its first field is the target, a non-zero second field removes
            // the piece at the target, and a non-zero fourth field removes the piece at that cell
            // too. For example, 28,1,0,36 queues deletes for cells 28 and 36 before the move to
            // 28.
            int to = LGCommon.stringToInt(end[0]);
            int left_eat = LGCommon.stringToInt(end[1]);
            int castle = 0;
            if (end.Length > 3)
            {
                castle = LGCommon.stringToInt(end[3]);
            }

            //шаг с поеданием
            if (left_eat != 0)
            {
                // Delete steps are added before the move step, so they come first in m_steps.
                VELDETOShashkaDel del = new VELDETOShashkaDel(shahmati.m_board.cell(to));
                shahmati.m_board.m_steps.Add(del);

            }
            if (castle != 0)
            {
                VELDETOShashkaDel del = new VELDETOShashkaDel(shahmati.m_board.cell(castle));
                shahmati.m_board.m_steps.Add(del);
            }

            VELDETOBoardMove st = new VELDETOBoardMove();
            st.m_cellFrom = shahmati.m_board.cell(from);
            st.m_cellTo = shahmati.m_board.cell(to);
            shahmati.m_board.m_steps.Add(st);

            //изменение фигуры на другую
            if (turn.isAttr("change"))
            {
                int figure = turn.attrInt("change");
                // The change takes the piece object standing on the origin cell when this step is
                // built, and records the destination cell as m_cell.
                VELDETOShahmataChange change = new VELDETOShahmataChange(shahmati.m_board.cell(from).shashka(), figure);
                change.m_cell = shahmati.m_board.cell(to);
                shahmati.m_board.m_steps.Add(change);
            }

            //шаг королей рокировки
            if (turn.isAttr("castle"))
            {
                // The castle attribute is a from,to pair of cells and adds a second move after the
                // main one.
                string[] castleBegin = turn.attrStr("castle").Split(',');

                int fromCastle = LGCommon.stringToInt(castleBegin[0]);

                int toCastle = LGCommon.stringToInt(castleBegin[1]);

                VELDETOBoardMove st2 = new VELDETOBoardMove();
                st2.m_cellFrom = shahmati.m_board.cell(fromCastle);
                st2.m_cellTo = shahmati.m_board.cell(toCastle);
                shahmati.m_board.m_steps.Add(st2);
            }

            // Called only after every step of this move has been added.
            shahmati.m_board.stepComplete();
        }
        //--------------------------------------------------------------------------
        protected void turnMakeUserMy(LGData data, VELDETOShahmatiPlaceMy place)
        {
            LGData turn = data.node("turn");

            //начальная точка хода
            VELDETOShahmati shahmati = m_model as VELDETOShahmati;

            int from = LGCommon.stringToInt(turn.attrStr("id").Split(',')[2]);

            //конечная точка хода
            string[] end = turn.attrStr("end").Split(',');
            int to = LGCommon.stringToInt(end[0]);
            int left_eat = LGCommon.stringToInt(end[1]);
            int castle = 0;
            if (end.Length > 3)
            {
                castle = LGCommon.stringToInt(end[3]);
            }

            //шаг ходом
            VELDETOBoardMove st = new VELDETOBoardMove();
            st.m_cellFrom = shahmati.m_board.cell(from);
            st.m_cellTo = shahmati.m_board.cell(to);

            //фигура изменилась на другую
            if (turn.isAttr("change"))
            {
                int figure = turn.attrInt("change");
                // For the local player, the change reads the piece from the destination cell,
                // whereas turnMakeUser reads it from the origin cell.
                VELDETOShahmataChange change = new VELDETOShahmataChange(shahmati.m_board.cell(to).shashka(), figure);
                change.m_cell = shahmati.m_board.cell(to);
                shahmati.m_board.m_steps.Add(change);
            }

            //шаг королей рокировки
            if (turn.isAttr("castle"))
            {
                // As for an opponent, the castle attribute adds a second move between its two
                // cells, followed by stepComplete.
                string[] castleBegin = turn.attrStr("castle").Split(',');

                int fromCastle = LGCommon.stringToInt(castleBegin[0]);

                int toCastle = LGCommon.stringToInt(castleBegin[1]);

                VELDETOBoardMove st2 = new VELDETOBoardMove();
                st2.m_cellFrom = shahmati.m_board.cell(fromCastle);
                st2.m_cellTo = shahmati.m_board.cell(toCastle);
                shahmati.m_board.m_steps.Add(st2);
            }

            shahmati.m_board.stepComplete();

        }
        //--------------------------------------------------------------------------
        protected void turnMakeEcho(LGData data, VELDETOShahmatiPlace place)
        {

        }
        //--------------------------------------------------------------------------
        protected void turnMakeEchoMy(LGData data, VELDETOShahmatiPlaceMy place)
        {
        }
        //--------------------------------------------------------------------------
        protected void turnOfferEcho(LGData data, VELDETOShahmatiPlace place)
        {
        }
        //--------------------------------------------------------------------------
        protected void turnOfferEchoMy(LGData data, VELDETOShahmatiPlaceMy place)
        {
        }
    }
}
