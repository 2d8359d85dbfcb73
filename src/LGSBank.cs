using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;

/// <summary>
/// Bank scene that every top-up button leads to: it hosts the store dialog in its content place and
/// starts the store request. The bank button is off here, as the bank is already open.
/// </summary>
public class LGSBank : EVRONIASceneBase
{
    [SerializeField] protected EVRONIAObject ModalBankPrefab;
    [SerializeField] protected RectTransform ModalBankPlace;

    protected EVRONIAModalBank m_bank;

    public EVRONIAModalBank bank()
    {
        return m_bank;
    }

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        setCaption(localizable("bank.titleBank", "Bank"));
        disableBankButton();
        m_bank = ModalBankPrefab.instantiate<EVRONIAModalBank>(ModalBankPlace);
        m_bank.bankStart();
    }

    /// <summary>
    /// A store answer that comes after the scene is gone is dropped.
    /// </summary>
    protected override void OnLGSceneDestroy()
    {
        LGApplication.app().bank().stopLoading();
    }

    protected override void onNavbarBankButtonPress() {}
}
