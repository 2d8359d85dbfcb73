/*
 * Image view with an optional text label; setLabel writes the text only when a Text component is
 * assigned.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAAlbumPhoto : EVRONIASimpleImage
{
	[SerializeField]
	protected Text m_label;
	
	protected EVRONIAAlbumPhoto()
	{
	}
	
	public void setLabel(string text)
	{
		if (m_label != null)
		{
			m_label.text = text;
		}
	}
}
