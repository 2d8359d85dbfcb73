/*
 * Runs a treasure-hunt bonus in which the player picks cells one at a time and, when the server's
 * offer allows it, may collect or decline between picks. initBonus resets the cells and registers
 * a one-shot handler that replays the saved history on the first offer. onBonusTurnOffer handles
 * every offer, enabling the allowed controls and counting the remaining attempts from that
 * history. selectCell, collect and decline send turn events. onBonusTurnMake animates a picked
 * cell and, when the server reports that the game has ended, chains gameOver and gameEnd, which
 * report m_win and hide the view. The cell loops skip the last two entries of m_buttons, while
 * flash cycles over all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Common;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Bonus
{
    public class EVRONIASlotBonusTreasuryfind : EVRONIAObject, ILGVSlotBonus
    {
        protected int m_id;
        protected string m_action;
        protected string m_actions;
        protected LGASlotTemplate m_lgaSlot;
        protected LGData m_bonus;
        [SerializeField] protected LGWSlot m_slot;
        /// <summary>
        /// animCell draws one of the first four sprites at random, so at least four are needed.
        /// </summary>
        [SerializeField] protected List<Sprite> m_treasureSprite = null;
        [SerializeField] protected List<Image> m_treasureImage = null;
        /// <summary>
        /// Cells occupy all but the last two entries, since the cell loops stop at Count - 2. Index
        /// i lines up with m_scores[i] and m_treasureImage[i] for the cell at position i + 1.
        /// </summary>
        [SerializeField] protected List<LGGameButton> m_buttons = null;
        [SerializeField] protected List<Text> m_scores = null;
        [SerializeField] protected LGGameButton m_btnCollect = null;
        [SerializeField] protected LGGameButton m_btnDecline = null;
        [SerializeField] protected Text m_txtAttempts = null;
        [SerializeField] protected Text m_txtAttemptsTitle = null;
        /// <summary>
        /// Attempts per bonus, set in the inspector. The remaining count shown is this value minus
        /// the history length.
        /// </summary>
        [SerializeField] protected int m_attempts;
        protected int m_attemptsCurrent;
        [SerializeField] protected GameObject m_gameover = null;
        /// <summary>
        /// m_min and m_max bound the win-to-bet ratio that animCell maps onto animation tiers 1 to
        /// 5.
        /// </summary>
        [SerializeField] public int m_min;
        [SerializeField] public int m_max;
        protected bool m_isSelect;
        protected bool m_isCollect;
        protected bool m_isDecline;
        /// <summary>
        /// m_pos and m_win hold the last picked cell and its win; the delayed animScore and
        /// gameOver read them.
        /// </summary>
        protected int m_pos;
        protected int m_win;
        protected int m_bet;

        protected override void onCreate()
        {
            base.onCreate();
            m_lgaSlot = m_context as LGASlotTemplate;
            if (m_slot == null) m_slot = GetComponentInParent<LGWSlot>();
            if (m_slot == null) m_slot = transform.parent.GetComponentInParent<LGWSlot>();
            m_id = VELDETOSlotModel.BONUS_TYPE_TREASURYFIND;
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
            // Score labels start hidden and appear only when a cell is revealed.
            for (int i = 0; i < m_scores.Count; i++)
            {
                m_scores[i].gameObject.SetActive(false);
            }
            // Button 0 gets the starting outline and keeps its enabled state. Every other button,
            // including the last two, is disabled until an offer enables it.
            m_buttons[0].GetComponent<Outline>().enabled = true;
            for (int i = 1; i < m_buttons.Count; i++)
            {
                m_buttons[i].GetComponent<Outline>().enabled = false;
                m_buttons[i].enable(false);
            }
            m_gameover.SetActive(false);
            m_attemptsCurrent = m_attempts;
            m_btnCollect.GetComponentInChildren<Text>().text = localizable("slots." + m_slot.m_modelSlot.handle() + ".bonus_collect");
            m_btnDecline.GetComponentInChildren<Text>().text = localizable("slots." + m_slot.m_modelSlot.handle() + ".bonus_decline");
            m_txtAttemptsTitle.text = localizable("slots.bonus_left") + ":";
            m_isSelect = true;
            InvokeRepeating("flash", 0.5f, 0.5f);
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            CancelInvoke();
            base.onRetire();
        }

        protected void onBonusInit(LGEvent e)
        {
            int id = (int)e.m_data;
            if (m_id == id) initBonus();
        }

        public void initBonus()
        {
            Debug.LogWarning("initBonus");
            show();
            // Returns each cell to its idle state, which is named normal1, normal2 and so on by
            // position.
            for (int i = 0; i < m_buttons.Count - 2; i++)
            {
                m_buttons[i].GetComponent<Animator>().Play("normal" + (i + 1).ToString());
            }
            m_gameover.SetActive(false);
            // Registered on every initBonus alongside the permanent onBonusTurnOffer, so the first
            // offer after it reaches both handlers.
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
            m_slot.m_sounds.playBonusSuperLoop();
        }

        /// <summary>
        /// Rotates the highlight in the same way as the treasure-box board. Hovering a button
        /// freezes the highlight; otherwise the outline moves to the next enabled button, wrapping
        /// around, and the last two buttons take part whenever they are enabled.
        /// </summary>
        protected void flash()
        {
            if (!isShow()) return;
            for (int i = 0; i < m_buttons.Count; i++)
            {
                LGGameButton button = m_buttons[i];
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

        protected void onBonusTurnOfferFirst(LGEvent e)
        {
            // The handler removes itself before the id check, so it runs only for the first offer
            // after initBonus, whichever bonus that offer belongs to.
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
            m_bonus = e.m_data as LGData;
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_TREASURYFIND) return;
            m_actions = m_bonus.attrStr("turn.actions");
            m_isSelect = (m_actions == "select");
            m_isCollect = (m_actions.Contains("collect"));
            m_isDecline = (m_actions.Contains("decline"));
            if (m_bonus.isAttr("turn.history"))
            {
                // Each history entry is colon-separated: field 0 is the 1-based cell and field 2
                // its win, and the middle field is not read.
                string[] history = m_bonus.attrStr("turn.history").Split(',');
                for (int i = 0; i < history.Length; i++)
                {
                    int pos = LGCommon.stringToInt(history[i].Split(':')[0]);
                    int win = LGCommon.stringToInt(history[i].Split(':')[2]);
                    // Set before animCell, which picks the cell's tier from m_win.
                    m_win = win;
                    // Normalized time 1 jumps the reveal animation to its end and shows the score
                    // at once, with no delay.
                    animCell(1, pos, win);
                    // While selecting, every past cell is greyed; otherwise only the last history
                    // entry stays white.
                    if (m_isSelect)
                    {
                        m_buttons[pos - 1].m_image.color = new Color(0.5f, 0.5f, 0.5f);
                    }
                    else
                    {
                        if (i < history.Length - 1)
                        {
                            m_buttons[pos - 1].m_image.color = new Color(0.5f, 0.5f, 0.5f);
                        }
                        else
                        {
                            m_buttons[pos - 1].m_image.color = Color.white;
                        }
                    }
                }
            }
        }

        protected void onBonusTurnOffer(LGEvent e)
        {
            m_bonus = e.m_data as LGData;
            // Handles every offer for this bonus. select must be the whole turn.actions string,
            // while collect and decline are matched as substrings.
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_TREASURYFIND) return;
            m_actions = m_bonus.attrStr("turn.actions");
            m_isSelect = (m_actions == "select");
            m_isCollect = (m_actions.Contains("collect"));
            m_isDecline = (m_actions.Contains("decline"));
            // These buttons are only switched on here; collect, decline and gameEnd switch them
            // off.
            if (m_isCollect) m_btnCollect.enable(true);
            if (m_isDecline) m_btnDecline.enable(true);
            // All cells are set first and the history loop below disables the opened ones, so this
            // order must stay.
            if (m_isSelect)
            {
                boxEnable(true, false);
            }
            else
            {
                boxEnable(false, false);
            }

            if (m_bonus.isAttr("turn.history"))
            {
                string[] history = m_bonus.attrStr("turn.history").Split(',');
                // Example: with m_attempts 5 and two history entries, 3 attempts remain. This
                // overwrites the local decrement done in selectCell.
                m_attemptsCurrent = m_attempts - history.Length;
                for (int i = 0; i < history.Length; i++)
                {
                    int pos = LGCommon.stringToInt(history[i].Split(':')[0]);
                    m_buttons[pos - 1].enable(false);
                    if (m_isSelect)
                    {
                        // Opened cells shrink their score to 0.7 scale and are greyed. When not
                        // selecting, the latest cell keeps full scale and stays white.
                        m_scores[pos - 1].rectTransform.localScale = new Vector3(0.7f, 0.7f, 1);
                        m_buttons[pos - 1].m_image.color = new Color(0.5f, 0.5f, 0.5f);
                    }
                    else
                    {
                        m_scores[pos - 1].rectTransform.localScale = new Vector3(0.7f, 0.7f, 1);
                        if (i < history.Length - 1)
                        {
                            m_buttons[pos - 1].m_image.color = new Color(0.5f, 0.5f, 0.5f);
                        }
                        else
                        {
                            m_scores[pos - 1].rectTransform.localScale = new Vector3(1, 1, 1);
                            m_buttons[pos - 1].m_image.color = Color.white;
                        }
                    }
                }
            }
            else
            {
                m_attemptsCurrent = m_attempts;
            }
            m_txtAttempts.text = m_attemptsCurrent.ToString();
        }

        protected void boxEnable(bool e = true, bool tint = false)
        {
            // Touches only the cells, not the last two buttons. With tint the cells are greyed to
            // 0.7; otherwise they are reset to white.
            for (int i = 0; i < m_buttons.Count - 2; i++)
            {
                m_buttons[i].enable(e);
                if (tint) m_buttons[i].m_image.color = new Color(0.7f, 0.7f, 0.7f);
                else m_buttons[i].m_image.color = Color.white;
            }
        }

        public void decline()
        {
            // Both buttons are disabled before sending so the choice cannot go out twice.
            m_btnCollect.enable(false);
            m_btnDecline.enable(false);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "decline");
            eventSend(m_lgaSlot.eventTurnSend, data);
            m_slot.m_sounds.playBonusSuperAttemptLose();
        }

        public void collect()
        {
            // Both buttons are disabled before sending so the choice cannot go out twice.
            m_btnCollect.enable(false);
            m_btnDecline.enable(false);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "collect");
            eventSend(m_lgaSlot.eventTurnSend, data);
            m_slot.m_sounds.playBonusSuperAttemptWin();
        }

        public void selectCell(int pos)
        {
            // Locks every enabled cell so no second pick is sent before the server answers; the
            // next select offer enables the unopened ones again.
            for (int i = 0; i < m_buttons.Count - 2; i++)
            {
                LGGameButton button = m_buttons[i];
                if (button.isEnable())
                {
                    button.enable(false);
                    button.m_image.color = Color.white;
                }
            }
            // Decremented locally for immediate feedback; the next offer recomputes it from the
            // history.
            m_attemptsCurrent--;
            m_txtAttempts.text = m_attemptsCurrent.ToString();
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "select");
            data.attrAddInt("pos", pos);
            eventSend(m_lgaSlot.eventTurnSend, data);
        }

        protected void onBonusTurnMake(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            if (data.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_TREASURYFIND) return;
            // Reads turn.action in the singular, while offers use turn.actions.
            m_action = data.attrStr("turn.action");
            if (m_action == "select")
            {
                m_win = data.attrInt("turn.win");
                m_pos = data.attrInt("turn.pos");
                // Normalized time 0 plays the reveal from the start and shows the score one second
                // later.
                animCell(0, m_pos, m_win);
            }
            if (data.attrStr("turn.game") == "end")
            {
                // After a pick, the end waits 3.5 seconds so the reveal and score can play; after
                // collect or decline it waits 1.5 seconds.
                if (m_action == "select")
                {
                    Invoke("gameOver", 3.5f);
                }
                else
                {
                    Invoke("gameOver", 1.5f);
                }
            }
        }

        protected void animCell(float normalizedTime = 0, int pos = -1, int win = 0)
        {
            // The tier comes from the ratio of m_win to the current bet, not from the win
            // parameter, which is used only for the immediate score.
            m_slot.m_sounds.playBonusSuperTurn();
            Animator animator = m_buttons[pos - 1].GetComponent<Animator>();
            m_bet = m_slot.m_modelSlot.bet();
            // m_win / m_bet is integer division done before the float cast, so fractions are
            // dropped. Example: m_win 500, bet 50, m_min 0 and m_max 20 give (10 - 0) / 20 = 0.5
            // and ceil(2.5) = 3. A bet of 50 is below 100, so the tier drops to 2; a bet of 40 or
            // less would subtract 3 and clamp to 1.
            float delimiter = ((float)(m_win / m_bet) - m_min) / (m_max - m_min);
            int val = Mathf.CeilToInt(5 * delimiter);
            if (m_bet <= 40) val -= 3;
            else if (m_bet < 100) val--;
            if (val > 5) val = 5;
            if (val < 1) val = 1;
            // Integer Random.Range excludes 5, so one of the first four treasure sprites is drawn.
            int rnd = UnityEngine.Random.Range(1, 5);
            m_treasureImage[pos - 1].sprite = m_treasureSprite[rnd - 1];
            // States are named anim{pos}_{tier}, so each cell's Animator needs its own set of
            // tiered reveal states.
            animator.Play("anim" + pos.ToString() + "_" + val.ToString(), -1, normalizedTime);
            if (normalizedTime == 0)
            {
                // Invoke cannot pass arguments, so the delayed call uses the parameterless
                // overload, which reads m_pos and m_win.
                Invoke("animScore", 1);
            }
            else
            {
                animScore(pos, win);
            }
        }

        protected void animScore()
        {
            // Reads m_pos and m_win when it fires, so it shows whatever values they hold at that
            // moment.
            m_scores[m_pos - 1].gameObject.SetActive(true);
            m_scores[m_pos - 1].text = VELDETOSlotUtil.points(m_win);
            m_scores[m_pos - 1].GetComponent<Animation>().Play("score_anim");
        }

        protected void animScore(int pos, int win)
        {
            m_scores[pos - 1].gameObject.SetActive(true);
            m_scores[pos - 1].text = VELDETOSlotUtil.points(win);
            m_scores[pos - 1].GetComponent<Animation>().Play("score_anim");
        }

        protected void gameOver()
        {
            // Shows m_win, the last win value stored, and ends the bonus three seconds later.
            m_gameover.SetActive(true);
            m_slot.m_sounds.stopBonusSuperLoop();
            m_slot.m_sounds.playBonusSuperWin();
            m_gameover.GetComponentInChildren<Text>().text = VELDETOSlotUtil.points(m_win);
            Invoke("gameEnd", 3);
        }

        protected void gameEnd()
        {
            // Resets the cells, buttons, idle animations and score labels so that the next
            // initBonus starts from the initial look.
            boxEnable(false);
            m_btnCollect.enable(false);
            m_btnDecline.enable(false);
            for (int i = 0; i < m_buttons.Count - 2; i++)
            {
                m_buttons[i].GetComponent<Animator>().Play("normal" + (i + 1).ToString());
            }
            for (int i = 0; i < m_scores.Count; i++)
            {
                m_scores[i].gameObject.SetActive(false);
            }
            // Reports this bonus's id and m_win as the result before hiding.
            VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, m_win, null);
            eventSend("/event/slot/bonus/end", result);
            hide();
        }
    }
}
