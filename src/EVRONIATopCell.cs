/*
 * Shows one leaderboard entry in a scrolling list: a localized caption, a small game icon and a
 * highlight state, and passes taps to whoever set OnButtonPress. update reads m_room, so the room
 * must be assigned first, and the holder does this on every bind. download is a separate path that
 * fetches an image over HTTP from a Resources/img folder and, once it loads, replaces the icon
 * sprite.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Config;
using SELSALIO.Modules.Prefab;
using SELSALIO.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scroll-list cell for one leaderboard. EVRONIATopCellHolder sets m_room before it calls update().
/// </summary>
public class EVRONIATopCell : EVRONIAScrollCell {
	[SerializeField]
	protected Button button;
	[SerializeField]
	protected Image buttonIcon;
	[SerializeField]
	protected Text CaptionText;
	[SerializeField]
	protected GameObject Panel;
	[SerializeField]
	protected GameObject HighlightSelection;

	/// <summary>
	/// Receives the pressed cell so one handler can serve every cell and read its m_room.
	/// </summary>
	public delegate void OnButtonPressDelegate (EVRONIATopCell cell);
	public OnButtonPressDelegate OnButtonPress;

	public VELDETORoom m_room;

	public void update () {
		// The two combined leaderboards get fixed localization keys. Any other handle uses "top."
		// plus the handle as its key and falls back to the room name.
		if (this.m_room.m_handle.Equals ("top_100")) {
			this.CaptionText.text = this.localizable ("top.top100", "Top 100");
		} else if (this.m_room.m_handle.Equals ("top_rich")) {
			this.CaptionText.text = this.localizable ("top.rich", "Richest");
		} else {
			this.CaptionText.text = this.localizable ("top." + this.m_room.m_handle, this.m_room.m_name);
		}

		Sprite sprite = null;
		// A positive game id picks the sprite by id, so id 7 looks up "ui_game_icon_small_7".
		// Otherwise the handle itself is used as the suffix.
		if (LGConfig.gameId(this.m_room.m_handle) > 0) {
			var parts = this.m_room.m_icon.Split('/');
			string fileName = parts[parts.Length - 1];
			var nameParts = fileName.Split('.');
			sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + LGConfig.gameId(this.m_room.m_handle));
		} else {
			sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + this.m_room.m_handle);
		}
		// With no sprite the icon is hidden; a reused cell that gets a sprite shows it again.
		if (sprite != null) {
			this.buttonIcon.overrideSprite = sprite;
			this.buttonIcon.gameObject.SetActive(true);
		} else {
			this.buttonIcon.gameObject.SetActive(false);
		}
	}

	public void download (string img) {
		// Keeps the app URL up to, but not including, its last slash, so "a/b/index.html" becomes
		// "a/b". With no slash, LastIndexOf returns -1, Math.Max clamps it to 0 and the base is
		// empty.
		string download = Application.absoluteURL.Substring (0, Math.Max (0, Application.absoluteURL.LastIndexOf ("/")));
		if (LGApplication.app ().isWeb ()) {
			// On the web, a non-empty LGWebBridge target path replaces the URL-derived base.
			if (LGWebBridge.m_targetPath.Length > 0) {
				download = LGWebBridge.m_targetPath + "Resources/img/" + img;
			} else {
				download = download + "/Resources/img/" + img;
			}
		} else {
			download = download + "/Resources/img/" + img;
		}
		LGImage image = new LGImage ();
		image.fromHttp (download, new Action<LGEvent> (this.onImageDownload));
	}

	private void onImageDownload (LGEvent e) {
		// A failed download returns early and leaves the current icon in place.
		if (e.m_error != LGError.errorNone) {
			return;
		}
		LGImage image = e.m_data as LGImage;
		// The sprite covers the whole downloaded texture and is pivoted at its centre.
		Sprite sprite = Sprite.Create(image.image(), 
			new Rect(0.0f, 0.0f, image.image().width, image.image().height), new Vector2(0.5f, 0.5f));
		this.buttonIcon.overrideSprite = sprite;
	}

	public void onButtonPress() {

		if (this.OnButtonPress != null) {
			this.OnButtonPress(this);
		}
	}

	public void turnOnHighlight () {
		HighlightSelection.SetActive(true);
		// HighlightSelection is required, but Panel is optional. The two are always toggled to
		// opposite states.
		if (Panel != null) {
			Panel.SetActive (false);
		}
	}

	public void turnOffHighlight () {
		HighlightSelection.SetActive(false);
		if (Panel != null) {
			Panel.SetActive (true);
		}
	}
}
