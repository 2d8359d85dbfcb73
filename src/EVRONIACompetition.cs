/*
 * Shows a game's two competitions, "win" and "rate", as two tabs of a Unity panel, each with a
 * caption, a countdown or progress text, a prize value and a list of player cells. Once a
 * competition model is set and the object has started, it subscribes to server push events and a
 * repeating timer event, asks the server for info on both competitions and fills both tabs. Each
 * tab moves between a live phase, where its duration counts down and cells alternate between rate
 * and progress, and a results phase, where final standings are requested and shown until a timeout
 * returns it to live info. Server replies pass through the shared VELDETOCompetition model, whose
 * update, run, end, info and result calls return which competition the message concerned. The
 * second class is one row of those lists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SELSALIO.Common.Events;

using SELSALIO.Models;

//---------------------------------------------------------------------------------------

public class EVRONIACompetition: EVRONIAObject {

	/// <summary>
	/// Hidden from the inspector because it is set in code, through createCompetition; onStart only
	/// starts the competition if it was already set.
	/// </summary>
	[HideInInspector]
	public VELDETOCompetition m_competition;
	
    [SerializeField]
    protected GameObject topTab = null;
    [SerializeField]
    protected GameObject progressTab = null;
	
    [SerializeField]
    protected Text topTabCaption = null;
    [SerializeField]
    protected Text progressTabCaption = null;
	
    [SerializeField]
    protected Text topTabGame = null;
    [SerializeField]
    protected Text progressTabGame = null;
	
    [SerializeField]
    protected Text topTabLabel = null;
    [SerializeField]
    protected Text progressTabLabel = null;
	
    [SerializeField]
    protected Text topTabTimer = null;
    [SerializeField]
    protected Text progressTabTimer = null;
	
    [SerializeField]
    protected Text topTabTimerLabel = null;
    [SerializeField]
    protected Text progressTabTimerLabel = null;
	
    [SerializeField]
    protected Text topTabValue = null;
    [SerializeField]
    protected Text progressTabValue = null;
	
    [SerializeField]
    protected Text topTabButtonLabel = null;
    [SerializeField]
    protected Text progressTabButtonLabel = null;
	
    /// <summary>
    /// Cells are instantiated from these in turn, row i using prefab i modulo the array length, so
    /// two prefabs give alternating rows.
    /// </summary>
    [SerializeField]
    protected EVRONIAObject[] competitionUserCellPrefab = null;
	
    [SerializeField]
    protected RectTransform topUserPlace = null;
    [SerializeField]
    protected RectTransform progressUserPlace = null;
	
    [SerializeField]
    protected EVRONIACompetitionUserCell topUserMe = null;
    [SerializeField]
    protected EVRONIACompetitionUserCell progressUserMe = null;
	
    /// <summary>
    /// Rows per list including the row for the local player; when that player is outside the list,
    /// the list shrinks by one so the separate self row fits.
    /// </summary>
    [SerializeField]
    protected int m_userCount;
		
	/// <summary>
	/// Whether the current rotation step shows progress instead of rate; flipped in onTimer every
	/// m_progressTimeout milliseconds and reset to false by reload.
	/// </summary>
	protected Boolean m_progressShow;
	protected Int64 m_progressTimeout = 5 * 1000;
	protected Int64 m_progressTime;
	
	/// <summary>
	/// Per-tab results phase flags: while set, onTimer stops the countdown for that tab and server
	/// info for it no longer reloads the list.
	/// </summary>
	protected Boolean m_resultsShowTop;
	protected Boolean m_resultsShowProgress;
	/// <summary>
	/// Set when final results have been requested for a tab, so the delayed request in onTimer and
	/// the one from onCompetitionEnd go out only once per results phase.
	/// </summary>
	protected Boolean m_resultsRequestedTop;
	protected Boolean m_resultsRequestedProgress;
	/// <summary>
	/// Milliseconds a tab stays in the results phase before returning to live info.
	/// </summary>
	protected Int64 m_resultTimeout = 30 * 1000;
	protected Int64 m_resultRequestDelay = 3 * 1000;

	/// <summary>
	/// Timestamp of the previous timer tick; zero means no tick has happened yet, and onTimer uses
	/// the gap to the current time to count durations down.
	/// </summary>
	protected Int64 now;
	
//-------------------------------------------------------------------------------
	
    public void topTabPress() {
		topTab.SetActive(true);
		progressTab.SetActive(false);
	}

    public void progressTabPress() {
		topTab.SetActive(false);
		progressTab.SetActive(true);
	}

//-------------------------------------------------------------------------------
	
	override protected void onStart() {
		// Every results flag is cleared on start, so both tabs begin in the live phase.
		base.onStart();
		
		m_resultsShowTop = false;
		m_resultsShowProgress = false;
		m_resultsRequestedTop = false;
		m_resultsRequestedProgress = false;
		
        if(topTabCaption != null) {
            topTabCaption.text = localizable("competition.titleTop", "titleTop");
		}
        if(progressTabCaption != null) {
            progressTabCaption.text = localizable("competition.titleProgress", "titleTop");
		}
        if(topTabLabel != null) {
            topTabLabel.text = localizable("competition.labelTop", "titleTop");
		}
        if(progressTabLabel != null) {
            progressTabLabel.text = localizable("competition.labelProgress", "titleTop");
		}
        if(topTabButtonLabel != null) {
            topTabButtonLabel.text = localizable("competition.buttonTop", "titleTop");
		}
        if(progressTabButtonLabel != null) {
            progressTabButtonLabel.text = localizable("competition.buttonTop", "titleTop");
		}

		// Self rows stay hidden until reload decides whether the local player is outside the
		// visible list.
		topUserMe.gameObject.SetActive(false);
		progressUserMe.gameObject.SetActive(false);
		
		// Zero makes the first onTimer tick only record the time, so the first measured gap is not
		// the whole clock value.
		now = 0;
		if(m_competition != null) {
			doCreateCompetition();
		}
	}

	/// <summary>
	/// With captions the game name follows the tab title, on a new line in portrait and after " - "
	/// otherwise; without them only the localized "top." plus game handle is shown. If the object
	/// has not started yet, onStart does the rest.
	/// </summary>
	public void createCompetition(VELDETOCompetition comp, Boolean captions = true) {
		m_competition = comp;

        if(captions) {
            if(topTabGame != null) {
                topTabGame.text = localizable("competition.titleTop", "titleTop") + (SELSALIO.Common.LGApplication.app().isPortrait() ? "\n" : " - ") + localizable("top." + m_competition.m_gameHandle);
			}
            if(progressTabGame != null) {
                progressTabGame.text = localizable("competition.titleProgress", "titleTop") + (SELSALIO.Common.LGApplication.app().isPortrait() ? "\n" : " - " ) + localizable("top." + m_competition.m_gameHandle);
			}
		}
		else {
            if(topTabGame != null) {
                topTabGame.text = localizable("top." + m_competition.m_gameHandle);
			}
            if(progressTabGame != null) {
                progressTabGame.text = localizable("top." + m_competition.m_gameHandle);
			}
		}
		
		if(isStarted()) {
			doCreateCompetition();
		}
	}
	
	/// <summary>
	/// Subscribes first so that push messages and replies to the info requests sent next find their
	/// handlers. The reload calls draw both tabs at once from whatever the model already holds.
	/// </summary>
	private void doCreateCompetition() {
		signUpdate();

		sendCompetitionInfo("win");
		sendCompetitionInfo("rate");
		
		reload("win");
		reload("rate");
	}
	
	override protected void onRetire() {
		// Guarded because unsignUpdate builds the timer event name from m_competition.m_gameId.
		if(m_competition != null) {
			unsignUpdate();
		}
		base.onRetire();
	}

//-------------------------------------------------------------------------------

	private void onTimer(LGEvent e) {
		if(now == 0) {
			now = SELSALIO.Common.LGCommon.now();
			
			return;
		}
		if(m_competition == null) {
			return;
		}
		
		// These staleness checks compare model update times with the previous tick's timestamp,
		// since now is refreshed only further down; a zero update time never triggers a request.
		if(m_competition.m_updateTimeWin != 0 && (now - m_competition.m_updateTimeWin) > m_competition.m_timeout) {
			sendCompetitionInfo("win");
		}
		if(m_competition.m_updateTimeRate != 0 && (now - m_competition.m_updateTimeRate) > m_competition.m_timeout) {
			sendCompetitionInfo("rate");
		}
		
		// diff is the real time since the last tick, so the countdown stays right however often
		// the timer fires. Example: ticks at 10000 and 10500 take 500 ms off m_durationWin.
		Int64 diff = SELSALIO.Common.LGCommon.now() - now;
		now = SELSALIO.Common.LGCommon.now();
		
		if(!m_resultsShowTop) {
			if(m_competition.m_durationWin > 0) {
				// Only counts down while positive, so the duration can go below zero by at most
				// one tick's gap, and the results phase starts on that tick only if m_procentWin
				// has reached 100.
				m_competition.m_durationWin = m_competition.m_durationWin - (Int32)diff;
			}
			if(m_competition.m_durationWin < 0 && m_competition.m_procentWin >= 100) {
				m_competition.m_durationWin = 0;
				m_competition.m_durationWin1 = 0;
				m_resultsShowTop = true;
			}
			
			if(m_competition.m_procentWin >= 100) {
				// Milliseconds are turned into minutes and seconds. Example: 125000 ms gives 125
				// s, shown as "02:05". Below 100 percent the model's progress text is shown
				// instead of a clock.
				int val = m_competition.m_durationWin / 1000;
				topTabTimer.text = (val / 60).ToString("00") + ":" + (val % 60).ToString("00");
				if(topTabTimerLabel != null) {
					topTabTimerLabel.text = localizable("competition.labelTimer", "titleTop");
				}
			}
			else {
				topTabTimer.text = m_competition.m_progressWin;
				if(topTabTimerLabel != null) {
					topTabTimerLabel.text = localizable("competition.labelTimer2", "titleTop");
				}
			}
		}
		else {
			// In the results phase m_durationWin1 counts up the time spent there; after
			// m_resultTimeout the tab leaves results and asks the server for fresh info.
			m_competition.m_durationWin1 = m_competition.m_durationWin1 + (int)diff;
			if(m_competition.m_durationWin1 > m_resultTimeout) {
				m_competition.m_durationWin1 = 0;
				m_resultsShowTop = false;
				m_resultsRequestedTop = false;
				
				sendCompetitionInfo("win");
			}
			// Final results are requested once, 3 s into the results phase; the requested flag stops a
			// repeat on later ticks. The short wait presumably gives the server time to close the
			// round.
			if(m_competition.m_durationWin1 > m_resultRequestDelay && !m_resultsRequestedTop) {
				m_resultsRequestedTop = true;
				
				sendCompetitionResult("win");
			}
		}
		// Same live countdown and results phase as above, for the "rate" tab and its own fields.
		if(!m_resultsShowProgress) {
			if(m_competition.m_durationRate > 0) {
				m_competition.m_durationRate = m_competition.m_durationRate - (Int32)diff;
			}
			if(m_competition.m_durationRate < 0 && m_competition.m_procentRate >= 100) {
				m_competition.m_durationRate = 0;
				m_competition.m_durationRate1 = 0;
				m_resultsShowProgress = true;
			}
			
			if(m_competition.m_procentRate >= 100) {
				int val = m_competition.m_durationRate / 1000;
				progressTabTimer.text = (val / 60).ToString("00") + ":" + (val % 60).ToString("00");
				if(progressTabTimerLabel != null) {
					progressTabTimerLabel.text = localizable("competition.labelTimer", "titleTop");
				}
			}
			else {
				progressTabTimer.text = m_competition.m_progressRate;
				if(progressTabTimerLabel != null) {
					progressTabTimerLabel.text = localizable("competition.labelTimer2", "titleTop");
				}
			}
		}
		else {
			m_competition.m_durationRate1 = m_competition.m_durationRate1 + (int)diff;
			if(m_competition.m_durationRate1 > m_resultTimeout) {
				m_competition.m_durationRate1 = 0;
				m_resultsShowProgress = false;
				m_resultsRequestedProgress = false;
				
				sendCompetitionInfo("rate");
			}
			if(m_competition.m_durationRate1 > m_resultRequestDelay && !m_resultsRequestedProgress) {
				m_resultsRequestedProgress = true;
				
				sendCompetitionResult("rate");
			}
		}
		
		// The first pass starts the rotation clock. After m_progressTimeout (5000 ms) the cells
		// flip between progress and rate; cells whose user has reached 100 percent always show
		// rate. Tabs in the results phase are left as they are.
		if(m_progressTime == 0) {
			m_progressTime = now;
		}
		if((now - m_progressTime) > m_progressTimeout) {
			m_progressShow = !m_progressShow;
			m_progressTime = now;
			EVRONIACompetitionUserCell cell;
			if(!m_resultsShowTop) {
				// Children without the cell component are skipped; the self row is not a child of
				// this container and is handled separately below.
				for (int i = topUserPlace.childCount - 1; i >= 0; i--) {
					cell = topUserPlace.GetChild(i).GetComponent<EVRONIACompetitionUserCell>();
					if(cell != null) {
						if(m_progressShow && cell.m_user.m_procent < 100) {
							cell.showProgress();
						} else {
							cell.showRate();
						}
					}
				}
				cell = topUserMe;
				if(m_progressShow && cell.m_user.m_procent < 100) {
					cell.showProgress();
				} else {
					cell.showRate();
				}
			}
			if(!m_resultsShowProgress) {
				for (int i = progressUserPlace.childCount - 1; i >= 0; i--) {
					cell = progressUserPlace.GetChild(i).GetComponent<EVRONIACompetitionUserCell>();
					if(cell != null) {
						if(m_progressShow && cell.m_user.m_procent < 100) {
							cell.showProgress();
						} else {
							cell.showRate();
						}
					}
				}
				cell = progressUserMe;
				if(m_progressShow && cell.m_user.m_procent < 100) {
					cell.showProgress();
				} else {
					cell.showRate();
				}
			}
		}
	}

//--------------------------------------------------------------------------

	public void signUpdate() {
		// The timer event name includes the game id, so each game's panel has its own event. Its
		// handler, onTimer, measures real elapsed time itself.
		eventSign("EVRONIACompetitionUpdate" + m_competition.m_gameId.ToString(), onTimer);
		eventSchedule("EVRONIACompetitionUpdate" + m_competition.m_gameId.ToString(), 0, 500, 500, this);
		
		eventSign("/gamer/competition_end", onCompetitionEnd);
		eventSign("/gamer/competition_run", onCompetitionRun);
		eventSign("/gamer/competition_update", onCompetitionUpdate);
	}
	
	/// <summary>
	/// Mirrors signUpdate name for name, so it needs the same m_competition and game id that were
	/// used to subscribe.
	/// </summary>
	public void unsignUpdate() {
		eventUnsign("EVRONIACompetitionUpdate" + m_competition.m_gameId.ToString(), onTimer);
		eventUnschedule("EVRONIACompetitionUpdate" + m_competition.m_gameId.ToString());
		
		eventUnsign("/gamer/competition_end", onCompetitionEnd);
		eventUnsign("/gamer/competition_run", onCompetitionRun);
		eventUnsign("/gamer/competition_update", onCompetitionUpdate);
	}
	
    /// <summary>
    /// The model applies the pushed node and returns "win", "rate" or "" for nothing to redraw; a
    /// tab in its results phase is not reloaded, so the final standings stay on screen.
    /// </summary>
    private void onCompetitionUpdate(object o) {
		var msg = (((LGEvent)o).m_data as SELSALIO.Modules.Session.LGSessionRequest).cmd().node("competition");
		
		var val = m_competition.update(msg);
		if(val == "") {
			return;
		}
		if(val == "win" && m_resultsShowTop) {
			return;
		}
		if(val == "rate" && m_resultsShowProgress) {
			return;
		}
		reload(val);
    }
    /// <summary>
    /// Same flow as onCompetitionUpdate, with the model's run call for a pushed competition start.
    /// </summary>
    private void onCompetitionRun(object o) {
		var msg = (((LGEvent)o).m_data as SELSALIO.Modules.Session.LGSessionRequest).cmd().node("competition");
		
		var val = m_competition.run(msg);
		if(val == "") {
			return;
		}
		if(val == "win" && m_resultsShowTop) {
			return;
		}
		if(val == "rate" && m_resultsShowProgress) {
			return;
		}
		reload(val);
    }
    /// <summary>
    /// The model's end call names the finished competition; nothing happens if results for it were
    /// already requested in this phase.
    /// </summary>
    private void onCompetitionEnd(object o) {
		var msg = (((LGEvent)o).m_data as SELSALIO.Modules.Session.LGSessionRequest).cmd().node("competition");
		
		var val = m_competition.end(msg);
		if(val == "") {
			return;
		}
		// An end message jumps straight to results and requests them now; the requested flag stops
		// onTimer's 3 s path from asking again. The phase counter is not reset, so the 30 s window
		// runs on from its current value.
		if(val == "win" && !m_resultsRequestedTop) {
			m_resultsShowTop = true;
			m_resultsRequestedTop = true;
			
			sendCompetitionResult(val);
		}
		if(val == "rate" && !m_resultsRequestedProgress) {
			m_resultsShowProgress = true;
			m_resultsRequestedProgress = true;
			
			sendCompetitionResult(val);
		}
    }
	
	/// <summary>
	/// Asks for current standings of one competition by game id, name and chart size; the reply
	/// arrives in onCompetitionInfo.
	/// </summary>
	private void sendCompetitionInfo(String competitionName) {
		var msg = new SELSALIO.Common.LGData("data");
		msg.nodeAdd("competition");
		msg.attrAddInt("competition.game", m_competition.m_gameId);
		msg.attrAddStr("competition.name", competitionName);
		msg.attrAddInt("competition.chart_size", m_competition.m_chartSize);
		SELSALIO.Common.LGApplication.app().session().sendServer("/gamer/competition_info", msg, this, onCompetitionInfo);
	}
    private void onCompetitionInfo(object o) {
		var req = (((LGEvent)o).m_data as SELSALIO.Modules.Session.LGSessionRequest);
		
		// Transport errors and replies carrying an error node are dropped silently, so the tab
		// keeps its last content.
		if(req.isError() || req.msg().isNode("error")) {
			return;
		}
		
		var msg = req.msg().node("competition");
		
		var val = m_competition.info(msg);
		if(val == "") {
			return;
		}
		if(val == "win" && m_resultsShowTop) {
			return;
		}
		if(val == "rate" && m_resultsShowProgress) {
			return;
		}
		reload(val);
    }
	
	/// <summary>
	/// Unlike the info request this also sends the id of the win or rate competition, taken from
	/// the model by name.
	/// </summary>
	private void sendCompetitionResult(String competitionName) {
		var msg = new SELSALIO.Common.LGData("data");
		msg.nodeAdd("competition");
		msg.attrAddInt("competition.id", (competitionName == "win") ? m_competition.m_idWin : m_competition.m_idRate);
		msg.attrAddInt("competition.game", m_competition.m_gameId);
		msg.attrAddStr("competition.name", competitionName);
		msg.attrAddInt("competition.chart_size", m_competition.m_chartSize);
		SELSALIO.Common.LGApplication.app().session().sendServer("/gamer/competition_result", msg, this, onCompetitionResult);
	}
    private void onCompetitionResult(object o) {
		var req = (((LGEvent)o).m_data as SELSALIO.Modules.Session.LGSessionRequest);
		
		if(req.isError() || req.msg().isNode("error")) {
			return;
		}
		
		var msg = req.msg().node("competition");
		
		// Whatever name the model returns goes to reloadResults, which redraws only for "win" or
		// "rate".
		var val = m_competition.result(msg);
		
		reloadResults(val);
    }

//--------------------------------------------------------------------------

    private void reload(String n) {
		// Restarting the rotation clock here makes freshly built cells show rate for a full
		// m_progressTimeout before the first flip.
		m_progressShow = false;
		m_progressTime = SELSALIO.Common.LGCommon.now();
		
		if(n == "win") {
			var selfUser = new VELDETOCompetitionUser(VELDETOUser.lgMe(), m_competition, m_competition.m_selfPlaceWin, m_competition.m_selfValueWin, m_competition.m_selfProgressWin, m_competition.m_selfProcentWin);
			topUserMe.setUser(selfUser);
			// The self row is visible when the player has no place (0) or a place beyond
			// m_userCount. Example: m_userCount 10, place 12: self row shown and at most 9 list
			// rows; place 4: self row hidden and up to 10 rows.
			topUserMe.gameObject.SetActive((m_competition.m_selfPlaceWin == 0) || (m_competition.m_selfPlaceWin > m_userCount));
			
			if(m_competition.m_procentWin >= 100) {
				int val = m_competition.m_durationWin / 1000;
				topTabTimer.text = (val / 60).ToString("00") + ":" + (val % 60).ToString("00");
				if(topTabTimerLabel != null) {
					topTabTimerLabel.text = localizable("competition.labelTimer", "titleTop");
				}
			}
			else {
				topTabTimer.text = m_competition.m_progressWin;
				if(topTabTimerLabel != null) {
					topTabTimerLabel.text = localizable("competition.labelTimer2", "titleTop");
				}
			}
			
			// The custom format puts a space before the last three digits.
			topTabValue.text = m_competition.m_prizeWin.ToString("### ##0");
			int count = (m_competition.m_selfPlaceWin == 0) || (m_competition.m_selfPlaceWin > m_userCount) ? m_userCount - 1 : m_userCount;
			// Once the player's own progress reaches 100 percent, the chart list is shown instead
			// of the top list.
			if(m_competition.m_selfProcentWin >= 100) {
				reloadTop(Mathf.Min(m_competition.m_topChartWin.Count, count), m_competition.m_topChartWin);
			}
			else {
				reloadTop(Mathf.Min(m_competition.m_topListWin.Count, count), m_competition.m_topListWin);
			}
		}
		// Same layout as the "win" branch, filled from the rate fields of the model.
		if(n == "rate") {
			var selfUser = new VELDETOCompetitionUser(VELDETOUser.lgMe(), m_competition, m_competition.m_selfPlaceRate, m_competition.m_selfValueRate , m_competition.m_selfProgressRate, m_competition.m_selfProcentRate);
			progressUserMe.setUser(selfUser);
			progressUserMe.gameObject.SetActive((m_competition.m_selfPlaceRate == 0) || (m_competition.m_selfPlaceRate > m_userCount));
			
			if(m_competition.m_procentRate >= 100) {
				int val = m_competition.m_durationRate / 1000;
				progressTabTimer.text = (val / 60).ToString("00") + ":" + (val % 60).ToString("00");
				if(progressTabTimerLabel != null) {
					progressTabTimerLabel.text = localizable("competition.labelTimer", "titleTop");
				}
			}
			else {
				progressTabTimer.text = m_competition.m_progressRate;
				if(progressTabTimerLabel != null) {
					progressTabTimerLabel.text = localizable("competition.labelTimer2", "titleTop");
				}
			}
			
			progressTabValue.text = m_competition.m_prizeRate.ToString("### ##0");
			
			int count = (m_competition.m_selfPlaceRate == 0) || (m_competition.m_selfPlaceRate > m_userCount) ? m_userCount - 1 : m_userCount;
			if(m_competition.m_selfProcentRate >= 100) {
				reloadProgress(Mathf.Min(m_competition.m_topChartRate.Count, count), m_competition.m_topChartRate);
			}
			else {
				reloadProgress(Mathf.Min(m_competition.m_topListRate.Count, count), m_competition.m_topListRate);
			}
		}
    }
	
    private void reloadResults(String n) {
		if(n == "win") {
			// Uses the model's last-round fields, with empty progress and zero percent for the
			// self row.
			var selfUser = new VELDETOCompetitionUser(VELDETOUser.lgMe(), m_competition, m_competition.m_selfLastPlaceWin, m_competition.m_selfLastValueWin, "", 0);
			topUserMe.setUser(selfUser);
			topUserMe.gameObject.SetActive((m_competition.m_selfLastPlaceWin == 0) || (m_competition.m_selfLastPlaceWin > m_userCount));
					
			// The timer text shows the localized finish word and its label is cleared, since there
			// is no countdown after the round.
			topTabTimer.text = localizable("competition.finish");
			if(topTabTimerLabel != null) {
				topTabTimerLabel.text = "";
			}
			
			topTabValue.text = m_competition.m_lastPrizeWin.ToString("### ##0");
			int count = (m_competition.m_selfLastPlaceWin == 0) || (m_competition.m_selfLastPlaceWin > m_userCount) ? m_userCount - 1 : m_userCount;
			reloadTop(Mathf.Min(m_competition.m_topChartLastWin.Count, count), m_competition.m_topChartLastWin);
		}
		if(n == "rate") {
			var selfUser = new VELDETOCompetitionUser(VELDETOUser.lgMe(), m_competition, m_competition.m_selfLastPlaceRate, m_competition.m_selfLastValueRate, "", 0);
			progressUserMe.setUser(selfUser);
			progressUserMe.gameObject.SetActive((m_competition.m_selfLastPlaceRate == 0) || (m_competition.m_selfLastPlaceRate > m_userCount));
					
			progressTabTimer.text = localizable("competition.finish");
			if(progressTabTimerLabel != null) {
				progressTabTimerLabel.text = "";
			}
			
			progressTabValue.text = m_competition.m_lastPrizeRate.ToString("### ##0");
			
			int count = (m_competition.m_selfLastPlaceRate == 0) || (m_competition.m_selfLastPlaceRate > m_userCount) ? m_userCount - 1 : m_userCount;
			reloadProgress(Mathf.Min(m_competition.m_topChartLastRate.Count, count), m_competition.m_topChartLastRate);
		}
	}

    /// <summary>
    /// Existing rows are removed first, walking from the end because destroying changes child
    /// indices; children without the cell component stay. A count of zero or below leaves the list
    /// empty. The caller keeps count within the list's length.
    /// </summary>
    private void reloadTop(int count, List<VELDETOCompetitionUser> list) {
        for (int i = topUserPlace.childCount - 1; i >= 0; i--) {
            Transform t = topUserPlace.GetChild(i);
            if (t.GetComponent<EVRONIACompetitionUserCell>() != null) {
                DestroyImmediate(t.gameObject);
            }
        }
		
		if(count <= 0) {
			return;
		}
		
        for (int i = 0; i < count; i++) {
            competitionUserCellPrefab[i % competitionUserCellPrefab.Length].instantiate<EVRONIACompetitionUserCell>(topUserPlace).setUser(list[i]);
        }
	}

    /// <summary>
    /// Same rebuild as reloadTop, on the progress tab container.
    /// </summary>
    private void reloadProgress(int count, List<VELDETOCompetitionUser> list) {
        for (int i = progressUserPlace.childCount - 1; i >= 0; i--) {
            Transform t = progressUserPlace.GetChild(i);
            if (t.GetComponent<EVRONIACompetitionUserCell>() != null) {
                DestroyImmediate(t.gameObject);
            }
        }
		
		if(count <= 0) {
			return;
		}
		
        for (int i = 0; i < count; i++) {
            competitionUserCellPrefab[i % competitionUserCellPrefab.Length].instantiate<EVRONIACompetitionUserCell>(progressUserPlace).setUser(list[i]);
        }
	}
}
//---------------------------------------------------------------------------------------

public class EVRONIACompetitionUserCell: EVRONIAUserCell {
	
	[SerializeField]
	protected Text m_topPlace = null;

	[SerializeField]
	protected Text m_rate = null;
	[SerializeField]
	protected Text m_progress = null;

	/// <summary>
	/// Set by setUser; Update does nothing until it and its inner user are present.
	/// </summary>
	public VELDETOCompetitionUser m_user;
	
	/// <summary>
	/// Place 0 shows "-", any other place a number with a period, e.g. 3 becomes "3.". The cell
	/// always starts on the rate view; onTimer later toggles it.
	/// </summary>
	public void setUser(VELDETOCompetitionUser user) {
		m_user = user;
		UserView.setUser(user.m_user, false);

		m_rate.text = m_user.m_rate.ToString("### ##0");
		m_progress.text = m_user.m_progress;
		m_topPlace.text = ((m_user.m_place == 0) ? "-" : m_user.m_place.ToString() + ".");

		showRate();
	}
		
	public void setUserButtonShortPressDelegate(EVRONIAUser.OnUserButtonShortPressDelegate onShortCellTouch) {
		UserView.setUserButtonShortPressDelegate(onShortCellTouch);
	}
	
	public void setUserButtonLongPressDelegate(EVRONIAUser.OnUserButtonLongPressDelegate onLongCellTouch) {
		UserView.setUserButtonLongPressDelegate(onLongCellTouch);
	}
	
	/// <summary>
	/// Runs every frame so the colours follow online status as it changes: the local player gets a
	/// fixed tint, online players white, offline players half-transparent white.
	/// </summary>
	private void Update() {
		if(UserView == null || m_user == null || m_user.m_user == null) {
			return;
		}
		
		UserView.nick.color = m_user.m_user.isMe() ? new Color(206f / 255f, 177f / 255f, 81f / 255f) : m_user.m_user.m_online ? new Color(1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
		m_topPlace.color = m_user.m_user.isMe() ? new Color(206f / 255f, 177f / 255f, 81f / 255f) : m_user.m_user.m_online ? new Color(1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
	}

	/// <summary>
	/// Rate and progress share a slot, so exactly one of the two texts is active.
	/// </summary>
	public void showRate() {
		m_rate.gameObject.SetActive(true);
		m_progress.gameObject.SetActive(false);
	}
	
	public void showProgress() {
		m_rate.gameObject.SetActive(false);
		m_progress.gameObject.SetActive(true);
	}
}
