/*
 * Shows asset download progress, polled every frame from the application's asset loader.
 * OnLGSceneCreate sets the caption and hides the back button and both progress widgets. Update
 * then picks one of three states from the progress string: null clears the label, "100" shows the
 * unpacking image, and anything else fills the bar.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LGSDownloading: EVRONIASceneBase
{
    public Text errorText;
    public Text percentText;
    public EVRONIAProgerss m_progressLoading;
    public Image m_progressUnpacking;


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
        string progress = LGApplication.app().assets().progress();
        errorText.text = localizable("enter.downloading", "Content is loading, wait please...");

        if (progress == null)
        {
            percentText.text = "";
            return;
        }
        // Only the exact string "100" counts as finished, so a value such as "100.0" would take
        // the bar branch instead.
        if (progress == "100")
        {
            m_progressLoading.gameObject.SetActive(false);
            m_progressUnpacking.gameObject.SetActive(true);
            percentText.text = "";

            return;
        }

        m_progressLoading.gameObject.SetActive(true);
        // The percent string is passed to the bar as a fraction, so "42" gives 0.42 while the
        // label reads "42%".
        m_progressLoading.setProgress( (float) (LGCommon.stringToDouble(progress)/100) );
        m_progressUnpacking.gameObject.SetActive(false);
        percentText.text = progress + "%";
    }



}
