/*
 * Award prompt modal. Both buttons hide it through the modal manager, looked up by its type. The
 * "no" button also asks the linked award cell to delete its award, after the modal is hidden.
 * setLabes fills the title and the two button captions; its description argument is not shown
 * anywhere.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Config;
using SELSALIO.Common;

using SELSALIO.Modules.Modal;

public class EVRONIAModalAward : EVRONIAModal {
    [SerializeField] public RectTransform frame;
    [SerializeField] protected Text titleLabel;
    [SerializeField] public EVRONIAUserAwardCell cell;

    [SerializeField] protected Button yesButton;
    [SerializeField] protected Button noButton;
    [SerializeField] protected Text yesButtonLabel;
    [SerializeField] protected Text noButtonLabel;

    public void onYesPress() {
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalAward), true);
    }

    public void onNoPress() {
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalAward), true);
        cell.awardDelete();
    }

    public void setLabes(string title, string yes, string no, string descr = "") {
        titleLabel.text = title;
        yesButtonLabel.text = yes;
        noButtonLabel.text = no;
    }
}
