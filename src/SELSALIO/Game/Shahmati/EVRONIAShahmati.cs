/*
 * Drives the game screen for this mode: on entry as player or watcher it builds the board and
 * side-panel views and binds them to the board and panel models held by the VELDETOShahmati model.
 * Leaving as waiter, player or watcher destroys both views through onDestroy, while entering as
 * creator or waiter builds nothing. The left and right game places are found by their align codes,
 * and their colours are copied into the board and panel models on entry, at each round start, and
 * at round end after the panel model is cleaned. It also opens the change-figure modal for a place
 * on request.
 */
using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Shahmati.Modal;
using SELSALIO.Game.Shahmati.Place;

namespace SELSALIO.Game.Shahmati
{
	public class EVRONIAShahmati : EVRONIAGame, ILGVShahmati
	{
		[SerializeField] public EVRONIAObject m_modalChangeFigurePrefab;
		[SerializeField] protected EVRONIAObject boardPrefab;
		[SerializeField] protected EVRONIAObject panelPrefab;
		//------------------------------------

		[NonSerialized] public VELDETOShahmati m_shahmati;
		[NonSerialized] public EVRONIAShahmatiBoard m_board;
		[NonSerialized] public EVRONIAShahmatiPanel m_panel;

		//------------------------------------

		private void onEnter()
		{
			// The board view is created under the Board node, then given the anchors, position and
			// size of the BoardGroup node so it covers that area.
			m_board = EVRONIABoard.board(boardPrefab, this, find<RectTransform>("Board")) as EVRONIAShahmatiBoard;
			RectTransform bg = find<RectTransform>("BoardGroup");
			RectTransform bi = m_board.transform as RectTransform;
			bi.anchorMin = bg.anchorMin;
			bi.anchorMax = bg.anchorMax;
			bi.anchoredPosition = bg.anchoredPosition;
			bi.sizeDelta = bg.sizeDelta;
			// m_shahmati here is the value onStart cast from m_model.
			m_board.m_model = m_shahmati.m_board;
	
			// setColor does not touch the views; it writes into the board and panel models of
			// m_shahmati.
			setColor();

			RectTransform place = find<RectTransform>("NPanel");
			m_panel = EVRONIAShahmatiPanel.panel(panelPrefab, this, place);
			m_panel.m_model = m_shahmati.m_panel;

			m_board.update();

			if (m_grid != null) 
                m_grid.transform.parent.parent = m_board.transform.parent;
		}

		//------------------------------------

		protected sealed override void onEnterAsCreator()
		{

		}

		protected sealed override void onLeaveAsCreator()
		{

		}

		protected sealed override void onEnterAsWaiter()
		{
		}

		protected sealed override void onLeaveAsWaiter()
		{
			onDestroy();
		}

		protected sealed override void onEnterAsPlayer()
		{
			onEnter();
		}

		protected sealed override void onLeaveAsPlayer()
		{
			onDestroy();
		}

		protected sealed override void onEnterAsWatcher()
		{
			onEnter();
		}

		protected sealed override void onLeaveAsWatcher()
		{
			onDestroy();
		}

		/// <summary>
		/// Each view is destroyed once and its field set to null, so a second call, or a call
		/// before onEnter, does nothing.
		/// </summary>
		protected sealed override void onDestroy()
		{
			if (m_board != null)
			{
				m_board.destroy();
				m_board = null;
			}
            
			if (m_panel != null)
			{
				m_panel.destroy();
				m_panel = null;
			}
		}

        /// <summary>
        /// Looks only at places 1 and 2, in that order, and returns the first whose align is DL or
        /// MY, or null when neither matches; index 0 is never examined.
        /// </summary>
        private EVRONIAGamePlace placeLeft()
        {
            EVRONIAGamePlace p1 = m_places[1];

            if (p1.m_align.Equals("DL") || p1.m_align.Equals("MY"))
                return p1;

            EVRONIAGamePlace p2 = m_places[2];

            if (p2.m_align.Equals("DL") || p2.m_align.Equals("MY"))
                return p2;

            return null;
        }

        /// <summary>
        /// Same search as placeLeft over places 1 and 2, using the align codes DR, UL and UR.
        /// </summary>
        private EVRONIAGamePlace placeRight()
        {
            EVRONIAGamePlace p1 = m_places[1];

            if (p1.m_align.Equals("DR") || p1.m_align.Equals("UL") || p1.m_align.Equals("UR"))
                return p1;

            EVRONIAGamePlace p2 = m_places[2];

            if (p2.m_align.Equals("DR") || p2.m_align.Equals("UL") || p2.m_align.Equals("UR"))
                return p2;

            return null;
        }

		private void setColor()
		{
            if (placeLeft() != null)
            {
                VELDETOGamePlace p = placeLeft().m_model;
                // The left place may be either an VELDETOShahmatiPlace or an VELDETOShahmatiPlaceMy, so
                // the exact type picks which cast to read the colour from.
                if (p.GetType() == typeof(VELDETOShahmatiPlace))
                    m_shahmati.m_board.m_color = (p as VELDETOShahmatiPlace).m_color;
                else
                    m_shahmati.m_board.m_color = (p as VELDETOShahmatiPlaceMy).m_color;

                // The panel's left colour is copied from the board colour just set, so both follow
                // the left place.
                m_shahmati.m_panel.m_colorLeft = m_shahmati.m_board.m_color;
            }
                
            {
                EVRONIAGamePlace p = placeRight();
                if (p != null)
                {
                    VELDETOGamePlace m = p.m_model;
                    // The right place is read only as VELDETOShahmatiPlace; any other model type gives
                    // a null here.
                    m_shahmati.m_panel.m_colorRight = (m as VELDETOShahmatiPlace).m_color;
                }
            }
		}

		//------------------------------------

		protected sealed override void onStart()
		{
			base.onStart();
			// Caches the typed model that onEnter and setColor read from, and turns the toolbar
			// off for this game.
			m_shahmati = m_model as VELDETOShahmati;
			m_doesShowToolbar = false;
		}

		protected sealed override void onRoundBegin(bool begin)
		{
			// A call with begin false returns without changing anything.
			if (begin == false)
				return;

			setColor();
		}

		protected sealed override void onTurnOffer(VELDETOGamePlace place)
		{
		}

        protected sealed override void onTurnMake(bool make, VELDETOGamePlace place)
		{
		}

		protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
		{
			// setColor runs after clean, so the colours the panel model ends with come from the
			// places.
			m_shahmati.m_panel.clean();
			setColor();
		}

		protected sealed override void onGameEnd(VELDETOGameResult result)
		{
		}

		//------------------------------------

		public EVRONIAShahmatiShahmatiChangeFigure showChangeFigure(VELDETOShahmatiPlaceMy place)
		{
			EVRONIAShahmatiShahmatiChangeFigure m = modalCreate(m_modalChangeFigurePrefab, this, true) as EVRONIAShahmatiShahmatiChangeFigure;
			m.m_data = place;
			// The time passed to the modal is the place's totalTime capped at 60: a totalTime of
			// 90 gives 60, and 45 gives 45.
			m.showModal(0.01f, (place.totalTime() > 60) ? 60 : place.totalTime());
			return m;
		}

		protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
		{
			// Returns no modal at round end.
			return null;
		}
	}
}
