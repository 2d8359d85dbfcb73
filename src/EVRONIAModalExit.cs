/*
 * Asks the user to confirm leaving the game. onAwake fills the title and button labels from
 * localized strings. Yes shuts the session down and disables the back button of the last scene in
 * the navigator stack, and both buttons end by hiding the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;



public class EVRONIAModalExit : EVRONIAModal
{
    
    //----------------------------------------------------------------------------------------
    #region VARS INSPECTOR
    
    [SerializeField] protected Text TitleLabel;  
    [SerializeField] protected Button yesButton;  
    [SerializeField] protected Button noButton;  
    [SerializeField] protected Text yesButtonLabel;
    [SerializeField] protected Text noButtonLabel;
    
    #endregion
    //----------------------------------------------------------------------------------------
    #region CALVINOR INTERFACE
    //----------------------------------------------------------------------------------------
    // close modal window
    public void onYesPress()
    {
        LGApplication.app().session().shutdown();
        LGApplication.app().navigator().LastSceneInStack().disableBackButton();
        // Reuses onNoPress so both buttons hide the dialog the same way, here after the shutdown
        // calls.
        onNoPress();
    }
    // close modal window
    public void  onNoPress()
    {
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalExit), true);
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    protected override void onAwake()
    {
        base.onAwake();
        TitleLabel.text = localizable("quick.ModalExitTitle", "Exit game?");
        yesButtonLabel.text = localizable("quick.ModalExitYes", "Yes");
        noButtonLabel.text = localizable("quick.ModalExitNo", "No");
    }
    
    #endregion
}
