/*
 * Shows one remotely loaded texture in a UI Image, with a loader indicator visible while the
 * download runs. DownloadImageFromHttp starts an LGImage request whose callback ends in setImage.
 * setImage either displays the texture as a sprite or hides the image, and onRetire destroys the
 * request.
 */
using SELSALIO.Common.Events;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIASimpleImage : EVRONIAObject {
    [SerializeField] protected Image m_mainImage;
    [SerializeField] protected EVRONIALoader m_loader;

    protected LGImage m_image;

    protected EVRONIASimpleImage(){}
    protected override void onRetire()
    {
        if(m_image!=null) {
            m_image.destroy();
            m_image=null;
        }
        base.onRetire();
    }

    public virtual void showIndicator() { if(m_loader) m_loader.show(); }
    public void removeIndicator() { if(m_loader) m_loader.hide(); }
    protected virtual void onImageDownloaded(LGImage ima)
    {
        setImage(ima.image());
    }
    /// <summary>
    /// The this==null check covers a callback arriving after the Unity object was destroyed.
    /// </summary>
    protected void onImageDownload(LGEvent e) {
        if(this==null) return;
        // An error, missing data or a null texture all fall through to setImage(null), which hides
        // the image.
        if(!e.isError() && e.m_data!=null) {
            LGImage im= e.m_data as LGImage;
            if(im!=null && im.image()!=null) {
                onImageDownloaded(im);
                return;
            }
        }
        setImage(null);
    }
    public virtual void DownloadImageFromHttp(string url) {
        if(url==null || url.Length<1) { setImage(null); return; }
        // While m_image is set, later calls are ignored, and only onRetire clears it.
        if(m_image!=null) return;
        showIndicator();
        m_image= new LGImage();
        m_image.create();
        m_image.fromHttp(url, onImageDownload);
    }
    public virtual void setImage(Texture a) {
        if(this.gameObject!=null) {
            // A texture 8 pixels or smaller on either side counts as missing, so an 8x100 texture
            // hides the image.
            if(a!=null && a.width>8 && a.height>8)
            {
                m_mainImage.gameObject.SetActive(true);
                Texture2D t= a as Texture2D;
                // The sprite spans the whole texture, with its pivot at the centre.
                m_mainImage.overrideSprite= Sprite.Create(t,new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
                removeIndicator();
            }
            else 
            {
                m_mainImage.gameObject.SetActive(false);
                removeIndicator();
            }
        }
    }
}
