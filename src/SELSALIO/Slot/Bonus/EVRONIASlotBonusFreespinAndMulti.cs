/*
 * Runs a two-step pick bonus: the player first opens one of the boxes to reveal a number of free
 * spins, then one of the multipliers to reveal a multiplier. Incoming turn offers enable either
 * the box group or the multiplier group. selectBox and selectMulty send the chosen 1-based
 * position through the slot template's turn event, and turn results play the reveal animation at
 * that position. A repeating flash timer moves an outline highlight across the enabled buttons
 * while the pointer is not over one. When an offer says "end", the view requests the end turn,
 * waits for the end offer, then raises the bonus end event and hides.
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
    public class EVRONIASlotBonusFreespinAndMulti : EVRONIAObject, ILGVSlotBonus
    {
        /// <summary>
        /// Bonus type this view answers to; offers, results and init events carrying a different id
        /// are ignored.
        /// </summary>
        protected int m_id;
        protected string m_action;
        /// <summary>
        /// Actions string from the latest offer; "select", "continue" and "end" are the values
        /// acted on.
        /// </summary>
        protected string m_actions;
        /// <summary>
        /// Step from the latest offer or result: 1 is the box pick, 2 the multiplier pick.
        /// </summary>
        protected int m_stepBonus;
        protected LGASlotTemplate m_lgaSlot;
        /// <summary>
        /// Latest offer data, stored by onBonusTurnOffer and read again by onBonusTurnOfferFirst.
        /// </summary>
        protected LGData m_bonus;
        [SerializeField]
        protected Slots.LGWSlot m_slot;
        [SerializeField]
        protected Text m_headText;
        [SerializeField]
        protected List<LGGameButton> m_boxes;
        [SerializeField]
        protected List<LGGameButton> m_multipliers;
        [SerializeField]
        protected List<Animator> m_multipliersAnimators;
        [SerializeField]
        protected GameObject m_multipliersPreviousBlockAnim;

        /// <summary>
        /// Boxes followed by multipliers, in that order, so the flash highlight can pass from the
        /// last box to the first enabled multiplier.
        /// </summary>
        protected List<LGGameButton> m_buttons;
        protected bool m_isFeespin;
        protected bool m_isMulty;
        /// <summary>
        /// 1-based position from the latest result; animBox and animMulty subtract 1 to index their
        /// lists.
        /// </summary>
        protected int m_pos;
        /// <summary>
        /// Set by the step-1 result, or parsed from the history when resuming at step 2; animMulty
        /// shows it again in the final header.
        /// </summary>
        protected int m_winFreespins;
        protected int m_winMulty;
        /// <summary>
        /// Game handle used to build localisation keys such as
        /// slots.&lt;handle&gt;.bonus_boxes_head.
        /// </summary>
        protected string m_handle;
        protected override void onCreate()
        {
            base.onCreate();
            m_lgaSlot = m_context as LGASlotTemplate;
            // The slot is searched from this object upward, then from the parent upward; m_slot is
            // used without a null check right after, so the line after these lookups throws if
            // both fail.
            if (m_slot == null)
                m_slot = transform.GetComponentInParent<Slots.LGWSlot>();
            if (m_slot == null)
                m_slot = transform.parent.GetComponentInParent<Slots.LGWSlot>();
            m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();
            m_id = VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI;

            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);

            m_buttons = new List<LGGameButton>();
            m_buttons.AddRange(m_boxes);
            m_buttons.AddRange(m_multipliers);

            // All buttons start disabled, with only the first box and the first multiplier
            // outlined, which gives flash a starting point.
            for (int i = 0; i < m_boxes.Count; i++)
            {
                m_boxes[i].GetComponent<Outline>().enabled = false;
                m_boxes[i].enable(false);
            }
            m_boxes[0].GetComponent<Outline>().enabled = true;

            for (int i = 0; i < m_multipliers.Count; i++)
            {
                m_multipliers[i].GetComponent<Outline>().enabled = false;
                m_multipliers[i].enable(false);
            }
            m_multipliers[0].GetComponent<Outline>().enabled = true;
            m_isFeespin = false;
            // Fires every half second for the object's lifetime; flash returns early while the
            // view is hidden, and onRetire cancels the timer.
            InvokeRepeating("flash", 0.5f, 0.5f);

            // init
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
        }
      
        /// <summary>
        /// The init event's data is a bonus type id; only this view's type starts the bonus.
        /// </summary>
        protected void onBonusInit(LGEvent e)
        {
            int bonusTypeId = (int)e.m_data;
            if (m_id != bonusTypeId)
                return;
            initBonus();
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            CancelInvoke();
            base.onRetire();
        }

        /// <summary>
        /// Resets the view for a new bonus: both groups are disabled, and the multipliers are also
        /// deactivated with their labels cleared so no old value shows. It then arms
        /// onBonusTurnOfferFirst for one following offer, which rebuilds a bonus that has already
        /// passed the box pick.
        /// </summary>
        public void initBonus()
        {
            LGES.LogWarning("initBonus");
            if(m_multipliersPreviousBlockAnim != null)
                m_multipliersPreviousBlockAnim.SetActive(false);
            show();
            m_headText.text = localizable("slots." + m_handle + ".bonus_boxes_head");
            LGES.LogWarning("m_handle=" + m_handle + ";loc=" + localizable("slots." + m_handle + ".bonus_boxes_head") + ";");
            m_slot.m_sounds.playBonusLoop(0.5f);
            for (int i = 0; i < m_boxes.Count; i++)
            {
                m_boxes[i].enable(false);
            }

            for (int i = 0; i < m_multipliers.Count; i++)
            {
                m_multipliers[i].enable(false);
                m_multipliers[i].gameObject.SetActive(false);
                m_multipliers[i].GetComponentInChildren<Text>(true).text = "";
            }
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
        }

        /// <summary>
        /// Advances the outline highlight by one enabled button per call. While the pointer is over
        /// any button, only that button keeps its outline and the cycle pauses.
        /// </summary>
        protected void flash()
        {
            if (!isShow())
                return;

            for (int i = 0; i < m_buttons.Count; i++)
            {
                LGGameButton btn = m_buttons[i];
                if (btn.isPointerEnter())
                {
                    for (int j = 0; j < m_buttons.Count; j++)
                    {
                        btn = m_buttons[j];
                        if (j != i)
                        {
                            btn.GetComponent<Outline>().enabled = false;
                        }
                    }
                    return;
                }
            }
            // Clears the outlined enabled button and keeps its index, or 0 if none is outlined,
            // then picks the next enabled button after it, wrapping to the list start. Example
            // with only the three boxes enabled: the outline on index 1 moves to 2, and from 2 it
            // wraps to 0.
            int firstPos = 0;
            int secondPos = -1;
            for (int i = 0; i < m_buttons.Count; i++)
            {
                LGGameButton btn = m_buttons[i];
                if (btn.isEnable() && btn.GetComponent<Outline>().enabled)
                {
                    btn.GetComponent<Outline>().enabled = false;
                    firstPos = i;
                    break;
                }
            }
            for (int i = firstPos + 1; i < m_buttons.Count; i++)
            {
                if(m_buttons[i].isEnable())
                {
                    secondPos = i;
                    break;
                }
            }
            if (secondPos == -1)
            {
                for (int i = 0; i < firstPos; i++)
                {
                    if (m_buttons[i].isEnable())
                    {
                        secondPos = i;
                        break;
                    }
                }
            }
            // When no other enabled button is found, every outline stays off for this call.
            if (secondPos >= 0)
            {
                for (int j = 0; j < m_buttons.Count; j++)
                {
                    if (j != secondPos)
                    {
                        m_buttons[j].GetComponent<Outline>().enabled = false;
                    }
                }
                m_buttons[secondPos].GetComponent<Outline>().enabled = true;
            }
        }

        /// <summary>
        /// Runs only for the first offer after initBonus, because it unsubscribes itself at once.
        /// If that offer is already at step 2, the box pick happened earlier, so it is rebuilt from
        /// turn.history. The first field of the first ';' segment is the box position, and the
        /// second segment's comma list is indexed by it. Example: "2;5,10,15" gives pos 2,
        /// m_winFreespins 10, and box 2 replays its reveal.
        /// </summary>
        protected void onBonusTurnOfferFirst(LGEvent e)
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
                return;
            m_stepBonus = m_bonus.attrInt("turn.step_bonus");
            if(m_stepBonus == 2)
            {
                string[] splitedStr;
                string histroy = m_bonus.attrStr("turn.history");
                splitedStr = histroy.Split(';');
                int pos = LGCommon.stringToInt(splitedStr[0].Split(',')[0]);
                m_winFreespins = LGCommon.stringToInt(splitedStr[1].Split(',')[pos - 1]);
                animBox(pos);
            }
        }

        /// <summary>
        /// Maps an offer to UI state. A step-1 select enables only the boxes. A step-2 select
        /// enables only the multipliers, swaps the header and plays the multiplier intro after 1.8
        /// seconds. "continue" is answered at once with a continue turn, and "end" schedules
        /// gameEnd after 4.5 seconds.
        /// </summary>
        protected void onBonusTurnOffer(LGEvent e)
        {
            m_bonus = e.m_data as LGData;
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
                return;
            m_actions = m_bonus.attrStr("turn.actions");
            m_stepBonus = m_bonus.attrInt("turn.step_bonus");
            m_isFeespin = m_actions == "select" && m_stepBonus == 1;
            m_isMulty = m_actions == "select" && m_stepBonus == 2;
            if (m_isFeespin)
            {
                boxEnable();
                multyEnable(false);
            }
            if (m_isMulty)
            {
                boxEnable(false);
                multyEnable();
                m_headText.text = localizable("slots." + m_handle + ".bonus_multy_head");
                Invoke("introMulty", 1.8f);
            }

            if (m_actions == "continue")
            {
                LGData lgd = LGData.lgData("turn");
                lgd.attrAddInt("place", 1);
                lgd.attrAddStr("action", "continue");
                eventSend(m_lgaSlot.eventTurnSend, lgd);
            }
            else if(m_actions == "end")
            {
                Invoke("gameEnd", 4.5f);
            }
        }

        /// <summary>
        /// Also resets each image tint to white, whether enabling or disabling.
        /// </summary>
        protected void boxEnable(bool e = true)
        {
            for (int i = 0; i < m_boxes.Count; i++)
            {
                m_boxes[i].enable(e);
                m_boxes[i].m_image.color = Color.white;

            }
        }

        /// <summary>
        /// Enabling does not reactivate the multiplier objects that initBonus deactivated;
        /// multyShow does that.
        /// </summary>
        protected void multyEnable(bool e = true)
        {
            for (int i = 0; i < m_multipliers.Count; i++)
            {
                m_multipliers[i].enable(e);
                m_multipliers[i].m_image.color = Color.white;
            }
        }

        /// <summary>
        /// Disables every box before sending, so a second click cannot send another selection; pos
        /// is 1-based, as animBox expects.
        /// </summary>
        public void selectBox(int pos)
        {
            boxEnable(false);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "select");
            data.attrAddInt("pos", pos);
            eventSend(m_lgaSlot.eventTurnSend, data);
        }

        /// <summary>
        /// Same as selectBox, for the multiplier step.
        /// </summary>
        public void selectMulty(int pos)
        {
            multyEnable(false);
            LGES.LogWarning("selectMulty pos=" + pos);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "select");
            data.attrAddInt("pos", pos);
            eventSend(m_lgaSlot.eventTurnSend, data);
        }

        /// <summary>
        /// Handles a selection result. Step 1 stores the free spins won and reveals the box; step 2
        /// stores the multiplier and reveals it together with the final header.
        /// </summary>
        protected void onBonusTurnMake(LGEvent e)
        {
            LGData lgData = e.m_data as LGData;
            if (lgData.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
            {
                return;
            }
            m_action = lgData.attrStr("turn.action");
            m_stepBonus = lgData.attrInt("turn.step_bonus");
            if (m_action == "select" && m_stepBonus == 1)
            {
                m_winFreespins = lgData.attrInt("turn.win_freespins");
                m_pos = lgData.attrInt("turn.pos");
                animBox(m_pos);
            }
            if (m_action == "select" && m_stepBonus == 2)
            {
                m_winMulty = lgData.attrInt("turn.win_multiplicator");
                m_pos = lgData.attrInt("turn.pos");
                animMulty();
            }
        }

        /// <summary>
        /// pos is 1-based, so pos 1 maps to m_boxes[0]; the animation restarts from time 0 and the
        /// label shows m_winFreespins, which callers set first.
        /// </summary>
        protected void animBox(int pos)
        {
            m_boxes[pos - 1].GetComponent<Animator>().Play("anim_box", -1, 0f);
            m_boxes[pos - 1].GetComponentInChildren<Text>(true).text = "" + m_winFreespins;
            m_slot.m_sounds.playBonusAttempt(false);
        }

        /// <summary>
        /// The header joins the free spins from step 1 or the history with the multiplier just won.
        /// </summary>
        protected void animMulty()
        {
            LGES.LogWarning("animMulty m_pos=" + m_pos);
            m_multipliers[m_pos - 1].GetComponent<Animator>().Play("anim_multy", -1, 0f);
            m_multipliers[m_pos - 1].GetComponentInChildren<Text>(true).text = "x" + m_winMulty;
            m_headText.text = localizable("slots." + m_handle + ".bonus_final_head_freespins") + m_winFreespins + " " + localizable("slots." + m_handle + ".bonus_final_head_multiplier") + m_winMulty;
            m_slot.m_sounds.playBonusAttemptWin(false);
        }

        /// <summary>
        /// Invoked by name 1.8 seconds after a step-2 offer; restarts every intro animator from
        /// time 0.
        /// </summary>
        protected void introMulty()
        {
            if(m_multipliersPreviousBlockAnim != null)
                m_multipliersPreviousBlockAnim.SetActive(true);
            for (int i = 0; i < m_multipliersAnimators.Count; i++)
            {
                m_multipliersAnimators[i].PlayInFixedTime("anim_intro_multy", -1, 0f);
            }
            m_slot.m_sounds.playBonusTurn(false);
        }

        /// <summary>
        /// Makes the multiplier buttons active and enabled again and hides the previous-step block.
        /// </summary>
        public void multyShow()
        {
            for (int i = 0; i < m_multipliers.Count; i++)
            {
                m_multipliers[i].enable(true);
                m_multipliers[i].gameObject.SetActive(true);
            } 
            if(m_multipliersPreviousBlockAnim != null)
                m_multipliersPreviousBlockAnim.SetActive(false);
        }

        /// <summary>
        /// Subscribes to the end offer before sending the end turn, so the reply is handled by
        /// onTurnOffer.
        /// </summary>
        protected void gameEnd()
        {
            eventSign("/event/slot/turn/offer/end", onTurnOffer);
            LGData lgd = LGData.lgData("turn");
            lgd.attrAddInt("place", 1);
            lgd.attrAddStr("action", "end");
            eventSend(m_lgaSlot.eventTurnSend, lgd);
        }

        /// <summary>
        /// Last step: unsubscribes itself, stops the bonus loop sound, reports a result of this id,
        /// 0 and null through the bonus end event, then hides.
        /// </summary>
        protected void onTurnOffer(LGEvent e)
        {
            if(m_multipliersPreviousBlockAnim != null)
                m_multipliersPreviousBlockAnim.SetActive(false);
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            m_slot.m_sounds.stopBonusLoop();
            VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, 0, null);
            eventSend("/event/slot/bonus/end", result);
            hide();
        }
    }
}
