using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Avatar, nick and rating of one player, with a touch button that reports short and long presses
/// with the shown user (null for an empty seat).
/// </summary>
public class EVRONIAUser : EVRONIAObject
{
	public delegate void OnUserButtonShortPressDelegate(VELDETOUser user);
	public delegate void OnUserButtonLongPressDelegate(VELDETOUser user);

	public Text nick;

	/// <summary>
	/// Scene opened with the user when no press handler was set in its place.
	/// </summary>
	public EVRONIASceneBase m_userInfoScreen;

	/// <summary>
	/// Game whose rating is shown; 0 hides the rating.
	/// </summary>
	[HideInInspector]
	public int m_gameId;

	protected EVRONIAAvatar m_avatar;
	[SerializeField]
	protected RectTransform m_avatarPlace;
	[SerializeField]
	protected EVRONIAObject m_avatarPrefab;

	protected EVRONIARating m_rating;
	[SerializeField]
	protected RectTransform m_ratingPlace;
	[SerializeField]
	protected EVRONIAObject m_ratingPrefab;

	[SerializeField]
	protected EVRONIAButtonLongShort m_button;

	protected VELDETOUser m_user;
	protected OnUserButtonShortPressDelegate m_shortPress;
	protected OnUserButtonLongPressDelegate m_longPress;

	protected override void onAwake()
	{
		base.onAwake();
		if (m_avatar == null && m_avatarPlace != null && m_avatarPrefab != null)
		{
			GameObject avatar = m_avatarPrefab.instantiate();
			avatar.transform.SetParent(m_avatarPlace, false);
			m_avatar = avatar.GetComponent<EVRONIAAvatar>();
		}
		if (m_rating == null && m_ratingPlace != null && m_ratingPrefab != null)
		{
			GameObject rating = m_ratingPrefab.instantiate();
			rating.transform.SetParent(m_ratingPlace, false);
			m_rating = rating.GetComponent<EVRONIARating>();
		}
		// A long/short button covers both presses; without it the avatar's own button gives the
		// short press, so one tap is never reported twice.
		if (m_button != null)
		{
			m_button.onClick.AddListener(onShortPress);
			m_button.onLongPress.AddListener(onLongPress);
		}
		else if (m_avatar != null)
		{
			m_avatar.onAvatarButtonTouch = onShortPress;
		}
		reset();
	}

	protected override void onRetire()
	{
		userUnsign();
		m_user = null;
		m_shortPress = null;
		m_longPress = null;
		base.onRetire();
	}

	/// <summary>
	/// Back to an empty view whose presses open the user info scene.
	/// </summary>
	public void reset()
	{
		m_shortPress = onUserInfo;
		m_longPress = onUserInfo;
		fill(null);
	}

	/// <summary>
	/// Shows the user, or clears the view for null. showButton shows the touch button over the
	/// avatar (seats), which lists leave hidden.
	/// </summary>
	public void setUser(VELDETOUser user, bool showButton = false)
	{
		if (m_avatar != null)
		{
			m_avatar.showButton(showButton);
		}
		if (m_user != user)
		{
			userUnsign();
			m_user = user;
			if (m_user != null)
			{
				eventSign(m_user.eventUpdate, onUserUpdate);
			}
		}
		fill(m_user);
		if (m_user == null)
		{
			return;
		}
		// A user known only by id gets its short profile; onUserUpdate fills the view then.
		if (m_user.m_nick == null || m_user.m_nick.Length < 1)
		{
			m_user.queryShort();
		}
		avatarShow();
	}

	public void setUserButtonShortPressDelegate(OnUserButtonShortPressDelegate d)
	{
		m_shortPress = d;
	}

	public void setUserButtonLongPressDelegate(OnUserButtonLongPressDelegate d)
	{
		m_longPress = d;
	}

	public void setTouchButtonSprites(Sprite normal, Sprite hover, Sprite pressed, Sprite disabled)
	{
		if (m_avatar != null)
		{
			m_avatar.setButtonSprites(normal, hover, pressed, disabled);
			return;
		}
		if (m_button != null && m_button.image != null)
		{
			m_button.image.sprite = normal;
			SpriteState state = new SpriteState();
			state.highlightedSprite = hover;
			state.pressedSprite = pressed;
			state.disabledSprite = disabled;
			m_button.spriteState = state;
		}
	}

	/// <summary>
	/// Moves the nick to the given label; null leaves the nick to whoever owns the view.
	/// </summary>
	public void linkNick(Text label)
	{
		nick = label;
		fill(m_user);
	}

	public void onShortPress()
	{
		if (m_shortPress != null)
		{
			m_shortPress(m_user);
		}
	}

	public void onLongPress()
	{
		if (m_longPress != null)
		{
			m_longPress(m_user);
		}
	}

	protected void onUserInfo(VELDETOUser user)
	{
		if (user == null || m_userInfoScreen == null)
		{
			return;
		}
		LGApplication.app().navigator().gotoScene(m_userInfoScreen, user);
	}

	protected void fill(VELDETOUser user)
	{
		if (nick != null)
		{
			nick.text = (user != null && user.m_nick != null) ? user.m_nick : "";
		}
		if (m_rating != null)
		{
			if (user != null && m_gameId > 0)
			{
				m_rating.show();
				m_rating.setRating(user.rateStar(m_gameId), user.rate(m_gameId), -1);
			}
			else
			{
				m_rating.hide();
			}
		}
		if (user == null && m_avatar != null)
		{
			m_avatar.setImage(null);
		}
	}

	/// <summary>
	/// A cached avatar is shown at once; otherwise it is downloaded and onAvatarDownload shows it.
	/// </summary>
	protected void avatarShow()
	{
		if (m_avatar == null)
		{
			return;
		}
		if (m_user.m_avatarImage != null)
		{
			m_avatar.setImage(m_user.m_avatarImage.image());
			return;
		}
		// Unsigned first, so binding the same user again keeps one subscription.
		eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
		eventSign(m_user.eventAvatarDownloaded, onAvatarDownload);
		m_avatar.showIndicator();
		m_user.avatarDownload();
	}

	protected void onAvatarDownload(LGEvent e)
	{
		if (m_user == null)
		{
			return;
		}
		eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
		if (m_avatar == null)
		{
			return;
		}
		m_avatar.setImage((!e.isError() && m_user.m_avatarImage != null) ? m_user.m_avatarImage.image() : null);
	}

	protected void onUserUpdate(LGEvent e)
	{
		if (e.isError() || m_user == null)
		{
			return;
		}
		fill(m_user);
	}

	protected void userUnsign()
	{
		if (m_user != null)
		{
			eventUnsign(m_user.eventUpdate, onUserUpdate);
			eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
		}
	}
}
