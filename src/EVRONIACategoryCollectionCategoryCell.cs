/*
 * Shows a category cell bound to the VELDETOCategory in m_category, which must be set before
 * onStart or update runs. update fills the caption, icon and counter from the category. Types
 * "other" and "pointOther" get a white caption and button and have their icon loaded from m_icon
 * as a URL. For masked categories all text and counters are hidden, so only the icon shows.
 * onStart refreshes the counter from the category's user total once the cell is live.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;

using System;
using SELSALIO.Common.Events;

using SELSALIO.Common;

using SoftMasking;

public class EVRONIACategoryCollectionCategoryCell : EVRONIACategoryCell 
{
	public VELDETOCategory m_category;
    
    protected override void onAwake()
	{
		base.onAwake();        
    }

    

    protected override void onStart()
	{
		base.onStart();
        if (button == null)
            return;
        // This runs after the base onStart, so for "other" and "pointOther" the colors set below
        // override the transparent ones the base applies on slot targets.
        setCounter(m_category.allUsers());

        if (m_category.m_type == "other" || m_category.m_type == "pointOther")
        {            
            CaptionText.color = Color.white;
            CaptionText.color = Color.white;
            if (button != null)
                button.targetGraphic.GetComponent<Image>().color = Color.white;
        }
    }

    public override void update()
	{                     
        // The default caption is the localized lobby title, falling back to the raw title; type
        // "other" then replaces it with a project entry whose fallback is an empty string.
        this.CaptionText.text = localizable("lobby."+m_category.m_title, m_category.m_title );  
        if (m_category.m_type == "other")
        {
            this.CaptionText.text = localizable("enter.project_" + m_category.m_title,"");
            CaptionText.color = Color.white;
            if (button != null)
                button.targetGraphic.GetComponent<Image>().color = Color.white;
        }
        if (m_category.m_type == "other" || m_category.m_type == "pointOther")
        {
            downloadUrl( m_category.m_icon );
        }
        else
            if ((
                this.m_category.m_icon.Length > 0 &&
                    EVRONIASpriteStorage.getInstance().getSprite("icons", this.m_category.m_icon.Split('/')[this.m_category.m_icon.Split('/').Length - 1].Split('.')[0]) != null
                )
                )
        {
            // The sprite key is the file name of m_icon without folders or extension, so
            // "img/cards.png" gives "cards". An empty m_icon skips the lookup, and the lookup runs
            // once to test and once to set.
            this.setImages(EVRONIASpriteStorage.getInstance().getSprite("icons", this.m_category.m_icon.Split('/')[this.m_category.m_icon.Split('/').Length - 1].Split('.')[0]), this.m_category.m_mask);
        }

        setCounter(m_category.allUsers());

        

        // Masked categories show only the icon. This runs after setCounter, which would otherwise
        // make the badge visible again for a positive count.
        if (m_category.m_mask)
        {
            CaptionText.gameObject.SetActive(false);
            count.gameObject.SetActive(false);
            //счетчика
            iconCount.SetActive(false);
            if (button != null)
                button.targetGraphic.GetComponent<Image>().color = Color.clear;
        }
    }

}
