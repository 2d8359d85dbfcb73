/*
 * Checkers board model on a width × height grid of cells, numbered row by row from 0. onCreate
 * fills the cells, and onStepEnd queues a promotion step when a piece reaches its far row.
 * onPathEnd hands a chosen path to the local player's seat, and doOnTheEndOfMoves lowers the
 * model's animation counter.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Shashki.Place;

namespace SELSALIO.Game.Shashki
{
    public class VELDETOShashkiBoard : VELDETOBoard
    {
        public int m_width;
        public int m_height;
        public List<string> m_figuresNames;

		public VELDETOShashkiBoard() {
        }

        /// <summary>
        /// The base gets width × height cells, 64 for an 8×8 board, and the dimensions are kept for
        /// row arithmetic.
        /// </summary>
        public VELDETOShashkiBoard(int width, int height) : base(width*height)
        {
            
            m_width = width;
            m_height = height;
        }

        protected sealed override bool onCreate() 
        {
            
            // Cell ids follow the index, so a cell's id equals its position in m_cells.
            for (int i = 0; i < m_length; i++)
            {
                VELDETOShashkiCell cell = new VELDETOShashkiCell(i);
				cell.m_board = this;
                m_cells.Add(cell);
            }

            m_figuresNames = new List<string>();
            m_figuresNames.Add("pawn");
            m_figuresNames.Add("knight");
            m_figuresNames.Add("bishop");
            m_figuresNames.Add("rook");
            m_figuresNames.Add("queen");
            m_figuresNames.Add("king");

            return true;
        }

		public VELDETOBoardCell whiteBarCell()
        {
            return cell(26);
        }

        /// <summary>
        /// Checks rows by index on a 64-cell board: white reaching cells 0–7 is on the top row, and
        /// black reaching 56–63 is on the bottom row.
        /// </summary>
        public bool stepToTheEightRank(int from, int to)
        {
            if (m_shashka.m_color == (int)LGCommon.ShashkiColor.WHITE && to < 8) return true;
            if (m_shashka.m_color == (int)LGCommon.ShashkiColor.BLACK && to > 55) return true;
            
            return false;
        }

		public VELDETOBoardCell blackBarCell()
        {
            return cell(27);
        }
 
		/// <summary>
		/// Promotion is skipped for game id 39. White promotes on row 0 and black on the last row;
		/// for to = 3, end = 0, so a white piece gets a king step queued.
		/// </summary>
		protected sealed override void onStepEnd(int from, int to)
        {
            int end = to / m_width;
			VELDETOShashka shashka = cell(from).shashka();

            // Convert to the kings
            if (!(this.m_model as VELDETOShashki).isUgolki())
            {
                if ((end == 0 && shashka.m_color == (int)LGCommon.ShashkiColor.WHITE) || 
				(end == m_height - 1 && shashka.m_color == (int)LGCommon.ShashkiColor.BLACK))
                {
                    VELDETOShashkaKing step = new VELDETOShashkaKing(shashka);

                    m_steps.Add(step);
                }
            }
        }
        /// <summary>
        /// Expects the local player's seat to exist. The path string is passed unchanged to its
        /// move.
        /// </summary>
        protected sealed override void onPathEnd(string path)
        {
            VELDETOShashkiPlaceMy placeMy = m_model.placeMy() as VELDETOShashkiPlaceMy;
			UnityEngine.Debug.Log ("BOARD SET="+path);
            placeMy.move(path);
        }
        /// <summary>
        /// Each finished move animation lowers m_animate by one. The setter clamps at zero and
        /// calls isGameRun when it reaches zero.
        /// </summary>
        protected sealed override void doOnTheEndOfMoves(LGEvent e) {
            var game = (this.m_model as VELDETOShashki);
            game.m_animate = (game.m_animate - 1);
		}
	}
}
