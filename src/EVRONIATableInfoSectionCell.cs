/*
 * A section header in the table-info screen: it sets optional captions and forwards join, watch
 * and table-info touches to the scene held in m_scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;

public class EVRONIATableInfoSectionCell : EVRONIAObject
{
	[SerializeField]
	public Button Button;

	/// <summary>
	/// Both are assigned by the LGSTableInfo reload methods before the section's lists are filled.
	/// </summary>
	[HideInInspector]
	public VELDETOTable m_table;
	[HideInInspector]
	public ILGNavbarSegue m_scene;

	[SerializeField]
	protected Text Caption;

	[SerializeField]
	protected Text CaptionAdd;

	public RectTransform CellPlace;
	
	public void setCaption(string cap)
	{
		if (Caption == null) return;
		Caption.text = cap;
	}

	public void setCaptionAdd(string cap)
	{
		if (CaptionAdd == null) return;
		CaptionAdd.text = cap;
	}

    /// <summary>
    /// Each touch handler does nothing until m_scene has been assigned.
    /// </summary>
    public void onJoinTouch()
    {
        if (m_scene == null) 
            return;

        m_scene.onJoin();
    }

    public void onWatchTouch()
    {
        if (m_scene == null)
            return;

        m_scene.onWatch();
    }

    public void onTableInfoTouch()
    {
        if (m_scene == null)
            return;

        m_scene.onTableInfo();
    }
}
