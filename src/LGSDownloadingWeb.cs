/*
 * Shows download progress like the polling scene, but reads the private m_progress string instead
 * of the asset loader. It limits its work in Update using lastTime and stops once the value is
 * "100". An empty string counts as failure: the scene leaves itself and opens LGSFatal with
 * LGError.errorTargetShowFailed.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LGSDownloadingWeb: EVRONIASceneBase
{
    public Text errorText;
    public Text percentText;
    public EVRONIAProgerss m_progressLoading;
    public Image m_progressUnpacking;

	public long lastTime;
	private string m_progress;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        hideBackButton();

        setCaption(localizable("enter.titleDownloading", "Downloading"));
        errorText.text = localizable("enter.downloading", "Content is loading, wait please...");
        percentText.text = "";

        m_progressLoading.gameObject.SetActive(false);
        m_progressUnpacking.gameObject.SetActive(false);
    }

    void Update()
    {
        long now = LGCommon.now();
        // Frames are skipped until 500 have passed on LGCommon.now() since lastTime, which is only
        // moved forward after the completed check below.
        if ( now - lastTime < 500 )
		{
			return;
		}

		// Once progress is "100" every later frame returns here, so the widgets keep whatever
		// state they last showed.
		if ( m_progress == "100" )
		{
			return;
		}

		lastTime = now;

        errorText.text = localizable("enter.downloading", "Content is loading, wait please...");

        if (m_progress == null)
        {
            percentText.text = "";
            return;
        }

		// A non-null but empty string means failure: sceneBack(false) pops this scene first, then
		// LGSFatal is opened with the show-failed error.
		if ( m_progress.Length < 1 )
		{
			var nav = m_navigator;

			nav.sceneBack(false);
			nav.gotoScene("LGSFatal", LGError.errorTargetShowFailed);

			return;
		}

        if (m_progress == "100")
        {
            m_progressLoading.gameObject.SetActive(false);
            m_progressUnpacking.gameObject.SetActive(true);
            percentText.text = "";

            return;
        }

        m_progressLoading.gameObject.SetActive(true);
        m_progressLoading.setProgress( (float) (LGCommon.stringToDouble(m_progress)/100) );
        m_progressUnpacking.gameObject.SetActive(false);
        percentText.text = m_progress + "%";
    }

}
