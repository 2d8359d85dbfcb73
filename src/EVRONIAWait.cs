/*
 * Loading overlay that starts with a localized "content is loading" message and both progress
 * views hidden, then updates each frame from Update. onFrame runs only when at least 500
 * LGCommon.now units have passed since the last update. It then picks between the loading bar and
 * the unpacking image from a percentage string.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;

using SELSALIO.Modules.Prefab;

public class EVRONIAWait : EVRONIAObject {

    public string m_label;
    public Text errorText;
    public Text percentText;
    public EVRONIAProgerss m_progressLoading;
    public Image m_progressUnpacking;

    public long lastTime = 0;

    protected override void onStart() {
        base.onStart();

        errorText.text = localizable("enter.downloading", "Content is loading, wait please...");
        percentText.text = "";

        m_progressLoading.gameObject.SetActive(false);
        m_progressUnpacking.gameObject.SetActive(false);
    }

    void Update() {
        onFrame();
    }

    protected void onFrame() {
        long now = LGCommon.now();
        // Throttle: with lastTime 1000, a call at 1400 returns, and a call at 1500 proceeds and
        // stores 1500.
        if (now - lastTime < 500)
            return;
        lastTime = now;

        string progress = "100";

        if (progress == null) {
            errorText.text = localizable(m_label, "Content is loading, wait please...");
            percentText.text = "";

        } else if (progress == "100") {
            m_progressLoading.gameObject.SetActive(false);
            m_progressUnpacking.gameObject.SetActive(true);

            errorText.text = localizable(m_label, "Content is unpacking, wait please...");
            percentText.text = "";

        } else {
            // Any other value drives the bar: "42" sets it to 0.42 and shows "42%".
            m_progressLoading.gameObject.SetActive(true);
            m_progressLoading.setProgress((float)LGCommon.stringToDouble(progress) / 100f);

            m_progressUnpacking.gameObject.SetActive(false);

            errorText.text = localizable(m_label, "Content is loading, wait please - " + progress + "%");
            percentText.text = progress + "%";
        }
    }
}
