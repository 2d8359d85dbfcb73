/*
 * Binds leaderboard rooms to EVRONIATopCell instances inside a scroll list and keeps each entry's
 * highlight state. The state lives in the holder, so it can be reapplied whenever a cell is bound
 * to it.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIATopCellHolder : EVRONIAScrollCellHolder {
	public EVRONIATopCell.OnButtonPressDelegate OnButtonPress;
	/// <summary>
	/// Remembered so that onSetItem can restore the highlight even when no cell existed at the time
	/// of the call.
	/// </summary>
	protected bool needTurnOnHighlightSelection = false;

	public void turnOffHighlight () {
		this.needTurnOnHighlightSelection = false;
		// Without a bound cell only the flag changes; the next onSetItem applies it.
		if (this.m_cell != null) {
			(this.m_cell as EVRONIATopCell).turnOffHighlight ();
		}
	}

	public void turnOnHighlight () {
		this.needTurnOnHighlightSelection = true;
		if (this.m_cell != null) {
			(this.m_cell as EVRONIATopCell).turnOnHighlight ();
		}
	}

	protected override void onSetItem (System.Object context) {
		base.onSetItem (context);
		EVRONIATopCell cell = this.m_cell as EVRONIATopCell;
		// The room is assigned before update, because update reads it.
		cell.m_room = context as VELDETORoom;
		cell.update ();
		// The press handler is copied on each bind, so it goes to the cell currently bound.
		cell.OnButtonPress = this.OnButtonPress;
		if (this.needTurnOnHighlightSelection) {
			(this.m_cell as EVRONIATopCell).turnOnHighlight ();
		} else {
			(this.m_cell as EVRONIATopCell).turnOffHighlight ();
		}
	}
}
