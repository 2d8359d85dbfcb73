/*
 * Scene with four tabs: the rating top, the win top, and absolute and progress competition views
 * that share one Competition panel and list. Each tab press toggles the same set of tab, list and
 * selection objects. The rating list is built on open, while the win list and competition list are
 * built on first use, detected by a null m_owner. Every list picks its starting handle the same
 * way: the navigator's current game room, else the last viewed top, else a default.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;
using System;

public class LGSTop : EVRONIASceneBase, ILGVTop
{
    [SerializeField]
    protected EVRONIATopUsers m_topView;
	[SerializeField]
	protected EVRONIATopUsers m_top2View;
    [SerializeField]
    protected EVRONIACompetition Competition;
    [SerializeField]
    protected EVRONIATopsList CompetitionList;
	[SerializeField]
	protected GameObject topTab;
    [SerializeField]
    protected GameObject top2Tab;
    [SerializeField]
    protected GameObject competitionTab;
    [SerializeField]
    protected GameObject topList;
    [SerializeField]
    protected GameObject top2List;
    [SerializeField]
    protected GameObject Competition2List;
    [SerializeField]
    protected GameObject topSelection;
    [SerializeField]
    protected GameObject top2Selection;
    [SerializeField]
    protected GameObject absoluteSelection;
    [SerializeField]
    protected GameObject progressSelection;
    [SerializeField]
    protected Text topLabel;
    [SerializeField]
    protected Text top2Label;
    [SerializeField]
    protected Text absoluteLabel;
    [SerializeField]
    protected Text progressLabel;
    [SerializeField]
    protected Button topButton;
    [SerializeField]
    protected Button top2Button;
    [SerializeField]
    protected Button absoluteButton;
    [SerializeField]
    protected Button progressButton;
    //================== creating and opening ==================
    protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();						
		setCaption(localizable("top.titleTop","Top"));		
		if(topLabel!=null) {
            topLabel.text = localizable("top.top50","titleTop");
		}
        if (top2Label != null)
        {
            top2Label.text = localizable("top.topWin50", "titleTop");
        }
        if (LGApplication.app().isPortrait())
        {
            if (absoluteLabel != null)
            {
                absoluteLabel.text = localizable("top.topAbsolute", "titleTop");
            }
            if (progressLabel != null)
            {
                progressLabel.text = localizable("top.topProgress", "titleTop");
            }
        }
        else
        {
            if (absoluteLabel != null)
            {
                absoluteLabel.text = localizable("top.topAbsolute", "titleTop");
            }
            if (progressLabel != null)
            {
                progressLabel.text = localizable("top.topProgress", "titleTop");
            }
        }
		// Targets whose name contains "slot" start with both competition buttons disabled;
		// createCompetition can change that later.
		if(LGApplication.app().targetName().Contains("slot"))
		{
			absoluteButton.interactable=false;
			progressButton.interactable=false;
		}
	}

	protected override void OnLGSceneOpen() {
        base.OnLGSceneOpen();
        m_help = "Ratings";
        // The handle comes from the current game room when the navigator is an EVRONIANavigator,
        // otherwise from the last viewed top. Rich tops fall back to "top_100" because this view
        // shows the rating list.
        string handle = EVRONIATopsList.m_lastViewedTop;
		EVRONIANavigator nav = m_navigator as EVRONIANavigator;
		if(nav!=null) {
			handle = nav.isGameRoom();
		}
		if(string.IsNullOrEmpty(handle))
			handle = EVRONIATopsList.m_lastViewedTop;
		if(string.IsNullOrEmpty(handle) || handle=="top_rich")
			handle = "top_100";
		// The owner is assigned before create and topOpen, and true asks the list to scroll to the
		// chosen top.
		m_topView.m_list.m_owner = m_topView;
		m_topView.m_list.create();
		m_topView.m_list.topOpen(handle, true);
	}
	protected override void OnLGSceneClose() {
		base.OnLGSceneClose();
		// Drops the competition's update subscription when leaving, but only if a competition
		// exists.
		if(Competition!=null && Competition.m_competition!=null) {
			Competition.unsignUpdate();
		}
	}
	protected override void OnLGSceneDestroy() {
		// Both views are closed before the base teardown, even if the win tab was never opened.
		m_topView.topClose();
		m_topView = null;
		m_top2View.topClose();
		m_top2View = null;
		base.OnLGSceneDestroy();
	}
	protected override void onWake() {
		base.onWake();
		m_topView.topReopen();
	}


    /// <summary>
    /// Shows the rating tab and list and hides the others. destroyCompetition also calls it to
    /// leave a competition tab.
    /// </summary>
    public void topTabPress()
    {
        competitionTab.SetActive(false);
        topTab.SetActive(true);
		top2Tab.SetActive(false);
		Competition2List.SetActive(false);
        topList.SetActive(true);
		top2List.SetActive(false);
        topSelection.SetActive(true);
        top2Selection.SetActive(false);
        absoluteSelection.SetActive(false);
        progressSelection.SetActive(false);
    }


	public void top2TabPress()
	{
		competitionTab.SetActive(false);
		topTab.SetActive(false);
		top2Tab.SetActive(true);
		Competition2List.SetActive(false);
		topList.SetActive(false);
		top2List.SetActive(true);
		topSelection.SetActive(false);
		top2Selection.SetActive(true);
		absoluteSelection.SetActive(false);
		progressSelection.SetActive(false);
		// A null owner means the win list has not been built, so creation and the first topOpen
		// happen only once. Its default is the reverse of the rating tab's: an empty name or
		// "top_100" becomes "top_rich".
		if(m_top2View.m_list.m_owner==null)
		{
			string handle = EVRONIATopsList.m_lastViewedTop;
			EVRONIANavigator nav = m_navigator as EVRONIANavigator;
			if(nav!=null) {
				handle = nav.isGameRoom();
			}
			if(string.IsNullOrEmpty(handle))
				handle = EVRONIATopsList.m_lastViewedTop;
			if(string.IsNullOrEmpty(handle) || handle=="top_100")
				handle = "top_rich";
			m_top2View.m_list.m_owner = m_top2View;
			m_top2View.m_list.create();
			m_top2View.m_list.topOpen(handle, true);
		}
	}

    /// <summary>
    /// The absolute and progress tabs share the competition panel. They differ only in which
    /// Competition mode they press and which selection marker they light.
    /// </summary>
    public void absoluteTabPress()
    {
        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
    	Competition2List.SetActive(true);
        topList.SetActive(false);
        top2List.SetActive(false);
        Competition.topTabPress();
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
        absoluteSelection.SetActive(true);
        progressSelection.SetActive(false);
        // The first visit builds the competition list. The rating and rich tops have no
        // competition, so they fall back to defaultTop, and a null default opens nothing.
        if (CompetitionList.m_owner == null)
        {
            CompetitionList.m_owner = this;
            CompetitionList.create();
			string handle = EVRONIATopsList.m_lastViewedTop;
			EVRONIANavigator nav = m_navigator as EVRONIANavigator;
			if(nav!=null) {
				handle = nav.isGameRoom();
			}
			if(string.IsNullOrEmpty(handle))
				handle = EVRONIATopsList.m_lastViewedTop;
			if(string.IsNullOrEmpty(handle) || handle=="top_100" || handle=="top_rich")
				handle = CompetitionList.defaultTop();
			if(handle!=null)
	            CompetitionList.topOpen(handle, true);
        }
	}

    public void progressTabPress()
    {
        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
    	Competition2List.SetActive(true);
        topList.SetActive(false);
        top2List.SetActive(false);
        Competition.progressTabPress();
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
        absoluteSelection.SetActive(false);
        progressSelection.SetActive(true);
        if (CompetitionList.m_owner == null)
        {
            CompetitionList.m_owner = this;
            CompetitionList.create();
            string handle = EVRONIATopsList.m_lastViewedTop;
			EVRONIANavigator nav = m_navigator as EVRONIANavigator;
			if(nav!=null) {
				handle = nav.isGameRoom();
			}
			if(string.IsNullOrEmpty(handle))
				handle = EVRONIATopsList.m_lastViewedTop;
			if(string.IsNullOrEmpty(handle) || handle=="top_100" || handle=="top_rich")
				handle = CompetitionList.defaultTop();
			if(handle!=null)
	            CompetitionList.topOpen(handle, true);
        }
    }

	public void createCompetition(string handle)
	{
		// Only handles with a positive game id get a competition, created with argument 15. Every
		// other handle disables both competition buttons.
		if (Competition != null && LGConfig.gameId(handle) > 0)
		{
			Competition.createCompetition(new VELDETOCompetition(handle, 15), true);
            absoluteButton.interactable = true;
            progressButton.interactable = true;
		}
		else
		{
            absoluteButton.interactable = false;
            progressButton.interactable = false;
		}
	}

	public void destroyCompetition()
	{
		// Runs only while a competition exists. It first switches back to the rating tab so no
		// competition view stays visible, then unsubscribes and clears the competition.
		if (Competition != null && Competition.m_competition!=null)
        {
           topTabPress();
		   Competition.unsignUpdate();		
		   Competition.m_competition=null;
        }
	}

    //================== top management ==================
	public void topOpen(string s)
    {
		createCompetition(s);
	}
}
