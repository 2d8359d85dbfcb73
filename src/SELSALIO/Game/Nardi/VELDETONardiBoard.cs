/*
 * Models the nardi board, its cells and the coloured side panel. The board numbers cells from 0: 0
 * and 25 are the white and black bear-off cells, and on a 28-cell board 26 and 27 are the white
 * and black bars. The board reports each finished step to the local player's place, adds
 * knock-to-bar steps in short games, and raises and lowers the game's animation hold around its
 * moves. The panel keeps its left and right colours, and its left and right selection, opposite to
 * each other and refreshes its view when they change.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi
{
	//======================================
	public class VELDETONardiBoard : VELDETOBoard
	{
		//------------------------------------------------------
		//--------------------------------------------------
		protected sealed override bool onCreate()
		{
			m_delBeforeMove = false;
			// One cell is made per index below m_length, so the bar cells exist only on a 28-cell
			// board.
			for(int cI=0; cI<m_length; cI++)
			{
				VELDETONardiCell c = new VELDETONardiCell(cI);

				c.m_board = this;
				m_cells.Add(c);
			}

			return true;
		}

		//------------------------------------------------------------
		public VELDETOBoardCell whiteBearOffCell()
		{
			return cell(0);
		}

		//------------------------------------------------------------
		public VELDETOBoardCell blackBearOffCell()
		{
			return cell(25);
		}

		//------------------------------------------------------------
		public VELDETOBoardCell whiteBarCell()
		{
			return cell(26);
		}

		//------------------------------------------------------------
		public VELDETOBoardCell blackBarCell()
		{
			return cell(27);
		}

		//------------------------------------------------------------
		protected sealed override void onStepEnd(int from, int to)
		{
			(m_model.placeMy() as VELDETONardiPlaceMy).turnMoveFrom(from, to);
		}

		//---------------------------------------
		protected sealed override void doOnTheEndOfMoves(LGEvent e)
		{
			// Releases the hold taken when the steps were queued. Reaching zero lets the game run
			// its next queued turn and offer.
			VELDETONardi nardi = m_model as VELDETONardi;
			nardi.m_animate --;
		}

		//---------------------------------------
		protected sealed override void onShashkaDel(string path) 
		{
			// Long nardi adds no capture steps here.
			if ((m_model as VELDETONardi).isLong())
			{
				// Still takes one animation hold for the queued steps.
				if (m_steps.Count > 0)
				{
					(m_model as VELDETONardi).m_animate ++;
				}
				return;
			}

			List<int> p = m_path;

			// Only a two-cell path, one from and one to, can knock a piece, and only when its
			// destination is among m_dels' values. The knocked piece goes to its own colour's bar,
			// followed by a step that stays on the destination cell.
			if (p.Count == 2)
			{
				int from = p[0];
				int to = p[1];

				if (m_dels.ContainsValue(to))
				{
					VELDETONardiCell c = cell(to) as VELDETONardiCell;
					VELDETONardiShashka s = c.shashka() as VELDETONardiShashka;
					VELDETOBoardMove move = new VELDETOBoardMove(s);
					move.m_cellFrom = c;

					if (s.isWhite())
						move.m_cellTo = whiteBarCell();
					else
						move.m_cellTo = blackBarCell();

					m_steps.Add(move);

					//timer zaderghki------------------
					c = cell(from) as VELDETONardiCell;
					s = c.shashka() as VELDETONardiShashka;
					move = new VELDETOBoardMove(s);
					move.m_cellFrom = cell(to);
					move.m_cellTo = cell(to);
					m_steps.Add (move);
				}
			}

			// A hold is taken whenever any steps are pending, including steps queued before this
			// call.
			if (m_steps.Count > 0)
			{
				VELDETONardi m = m_model as VELDETONardi;
				m.m_animate ++;
			}
			
		}

		//--------------------------------------------------
		public VELDETONardiBoard() {}
		public VELDETONardiBoard(int length) : base(length) {}
	}

    #region VELDETONardiCell
	//==========================================
	public class VELDETONardiCell : VELDETOBoardCell
	{
		public bool isBearOff()
		{
			// Bear-off cells are 0 for white and 25 for black, and the bars are 26 for white and
			// 27 for black, as the board's accessors use them.
			return (isWhiteBearOff() || isBlackBearOff());
		}

		public bool isWhiteBearOff()
		{
			return m_id == 0;
		}

		public bool isBlackBearOff()
		{
			return m_id == 25;
		}

		public bool isBar()
		{
			return (isWhiteBar() || isBlackBar());
		}

		public bool isWhiteBar()
		{
			return m_id == 26;
		}

		public bool isBlackBar()
		{
			return m_id == 27;
		}


		public VELDETONardiCell() {}
		public VELDETONardiCell(int id) : base(id) {}
	}
	#endregion VELDETONardiCell

	//####################################################
	public class VELDETONardiPanel : VELDETOGameObject
	{
		public VELDETONardi m_nardi;

		public ILGVNardiPanel m_view
		{
			set
			{
				// The old view is detached only if it still points at this panel, so a view
				// already given to another model is left alone.
				if (_m_view == value) return;

				ILGVNardiPanel oldView = m_view;

				_m_view = value;

				if (oldView != null && oldView.m_model == this)
				{
					oldView.m_model = null;
					oldView.update();
				}

				if (m_view != null)
				{
					m_view.update();
				}
			}
			get
			{
				return _m_view;
			}
		}

		private ILGVNardiPanel _m_view;

		public int m_colorLeft
		{
			set
			{
				// Zero is ignored. A value of 1 puts colour 2 on the right, and any other value
				// forces left 2 and right 1. Example: setting 5 leaves left 2 and right 1.
				if (_m_colorLeft == value || value == 0) return;

				_m_colorLeft = value;

				if (_m_colorLeft == 1)
				{
					_m_colorRight = 2;
				}
				else
				{
					_m_colorLeft = 2;
					_m_colorRight = 1;
				}

				if (m_view != null)
				{
					m_view.update();
				}
			}
			get
			{
				return _m_colorLeft;
			}
		}

		private int _m_colorLeft;

		public int m_colorRight
		{
			set
			{
				// Mirrors m_colorLeft: 1 puts colour 2 on the left, and any other nonzero value
				// forces right 2 and left 1.
				if (_m_colorRight == value || value == 0) return;

				_m_colorRight = value;

				if (_m_colorRight == 1)
				{
					_m_colorLeft = 2;
				}
				else
				{
					_m_colorLeft = 1;
					_m_colorRight = 2;
				}

				if (m_view != null)
				{
					m_view.update();
				}
			}
			get
			{
				return _m_colorRight;
			}
		}

		private int _m_colorRight;

		public bool m_selectLeft
		{
			set
			{
				// Selecting one side deselects the other, and setting a side to false selects the
				// opposite side.
				if (_m_selectLeft == value) return;

				_m_selectLeft = value;
				_m_selectRight = (! value);

				if (m_view != null)
				{
					m_view.update();
				}
			}
			get
			{
				return _m_selectLeft;
			}
		}

		private bool _m_selectLeft;

		public bool m_selectRight
		{
			set
			{
				if (_m_selectRight == value) return;

				_m_selectLeft = (!value);
				_m_selectRight = value;

				if (m_view != null)
				{
					m_view.update();
				}
			}
			get
			{
				return _m_selectRight;
			}
		}

		private bool _m_selectRight;

		//----------------------------------------------
		public VELDETONardiPanel()
		{
			// The setters ignore zero colours, and false matches the default, so a new panel
			// starts with both colours 0 and nothing selected.
			m_nardi = null;

			m_view = null;

			m_colorLeft = 0;
			m_colorRight = 0;

			m_selectLeft = false;
			m_selectRight = false;
		}

		//--------------------------------------------------------
		public override bool create() 
		{
			return true;
		}

		//--------------------------------------------------------
		public override void destroy()
		{
			if (m_view != null)
			{
				// The back reference is cleared first, so the setter below then refreshes neither
				// view.
				if (m_view.m_model == this)
				{
					m_view.m_model = null;
				}
				m_view = null;
			}
		}

		//----------------------------------------
		public void clean()
		{
			// Writes the fields directly so that both sides end up unselected, a state the setters
			// cannot produce from a selected one.
			_m_selectLeft = false;
			_m_selectRight = false;

			if (m_view != null)
			{
				m_view.update();
			}
		}
	}
}
