/*
 * Shows an award's icon, reading it from a local file cache when it can and otherwise downloading
 * it and saving the result. awardDownloadfromHttp checks the icon path first, then the file named
 * from the award id, and only then starts an HTTP fetch. onImageDownloaded writes the downloaded
 * image to that same file name before handing it to the base display.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAAwardIcon : EVRONIAImage
{
	protected VELDETOAward m_award;
	private VELDETOAward m_downloadAward;
    
	protected EVRONIAAwardIcon()
	{
	}
    
	public void awardDownloadfromHttp(VELDETOAward award)
    {
        m_award = award;
		string path = award.m_icon;
		if (path == null || path.Length < 1)
		{
		   setImage(null);
		   return;
		}
        showIndicator();

        LGFileImage file = new LGFileImage();
        if (file.load("awards/award_" + award.m_id.ToString() + ".png"))
        {
            setImage(file.contentImage());
            return;
        }
        
        m_image = new LGImage();
        m_image.create();
        // Records which award this fetch is for, so onImageDownloaded can name the cache file
        // after it.
        m_downloadAward = award;
		m_image.fromHttp(path, onImageDownload);
	}

	protected override void onImageDownloaded(LGImage ima)
    {
        LGFileImage file = new LGFileImage();
        file.contentImageSet(ima.image());
        // Saves only the current request's image, under the award that request was made for.
        if (ima == m_image)
        {
            file.save("awards/award_" + m_downloadAward.m_id.ToString() + ".png");
        }

        base.onImageDownloaded(ima);
    }
}
