/*
 * Chess board model on top of VELDETOBoard, with width times height cells numbered from 0, each a
 * VELDETOShahmatiCell linked back to the board. When the local player ends a step, the board
 * either reports the move through that player's place or opens the figure-change window. It opens
 * the window only when the inherited piece has id 1 and reaches the last rank. Each end of moves
 * lowers the model's animation counter.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Shahmati.Place;
using System.Collections.Generic;

namespace SELSALIO.Game.Shahmati
{
    public class VELDETOShahmatiBoard : VELDETOBoard
    {
        //--------------------------------------------------------------------------
        public int m_width;
        public int m_height;

        public List<string> m_figuresNames;

        //--------------------------------------------------------------------------
        public VELDETOShahmatiBoard() : base()
        {
        }
        //--------------------------------------------------------------------------
        public VELDETOShahmatiBoard(int width, int height) : base(width * height)
        {
            // The base receives the cell count, so 8 by 8 gives 64 cells, which onCreate then
            // fills.
            m_width = width;
            m_height = height;
        }
        //--------------------------------------------------------------------------
        protected sealed override bool onCreate()
        {
            for (int i = 0; i < m_length; i++)
            {
                VELDETOShahmatiCell c = new VELDETOShahmatiCell(i);
                c.m_board = this;
                m_cells.Add(c);
            }
            m_figuresNames = new List<string>();
            // Figure names are stored by index, from pawn at 0 to king at 5.
            m_figuresNames.Add("pawn"); m_figuresNames.Add("knight");
            m_figuresNames.Add("bishop"); m_figuresNames.Add("rook");
            m_figuresNames.Add("queen");
            m_figuresNames.Add("king");
            return true;
        }
        //--------------------------------------------------------------------------
        public VELDETOBoardCell whiteBarCell()
        {
            return cell(26);
        }
        //--------------------------------------------------------------------------
        public bool stepToTheEightRank(int from, int to)
        {
            // For colour 1 the last rank is cells 0 to 7, and for colour 2 it is cells 56 to 63,
            // which fits a board 8 cells wide.
            return (m_shashka.m_color == 1) && (to < 8)
                || (m_shashka.m_color == 2) && (to > 55);
        }
        //--------------------------------------------------------------------------
        public VELDETOBoardCell blackBarCell()
        {
            return cell(27);
        }
        //--------------------------------------------------------------------------
        protected sealed override void onStepEndWithId(int from, int to, int pathId)
        {
            VELDETOShahmatiPlaceMy p = m_model.placeMy() as VELDETOShahmatiPlaceMy;
            // A piece whose id is not 1, or a step that does not reach the last rank, goes through
            // p.move; otherwise the change window opens with the same path id. p must be the local
            // player's place, so a local place has to exist.
            if ((m_shashka.m_id != 1) || (stepToTheEightRank(from, to) == false))
            {
                p.move(from, to, pathId);
            }
            else
            {
                p.createWindowForChangesWithPathWithId(from, to, pathId);
            }
        }
        //--------------------------------------------------------------------------
        protected sealed override void doOnTheEndOfMoves(LGEvent e)
        {
            VELDETOShahmati m = m_model as VELDETOShahmati;
            // Its setter calls isGameRun once the counter reaches 0.
            m.m_animate--;
        }
    }
}
