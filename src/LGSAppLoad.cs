/*
 * Splash scene that fades a background image and four border images to transparent, then hands
 * over to the navigator's default scene. Each frame, animSpash advances the fade and posts the
 * show-next-scene event. That event and the application-open event both call showNextScene, which
 * refuses until the fade is done, the application reports open and navigation succeeds. A static
 * flag set after a successful handoff makes later openings of this scene fade faster.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common;
using SELSALIO.Common.Events;


public class LGSAppLoad : EVRONIASceneBase
{
    public const string eventShowNextScene = "/event/appload/shownextscene";
    #region UNITYOBJECTS
    public Image Top, Bottom, Left, Right, BG;
    #endregion

    private AspectRatioFitter aspectRatioFitter;
    #region FIELDS
    protected Color TopBottomAlphaStart, SplashAlphaStart, TopBottomAlphaEnd, SplashAlphaEnd;
    protected float m_animTime;
    protected bool m_animFinished;
    protected bool m_animFinished2;
    static bool m_animPassed = false;
    #endregion

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        // The end colours keep the start RGB with alpha 0; all border images share Top's colours.
        TopBottomAlphaStart = Top.color;
        TopBottomAlphaEnd = Top.color;
        TopBottomAlphaEnd.a = 0;
        SplashAlphaStart = BG.color;
        SplashAlphaEnd = BG.color;
        SplashAlphaEnd.a = 0;
    }

	protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();
        
        eventSign("/event/application/open", onApplicationOpen);
        eventSign(eventShowNextScene, onShowNextScene);
        
        // With the fade disabled, the handoff is requested straight away instead of from
        // animSpash.
        if(!m_animEnable)
        {
            eventDelay(eventShowNextScene, this, 0);
        }
    }
    
    protected override void OnLGSceneClose()
    {
        eventUnsign("/event/application/open", onApplicationOpen);
        eventUnsign(eventShowNextScene, onShowNextScene);
        
        base.OnLGSceneClose();
    }

    protected override void OnLGSceneDestroy()
    {
        base.OnLGSceneDestroy();
    }

    protected void onShowNextScene(LGEvent e)
    {
        if(e.isError())
        {
            return;
        }
        showNextScene();
    }

    protected void onApplicationOpen(LGEvent e)
    {
        if (e.isError())
        {
            return;
        }
        
        showNextScene();
    }

    protected bool isAnimSpashRun()
    {
        return m_animEnable && !m_animFinished;
    }

    protected bool animSpash()
    {
        if(!m_animEnable)
        {
            return true;
        }
        
        if(m_animFinished)
        {
            return true;
        }

        // The fade parameter grows by at most 0.016 per frame. With BG starting at alpha 1, it
        // must pass 0.98, which takes at least about 62 frames.
        m_animTime += Mathf.Min(Time.deltaTime, 0.016f);
        BG.color = Color.Lerp(SplashAlphaStart, SplashAlphaEnd, m_animTime);
        Top.color = Color.Lerp(TopBottomAlphaStart, TopBottomAlphaEnd, m_animTime);

        // After an earlier handoff, the parameter grows by up to 0.05 more per frame, felt in the
        // next frame's lerp, and the borders turn transparent at once.
        if(m_animPassed)
        {
            m_animTime += Mathf.Min(Time.deltaTime * 3.0f, 0.05f);
            Top.color = TopBottomAlphaEnd;
        }

        Bottom.color = Top.color;
        Left.color = Top.color;
        Right.color = Top.color;

        m_animFinished = BG.color.a < 0.02;
        
        // Posting in every running frame retries the handoff. The post from the frame where the
        // fade finishes is the one that triggers it, since later frames return early above.
        eventDelay(eventShowNextScene, this, 0);
        
        return m_animFinished;
    }

    /// <summary>
    /// Returns true only for the single successful handoff; m_animFinished2 blocks repeats from
    /// either event.
    /// </summary>
    protected bool showNextScene()
    {
        if (isAnimSpashRun())
        {
            return false;
        }

        if (m_animFinished2)
        {
            return false;
        }

        if (!LGApplication.app().isOpen())
        {
            logMsg("application is not start", "red");
            return false;
        }

        EVRONIARoot.current.onDetectSafeArea();

        if ((m_navigator as EVRONIANavigator).gotoDefaultScene() == null)
        {
            logMsg("goto default scene failed", "red");
            return false;
        }

        // Set only after navigation succeeds, so a failed attempt can be retried by a later event.
        m_animPassed = true;
        m_animFinished2 = true;

        return true;
    }

    void Update()
    {
        onFrame();
    }

    protected void onFrame()
    {
        animSpash();
    }

    private bool m_animEnable = true;
}
