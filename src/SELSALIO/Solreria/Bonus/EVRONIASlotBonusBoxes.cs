/*
 * Runs a box-picking slot bonus. It starts when the bonus init event carries this view's bonus id,
 * asks the server to start the round, then sends each box the player opens to the same script URL.
 * The start reply's "info" node restores progress from its "history" list. Each pick's reply
 * updates the win and step counters and hands the step win to a flying score, and the step win is
 * added to the shown total when that score's move ends. A repeating flash timer walks an outline
 * across the boxes still enabled. When a reply reports state "spin", the remaining boxes close and
 * the round ends after a delay with a bonus end event.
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
    public class EVRONIASlotBonusBoxes : EVRONIAObject, ILGVSlotBonus
    {
        protected LGASlotTemplate m_lgaSlot;      
        protected VELDETOSlotModel m_model;    
        protected LGData m_bonus;
        /// <summary>
        /// Steps already taken, as last reported by the server.
        /// </summary>
        protected int m_step;
        /// <summary>
        /// Total steps allowed; stays 1 until bonus data or a server reply supplies "steps".
        /// </summary>
        protected int m_steps = 1;
        /// <summary>
        /// 1-based cell of the latest pick; onScriptCell uses it to choose which flying score shows
        /// the step win.
        /// </summary>
        protected int m_cell;

        protected string m_handle;
        protected int m_id;

        /// <summary>
        /// Total win reported by the server; it is divided by 100 for display and for the end
        /// result.
        /// </summary>
        protected int m_win;
        /// <summary>
        /// Running total on screen; it grows only as flying scores finish, so it can lag behind
        /// m_win.
        /// </summary>
        protected int m_winSteps;

        [SerializeField]
        protected Image m_bgBonus;

        [SerializeField]
        protected LGWSlot m_slot;

        protected LGData m_infoData;

        [SerializeField]
        protected Text m_textWin;

        [SerializeField]
        protected Text m_textSteps;

        [SerializeField]
        protected List<Animator> m_boxesContent;

        [SerializeField]
        protected Animator m_winEffectAnimator;

        [SerializeField]
        protected List<LGGameButton> m_boxes;

        [SerializeField]
        protected List<EVRONIASlotScore> m_flyScores;

        /// <summary>
        /// Needs m_context to be an LGASlotTemplate and m_slot to be assigned in the inspector,
        /// because the model and handle are read from them here. onRetire removes the two
        /// subscriptions made here.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();

            m_lgaSlot = m_context as LGASlotTemplate;
            m_model = m_slot.m_modelSlot;
            m_handle = m_lgaSlot.gameHandle();
            m_id = VELDETOSlotModel.BONUS_TYPE_BOX_SELECT;
            m_step = 0;

            bonusDataSet();

            eventSign("/event/slot/bonus/data/update", onBonusDataUpdate);
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);

            if(m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(false);

            foreach(var i in m_flyScores)
                i.create();
        }

        protected void onBonusDataUpdate(LGEvent e)
        {
            bonusDataSet();   
        }

        /// <summary>
        /// Changes m_steps only when the model has a param for this bonus id whose data has a
        /// "steps" attribute; otherwise the previous value stays.
        /// </summary>
        protected void bonusDataSet()
        {
            var param = m_model.bonusParamFromId(m_id);
            if (param == null)
                return;

            if (param.data() == null)
                return;

            var data = param.data();
            if (data.isAttr("steps"))
                m_steps = data.attrInt("steps");
        }

        /// <summary>
        /// The event data must be a boxed int. Bonus views with another id ignore it, because the
        /// mine variant listens on the same event path.
        /// </summary>
        protected void onBonusInit(LGEvent e)
        {
            int id = (int)e.m_data;
            if (m_id == id)
                bonusStart();
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/data/update", onBonusDataUpdate);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);

            // Stops the flash timer and any pending bonusExit or textWinSet, so none of them runs
            // on a retired object.
            CancelInvoke();

            base.onRetire();
        } 

        /// <summary>
        /// The start request carries the user id, session key, model handle and log id. The reply
        /// goes to onScriptStart, which opens the view.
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

            m_slot.m_sounds.playBonusLoop(0.25f);

            if(m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(true);

            // m_boxesContent is indexed with the same i, so it needs at least as many entries as
            // m_boxes.
            for(int i = 0; i < m_boxes.Count; i++)
            {
                var boxContent = m_boxesContent[i];
                if(boxContent != null)
                    boxContent.Play("start_" + (i + 1));

                m_boxes[i].gameObject.SetActive(true);
                m_boxes[i].enable(true);
            }

            // Clears handlers added by onScriptCell in an earlier round, so a finished score
            // doesn't add its win more than once.
            foreach (var i in m_flyScores) 
                i.onMoveEnd = null;

            // flash runs every 0.5 s, starting 0.5 s from now, until CancelInvoke.
            InvokeRepeating("flash", 0.5f, 0.5f);

            // Counters are reset before info is read; without an info node they stay zero and both
            // texts are blank.
            m_step = 0;
            m_textWin.text = "";
            m_winSteps = 0;
            m_win = 0;

            m_infoData = response.node("info");
         
            if (m_infoData != null)
            {
                m_step = m_infoData.attrInt("step"); 
                m_steps = m_infoData.attrInt("steps");

                // Example: "2:3:500,5:1:200" opens boxes 2 and 5, sums a win of 700 and shows
                // points(7). Empty entries, such as those left by a trailing comma, are skipped.
                string[] history = m_infoData.attrStr("history").Split(",");
                int win = 0;
                for (int i = 0; i < history.Length; i++)
                {
                    string history_level = history[i];
                    if (history_level == "")
                        continue;
                        
                    string[] history_index = history_level.Split(":");

                    int index = LGCommon.stringToInt(history_index[0]);
                    int symbol = LGCommon.stringToInt(history_index[1]);
                    int index_win = LGCommon.stringToInt(history_index[2]);

                    // This sums the third field. Each entry needs at least three
                    // fields or the indexing throws.
                    win += index_win;

                    // Box indices in the history are 1-based, so the list index is index - 1,
                    // while the animation name keeps the 1-based number.
                    m_boxesContent[index - 1].Play("end_" + index);

                    m_boxes[index - 1].gameObject.SetActive(false);
                    m_boxes[index - 1].enable(false);
                } 

                m_win = win;
                m_winSteps = m_win;

                // Integer division drops the remainder, so 750 is shown as points(7).
                m_textWin.text = VELDETOSlotUtil.points(m_winSteps / 100);

                m_textSteps.text = m_step.ToString() + "/" + m_steps.ToString();
            
            }
            else
            {
                m_textWin.text = "";
                m_textSteps.text = "";
            }

        }


        /// <summary>
        /// Each box needs an Outline component. While the pointer is over a box, the other outlines
        /// are switched off and the cycle pauses on that tick.
        /// </summary>
        protected void flash()
        {
            if (!isShow())
                return;

            for(int i = 0; i < m_boxes.Count; i++)
            {
                var box = m_boxes[i];
                if(box.isPointerEnter())
                {
                    for(int j = 0; j < m_boxes.Count; j++)
                    {
                        box = m_boxes[j];
                        if(j != i)
                            box.GetComponent<Outline>().enabled = false;
                    }
                    return;
                }
            }

            // With no outlined box, current stays 0 and the forward search starts at index 1.
            int current = 0;
            int next = -1;

            for(int i = 0; i < m_boxes.Count; i++)
            {
                var box = m_boxes[i];
                if(box.isEnable() && box.GetComponent<Outline>().enabled)
                {
                    box.GetComponent<Outline>().enabled = false;
                    current = i;
                    break;
                }
            }
        
            for(int i = current + 1; i < m_boxes.Count; i++)
            {
                if(m_boxes[i].isEnable())
                {
                    next = i;
                    break;
                }
            }

            // Wraps around to look below current. Example with five boxes, outline on 3 and only 1
            // and 3 enabled: nothing enabled is found after 3, so the outline moves to 1.
            if(next == -1)
            {
                for(int i = 0; i < current; i++)
                {
                    if(m_boxes[i].isEnable())
                    {
                        next = i;
                        break;
                    }
                }
            }

            if(next >= 0)
            {
                for(int i = 0; i < m_boxes.Count; i++)
                {
                    if(i != next)
                        m_boxes[i].GetComponent<Outline>().enabled = false;
                }
                m_boxes[next].GetComponent<Outline>().enabled = true;
            }
        }

        /// <summary>
        /// cell is 1-based. The box is hidden and its "cell_N" animation starts before the server
        /// answers; the reply is handled in onScriptCell.
        /// </summary>
        public void selectCell(int cell)
        {
            m_cell = cell;

            var box = m_boxes[cell - 1];
            box.enable(false);
            box.gameObject.SetActive(false);

            m_boxesContent[cell - 1].Play("cell_" + cell);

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
        /// The reply's "win" is the round total and "win_step" is this pick's win. The step win
        /// goes to the flying score at m_cell, and onScoreEnd adds it to the display when that
        /// score's move ends.
        /// </summary>
        protected void onScriptCell(LGEvent e)
        {
            LGData response = (e.m_data as LGHttpData).responseData();    

            m_infoData = response.node("info");
            UnityEngine.Debug.Log("onScriptCell data = " + response.toPrettyString());

            if (m_infoData != null)
            {
                m_win = m_infoData.attrInt("win");
                int win_step = m_infoData.attrInt("win_step");

                // When m_flyScores is non-empty it needs an entry for every cell number, because
                // it is indexed by m_cell - 1.
                if (m_flyScores.Count > 0)
                {
                    var flyScore = m_flyScores[m_cell - 1];
                    flyScore.setText(VELDETOSlotUtil.points(win_step / 100));
                    flyScore.context(win_step);
                    flyScore.onMoveEnd += onScoreEnd;
                }

                m_step = m_infoData.attrInt("step");
                m_steps = m_infoData.attrInt("steps");

                // The model receives the round total as a long, separately from the int kept in
                // m_win.
                m_model.bonusWinSet(m_infoData.attrLong("win"));

                if (m_textSteps != null)
                    m_textSteps.text = m_step.ToString() + "/" + m_steps.ToString();                        
            }

            // State "spin" ends the round: the turn is sent, the flash timer stops, every box is
            // closed, and bonusExit runs 5 seconds later.
            if (m_infoData != null && m_infoData.attrStr("state") == "spin")
            {
                m_model.sendTurnMakeAfterGame();
                    
                CancelInvoke();

                for (int i = 0; i < m_boxes.Count; i++)
                {
                    m_boxes[i].gameObject.SetActive(false);
                    m_boxes[i].enable(false);
                }

                Invoke("bonusExit", 5.0f);
            }
        }   

        /// <summary>
        /// ob has to be an EVRONIAObject whose context is the int step win stored in onScriptCell.
        /// With a win effect animator, the text is blanked and refilled 0.5 s later by textWinSet.
        /// </summary>
        protected void onScoreEnd(MonoBehaviour ob = null)
        {
            EVRONIAObject obj = ob as EVRONIAObject;
            m_winSteps += (int)obj.context();

            if (m_winEffectAnimator != null)
            {
                m_winEffectAnimator.Play("win_effect", 0, 0.0f);

                m_textWin.text = "";
                Invoke("textWinSet", 0.5f);
            }
            else
            {   
                m_textWin.text = VELDETOSlotUtil.points(m_winSteps / 100);
            }
        }

        protected void textWinSet()
        {
            m_textWin.text = VELDETOSlotUtil.points(m_winSteps / 100);
        }


        /// <summary>
        /// The end event carries this bonus id and m_win / 100. Calling CancelInvoke here also
        /// drops a pending textWinSet.
        /// </summary>
        protected void bonusExit()
        {
            m_slot.m_sounds.stopBonusLoop();
            m_slot.m_sounds.playBonusWin();

            hide();

            if(m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(false);

            CancelInvoke();

            var output = new VELDETOSlotBonusOrGambleResult(m_id, m_win / 100);
            eventSend("/event/slot/bonus/end", output);
        }

    }
}
