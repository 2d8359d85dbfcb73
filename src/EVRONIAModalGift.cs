/*
 * Shows a gift in an EVRONIAUserGiftCell with two buttons. Yes only hides the dialog, while no
 * first asks the cell's gift to delete itself through queryDelete. setLabes sets the title and the
 * two button texts.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;



public class EVRONIAModalGift : EVRONIAModal
{
    
    //----------------------------------------------------------------------------------------
    #region VARS INSPECTOR
    [SerializeField] public RectTransform frame;           // Вся модалка.
    [SerializeField] protected Text titleLabel;         // Заголовок модалки.
    [SerializeField] public EVRONIAUserGiftCell cell;
    [SerializeField] protected Button yesButton;        // Кнопка "ok".
    [SerializeField] protected Button noButton;    // Кнопка "No".
    [SerializeField] protected Text yesButtonLabel;     // Заголовок кнопки "ok".
    [SerializeField] protected Text noButtonLabel; // Заголовок кнопки "No".
    
    #endregion
    //----------------------------------------------------------------------------------------
    #region CALVINOR INTERFACE
    //----------------------------------------------------------------------------------------
    // close modal window
    public void  onYesPress()
    {
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalGift), true);
    }
    // close modal window
    public void  onNoPress()
    {
        // Requires cell to be assigned; the deletion request is made before the dialog hides.
        cell.gift().queryDelete();
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalGift), true);
    }
    //----------------------------------------------------
    // установить тексты модального окна
    //----------------------------------------------------
    public void  setLabes( string title, string yes, string no, string descr ="")
    {
        // Only the title and the two button labels are set; descr is written to no label.
        titleLabel.text = title;
        yesButtonLabel.text = yes;
        noButtonLabel.text = no;
    }
    #endregion
}
