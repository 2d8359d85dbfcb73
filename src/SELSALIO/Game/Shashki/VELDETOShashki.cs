/*
 * Game model for the checkers-family game, holding the board, the side panel and the seats.
 * onCreate builds an 8×8 board and the panel. onContext restores seat colours and pieces from a
 * received context. The round and game end hooks clear state, and between rounds they swap colours
 * when the convention asks. The m_animate counter tracks running board animations: the board
 * lowers it as moves end, and reaching zero triggers isGameRun.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Shashki.Context;
using SELSALIO.Game.Shashki.Convention;
using SELSALIO.Game.Shashki.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Shashki
{
    public class VELDETOShashki : VELDETOGame
    {
        public ILGVShashki m_shashki;
        public VELDETOShashkiBoard m_board;
        public VELDETOShashkiPanel m_panel;
        /// <summary>
        /// Count of rounds played in the current match. It goes up at each round end and is reset
        /// when a player leaves.
        /// </summary>
        public int m_partiya;

        protected int _m_animate;

        /// <summary>
        /// Negative values clamp to 0 without calling isGameRun; isGameRun is called only when a
        /// non-negative set lands on 0. With 1 pending, a decrement to 0 calls isGameRun, but
        /// decrementing from 0 gives -1, which clamps to 0 silently.
        /// </summary>
        public int m_animate
        {
            get { return _m_animate; }
            set
            {
                if (value < 0) _m_animate = 0;
                else
                {
                    _m_animate = value;
                    if (_m_animate > 0) return;
                    isGameRun();
                }
            }
        }

        /// <summary>
        /// True only when the adapter reports game id 39. The board uses this to skip promotion to
        /// kings.
        /// </summary>
        public bool isUgolki()
        {

            if(m_adapterHelper.gameId()==39)
            {
                return true;
            }
            return false;
        }
        public bool isUgolki9()
        {
            return false;
        }
        public bool isUgolki10()
        {


            return false;
        }
        public bool isUgolki12()
        {


            return false;
        }

        /// <summary>
        /// A null place gets a plain seat with id 0 and no user, and the local player's seat gets
        /// the My subclass. Every new seat is linked back to this game.
        /// </summary>
        public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            VELDETOGamePlace uplace;
            if (place == null)
                uplace = new VELDETOShashkiPlace(0, place, null);
            else if (place.isMyPlace())
                uplace = new VELDETOShashkiPlaceMy(place.m_id, place, place.m_user);
            else uplace = new VELDETOShashkiPlace(place.m_id, place, place.m_user);
            uplace.m_game = this;
            return uplace;
        }
     
		/// <summary>
		/// Builds an 8×8 board of 64 cells, linked to this model before create is called. The panel
		/// starts with whites on the left.
		/// </summary>
		protected sealed override bool onCreate()
		{
			m_shashki = m_view as ILGVShashki;
			_m_animate = 0;
            m_partiya = 0;
			m_board = new VELDETOShashkiBoard(8, 8);
            m_board.m_model = this;
            m_board.create();
            m_panel = new VELDETOShashkiPanel();
            m_panel.create();
            m_panel.m_colorLeft = (int)SELSALIO.Common.Events.LGEventShashki.eStatus.WHITES;
			clear();

			return true;
		}

        /// <summary>
        /// Copies each seat's colour from the context users, keyed by seat id. Seats missing from
        /// the map or with null data keep their colour. The exact type check sends any seat that is
        /// not exactly VELDETOShashkiPlace to the My branch.
        /// </summary>
        protected sealed override void onContext(VELDETOGameContext context)
        {
            VELDETOShashkiContext shashkiContext = context as VELDETOShashkiContext;

            foreach (VELDETOGamePlace place in m_places)
            {
                if (shashkiContext.m_dataUsers.ContainsKey(place.m_id))
                {
                    LGData userData = shashkiContext.m_dataUsers[place.m_id];

                    if (userData != null)
                    {
                        if (place.GetType() == typeof(VELDETOShashkiPlace))
                            (place as VELDETOShashkiPlace).m_color = userData.attrInt("game.color");
                        else
                            (place as VELDETOShashkiPlaceMy).m_color = userData.attrInt("game.color");
                    }
                }
            }

            // The local seat sets the board colour, and a watcher gets whites.
            var placeM = placeMy() as VELDETOShashkiPlaceMy;
            if (placeM != null)
            {
                m_board.m_color = placeM.m_color;
            }
            else
            {
                m_board.m_color = (int)SELSALIO.Common.Events.LGEventShashki.eStatus.WHITES;
            }
			// The panel takes the board colour on the left; the setter fills in the right.
			m_panel.m_colorLeft = m_board.m_color;
            // Pieces are placed as in the controller's round begin: one chip node per colour, with
            // each cell's position in the set used as the piece id.
            LGData boardData = shashkiContext.m_dataGame.node("board");

            if (boardData != null)
            {
                for (int i = 0; i < boardData.nodeCount(); i++)
                {
                    LGData shashkiesData = boardData.node(i);

                    if (shashkiesData.isName("chip"))
                    {
                        string[] cells = shashkiesData.attrStr("set").Length > 0 ? shashkiesData.attrStr("set").Split(',') : new string[0];
                        string color = shashkiesData.attrStr("color");

                        for (int j = 0; j < cells.Length; j++)
                        {
                            int cell = LGCommon.stringToInt(cells[j]);
                            VELDETOShashkiShashka shashka = VELDETOShashkiShashka.shashka(j, LGCommon.stringToInt(color));

                            m_board.addShashka(cell, shashka);
                        }
                    }
                }
            }
        }

        protected sealed override void onDestroy()
        {
            clear();
            m_board = null;
        }

        /// <summary>
        /// Returns the first seat that is not the local player's, or null.
        /// </summary>
        public VELDETOShashkiPlace opponent() 
		{
			foreach (VELDETOGamePlace place in m_places) if (!place.isMyPlace()) return place as VELDETOShashkiPlace; 
			return null;
		}

		/// <summary>
		/// Does nothing until both the board and the panel exist. State is reset only outside a
		/// running round, so a clear during play keeps the board, and isGameRun is called either
		/// way.
		/// </summary>
		protected sealed override void onClear()
		{
            if (m_board == null || m_panel == null) return;

			if (!isRoundRun())
			{
				_m_animate = 0;
                m_board.clean();
                m_panel.clean();

                if (EVRONIAShashkiCell.pathBegin != null) EVRONIAShashkiCell.pathBegin.stateChange("none");

                if (EVRONIAShashkiCell.pathEnd.Count > 0)
                {
                    foreach (EVRONIAShashkiCell cell in EVRONIAShashkiCell.pathEnd)
                    {
                        cell.stateChange("none");
                    }

                    EVRONIAShashkiCell.pathEnd.Clear();
                }
            }

            isGameRun();
		}

        /// <summary>
        /// Reads seats at indexes 0 and 1. When the convention's colour change is set, both colours
        /// are read first and then each seat is given the other's colour.
        /// </summary>
        protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
        {
            m_partiya++;
            // смена сторон
            if ((m_convention as VELDETOShashkiConvention).m_colorChange)
            {
                int c1;
                if (m_places[0].GetType() == typeof(VELDETOShashkiPlace))
                    c1 = (m_places[0] as VELDETOShashkiPlace).m_color;
                else
                    c1 = (m_places[0] as VELDETOShashkiPlaceMy).m_color;

                int c2;
                if (m_places[1].GetType() == typeof(VELDETOShashkiPlace))
                    c2 = (m_places[1] as VELDETOShashkiPlace).m_color;
                else
                    c2 = (m_places[1] as VELDETOShashkiPlaceMy).m_color;

                if (m_places[0].GetType() == typeof(VELDETOShashkiPlace))
                    (m_places[0] as VELDETOShashkiPlace).m_color = c2;
                else
                    (m_places[0] as VELDETOShashkiPlaceMy).m_color = c2;

                if (m_places[1].GetType() == typeof(VELDETOShashkiPlace))
                    (m_places[1] as VELDETOShashkiPlace).m_color = c1;
                else
                    (m_places[1] as VELDETOShashkiPlaceMy).m_color = c1;
            }


            clear(1.5f);
        }

        protected sealed override void onGameEnd(VELDETOGameResult result)
        {
            clear(1.5f);
        }

        /// <summary>
        /// Any player leaving restarts the round count.
        /// </summary>
        protected override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {
            m_partiya = 0;
        }
    }
}
