/*
 * Keeps one seat's widgets in step with its VELDETOBilliardsPlace model and with the billiards
 * turn and hit events. onCreate subscribes to the turn-offer and draw-hit start/end events, and
 * onDestroy removes the same handlers. A refresh sets timers and nick at once, then uses delayed
 * Invoke calls to set score, break, ball indicator and pocketed balls. m_isDrawHit pauses those
 * score writes while a hit is drawn, and the hit-end event triggers a fresh refresh. Fault text
 * appears in a message panel that hides itself after six seconds.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Billiards.Context;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SELSALIO.Game.Billiards.Place {
    /// <summary>
    /// Seat view for one player at a snooker or eight-ball pool table. The behaviour is chosen by
    /// VELDETOBilliardsParam.handle ("snooker" or "pool_8"). It shows the nick, score, break, the ball
    /// to play, the pocketed group balls and foul messages.
    /// </summary>
    public class EVRONIABilliardsPlace : EVRONIAGamePlace, ILGVBilliardsPlace {
        // Placements
        public Text m_billiardsNick;
        public GameObject m_scorePanel; 
        public Text m_scores;
        public Text m_break;
        public Image m_ball;
        public Image[] m_balls;
        public Sprite[] m_sprites;
        public GameObject m_messageObject;
        public Text m_message;

        // Derivations
        private LGData m_freeBallOffer;
        /// <summary>
        /// The latest turn offer from the event, whichever seat it names; its "id" is compared with
        /// this seat's user id.
        /// </summary>
        protected LGData m_userTurnOffer;  
        /// <summary>
        /// True from the draw-hit start event until its end event; score and ball writes are
        /// skipped meanwhile.
        /// </summary>
        protected bool m_isDrawHit;   
        /// <summary>
        /// True from onGameEnd until onGameBegin, so final scores are not reset to 0 while no game
        /// runs.
        /// </summary>
        protected bool m_betweenGame;  

        // Overrides
        protected override void onCreate() {
            base.onCreate();  
            if (m_scores != null) {
                m_scores.text = "";
            }
            if (m_break != null) {
                m_break.text = "";
            }
            m_isDrawHit = false; 
            m_betweenGame = false;
            m_messageObject.SetActive(false);

            eventSign("/event/billiards/turn/offer", onTurnOffer);  
            eventSign("/event/billiards/draw/hit/start", onDrawHiStart);
            eventSign("/event/billiards/draw/hit/end", onDrawHitEnd);

            // Fills the seat right away instead of waiting for the first update.
            updateBilliardsPlace();
        }

        /// <summary>
        /// The handlers removed here must match those added in onCreate, or events keep reaching a
        /// destroyed view.
        /// </summary>
        protected sealed override void onDestroy() {
            base.onDestroy();

            eventUnsign("/event/billiards/turn/offer", onTurnOffer);
            eventUnsign("/event/billiards/draw/hit/start", onDrawHiStart);
            eventUnsign("/event/billiards/draw/hit/end", onDrawHitEnd);
        }

        public void showMessage(string txt) {
            m_messageObject.SetActive(true);
            m_message.text = txt;
            if (transform.parent != null && transform.parent.parent != null) {
                // Moves this seat's container to the second-to-last slot among its siblings so the
                // message draws above most other seats; with 5 siblings it goes to index 3.
                int count = transform.parent.parent.childCount;  
                transform.parent.SetSiblingIndex(count - 2);
            }
            // Each call schedules its own hide by method name, so a hide pending from an earlier
            // message still fires at its own time.
            Invoke("hideMessage", 6f);
        }

        public void hideMessage() {
            m_messageObject.SetActive(false);
            m_message.text = "";
        }

        /// <summary>
        /// The regular update and the user update both lead to the same refresh.
        /// </summary>
        public override void update() {
            base.update();

            updateBilliardsPlace();  
        }

        protected override void onUserUpdate() {
            updateBilliardsPlace();
        }

        public void updateBilliardsPlace() {
            // Runs before the null check so that an empty seat still hides its timers and nick on
            // phones.
            setTimerAndNickIfPhone();  
            if (m_model == null) {  
                return;
            }

            var model = m_model as VELDETOBilliardsPlace;  
            if (model.m_user != null && model.m_user.m_user != null) {
                m_billiardsNick.text = model.m_user.m_user.m_nick;
            } else {
                m_billiardsNick.text = "";
            }
            // Each refresh schedules another delayed pass, 0.2 seconds later, that sets score and
            // ball images.
            Invoke("scoreAndBallsSet", 0.2f);
        }

        protected void scoreAndBallsSet() {
            // While a hit is drawn nothing is written; onDrawHitEnd refreshes again, which
            // schedules this pass anew.
            if (m_isDrawHit) {  
                return;
            }
            var model = m_model as VELDETOBilliardsPlace;
            // Every pass while the model flags a fault shows the fault message again.
            if (model.m_isFault) {
                showFault(model.m_faultReason, model.m_faultData, model.m_faultSnooker, model.m_faultPlace);
            }
            // Before a game runs, and not between games, score and break show 0.
            if (m_game.m_model != null && !m_game.m_model.isGameRun() && !m_betweenGame) {
                if (m_scores != null) {
                    m_scores.text = "0";
                }
                if (m_break != null) {
                    m_break.text = "0";
                }
            }
            // The snooker score is written 0.1 seconds later; scoreSetSnooker returns at once for
            // other handles.
            Invoke("scoreSetSnooker", 0.1f);
            // For snooker, the ball-on indicator uses the "ball_on" value as a sprite index when
            // the offer is for this seat's user; otherwise it uses sprite 0.
            if (m_userTurnOffer != null && VELDETOBilliardsParam.handle == "snooker") { 
                var id = m_userTurnOffer.attrInt("id");   
                if (model.m_user != null && model.m_user.m_id == id) {
                    m_ball.color = Color.white;
                    var turn = m_userTurnOffer.node("turn");
                    if (turn.isAttr("ball_on")) {
                        var ballOn = turn.attrInt("ball_on");
                        m_ball.sprite = m_sprites[ballOn];
                    } else {
                        m_ball.sprite = m_sprites[0];
                    }
                    // After a foul that leaves a snooker, a free-ball reply is scheduled 3 seconds
                    // later, only once for each offer object.
                    if (turn.isAttr("snooker_after_foul")) {  
                        if (m_freeBallOffer != m_userTurnOffer) {
                            m_freeBallOffer = m_userTurnOffer;
                            Invoke("turnSendFreeBall", 3f);
                        }
                    }
                } else {
                    m_ball.sprite = m_sprites[0];
                }
            }

            // For pool, the indicator shows sprite 8 once ballsCount() reaches 7, otherwise 16 for
            // solids, 17 for stripes, or 0.
            if (VELDETOBilliardsParam.handle == "pool_8") {
                if (m_userTurnOffer != null) { 
                    m_ball.color = Color.white;
                }
                if (model.ballsCount() >= 7) {
                    m_ball.sprite = m_sprites[8];
                } else if (model.isSolids()) {
                    m_ball.sprite = m_sprites[16];
                } else if (model.isStripes()) {
                    m_ball.sprite = m_sprites[17];
                } else {
                    m_ball.sprite = m_sprites[0];
                }

                // Fills the slots with the sprites for the ball numbers in m_solids and moves each
                // filled slot to the end, then blanks the rest up to seven; for example, solids
                // [1,3] fill slots 0 and 1 and blank slots 2 to 6, so m_balls needs at least seven
                // images.
                if (model.isSolidsCount()) {
                    int p = 0;
                    for (; p < model.m_solids.Count; p++) {
                        m_balls[p].sprite = m_sprites[model.m_solids[p]];
                        m_balls[p].transform.SetAsLastSibling();
                    }
                    for (; p < 7; p++) {
                        m_balls[p].sprite = m_sprites[0];
                    }
                } else if (model.isStripesCount()) {
                    int p = 0;
                    for (; p < model.m_stripes.Count; p++) {
                        m_balls[p].sprite = m_sprites[model.m_stripes[p]];
                        m_balls[p].transform.SetAsLastSibling();
                    }
                    for (; p < 7; p++) {
                        m_balls[p].sprite = m_sprites[0];
                    }
                } else {
                    for (int p = 0; p < 7; p++) {
                        m_balls[p].sprite = m_sprites[0];
                    }
                }
                // Unlike the snooker score, the pool score is set right away.
                scoreSetPool8();
            }
        }

        protected void scoreSetPool8() {
            if (VELDETOBilliardsParam.handle != "pool_8") { 
                return; 
            }
            var model = m_model as VELDETOBilliardsPlace;
            // The pool score shown is the model's ballsCount().
            if (!m_isDrawHit && model != null && m_scores != null) {     
                m_scores.text = model.ballsCount().ToString(); 
            }
        }

        protected void scoreSetSnooker() {
            if (VELDETOBilliardsParam.handle != "snooker") { 
                return;
            }
            var model = m_model as VELDETOBilliardsPlace;
            if (!m_isDrawHit && model != null) {  
                if (m_scores != null) {
                    m_scores.text = model.m_scoreGame.ToString();   
                }
                if (m_break != null) {
                    m_break.text = model.m_break.ToString(); 
                }
            }
        }

        /// <summary>
        /// Applies only outside the web build: on this seat's turn it shows the timers and hides
        /// the nick, otherwise it hides the timers and shows the nick; an empty seat hides
        /// everything.
        /// </summary>
        protected void setTimerAndNickIfPhone() {
            if (!LGApplication.app().isWeb()) {
                if (m_model == null) {  
                    if (placeTimerGamePlace != null) {
                        placeTimerGamePlace.gameObject.SetActive(false);
                    }
                    if (placeTimerTurnPlace != null) {
                        placeTimerTurnPlace.gameObject.SetActive(false);
                    }
                    if (placeTimerSinglePlace != null) {
                        placeTimerSinglePlace.gameObject.SetActive(false);
                    }
                    if (m_billiardsNick != null) {
                        m_billiardsNick.gameObject.SetActive(false);
                    }
                    return; 
                }
                var p = m_model as VELDETOBilliardsPlace;
                if (p.isTurn()) {
                    if (placeTimerGamePlace != null) {
                        placeTimerGamePlace.gameObject.SetActive(true);
                    }
                    if (placeTimerTurnPlace != null) {
                        placeTimerTurnPlace.gameObject.SetActive(true);
                    }
                    if (placeTimerSinglePlace != null) {
                        placeTimerSinglePlace.gameObject.SetActive(true);
                    }
                    if (m_billiardsNick != null) {
                        m_billiardsNick.gameObject.SetActive(false);
                    }
                } else {
                    if (placeTimerGamePlace != null) {
                        placeTimerGamePlace.gameObject.SetActive(false);
                    }
                    if (placeTimerTurnPlace != null) {
                        placeTimerTurnPlace.gameObject.SetActive(false);
                    }
                    if (placeTimerSinglePlace != null) {
                        placeTimerSinglePlace.gameObject.SetActive(false);
                    }
                    if (m_billiardsNick != null) {
                        m_billiardsNick.gameObject.SetActive(true);
                        if (p.m_user != null && p.m_user.m_user != null) {
                            m_billiardsNick.text = p.m_user.m_user.m_nick;
                        }
                    }
                }
            }
        }

        // Events
        protected void onTurnOffer(LGEvent e) {
            // Stored before the null check, so the latest offer is kept even for an empty seat.
            m_userTurnOffer = e.m_data as LGData; 
            if (m_model == null) {
                return; 
            }
            var model = m_model as VELDETOBilliardsPlace;
            // Gives a faster snooker-only update of the ball-on sprite and the score, skipped
            // during a drawn hit.
            if (VELDETOBilliardsParam.handle == "snooker" && !m_isDrawHit && model != null) {
                var id = m_userTurnOffer.attrInt("id");   
                Invoke("scoreSetSnooker", 0.2f);
                if (model.m_user != null && model.m_user.m_id == id) {
                    var turn = m_userTurnOffer.node("turn");

                    if (turn.isAttr("ball_on")) {
                        var ballOn = turn.attrInt("ball_on");
                        // White is set only when "ball_on" is present; otherwise the color is left
                        // as it was.
                        m_ball.color = Color.white;	
                        m_ball.sprite = m_sprites[ballOn];
                    } else {
                        m_ball.sprite = m_sprites[0];
                    }
                } else {
                    m_ball.sprite = m_sprites[0];
                }
            }
            setTimerAndNickIfPhone();
        }	

        protected void onDrawHiStart(LGEvent e) {  
            m_isDrawHit = true;
            if (m_ball != null) {
                // Dims the indicator during the hit; the next turn offer that names this seat sets
                // it back to white.
                m_ball.color = new Color(0.7f, 0.7f, 0.7f, 1f);
            }
        }

        protected void onDrawHitEnd(LGEvent e) {
            m_isDrawHit = false; 
            // Redraws everything once the hit is over.
            updateBilliardsPlace()   ;    
        }

        protected void turnSendFreeBall() {
            // Replies with a "turn" node whose free_ball is 0, sent as an event.
            var data = LGData.lgData("turn");
            data.attrAddInt("free_ball", 0);
            eventSend("/event/billiards/turn/send", data); 
        }
        /// <summary>
        /// Codes 21–24 show a bare message, and codes 41–48 add a points text, the value of
        /// model.m_faultData and, except for 48, the snooker text; for example, 41 with faultData 4
        /// and snooker 1 shows the cue-ball text, the points text, 4 and the snooker text. Any
        /// other code shows nothing.
        /// </summary>
        protected void showFault(int reason, int data, int snooker, string place) {
            if (m_model == null) {
                return; 
            }
            var model = m_model as VELDETOBilliardsPlace;
            // Adds the snooker text with a leading space only when snooker is 1.
            string snookerTxt = (snooker == 1) ? " " + localizable("billiards.game.snooker") : "";

            // Warning messages.
            if (reason == 21) {
                string message = localizable("billiards.game.fault_pocketed_cue_ball");
                showMessage(message);
            } else if (reason == 22) {
                string message = localizable("billiards.game.fault_turn_no_collision");
                showMessage(message);
            } else if (reason == 23) {
                string message = localizable("billiards.game.fault_eight_ball_first");
                showMessage(message);
            } else if (reason == 24) {
                string message = localizable("billiards.game.fault_wrong_ball_opponent");
                showMessage(message);
            }

            // Common messages.
            if (reason == 41) {
                string message = localizable("billiards.game.fault_pocketed_cue_ball") + " "
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString()
                                 + snookerTxt;
                showMessage(message);
            } else if (reason == 42) {
                string message = localizable("billiards.game.fault_turn_no_collision") + " "
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString()
                                 + snookerTxt;
                showMessage(message);
            } else if (reason == 43) {
                string message = localizable("billiards.game.fault_wrong_ball_pocketed") + " " 
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString()  
                                 + snookerTxt;
                showMessage(message);
            } else if (reason == 44) {
                string message = localizable("billiards.game.fault_wrong_ball_first") + " "
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString()
                                 + snookerTxt;
                showMessage(message);
            } else if (reason == 45) {
                string message = localizable("billiards.game.fault_successive_red_red") + " "
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString()
                                 + snookerTxt;
                showMessage(message);
            } else if (reason == 46) {
                string message = localizable("billiards.game.fault_multiple_colors") + " "
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString()
                                 + snookerTxt;
                showMessage(message);
            } else if (reason == 47) {
                string message = localizable("billiards.game.fault_plant") + " "
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString()
                                 + snookerTxt;
                showMessage(message);
            } else if (reason == 48) {
                string message = localizable("billiards.game.fault_safety") + " "
                                 + localizable("billiards.game.fault_points") + " " + model.m_faultData.ToString();
                showMessage(message);
            }
        }
        // Template methods
        protected sealed override void onLeaveAsCreator() {  }
        /// <summary>
        /// Leaving as waiter, player or watcher calls onDestroy directly, which removes the event
        /// handlers; leaving as creator does nothing.
        /// </summary>
        protected sealed override void onLeaveAsWaiter() {       
            onDestroy();
        }
        protected sealed override void onLeaveAsPlayer() {    
            onDestroy();
        }
        protected sealed override void onLeaveAsWatcher() {        
            onDestroy();
        }
        protected sealed override void onRoundBegin(bool begin) {
            // The score panel appears when a round begins, and on web the timers are shown here
            // because setTimerAndNickIfPhone leaves them alone there.
            m_scorePanel.SetActive(true);  
            if(LGApplication.app().isWeb()) {
                if(placeTimerGamePlace != null) { 
                    placeTimerGamePlace.gameObject.SetActive(true);
                }
                if(placeTimerTurnPlace != null) {
                    placeTimerTurnPlace.gameObject.SetActive(true);
                }
            }
        }

        protected sealed override void onGameBegin(bool begin) {   
            // A new game lets the pre-game reset of score and break to 0 apply again.
            m_betweenGame = false;
        }

        protected sealed override void onGameEnd() {
            // Keeps the last scores visible until the next game begins.
            m_betweenGame = true;
        }
    }
}
