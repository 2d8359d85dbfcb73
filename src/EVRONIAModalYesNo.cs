/*
 * Yes/No modal dialog: setLabes fills the title, button and optional description texts, and each
 * button handler hides the dialog through the modal manager before calling the matching optional
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;


public class EVRONIAModalYesNo : EVRONIAModal
{
    public delegate void onNoPressDelegateType();
    public delegate void onYesPressDelegateType();

    public void onYesPress()
    {
        // The hide request is made first, so the callback runs after it.
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalYesNo), true);

        if (onYesPressDelegate != null)
        {
            onYesPressDelegate();
        }
    }

    public void onNoPress()
    {
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalYesNo), true);

        if (onNoPressDeledate != null)
        {
            onNoPressDeledate();
        }
    }

    public void setLabes(string title, string yes, string no, string descr = "")
    {
        titleLabel.text = title;
        yesButtonLabel.text = yes;
        noButtonLabel.text = no;

        if (descrLabel != null)
        {
            this.descrLabel.text = descr;
        }

        // Identical yes and no labels turn this into a single-button dialog by hiding the yes
        // button; nothing in this class shows it again.
        if (yes == no)
        {
            this.yesButton.gameObject.SetActive(false);
        }
    }

	[SerializeField]
	public RectTransform frame;

	[SerializeField]
	protected Text titleLabel;

	[SerializeField]
	protected Text descrLabel;

	[SerializeField]
	protected Button yesButton;

	[SerializeField]
	protected Button noButton;

	[SerializeField]
	protected Text yesButtonLabel;

	[SerializeField]
	protected Text noButtonLabel;

    /// <summary>
    /// Callbacks are plain public delegate fields, so assigning one replaces any previous handler.
    /// </summary>
    public onYesPressDelegateType onYesPressDelegate;
    public onNoPressDelegateType onNoPressDeledate;
}
