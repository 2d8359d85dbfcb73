/*
 * Scene shown when the running app version is no longer supported. On creation it fills its
 * caption and texts with localized strings and hides the close button when the application reports
 * no update URL. onButtonDown opens that URL in the platform's default handler.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;

public class LGSUpdate : EVRONIASceneBase
{
    [SerializeField] protected Text captionLabel;
    [SerializeField] protected Text contextLabel;
    [SerializeField] protected Text footerLabel;
    [SerializeField] protected Text updateButtonLine1Label;
    [SerializeField] protected Text updateButtonLine2Label;
    [SerializeField] protected Button closeButton;
    
    protected void openUpdateUrl()
    {
        // Opens the update URL in the platform's default handler.
        Application.OpenURL(LGApplication.app().projectUpdateUrl());
    }

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        setCaption(localizable("enter.titleUpdate", "Update required"));
        captionLabel.text = localizable("update.caption", "Dear player!");
        contextLabel.text = localizable("update.context", "The version of the app you are running is no longer supported. You should update your app to the latest version to continue playing.");
        footerLabel.text = localizable("update.footer", "Enjoy your game!");
        updateButtonLine1Label.text = localizable("update.button_line_1", "update");
        // The second button line is optional in the layout, so it is filled only when present.
        if(updateButtonLine2Label != null) {
            updateButtonLine2Label.text = localizable("update.button_line_2", "available");
        }
        string url = LGApplication.app().projectUpdateUrl();
        // The close button is hidden only for a null URL; an empty string keeps it visible.
        if (url == null)
        {
            closeButton.gameObject.SetActive(false);
        }
    }

    public void onButtonDown()
    {
        openUpdateUrl();
    }
}
