/*
 * Board view for this game: on start it builds one cell view per model cell and places each in the
 * layout node named by its row and column. After the frame ends it refreshes every cell and its
 * first piece view. Each frame it turns the board to 180 degrees when the model reports black and
 * back to 0 once it no longer does, animating only when m_partiya is non-zero. After a rotation,
 * every cell is given the local rotation of the Desk node's parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;

namespace SELSALIO.Game.Shahmati
{
	public class EVRONIAShahmatiBoard : EVRONIABoard
	{
		[SerializeField] protected GameObject shahmatiCellPrefab;
		//------------------------------------

		[NonSerialized] protected VELDETOShahmatiBoard m_shahmatiModel;

		//------------------------------------

		protected override void onAwake()
		{
			base.onAwake();
		}

		//---------------------------------------------

		protected override void onStart()
		{
			base.onStart();

			// Registered as the rotation callback and also called directly below, so cells get the
			// desk rotation at start as well as after each rotation.
			onRotateEnd = doOnRotateEnd;

			m_shahmatiModel = m_model as VELDETOShahmatiBoard;
			for (int i = 0; i < m_shahmatiModel.m_cells.Count; i++)
			{
				VELDETOShahmatiCell app = m_shahmatiModel.m_cells[i] as VELDETOShahmatiCell;
				EVRONIAShahmatiCell cell = EVRONIABoardCell.cell(shahmatiCellPrefab, this, m_game) as EVRONIAShahmatiCell;

				// A failed cell creation ends onStart here, which also skips the rotation call and
				// the deferred refresh below.
				if (cell == null)
					return;

				m_cells.Add(cell);

				// Cell i goes into the node named row-col: with a width of 8, i = 10 gives row 1,
				// col 2 and the node 1-2.
				int row = i / m_shahmatiModel.m_width;
				int col = i % m_shahmatiModel.m_width;

				RectTransform parent = find<RectTransform>(row + "-" + col);
				cell.transform.SetParent(parent, false);

				(cell.transform as RectTransform).anchorMin = Vector2.zero;
				(cell.transform as RectTransform).anchorMax = Vector2.one;
				(cell.transform as RectTransform).sizeDelta = Vector2.zero;
				(cell.transform as RectTransform).anchoredPosition = Vector2.zero;

				cell.m_model = app;
				cell.update();
			}

			//----------------

			doOnRotateEnd(this);

			// The coroutine runs on the application root, not on this board.
			LGApplication.root().StartCoroutine(doLateUpdate());
		}

		protected override void onDestroy()
		{
			eventUnsignAll();
		}

		private IEnumerator doLateUpdate()
		{
			yield return new WaitForEndOfFrame();
			foreach (VELDETOBoardCell c in m_model.m_cells)
			{
				EVRONIAShahmatiCell cell = (c as VELDETOShahmatiCell).m_view as EVRONIAShahmatiCell;
				cell.update();
				if (cell.m_shashkas.Count > 0)
					(cell.m_shashkas[0] as EVRONIAShashka).update();
			}
		}

		//---------------------------------------------

		protected override void onFrame()
		{
			// m_rotate records whether the board is turned: nothing is done while it is turned and
			// black, or unturned and white.
			if (m_rotate && m_model.isBlack() || !m_rotate && m_model.isWhite())
				return;

			if (m_rotate)
			{
                if ((m_model.m_model as VELDETOShahmati).m_partiya != 0)
                    rotateTo(0f, 1f, 3f, EVRONIATweenBase.Method.EaseInOut);
                else
				    rotateTo(0f);
				m_rotate = false;
			}

			if (m_model.isBlack() && !m_rotate)
			{
                if ((m_model.m_model as VELDETOShahmati).m_partiya != 0)
                    rotateTo(180f, 1f, 3f, EVRONIATweenBase.Method.EaseInOut);
                else
				    rotateTo(180f);
				m_rotate = true;
			}
		}

		public EVRONIAShahmatiCell whiteBarCell()
		{
			return m_cells[27] as EVRONIAShahmatiCell;
		}

		public EVRONIAShahmatiCell blackBarCell()
		{
			return m_cells[27] as EVRONIAShahmatiCell;
		}

		public void doOnRotateEnd(EVRONIAObject v)
		{
			Transform desk = find<Transform>("Desk");
			for (int j = 0; j < m_cells.Count; j++)
			{
				(m_cells[j] as EVRONIAShahmatiCell).transform.localRotation = desk.parent.localRotation;
			}
		}
	}
}
