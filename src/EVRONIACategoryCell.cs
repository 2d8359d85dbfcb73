/*
 * Shows a clickable cell with an icon, a caption and a user counter, and passes each press to the
 * handler assigned to OnButtonPress. On awake the caption gets a localized unknown label and the
 * counter is set to zero. Subclasses later fill in real values through setCaption, setImages or
 * setCounter, and override update. The icon comes either from a ready sprite or from an HTTP fetch
 * by download or downloadUrl, and onImageDownload turns the loaded texture into a centered sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;
using SoftMasking;

using System;

public class EVRONIACategoryCell : EVRONIAObject 
{
    [SerializeField]
    protected Button button;
    [SerializeField]
    protected Image buttonIcon;
    [SerializeField]
    protected SoftMask buttonIconMask;
    [SerializeField]
    protected Text CaptionText;
    [SerializeField]
    protected Text count;
    [SerializeField]
    protected GameObject iconCount;
	
    /// <summary>
    /// The pressed cell is passed in, so one handler can serve many cells and branch on the cell's
    /// runtime type.
    /// </summary>
    public delegate void OnButtonPressDelegate( EVRONIACategoryCell cell );
    public OnButtonPressDelegate OnButtonPress;

    protected override void onAwake()
	{
		base.onAwake();

        if( CaptionText!=null )
        {
            this.CaptionText.text = LGLocalizator.text("lobby.unknown", "Unknown");
        }
        if(count!=null)
        {
            setCounter( 0 );
        }
    }

    protected override void onStart()
    {
        base.onStart();

        // When the application target name contains "slot", the caption and the button graphic
        // become fully transparent; a missing button only skips the button part.
        if(LGApplication.app().targetName().Contains("slot") && CaptionText!=null)
        {
            CaptionText.color = Color.clear;
            if (button==null)
                return;
            button.targetGraphic.GetComponent<Image>().color = Color.clear;
        }
    }

    public void onButtonPress()
    {
        // A press with no assigned handler does nothing.
        if( this.OnButtonPress!=null )
        {
            OnButtonPress(this);
        }
    }

    public void setImages( Sprite icon, bool mask )
    {
        this.buttonIcon.overrideSprite = icon;
        this.buttonIconMask.enabled = mask;
    }

    public void setCaption( string newCaption )
    {
        this.CaptionText.text = newCaption;
    }
    public void showCounter( bool show )
    {
        iconCount.SetActive( show );
    }

    public void setCounter( int value )
    {
        // The badge and the number show only for positive values: 3 shows "3" in the badge, and 0
        // hides both.
        this.showCounter( value > 0 );
        this.count.gameObject.SetActive(value > 0);

        // If the number label is not a child of the badge, it shows a localized fixed label
        // instead and stays visible even for zero, which overrides the SetActive call above.
        if (this.count.transform.parent==iconCount.transform)
            this.count.text = value.ToString();
        else
        {
            this.count.text = localizable("games.others");
            this.count.gameObject.SetActive(true);
        }
                
    }

	/// <summary>
	/// Empty hook that subclasses override to refresh the cell from their model.
	/// </summary>
	public virtual void update()
	{}

    public void download(string img, bool mask)
    {
        this.buttonIconMask.enabled = mask;
        // Keeps the page URL up to its last slash, so "a/b/index.html" becomes "a/b". With no
        // slash, Math.Max keeps the length at 0 and the base is empty.
        string url = Application.absoluteURL.Substring(0, Math.Max(0, Application.absoluteURL.LastIndexOf("/")));
        if (LGApplication.app().isWeb())
        {
            // On web builds a non-empty bridge target path replaces the page-derived base and is
            // joined without adding a separator.
            if(LGWebBridge.m_targetPath.Length>0)
                url = LGWebBridge.m_targetPath + "Resources/img/" + img;
            else
                url = url + "/Resources/img/" +  img ;
        }
        else
            url = url + "/Resources/img/" + img ;
        LGImage image = new LGImage();
        image.fromHttp(url, onImageDownload);
    }

    public void downloadUrl(string url)
    {        
        this.buttonIconMask.enabled = true;

        LGImage image = new LGImage();
        image.fromHttp(url, onImageDownload);
        
    }

    
    void onImageDownload(LGEvent e)
    {
        // A non-zero error code leaves the current icon unchanged.
        if (e.m_error != 0)
            return;

        LGImage image = e.m_data as LGImage;
        // The rect covers the whole texture, and the (0.5, 0.5) pivot centers the sprite.
        this.buttonIcon.overrideSprite = Sprite.Create(image.image(), new Rect(0.0f, 0.0f, image.image().width, image.image().height), new Vector2(0.5f, 0.5f));
    }

}
