/*
 * Shows one player row in a leaderboard: the place, the rate and the user view. Every frame it
 * recolours the nickname and the place from the current user's state. setUser must be called to
 * store the user, and until it is, Update does nothing.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIATopUserCell : EVRONIAUserCell {
	[SerializeField]
	protected Text m_topPlace;
	[SerializeField]
	protected Text m_rate;
	/// <summary>
	/// Kept so that Update can recolour the row every frame as the user's online status changes.
	/// </summary>
	private VELDETOTopUser m_user;

	public void setUser(VELDETOTopUser muser) {
		m_user = muser;
		UserView.setUser(muser.m_user, false);
	}

	public void setUserButtonShortPressDelegate(EVRONIAUser.OnUserButtonShortPressDelegate onShortCellTouch) {
		UserView.setUserButtonShortPressDelegate(onShortCellTouch);
	}

	public void setUserButtonLongPressDelegate(EVRONIAUser.OnUserButtonLongPressDelegate onLongCellTouch) {
		UserView.setUserButtonLongPressDelegate(onLongCellTouch);
	}

	private void Update() {
		if (UserView == null || m_user == null || m_user.m_user == null) {
			return;
		}
		// The current player is shown in gold (206,177,81). Other players are opaque white when
		// online and half-transparent white when offline.
		UserView.nick.color = m_user.m_user.isMe() ? new Color(206.0f / 255.0f, 177.0f / 255.0f, 81.0f / 255.0f) : (m_user.m_user.m_online ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(1.0f, 1.0f, 1.0f, 0.5f));
		m_topPlace.color = m_user.m_user.isMe() ? new Color(206.0f/255.0f, 177.0f/255.0f, 81.0f/255.0f): (m_user.m_user.m_online ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color (1.0f, 1.0f, 1.0f, 0.5f));
	}

	public override void setItem (object context) {
		if ((context as VELDETOTopUser).m_top.name().Equals("top_100")) {
			// The rate is multiplied by 100 and floored before formatting, so 2.5 becomes 250 and
			// -0.015 becomes -2.
			m_rate.text = LGCommon.moneyFormatted2((long)Math.Floor((context as VELDETOTopUser).m_rate * 100));
		} else if ((context as VELDETOTopUser).m_top.name().Equals("top_rich")) {
			m_rate.text = LGCommon.moneyFormatted2((long)Math.Floor((context as VELDETOTopUser).m_rate * 100));
		} else {
			m_rate.text = LGCommon.moneyFormatted2((long)Math.Floor((context as VELDETOTopUser).m_rate * 100));
		}

		// A place of 0 is shown as "-"; any other place shows as the number followed by a dot, so
		// 3 becomes "3.".
		m_topPlace.text = (context as VELDETOTopUser).m_place == 0 ? "-" : (context as VELDETOTopUser).m_place.ToString() + ".";
	}
}
