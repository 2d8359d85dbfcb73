/*
 * Shows one chess piece on the board, with a skin state for each colour, figure and selection
 * flag, and handles touch selection. A static field holds the selected piece and is shared by
 * every instance, so there is at most one selected piece and tapping another piece moves the
 * selection to it. Moves are shown through the board model: stepNextShashka computes the move path
 * and dropPath clears it. The step callbacks mark the path on the cell view and play the move
 * sound. Hit testing uses a box half the size of the RectTransform around the local origin, and it
 * shrinks to zero while the piece is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shahmati
{
	public class EVRONIAShahmatiShahmata : EVRONIAShashka
	{
		protected static EVRONIAShahmatiShahmata selectedShahmata = null;
		// public
		// properties
		public Image m_over;

		// protected

		//// actions
		protected override void onStart()
		{
			// States and skins are made for every figure name in the board's list; adding a figure
			// needs only a new name and matching skin assets. The plain skin is also added to the
			// "_select" state, and then the "_select" skin is added to it.
			base.onStart();
			m_name = "shahmata";
			stateAdd("empty");
			foreach (string figureName in (m_model.m_board as VELDETOShahmatiBoard).m_figuresNames) {
				stateAdd("state_white_" + figureName);
				stateAdd("state_white_" + figureName + "_select");

				stateAdd("state_black_" + figureName);
				stateAdd("state_black_" + figureName + "_select");
			}

			foreach (string figureName in (m_model.m_board as VELDETOShahmatiBoard).m_figuresNames) {
				skinFind("skin_white_" + figureName, "skin_white_" + figureName);
				skinFind("skin_white_" + figureName + "_select", "skin_white_" + figureName + "_select");

				skinFind("skin_black_" + figureName, "skin_black_" + figureName);
				skinFind("skin_black_" + figureName + "_select", "skin_black_" + figureName + "_select");
			}

			foreach (string figureName in (m_model.m_board as VELDETOShahmatiBoard).m_figuresNames) {
				skinAdd("skin_white_" + figureName, "state_white_" + figureName);
				skinAdd("skin_black_" + figureName, "state_black_" + figureName);

				skinAdd("skin_white_" + figureName, "state_white_" + figureName + "_select");
				skinAdd("skin_black_" + figureName, "state_black_" + figureName + "_select");

				skinAdd("skin_white_" + figureName + "_select", "state_white_" + figureName + "_select");
				skinAdd("skin_black_" + figureName + "_select", "state_black_" + figureName + "_select");
			}

			m_over.gameObject.SetActive(false);
			onFrame();
		}

		protected override void onFrame()
		{
			if (m_model != null) {
				if (m_model.isEmpty()) {
					stateChange("empty");
				} else {
					string stateName = "";
					if (m_model.isWhite()) {
						stateName = "state_white_";
					} else if (m_model.isBlack()) {
						stateName = "state_black_";
					}

					// A piece that is neither white nor black keeps its current state.
					if (stateName != "") {
						// m_id is a 1-based index into m_figuresNames: id 1 uses the first name.
						// The state name is then, for example, "state_white_" plus that name, with
						// "_select" added while the piece is selected.
						stateName += (m_model.m_board as VELDETOShahmatiBoard).m_figuresNames[m_model.m_id - 1];
						if (m_model.m_select) {
							stateName += "_select";
						}

						stateChange(stateName);
					}
				}
			} else {
				stateChange("empty");
			}
		}

		protected override void onTouch()
		{
			logMsg("<color=red><b>TOUCH!!!!!!</b></color>");
			logMsg("<color=#000><b>ELEM " + stateCurrent() + "</b></color>");
			if (stateCurrent() == "empty") {
				logMsg("<color=red><b>TOUCH EMPTY!!!!!! doOnRotateEnd</b></color>");
				return;
			} else {
				// Nothing selected: tapping a plain piece computes its path, makes it the selected
				// piece and refreshes which pieces are active. Tapping a piece already in a select
				// state only clears the path.
				if(selectedShahmata == null) {
					logMsg("<color=red><b>TOUCH NOT EMPTY!!!!!!</b></color>");
					foreach (string figureName in (m_model.m_board as VELDETOShahmatiBoard).m_figuresNames) {
						if (stateCurrent() == "state_white_" + figureName) {
							m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
							selectedShahmata = this;
							m_model.m_board.activateShashkas();
						} else if (stateCurrent() == "state_white_" + figureName + "_select") {
							m_model.m_board.dropPath();
							selectedShahmata = null;
							logMsg("<color=red><b>ERROR Unselect non exist shahmata</b></color>");

						} else if (stateCurrent() == "state_black_" + figureName) {
							m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
							selectedShahmata = this;
							m_model.m_board.activateShashkas();
						} else if (stateCurrent() == "state_black_" + figureName + "_select") {
							m_model.m_board.dropPath();
							selectedShahmata = null;
							logMsg("<color=red><b>ERROR Unselect non exist shahmata</b></color>");
						}
					}
				} else {
					// Another piece is selected, so its path is dropped first and then this piece
					// is selected. Tapping a piece in a select state clears the path and the
					// selection.
					foreach (string figureName in (m_model.m_board as VELDETOShahmatiBoard).m_figuresNames) {
						if (stateCurrent() == "state_white_" + figureName) {
							m_model.m_board.dropPath();

							selectedShahmata = this;
							m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
							m_model.m_board.activateShashkas();
						} else if (stateCurrent() == "state_white_" + figureName + "_select") {
							m_model.m_board.dropPath();
							selectedShahmata = null;

						} else if (stateCurrent() == "state_black_" + figureName) {
							m_model.m_board.dropPath();

							selectedShahmata = this;
							m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
							m_model.m_board.activateShashkas();
						} else if (stateCurrent() == "state_black_" + figureName + "_select") {
							m_model.m_board.dropPath();
							selectedShahmata = null;
						}
					}
				}
			}
		}

		public override void onStepBegin()
		{
			(m_model.m_cell.m_view as EVRONIAShahmatiCell).setPathBegin();
		}

		public override void onStepGo()
		{
			app().sounds().playFigureMove(.5f, 1);
		}

		public override void onStepEnd()
		{
			(m_model.m_cell.m_view as EVRONIAShahmatiCell).setPathEnd();
		}

		/// <summary>
		/// The touch point is scaled by app().scale() and moved into local space. It hits when it
		/// lies within half the width and half the height on each side of the local origin: a
		/// 100x80 rect accepts x in [-50, 50] and y in [-40, 40]. hitTestAux uses the same test.
		/// </summary>
		public override bool hitTest(Vector3 pos)
		{
			if (GetComponent<RectTransform>() == null) {
				return false;
			}

			Vector3 pos2 = transform.worldToLocalMatrix.MultiplyPoint(pos * app().scale());

			Rect r = touchRect();
			float touchRectWidth = r.width;
			float touchRectHeight = r.height;
			pos2.x = pos2.x + r.xMin;
			pos2.y = pos2.y + r.yMin;
			if (pos2.x >= -touchRectWidth && pos2.x <= touchRectWidth
				&& pos2.y >= -touchRectHeight && pos2.y <= touchRectHeight)
			{
				return true;
			}

			return false;
		}

		public override bool hitTestAux(Vector3 pos)
		{
			if (GetComponent<RectTransform>() == null) {
				return false;
			}

			Vector3 pos2 = transform.worldToLocalMatrix.MultiplyPoint(pos * app().scale());

			Rect r = touchRect();
			float touchRectWidth = r.width;
			float touchRectHeight = r.height;
			pos2.x = pos2.x + r.xMin;
			pos2.y = pos2.y + r.yMin;
			if (pos2.x >= -touchRectWidth && pos2.x <= touchRectWidth
				&& pos2.y >= -touchRectHeight && pos2.y <= touchRectHeight)
			{
				return true;
			}

			return false;
		}


		// private
		private Rect touchRect()
		{
			if (!m_model.m_active) {
				return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
			}

			RectTransform rt = GetComponent<RectTransform>();
			return new Rect(0.0f, 0.0f, rt.rect.width / 2.0f, rt.rect.height / 2.0f);
		}

		//// helpers

		public void pointerEnter()
		{
			// The hover overlay is shown only for active pieces, and it is always hidden on exit.
			if (m_model.m_active) {
				m_over.gameObject.SetActive(true);
			}
		}

		public void pointerExit()
		{
			m_over.gameObject.SetActive(false);
		}

		/// <summary>
		/// Pointer events are passed on to the owner, which handles dragging and input for the
		/// whole board.
		/// </summary>
		public void onPointerUp(UnityEngine.EventSystems.BaseEventData bed)
		{
			m_owner.onPointerUp(bed);
		}

		public void onPointerDown(UnityEngine.EventSystems.BaseEventData bed)
		{
			m_owner.onPointerDown(bed);
		}

		public void onPointerCancel(UnityEngine.EventSystems.BaseEventData bed)
		{
			m_owner.onPointerCancel(bed);
		}

		public void onPointerMove(UnityEngine.EventSystems.BaseEventData bed)
		{
			m_owner.onPointerMove(bed);
		}
	}
}
