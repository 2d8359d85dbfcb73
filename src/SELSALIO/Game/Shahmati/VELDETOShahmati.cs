/*
 * Game model for the chess variant: an 8 by 8 board, a two-sided colour panel, a finished-round
 * counter and an animation counter. Places get their colours from context or round data, and
 * pieces are parsed from a packed set string. Between rounds, onClear resets the board, the panel
 * and the path highlights. When the convention allows it, the two places swap colours after each
 * round.
 */
using SELSALIO.Game.Common.Board;
using System.Runtime.CompilerServices;
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Common;
using System;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Shahmati.Convention;
using SELSALIO.Game.Shahmati.Context;
using SELSALIO.Game.Shahmati.Place;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Shahmati
{
    public class VELDETOShahmati : VELDETOGame
    {
        //--------------------------------------------------------------------------
        public ILGVShahmati m_shahmati;

        public VELDETOShahmatiBoard m_board;
        public VELDETOShahmatiPanel m_panel;
        /// <summary>
        /// Counts finished rounds; it starts at 0 on create and goes back to 0 when a player
        /// leaves.
        /// </summary>
        public int m_partiya;
        //--------------------------------------------------------------------------
        protected int _m_animate;
        /// <summary>
        /// Counts pending animations. A negative value is stored as 0 without calling isGameRun,
        /// and only an exact 0 calls it. For example, a decrement from 1 to 0 calls isGameRun,
        /// while a further decrement to -1 just stores 0.
        /// </summary>
        public int m_animate {
            get
            {
                return _m_animate;
            }
            set
            {
                if (value < 0) { _m_animate = 0; return; }
                _m_animate = value;
                if (_m_animate > 0) return;
                isGameRun();
            }
        }
        //--------------------------------------------------------------------------
        public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            // A null place still yields a VELDETOShahmatiPlace with id 0 and no user. The local
            // player's place gets the PlaceMy type, which later code tells apart with isMyPlace or
            // GetType.
            VELDETOGamePlace ret;
            if (place == null) { ret = new VELDETOShahmatiPlace(0, place, null); }
            else if (place.isMyPlace()) { ret = new VELDETOShahmatiPlaceMy(place.m_id, place, place.m_user); }
            else { ret = new VELDETOShahmatiPlace(place.m_id, place, place.m_user); }
            ret.m_game = this;
            return ret;
        }
        //--------------------------------------------------------------------------
        protected sealed override bool onCreate()
        {
            // A view that does not implement ILGVShahmati leaves m_shahmati null.
            m_shahmati = m_view as ILGVShahmati;
            _m_animate = 0;
            m_partiya = 0;

            // The board's model link is set before create; onStepEndWithId and doOnTheEndOfMoves
            // reach the model through it.
            m_board = new VELDETOShahmatiBoard(8, 8);
            m_board.m_model = this;
            m_board.create();
            m_panel = new VELDETOShahmatiPanel();
            m_panel.create();
            m_panel.m_colorLeft = 1;
            // clear runs last because onClear returns at once while the board or the panel is
            // still null.
            clear();
            return true;
        }
        //--------------------------------------------------------------------------
        protected sealed override void onContext(VELDETOGameContext context)
        {
            VELDETOShahmatiContext c = context as VELDETOShahmatiContext;

            // Colours come from the context users keyed by place id; places missing from it, or
            // with a null entry, keep their colour. The exact-type test sends any place that is
            // not exactly VELDETOShahmatiPlace to the VELDETOShahmatiPlaceMy cast.
            foreach (VELDETOGamePlace item in m_places)
            {
                if (c.m_dataUsers.ContainsKey(item.m_id))
                {
                    LGData ur = c.m_dataUsers[item.m_id];
                    if (ur != null)
                    {
                        if (item.GetType() == typeof(VELDETOShahmatiPlace)) { (item as VELDETOShahmatiPlace).m_color = ur.attrInt("game.color"); }
                        else { (item as VELDETOShahmatiPlaceMy).m_color = ur.attrInt("game.color"); }
                    }
                }
            }
            VELDETOShahmatiPlaceMy myPlace = placeMy() as VELDETOShahmatiPlaceMy;
            if (myPlace != null)
            {
                m_board.m_color = myPlace.m_color;
            }
            else
            {
                m_board.m_color = 1;
            }
            // The panel takes the board colour on the left; the setter fills in the right.
            m_panel.m_colorLeft = m_board.m_color;

            //расстановка фигур
            LGData shashki = c.m_dataShahmati;
            if (shashki != null)
            {
                string set = shashki.attr("set");
                // Same packed id,type format as LGAShahmati.onRoundBegin, but without the start
                // sound.
                string[] str = set.Length != 0 ? set.Split(';') : new string[0];
                foreach (string pair in str)
                {
                    string[] figure = pair.Split(',');
                    int id = LGCommon.stringToInt(figure[0]);
                    int type = LGCommon.stringToInt(figure[1]);
                    VELDETOShahmatiShahmata shashka = VELDETOShahmatiShahmata.shahmata(type % 10, type / 10);
                    m_board.addShashka(id, shashka);
                }
            }
        }
        //--------------------------------------------------------------------------
        protected sealed override void onDestroy()
        {
            // clear runs while m_board is still set, since onClear does nothing once it is null.
            clear();
            m_board = null;
        }
        //--------------------------------------------------------------------------
        protected sealed override void onClear()
        {
            if (m_board == null || m_panel == null) return;
            // The board, the panel and the path highlights are reset only while no round is
            // running; isGameRun is called in either case.
            if (!isRoundRun())
            {
                _m_animate = 0;
                m_board.clean();
                m_panel.clean();
                if (EVRONIAShahmatiCell.pathBegin != null) EVRONIAShahmatiCell.pathBegin.stateChange("none");
                if (EVRONIAShahmatiCell.pathEnd != null) EVRONIAShahmatiCell.pathEnd.stateChange("none");
            }
            isGameRun();
        }
        //--------------------------------------------------------------------------
        protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
        {
            m_partiya++;
            // Swaps the colours of the first two places when the convention's m_colorChange is
            // set, so at least two places must exist; colours 1 and 2 become 2 and 1.
            if ((m_convention as VELDETOShahmatiConvention).m_colorChange)
            {
                int ourColor;
                if (m_places[0].GetType() == typeof(VELDETOShahmatiPlace))
                {
                    ourColor = (m_places[0] as VELDETOShahmatiPlace).m_color;
                }
                else { ourColor = (m_places[0] as VELDETOShahmatiPlaceMy).m_color; }

                int opponentColor;
                if (m_places[1].GetType() == typeof(VELDETOShahmatiPlace)) { opponentColor = (m_places[1] as VELDETOShahmatiPlace).m_color; }
                else { opponentColor = (m_places[1] as VELDETOShahmatiPlaceMy).m_color; }

                if (m_places[0].GetType() == typeof(VELDETOShahmatiPlace)) { (m_places[0] as VELDETOShahmatiPlace).m_color = opponentColor; }
                else { (m_places[0] as VELDETOShahmatiPlaceMy).m_color = opponentColor; }

                if (m_places[1].GetType() == typeof(VELDETOShahmatiPlace)) { (m_places[1] as VELDETOShahmatiPlace).m_color = ourColor; }
                else { (m_places[1] as VELDETOShahmatiPlaceMy).m_color = ourColor; }
            }
            clear(1.5f);
        }
        //--------------------------------------------------------------------------
        protected sealed override void onGameEnd(VELDETOGameResult result)
        {
            clear(1.5f);
        }
        //--------------------------------------------------------------------------
        public VELDETOShahmatiPlace opponent()
        {
            // Returns the first place that is not the local player's, cast to
            // VELDETOShahmatiPlace, or null when there is none.
            foreach (VELDETOGamePlace item in m_places)
            {
                if (!item.isMyPlace())
                {
                    return item as VELDETOShahmatiPlace;
                }
            }
            return null;
        }
        protected override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {
            // Any player leaving restarts the round counter.
            m_partiya = 0;
        }
    }
}
