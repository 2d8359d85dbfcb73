using SELSALIO.Models;
using UnityEngine;

/// <summary>
/// Slot of one contact in the contacts list: the user cell, an unread marker and a selection
/// highlight. Removed contacts fade out before the slot is destroyed.
/// </summary>
public class EVRONIAContactsUserCellHolder : EVRONIAScrollCellHolder
{
	public EVRONIAUser.OnUserButtonLongPressDelegate onLongCellTouch;
	public EVRONIAUser.OnUserButtonShortPressDelegate onShortCellTouch;

	[SerializeField]
	protected GameObject m_notification;
	[SerializeField]
	protected GameObject m_highlightSelection;
	[SerializeField]
	protected float m_destroyTime = 0.3f;

	protected bool m_destroying;

	/// <summary>
	/// The cell's presses go through this holder, so handlers assigned after setItem still apply.
	/// </summary>
	protected override void onSetItem(object context)
	{
		base.onSetItem(context);
		EVRONIAUserCell cell = m_cell as EVRONIAUserCell;
		EVRONIAUser view = (cell != null && cell.UserView != null) ? cell.UserView : m_cell.GetComponent<EVRONIAUser>();
		if (view == null)
		{
			return;
		}
		view.setUserButtonShortPressDelegate(onShortTouch);
		view.setUserButtonLongPressDelegate(onLongTouch);
	}

	protected void onShortTouch(VELDETOUser user)
	{
		if (onShortCellTouch != null)
		{
			onShortCellTouch(user);
		}
	}

	protected void onLongTouch(VELDETOUser user)
	{
		if (onLongCellTouch != null)
		{
			onLongCellTouch(user);
		}
	}

	public void turnOnNotification()
	{
		if (m_notification != null)
		{
			m_notification.SetActive(true);
		}
	}

	public void turnOffNotification()
	{
		if (m_notification != null)
		{
			m_notification.SetActive(false);
		}
	}

	public void turnOnHighlightSelection()
	{
		if (m_highlightSelection != null)
		{
			m_highlightSelection.SetActive(true);
		}
	}

	public void turnOffHighlightSelection()
	{
		if (m_highlightSelection != null)
		{
			m_highlightSelection.SetActive(false);
		}
	}

	/// <summary>
	/// Fades the slot out and destroys it at the end of the fade. An inactive slot cannot run the
	/// fade and is destroyed at once.
	/// </summary>
	public void DestroyAnimated()
	{
		if (m_destroying)
		{
			return;
		}
		m_destroying = true;
		onShortCellTouch = null;
		onLongCellTouch = null;
		if (!gameObject.activeInHierarchy || m_destroyTime <= 0f)
		{
			Destroy(gameObject);
			return;
		}
		onAlphaEnd = onFadeOutEnd;
		alphaTo(0f, m_destroyTime, 0f);
	}

	protected void onFadeOutEnd(MonoBehaviour ob = null)
	{
		Destroy(gameObject);
	}
}
