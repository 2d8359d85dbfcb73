/*
 * Runs a pick-a-box bonus round driven by server turn messages on the event bus. A gamble-init
 * event carrying this bonus's id starts initBonus, which resets state, shows the panel and starts
 * a half-second outline cycle over the buttons; the first turn offer afterwards restores already
 * opened boxes from the "turn.history" string. Each offer either enables box selection or, on a
 * collect action, reveals the last pick and three seconds later shows the collect and decline
 * buttons; selectBox, onCollect and onDecline send turn messages back. The round closes only once
 * a game-end reply has been handled and a later slot offer lists a bet or round action; then the
 * result is posted and the panel hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Bonus
{
  public class EVRONIASlotBonusFreespinQuest : EVRONIAObject, ILGVSlotBonus
  {
    protected int m_cells = 0;
    protected int m_attempts = 0;
    protected int m_attemptCurrent = 0;
    protected int m_cellsServer = 0;
    /// <summary>
    /// 1-based index of the box being revealed; every use subtracts one, so it must lie between 1
    /// and the box count before animCell, animScore or onDecline run.
    /// </summary>
    protected int m_boxCurrent = 0;
    /// <summary>
    /// Free spin count from the latest turn; zero in an end reply turns the reveal into the empty
    /// content.
    /// </summary>
    protected int m_freespinCurrent = 0;
    /// <summary>
    /// Rebuilt from scratch on every onBonusTurnOffer, parallel to m_historyPos, from the number
    /// after the colon in each history entry.
    /// </summary>
    List<int> m_historyFreespins;
    protected int m_win = 0;
    protected int m_rounds = 0;
    /// <summary>
    /// Positions 1 to 4 not yet handed out; initBonus refills it, and the history restore and
    /// selectBox remove from it.
    /// </summary>
    List<int> m_girlsFree;
    List<int> m_historyPos;
    [SerializeField] protected LGGameButton m_declineButton;
    [SerializeField] protected LGGameButton m_collectButton;

    /// <summary>
    /// When no slot is assigned in the inspector, it is looked up among the parents, first from
    /// this transform and then from its parent.
    /// </summary>
    protected override void onCreate()
    {
      base.onCreate();
      m_lgaSlot = m_context as LGASlotTemplate;
      if (m_slot == null)
      {
        m_slot = transform.GetComponentInParent<LGWSlot>();
      }

      if (m_slot == null)
      {
        m_slot = transform.parent.GetComponentInParent<LGWSlot>();
      }
      m_attemptCurrent = 1;
      m_cellsServer = 4;
      m_attempts = 3;
      if (m_contentArr == null)
      {
        m_contentArr = new int[] { 1,2,3,1,4};
      }

      // A non-positive inspector value falls back to 5, the content number animCell treats as a
      // losing reveal.
      if(m_contentEmpty <= 0)
      { 
        m_contentEmpty = 5;
      }
      m_roundText.text = "";
      m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();
      m_id = VELDETOSlotModel.BONUS_FREESPIN_QUEST;
      eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
      eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
      // Boxes come before continue buttons in this list, and flash walks the outline through it in
      // that order.
      m_buttons = new List<LGGameButton>();
      m_buttons.AddRange(m_boxes);
      m_buttons.AddRange(m_continue_btns);
      if(m_bgBonus != null) m_bgBonus.gameObject.SetActive(false);
      // All boxes start disabled with outlines off, and only the first box keeps its outline.
      for (int i = 0; i < m_boxes.Count; i++)
      {   
        m_boxes[i].GetComponent<Outline>().enabled = false;
        m_boxes[i].enable(false);
      }
      m_boxes[0].GetComponent<Outline>().enabled = true;
      eventSign("/event/slot/bonus/gamble/init", onBonusInit);
    }

    protected void onBonusInit(LGEvent e)
    {
      // The event data is cast straight to int, so this event must always carry an int id.
      int id = (int)e.m_data;
      if (m_id == id)
      {
        initBonus();
      }
      
    }

    protected override void onRetire()
    {
      // The per-round subscriptions made in initBonus are removed here too, and CancelInvoke stops
      // flash and any pending delayed calls.
      eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
      eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
      eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
      eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
      eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
      CancelInvoke();
      base.onRetire();
    }

    public void initBonus()
    {
      LGES.LogWarning("initBonus");
      // The one-shot history restore is subscribed here, so the first offer after init reaches
      // both onBonusTurnOfferFirst and onBonusTurnOffer.
      eventSign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
      m_isActionBetOrRound = false;
      // Both end flags start false; gameEnd and onTurnOffer must set them again before the round
      // can close.
      m_isGameEnd = false;
      m_win = 0;
      m_rounds = 0;
      m_boxCurrent = 0;
      m_contentCurrent = 0;
      m_girlsFree = new List<int>{1, 2, 3, 4};
      if(m_bgBonus != null) m_bgBonus.gameObject.SetActive(true);
      show();
      // Moves the highlight every half second, starting half a second after the round opens.
      InvokeRepeating("flash", 0.5f, 0.5f);
      m_slot.m_sounds.playBonusLoop(0.4f);

      for (int i = 0; i < m_boxesSay.Count; i++)
      {
        m_boxesSay[i].SetActive(false);
        m_boxesSayOutline[i].SetActive(false);

      }

      for (int i = 0; i < m_boxes.Count; i++)
      {
        m_boxes[i].gameObject.SetActive(true);
        m_boxes[i].enable(false);

      }

      for (int i = 0; i < m_boxesContent.Count; i++)
      {
        m_boxesContent[i].gameObject.SetActive(false);
      }

      m_continueBg.SetActive(false);

      m_roundText.text = "";
      m_DeclineText.text = localizable("slots.slots_gusar.freespinq_decline");
      m_collectTopText.text = localizable("slots.slots_gusar.freespinq_collect_top");
      m_collectBottText.text = localizable("slots.slots_gusar.freespinq_collect_bott");
      continueButtonsEnable(false);

      // Stays subscribed until an offer lists a bet or round action.
      eventSign("/event/slot/turn/offer/end", onTurnOffer);
      
    }

    /// <summary>
    /// Handles the server reply to a turn. Example: turn.game=end, action=select, pos=3, freespin=0
    /// gives m_contentCurrent=m_contentEmpty, so animCell plays the lose path; with freespin=7 it
    /// stays 3 and the bubble later shows 7. The box revealed is still m_boxCurrent, set by
    /// selectBox.
    /// </summary>
    protected void onBonusTurnMake(LGEvent e)
    {

      LGData data = e.m_data as LGData;
      if (data.attrInt("id") != VELDETOSlotModel.BONUS_FREESPIN_QUEST)
      {
        return;
      }
      LGES.LogWarning("onBonusTurnMake <turn_make_bonus_on>" + data.toString() + "</turn_make_bonus_on>");   

      if (data.attrStr("turn.game") == "end" && data.attrStr("turn.action") == "select")
      {
        m_contentCurrent = data.attrInt("turn.pos");
        m_freespinCurrent = data.attrInt("turn.freespin");
        if(m_freespinCurrent == 0)
        {
          m_contentCurrent = m_contentEmpty;
        }
        animCell();
      }

      // Every end reply, not only a select, schedules gameEnd 2.5 seconds later, and that call
      // closes the round only if onTurnOffer has already seen a bet or round action.
      if (data.attrStr("turn.game") == "end")
      {
        LGES.LogWarning("onBonusTurnMake invoke gameEnd 2.5s");
        Invoke("gameEnd", 2.5f);
      }

      
    }

    protected void onBonusTurnOfferFirst(LGEvent e)
    {
      // Removes itself before the id check, so it runs at most once per initBonus, whatever bonus
      // the first offer belongs to.
      eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
      m_bonus = e.m_data as LGData; 
      if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_FREESPIN_QUEST)
      {
        return;
      }
      Debug.LogWarning("onBonusTurnOfferFirst m_bonus=" + m_bonus.toString());
      // Entries look like "pos:answer" separated by commas. Example "2:5,4:10" opens boxes 2 and
      // 4, jumps their animations to the end (normalized time 1), drops 2 and 4 from m_girlsFree
      // and shows 5 and 10 in their bubbles.
      string[] arr = new string[0];

      if(m_bonus.isAttr("turn.history"))
      {
        arr = m_bonus.attrStr("turn.history").Split(',');
      }

      // Exact match here, while the collect check below only looks for the substring.
      if(m_bonus.attrStr("turn.actions") == "select")
      {
        for (int i = 0; i < arr.Length; i++)
        {
          int pos = LGCommon.stringToInt(arr[i].Split(':')[0]);
          string answer = arr[i].Split(':')[1];
          int k = pos;
          // The history position is used directly as the box number, so position k maps to box k-1
          // and animation "anim" plus k.
          m_boxes[k - 1].gameObject.SetActive(false);
          m_boxesContent[k - 1].gameObject.SetActive(true);
          m_boxesContent[k - 1].GetComponent<Animator>().Play("anim" + pos.ToString(), -1, 1);
          m_girlsFree.Remove(pos);
          Text[] texts = m_boxesSay[k - 1].GetComponentsInChildren<Text>(true);
          texts[0].text = localizable("slots.slots_gusar.freespinq_give");
          texts[1].text = answer;
          m_boxesSay[k - 1].SetActive(true);
          m_boxesSayOutline[k - 1].SetActive(false);

        } 
      }
      if(m_bonus.attrStr("turn.actions").IndexOf("collect") >= 0)
      {
        // The last entry is left out because onBonusTurnOffer reveals it through animCell; with
        // one entry or none nothing is restored here.
        if(arr.Length > 1)
        {
          for (int i = 0; i < arr.Length - 1; i++)
          {
            int pos = LGCommon.stringToInt(arr[i].Split(':')[0]);
            string answer = arr[i].Split(':')[1];
            int k = pos;
            m_boxes[k - 1].gameObject.SetActive(false);
            m_boxesContent[k - 1].gameObject.SetActive(true);
            m_boxesContent[k - 1].GetComponent<Animator>().Play("anim" + pos.ToString(), -1, 1);
            m_girlsFree.Remove(pos);
            Text[] texts = m_boxesSay[k - 1].GetComponentsInChildren<Text>(true);
            texts[0].text = localizable("slots.slots_gusar.freespinq_give");
            texts[1].text = answer;
            m_boxesSay[k - 1].SetActive(true);
            m_boxesSayOutline[k - 1].SetActive(false);
          } 
        }
      }


    }

    protected void onBonusTurnOffer(LGEvent e)
    {
      m_bonus = e.m_data as LGData; 
      if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_FREESPIN_QUEST)
      {
        return;
      }
      LGES.LogWarning("EVRONIASlotBonusFreespinQuest <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
      string game = m_bonus.attrStr("turn.game");
      m_actions = m_bonus.attrStr("turn.actions");
      m_historyPos = new List<int>();
      m_historyFreespins = new List<int>();
      string[] arr = new string[0];

      if(m_bonus.isAttr("turn.history"))
      {
        LGES.LogWarning("history <history>" + m_bonus.attrStr("turn.history") + "</history>");
        arr = m_bonus.attrStr("turn.history").Split(',');
        // With two history entries this becomes 3.
        m_attemptCurrent = arr.Length + 1;
        for (int i = 0; i < arr.Length; i++)
        {
          string val = arr[i];
          LGES.LogWarning("val <history>" + LGCommon.stringToInt(val.Split(':')[0]).ToString() + "</history>");
          m_historyPos.Add(LGCommon.stringToInt(val.Split(':')[0]));
          m_historyFreespins.Add(LGCommon.stringToInt(val.Split(':')[1]));

        } 
      }

      // The latest history entry supplies the content and spin count. Example "1:3,4:8" gives
      // m_contentCurrent=4 and m_freespinCurrent=8.
      if(m_historyPos.Count > 0) m_contentCurrent = m_historyPos[m_historyPos.Count - 1];

      if(m_historyFreespins.Count > 0) m_freespinCurrent = m_historyFreespins[m_historyFreespins.Count - 1];
      // Taken from history only while no box has been chosen this round; selectBox sets it
      // otherwise.
      if(m_boxCurrent == 0) m_boxCurrent = m_contentCurrent;
      if(m_actions.IndexOf("select") >= 0)
      {
        boxEnable();
        m_continue.SetActive(false);
        m_selectText.text = localizable("slots.slots_gusar.freespinq_select");
        // Two history entries and three attempts give the attempt text with 3 and 3.
        m_roundText.text = localizable("slots.bonus_attempt") + " " +  (arr.Length + 1).ToString() + " " + localizable("slots.from") + " " + m_attempts.ToString();
      }
      
      if(m_actions.IndexOf("collect") >= 0)
      {
        LGES.LogWarning("collect <collect></collect>");
        animCell();
        // The attempt shown is the number of history entries, raised to 1 when there are none.
        int attempt = arr.Length;
        if(attempt == 0) attempt = 1;
        m_roundText.text = localizable("slots.bonus_attempt") + " " + attempt.ToString() + " " + localizable("slots.from") + " " + m_attempts.ToString();
        LGES.LogWarning("CALLL INVOKE");
        // The three-second delay lets animCell's one-second score bubble show before the buttons
        // appear.
        Invoke("continueDialogEnable", 3f);
      }

    }

    protected void boxEnable(bool e = true)
    {
      for (int i = 0; i < m_boxes.Count; i++)
      {
        m_boxes[i].enable(e);
        // Restores the tint on each box whether it is being enabled or disabled.
        m_boxes[i].m_image.color = Color.white;
      }
    }

    public void onCollect()
    {
      LGES.LogWarning("onCollect!!!!");
      
      // The continue buttons stay off from here until a later collect offer re-enables them.
      continueButtonsEnable(false);
      LGData data = LGData.lgData("turn");
      data.attrAddInt("place", 1);
      data.attrAddStr("action", "collect");
      eventSend(m_lgaSlot.eventTurnSend, data);
    }

    public void onDecline()
    {
      LGES.LogWarning("onDecline!!!!");
      // Resets the current box's bubble heading to the default text and hides its outline, undoing
      // what animScore set.
      m_boxesSay[m_boxCurrent - 1].GetComponentsInChildren<Text>(true)[0].text = localizable("slots.slots_gusar.freespinq_give");
      m_boxesSayOutline[m_boxCurrent - 1].SetActive(false);
      m_continueBg.SetActive(false);
      continueButtonsEnable(false);
      LGData data = LGData.lgData("turn");
      data.attrAddInt("place", 1);
      data.attrAddStr("action", "decline");
      eventSend(m_lgaSlot.eventTurnSend, data);
    }

    /// <summary>
    /// Hides the current box's cover and plays its content animation from the start. The empty
    /// content plays the lose sound, stops the loop and ends there; any other content plays the win
    /// sound and shows the score bubble one second later.
    /// </summary>
    protected void animCell(int pos = -1, int girl = -1, int win = -1)
    {
      m_boxes[m_boxCurrent - 1].gameObject.SetActive(false);
      m_boxesContent[m_boxCurrent - 1].gameObject.SetActive(true);
      m_boxesContent[m_boxCurrent - 1].GetComponent<Animator>().Play("anim" + m_contentCurrent.ToString(), -1, 0);

      LGES.LogWarning("animCell m_contentCurrent=" + m_contentCurrent.ToString());
      if (m_contentCurrent == m_contentEmpty)
      {
        m_slot.m_sounds.playBonusLose();
        m_slot.m_sounds.stopBonusLoop();
        return;
      }

      m_slot.m_sounds.playBonusWin(m_contentCurrent);
      Invoke("animScore", 1f);
    }

    protected void animScore()
    {
      LGES.LogWarning("animScore <animScore>"+m_freespinCurrent.ToString() +" pos="+ m_boxCurrent.ToString()+"</animScore>");
      var texts = m_boxesSay[m_boxCurrent - 1].GetComponentsInChildren<Text>(true);
      texts[0].text = localizable("slots.slots_gusar.freespinq_llgive");
      texts[1].text = m_freespinCurrent.ToString();
      m_boxesSay[m_boxCurrent - 1].SetActive(true);
      m_boxesSayOutline[m_boxCurrent - 1].SetActive(true);
    }

    protected void continueDialogEnable()
    {
      LGES.LogWarning("MAKE INVOKE");
      continueButtonsEnable(true);
      // Writes the spin count on the second continue button, so the list needs at least two
      // entries.
      m_continue_btns[1].GetComponentInChildren<Text>(true).text = m_freespinCurrent.ToString();
      m_continueBg.SetActive(true);
      m_continue.SetActive(true);
      
    }

    protected void continueButtonsEnable(bool el = true)
    {
      for (int i = 0; i < m_continue_btns.Count; i++)
      {
        m_continue_btns[i].setActive(el);
        m_continue_btns[i].enable(el);
      }
    }
    bool m_isGameEnd;
    /// <summary>
    /// Whichever of gameEnd and onTurnOffer runs second with both flags set closes the round.
    /// </summary>
    protected void gameEnd()
    {
      m_isGameEnd = true;
      if(m_isGameEnd && m_isActionBetOrRound)
      {
        gameEndAndEventSend();
      }
    }
    bool m_isActionBetOrRound;
    /// <summary>
    /// Listens for the slot's own turn offers after the bonus; seeing a bet or round action sets
    /// the flag and stops listening.
    /// </summary>
    protected void onTurnOffer(LGEvent e)
    {
      LGData turn = e.m_data as LGData;
      string actions = turn.attrStr("turn.actions");

      Debug.LogWarning("onTurnOffer actions ===" + actions);
      if(actions != null)
      {
        if(actions.IndexOf("bet") >= 0 || actions.IndexOf("round") >= 0)
        {
          m_isActionBetOrRound = true;
          eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
        }
      }

      LGES.LogWarning("onTurnOffer and gameEnd!!!!");
      if(m_isGameEnd && m_isActionBetOrRound)
      {
        gameEndAndEventSend();
      }
    }

    protected void gameEndAndEventSend()
    {
      CancelInvoke("flash");
      // Reports the bonus id, a zero and the last content number on the bus, then tears down
      // sound, buttons and panel.
      VELDETOSlotBonusOrGambleResult res = new VELDETOSlotBonusOrGambleResult(m_id, 0, m_contentCurrent);
      m_slot.m_sounds.stopBonusLoop();
      eventSend("/event/slot/bonus/end", res);
      m_continueBg.SetActive(false);
      continueButtonsEnable(false);
      hide();
      if(m_bgBonus != null) m_bgBonus.gameObject.SetActive(false);
    }

    /// <summary>
    /// The clicked box becomes m_boxCurrent, but the position sent is chosen separately. With no
    /// history, boxes 1 to 3 send their own number; box 4 or any later attempt draws a random free
    /// position. Example: history [2] leaves {1,3,4}, Random.Range(0,3) picks index 0 to 2.
    /// m_historyPos is created in onBonusTurnOffer, so an offer must arrive before any pick.
    /// </summary>
    public void selectBox(int pos)
    {
      LGES.LogWarning("selectBox!!!! pos=" + pos.ToString());
      m_boxCurrent = pos;
      int girl;
      if(m_historyPos.Count == 0)
      {
        if(m_boxCurrent == 1 || m_boxCurrent == 2 || m_boxCurrent == 3)
        {
          girl = m_boxCurrent;
          m_girlsFree.Remove(girl);
        }
        else
        {
          
          for (int i = 0; i < m_historyPos.Count; i++)
          {
            m_girlsFree.Remove(m_historyPos[i]);
          }
          girl = Random.Range(0, m_girlsFree.Count);
          girl = m_girlsFree[girl];
        }

        
        
      }
      else
      {
        for (int i = 0; i < m_historyPos.Count; i++)
        {
          m_girlsFree.Remove(m_historyPos[i]);
        }
        girl = Random.Range(0, m_girlsFree.Count);
        girl = m_girlsFree[girl];

      }
      
      LGES.LogWarning("girl!!!! girl=" + girl.ToString());
      // All boxes are disabled so only one pick is sent per offer; the next select offer turns
      // them back on.
      boxEnable(false);
      for (int i = 0; i < m_boxesSay.Count; i++)
      {
        m_boxesSay[i].GetComponentsInChildren<Text>(true)[0].text = localizable("slots.slots_gusar.freespinq_give");
        m_boxesSayOutline[i].SetActive(false);
      }
      
      m_selectText.text = "";
      LGData data = LGData.lgData("turn");
      data.attrAddInt("place", 1);
      data.attrAddStr("action", "select");
      data.attrAddInt("pos", girl);
      eventSend(m_lgaSlot.eventTurnSend, data);

    }

    protected int m_id = 0;
    [SerializeField] protected Text m_roundText;
    [SerializeField] protected Text m_selectText;
    [SerializeField] protected Text m_collectTopText;
    [SerializeField] protected Text m_collectBottText;
    [SerializeField] protected Text m_spinsText;
    [SerializeField] protected Text m_DeclineText;
    [SerializeField] protected Image m_bgBonus;
    [SerializeField] protected GameObject m_continue;
    [SerializeField] protected GameObject m_continueBg;
    /// <summary>
    /// These lists are parallel to m_boxes and indexed by box number minus one.
    /// </summary>
    [SerializeField] protected System.Collections.Generic.List<Image> m_boxesContent;
    [SerializeField] protected System.Collections.Generic.List<GameObject> m_boxesSay;
    [SerializeField] protected System.Collections.Generic.List<GameObject> m_boxesSayOutline;
    [SerializeField] protected System.Collections.Generic.List<LGGameButton> m_boxes;
    [SerializeField] protected System.Collections.Generic.List<LGGameButton> m_continue_btns;
    protected string m_action;
    protected string m_actions;
    protected List<LGGameButton> m_buttons;
    protected int m_stepBonus = 0;

    protected LGASlotTemplate m_lgaSlot;
    protected LGData m_bonus;
    [SerializeField] protected LGWSlot m_slot;
    protected int m_pos = 0;
    protected int m_contentCurrent = 0;
    [SerializeField] protected int[] m_contentArr;
    /// <summary>
    /// Content number that animCell treats as the losing reveal; onBonusTurnMake substitutes it
    /// when a round ends with zero spins.
    /// </summary>
    [SerializeField] private int m_contentEmpty;
    protected string m_handle;

    /// <summary>
    /// While the pointer is over any button, every other outline is turned off and the cycle
    /// pauses. Otherwise the outline moves from the first enabled outlined button to the next
    /// enabled one, wrapping to the start; with no outlined button the search starts at index 1, so
    /// index 0 is reached only by wrapping. With no enabled button the outlines stay unchanged.
    /// </summary>
    protected void flash()
    {
      if(!isShow()) return;
      for (int j = 0; j < m_buttons.Count; j++)
      {
        LGGameButton btn = m_buttons[j];
        
        if (btn.isPointerEnter())
        {
          for (int i = 0; i < m_buttons.Count; i++)
          {
            btn = m_buttons[i];
            if (i != j)
            {
              btn.GetComponent<Outline>().enabled = false;
            }
          }
          return;
        }
      }

      int active = 0;
      int activeNext = -1;
      for (int i = 0; i < m_buttons.Count; i++)
      {
        LGGameButton btn = m_buttons[i];
        if (btn.isEnable() && btn.GetComponent<Outline>().enabled == true)
        {
          btn.GetComponent<Outline>().enabled = false;
          active = i;
          break;
        }
      }

      for (int i = active + 1; i < m_buttons.Count; i++)
      {
        if (m_buttons[i].isEnable())
        {
          activeNext = i;
          break;
        }
      }

      if (activeNext == -1)
      {
        for (int i = 0; i < active; i++)
        {
          if (m_buttons[i].isEnable())
          {
            activeNext = i;
            break;
          }
        }
      }

      if (activeNext >= 0)
      {
        for (int i = 0; i < m_buttons.Count; i++)
        {
          if (i != activeNext)
          {
            m_buttons[i].GetComponent<Outline>().enabled = false;
          }
        }

        m_buttons[activeNext].GetComponent<Outline>().enabled = true;
      }
    }

    
  }
}
