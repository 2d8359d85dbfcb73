/*
 * Extends the simple image view with a placeholder, a background and a frame, and crops any
 * texture to a square sprite. showIndicator hides both the content and the placeholder while
 * loading. setImage then shows either the cropped sprite or the placeholder, and removes the
 * indicator.
 */
using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// Представление картинки
/// </summary>
public class EVRONIAImage : EVRONIASimpleImage
{
    [SerializeField]
    protected UnityEngine.UI.Image m_default;
    [SerializeField]
    protected UnityEngine.UI.Image m_BG;
    [SerializeField]
    protected UnityEngine.UI.Image m_Ramka;

	/// <summary>
	/// Конструктор (защищен)
	/// </summary>
    protected EVRONIAImage()
    { }

    protected override void onRetire()
    {
        // Clearing on retire brings back the placeholder, so the view does not keep a stale
        // picture.
        setImage(null);
        base.onRetire();
    }

    public override void showIndicator()
    {
        if (m_loader) m_loader.show();
        if (m_default) m_default.gameObject.SetActive(false);
        if (m_mainImage) m_mainImage.gameObject.SetActive(false);
    }

    public void setBGVisible(bool visible)
    {
        if (m_BG != null)
        {
            m_BG.gameObject.SetActive(visible);
        }

    }

    public void setFrameAlpha(float a)
    {
        if (m_Ramka) m_Ramka.color = new Color(m_Ramka.color.r, m_Ramka.color.g, m_Ramka.color.b, a);
    }

	/// <summary>
	/// Установить текстуру
	/// </summary>
	/// <param name="a">текстура</param>
    public override void setImage(Texture a)
    {
        m_mainImage.gameObject.SetActive(true);
        // A null texture, or one 8 pixels or smaller on either side, is treated as missing and
        // shows the placeholder.
        if (a != null && a.width > 8 && a.height > 8)
        {
            // dim is the shorter side rounded down to an even number: 301x200 gives 200, and
            // 151x400 gives 150.
            int dim;
            if (a.width > a.height)
            {
                dim = a.height;
                dim -= dim % 2;
            }
            else
            {
                dim = a.width;
                dim -= dim % 2;
            }
            Texture2D image = a as Texture2D;            
            // The square is cut from the texture's bottom-left corner, with the pivot at
            // bottom-left.
            m_mainImage.overrideSprite = Sprite.Create(image, new Rect(0, 0, dim, dim), Vector2.zero);
            if (m_default) m_default.gameObject.SetActive(false);
        }
        else
        {
            m_mainImage.overrideSprite = null;
            m_mainImage.gameObject.SetActive(false);
            if (m_default) m_default.gameObject.SetActive(true);
        }
        removeIndicator();
    }

}
