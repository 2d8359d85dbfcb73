/*
 * Avatar image that can carry a button. Awake hides the loader, and retire clears the image before
 * the base retire runs. A touch on the button is passed to onAvatarButtonTouch when a handler is
 * set.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAAvatar : EVRONIAImage
{
	public delegate void OnButtonTouchDelegate();

	public OnButtonTouchDelegate onAvatarButtonTouch;

	[SerializeField]
	protected Button m_button;
	[SerializeField]
	protected Image m_buttonImage;

	protected EVRONIAAvatar()
	{
	}
	
	protected override void onAwake()
	{
		base.onAwake();
		
		m_loader.hide();
	}
	
	protected override void onRetire()
	{
		setImage(null);
		base.onRetire();
	}
	
	public void onButtonTouch()
	{
		if (onAvatarButtonTouch != null)
			onAvatarButtonTouch();
	}
	
	public void setButtonSprites(Sprite NormalSpriteName, Sprite hoverSpriteName, Sprite pressedSpriteName, Sprite disabledSpriteName)
	{
		if(m_button != null && m_buttonImage != null)
		{
			// The normal sprite goes on the button's Image. The other three states go into a new
			// SpriteState, which replaces any state set before.
			m_buttonImage.sprite = NormalSpriteName;
			SpriteState sState = new SpriteState();
			sState.highlightedSprite = hoverSpriteName;
			sState.pressedSprite = pressedSpriteName;
			sState.disabledSprite = disabledSpriteName;
			m_button.spriteState = sState;
		}
	}
	
	public void showButton(bool buttonActive)
    {
		if (m_button)
        {
            m_button.gameObject.SetActive(buttonActive);
        }
    }
}
