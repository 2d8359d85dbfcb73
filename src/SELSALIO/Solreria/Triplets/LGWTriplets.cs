/*
 * Runs the timed triplets bonus round inside a slot window. On creation it finds the parent slot,
 * builds the board field and parses a fixed game configuration. A bonus-start event carrying the
 * triplets bonus id fills the prize labels from that configuration and the current bet, then opens
 * the start popup. Pressing start posts a start request; the reply's board string creates the
 * model and the field and starts a one-second timer. When the timer reaches the model's time the
 * moves are posted, and the end reply shows the score, records the bonus win and after three
 * seconds hides the window and sends the bonus-end event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Solreria.Slots;
using SELSALIO.Solreria.Bonus;

namespace SELSALIO.Solreria.Triplets {
public class LGWTriplets : EVRONIAObject, ILGVSlotBonus {
    public GameObject m_back;
    public GameObject m_popup;
    public Text       m_txtScores;
    public Text       m_txtTimer;
    public Text       m_txtInfo;
    public LGGameButton m_btnStart;
    public Text[]     m_txtWins;
    protected LGWSlot           m_slot;
    protected LGASlotTemplate   m_lgaSlot;
    protected VELDETOSlotModel      m_modelSlot;
    protected VELDETOTripletsModel  m_model;
    protected EVRONIATripletsField  m_field;
    protected int               m_id;
    protected int               m_time;
    protected LGData            m_modelData;
    protected override void onCreate() {
      base.onCreate();
        // Tries this transform, then its parent, then its grandparent, and stops at the first
        // LGWSlot found.
        if (m_slot == null) {
            m_slot = transform.GetComponentInParent<LGWSlot>();
        }
        if (m_slot == null) {
            m_slot = transform.parent.GetComponentInParent<LGWSlot>();
        }
        if (m_slot == null) {
            m_slot = transform.parent.parent.GetComponentInParent<LGWSlot>();
        }
        m_id = VELDETOSlotModel.BONUS_TYPE_TRIPLETS;
        m_lgaSlot = m_context as LGASlotTemplate;
        m_modelSlot = m_slot.m_modelSlot;
        m_field  = GetComponentInChildren<EVRONIATripletsField>();
        m_field.create();
        m_txtScores.text = "";
        for (int i = 0; i < m_txtWins.Length; ++i) {
          m_txtWins[i].text = "";
        }
        // Fixed configuration parsed into m_modelData; "wins" feeds the prize labels and "time"
        // the timer label, and the whole data is passed to each new model.
        string xml = "<game\tcolors='10' \twidth='8'\theight='18'\ttime='20'\tves='0.9,0.9,0.9,2.3, 3, 16,17,18,19,21' \twins='10,6,4,2,1.5,1,0.5,0.5,0.5,0.5'\ty='-1700'\tspeed='52'></game>";
        m_modelData = new LGData();
        m_modelData.fromString(xml);
        eventSign("/event/slot/bonus/start", onBonusStart);
        // Both this window and the field subscribe to triplet events: the field animates the
        // cells, and this class refreshes the score and plays a sound.
        eventSign("/event/slot/model/triplet", onModelTriplet);
    }
    /// <summary>
    /// Clearing the field also drops its triplet-event subscription.
    /// </summary>
    protected override void onRetire() {
        if (m_model != null) {
            m_model.clear();
        }
        if (m_field != null) {
            m_field.clear();
        }
        base.onRetire();
    }
    public override void show() {
        base.show();
        if (m_back != null) {
            m_back.SetActive(true);
        }
    }
    public override void hide() {
        base.hide();
        if (m_back != null) {
            m_back.SetActive(false);
        }
    }
    protected void onBonusStart(LGEvent e) {
      int bonusId = (int)e.m_data;
      // Bonus starts with any other id are ignored.
      if (m_id != bonusId) return;
      string[] wins = m_modelData.attrStr("wins").Split(',');
      m_txtScores.text = "0";
      for (int i = 0; i < m_txtWins.Length; ++i) {
        // Label i shows wins[i] times the current bet: with a bet of 2 the first label gets 10 × 2
        // = 20 and the fifth 1.5 × 2 = 3; wins must have at least as many entries as m_txtWins.
        m_txtWins[i].text = VELDETOSlotUtil.points(
            LGCommon.stringToDouble(wins[i]) * m_modelSlot.betCurrent());
      }
      int time = m_modelData.attrInt("time");
      m_time = 0;
      m_txtTimer.text = m_time.ToString() + "/" + time.ToString();

      m_popup.SetActive(true);
      m_btnStart.gameObject.SetActive(true);
      m_txtInfo.text = localizable("slots.slots_m3aladdin.bonus_info");

      show();
    }
    /// <summary>
    /// Sends the "start" step with user id, bonus id, session key, handle and log id; the popup
    /// closes at once, and the board appears only when the reply arrives.
    /// </summary>
    public void onClickStart() {
      LGData post = new LGData("data");
      post.nodeAdd("user");
      post.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
      post.attrAdd("user.act", "bonus");
      post.attrAdd("user.bonus_id", m_id);
      post.attrAdd("user.step", "start");
      post.attrAdd("user.key", LGApplication.app().session().key());
      post.attrAdd("user.handle", m_modelSlot.handle());
      post.attrAdd("user.log_id", m_modelSlot.logId());
      LGApplication.app().session().httpSend(m_modelSlot.scriptUrl(), post, onScriptBonusStart);
      Debug.LogWarning("onBonusStart sent, log_id=" + m_modelSlot.logId());
      m_popup.SetActive(false);
    }
    protected void onScriptBonusStart(LGEvent e) {
      LGHttpData resp = e.m_data as LGHttpData;
      LGData data = resp.responseData();
      Debug.LogWarning("onScriptBonusStart=" + data.toString());
      // The board string from the reply is handed to the model together with the fixed
      // configuration.
      string info = data.attrStr("info.board");
      
      VELDETOCachedColors.m_logId = m_modelSlot.logId();
      VELDETOCachedColors.m_userId = VELDETOUser.lgMe().m_id;
      
      // Any earlier model is cleared before a new one replaces it.
      if (m_model != null) {
        m_model.clear();
      }
      m_model = new VELDETOTripletsModel(m_modelData, info);
      m_model.betSet(m_modelSlot.betCurrent());
      
      m_field.initField(m_model);
      m_time = 0;
      m_txtTimer.text = m_time.ToString() + "/" + m_model.time().ToString();
      // onTimer first runs after one second and then every second; the name string must match the
      // method.
      InvokeRepeating("onTimer", 1, 1);
    }
    protected void onModelTriplet(LGEvent e) {
      // The sound is chosen by the first cell's color, so the event list must hold at least one
      // cell.
      m_txtScores.text = VELDETOSlotUtil.points(m_model.score());

      List<VELDETOTripletsCell> cells = e.m_data as List<VELDETOTripletsCell>;
      VELDETOTripletsCell cell = cells[0];
      m_slot.m_sounds.playCombination(cell.color());
    }
    protected void onTimer() {
      m_time++;
      m_txtTimer.text = m_time.ToString() + "/" + m_model.time().ToString();
        
      // Plays the warning once, three ticks before the end: with a time of 20 it sounds at tick
      // 17.
      if(m_time == m_model.time() - 3) {
        m_slot.m_sounds.playTimeout();
      }
        
      // The timer is cancelled and the field cleared before the moves are posted, so no further
      // moves are recorded.
      if (m_time >= m_model.time()) {
        CancelInvoke("onTimer");
        m_field.clear();
        LGData post = new LGData("data");
        post.nodeAdd("user");
        post.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
        post.attrAdd("user.act", "bonus");
        post.attrAdd("user.bonus_id", m_id);
        post.attrAdd("user.step", "end");
        post.attrAdd("user.moves", m_model.stepsToString());
        post.attrAdd("user.key", LGApplication.app().session().key());
        post.attrAdd("user.handle", m_modelSlot.handle());
        post.attrAdd("user.log_id", m_modelSlot.logId());
        LGApplication.app().session().httpSend(m_modelSlot.scriptUrl(), post, onScriptTripletsEnd);
      }
    }
    /// <summary>
    /// The reply itself is not read; the slot model's actionsFromServer decides whether the turn
    /// continues or an info message is shown, and the result popup, win and exit follow in both
    /// cases.
    /// </summary>
    protected void onScriptTripletsEnd(LGEvent e) {
        var actions = m_modelSlot.actionsFromServer();
        if(actions == "finish") {
          m_modelSlot.sendTurnMakeAfterGame();
        }
        else {
          eventSend("/event/slot/show/text/info", $"Incorrect state. State = {m_modelSlot.actionsFromServer()}");
        }

        m_popup.SetActive(true);
        m_txtInfo.text = "\n FEATURE WIN \n" + VELDETOSlotUtil.points(m_model.score()) + " \n points";

        // The win is stored as the score times 100, rounded: a score of 7.5 becomes 750.
        m_modelSlot.bonusWinSet((long)Math.Round(m_model.score() * 100));
        m_btnStart.gameObject.SetActive(false);
        m_slot.m_sounds.playBonusWin(0, false);
        
        // bonusExit is invoked by name three seconds later, leaving the result popup on screen
        // meanwhile.
        Invoke("bonusExit", 3);
    }
    public void bonusExit() {
      hide();
      m_txtScores.text = "";
      m_txtTimer.text = "0/" + m_model.time().ToString();
      // Here the score is cast straight to long, so a score of 7.5 is sent as 7.
      VELDETOSlotBonusOrGambleResult data = new VELDETOSlotBonusOrGambleResult(m_id, (long)m_model.score());
      eventSend("/event/slot/bonus/end", data);
    }
}
}
