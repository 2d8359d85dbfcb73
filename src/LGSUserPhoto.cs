/*
 * Shows a user's photo album as a grid with one cell per entry in the user's photo list, and lets
 * the local user add or delete photos. On scene creation it either builds cells from the existing
 * list or requests the list and rebuilds when the reply arrives. For each photo it asks storage
 * for photo info and counts the replies; once every photo has answered, it centres the first one.
 * Uploads and deletes both keep m_PhotoPlaces in step with the user's photo list, and
 * m_currentSelected indexes both.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Config;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common.Media;
using SELSALIO.Modules.Modal;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Photo;

public class LGSUserPhoto : EVRONIASceneBase
{
	[SerializeField]
	protected GridLayoutGroup Glg;

	[SerializeField]
	protected EVRONIAObject UserPhotoCellPrefab;

	[SerializeField]
	protected RectTransform UserPhotoCellPlace;

	/// <summary>
	/// Cells kept in the same order as m_user.m_photoList. An upload inserts at index 0 in both,
	/// and a delete removes the same index from both.
	/// </summary>
	protected List<EVRONIAUserPhotoCell> m_PhotoPlaces;

	protected VELDETOUser m_user;

	/// <summary>
	/// Index of the centred photo, which stays -1 until onCenterPhoto first runs.
	/// </summary>
	protected int m_currentSelected = -1;

	/// <summary>
	/// Number of photo-info replies received since the last updatePhotos.
	/// </summary>
	private int photocounter;

	public void take()
	{
		LGApplication.app().modalmanager().modalHideAll();
		LGApplication.app().gameCenter().m_skip = true;
	}

	public void add()
	{
		LGApplication.app().modalmanager().modalHideAll();
		// Both handlers are signed before uploadPhoto is called, and whichever one fires unsigns
		// both.
		eventSign("/event/user/camera/take", onImagePicked);
		eventSign("/event/user/camera/close", onImageNotPicked);
		LGApplication.app().gameCenter().m_skip = true;
		LGMedia.uploadPhoto("/event/user/camera/take", 0);
	}

	public void del()
	{
		// Does nothing unless a photo is centred (m_currentSelected starts at -1). An empty URL
		// sends nothing and leaves the modal open.
		if (m_currentSelected < 0 || m_currentSelected >= m_user.m_photoList.Count)
		{
			return;
		}
		string url = LGApplication.app().session().photoUrlDel(m_user.m_photoList[m_currentSelected].m_id + string.Empty);
		if (url != null && url.Length != 0)
		{
			// The reply is handled by onPhotoDel, which hides the wait indicator shown here.
			LGApplication.app().session().httpSend(url, onPhotoDel);
			LGApplication.app().modalmanager().modalHideAll();
			m_layout.waitShow("wait.Waiting");
		}
	}

	public void save()
	{
		LGApplication.app().modalmanager().modalHideAll();
		m_navigator.gotoScene("LGSNotAvailable");
	}

	private void onImagePicked(LGEvent e)
	{
		logMsg("<color=green><b>onImagePicked</b></color>");
		// A payload that is not a texture skips the upload but still unsigns the camera handlers.
		Texture2D picked = e.m_data as Texture2D;
		if (picked != null)
		{
			string url = LGApplication.app().session().photoUrlUpload();
			if (url == null || url.Length == 0)
			{
				return;
			}
			LGImage uploadImage = LGImage.imageEmpty();
			uploadImage.imageSet(picked);
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			// The upload result arrives in onPhotoUpload, which hides the wait modal shown above.
			uploadImage.toHttp(url, onPhotoUpload, false);
		}
		eventUnsign("/event/user/camera/take", onImagePicked);
		eventUnsign("/event/user/camera/close", onImageNotPicked);
	}

	private void onImageNotPicked(LGEvent e)
	{
		logMsg("<color=green><b>onImageNotPicked</b></color>");
		eventUnsign("/event/user/camera/take", onImagePicked);
		eventUnsign("/event/user/camera/close", onImageNotPicked);
	}

	public void onPhotoUpload(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(false);
		m_layout.waitHide();
		LGImage uploadedImage = e.m_data as LGImage;
		// Unsigned before the error check, so both success and failure stop listening for this
		// image.
		eventUnsign(uploadedImage.eventImageUploaded, onPhotoUpload);
		if (e.isError())
		{
			m_navigator.gotoScene("LGSError", LGError.errorUserPhotoUpload);
			return;
		}
		VELDETOUserPhoto photo = VELDETOUserPhoto.lgPhoto(uploadedImage.id(), uploadedImage.url());
		photo.m_storage = LGApplication.app().storage();
		photo.m_user = m_user;
		// The new photo goes to the front of the user's list. Its cell is therefore inserted at
		// index 0 and moved to the first sibling, so grid order matches list order.
		m_user.photoAdd(photo, 0);
		EVRONIAUserPhotoCell item = UserPhotoCellPrefab.instantiate<EVRONIAUserPhotoCell>(UserPhotoCellPlace);
		m_PhotoPlaces.Insert(0, item);
		m_PhotoPlaces[0].transform.SetAsFirstSibling();
		onCenterPhoto(0);
		(Glg.transform as RectTransform).position = new Vector3(0f, 0f, 0f);
	}

	public void onPhotoDel(LGEvent e)
	{
		m_layout.waitHide();
		if (!e.isError())
		{
			m_user.photoDel(m_currentSelected);
			// The cell is hidden first so it disappears at once. Removing it from the list keeps
			// the indexes aligned with the user's photo list.
			m_PhotoPlaces[m_currentSelected].gameObject.SetActive(value: false);
			UnityEngine.Object.Destroy(m_PhotoPlaces[m_currentSelected]);
			m_PhotoPlaces.RemoveAt(m_currentSelected);
			// Picks the photo to centre next. With three photos and index 2 deleted, 2 is no
			// longer below the new count of 2, so index 1 is centred. Deleting index 0 centres the
			// photo that moved into index 0, and deleting the only photo shows 0/0.
			if (m_currentSelected < m_PhotoPlaces.Count)
			{
				onCenterPhoto(m_currentSelected);
			}
			else if (m_PhotoPlaces.Count == 0)
			{
				setCaption(localizable("album.titleAlbum", "Photo ") + "0/0");
			}
			else
			{
				onCenterPhoto(m_currentSelected - 1);
			}
		}
	}

	public void onCenterPhoto(int index)
	{
		// Bounded by m_photoCount, which updatePhotos and OnLGSceneCreate set from the list count.
		if (index < m_user.m_photoCount)
		{
			m_currentSelected = index;
			EVRONIAUserPhotoCell cell = m_PhotoPlaces[index];
			cell.setLabel(m_user.m_photoList[index].m_title);
			cell.DownloadImageFromHttp(m_user.m_photoList[index].m_url);
			// The caption counts from 1, so index 1 of five photos shows 2/5 after the album
			// title.
			setCaption(localizable("album.titleAlbum", "Photo ") + (index + 1) + "/" + m_user.m_photoList.Count);
		}
	}

	public void onScrollValueChanged(Vector2 vec)
	{
	}

	public void onCenter(GameObject cenObj)
	{
	}

	/// <summary>
	/// Runs once all photo info has arrived, or straight away for an empty list. It centres the
	/// first photo and clears the wait indicator.
	/// </summary>
	protected void onReady()
	{
		if (m_user.m_photoList.Count > 0)
		{
			onCenterPhoto(0);
		}
		m_layout.waitHide();
	}

	public void onPhotoInfo(LGEvent e)
	{
		VELDETOUserPhoto photo = e.m_data as VELDETOUserPhoto;
		photocounter++;
		// With three photos, the third reply calls onReady.
		if (photocounter >= m_user.m_photoList.Count)
		{
			onReady();
			eventUnsign(photo.eventInfoName(), onPhotoInfo);
		}
	}

	public void updatePhotos(bool clear)
	{
		m_user.m_photoCount = m_user.m_photoList.Count;
		if (clear)
		{
			foreach (EVRONIAUserPhotoCell photoPlace in m_PhotoPlaces)
			{
				UnityEngine.Object.Destroy(photoPlace.gameObject);
			}
			m_PhotoPlaces.Clear();
		}
		for (int i = 0; i < m_user.m_photoList.Count; i++)
		{
			VELDETOUserPhoto photo = m_user.m_photoList[i];
			EVRONIAUserPhotoCell item = UserPhotoCellPrefab.instantiate<EVRONIAUserPhotoCell>(UserPhotoCellPlace);
			m_PhotoPlaces.Add(item);
			// Each photo's info event is signed before its request is sent, so onPhotoInfo can
			// count every reply.
			eventSign(photo.eventInfoName(), onPhotoInfo);
			LGApplication.app().storage().userPhotoInfo(photo.m_id);
		}
		photocounter = 0;
		// An empty list gets no info replies, so onReady is called directly.
		if (m_user.m_photoList.Count == 0)
		{
			onReady();
		}
	}

	public void onPhotoList(LGEvent e)
	{
		if (!e.isError())
		{
			updatePhotos(clear: true);
		}
	}

	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
		m_user = (m_context as VELDETOUser);
		m_user.m_photoCount = m_user.m_photoList.Count;
		// The first caption reads 1/N when there are photos and 0/0 when the list is empty.
		int current = (m_user.m_photoList.Count > 0) ? 1 : 0;
		setCaption(localizable("album.titleAlbum", "Photo ") + current + "/" + m_user.m_photoList.Count);
		eventSign(LGNavigatorBase.eventNavbar, onNavbar);
		// Only the local user gets the option button that opens the add and delete picker.
		if (m_user == VELDETOUser.lgMe())
		{
			showOptionButton();
		}
		else
		{
			hideOptionButton();
		}
		// Created before either branch, so updatePhotos always has a list to fill.
		m_PhotoPlaces = new List<EVRONIAUserPhotoCell>();
		eventSign(m_user.eventPhotoList, onPhotoList);
		// When the isValid check passes, the existing list is used. Otherwise the list is
		// requested, and onPhotoList rebuilds once it arrives.
		if (m_user.isValid(33))
		{
			updatePhotos(clear: false);
			return;
		}
		m_layout.waitShow("wait.Waiting");
		LGApplication.app().storage().userPhotoList(m_user.m_id);
	}

	protected override void OnLGSceneDestroy()
	{
	}

	protected void onNavbar(LGEvent e)
	{
		// Navbar actions apply only to the local user's album, and albumDownload has no action.
		if (m_user != null && m_user.isMe())
		{
			switch (e.m_data as string)
			{
			case "albumAdd":
				add();
				break;
			case "albumDel":
				del();
				break;
			case "albumDownload":
				break;
			}
		}
	}

	protected override void onNavbarOption1ButtonPress()
	{
		// The picker's four buttons call take, add, del and save in that order.
		EVRONIAPicker4Buttons picker = EVRONIAModalManager.Button4PickerShow(take, add, del, save);
		picker.setButton1Label(localizable("profile.profile_album_add", "take photo"));
		picker.setButton2Label(localizable("profile.profile_album_take", "select from album"));
		picker.setButton3Label(localizable("profile.profile_album_del", "select from album"));
		picker.setButton4Label(localizable("profile.profile_album_save", "select from album"));
	}

	private Texture2D scaleImage(Texture2D image)
	{
		int width = 240;
		int height = 240;
		Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, mipmap: false);
		if (image.width > image.height)
		{
			width *= image.width * image.width / (image.height * image.height);
		}
		float ratio = image.width / (float)image.height;
		width = ((ratio >= 1f) ? width : Mathf.FloorToInt(height * ratio));
		height = ((ratio < 1f) ? height : Mathf.FloorToInt(height * ratio));
		width *= 2;
		height *= 2;
		Color[] pixels = new Color[width * height];
		int index = 0;
		float stepX = 1f / width;
		float stepY = 1f / height;
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				pixels[index] = image.GetPixelBilinear(j * stepX, i * stepY);
				index++;
			}
		}
		result.SetPixels(pixels);
		result.Apply();
		return result;
	}
}
