/*
 * Wraps a Unity Slider as an on/off switch. Setting boolValue snaps the slider to 0 or 1 and swaps
 * the handle sprite. It also shows the on light, the off light, or the disabled background and
 * frame, depending on the value and on whether the slider is interactable. The pointer methods
 * decide the new state on release, either from how far the handle was dragged or as a tap that
 * toggles, and they show a highlight frame while pressed. onBoolValueChanged fires only when the
 * stored bool actually changes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class EVRONIASwitch : MonoBehaviour
{
	[Serializable]
	public class LGToggleSliderEvent : UnityEvent<Boolean>{}
	
	[SerializeField]
	public LGToggleSliderEvent onBoolValueChanged;
	
	[SerializeField]
	protected Slider m_slider = null;
	[SerializeField]
	protected Image m_handle = null;
	[SerializeField]
	protected Image m_lightOn = null;
	[SerializeField]
	protected Image m_lightOff = null;
	[SerializeField]
	protected Image m_highlightFrame = null; 
	[SerializeField]
	protected Image m_disableBG = null;
	[SerializeField]
	protected Image m_disableFrame = null;
	[SerializeField]
	protected Sprite m_handleOn;
	[SerializeField]
	protected Sprite m_handleOff;
	
	protected bool m_boolValue = false;
	public bool boolValue
	{
		get {return m_boolValue;}
		set 
		{
			// The event fires only on a real change, but every assignment below resets the slider
			// and refreshes the visuals even when the value is the same.
			if (m_boolValue != value)
			{
				m_boolValue = value;
				onBoolValueChanged.Invoke(value);	
			}
			m_slider.value = value ? 1 : 0;
			if (m_handle != null)
			{
				m_handle.overrideSprite = value ? m_handleOn : m_handleOff;
			}
			if (m_lightOn != null)
			{
				// The lights appear only while the slider is interactable. When it is not, both
				// lights hide and the disabled images show instead.
				m_lightOn.gameObject.SetActive(value && m_slider.interactable);
			}
			if (m_lightOff != null)
			{
				m_lightOff.gameObject.SetActive(!value && m_slider.interactable);
			}
			if (m_disableBG != null)
			{
				m_disableBG.gameObject.SetActive(!m_slider.interactable);
			}
			if (m_disableFrame != null)
			{
				m_disableFrame.gameObject.SetActive(!m_slider.interactable);
			}
		}
	}
		
	public float value
	{
		get {return m_slider.value;}
		set {m_slider.value = value;}
	}
	
	/// <summary>
	/// Changing interactability refreshes the same visuals for the current boolValue without firing
	/// onBoolValueChanged.
	/// </summary>
	public bool interactable
	{
		get {return m_slider.interactable;}
		set 
		{
			m_slider.interactable = value;
			if (m_handle != null)
			{
				m_handle.overrideSprite = boolValue ? m_handleOn : m_handleOff;
			}
			if (m_lightOn != null)
			{
				m_lightOn.gameObject.SetActive(boolValue && m_slider.interactable);
			}
			if (m_lightOff != null)
			{
				m_lightOff.gameObject.SetActive(!boolValue && m_slider.interactable);
			}
			if (m_disableBG != null)
			{
				m_disableBG.gameObject.SetActive(!m_slider.interactable);
			}
			if (m_disableFrame != null)
			{
				m_disableFrame.gameObject.SetActive(!m_slider.interactable);
			}
		}
	}

	public void onPointerUp(BaseEventData eventData)
	{
		if (m_slider.interactable)
		{
			// A release more than 10 pixels from the press point counts as a drag, and the slider
			// position decides the state. For example, a release at 0.7 snaps on, and one at 0.4
			// snaps off. Shorter moves count as a tap and flip the state.
			if (Vector2.Distance(((PointerEventData)eventData).pressPosition, ((PointerEventData)eventData).position) > 10)
			{
				if (value > 0.5)
				{
					boolValue = true;
					value = 1;
				}
				else
				{
					boolValue = false;
					value = 0;
				}
			}
			else
			{
				boolValue = !boolValue;
				value = boolValue ? 1f : 0f; 
			}
		}
		// The highlight is hidden on every release, even when the slider is not interactable.
		if (m_highlightFrame != null)
		{
			m_highlightFrame.gameObject.SetActive(false);
		}
	}
	
	public void onPointerDown(BaseEventData eventData)
	{
		if (m_highlightFrame != null)
		{
			m_highlightFrame.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Matches the visuals to the initial m_boolValue without changing the slider value or firing
	/// the event, and starts with the highlight hidden.
	/// </summary>
	void Awake()
	{
		if (m_handle != null)
		{
			m_handle.overrideSprite = boolValue ? m_handleOn : m_handleOff;
		}
		if (m_lightOn != null)
		{
			m_lightOn.gameObject.SetActive(boolValue && m_slider.interactable);
		}
		if (m_lightOff != null)
		{
			m_lightOff.gameObject.SetActive(!boolValue && m_slider.interactable);
		}
		if (m_disableBG != null)
		{
			m_disableBG.gameObject.SetActive(!m_slider.interactable);
		}
		if (m_disableFrame != null)
		{
			m_disableFrame.gameObject.SetActive(!m_slider.interactable);
		}
		if (m_highlightFrame != null)
		{
			m_highlightFrame.gameObject.SetActive(false);
		}
	}
}
