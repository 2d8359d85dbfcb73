/*
 * Shows a one-button notice with a title and description; setLabes fills the texts and onOkPress
 * hides the dialog by its type.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;



public class EVRONIAModalNews : EVRONIAModal
{
    
    //----------------------------------------------------------------------------------------
    #region VARS INSPECTOR
    [SerializeField] public RectTransform frame;           // Вся модалка.
    [SerializeField] protected Text titleLabel;         // Заголовок модалки.
    [SerializeField] protected Text descrLabel;  // Описание модалки.
    [SerializeField] protected Button okButton;        // Кнопка "ok".
    [SerializeField] protected Text okButtonLabel;     // Заголовок кнопки "ok".
    
    #endregion
    //----------------------------------------------------------------------------------------
    #region CALVINOR INTERFACE
    //----------------------------------------------------------------------------------------
    // close modal window
    public void  onOkPress()
    {
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalNews), true);
    }
    //----------------------------------------------------
    // установить тексты модального окна
    //----------------------------------------------------
    public void  setLabes( string title, string descr,   string ok)
    {
        // Arguments come in the order title, description, button text, unlike the gift dialog's
        // setLabes, which takes the button texts before the description.
        titleLabel.text = title;
        okButtonLabel.text = ok;
        descrLabel.text = descr;
    }
    #endregion
}
