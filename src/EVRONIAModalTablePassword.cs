/*
 * Asks for a table password before joining or watching a table. The caller sets m_table and the
 * optional join and cancel delegates. onAwake localizes the texts, and onStart relabels the join
 * button when the table is being watched. Each edit of the field writes the URL-encoded password
 * into m_table, and join passes that same table to onJoinPressDelegate. Both buttons then hide the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Modal;
using SELSALIO.Models;
using SELSALIO.Modules.Session;



public class EVRONIAModalTablePassword : EVRONIAModal
{
    
    //----------------------------------------------------------------------------------------
    #region VARS INSPECTOR
    
    [SerializeField] protected Text                     titleLabel;           // название окна
    [SerializeField] protected InputField PasswordInputField;
    [SerializeField] protected Text PasswordPlaceHolder;
    [SerializeField] protected Button                   joinButton;           // Кнопка
    [SerializeField] protected Button                   cancelButton;           // Кнопка
    [SerializeField] protected Text                     joinButtonLabel;      // Заголовок кнопки
    [SerializeField] protected Text                     cancelButtonLabel;      // Заголовок кнопки
    /// <summary>
    /// Both delegates are optional; a press with none assigned just hides the dialog.
    /// </summary>
    public delegate void    onJoinPressDelegateType( VELDETOTable table );
    public delegate void    onCancelPressDelegateType();
    public onJoinPressDelegateType  onJoinPressDelegate;
    public onCancelPressDelegateType  onCancelPressDeledate;
    public VELDETOTable                     m_table;
    
    #endregion
    //----------------------------------------------------------------------------------------
    #region CALVINOR INTERFACE
    //----------------------------------------------------------------------------------------
    protected override void onAwake()
    {
        base.onAwake();
        // Localization fallbacks are empty, so a missing key leaves its label blank.
        PasswordInputField.text = "";
        titleLabel.text = localizable("quick.Password_title", "");
        PasswordPlaceHolder.text = localizable("quick.Password_enter", "");
        joinButtonLabel.text = localizable("quick.Password_join", "");
        cancelButtonLabel.text = localizable("quick.Password_cancel", "");
    }
    protected override void onStart()
    {
        base.onStart();
        // m_table may still be null here; the label then keeps the join text set in onAwake.
        if (m_table != null)
        {
            if (m_table.m_wantToWatch)
            {
                joinButtonLabel.text = localizable("quick.Password_watch", "");
            }
            else
            {
                joinButtonLabel.text = localizable("quick.Password_join", "");
            }
        }
    }
    //----------------------------------------------------
    // join to exist table
    //----------------------------------------------------
    public void  onJoinPress()
    {
        // The table goes out with whatever m_password the edit handlers last wrote; if the field
        // was never edited, it keeps its earlier value.
        if(onJoinPressDelegate != null)
            onJoinPressDelegate(m_table);
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalTablePassword), true);
    }
    
    //----------------------------------------------------
    // close modal window
    //----------------------------------------------------
    public void  onCancelPress()
    {
        if(onCancelPressDeledate != null)
            onCancelPressDeledate();
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalTablePassword), true);
    }
    public void  onPasswordEditChange()
    {
        string _password = PasswordInputField.text;
        // Requires m_table to be set. The text is stored URL-encoded on every change and again
        // when editing ends, so both paths leave the same value.
        m_table.m_password = LGCommon.urlEncode(_password);
    }
    public void  onPasswordEditEnd()
    {
        string _password = PasswordInputField.text;
        m_table.m_password = LGCommon.urlEncode(_password);
    }
    #endregion
}
