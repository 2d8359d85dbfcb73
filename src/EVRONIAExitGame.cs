using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Config;
using SELSALIO.Common;

using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common.Events;

/// <summary>
/// Exit confirmation dialog. It is always hidden by its class name, the name the modal manager
/// finds it under.
/// </summary>
public class EVRONIAExitGame : EVRONIAModal {
    [SerializeField] protected Text m_buttonYes; //!< Надпись на кнопке "Да"
    [SerializeField] protected Text m_buttonNo; //!< Надпись на кнопке "Нет"
    [SerializeField] protected Text m_title; //!< Текст первой строки

    public virtual void onCloseTouch() {
        LGApplication.app().modalmanager().modalHide(className());
    }

    /// <summary>
    /// The hardware back button acts as "No" after the base handling.
    /// </summary>
    public override void onHardBackButtonPress() {
        base.onHardBackButtonPress();

        onButtonNoTouch();
    }

    /// <summary>
    /// Hides the modal before shutting the session down. Back is then disabled on the top scene so
    /// it cannot lead back into the ended session.
    /// </summary>
    public void onButtonYesTouch() {
        LGApplication.app().modalmanager().modalHide(className());
        LGApplication.app().session().shutdown();

        LGApplication.app().navigator().LastSceneInStack().disableBackButton();
    }

    public void onButtonNoTouch() {
        LGApplication.app().modalmanager().modalHide(className());
    }

    public void setButtonYesCaption(string caption) {
        if (m_buttonYes != null)
            m_buttonYes.text = caption;
    }

    public void setButtonNoCaption(string caption) {
        if (m_buttonNo)
            m_buttonNo.text = caption;
    }

    public void setTitleCaption(string caption) {
        if (m_title)
            m_title.text = caption;
    }
}
