/*
 * Builds and orients the nardi board view. On start it creates one cell view per model cell, fits
 * each into the board child named "Cell <id>", and places the markup layers and bear-off cells to
 * match the board's side. Each frame it checks the model's colour and rotates the board to 180
 * degrees for black or 0 for white, with m_rotate recording the current state. The rotation
 * callbacks detach the markup before a turn and reattach it afterwards, then move the bear-off
 * cells under either the "RevCell" or the "Cell" parents. Fixed list positions 0, 25, 26 and 27 of
 * m_cells name the bear-off and bar cells.
 */
using SELSALIO.Game.Common;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Place;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SELSALIO.Game.Nardi
{
	public class EVRONIANardiBoard:EVRONIABoard
	{
		[SerializeField] protected GameObject razmetka_1_12;
		[SerializeField] protected GameObject razmetka_13_24;
		[SerializeField] protected GameObject razmetka;
		[SerializeField] protected GameObject nardiCellPrefab;
		[SerializeField] public Text backDaveText;
		[SerializeField] protected GameObject nardiBackDavePrefab;
		[SerializeField] protected AspectRatioFitter fitter;

		protected override void onAwake()
		{
			base.onAwake();
		}

		protected override void onStart()
		{
			base.onStart();
			eventSign("/event/application/screen", onScreen);
			// Called once directly so the fitter state is correct before the first screen event.
			onScreen(null);
			onRotateBegin = new Action<EVRONIAObject>(doOnRotateBegin);
			onRotateEnd = new Action<EVRONIAObject>(doOnRotateEnd);
			showRazmetka();
			// Cells are added in model order, so each model cell's position in m_cells matches the
			// fixed indices used by the accessors below.
			foreach (VELDETONardiCell cell in m_model.m_cells)
			{
				EVRONIANardiCell c = null;
				if (cell.isWhiteBearOff())
				{
					c = EVRONIABoardCell.cell(nardiCellPrefab, this, m_game) as EVRONIANardiCell;
				}
				else if (cell.isBlackBearOff())
				{
					c = EVRONIABoardCell.cell(nardiCellPrefab, this, m_game) as EVRONIANardiCell;
				}
				else
				{
					c = EVRONIABoardCell.cell(nardiCellPrefab, this, m_game) as EVRONIANardiCell;
				}
				if (c == null)
					return;
				m_cells.Add(c);
				RectTransform rt = find<RectTransform>("Cell " + cell.m_id);
				// Each cell view fills its placeholder completely: anchors span 0 to 1, with zero
				// size delta and zero offset.
				c.transform.SetParent(rt, false);
				(c.transform as RectTransform).anchorMin = Vector2.zero;
				(c.transform as RectTransform).anchorMax = Vector2.one;
				(c.transform as RectTransform).sizeDelta = Vector2.zero;
				(c.transform as RectTransform).anchoredPosition = Vector2.zero;
				c.m_model = cell;
			}
			Transform desk = this.find<Transform>("Desk");
			razmetka_1_12.transform.localRotation = desk.parent.localRotation;
			razmetka_13_24.transform.localRotation = desk.parent.localRotation;
			razmetka.transform.localRotation = desk.parent.localRotation;
			// For black, the bear-off cells go under the reversed "RevCell" placeholders, so they
			// keep their intended screen side on the rotated board.
			if (m_model.isBlack())
			{
				blackBearOffCell().transform.SetParent(find<RectTransform>("RevCell 25"), false);
				whiteBearOffCell().transform.SetParent(find<RectTransform>("RevCell 0"), false);
			}
			else
			{
				blackBearOffCell().transform.SetParent(find<RectTransform>("Cell 25"), false);
				whiteBearOffCell().transform.SetParent(find<RectTransform>("Cell 0"), false);
			}
			// The backdave object stays visible only for the "nardik" handle.
			if (m_game.m_adapterHelper.gameHandle() != "nardik")
               {
				nardiBackDavePrefab.gameObject.SetActive(false);
			}

			LGApplication.root().StartCoroutine(doLateUpdate());
		}

		protected override void onDestroy()
		{
			eventUnsignAll();
		}

		/// <summary>
		/// Waits until the end of the frame, after the cells are parented and laid out, then
		/// refreshes every cell view through the model's m_view link.
		/// </summary>
		private IEnumerator doLateUpdate()
		{
			yield return new WaitForEndOfFrame();
			foreach (VELDETOBoardCell cell in m_model.m_cells)
			{
				VELDETONardiCell c = cell as VELDETONardiCell;
				(c.m_view as EVRONIANardiCell).update();
			}
		}

		/// <summary>
		/// White shows the 13–24 markup and black shows the 1–12 markup; only one is active at a
		/// time.
		/// </summary>
		public override void showRazmetka()
		{
			if (m_model.isWhite())
			{
				razmetka_1_12.SetActive(false);
				razmetka_13_24.SetActive(true);
			}
			else
			{
				razmetka_1_12.SetActive(true);
				razmetka_13_24.SetActive(false);
			}
		}

		/// <summary>
		/// Before a rotation, the markup is moved under the game object so the board's turn does
		/// not carry it along. Nothing happens until the cells exist.
		/// </summary>
		private void doOnRotateBegin(EVRONIAObject v)
		{
			if (this.m_game == null)
				return;
			if (blackBearOffCell() == null)
				return;
			razmetka_1_12.transform.SetParent(this.m_game.transform);
			razmetka_13_24.transform.SetParent(this.m_game.transform);
			razmetka.transform.SetParent(this.m_game.transform);
			
		}

		/// <summary>
		/// After a rotation, the markup returns under "Desk", takes the desk parent's rotation, and
		/// the bear-off cells are re-parented for the new side.
		/// </summary>
		private void doOnRotateEnd(EVRONIAObject v)
		{
			if (blackBearOffCell() == null)
				return;
			Transform desk = this.find<Transform>("Desk");
			razmetka_1_12.transform.SetParent(desk);
			razmetka_13_24.transform.SetParent(desk);
			razmetka.transform.SetParent(desk);
			razmetka_1_12.transform.localRotation = desk.parent.localRotation;
			razmetka_13_24.transform.localRotation = desk.parent.localRotation;
			razmetka.transform.localRotation = desk.parent.localRotation;
			if (m_model.isBlack())
			{
				blackBearOffCell().transform.SetParent(find<RectTransform>("RevCell 25"), false);
				whiteBearOffCell().transform.SetParent(find<RectTransform>("RevCell 0"), false);
			}
			else
			{
				blackBearOffCell().transform.SetParent(find<RectTransform>("Cell 25"), false);
				whiteBearOffCell().transform.SetParent(find<RectTransform>("Cell 0"), false);
			}
		}

		protected void onScreen(LGEvent e)
		{
			if (fitter != null)
			{
				// The integer ratio enables the fitter only from 2:1 upward: 2400x1080 gives 2 and
				// enables it, 1920x1080 gives 1 and disables it. When disabled, the offsets are
				// zeroed so the board stretches to its parent.
				if (Screen.width / Screen.height >= 2)
				{
					fitter.enabled = true;
				}
				else
				{
					fitter.enabled = false;
					(fitter.transform as RectTransform).offsetMin = Vector2.zero;
					(fitter.transform as RectTransform).offsetMax = Vector2.zero;
				}
			}
		}

		protected override void onFrame()
		{
			// Nothing to do when the orientation already matches the colour: rotated for black,
			// unrotated for white.
			if ((m_rotate && m_model.isBlack()) || (!m_rotate && m_model.isWhite()))
				return;
			if (m_rotate)
			{
				// A non-zero m_partiya rotates with an eased animation; otherwise the board snaps
				// to the angle at once.
				if ((m_model.m_model as VELDETONardi).m_partiya != 0)
					rotateTo(0, 1, 3, EVRONIATweenBase.Method.EaseInOut);
				else
					rotateTo(0);
				showRazmetka();
				m_rotate = false;
			}
			if (m_model.isBlack() && !m_rotate)
			{
				if ((m_model.m_model as VELDETONardi).m_partiya != 0)
					rotateTo(180, 1, 3, EVRONIATweenBase.Method.EaseInOut);
				else
					rotateTo(180);
				showRazmetka();
				m_rotate = true;
			}
		}

		/// <summary>
		/// Index 0 holds the white bear-off cell, 25 the black bear-off, 26 the white bar and 27
		/// the black bar.
		/// </summary>
		public EVRONIANardiCell whiteBearOffCell()
		{
			return m_cells[0] as EVRONIANardiCell;
		}

		public EVRONIANardiCell blackBearOffCell()
		{
			return m_cells[25] as EVRONIANardiCell;
		}

		public EVRONIANardiCell whiteBarCell()
		{
			return m_cells[26] as EVRONIANardiCell;
		}

		public EVRONIANardiCell blackBarCell()
		{
			return m_cells[27] as EVRONIANardiCell;
		}
	}
}
