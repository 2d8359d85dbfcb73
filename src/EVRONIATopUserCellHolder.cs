using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using System;

public class EVRONIATopUserCellHolder : EVRONIAScrollCellHolder {

	public EVRONIAUser.OnUserButtonLongPressDelegate onLongCellTouch;
	public EVRONIAUser.OnUserButtonShortPressDelegate onShortCellTouch;
	public int m_gameId;

	/// <summary>
	/// The game id is copied to EVRONIAUser before setUser. The handlers are set again on every bind
	/// because cells are reused.
	/// </summary>
	protected override void onSetItem (System.Object context) {
		base.onSetItem (context);
		this.m_cell.GetComponent<EVRONIAUser>().m_gameId = m_gameId;
		(this.m_cell as EVRONIATopUserCell).setUser(context as VELDETOTopUser);
		(this.m_cell as EVRONIATopUserCell).setUserButtonShortPressDelegate(this.onShortCellTouch);
		(this.m_cell as EVRONIATopUserCell).setUserButtonLongPressDelegate(this.onLongCellTouch);
	}
}
