/*
 * Runs the Yahtzee table view on top of the base game's lifecycle hooks. On entry, onEnter takes
 * the model and adapter from the base class and hands places to the score table, the player's own
 * dice box and one opponent box per other seat. The dice boxes raise throw and category events,
 * and onContext subscribes to them so they can be turned into "turn" data nodes for the adapter's
 * gameTurnMake. A debug panel sends test commands, socket actions and a made-up game-end packet,
 * and socket traffic goes into a text log that is capped in size. The lobby's frame rate is saved
 * on entry and restored on hide and on destroy.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Yahtzee.Place;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Yahtzee
{
    public class EVRONIAYahtzee : EVRONIAGame
    {
        #region методы работы с панелью тестовой
        [SerializeField]
        protected GameObject m_testPanel = null;

        [SerializeField]
        protected InputField m_inputAction = null;

        [SerializeField]
        protected InputField m_inputTestCmd = null;
        #endregion

        #region методы работы с логом
        [SerializeField]
        protected InputField m_inputLog = null;

        /// <summary>
        /// The whole log text exactly as shown in m_inputLog; m_logList keeps each entry separately
        /// so the oldest ones can be dropped when trimming.
        /// </summary>
        protected string m_log = null;

        protected List<string> m_logList = null;
        #endregion
        #region методы работы с панелью команд окончание игры
        [SerializeField]
        protected InputField m_inputScore1 = null;

        [SerializeField]
        protected InputField m_inputWin1 = null;

        [SerializeField]
        protected Dropdown m_drdResult1 = null;

        [SerializeField]
        protected Dropdown m_drdReason1 = null;

        [SerializeField]
        protected InputField m_inputScore2 = null;

        [SerializeField]
        protected InputField m_inputWin2 = null;

        [SerializeField]
        protected Dropdown m_drdResult2 = null;

        [SerializeField]
        protected Dropdown m_drdReason2 = null;
        #endregion
        /// <summary>
        /// Set by onEnter and cleared by onDestroy; while it is non-null, onEnter skips its
        /// one-time setup.
        /// </summary>
        [System.NonSerialized]
        public VELDETOYahtzee m_yahtzee = null;

        protected LGAYahtzee m_lgaYahtzee = null;

        protected EVRONIAYahtzeeScoreTable m_scoreTable = null;

        protected EVRONIAYahtzeeBoxMy m_boxMy = null;

        /// <summary>
        /// Stays -1 until onEnter records the current rate; restores happen only when the value is
        /// above 1, so an unrecorded rate is never applied.
        /// </summary>
        protected int m_lobbyTargetFrameRate = -1;

        #region методы работы с панелью тестовой
        /// <summary>
        /// The chat panel is hidden while the test panel is visible and shown again when it closes.
        /// </summary>
        public void _showTestPanel()
        {
            if (m_testPanel == null)
                return;

            m_testPanel.SetActive(!m_testPanel.activeSelf);

            if (chatPanel() != null)
            {
                if (m_testPanel.activeSelf)
                    chatPanel().hide();
                else
                    chatPanel().show();
            }

        }
        #endregion

        #region методы работы с панелью команд окончание игры
        /// <summary>
        /// Builds a "players" node with one "player" child per seat, filled from the selected
        /// dropdown texts and the score/win inputs. The uid comes from each place's user. It needs
        /// m_yahtzee and m_lgaYahtzee, so onEnter must have run first.
        /// </summary>
        public void _testGameEnd()
        {
            var result1 = m_drdResult1.options[m_drdResult1.value].text;
            var result2 = m_drdResult2.options[m_drdResult2.value].text;
            var reason1 = m_drdReason1.options[m_drdReason1.value].text;
            var reason2 = m_drdReason2.options[m_drdReason2.value].text;

            var win1 = LGCommon.stringToInt(m_inputWin1.text);
            var win2 = LGCommon.stringToInt(m_inputWin2.text);
            var score1 = LGCommon.stringToInt(m_inputScore1.text);
            var score2 = LGCommon.stringToInt(m_inputScore2.text);

            var res = new LGData("players");

            var dat1 = new LGData("player");
            var place1 = m_yahtzee.placeById(1);
            dat1.attrAddInt("uid", place1.m_user.m_id);
            dat1.attrAddInt("score", score1);
            dat1.attrAddInt("win", win1);
            dat1.attrAddStr("result", result1);
            dat1.attrAddStr("reason", reason1);
            res.nodeAdd(dat1);
            // A second player node is added only at a two-seat table; the second row of inputs is
            // ignored otherwise.
            if (m_yahtzee.placeCount() == 2)
            {
                var dat2 = new LGData("player");
                var place2 = m_yahtzee.placeById(2);
                dat2.attrAddInt("uid", place2.m_user.m_id);
                dat2.attrAddInt("score", score2);
                dat2.attrAddInt("win", win2);
                dat2.attrAddStr("result", result2);
                dat2.attrAddStr("reason", reason2);
                res.nodeAdd(dat2);
            }
            m_lgaYahtzee.root.sendTestGameEnd(res);
        }
        #endregion

        /// <summary>
        /// These debug buttons forward straight to the adapter's root and, like the methods below
        /// them, rely on onEnter having set m_lgaYahtzee.
        /// </summary>
        public void _testContext()
        {
            m_lgaYahtzee.root.testContext();
        }

        public void _testSend()
        {
            m_lgaYahtzee.root.testSend();
        }

        public void _socketConnect()
        {
            m_lgaYahtzee.root._socketConnect();
        }

        public void _socketClose()
        {
            m_lgaYahtzee.root.socketClose();
        }

        public void _sendGameJoin()
        {
             m_lgaYahtzee.sendGameJoinEx();
        }

        public void _sendTestCmd()
        {
            var txt = m_inputTestCmd.text;
            m_lgaYahtzee.sendTestCmd(txt);
        }

        /// <summary>
        /// Sends the same command text as _sendTestCmd, but through the root's HTTP call instead of
        /// the adapter.
        /// </summary>
        public void _httpSendTestCmd()
        {
            var txt = m_inputTestCmd.text;
            m_lgaYahtzee.root.httpSendTestCmd(txt);
        }

        /// <summary>
        /// Falls back to the action "throw" only when no action field is bound; a bound but empty
        /// field sends an empty action.
        /// </summary>
        public void _sendTurnMake()
        {
            string act = "throw";
            if (m_inputAction != null)
                act = m_inputAction.text;
            var t = LGData.lgData("turn");
            t.attrAddStr("action", act);
            m_lgaYahtzee.gameTurnMake(t);
        }

        #region методы работы с логом
        /// <summary>
        /// Incoming socket payloads and outgoing packs share one log; both casts assume the event
        /// data is a string.
        /// </summary>
        protected void onSocketRead(LGEvent e)
        {
            logUpdate((string)e.m_data);
        }

        protected void onPackSend(LGEvent e)
        {
            logUpdate((string)e.m_data);
        }

        /// <summary>
        /// Adds one entry and keeps the log text short. Once the text passes 16000 characters, the
        /// oldest quarter of entries (integer division) is dropped and the text is rebuilt. For
        /// example, 40 entries give dcount 10, so 30 remain. With fewer than 4 entries dcount is 0
        /// and nothing is dropped.
        /// </summary>
        protected void logUpdate(string str)
        {
            // Any entry that merely contains "/ping" or "/pong" is replaced whole with a short
            // placeholder, so keep-alives don't fill the cap.
            if (str.Contains("/ping")) 
                str = "<ping../>";

            if (str.Contains("/pong")) 
                str = "<pong../>";
            
            if (m_inputLog.IsNotNull()) 
            {
                // Lazy setup in case a log event arrives before onContext has reset the buffers.
                if (m_logList == null)
                {
                    m_logList = new List<string>();
                    m_log = "";
                }

                m_log = m_log + str + Environment.NewLine;
                m_logList.Add(str);
                if (m_log.Length > 16000)
                {
                    Debug.LogWarning($"logUpdate m_log.Length={m_log.Length}");
                    var dcount = m_logList.Count / 4; // количество удаляемых строк
                    var mLogList = m_logList.GetRange(dcount, m_logList.Count - dcount); //выделим старший сегмент коллекции строк
                    m_log = ""; //начинаем с нуля
                    foreach (var s in mLogList)
                        m_log = m_log + s + Environment.NewLine; //докидываем в цикле строки

                    m_logList = mLogList; //заменяем временный logList на основной
                    m_inputLog.text = m_log;

                    return;
                }
                // On the normal path only the new line is appended; the full text is reassigned
                // only after a trim.
                m_inputLog.text += (str + Environment.NewLine);
            }
        }




        #endregion

        #region методы LGViewGame, управления игрой
        protected sealed override void onShowGame()
        {
            // Only raises a low rate to 30; a higher rate is left alone.
            if (Application.targetFrameRate < 30)
            {
                Application.targetFrameRate = 30;
            }
        }
        
        protected sealed override void onHideGame()
        {
            if (m_lobbyTargetFrameRate > 1)
            {
                Application.targetFrameRate = m_lobbyTargetFrameRate;
            }
        }

        /// <summary>
        /// Resets the debug UI and the log, then subscribes to socket traffic for the log and to
        /// the dice boxes' send events, which get relayed to the server.
        /// </summary>
        protected sealed override void onContext(VELDETOGameContext context)
        {
            if (m_testPanel.IsNotNull())
                m_testPanel.SetActive(false);
            if (m_inputLog.IsNotNull())
                m_inputLog.text = "";
            m_log = "";
            m_logList = new List<string>();

            eventSign("/event/external/socket/read", onSocketRead);
            eventSign("/event/external/socketpack/send", onPackSend);
            eventSign("/event/Yahtzee/turn/send/throw", onTurnSendThrow);
            eventSign("/event/Yahtzee/turn/send/category", onTurnSendCategory);

        }
        /// <summary>
        /// The event data is the list of die indexes to reroll, joined with commas, e.g. [0,2,4]
        /// becomes "0,2,4" in the "dices" attribute.
        /// </summary>
        protected void onTurnSendThrow(LGEvent e)
        {
            var l = e.m_data as List<int>;
            var s = String.Join(",", l.ToArray());
            var t = LGData.lgData("turn");
            t.attrAddStr("action", "throw");
            t.attrAddStr("dices", s);
            m_lgaYahtzee.gameTurnMake(t);
        }
        /// <summary>
        /// The event data is the chosen category name, sent as is.
        /// </summary>
        protected void onTurnSendCategory(LGEvent e)
        {
            var c = (string)e.m_data;
            var t = LGData.lgData("turn");
            t.attrAddStr("action", "category");
            t.attrAddStr("category", c);
            m_lgaYahtzee.gameTurnMake(t);
        }
        protected sealed override void onEnterAsCreator() { }

        //создатель покинул игру не начав ее
        protected sealed override void onLeaveAsCreator() { }

        protected sealed override void onEnterAsWaiter() { }
        /// <summary>
        /// Leaving in any role, whether waiter, player or watcher, tears the view down through
        /// onDestroy.
        /// </summary>
        protected sealed override void onLeaveAsWaiter()
        {
            onDestroy();
        }

        /// <summary>
        /// Players and watchers share the same setup in onEnter.
        /// </summary>
        protected sealed override void onEnterAsPlayer()
        {
            onEnter();
        }
        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected sealed override void onEnterAsWatcher()
        {
            onEnter();
        }

        /// <summary>
        /// The frame rate is recorded before it is raised, so restores go back to the lobby value.
        /// This step runs on every call, while the setup after the null check runs once per
        /// m_yahtzee lifetime.
        /// </summary>
        void onEnter()
        {
            m_lobbyTargetFrameRate = Application.targetFrameRate;
            if (m_lobbyTargetFrameRate < 30)
            {
                Application.targetFrameRate = 30;
            }

            if (m_yahtzee != null) return;

            m_yahtzee = m_model as VELDETOYahtzee;
            m_lgaYahtzee = m_model.m_adapterHelper as LGAYahtzee;
            // The true argument also finds the score table and boxes on inactive children.
            m_scoreTable = GetComponentInChildren<EVRONIAYahtzeeScoreTable>(true);
            if (m_scoreTable.IsNotNull())
            {
                m_scoreTable.create(m_yahtzee);
            }

            m_boxMy = GetComponentInChildren<EVRONIAYahtzeeBoxMy>(true);
            var placeMy = m_yahtzee.placeMy() as VELDETOYahtzeePlaceMy;
            // The own box is set up only when the model's own place is a VELDETOYahtzeePlaceMy.
            if (m_boxMy.IsNotNull() && placeMy != null)
            {
                m_boxMy.create(placeMy);
            }

            // Place ids are 1-based, so loop index i maps to id i+1.
            for (int i = 0; i < m_model.placeCount(); i++)
            {
                var pl = m_model.placeById(i + 1);
                if (!pl.isMyPlace())
                {
                    // Uses seat 1 as the reference when the adapter's m_myPlace is 0.
                    var myId = m_adapterHelper.m_myPlace != 0 ? m_adapterHelper.m_myPlace : 1;
                    // Gives each seat's offset from the reference seat, wrapped by the place
                    // count. With 4 seats and myId 2, seat 3 gets 1 ("Box1") and seat 1 gets
                    // (1-2+4)%4 = 3 ("Box3"). Offset 0 ("Box0") comes up only when a seat that is
                    // not one's own equals myId, as with the fallback to seat 1.
                    var dt = (pl.m_id - 1 - myId + 1 + m_model.placeCount()) % m_model.placeCount();

                    var box = find<EVRONIAYahtzeeBoxOther>($"{"Box"}{dt}");
                    box.create(pl);
                }
            }
        }
        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        protected sealed override void onGameBegin(bool begin)
        {
            Debug.Log("игра на ноде началась");
        }

        protected sealed override void onRoundBegin(bool begin)
        {
            Debug.Log("раунд на ноде начался");
        }

        protected sealed override void onTurnOffer(VELDETOGamePlace place)
        {
        }


        /// <summary>
        /// Restores the lobby frame rate and clears m_yahtzee so a later onEnter rebuilds
        /// everything. It then destroys every descendant whose subtree, inactive parts included,
        /// holds no Text, Button, Toggle or InputField; the root itself is always kept. Each object
        /// is detached first because Unity's Destroy takes effect only at the end of the frame.
        /// </summary>
        protected sealed override void onDestroy()
        {
            if (m_lobbyTargetFrameRate > 1)
            {
                Application.targetFrameRate = m_lobbyTargetFrameRate;
            }
            m_yahtzee = null;
            
            Transform[] trans = GetComponentsInChildren<Transform>();
            for (var i = 0; i < trans.Length; i++)
            {
                var tran = trans[i];
                if (tran == transform)
                    continue;
                if (tran.gameObject.GetComponentInChildren<Text>(true) != null ||
                    tran.gameObject.GetComponentInChildren<Button>(true) != null ||
                    tran.gameObject.GetComponentInChildren<Toggle>(true) != null ||
                    tran.gameObject.GetComponentInChildren<InputField>(true) != null)
                    continue;
                tran.SetParent(null);
                Destroy(tran.gameObject);
            }

            base.onDestroy();
        }

        /// <summary>
        /// On game end the view only calls clear().
        /// </summary>
        protected override void onGameEnd(VELDETOGameResult result)
        {
            clear();
        }

        protected override void onClear()
        {
        }

        /// <summary>
        /// Provides no round-end modal.
        /// </summary>
        protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
        {
            return null;
        }
        #endregion


    }
}
