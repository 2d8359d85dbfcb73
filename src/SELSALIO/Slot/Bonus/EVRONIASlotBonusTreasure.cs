/*
 * Runs a pick-a-box bonus round on a slot. Each turn offer from the server carries a table that
 * describes every box, and the class redraws the whole board from that table instead of tracking
 * picks itself. onCreate wires the event handlers and starts a half-second highlight timer. The
 * gamble-init event with a matching id calls initBonus, which resets and shows the board, and
 * selectBox sends the player's pick. An offer with action "exit" schedules the win popup and
 * gameEnd; gameEnd sends an exit turn and waits for the turn-offer-end event before it reports the
 * bonus as finished and hides the board.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Bonus
{
    public class EVRONIASlotBonusTreasure : EVRONIAObject, ILGVSlotBonus
    {
        protected int m_cells;
        /// <summary>
        /// Base number of picks, set to 3 by initBonus. boxMoneySet adds the attempts won from
        /// boxes and subtracts the boxes already opened to get m_rounds.
        /// </summary>
        protected int m_attempts;
        protected int m_attemptCurrent;
        protected int m_cellCurrent;
        protected int m_pos;
        protected int m_points;
        protected int m_win;
        protected int m_rounds;
        /// <summary>
        /// Parallel lists rebuilt on every offer, with one entry per opened box in table order: its
        /// 1-based position, the points it paid and the extra attempts it granted.
        /// </summary>
        List<int> m_historyPos;
        List<int> m_historyPoints;
        List<int> m_historyPlus;
        protected int m_id;
        protected string m_action;
        protected string m_actions;
        protected int m_stepBonus;
        protected LGASlotTemplate m_lgaSlot;
        protected LGData m_bonus;
        [SerializeField] protected LGWSlot m_slot;
        [SerializeField] protected Text m_headText;
        [SerializeField] protected Text m_roundText;
        [SerializeField] protected Text m_winText;
        [SerializeField] protected Image m_bdBonus;
        [SerializeField] protected Image m_winPopup;
        /// <summary>
        /// Paired by index with m_boxes: entry i is the content image of box i, so this list needs
        /// at least as many entries as m_boxes.
        /// </summary>
        [SerializeField] protected List<Image> m_boxesContent = null;
        [SerializeField] protected List<LGGameButton> m_boxes = null;
        /// <summary>
        /// Index 0 is used at start and for empty boxes, 1 for boxes that paid points and 2 for
        /// boxes that granted attempts, matching the table types read in onBonusTurnOffer.
        /// </summary>
        [SerializeField] protected Sprite[] m_contentSprite;
        /// <summary>
        /// Copy of m_boxes that flash cycles through; it is filled once in onCreate.
        /// </summary>
        protected List<LGGameButton> m_buttons;
        protected bool m_isFeespin;
        protected bool m_isMulty;
        protected string m_handle;

        protected override void onCreate()
        {
            base.onCreate();
            m_lgaSlot = m_context as LGASlotTemplate;
            // When no slot is assigned in the inspector, the search goes upward from this object
            // and then from its parent. One must be found, because the game handle is read from it
            // right after.
            if (m_slot == null) m_slot = GetComponentInParent<LGWSlot>();
            if (m_slot == null) m_slot = transform.parent.GetComponentInParent<LGWSlot>();
            // The handle forms the localization key of the head text in initBonus.
            m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();
            m_id = VELDETOSlotModel.BONUS_TYPE_TREASURE;
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
            m_buttons = new List<LGGameButton>();
            m_buttons.AddRange(m_boxes);
            if (m_bdBonus != null) m_bdBonus.gameObject.SetActive(false);
            // Each box gets its closed look and is disabled. Boxes stay unclickable until an offer
            // with action "open" enables them.
            for (int i = 0; i < m_boxes.Count; i++)
            {
                Animator animator = m_boxesContent[i].GetComponent<Animator>();
                if (animator != null && animator.isActiveAndEnabled)
                {
                    animator.Play("start_content");
                }
                else
                {
                    m_boxesContent[i].sprite = m_contentSprite[0];
                }
                m_boxes[i].GetComponent<Outline>().enabled = false;
                m_boxes[i].enable(false);
            }
            // Seeds the highlight on the first box so flash has a starting point; m_boxes must not
            // be empty.
            m_boxes[0].GetComponent<Outline>().enabled = true;
            // flash runs every 0.5 seconds after a 0.5 second delay until CancelInvoke in
            // onRetire.
            InvokeRepeating("flash", 0.5f, 0.5f);
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
        }

        protected void onBonusInit(LGEvent e)
        {
            // The event data must be a boxed int bonus id, or the cast throws. Only a matching id
            // starts this board, so several bonus views can listen to the same event.
            int id = (int)e.m_data;
            if (m_id == id) initBonus();
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            // Also drops any pending gameEnd or winPopUpEnable call scheduled by an exit offer.
            CancelInvoke();
            base.onRetire();
        }

        public void initBonus()
        {
            LGES.LogWarning("initBonus");
            m_win = 0;
            m_rounds = 0;
            // Three base picks; the server's table later decides how many remain, through
            // boxMoneySet.
            m_attempts = 3;
            m_winPopup.gameObject.SetActive(false);
            if (m_bdBonus != null) m_bdBonus.gameObject.SetActive(true);
            show();
            m_headText.text = localizable("slots." + m_handle + ".bonus_boxes_head");
            m_slot.m_sounds.playBonusLoop();
            // Boxes hidden by earlier opens are reactivated here but stay disabled until the first
            // open offer.
            for (int i = 0; i < m_boxes.Count; i++)
            {
                Animator animator = m_boxesContent[i].GetComponent<Animator>();
                if (animator != null)
                {
                    animator.Play("start_content");
                }
                else
                {
                    m_boxesContent[i].sprite = m_contentSprite[0];
                }
                m_boxes[i].gameObject.SetActive(true);
                m_boxes[i].enable(false);
            }
        }

        /// <summary>
        /// Moves the outline to the next enabled button on each tick, wrapping around, unless the
        /// pointer is over a button. Example with five buttons, where 0, 2 and 4 are enabled and 2
        /// is outlined: fi is 2 and si is 4. On the next tick fi is 4, nothing enabled follows it,
        /// and the wrap search finds 0.
        /// </summary>
        protected void flash()
        {
            // Does nothing while the board is hidden.
            if (!isShow()) return;
            for (int i = 0; i < m_buttons.Count; i++)
            {
                LGGameButton button = m_buttons[i];
                // A hovered button keeps whatever outline it has and every other outline is
                // cleared, so the cycling pauses under the pointer.
                if (button.isPointerEnter())
                {
                    for (int j = 0; j < m_buttons.Count; j++)
                    {
                        button = m_buttons[j];
                        if (j != i)
                        {
                            button.GetComponent<Outline>().enabled = false;
                        }
                    }
                    return;
                }
            }
            // fi stays 0 when no enabled button is outlined, so the forward search then starts at
            // index 1.
            int fi = 0;
            int si = -1;
            for (int i = 0; i < m_buttons.Count; i++)
            {
                LGGameButton button = m_buttons[i];
                if (button.isEnable() && button.GetComponent<Outline>().enabled == true)
                {
                    button.GetComponent<Outline>().enabled = false;
                    fi = i;
                    break;
                }
            }
            for (int i = fi + 1; i < m_buttons.Count; i++)
            {
                if (m_buttons[i].isEnable())
                {
                    si = i;
                    break;
                }
            }
            // Wraps around to the buttons before the one just cleared.
            if (si == -1)
            {
                for (int i = 0; i < fi; i++)
                {
                    if (m_buttons[i].isEnable())
                    {
                        si = i;
                        break;
                    }
                }
            }
            // If no other enabled button is found, no outline is set on this tick.
            if (si >= 0)
            {
                for (int i = 0; i < m_buttons.Count; i++)
                {
                    if (i != si)
                    {
                        m_buttons[i].GetComponent<Outline>().enabled = false;
                    }
                }
                m_buttons[si].GetComponent<Outline>().enabled = true;
            }
        }

        protected void onBonusTurnOffer(LGEvent e)
        {
            m_bonus = e.m_data as LGData;
            // Every turn offer arrives here; offers for other bonus ids are ignored.
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_TREASURE) return;
            LGES.LogWarning("EVRONIASlotBonusTreasuryFind <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");

            m_actions = m_bonus.attrStr("turn.actions");
            m_historyPos = new List<int>();
            m_historyPoints = new List<int>();
            m_historyPlus = new List<int>();

            // Other actions leave the board as it is, apart from the history lists that were just
            // cleared.
            if (m_actions == "open" || m_actions == "exit")
            {
                // The table is a comma-separated list with one "type:value" entry per box, where
                // entry i describes box i+1. Type 0 is an unopened box and is skipped, so its
                // value part is never read. Type 1 is empty, 2 pays value points and 3 grants
                // value extra attempts. Example: "0:0,2:50,3:1" leaves box 1 closed, records box 2
                // with 50 points and records box 3 with one extra attempt.
                string table = m_bonus.attrStr("turn.table");
                for (int i = 0; i < table.Split(',').Length; i++)
                {
                    int type = LGCommon.stringToInt(table.Split(',')[i].Split(':')[0]);
                    if (type == 0) continue;
                    int value = LGCommon.stringToInt(table.Split(',')[i].Split(':')[1]);
                    int pos = i + 1;
                    int points = 0;
                    int attempts = 0;
                    Animator animator = m_boxesContent[pos - 1].GetComponent<Animator>();
                    if (type == 1)
                    {
                        if (animator != null)
                        {
                            // Only a box still in its closed state is animated, so boxes opened on
                            // earlier offers are not replayed when the full table arrives again.
                            if (animator.GetCurrentAnimatorStateInfo(0).IsName("start_content"))
                            {
                                animator.Play("empty_content");
                            }
                        }
                        else
                        {
                            m_boxesContent[pos - 1].sprite = m_contentSprite[0];
                        }
                    }
                    if (type == 3)
                    {
                        attempts = value;
                        // Attempt boxes always get sprite 2, whether or not they have an Animator.
                        m_boxesContent[pos - 1].sprite = m_contentSprite[2];
                    }
                    if (type == 2)
                    {
                        points = value;
                        if (animator != null)
                        {
                            if (animator.GetCurrentAnimatorStateInfo(0).IsName("start_content"))
                            {
                                // Random.Range with int bounds excludes the maximum, so one of
                                // content1 to content3 plays.
                                int rnd = UnityEngine.Random.Range(1, 4);
                                animator.Play("content" + rnd.ToString());
                            }
                        }
                        else
                        {
                            m_boxesContent[pos - 1].sprite = m_contentSprite[1];
                        }
                    }
                    m_historyPoints.Add(points);
                    m_historyPos.Add(pos);
                    m_historyPlus.Add(attempts);
                    // The opened box's button is deactivated so it can no longer be picked.
                    m_boxes[pos - 1].gameObject.SetActive(false);
                }
                // With the example table the histories hold two boxes, so m_rounds is 3 + 1 - 2 =
                // 2 and m_win is 50.
                boxMoneySet();
                // On exit the board is locked, the popup appears after 1.5 seconds only if
                // something was won, and gameEnd follows at 3.5 seconds. On open every box is
                // enabled again, including the ones already hidden.
                if (m_actions == "exit")
                {
                    if (m_win > 0) Invoke("winPopUpEnable", 1.5f);
                    Invoke("gameEnd", 3.5f);
                    boxEnable(false);
                }
                else
                {
                    boxEnable(true);
                }
            }
        }

        protected void winPopUpEnable()
        {
            m_winPopup.gameObject.SetActive(true);
            m_winPopup.gameObject.GetComponentInChildren<Text>().text = m_win.ToString();
            m_slot.m_sounds.playBonusEnd(true);
        }

        protected void boxEnable(bool e = true)
        {
            for (int i = 0; i < m_boxes.Count; i++)
            {
                m_boxes[i].enable(e);
                // Also clears any tint by setting every box image back to white.
                m_boxes[i].m_image.color = Color.white;
            }
        }

        protected void boxMoneySet()
        {
            // Totals are derived from the whole history each time rather than added to earlier
            // values, so repeated offers with the same table give the same numbers.
            int gotAttempts = m_historyPos.Count;
            m_rounds = m_attempts + plusAttemptsCalc() - gotAttempts;
            int win = 0;
            for (int i = 0; i < m_historyPos.Count; i++)
            {
                int points = m_historyPoints[i];
                win += points;
            }
            m_win = win;
            m_winText.text = m_win.ToString();
            m_roundText.text = m_rounds.ToString();
        }

        protected int plusAttemptsCalc()
        {
            int plus = 0;
            for (int i = 0; i < m_historyPlus.Count; i++)
            {
                plus += m_historyPlus[i];
            }
            return plus;
        }

        public void selectBox(int pos)
        {
            // Locks all boxes at once so a second pick cannot be sent before the server answers;
            // the next open offer unlocks them.
            boxEnable(false);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "open");
            // pos is sent unchanged as coord.
            data.attrAddInt("coord", pos);
            eventSend(m_lgaSlot.eventTurnSend, data);
        }

        protected void onBonusTurnMake(LGEvent e)
        {
            // Only plays sounds; the board itself is redrawn by the next turn offer. A win and an
            // extra attempt on the same turn play both sounds, and the lose sound plays only for
            // an open that gave neither.
            LGData data = e.m_data as LGData;
            if (data.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_TREASURE) return;
            LGES.LogWarning("EVRONIASlotBonusTreasuryFind <turn_make_bonus>" + data.toString() + "</turn_make_bonus>");

            string actions = data.attrStr("turn.actions");
            int win = data.attrInt("turn.win");
            if (win > 0)
            {
                m_slot.m_sounds.playBonusWin();
            }
            int addopen = data.attrInt("turn.addopen");
            if (addopen > 0)
            {
                m_slot.m_sounds.playBonusAttempt();
            }
            if (actions == "open" && win == 0 && addopen == 0)
            {
                m_slot.m_sounds.playBonusLose();
            }
        }

        protected void gameEnd()
        {
            // Subscribes before sending the exit turn so the end event that answers it is not
            // missed.
            eventSign("/event/slot/turn/offer/end", onTurnOffer);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "exit");
            eventSend(m_lgaSlot.eventTurnSend, data);
        }

        protected void onTurnOffer(LGEvent e)
        {
            // One-shot handler: it unsubscribes first, so it runs once per gameEnd.
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            m_slot.m_sounds.stopBonusLoop();
            // Reports the end of this bonus with id m_id and a win value of 0.
            VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, 0, null);
            eventSend("/event/slot/bonus/end", result);
            hide();
            if (m_bdBonus != null) m_bdBonus.gameObject.SetActive(false);
        }
    }
}
