using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Models;

/// <summary>
/// Иконка для представления с HTTP
/// </summary>
public class EVRONIAGiftIcon : EVRONIAImage {

    protected VELDETOGift m_gift;

    // Image of the download started for m_gift; null when no download is pending for it.
    private LGImage m_giftImage;

	/// <summary>
	/// Конструктор (защищен)
	/// </summary>
    protected EVRONIAGiftIcon()
    { }

	/// <summary>
	/// Загрузить представление с HTTP
	/// </summary>
	/// <param name="gift">Модель подарка с именем иконки (картинки)</param>
    public void presentDownloadfromHttp(VELDETOGift gift)
    {
        // Kept so that onImageDownloaded can build the cache file name after the download
        // finishes.
        m_gift = gift;
        m_giftImage = null;
        string url = gift.m_icon;
        // A gift with no icon shows the default image and neither loads nor downloads anything.
        if (url == null || url.Length < 1)
        {
            setImage(null);
            return;
        }
        showIndicator();
        LGFileImage file = new LGFileImage();
        // Uses the cached file first; the network is used only when no cached copy loads.
        if (file.load("presents/gift_" + gift.m_id.ToString() + ".png"))
        {
            setImage(file.contentImage());
        }
        else
        {
            m_image = new LGImage();
            m_image.create();
            m_giftImage = m_image;
            m_image.fromHttp(url, onImageDownload);
        }
    }

    /// <summary>
    /// Saves the downloaded texture under the same name that presentDownloadfromHttp reads, so the
    /// next request loads it from disk.
    /// </summary>
    protected override void onImageDownloaded(LGImage ima)
    {
        if (ima == m_giftImage)
        {
            LGFileImage file = new LGFileImage();
            file.contentImageSet(ima.image());
            file.save("presents/gift_" + m_gift.m_id.ToString() + ".png");
        }
        base.onImageDownloaded(ima);
    }
}
