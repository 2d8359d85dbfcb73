/*
 * A grid of gift cells for one user, sized to a fixed number of columns. setUser moves the
 * subscription from the previous user's gift-list event to the new user's. It then builds the
 * cells at once or, if the list is not loaded, shows the scene's wait indicator and requests it
 * from storage. onGiftList hides the waits and rebuilds the grid, or clears it on error. Gifts
 * from ignored senders get no cell, and showing the current user's own list calls receiveGifts.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;

using SELSALIO.Models;

using SELSALIO.Modules.Navigator;

public class EVRONIAUserGiftList : EVRONIAObject
{
	[SerializeField]
	protected RectTransform GiftsPlace;
	[SerializeField]
	protected Button GiftBuyButton;
	[SerializeField]
	protected Text GiftBuyButtonLabel;

	[SerializeField]
	protected EVRONIAObject UserGiftCellPrefab;

	[SerializeField]
	protected EVRONIAObject UserGiftCellHolderPrefab;

	protected VELDETOUser m_user;
	private EVRONIASceneBase m_scene;

	protected override void onStart()
	{
		base.onStart();

		if (GiftBuyButtonLabel != null)
		{
			GiftBuyButtonLabel.text = localizable("gifts.present", "Make a gift");
		}
		reloadData();
		GridLayoutGroup grid = GiftsPlace.GetComponent<GridLayoutGroup>();
		if (grid != null)
		{
			// Example: width 700 and padding 10 + 10 give 680; with 3 columns and spacing 20, 680
			// − 40 = 640, so each cell is about 213.3 wide.
			float width = GiftsPlace.rect.width - grid.padding.left - grid.padding.right;
			// A width under 1 means the layout has no size yet, so the prefab's cell size is kept.
			if (width < 1.0f)
			{
				Debug.Log("!!");
				return;
			}

			width -= grid.spacing.x * (grid.constraintCount - 1);
			float w = width / grid.constraintCount;
			float h = UserGiftCellHolderPrefab.GetComponent<LayoutElement>().preferredHeight;
			grid.cellSize = new Vector2(w, h);
		}

	}

	protected override void onRetire()
	{
		base.onRetire();
	}

	protected EVRONIAScrollCellHolder createGiftCell(VELDETOUserGift gift)
	{
		GameObject holder = UserGiftCellHolderPrefab.instantiate();

		holder.transform.SetParent(GiftsPlace, false);

		EVRONIAScrollCellHolder hold = holder.GetComponent<EVRONIAScrollCellHolder>();
		hold.Prefab = UserGiftCellPrefab;
		hold.setItem(gift);
		hold.setList(this);
		return hold;
	}

	protected void clearGiftsPlace()
	{
		// Removes children from the end but always leaves child 0. Each child is deactivated and
		// detached before Destroy, because Unity defers Destroy to the end of the frame; without
		// the detach, childCount would never drop and the loop would not end.
		while (GiftsPlace.childCount > 1)
		{
			Transform child = GiftsPlace.GetChild(GiftsPlace.childCount - 1);
			child.gameObject.SetActive(false);
			child.SetParent(null);
			Destroy(child.gameObject);
		}
	}

	protected void reloadData()
	{
		// Nothing is built before start; onStart calls reloadData itself.
		if (!isStarted())
		{
			return;
		}
		clearGiftsPlace();
		if (m_user == null)
		{
			return;
		}
		if (m_user.m_giftList == null)
		{
			return;
		}
		if (m_user.isMe())
		{
			LGApplication.app().contact().receiveGifts();
		}

		for (int i = 0; i < m_user.m_giftList.Count; i++)
		{
			// A gift gets a cell when it has no sender or the sender is not ignored.
			if ((m_user.m_giftList[i].m_userFrom == null) || (!m_user.m_giftList[i].m_userFrom.m_ignore))
			{
				createGiftCell(m_user.m_giftList[i]);
			}
		}
	}

	public void setUser(VELDETOUser user, EVRONIASceneBase scene)
	{
		clearGiftsPlace();
		if (m_user != null)
		{
			eventUnsign(m_user.eventGiftList, onGiftList);
		}
		m_user = user;
		m_scene = scene;
		if (m_user == null)
		{
			return;
		}
		eventSign(m_user.eventGiftList, onGiftList);
		// The list is not loaded yet, so cells are built later in onGiftList when the storage
		// reply arrives.
		if (m_user.m_giftList == null)
		{
			m_scene.m_layout.waitShow("wait.Waiting");
			LGApplication.app().storage().userGiftList(m_user.m_id);
			return;
		}
		reloadData();
	}

	public void onGiftList(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(false);
		if (m_scene != null)
		{
			m_scene.m_layout.waitHide();
		}
		// On error the grid is emptied, so stale cells from an earlier user are not left on
		// screen.
		if (e.isError())
		{
			clearGiftsPlace();
			return;
		}
		reloadData();
	}

	public void onGiftBuyPress()
	{
		LGApplication.app().navigator().gotoScene("LGSUserPresent", m_user);
	}

	public void giftDelete(VELDETOUserGift gift)
	{
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		gift.queryDelete();
	}
}
