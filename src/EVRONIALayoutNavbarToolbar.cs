/*
 * Extends the nav bar layout with a toolbar, instantiated into toolbarPlace after base
 * construction has created the nav bar. On scene open it gives a lobby toolbar the lobby nav bar
 * and refreshes it. Disabling the bank button reaches both bars.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

public class EVRONIALayoutNavbarToolbar : EVRONIALayoutNavbar
{
    public RectTransform toolbarPlace;
    [HideInInspector]
    public EVRONIAToolBarBase toolBar;
    public EVRONIAObject toolbarType, toolbarTypeAlt;

    protected override void onConstruct()
    {
        base.onConstruct();

        // Unlike the nav bar, only the vertical cutout selects the alternate toolbar prefab.
        if (EVRONIARoot.current.verticalCutout > 10)
        {
            if (toolbarTypeAlt != null)
                toolBar = toolbarTypeAlt.instantiate<EVRONIAToolBarBase>(toolbarPlace);
            else
                toolBar = toolbarType.instantiate<EVRONIAToolBarBase>(toolbarPlace);
        }
        else
        {
            toolBar = toolbarType.instantiate<EVRONIAToolBarBase>(toolbarPlace);
        }
    }

    /// <summary>
    /// Does not call base and makes the nav bar call itself. The linked nav bar is null when the
    /// bar is not an EVRONIANavBarLobby.
    /// </summary>
    public override void sceneOpen()
    {
        navBar.sceneOpen();

        if (toolBar as EVRONIAToolBarLobby != null)
        {
            (toolBar as EVRONIAToolBarLobby).m_myNavbar = navBar as EVRONIANavBarLobby;
            (toolBar as EVRONIAToolBarLobby).onRefresh();
        }
    }

    public override void disableBankButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).disableBankButton();

        if (toolBar as EVRONIAToolBarLobby != null)
            (toolBar as EVRONIAToolBarLobby).disableBankButton();
    }

}
