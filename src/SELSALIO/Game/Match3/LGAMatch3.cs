/*
 * Runs the client side of a match-3 slot game that talks to two back ends: the game server,
 * through the base slot class's turns (gameTurnMake, onTurnOffers, eventTurnRecv), and a separate
 * script server over HTTP at scriptUrl. UI events for start, double, bet add, round and finish
 * become turns, and each turn reply is forwarded to the script server. The script server's replies
 * update the rating, bet prices and stop state, and are re-broadcast as LGEM events. m_logId,
 * taken from init info or from each turn, ties every script request to one game and is copied into
 * VELDETOCachedColors and VELDETOCalcIndex. The first turn offer and the script init reply can
 * arrive in either order, and whichever handler sees the second one calls firstTunrOfferRun. Step,
 * round and finish data come from the model given to modelMatch3Set, which must be set before
 * those events fire.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;
using SELSALIO.Modules.Session;
using UnityEngine;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;

namespace SELSALIO.Game.Match3
{
    /// <summary>
    /// Subclass of LGGameCentralizedSlot. The sealed overrides fix the convention and context to
    /// the match-3 types, so further subclasses cannot replace them.
    /// </summary>
    public class LGAMatch3 : LGGameCentralizedSlot
    {
        /// <summary>
        /// Protocol version sent as user.version in the init request.
        /// </summary>
        public const string VERSION = "4";
        /// <summary>
        /// Script server address. onWindowCreate replaces it with the session's node host plus
        /// gameHandle(), so only requests sent before that event use this initial value.
        /// </summary>
        string scriptUrl = "https://nodeproxy.example/slots_m3goldbag2/";
        /// <summary>
        /// Script info of the current game: the info node of a start reply, or a clone of
        /// m_initInfo when the first offer shows a game to resume.
        /// </summary>
        protected LGData m_info;
        /// <summary>
        /// Stays true until the first turn offer is handled. While it is true, onScriptInit does
        /// not run the first-offer logic.
        /// </summary>
        protected bool m_isFirstTurnOffer;
        /// <summary>
        /// Kept from the first turn offer so firstTunrOfferRun can still use it when the script
        /// init reply arrives later.
        /// </summary>
        protected LGData m_dataFirstTurnOffer;
        /// <summary>
        /// Actions string from the latest turn offer, searched by substring in isActionStart and
        /// isActionFinish. It is empty until the first offer.
        /// </summary>
        protected string m_actions;
        /// <summary>
        /// Set once the script init reply is processed. onTurnOffers checks it before running the
        /// first-offer logic.
        /// </summary>
        protected bool m_isInitScript;
        /// <summary>
        /// Set when a script reply reports is_stop. After that, start and double requests are
        /// ignored.
        /// </summary>
        protected bool m_isScriptStop;
        /// <summary>
        /// Bet amount from a first offer with a finish action, used to restore the coin through
        /// betSetFromAmount.
        /// </summary>
        protected int m_betReplace;
        /// <summary>
        /// Game log id that ties script requests to one game. It is updated from init info and from
        /// every turn reply.
        /// </summary>
        protected string m_logId;
        /// <summary>
        /// Swaps of the current game as ';'-joined entries built in onModelTurnEnd. It is sent with
        /// the round and finish requests.
        /// </summary>
        protected string m_steps;

        protected VELDETOMatch3Rating m_rating;

        protected VELDETOMatch3Model m_modelMatch3;
        public LGData m_initInfo;

        /// <summary>
        /// Price per coin. Coin ids are 1-based, so coin id n uses index n-1. pricesArraySet
        /// replaces this list with prices derived from server bets.
        /// </summary>
        public List<float> m_prices = new List<float>
        {
            0.5f, 2.0f, 10.0f, 50.0f, 500.0f
        };
        /// <summary>
        /// Price of the selected coin, kept equal to m_prices[m_coinId - 1] by each setter.
        /// </summary>
        public float m_price;
        /// <summary>
        /// Multiplier from price to bet: bet() = price * m_pointWin, so the default price 0.5 gives
        /// a bet of 50.
        /// </summary>
        public int m_pointWin;

        /// <summary>
        /// Last finish request, kept as a field after it is sent.
        /// </summary>
        protected LGData m_finishData;

        /// <summary>
        /// Set after the escape request is answered, so the following finish turn drops the game
        /// instead of raising eServerFinishEnd.
        /// </summary>
        protected bool m_isEscape;
        protected int m_coinId;

        public int coinId { get { return m_coinId; } }


        /// <summary>
        /// Resets per-game state and subscribes the handlers. Any earlier view is destroyed first
        /// so that a new one is loaded. Each eventSign here is paired with an eventUnsign in
        /// onDestroy, so a new handler needs both.
        /// </summary>
        protected override bool onCreate()
        {
            logMsg("LGAMatch3::onCreate");
            if (m_view != null)
            {
                window.destroyGameView();
                m_view = null;
            }

            eventSign(LGEM.eWindowCreate, onWindowCreate);
            eventSign(LGEM.eGameStartSend, onGameStartSend);
            eventSign(LGEM.eGameDoubleSend, onGameDoubleSend);
            eventSign(LGEM.eGameBetAddSend, onGameBetAddSend);
            eventSign(eventTurnRecv, onTurnMake);
            eventSign(LGEM.eModelTurnEnd, onModelTurnEnd);
            eventSign(LGEM.eGameRoundSend, onGameRoundSend);
            eventSign(LGEM.eGameFinishSend, onGameFinishSend);

            m_actions = "";
            m_isEscape = false;
            m_rating = new VELDETOMatch3Rating();

            // Starts on the first coin: m_price = m_prices[0] = 0.5.
            m_coinId = 1;
            m_price = m_prices[m_coinId - 1];
            m_pointWin = 100;


            m_isFirstTurnOffer = true;
            m_isInitScript = false;

            m_isScriptStop = false;


            // Model and view are assigned before base.onCreate runs. A false result from the base
            // is returned as failure.
            m_model = new VELDETOGame();
            m_view = ((EVRONIAGameWindow)window).LoadGameView();

            if (!base.onCreate())
            {
                return false;
            }


            return true;
        }

        public void modelMatch3Set(VELDETOMatch3Model m)
        {
            m_modelMatch3 = m;
        }
        /// <summary>
        /// Points scriptUrl at this game's handle on the session's node host, then starts script
        /// init.
        /// </summary>
        protected void onWindowCreate(LGEvent e)
        {
            scriptUrl = "https://" + LGSession.getUrlNodejs() + gameHandle() + "/";
            initFromScript();
        }

        /// <summary>
        /// Feature switches chosen by game handle. A super game requires twice the bet in
        /// isMoneyLessBet and adds user.supergame to start. A one-step game sends no per-step
        /// reports and keeps the rating when resuming a finished offer.
        /// </summary>
        public bool isSupportSuperGame() { return gameHandle() == "slots_m3goldbag2"; }
        public bool isOneStep() { return gameHandle() == "slots_m3dragon"; }

        /// <summary>
        /// Drops the same subscriptions that onCreate made before handing over to the base.
        /// </summary>
        protected override void onDestroy()
        {
            eventUnsign(LGEM.eWindowCreate, onWindowCreate);
            eventUnsign(LGEM.eGameStartSend, onGameStartSend);
            eventUnsign(LGEM.eGameDoubleSend, onGameDoubleSend);
            eventUnsign(LGEM.eGameBetAddSend, onGameBetAddSend);
            eventUnsign(eventTurnRecv, onTurnMake);
            eventUnsign(LGEM.eModelTurnEnd, onModelTurnEnd);
            eventUnsign(LGEM.eGameRoundSend, onGameRoundSend);
            eventUnsign(LGEM.eGameFinishSend, onGameFinishSend);

            base.onDestroy();
        }

        /// <summary>
        /// Rating values come from m_rating, which is refreshed from the rating node of the init,
        /// start, round and finish replies.
        /// </summary>
        public double rating()
        {
            return m_rating.rating();
        }
        public double ratingMax()
        {
            return m_rating.ratingMax();
        }
        public double ratingMaxPrev()
        {
            return m_rating.ratingMaxPrev();
        }
        public double ratingLimit()
        {
            return m_rating.limit;
        }


        /// <summary>
        /// Turns server bet amounts into prices. Each amount is divided by 100 as an integer, then
        /// by m_pointWin. With m_pointWin 100, a bet of 500 gives 500/100 = 5, then 5/100 = 0.05,
        /// and 2000 gives 0.2. A zero m_pointWin is reset to 100 first to avoid dividing by zero.
        /// The selected coin id is kept, and m_price is re-read from the new list.
        /// </summary>
        protected void pricesArraySet(List<int> bets)
        {
            m_prices = new List<float>();

            if (m_pointWin == 0)
            {
                m_pointWin = 100;
            }
            for (int i = 0; i < bets.Count; ++i)
            {
                float value = bets[i] / 100;
                m_prices.Add(value / m_pointWin);

            }
            m_price = m_prices[m_coinId - 1];
        }
        /// <summary>
        /// Takes a 0-based index, unlike the 1-based coin id.
        /// </summary>
        public float bets(int i)
        {
            return m_prices[i] * m_pointWin;
        }
        public float bet()
        {
            return m_prices[m_coinId - 1] * m_pointWin;
        }
        /// <summary>
        /// Compares the balance with bet() * 100. With the default coin, bet() is 50, so the check
        /// is balance &lt; 5000, or balance &lt; 10000 for super-game handles, which need twice the
        /// bet.
        /// </summary>
        public bool isMoneyLessBet()
        {
            if (isSupportSuperGame())
            {
                return LGApplication.app().session().balance() < bet() * 100 * 2;
            }
            return LGApplication.app().session().balance() < bet() * 100;
        }
        /// <summary>
        /// Takes a 0-based index and stores it as a 1-based coin id.
        /// </summary>
        public void betSet(int i)
        {
            m_coinId = i + 1;
            m_price = m_prices[m_coinId - 1];
        }
        /// <summary>
        /// Finds the coin whose price * m_pointWin * 100 equals amount; in a doubled game the
        /// amount is halved first. With default prices, 5000, or a doubled 10000, selects index 0
        /// (0.5 * 100 * 100 = 5000). When nothing matches, the coin is left unchanged. The match is
        /// an exact float comparison.
        /// </summary>
        public void betSetFromAmount(int amount)
        {
            if (MState.isDouble())
                amount /= 2;
            for (int i = 0; i < m_prices.Count; ++i)
            {
                if (m_prices[i] * m_pointWin * 100 == amount)
                {
                    betSet(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Coin ids are 1-based, hence id - 1. The rating for that coin is rounded to the nearest
        /// integer.
        /// </summary>
        public int ratingBet(int id)
        {
            return Mathf.RoundToInt(m_rating.m_ratingBet[id - 1]);
        }

        /// <summary>
        /// Both checks are substring searches, so any action text containing the word matches. Both
        /// return false before the first offer.
        /// </summary>
        public bool isActionStart()
        {
            return m_actions.IndexOf("start") >= 0;
        }
        public bool isActionFinish()
        {
            return m_actions.IndexOf("finish") >= 0;
        }

        /// <summary>
        /// Sends a ping act with the current log id. The reply is ignored by onPing.
        /// </summary>
        public void ping()
        {
            LGData sendData = new LGData("data");
            sendData.nodeAdd("user");
            sendData.attrAdd("user.act", "ping");
            sendData.attrAdd("user.log_id", m_logId);
            sendData.attrAdd("user.key", LGApplication.app().session().key());
            sendData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            sendData.attrAdd("user.handle", gameHandle());
            LGApplication.app().session().httpSend(scriptUrl, sendData, onPing);
            logMsg("ping send log_id=" + m_logId);
        }
        protected void onPing(LGEvent e)
        {
        }

        /// <summary>
        /// Asks the script server for init data, sending the protocol version, balance and device
        /// code. onScriptInit handles the reply.
        /// </summary>
        protected void initFromScript()
        {
            LGData sendData = new LGData("data");
            sendData.nodeAdd("user");
            sendData.attrAdd("user.act", "init");
            sendData.attrAdd("user.version", VERSION);
            sendData.attrAdd("user.key", LGApplication.app().session().key());
            sendData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            sendData.attrAdd("user.balance", LGApplication.app().session().balance());
            sendData.attrAdd("user.device_id", LGApplication.app().code());
            sendData.attrAdd("user.handle", gameHandle());
            LGApplication.app().session().httpSend(scriptUrl, sendData, onScriptInit);

            logMsg("initFromScript end handle=" + gameHandle());
        }
        /// <summary>
        /// Applies init data in this order: rating; log id and saved steps for a game in the game
        /// state; super-game and double flags; score table and bet prices; then a stop or greeting
        /// message. A null reply still completes init with a null m_initInfo, so eScriptInit may
        /// carry null.
        /// </summary>
        protected void onScriptInit(LGEvent e)
        {
            LGData data = (e.m_data as LGHttpData).responseData();
            logMsg("onScriptInit=" + (data != null ? data.toString() : "null"));

            if (data != null)
            {
                LGData info = data.node("rating");
                if (info != null)
                {
                    m_rating.parse(info);
                }
            }
            // Cleared before reading, so only a game in the game state restores its steps.
            m_steps = "";

            m_initInfo = data != null ? data.node("info") : null;
            VELDETOCachedColors.m_userId = LGApplication.app().session().id();

            VELDETOCalcIndex.userIdSet(LGApplication.app().session().id());
            if (m_initInfo != null && m_initInfo.attrStr("state") == "game" && m_initInfo.isAttr("log_id"))
            {
                m_logId = m_initInfo.attrStr("log_id");
                VELDETOCachedColors.m_logId = m_logId;
                VELDETOCalcIndex.logIdSet(m_logId);

            }
            if (m_initInfo != null && m_initInfo.attrStr("state") == "game" && m_initInfo.isAttr("steps"))
            {
                m_steps = m_initInfo.attrStr("steps");
            }
            // Super game is set explicitly either way. Double, by contrast, is only ever turned on
            // here.
            if (m_initInfo != null && m_initInfo.isAttr("supergame") && m_initInfo.attrInt("supergame") == 1)
            {
                MState.superGameSet(true);
            }
            else
            {
                MState.superGameSet(false);
            }

            if (m_initInfo != null && m_initInfo.isAttr("scores"))
            {
                VELDETOMatch3Combination.setScores(LGCommon.arrayToListInt(m_initInfo.attrStr("scores").Split(',')));
            }
            if (m_initInfo != null && m_initInfo.isAttr("bets"))
            {
                List<int> bets = LGCommon.arrayToListInt(m_initInfo.attrStr("bets").Split(','));
                // Prices are rebuilt here, so bet() and the selected coin's price change once init
                // arrives.
                pricesArraySet(bets);
            }
            if (m_initInfo != null && m_initInfo.isAttr("is_double") && m_initInfo.attrInt("is_double") == 1)
            {
                MState.doubleSet(true);
            }


            // A stop message takes precedence over the init message. The text is chosen by app
            // language: ru uses the ru text and any other language the en text. eGameExitDelay is
            // sent with 4.0.
            if (m_initInfo != null && m_initInfo.attrInt("is_stop") == 1)
            {
                m_isScriptStop = true;
                string mess = "Game is stopped";
                if (LGApplication.app().language() == "ru")
                {
                    mess = m_initInfo.attrStr("stop_text_ru");
                }
                else
                {
                    mess = m_initInfo.attrStr("stop_text_en");
                }
                eventSend(LGEM.eScriptMessage, mess, 0);
                eventSend(LGEM.eGameExitDelay, 4.0f, 0);
            }
            else if (m_initInfo != null && m_initInfo.attrInt("init_message") == 1)
            {
                string mess = "script message";
                if (LGApplication.app().language() == "ru")
                {
                    mess = m_initInfo.attrStr("init_text_ru");
                }
                else
                {
                    mess = m_initInfo.attrStr("init_text_en");
                }
                eventSend(LGEM.eScriptMessage, mess, 0);

            }


            // Marks init as done before the first-offer check. If the offer has already arrived
            // (m_isFirstTurnOffer is false), it is handled now; otherwise onTurnOffers handles it
            // when it arrives.
            m_isInitScript = true;
            eventSend(LGEM.eScriptInit, m_initInfo, 0);
            if (!m_isFirstTurnOffer)
            {
                firstTunrOfferRun();
            }
        }

        /// <summary>
        /// Logs the entry, then leaves all handling to the base class.
        /// </summary>
        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            logMsg("LGAMatch3::onEnterAsCreator", "yellow");
            base.onEnterAsCreator(error, table, data);
        }

        /// <summary>
        /// Builds the match-3 convention for this game handle from the received data.
        /// </summary>
        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            logMsg("LGAMatch3::onConventionReceive");
            var convention = new VELDETOMatch3Convention(gameHandle());
            convention.loadConvention(data);
            return convention;
        }

        /// <summary>
        /// Builds the context with null as its first argument and the received data.
        /// </summary>
        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            logMsg("LGAMatch3::onContextReceive");
            return new VELDETOMatch3Context(null, data);
        }
        /// <summary>
        /// Stores the offer's actions for isActionStart and isActionFinish, handles the first offer
        /// once script init is done, and forwards the user node as eServerTurnOffer. Later offers
        /// skip the first-offer branch because m_isFirstTurnOffer is cleared here.
        /// </summary>
        protected sealed override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
        {
            Debug.LogWarning("onTurnOffers data=" + data.toString());
            LGData ud = data.node("users.user");
            m_actions = ud.attrStr("place.turn.actions");

            //第一轮报价
            if (m_isFirstTurnOffer)
            {
                m_dataFirstTurnOffer = data;
            }

            if (m_isFirstTurnOffer && m_isInitScript)
            {
                firstTunrOfferRun();
            }

            m_isFirstTurnOffer = false;


            eventSend(LGEM.eServerTurnOffer, ud, 0);

        }
        /// <summary>
        /// Decides how the game opens from the first offer. It needs both m_dataFirstTurnOffer and
        /// m_initInfo. finish is tested before start, so an actions string containing both takes
        /// the finish branch: the bet is restored from the offer's bet amount, m_info is copied
        /// from init info, and eScriptReplace is raised to resume. With start, only the rating is
        /// set and eFirstTurnOfferStart is raised. Neither event is sent once the script has
        /// stopped.
        /// </summary>
        protected void firstTunrOfferRun()
        {
            LGData offer = m_dataFirstTurnOffer.node("users");
            double rating = offer.attrDouble("user.rating_game");
            string actions = offer.attrStr("user.place.turn.actions");
            if (actions.IndexOf("finish") >= 0)
            {
                //服务器数据处理
                m_betReplace = offer.attrInt("user.place.turn.bet");
                betSetFromAmount(m_betReplace);
                m_info = m_initInfo.clone();
                if (!isOneStep())
                {
                    m_rating.ratingSet(rating);
                }
                if (!m_isScriptStop)
                {
                    eventSend(LGEM.eScriptReplace, m_initInfo, 0);
                }
            }
            else if (actions.IndexOf("start") >= 0)
            {
                m_rating.ratingSet(rating);
                if (!m_isScriptStop)
                {
                    eventSend(LGEM.eFirstTurnOfferStart, actions, 0);
                }
            }
        }

        /// <summary>
        /// Start and double turns are dropped once the script has stopped. Both use place 1 and the
        /// selected coin id.
        /// </summary>
        protected void onGameStartSend(LGEvent e)
        {
            if (m_isScriptStop)
                return;
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "start");
            data.attrAddStr("coins", m_coinId.ToString());
            gameTurnMake(data);
        }
        /// <summary>
        /// Same turn as start, plus double = 1.
        /// </summary>
        protected void onGameDoubleSend(LGEvent e)
        {
            if (m_isScriptStop)
                return;
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "start");
            data.attrAddStr("double", "1");
            data.attrAddStr("coins", m_coinId.ToString());
            gameTurnMake(data);
        }
        /// <summary>
        /// Unlike start and double, bet add is sent even after the script has stopped.
        /// </summary>
        protected void onGameBetAddSend(LGEvent e)
        {
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "bet_add");
            data.attrAddStr("coins", m_coinId.ToString());
            gameTurnMake(data);
        }

        /// <summary>
        /// Handles the game server's turn reply, ignoring any reply without a turn node. Otherwise
        /// it takes the log id and double flag from the turn, and the action decides what follows.
        /// start and bet_add are forwarded to the script server, and finish ends the game, dropping
        /// it when it was an escape.
        /// </summary>
        protected void onTurnMake(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            Debug.LogWarning("onTurnMake data=" + data.toString());
            LGData game = data.node("game");
            int scores = game.attrInt("win");
            int bet = game.attrInt("bet");
            LGData turn = data.node("turn");
            if (turn == null)
            {
                return;
            }
            // The new log id is copied to the color cache and the index calculator so they work on
            // the same game.
            m_logId = turn.attrStr("log_id");
            VELDETOCachedColors.m_logId = m_logId;
            VELDETOCalcIndex.logIdSet(m_logId);
            int double_ = turn.attrInt("double");
            MState.doubleSet(double_ == 1);
            string act = turn.attrStr("action");
            if (act == "start")
            {
                LGData sendData = LGData.lgData("data");
                sendData.nodeAdd("user");
                sendData.attrAdd("user.act", act);
                sendData.attrAdd("user.log_id", m_logId);
                sendData.attrAdd("user.key", LGApplication.app().session().key());
                sendData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
                sendData.attrAdd("user.balance", LGApplication.app().session().balance());
                sendData.attrAdd("user.handle", gameHandle());
                sendData.attrAdd("user.coin_id", m_coinId.ToString());


                // Only super-game handles send user.supergame.
                if (isSupportSuperGame())
                {
                    sendData.attrAdd("user.supergame", "1");
                }

                sendData.attrAdd("user.double", double_.ToString());
                LGApplication.app().session().httpSend(scriptUrl, sendData, onScriptStart);
            }
            else if (act == "bet_add")
            {
                LGData sendData = LGData.lgData("data");
                sendData.nodeAdd("user");
                sendData.attrAdd("user.act", act);
                sendData.attrAdd("user.log_id", m_logId);
                sendData.attrAdd("user.key", LGApplication.app().session().key());
                sendData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
                sendData.attrAdd("user.handle", gameHandle());
                sendData.attrAdd("user.coin_id", m_coinId.ToString());
                LGApplication.app().session().httpSend(scriptUrl, sendData, onScriptBetAdd);

            }
            else if (act == "finish")
            {
                if (m_isEscape)
                {
                    gameDrop();
                }
                else
                {
                    eventSend(LGEM.eServerFinishEnd, null, 0);
                }
            }
        }
        /// <summary>
        /// A reply without an info node is shown as a message. When the root node is named error,
        /// the message includes its error id. In that case eScriptStartEnd is not sent, so the
        /// start goes no further. On success the rating is refreshed and the info node becomes
        /// m_info.
        /// </summary>
        protected void onScriptStart(LGEvent e)
        {
            LGData data = (e.m_data as LGHttpData).responseData();
            logMsg("onScriptStart=" + data.toString());
            if (!data.isNode("info"))
            {
                int id = 0;
                string mess = "";
                if (data.isName("error"))
                {
                    id = data.attrInt("id");
                    mess = "Script error id=" + id;
                }
                else
                {
                    mess = "Script data is invalid";
                }
                eventSend(LGEM.eScriptMessage, mess, 0);
                return;
            }
            {
                LGData info = data.node("rating");
                if (info != null)
                {
                    m_rating.parse(info);
                }
            }
            m_info = data.node("info");
            eventSend(LGEM.eScriptStartEnd, m_info, 0);
        }
        /// <summary>
        /// Any reply sets the double flag. The response is passed on in eScriptBetAdd.
        /// </summary>
        protected void onScriptBetAdd(LGEvent e)
        {
            LGData data = (e.m_data as LGHttpData).responseData();
            logMsg("onScriptBetAdd response=" + data.toString());
            MState.doubleSet(true);
            eventSend(LGEM.eScriptBetAdd, data, 0);
        }

        /// <summary>
        /// Records the swap just made and, unless the game is one-step, reports it. The step number
        /// is steps() - step(): with 10 steps and 9 left it is 1, which clears m_steps for a new
        /// game. A swap (2,3)-&gt;(2,4) at step 1 followed by (0,0)-&gt;(1,0) at step 2 gives
        /// "1:2,3,2,4;2:0,0,1,0".
        /// </summary>
        protected void onModelTurnEnd(LGEvent e)
        {
            int step = m_modelMatch3.steps() - m_modelMatch3.step();
            string boardStart = m_modelMatch3.boardStart().toString(false);
            string boardEnd = m_modelMatch3.boardEndStep().toString(false);
            int scoreStep = m_modelMatch3.scoreStep();
            int scoreEndStep = m_modelMatch3.scoreEndStep();
            Swap sw = m_modelMatch3.swap();

            if (step == 1)
            {
                m_steps = "";
            }
            string stepStr = step + ":" + sw.fx + "," + sw.fy + "," + sw.sx + "," + sw.sy;
            m_steps = (m_steps.Length > 0) ? (m_steps + ";" + stepStr) : stepStr;

            // One-step games still keep m_steps for the round and finish requests but send no
            // per-step report.
            if (isOneStep())
                return;

            LGData sendData = LGData.lgData("data");
            sendData.nodeAdd("user");
            sendData.attrAdd("user.step", step.ToString());
            sendData.attrAdd("user.score", scoreEndStep.ToString());
            sendData.attrAdd("user.score_step", scoreStep.ToString());
            sendData.attrAdd("user.board_finish", boardEnd);
            sendData.attrAdd("user.board_start", boardStart);
            sendData.attrAdd("user.act", "step");
            sendData.attrAdd("user.log_id", m_logId);
            sendData.attrAdd("user.key", LGApplication.app().session().key());
            sendData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            sendData.attrAdd("user.handle", gameHandle());
            sendData.attrAdd("user.step", step.ToString());
            sendData.attrAdd("user.fx", sw.fx);
            sendData.attrAdd("user.fy", sw.fy);
            sendData.attrAdd("user.sx", sw.sx);
            sendData.attrAdd("user.sy", sw.sy);
            sendData.attrAdd("user.index_color", m_modelMatch3.indexStep());

            DebugM.Log("step send step=" + stepStr);
            LGApplication.app().session().httpSend(scriptUrl, sendData, onScriptStep);
        }

        /// <summary>
        /// Step replies are only logged. A reply with ok = 0 logs a warning, and no state changes
        /// either way.
        /// </summary>
        protected void onScriptStep(LGEvent e)
        {
            LGData data = (e.m_data as LGHttpData).responseData();
            if (data == null)
            {
                return;
            }
            logMsg("onScriptStep=" + data.toString());
            if (data.attrStr("ok") == "0")
            {
                Debug.LogWarning("onScriptStep with error=" + data.toString());
                return;
            }

            logMsg("onScriptStep=" + data.toString());
        }
        /// <summary>
        /// The event data is a bool saying whether this round finishes the game. The request sends
        /// the score, steps, balance and final board, and double is always sent as 0.
        /// </summary>
        protected void onGameRoundSend(LGEvent e)
        {
            int scores = m_modelMatch3.score();
            bool isFinish = (bool)e.m_data;

            LGData sendData = LGData.lgData("data");
            sendData.nodeAdd("user");
            sendData.attrAdd("user.act", "round");
            sendData.attrAdd("user.log_id", m_logId);
            sendData.attrAdd("user.key", LGApplication.app().session().key());
            sendData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            sendData.attrAdd("user.handle", gameHandle());
            sendData.attrAdd("user.score", scores);
            sendData.attrAdd("user.steps", m_steps);
            sendData.attrAdd("user.balance", LGApplication.app().session().balance());
            sendData.attrAdd("user.coin_id", m_coinId.ToString());
            sendData.attrAdd("user.double", "0");
            sendData.attrAdd("user.finish", (isFinish) ? "1" : "0");
            sendData.attrAdd("user.score", scores);
            sendData.attrAdd("user.steps", m_steps);
            var boardFinish = m_modelMatch3.board().toString(false);
            sendData.attrAdd("user.board_finish", m_modelMatch3.board().toString(false));

            // board_last_step is added only when the board after the last step differs from the
            // current board.
            var beEnd = m_modelMatch3.boardEndStep().toString(false);
            if (beEnd != boardFinish)
            {
                sendData.attrAdd("user.board_last_step", m_modelMatch3.boardEndStep().toString(false));
            }

            DebugM.Log("!send round score=" + scores);
            LGApplication.app().session().httpSend(scriptUrl, sendData, onScriptRound);
        }
        /// <summary>
        /// Refreshes the rating and handles a stop. It then either sends a finish turn when
        /// info.finish is 1 or raises eScriptRoundEnd with the info node. A stop does not prevent
        /// either of these.
        /// </summary>
        protected void onScriptRound(LGEvent e)
        {
            LGData data = (e.m_data as LGHttpData).responseData();
            if (data == null)
            {
                return;
            }
            DebugM.Log("onScriptRound=" + data.toString());

            {
                LGData info = data.node("rating");
                if (info != null)
                {
                    m_rating.parse(info);
                }
            }
            if (data != null && data.attrInt("is_stop") == 1)
            {
                m_isScriptStop = true;
                string mess = "Game is stopped";
                if (LGApplication.app().language() == "ru")
                {
                    mess = data.attrStr("stop_text_ru");
                }
                else
                {
                    mess = data.attrStr("stop_text_en");
                }
                eventSend(LGEM.eScriptMessage, mess, 0);
                eventSend(LGEM.eGameExitDelay, 4.0f, 0);
            }

            LGData info_ = data.node("info");

            if (data.attrInt("info.finish") == 1)
            {
                LGData turn = LGData.lgData("turn");
                turn.attrAddInt("place", 1);
                turn.attrAddStr("action", "finish");
                gameTurnMake(turn);
            }
            else
            {
                eventSend(LGEM.eScriptRoundEnd, info_, 0);
            }

        }

        /// <summary>
        /// The event data is an int win, sent as the score together with the steps and final board.
        /// The request is kept in m_finishData.
        /// </summary>
        protected void onGameFinishSend(LGEvent e)
        {
            int win = (int)e.m_data;
            m_finishData = LGData.lgData("data");
            m_finishData.nodeAdd("user");
            m_finishData.attrAdd("user.act", "finish");
            m_finishData.attrAdd("user.log_id", m_logId);
            m_finishData.attrAdd("user.key", LGApplication.app().session().key());
            m_finishData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            m_finishData.attrAdd("user.handle", gameHandle());
            m_finishData.attrAdd("user.score", win);
            m_finishData.attrAdd("user.steps", m_steps);
            var boardFinish = m_modelMatch3.board().toString(false);
            m_finishData.attrAdd("user.board_finish", boardFinish);
            var beEnd = m_modelMatch3.boardEndStep().toString(false);
            if (beEnd != boardFinish)
            {
                m_finishData.attrAdd("user.board_last_step", m_modelMatch3.boardEndStep().toString(false));
            }

            DebugM.Log("finish  send score=" + win);

            LGApplication.app().session().httpSend(scriptUrl, m_finishData, onScriptFinish);
        }
        /// <summary>
        /// Refreshes the rating and handles a stop when data is present. It then sends a finish
        /// turn to the game server on every reply, including a null one, so the game ends either
        /// way.
        /// </summary>
        protected void onScriptFinish(LGEvent e)
        {
            DebugM.Log("onScriptFinish!");
            LGData data = (e.m_data as LGHttpData).responseData();
            logMsg("onScriptFinish=" + (data != null ? data.toString() : "null"));

            if (data != null)
            {
                LGData info = data.node("rating");
                if (info != null)
                {
                    m_rating.parse(info);
                }
            }
            if (data != null && data.attrInt("is_stop") == 1)
            {
                m_isScriptStop = true;
                string mess = "Game is stopped";
                if (LGApplication.app().language() == "ru")
                {
                    mess = data.attrStr("stop_text_ru");
                }
                else
                {
                    mess = data.attrStr("stop_text_en");
                }
                eventSend(LGEM.eScriptMessage, mess, 0);
                eventSend(LGEM.eGameExitDelay, 4.0f, 0);
            }

            LGData turn = LGData.lgData("turn");
            turn.attrAddInt("place", 1);
            turn.attrAddStr("action", "finish");
            gameTurnMake(turn);
        }


        /// <summary>
        /// During a game, sends a finish with escape = 1 and score 0. The reply leads through
        /// onScriptEscape and a finish turn to onTurnMake, which calls gameDrop. With no game
        /// running, the game is dropped at once.
        /// </summary>
        public void gameExit()
        {
            if (!MState.isNoGame())
            {
                LGData sendData = new LGData("data");
                sendData.nodeAdd("user");
                sendData.nodeAdd("user");
                sendData.attrAdd("user.act", "finish");
                sendData.attrAdd("user.escape", "1");
                sendData.attrAdd("user.log_id", m_logId);
                sendData.attrAdd("user.key", LGApplication.app().session().key());
                sendData.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
                sendData.attrAdd("user.handle", gameHandle());
                sendData.attrAdd("user.score", "0");

                logMsg("gameExit finish log_id=" + m_logId);
                LGApplication.app().session().httpSend(scriptUrl, sendData, onScriptEscape);
            }
            else
            {
                gameDrop();
            }
        }

        /// <summary>
        /// Any reply counts as escaped. The flag makes the following finish turn drop the game.
        /// </summary>
        protected void onScriptEscape(LGEvent e)
        {
            m_isEscape = true;
            LGData turn = LGData.lgData("turn");
            turn.attrAddInt("place", 1);
            turn.attrAddStr("action", "finish");
            gameTurnMake(turn);
        }
    }
}
