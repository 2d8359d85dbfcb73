/*
 * Builds a screen layout from prefabs and forwards nav bar commands to the bar it builds.
 * onConstruct instantiates the nav bar, plus an optional status bar and wait view, into their
 * RectTransform slots, then calls waitHide so the layout starts with its content shown. The other
 * overrides pass calls on to navBar: calls that base bars support are guarded by a null check, and
 * lobby-only calls by a cast to EVRONIANavBarLobby. The wait view swaps visibility between
 * mainContentPlace and m_waitPlace, and isWait reads that state back.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

public class EVRONIALayoutNavbar : EVRONIALayout
{
    public RectTransform navbarPlace;
    public RectTransform m_statusbarPlace;
    public RectTransform m_waitPlace;
    /// <summary>
    /// Set by onConstruct rather than in the Inspector; sceneOpen and sceneClose call it without a
    /// null check, so onConstruct must have run before them.
    /// </summary>
    [HideInInspector]
    public EVRONIANavBarBase navBar;
    /// <summary>
    /// The Alt prefab is used only when a screen cutout exceeds 10 in either direction; navbarType
    /// is instantiated in every other case and must be assigned.
    /// </summary>
    public EVRONIAObject navbarType, navbarTypeAlt;
    [HideInInspector]
    public EVRONIAStatusBar m_statusBar;
    public EVRONIAObject m_statusbarType;
    [HideInInspector]
    public EVRONIAWait m_waitView;
    public EVRONIAObject m_waitType;

    protected override void onConstruct()
    {
        base.onConstruct();

        // Example: horizontalCutout 12 and verticalCutout 0 pass this test, so navbarTypeAlt is
        // used if set, and navbarType otherwise.
        if (EVRONIARoot.current.horizontalCutout > 10 || EVRONIARoot.current.verticalCutout > 10)
        {
            if (navbarTypeAlt != null)
                navBar = navbarTypeAlt.instantiate<EVRONIANavBarBase>(navbarPlace);
            else
                navBar = navbarType.instantiate<EVRONIANavBarBase>(navbarPlace);
        }
        else
        {
            navBar = navbarType.instantiate<EVRONIANavBarBase>(navbarPlace);
        }

        // The status bar and wait view are optional; leaving a type null leaves its field null,
        // and the wait methods then behave as if there is no wait view.
        if (m_statusbarType != null)
            m_statusBar = m_statusbarType.instantiate<EVRONIAStatusBar>(m_statusbarPlace);

        if (m_waitType != null)
            m_waitView = m_waitType.instantiate<EVRONIAWait>(m_waitPlace);

        // Sets the initial state of content active and wait slot inactive; without a wait view
        // this does nothing, and both slots keep their scene state.
        waitHide();
    }

    public override void sceneOpen()
    {
        navBar.sceneOpen();
    }

    public override void sceneClose()
    {
        navBar.sceneClose();
    }

    /// <summary>
    /// Hides the main content and shows the wait slot with the given label; does nothing when no
    /// wait view was built.
    /// </summary>
    public override void waitShow(string label)
    {
        if (m_waitView != null)
        {
            mainContentPlace.gameObject.SetActive(false);
            m_waitView.m_label = label;
            m_waitPlace.gameObject.SetActive(true);
        }
    }

    public override void waitHide()
    {
        if (m_waitView != null)
        {
            mainContentPlace.gameObject.SetActive(true);
            m_waitPlace.gameObject.SetActive(false);
        }
    }

    public override bool isWait()
    {
        if (m_waitView == null) return false;
        // True only while content is hidden and the wait slot is shown, the state waitShow leaves;
        // any other mix reads as not waiting.
        return (!mainContentPlace.gameObject.activeSelf && m_waitPlace.gameObject.activeSelf);
    }

    public override void setCaption(string text)
    {
        if (navBar != null)
            navBar.setCaption(text);
    }

    public override void hideBackButton()
    {
        if (navBar != null)
            navBar.hideBackButton();
    }

    public override void enableBackButton()
    {
        if (navBar != null)
            navBar.enableBackButton();
    }

    public override void disableBackButton()
    {
        if (navBar != null)
            navBar.disableBackButton();
    }

    public override void enableRotateButton()
    {
        if (navBar != null)
            navBar.enableRotateButton();
    }

    public override void disableRotateButton()
    {
        if (navBar != null)
            navBar.disableRotateButton();
    }

    public override void hideRotateButton()
    {
        if (navBar != null)
            navBar.hideRotateButton();
    }

    public override void hideAwardButton()
    {
        // These lobby-only calls do nothing when the nav bar is a plain EVRONIANavBarBase.
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).hideAwardButton();
    }

    public override void hideGiftButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).hideGiftButton();
    }

    public override void hideMessageButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).hideMessageButton();
    }

    public override void hideOptionButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).hideOptionButton();
    }

    /// <summary>
    /// Showing back and rotate goes through the lobby bar only, while the hide, enable and disable
    /// forms above work on any EVRONIANavBarBase.
    /// </summary>
    public override void showBackButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).showBackButton();
    }

    public override void showRotateButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).showRotateButton();
    }


    public override void showAwardButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).showAwardButton();
    }

    public override void showGiftButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).showGiftButton();
    }

    public override void showMessageButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).showMessageButton();
    }

    public override void showOptionButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).showOptionButton();
    }

    /// <summary>
    /// Only the nav bar is changed here; the toolbar layout overrides this to disable the toolbar's
    /// bank button as well.
    /// </summary>
    public override void disableBankButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).disableBankButton();
    }

    public override void disableInfoButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).disableInfoButton();
    }

    public override void disableProfileButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).disableProfileButton();
    }

    /// <summary>
    /// Contacts map onto the lobby bar's message-button methods, which change both contactsButton
    /// and contactsButtonSimple.
    /// </summary>
    public override void disableContactsButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).disableMessageButton();
    }

    public override void enableBankButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).enableBankButton();
    }

    public override void enableInfoButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).enableInfoButton();
    }

    public override void enableProfileButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).enableProfileButton();
    }

    public override void enableContactsButton()
    {
        if (navBar as EVRONIANavBarLobby != null)
            (navBar as EVRONIANavBarLobby).enableMessageButton();
    }

    protected override void onAwake()
    {
        base.onAwake();
    }
}
