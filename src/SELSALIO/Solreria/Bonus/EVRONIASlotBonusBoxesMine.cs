/*
 * Runs a mine-box slot bonus: the player opens cells, and each one hides either a paying symbol or
 * a mine. bonusDataSet reads the cell and step counts from the bonus param info and sizes the
 * per-cell point and symbol lists. The start reply restores opened cells from "history" into those
 * lists and into m_historyPos. A pick that finds a symbol shows the take button and re-enables the
 * unopened cells through pressEnable. A mine hides the take button. The round ends either when a
 * pick reply reports state "spin" or when the take request returns, and both paths send the bonus
 * end event from bonusExit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Networking;

using UnityDebug = UnityEngine.Debug;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Solreria.Slots;

namespace SELSALIO.Solreria.Bonus
{
    public class EVRONIASlotBonusBoxesMine : EVRONIAObject, ILGVSlotBonus
    {
        protected LGASlotTemplate m_lgaSlot;      
        protected VELDETOSlotModel m_model;    
        protected LGData m_bonus;
        /// <summary>
        /// 1-based cell sent with the latest pick.
        /// </summary>
        protected int m_cell;
        protected int m_step;
        /// <summary>
        /// Cell number from the latest pick reply; onScriptCell indexes the per-cell lists with it
        /// rather than with m_cell.
        /// </summary>
        private int m_cellCurrent;

        /// <summary>
        /// Step count read from the bonus info string.
        /// </summary>
        protected int m_steps;
        protected int m_cells;
        /// <summary>
        /// Number of ":"-separated parts in the third entry of the bonus info string.
        /// </summary>
        protected int m_symbols;
        /// <summary>
        /// 1-based cells already opened. It is created in onScriptStart, so onScriptCell and
        /// pressEnable need a started round.
        /// </summary>
        protected List<int> m_historyPos;
        /// <summary>
        /// Win per cell, indexed by cell - 1; zero until opened.
        /// </summary>
        protected List<int> m_points;
        /// <summary>
        /// Symbol per cell, indexed by cell - 1; -1 marks an unopened cell.
        /// </summary>
        protected List<int> m_symbolsArr;

        protected string m_handle;
        protected int m_id;

        protected int m_win;
        /// <summary>
        /// This pick's win; it is also handed to the score-end helper of the picked cell.
        /// </summary>
        private int m_winStep;
        /// <summary>
        /// Symbol of the latest pick; a value of 0 or less is treated as a mine.
        /// </summary>
        private int m_symbolCurrent;
        protected int m_winSteps;

        [SerializeField]
        protected Image m_bgBonus;

        [SerializeField]
        protected LGWSlot m_slot;

        protected LGData m_infoData;

        [SerializeField]
        protected Text m_textWin;

        [SerializeField]
        protected List<Animator> m_boxesContent;

        [SerializeField]
        protected List<EVRONIASlotBonusBoxesMineScoreEnd> m_scoresEnd;

        [SerializeField]
        protected List<Animator> m_symbolsContent;

        [SerializeField]
        protected List<Text> m_scores;

        [SerializeField]
        protected Animator m_winEffectAnimator;

        [SerializeField]
        protected List<LGGameButton> m_buttons;

        [SerializeField]
        protected LGGameButton m_btnTake;

        [SerializeField]
        protected Text m_txtTake;

        [SerializeField]
        protected Text m_txtInfo;

        /// <summary>
        /// Needs m_context to be an LGASlotTemplate and m_slot, m_txtInfo and m_txtTake to be
        /// assigned. The two texts use localization keys built from the model handle.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();

            m_lgaSlot = m_context as LGASlotTemplate;
            m_model = m_slot.m_modelSlot;
            m_handle = m_lgaSlot.gameHandle();
            m_id = VELDETOSlotModel.BONUS_TYPE_BOX_MINE;

            m_txtInfo.text = localizable("slots." + m_model.handle() + ".bonus_info");
            m_txtTake.text = localizable("slots." + m_model.handle() + ".bonus_take");

            bonusDataSet();

            eventSign("/event/slot/bonus/data/update", onBonusDataUpdate);
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);

            if(m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(false);
        }

        protected void onBonusDataUpdate(LGEvent e)
        {
            bonusDataSet();   
        }

        /// <summary>
        /// Returns early, leaving the lists as they were, when the model has no param or data for
        /// this bonus id. onScriptStart indexes m_points and m_symbolsArr, so they must have been
        /// built once.
        /// </summary>
        protected void bonusDataSet()
        {
            var param = m_model.bonusParamFromId(m_id);
            if (param == null)
                return;

            if (param.data() == null)
                return;

            var data = param.data();
            string info = param.info();

            // Example: the info "9:3,x,a:b:c" gives m_cells 9, m_steps 3 and m_symbols 3, and the
            // second entry is not read. At least three comma entries and a ":" in the first are
            // needed, or the indexing throws.
            string[] aInfo = info.Split(',');
            if(aInfo == null)
            {
                UnityDebug.LogError("bonus info incorrect");
                return;
            }

            m_cells = LGCommon.stringToInt(aInfo[0].Split(":")[0]);
            m_steps = LGCommon.stringToInt(aInfo[0].Split(":")[1]);
            m_symbols = aInfo[2].Split(":").Length;

            m_points = new List<int>();
            m_symbolsArr = new List<int>();

            // Both lists get one slot per cell, starting as 0 points and symbol -1.
            for(int j = 1; j <= m_cells; j++)
            {
                m_points.Add(0);
                m_symbolsArr.Add(-1);
            }
        }

        /// <summary>
        /// The event data must be a boxed int; only this view's bonus id starts the round.
        /// </summary>
        protected void onBonusInit(LGEvent e)
        {
            int id = (int)e.m_data;
            if (m_id == id)
                bonusStart();
        }

        /// <summary>
        /// Cancels flash and any pending bonusExit or textWinSet before retiring.
        /// </summary>
        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/data/update", onBonusDataUpdate);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);

            CancelInvoke();

            base.onRetire();
        } 

        /// <summary>
        /// The reply goes to onScriptStart, which opens the view and restores earlier picks.
        /// </summary>
        protected void bonusStart()
        {
            LGData data = new LGData("data");
            data.nodeAdd("user");
            data.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            data.attrAdd("user.act", "bonus");
            data.attrAdd("user.bonus_id", m_id);
            data.attrAdd("user.bonus_act", "start");
            data.attrAdd("user.key", LGApplication.app().session().key());
            data.attrAdd("user.handle", m_model.handle());
            data.attrAdd("user.log_id", m_model.logId());

            LGApplication.app().session().httpSend(m_model.scriptUrl(), data, onScriptStart);   
        }
        
        protected void onScriptStart(LGEvent e)
        {
            LGData response = (e.m_data as LGHttpData).responseData();       
            UnityEngine.Debug.Log("onScriptStart data=" + response.toPrettyString());

            show();

            // The take button stays hidden until at least one opened cell exists, either restored
            // here or found by a pick.
            m_btnTake.setActive(false);

            m_slot.m_sounds.playBonusLoop(0.3f);
    
            if(m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(true);

            // m_boxesContent needs at least as many entries as m_buttons, because it is indexed
            // with the same i.
            for(int i = 0; i < m_buttons.Count; i++)
            {
                var boxContent = m_boxesContent[i];

                m_buttons[i].gameObject.SetActive(true);
                m_buttons[i].enable(true);
            }

            InvokeRepeating("flash", 0.5f, 0.5f);

            m_textWin.text = "";
            m_winSteps = 0;
            m_win = 0;

            m_infoData = response.node("info");
         
            if (m_infoData != null)
            {
                m_step = m_infoData.attrInt("step"); 

                // History entries are "cell:symbol:win" with 1-based cells. As in the plain
                // variant, the third field is summed. Empty entries are skipped.
                string[] h = m_infoData.attrStr("history").Split(",");

                int win = 0;

                // Rebuilt on every start, so the opened cells come only from the server history.
                m_historyPos = new List<int>();

                for (int i = 0; i < h.Length; i++)
                {
                    string h2 = h[i];
                    if (h2 == "")
                        continue;
                        
                    string[] a = h2.Split(":");

                    int cell = LGCommon.stringToInt(a[0]);
                    int symbol = LGCommon.stringToInt(a[1]);
                    int cur_win = LGCommon.stringToInt(a[2]);

                    win += cur_win;

                    // Each restored cell shows its opened box, its score, its symbol and a
                    // disabled button. m_scores and m_symbolsContent are indexed by cell - 1, so
                    // each needs an entry per cell.
                    m_boxesContent[cell - 1].Play("box_end");
                    if(m_scores != null)
                        m_scores[cell - 1].text = VELDETOSlotUtil.points(cur_win / 100);

                    if(m_symbolsContent != null)
                        m_symbolsContent[cell - 1].Play("symbol_" + symbol);

                    m_buttons[cell - 1].enable(false);
                    m_btnTake.setActive(true);
                    m_btnTake.enable(true);

                    m_historyPos.Add(cell);
                    m_points[cell-1] = cur_win;
                    m_symbolsArr[cell - 1] = symbol;
                } 

                m_win = win;
                m_winSteps = m_win;

                // Both branches show m_winSteps; without info it is 0 because of the reset above.
                textWinSet();
            }
            else
            {
                textWinSet();
            }

        }


        /// <summary>
        /// Each button needs an Outline component. A hovered button keeps its outline, the others
        /// lose theirs, and the cycle pauses on that tick.
        /// </summary>
        protected void flash()
        {
            if (!isShow())
                return;

            for(int i = 0; i < m_buttons.Count; i++)
            {
                var box = m_buttons[i];
                if(box.isPointerEnter())
                {
                    for(int j = 0; j < m_buttons.Count; j++)
                    {
                        box = m_buttons[j];
                        if(j != i)
                            box.GetComponent<Outline>().enabled = false;
                    }
                    return;
                }
            }

            // With no outlined button, current stays 0 and the forward search starts at index 1.
            int current = 0;
            int next = -1;

            for(int i = 0; i < m_buttons.Count; i++)
            {
                var box = m_buttons[i];
                if(box.isEnable() && box.GetComponent<Outline>().enabled)
                {
                    box.GetComponent<Outline>().enabled = false;
                    current = i;
                    break;
                }
            }
        
            for(int i = current + 1; i < m_buttons.Count; i++)
            {
                if(m_buttons[i].isEnable())
                {
                    next = i;
                    break;
                }
            }

            // Wraps around below current when no enabled button follows it.
            if(next == -1)
            {
                for(int i = 0; i < current; i++)
                {
                    if(m_buttons[i].isEnable())
                    {
                        next = i;
                        break;
                    }
                }
            }

            if(next >= 0)
            {
                for(int i = 0; i < m_buttons.Count; i++)
                {
                    if(i != next)
                        m_buttons[i].GetComponent<Outline>().enabled = false;
                }

                m_buttons[next].GetComponent<Outline>().enabled = true;
            }
        }

        /// <summary>
        /// cell is 1-based. The button is hidden and the box animation starts before the reply; the
        /// score text is cleared until onScriptCell fills it.
        /// </summary>
        public void selectCell(int cell)
        {
            m_cell = cell;

            var box = m_buttons[cell - 1];
            box.enable(false);
            box.gameObject.SetActive(false);

            m_scores[cell - 1].text = "";

            m_boxesContent[cell - 1].Play("box_anim");

            m_slot.m_sounds.playBonusAttempt(false);

            LGData data = new LGData("data");
            data.nodeAdd("user");
            data.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            data.attrAdd("user.act", "bonus");
            data.attrAdd("user.bonus_id", m_id);
            data.attrAdd("user.cell", cell);
            data.attrAdd("user.key", LGApplication.app().session().key());
            data.attrAdd("user.handle", m_model.handle());
            data.attrAdd("user.log_id", m_model.logId());

            LGApplication.app().session().httpSend(m_model.scriptUrl(), data, onScriptCell);                      
        }

        /// <summary>
        /// Fields from the reply: "win" is the round total, "win_step" this pick's win,
        /// "symbol_step" the symbol found and "cell" the opened cell.
        /// </summary>
        protected void onScriptCell(LGEvent e)
        {
            LGData response = (e.m_data as LGHttpData).responseData();    

            m_infoData = response.node("info");
            UnityEngine.Debug.Log("onScriptCell data = " + response.toPrettyString());

            if (m_infoData != null)
            {
                m_win = m_infoData.attrInt("win");
                m_winStep = m_infoData.attrInt("win_step");

                m_symbolCurrent = m_infoData.attrInt("symbol_step");
                m_step = m_infoData.attrInt("step");
                m_cellCurrent = m_infoData.attrInt("cell");

                // The server's cell is recorded as opened, so pressEnable keeps that button
                // disabled from now on.
                m_historyPos.Add(m_cellCurrent);
                m_points[m_cellCurrent - 1]  = m_winStep;
                m_symbolsArr[m_cellCurrent - 1] = m_symbolCurrent;             

                var boxContent = m_boxesContent[m_cellCurrent - 1];
                var symbolContent = m_symbolsContent[m_cellCurrent - 1];
                var score = m_scores[m_cellCurrent - 1];

                var scoreEnd = m_scoresEnd[m_cellCurrent - 1];
                // The helper later reports this value back through onScoreEnd.
                scoreEnd.m_winStep = m_winStep;

                m_model.bonusWinSet(m_infoData.attrLong("win"));

                // A positive symbol pays: it shows the symbol and score, offers the take button
                // and re-enables the unopened cells. Otherwise the cell is a mine, take is hidden
                // and the loop sound stops.
                if(m_symbolCurrent > 0)
                {
                    symbolContent.Play("symbol_" + m_symbolCurrent);
                    score.text = VELDETOSlotUtil.points(m_winStep / 100);
                    m_btnTake.setActive(true);
                    m_btnTake.enable(true);
                    pressEnable(true);
                    
                    m_slot.m_sounds.playBonusAttemptWin(0, false);
                }
                else
                {
                    symbolContent.Play("mine");
                    score.text = "";
                    m_btnTake.setActive(false);
                    m_btnTake.enable(false);

                    m_slot.m_sounds.playBonusLose(false);
                    m_slot.m_sounds.stopBonusLoop();
                }
            }

            // State "spin" ends the round: the turn is sent, flash stops, all buttons close, and
            // bonusExit runs 6 seconds later.
            if (m_infoData != null && m_infoData.attrStr("state") == "spin")
            {   
                m_model.sendTurnMakeAfterGame();

                CancelInvoke();

                for (int i = 0; i < m_buttons.Count; i++)
                {
                    m_buttons[i].gameObject.SetActive(false);
                    m_buttons[i].enable(false);
                }

                Invoke("bonusExit", 6.0f);
            }
        }   

        /// <summary>
        /// Opened cells are always disabled and the others follow b. Example: history [2, 5] with b
        /// true enables buttons 0, 2 and 3 and disables 1 and 4.
        /// </summary>
        protected void pressEnable(bool b)
        {
            for(int i = 0; i < m_buttons.Count; i++)
            {
                if(m_historyPos.IndexOf(i + 1) >= 0)
                {
                    m_buttons[i].enable(false);
                }
                else
                {
                    m_buttons[i].enable(b);
                }
            }
        }     

        /// <summary>
        /// Called by the score-end helper with the step win stored for its cell. With a win effect
        /// animator and a positive round win, the text is blanked and refilled 0.5 s later; with no
        /// win it shows "0".
        /// </summary>
        public void onScoreEnd(int winStep)
        {
            m_winSteps += winStep;

            if (m_winEffectAnimator != null && m_win > 0)
            {
                m_winEffectAnimator.Play("win_effect", 0, 0.0f);

                m_textWin.text = "";
                Invoke("textWinSet", 0.5f);
            }
            else
            {   
                if(m_win > 0)
                    m_textWin.text = VELDETOSlotUtil.points(m_winSteps / 100);
                else
                    m_textWin.text = "0";
            }
        }

        protected void textWinSet()
        {
            m_textWin.text = VELDETOSlotUtil.points(m_winSteps / 100);
        }

        /// <summary>
        /// Take is disabled first, so it can't be pressed again while the "take" request is
        /// pending.
        /// </summary>
        public void onTake()
        {
            m_btnTake.enable(false);

            LGData data = new LGData("data");
            data.nodeAdd("user");
            data.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            data.attrAdd("user.act", "bonus");
            data.attrAdd("user.bonus_id", m_id);
            data.attrAdd("user.bonus_act", "take");
            data.attrAdd("user.key", LGApplication.app().session().key());
            data.attrAdd("user.handle", m_model.handle());
            data.attrAdd("user.log_id", m_model.logId());

            LGApplication.app().session().httpSend(m_model.scriptUrl(), data, onScriptTake);                      
        }

        /// <summary>
        /// The reply content is not read: the turn is always sent and bonusExit follows 1 second
        /// later.
        /// </summary>
        protected void onScriptTake(LGEvent e)
        {
            m_model.sendTurnMakeAfterGame();
                    
            CancelInvoke();

            Invoke("bonusExit", 1f);
        }            

        /// <summary>
        /// The win sound plays only for a positive round win. The end event carries this bonus id
        /// and m_win / 100.
        /// </summary>
        protected void bonusExit()
        {
            m_slot.m_sounds.stopBonusLoop();

            if(m_win > 0)
                m_slot.m_sounds.playBonusWin();

            hide();

            if(m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(false);

            CancelInvoke();

            UnityDebug.LogWarning("bonusExit win=" + m_win);

            var output = new VELDETOSlotBonusOrGambleResult(m_id, m_win / 100);
            eventSend("/event/slot/bonus/end", output);
        }

    }
    
}
