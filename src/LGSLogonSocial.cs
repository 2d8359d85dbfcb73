/*
 * Logs on through a social network by one of two paths. Either the user agrees to the terms and
 * presses a network button, or the scene's m_context string names a network and logon starts at
 * once. The vk and fb buttons start that network's auth through social() and disable back. The
 * auth result comes back as an event subscribed in OnLGSceneCreate; its handler re-enables back on
 * error, or otherwise passes the token and id to session().logonSecret. The caption and prompt
 * depend on which buttons are present (non-null). OnLGSceneOpen repeats the context check only
 * while the toggle is off, and OnLGSceneClose resets the toggle.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class LGSLogonSocial: EVRONIASceneBase
{
    public Text aboutText;
    public Text selectText;
    public Text rulesButtonLabel;
    public Text infoButtonLabel;
    public Text agreeLabel;
    public EVRONIASwitch AgreeToggle;
    public Button logonButtonVK;
    public Button logonButtonFB;
    public Button logonButtonOK;
    public Button logonButtonRB;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        // Each control is optional (null-checked), and every button that is present starts
        // disabled to match the toggle just set to false.
        if (AgreeToggle != null)
        {
            AgreeToggle.boolValue = false;
        }

        if (logonButtonFB != null)
        {
            logonButtonFB.interactable = AgreeToggle.boolValue;
        }

        if (logonButtonVK != null)
        {
            logonButtonVK.interactable = AgreeToggle.boolValue;
        }

        if (logonButtonOK != null)
        {
            logonButtonOK.interactable = AgreeToggle.boolValue;
        }

        if (logonButtonRB != null)
        {
            logonButtonRB.interactable = AgreeToggle.boolValue;
        }

        aboutText.text = localizable("enter.login_game_about", "Use this way to enter every our app on all your devices.");
        agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
        rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
        infoButtonLabel.text = localizable("enter.information", "Information");


        // If fb or vk is missing, the scene is treated as single-network. Each present button sets
        // the caption in turn, so when several are present the last of fb, vk, ok and rb wins.
        // When both fb and vk are present, the generic caption and select prompt are used instead.
        if (logonButtonFB == null || logonButtonVK == null)
        {
            selectText.text = localizable("enter.login_logon", "Please, select your network:");
            if (logonButtonFB != null)
            {
                setCaption(localizable("enter.titleLogonSocialFB", "Logon via ..."));
            }
            if (logonButtonVK != null)
            {
                setCaption(localizable("enter.titleLogonSocialVK", "Logon via ..."));
            }
            if (logonButtonOK != null)
            {
                setCaption(localizable("enter.titleLogonSocialOK", "Logon via ..."));
            }
            if (logonButtonRB != null)
            {
                setCaption(localizable("enter.titleLogonSocialRB", "Logon via ..."));
            }
        }
        else
        {
            selectText.text = localizable("enter.loginSocialSelect", "Please, select your network:");
            setCaption(localizable("enter.titleLogonSocial", "Logon via ..."));
        }

        // event signing begin

        eventSign("/event/social/auth/vk", onAuthVK);
        eventSign("/event/social/auth/fb", onAuthFB);
        eventSign("/event/social/auth/ok", onAuthOK);
        eventSign("/event/social/auth/rb", onAuthRB);
        eventSign("/event/social/auth/common", onAuthCommon);

        // event signing end

		if ( m_context != null )
		{
			// m_context is read as a network code. A non-string context returns here, which also
			// skips the back-button check at the end of creation.
			string ctx = m_context as string;
			if ( ctx == null )
			{
				return;
			}
            // "vk", "fb", "ok" and "rb" start their button's logon only if that button exists; any
            // other two-letter code goes to onLogonButtonCommonPress. For example, "vk" with no vk
            // button falls through to the common branch. In every branch the toggle is set true
            // and setSocial() is called before logon starts.
            if (ctx == "vk" && logonButtonVK != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonVKPress();
			}
			else
			if (ctx == "fb" && logonButtonFB != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonFBPress();
			}
			else
			if (ctx == "ok" && logonButtonOK != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonOKPress();
			}
			else
			if (ctx == "rb" && logonButtonRB != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonRBPress();
			}
			else
			if ( ctx.Length == 2 )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonCommonPress(ctx);
			}
		}


        if (m_navigator.canDoBack())
        {
            showBackButton();
        }
        else
        {
            hideBackButton();
        }
    }

    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();

        if (m_navigator.canDoBack())
        {
            showBackButton();
        }
        else
        {
            hideBackButton();
        }

		// Once the context path has set the toggle true, open skips this block, so logon does not
		// restart until OnLGSceneClose resets the toggle.
		if ( m_context != null && AgreeToggle != null && !AgreeToggle.boolValue )
		{
			string ctx = m_context as string;
			if ( ctx == null )
			{
				// Returning here also skips enableBackButton below.
				return;
			}
            if (ctx == "vk" && logonButtonVK != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonVKPress();
			}
			else
			if (ctx == "fb" && logonButtonFB != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonFBPress();
			}
			else if (ctx == "ok" && logonButtonOK != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonOKPress();
			}
			else
			if (ctx == "rb" && logonButtonRB != null )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonRBPress();
			}
			else
			if ( ctx.Length == 2 )
			{
				if ( AgreeToggle != null )
				{
                    AgreeToggle.boolValue = true;
                }
				LGApplication.app().setSocial();
                onLogonButtonCommonPress(ctx);
			}
		}

        enableBackButton();
    }

    protected override void OnLGSceneClose()
    {
        base.OnLGSceneClose();

        // Resetting the toggle lets the next OnLGSceneOpen act on m_context again.
        AgreeToggle.boolValue = false;
    }

    // UI callbacks begin

    public void onLogonButtonVKPress()
    {
        LGApplication.app().social().authVK();
        disableBackButton();

        LGApplication.app().gameCenter().isInit();
    }

    public void onLogonButtonFBPress()
    {
        LGApplication.app().social().authFB();
        disableBackButton();

        if( !LGApplication.app().gameCenter().isInit() )
        {
            LGApplication.app().gameCenter().m_skip = true;
        }
    }

    public void onLogonButtonOKPress()
    {
    }


    public void onLogonButtonRBPress()
    {
    }

    public void onLogonButtonCommonPress( string method )
    {
    }

    // helpers

    private void onAuthVK(LGEvent e)
    {
        // On an auth error back is re-enabled and no session logon is attempted.
        if (e.isError())
        {
            enableBackButton();

            return;
        }

        logMsg("AuthVK - " + e.m_data.ToString(), "green");

        // On success, the tag "vk" plus the token and id read from social() go to
        // session().logonSecret, while back stays disabled from the button press.
        LGApplication.app().session().logonSecret(
            "vk",
            LGApplication.app().social().tokenVK(),
            LGApplication.app().social().idVK()
        );
        
    }

    private void onAuthFB(LGEvent e)
    {
        if (e.isError())
        {
            enableBackButton();

            return;
        }

        logMsg("AuthFB " + e.m_data.ToString(), "green");

        // This follows the same flow as the vk handler, but with the "fb" tag and the fb token and
        // id.
        LGApplication.app().session().logonSecret(
            "fb",
            LGApplication.app().social().tokenFB(),
            LGApplication.app().social().idFB()
        );
        
    }

    private void onAuthOK(LGEvent e)
    {
    }


    private void onAuthRB(LGEvent e)
    {
    }

    private void onAuthCommon(LGEvent e)
    {
    }

    public void onRulesButtonPress()
    {
        m_navigator.gotoScene("LGSRules");
    }

    public void onInfoButtonPress()
    {
        m_navigator.gotoScene("LGSHelp");
    }

    protected override void onNavbarInfoButtonPress()
    {
        onInfoButtonPress();
    }

    protected override void onToolbarInfoButtonPress()
    {
        onInfoButtonPress();
    }

    public void onAgreeChange(bool agree)
    {
        if (logonButtonFB != null)
        {
            logonButtonFB.interactable = agree;
        }

        if (logonButtonVK != null)
        {
            logonButtonVK.interactable = agree;
        }

        if (logonButtonOK != null)
        {
            logonButtonOK.interactable = agree;
        }

    }

    // UI callbacks end

    // event handlers begin

    protected override void onAppWake()
    {
        base.onAppWake();

        // Back is re-enabled whenever the app wakes, which restores it if a network auth started
        // by a button press left it disabled.
        enableBackButton();
    }

    // event handlers end
}
