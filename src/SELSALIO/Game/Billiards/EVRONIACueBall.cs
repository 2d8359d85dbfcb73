/*
 * Lets the local player place the cue ball by hand when a turn offer marks it as in hand, then
 * sends the chosen spot as that turn. The offer is stored, and once the flags on m_ballMovement
 * allow it (at once, after the table-edge event, or after a hit ends), checkCueBallInHand picks
 * one of three placement areas from the game handle and hand value and sets up the marker. While
 * m_isShow is set, Update drags the marker with touch or mouse through placeToPos, which clamps it
 * to the area in screen pixels and rechecks whether the spot is free. On release over a free spot
 * the position is converted to server coordinates, clamped again to the same area there, and sent
 * on the turn-send event; the turn is then cleared and the marker hidden.
 */
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using System.Globalization;



namespace SELSALIO.Game.Billiards {
    /// <summary>
    /// Input is read by polling Input each frame from Update, not through the pointer handler
    /// methods declared below.
    /// </summary>
    public class EVRONIACueBall : EVRONIAObject, IPointerUpHandler, IPointerDownHandler {

        /// <summary>
        /// Supplies table geometry in screen pixels, the ball radius, screen-to-server conversion,
        /// the free-spot test and the real ball objects hidden while placing.
        /// </summary>
        public EVRONIABallMovement m_ballMovement;
        

        /// <summary>
        /// Marker image the player drags; its sprite switches between the two below depending on
        /// whether the current spot is free.
        /// </summary>
        public Image m_ball;
        public Sprite m_ballAvailable;
        public Sprite m_ballNotAvailable;

        /// <summary>
        /// Set in onCreate by an as-cast of the context, so it is null if the context is another
        /// type.
        /// </summary>
        protected VELDETOBilliards m_billiards;
        protected RectTransform m_ballRectTransform;

        /// <summary>
        /// While true, Update runs the placement logic every frame; cleared on commit and on game
        /// end.
        /// </summary>
        protected bool m_isShow;
        protected bool m_isTurn;
        /// <summary>
        /// Offer data kept until the ball is sent or the game ends; the deferred handlers test it
        /// so a late event cannot reopen placement after the turn is gone.
        /// </summary>
        protected LGData m_turn;

        /// <summary>
        /// Placement geometry in screen pixels. In landscape marking_x is the screen x of the
        /// boundary line and marking_y the screen y of the table middle; in portrait the axes swap,
        /// so marking_x is a screen y and marking_y a screen x.
        /// </summary>
        protected float marking_x;
        protected float marking_y;
        /// <summary>
        /// Diameter of the D semicircle; marking_r2 is the square of its radius so inside tests
        /// compare squared distances without a square root.
        /// </summary>
        protected float marking_d;
        protected float marking_r2;

        /// <summary>
        /// Record which input started a drag, so only a release of that same input commits the
        /// position.
        /// </summary>
        protected bool m_isMousePress;
        protected bool m_isTouch;

        /// <summary>
        /// Each markingSet* call sets exactly one of these; they choose the clamping rules both in
        /// screen space (placeToPos*) and in server space (the commit code). All are false until
        /// the first setup.
        /// </summary>
        protected bool m_isD;
        protected bool m_isHome;
        protected bool m_isAll;

        /// <summary>
        /// The marker starts hidden and parked at (-2000, -2000) so it cannot cover the table
        /// before the first placement.
        /// </summary>
        protected override void onCreate() {
            base.onCreate();

            m_billiards = m_context as VELDETOBilliards;

            m_isShow = false;
            m_isAvailable = true;

            m_isTouch = false;
            m_isMousePress = false;

            m_ball.gameObject.SetActive(false);
            m_ballRectTransform = m_ball.transform as RectTransform;
            m_ballRectTransform.position = new Vector3(-2000.0f, -2000.0f, 0.0f);

            // These three subscriptions are mirrored in onRetire; any new one needs a matching
            // unsubscribe there.
            eventSign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventSign("/event/billiards/draw/hit/end", onDrawHitEnd);
            eventSign("/event/billiards/game/end", onGameEnd);
        }

        protected override void onRetire() {
            eventUnsign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventUnsign("/event/billiards/draw/hit/end", onDrawHitEnd);
            eventUnsign("/event/billiards/game/end", onGameEnd);
        }

        /// <summary>
        /// If a hit is still being drawn nothing happens here and onDrawHitEnd retries later;
        /// otherwise placement starts now if the shadow and cue are ready, or after the table-edge
        /// event if not.
        /// </summary>
        protected void onTurnOfferMy(LGEvent e) {
            Debug.LogWarning("EVRONIACueBall::onTurnOfferMy");

            m_turn = e.m_data as LGData;
            m_isTurn = true;

            if (m_ballMovement.m_isDrawHitAnKiy == false) {
                if (m_ballMovement.m_isInitShadowAndKiy == true) {
                    checkCueBallInHand();
                } else {
                    // One-shot subscription: the handler removes itself first, so repeated offers
                    // add at most one pending retry each time it fires.
                    eventSign("/event/billiards/change/table/edge/kiy", onChangeTableEdgeAndKiy);
                }
            }
        }

        protected void onChangeTableEdgeAndKiy(LGEvent e) {
            eventUnsign("/event/billiards/change/table/edge/kiy", onChangeTableEdgeAndKiy);
            // The turn may have been sent or the game ended (both clear m_turn) before this event
            // arrives.
            if (m_isTurn == true && m_turn != null) {
                checkCueBallInHand();
            }
        }


        /// <summary>
        /// Maps the offer to an area: value 1 in snooker gives the D, value 1 in pool_8 the whole
        /// table, value 2 in pool_8 the area past the three-quarter line. Any other combination
        /// leaves m_isShow unchanged, so no marker appears. Requires m_turn to be non-null; the
        /// deferred callers check it.
        /// </summary>
        protected void checkCueBallInHand() {
            if (m_turn.attrInt("cue_ball_in_hand") == 1 && m_billiards.handle() == "snooker") {
                markingSetD();
                m_isShow = true;
                // Clearing both drag flags keeps a press left over from before the offer from
                // committing a position on the first frame.
                m_isTouch = false;
                m_isMousePress = false;
            } else if (m_turn.attrInt("cue_ball_in_hand") == 1 && m_billiards.handle() == "pool_8") {
                markingSetAllField();
                m_isShow = true;
                m_isTouch = false;
                m_isMousePress = false;
            } else if (m_turn.attrInt("cue_ball_in_hand") == 2 && m_billiards.handle() == "pool_8") {
                markingSetHome();
                m_isShow = true;
                m_isTouch = false;
                m_isMousePress = false;
            }
        }

        /// <summary>
        /// Retry path for offers that arrived while a hit was being drawn.
        /// </summary>
        protected void onDrawHitEnd(LGEvent e) {
            Debug.LogWarning("EVRONIACueBall::onDrawHitEnd");
            if (m_isTurn == true && m_turn != null) {
                checkCueBallInHand();
            }
        }


        protected bool m_isAvailable = true;

        /// <summary>
        /// Whole-table placement: marking_x here only fixes the starting point, since the all-field
        /// branches of placeToPos never read it.
        /// </summary>
        protected void markingSetAllField() {
            Debug.LogWarning("markingSetAllField");
            m_isD = false;
            m_isAll = true;
            m_isHome = false;

            float width = m_ballMovement.tableWidthInScreenPx();
            float height = m_ballMovement.tableHeightInScreenPx();

            // Landscape puts the start line at three quarters of the table width from its left
            // edge; portrait swaps axes and measures along screen y.
            if (LGApplication.app().isPortrait()) {
                marking_x = width * 1.0f / 4.0f + m_ballMovement.tablePointMin().y;
            } else {
                marking_x = width * 3.0f / 4.0f + m_ballMovement.tablePointMin().x;
            }

            float pos_x;
            float pos_y;

            if (LGApplication.app().isPortrait()) {
                pos_x = (m_ballMovement.tablePointMin().x + m_ballMovement.tablePointMax().x) / 2.0f;
                // marking_d is assigned only in markingSetD, so this offset uses the last D
                // setup's value, or 0 if the D was never set up.
                pos_y = marking_x - marking_d / 4.0f;
            } else {
                pos_x = marking_x + marking_d / 4.0f;
                pos_y = (m_ballMovement.tablePointMin().y + m_ballMovement.tablePointMax().y) / 2.0f;
            }

            m_ballRectTransform.position = new Vector3(pos_x, pos_y, 0);
            m_ball.gameObject.SetActive(true);

            // 2.10 times the radius makes the marker a little wider than the ball's diameter;
            // markingSetHome uses 2.05.
            float ballSize = m_ballMovement.radiusInScreenPoint() * m_ballMovement.m_canvasScale * 2.10f;
            m_ballRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ballSize);
            m_ballRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ballSize);

            // Checks the starting spot right away so the sprite is correct before the first drag.
            m_isAvailable = m_ballMovement.isAvailable(pos_x, pos_y, VELDETOBilliardsParam.idCueBall);
            m_ball.sprite = m_isAvailable ? m_ballAvailable : m_ballNotAvailable;

            // Ball ids are 1-based, so the array slot is id minus 1; the real cue ball is hidden
            // while the marker stands in for it.
            if (m_ballMovement.m_balls[VELDETOBilliardsParam.idCueBall - 1] != null) {
                m_ballMovement.m_balls[VELDETOBilliardsParam.idCueBall - 1].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same start position and steps as markingSetAllField; the differences are the mode flag,
        /// the 2.05 size factor, and that marking_x becomes a hard limit in placeToPos.
        /// </summary>
        protected void markingSetHome() {
            Debug.LogWarning("markingSetHome");
            m_isD = false;
            m_isAll = false;
            m_isHome = true;

            float width = m_ballMovement.tableWidthInScreenPx();
            float height = m_ballMovement.tableHeightInScreenPx();

            if (LGApplication.app().isPortrait()) {
                marking_x = width * 1.0f / 4.0f + m_ballMovement.tablePointMin().y;
            } else {
                marking_x = width * 3.0f / 4.0f + m_ballMovement.tablePointMin().x;
            }

            float pos_x;
            float pos_y;

            if (LGApplication.app().isPortrait()) {
                pos_x = (m_ballMovement.tablePointMin().x + m_ballMovement.tablePointMax().x) / 2.0f;
                pos_y = marking_x - marking_d / 4.0f;
            } else {
                pos_x = marking_x + marking_d / 4.0f;
                pos_y = (m_ballMovement.tablePointMin().y + m_ballMovement.tablePointMax().y) / 2.0f;
            }

            m_ballRectTransform.position = new Vector3(pos_x, pos_y, 0);
            m_ball.gameObject.SetActive(true);

            float ballSize = m_ballMovement.radiusInScreenPoint() * m_ballMovement.m_canvasScale * 2.05f;
            m_ballRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ballSize);
            m_ballRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ballSize);

            m_isAvailable = m_ballMovement.isAvailable(pos_x, pos_y, VELDETOBilliardsParam.idCueBall);
            m_ball.sprite = m_isAvailable ? m_ballAvailable : m_ballNotAvailable;

            if (m_ballMovement.m_balls[VELDETOBilliardsParam.idCueBall - 1] != null) {
                m_ballMovement.m_balls[VELDETOBilliardsParam.idCueBall - 1].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Snooker D setup. Example in landscape with a 1000×500 px table whose min corner is (100,
        /// 50): marking_x = 800 + 100 = 900, marking_y = 50 + 250 = 300, marking_d ≈ 166.7,
        /// marking_r2 ≈ 6944 (radius ≈ 83.3), and the marker starts at about (941.7, 300), a
        /// quarter diameter past the line.
        /// </summary>
        protected void markingSetD() {
            m_isD = true;
            m_isHome = false;
            m_isAll = false;
            float width = m_ballMovement.tableWidthInScreenPx();
            float height = m_ballMovement.tableHeightInScreenPx();

            // Portrait swaps roles: marking_x becomes a screen y measured from the min corner's y,
            // and marking_y a screen x at the table's middle.
            if (LGApplication.app().isPortrait()) {
                marking_x = width * 1.0f / 5.0f + m_ballMovement.tablePointMin().y;
                marking_y = m_ballMovement.tablePointMin().x + height / 2.0f;
            } else {
                marking_x = width * 4.0f / 5.0f + m_ballMovement.tablePointMin().x;
                marking_y = m_ballMovement.tablePointMin().y + height / 2.0f;
            }

            marking_d = (height / 3.0f);
            marking_r2 = (marking_d / 2.0f) * (marking_d / 2.0f);

            float pos_x;
            float pos_y;

            // Portrait starts the marker below the line (smaller screen y), matching the D opening
            // downward in placeToPosPortrait.
            if (LGApplication.app().isPortrait()) {
                pos_x = marking_y;
                pos_y = marking_x - marking_d / 4.0f;
            } else {
                pos_x = marking_x + marking_d / 4.0f;
                pos_y = marking_y;
            }

            m_ballRectTransform.position = new Vector3(pos_x, pos_y, 0);
            m_ball.gameObject.SetActive(true);

            float ballSize = m_ballMovement.radiusInScreenPoint() * m_ballMovement.m_canvasScale * 2.10f;
            m_ballRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ballSize);
            m_ballRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ballSize);

            m_isAvailable = m_ballMovement.isAvailable(pos_x, pos_y, VELDETOBilliardsParam.idCueBall);
            m_ball.sprite = m_isAvailable ? m_ballAvailable : m_ballNotAvailable;

            if (m_ballMovement.m_balls[VELDETOBilliardsParam.idCueBall - 1] != null) {
                m_ballMovement.m_balls[VELDETOBilliardsParam.idCueBall - 1].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the marker at once and drops the turn, so pending retries find m_turn null and do
        /// nothing.
        /// </summary>
        protected void onGameEnd(LGEvent e) {
            m_isTurn = false;
            m_turn = null;
            m_isShow = false;
            m_ball.gameObject.SetActive(false);
        }

        /// <summary>
        /// The placement runs only while m_isShow is set; committing clears it, which stops the
        /// polling from the next frame.
        /// </summary>
        void Update() {
            if (m_isShow == true) {
                placeBall();
            }
        }


        /// <summary>
        /// Always takes the combined touch-and-mouse path below.
        /// </summary>
        protected void placeBall() {
            placeBallMobile();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
        public void OnPointerDown(PointerEventData eventData) {
        }

        /// <summary>
        /// Follows the mouse every call but commits only in the frame the left button is released
        /// (GetMouseButtonUp) over a free spot.
        /// </summary>
        protected void placeBallWeb() {
            m_isMousePress = true;

            Vector2 screenPos = (Vector2)Input.mousePosition;
            placeToPos(screenPos);

            if (m_isShow == true && m_isAvailable && Input.GetMouseButtonUp(0)) {
                Vector2 placePos = placeToPos(screenPos);
                Vector2 serverPos = m_ballMovement.screenToServerPoint(placePos.x, placePos.y);
                Debug.LogWarning("11 placeBallWeb m_isHome=" + m_isHome + " serverPos.x=" + serverPos.x);

                if (m_isD == true) {
                    // D in server units: x must lie past four fifths of the width and y strictly
                    // between one third and two thirds of the height. Example with width 2.0: a
                    // serverPos.x of 1.5 becomes 1.6 + 0.005 = 1.605. The 0.005 keeps values off
                    // the boundary itself.
                    if (serverPos.x <= VELDETOBilliardsParam.width * 4.0f / 5.0f) {
                        serverPos.x = VELDETOBilliardsParam.width * 4.0f / 5.0f + 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.height * 1.0f / 3.0f) {
                        serverPos.y = VELDETOBilliardsParam.height / 3.0f + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height * 2.0f / 3.0f) {
                        serverPos.y = VELDETOBilliardsParam.height * 2.0f / 3.0f - 0.005f;
                    }
                } else if (m_isHome == true) {
                    // Home area: x past three quarters of the width and y kept one ball radius
                    // inside the top and bottom cushions.
                    if (serverPos.x <= VELDETOBilliardsParam.width * 3.0f / 4.0f) {
                        serverPos.x = VELDETOBilliardsParam.width * 3.0f / 4.0f + 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height - VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.height - VELDETOBilliardsParam.r - 0.005f;
                    }
                } else if (m_isAll == true) {
                    // Whole table: both axes kept one ball radius inside the cushions.
                    if (serverPos.x <= VELDETOBilliardsParam.r) {
                        serverPos.x = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.x >= VELDETOBilliardsParam.width - VELDETOBilliardsParam.r) {
                        serverPos.x = VELDETOBilliardsParam.width - VELDETOBilliardsParam.r - 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height - VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.height - VELDETOBilliardsParam.r - 0.005f;
                    }
                }

                Debug.LogWarning("22 placeBallWeb m_isHome=" + m_isHome + " serverPos.x=" + serverPos.x);

                m_isShow = false;
                m_isMousePress = false;
                m_isTouch = false;

                LGData data = LGData.lgData("turn");
                // F12 with the invariant culture always writes a period and 12 fractional digits,
                // e.g. 0.5 becomes "0.500000000000", whatever the device locale.
                data.attrAddStr("x", serverPos.x.ToString("F12", CultureInfo.InvariantCulture));
                data.attrAddStr("y", serverPos.y.ToString("F12", CultureInfo.InvariantCulture));

                Debug.LogWarning("pos to send " + serverPos.x + "::" + serverPos.y);
                eventSend("/event/billiards/turn/send", data, 0);

                m_isTurn = false;
                m_turn = null;

                // Invoke calls by method name, so renaming hideBall breaks this without a compile
                // error; the 0.3 s delay keeps the marker visible briefly after sending.
                Invoke("hideBall", 0.3f);
            }
        }

        /// <summary>
        /// Moves the marker with the first touch or, when there are no touches, with the held left
        /// mouse button, then commits on release of whichever input was used.
        /// </summary>
        protected void placeBallMobile() {
            if (Input.touchCount > 0) {
                Touch touch = Input.GetTouch(0);
                // Stationary and Canceled phases leave the marker where it is; Ended moves it to
                // the lift point one last time.
                if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Ended) {
                    m_isTouch = true;

                    Vector2 screenPos = touch.position;
                    placeToPos(screenPos);
                }
            } else if (Input.GetMouseButton(0) == true) {
                m_isMousePress = true;

                Vector2 screenPos = (Vector2)Input.mousePosition;
                placeToPos(screenPos);
            }


            // Commits a touch drag once all touches are gone. The finger position is no longer
            // readable, so the marker's own position is used. If that spot is not free, m_isTouch
            // stays set and nothing is sent until the player drags to a free spot and lifts again.
            if (m_isTouch && Input.touchCount == 0 && m_isAvailable) {
                Vector2 ballPos = new Vector2(m_ballRectTransform.position.x, m_ballRectTransform.position.y);

                // Running the marker position back through placeToPos re-applies the clamp and
                // refreshes m_isAvailable; for an already clamped position it normally returns the
                // same point.
                Vector2 placePos = placeToPos(ballPos);
                Vector2 serverPos = m_ballMovement.screenToServerPoint(placePos.x, placePos.y);

                // Same server-space clamp as the mouse paths, so the sent point stays inside the
                // area even if screen-to-server conversion lands just outside it.
                if (m_isD == true) {
                    if (serverPos.x <= VELDETOBilliardsParam.width * 4.0f / 5.0f) {
                        serverPos.x = VELDETOBilliardsParam.width * 4.0f / 5.0f + 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.height * 1.0f / 3.0f) {
                        serverPos.y = VELDETOBilliardsParam.height / 3.0f + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height * 2.0f / 3.0f) {
                        serverPos.y = VELDETOBilliardsParam.height * 2.0f / 3.0f - 0.005f;
                    }
                } else if (m_isHome == true) {
                    if (serverPos.x <= VELDETOBilliardsParam.width * 3.0f / 4.0f) {
                        serverPos.x = VELDETOBilliardsParam.width * 3.0f / 4.0f + 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height - VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.height - VELDETOBilliardsParam.r - 0.005f;
                    }
                } else if (m_isAll == true) {
                    if (serverPos.x <= VELDETOBilliardsParam.r) {
                        serverPos.x = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.x >= VELDETOBilliardsParam.width - VELDETOBilliardsParam.r) {
                        serverPos.x = VELDETOBilliardsParam.width - VELDETOBilliardsParam.r - 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height - VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.height - VELDETOBilliardsParam.r - 0.005f;
                    }
                }

                // Flags are cleared before sending so Update stops placing from the next frame and
                // neither commit block fires twice.
                m_isShow = false;
                m_isMousePress = false;
                m_isTouch = false;

                LGData data = LGData.lgData("turn");
                data.attrAddStr("x", serverPos.x.ToString("F12", CultureInfo.InvariantCulture));
                data.attrAddStr("y", serverPos.y.ToString("F12", CultureInfo.InvariantCulture));

                eventSend("/event/billiards/turn/send", data, 0);

                m_isTurn = false;
                m_turn = null;

                Invoke("hideBall", 0.3f);
            }


            // Mouse commit: fires in the first frame the button is up after a press, using the
            // cursor position at that moment.
            if (m_isMousePress && Input.GetMouseButton(0) == false && m_isAvailable) {
                Vector2 screenPos = (Vector2)Input.mousePosition;
                Vector2 placePos = placeToPos(screenPos);
                Vector2 serverPos = m_ballMovement.screenToServerPoint(placePos.x, placePos.y);

                if (m_isD == true) {
                    if (serverPos.x < VELDETOBilliardsParam.width * 4.0f / 5.0f) {
                        serverPos.x = VELDETOBilliardsParam.width * 4.0f / 5.0f + 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.height * 1.0f / 3.0f) {
                        serverPos.y = VELDETOBilliardsParam.height / 3.0f + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height * 2.0f / 3.0f) {
                        serverPos.y = VELDETOBilliardsParam.height * 2.0f / 3.0f - 0.005f;
                    }
                } else if (m_isHome == true) {
                    if (serverPos.x <= VELDETOBilliardsParam.width * 3.0f / 4.0f) {
                        serverPos.x = VELDETOBilliardsParam.width * 3.0f / 4.0f + 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height - VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.height - VELDETOBilliardsParam.r - 0.005f;
                    }
                } else if (m_isAll == true) {
                    if (serverPos.x <= VELDETOBilliardsParam.r) {
                        serverPos.x = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.x >= VELDETOBilliardsParam.width - VELDETOBilliardsParam.r) {
                        serverPos.x = VELDETOBilliardsParam.width - VELDETOBilliardsParam.r - 0.005f;
                    }

                    if (serverPos.y <= VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.r + 0.005f;
                    }

                    if (serverPos.y >= VELDETOBilliardsParam.height - VELDETOBilliardsParam.r) {
                        serverPos.y = VELDETOBilliardsParam.height - VELDETOBilliardsParam.r - 0.005f;
                    }
                }
                

                m_isShow = false;
                m_isMousePress = false;
                m_isTouch = false;

                LGData data = LGData.lgData("turn");
                data.attrAddStr("x", serverPos.x.ToString("F12", CultureInfo.InvariantCulture));
                data.attrAddStr("y", serverPos.y.ToString("F12", CultureInfo.InvariantCulture));

                eventSend("/event/billiards/turn/send", data, 0);

                m_isTurn = false;
                m_turn = null;

                Invoke("hideBall", 0.3f);
            }
            
        }


        /// <summary>
        /// Called by name through Invoke after a commit.
        /// </summary>
        protected void hideBall() {
            m_ball.gameObject.SetActive(false);
        }

        /// <summary>
        /// Both branches move the marker, update m_isAvailable and the sprite, and return the
        /// clamped point in screen pixels.
        /// </summary>
        protected Vector2 placeToPos(Vector2 pos) {
            if (LGApplication.app().isPortrait() == true) {
                return placeToPosPortrait(pos);
            } else {
                return placeToPosLandscape(pos);
            }
        }

        /// <summary>
        /// Landscape: the D opens to the right of the vertical line at marking_x.
        /// </summary>
        protected Vector2 placeToPosLandscape(Vector2 pos) {
            // Each mode branch overwrites this start value; it only survives when no mode flag is
            // set.
            float x = marking_x + marking_r2 / 2.0f;
            float y = marking_y;

            float dy = pos.y - marking_y;
            float dx = pos.x - marking_x;

            if (m_isD == true) {
                // Left of the line the marker slides along the straight edge, with y limited to
                // half a diameter either side of the middle.
                if (pos.x < marking_x) {
                    x = marking_x;
                    y = pos.y;
                    if (pos.y < marking_y - marking_d / 2.0f) {
                        y = marking_y - marking_d / 2.0f;
                    } else if (pos.y > marking_y + marking_d / 2.0f) {
                        y = marking_y + marking_d / 2.0f;
                    }
                } else if (dx * dx + dy * dy <= marking_r2) {
                    x = pos.x;
                    y = pos.y;
                } else {
                    // Outside the circle the point is moved along its direction from the centre
                    // onto the arc: tx = r·|dx|/dist and the y offset is r·|dy|/dist. Example with
                    // r2 = 10000, dx = 300, dy = 400: dist² = 250000, the y offset is sqrt(6400) =
                    // 80, tx = sqrt(10000 − 6400) = 60.
                    float tx = Mathf.Sqrt(marking_r2 - ((dy * dy) * marking_r2 / (dy * dy + dx * dx)));
                    x = marking_x + tx;

                    // The 0.10 px pulls y slightly toward the middle, inside the arc; any dy up to
                    // 0.1, including negative values, takes the lower branch.
                    if (dy > 0.1f) {
                        y = marking_y + Mathf.Sqrt((dy * dy) * marking_r2 / (dy * dy + dx * dx)) - 0.10f;
                    } else {
                        y = marking_y - Mathf.Sqrt((dy * dy) * marking_r2 / (dy * dy + dx * dx)) + 0.10f;
                    }
                }
            } else if (m_isHome == true) {
                // Home: x may not go left of the line at marking_x, and the ball stays one radius
                // plus 0.5 px inside the right, top and bottom edges.
                x = pos.x;
                y = pos.y;

                if (pos.x < marking_x) {
                    x = marking_x;
                }

                if (x > m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint()) {
                    x = m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint() - 0.5f;
                }

                if (y < m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint()) {
                    y = m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint() + 0.5f;
                } else if (y > m_ballMovement.tablePointMax().y - m_ballMovement.radiusInScreenPoint()) {
                    y = m_ballMovement.tablePointMax().y - m_ballMovement.radiusInScreenPoint() - 0.5f;
                }

            } else if (m_isAll == true) {  // pool 8
                // Whole table: all four edges are inset by one radius plus 0.5 px.
                x = pos.x;
                y = pos.y;

                if (x < m_ballMovement.tablePointMin().x + m_ballMovement.radiusInScreenPoint()) {
                    x = m_ballMovement.tablePointMin().x + m_ballMovement.radiusInScreenPoint() + 0.5f;
                }

                if (x > m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint()) {
                    x = m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint() - 0.5f;
                }

                if (y < m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint()) {
                    y = m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint() + 0.5f;
                } else if (y > m_ballMovement.tablePointMax().y - m_ballMovement.radiusInScreenPoint()) {
                    y = m_ballMovement.tablePointMax().y - m_ballMovement.radiusInScreenPoint() - 0.5f;
                }
            }

            m_ballRectTransform.position = new Vector3(x, y, 0);

            // The sprite is reassigned only when availability changes, not on every frame of the
            // drag.
            bool isAvailable = m_ballMovement.isAvailable(x, y, VELDETOBilliardsParam.idCueBall);
            if (isAvailable != m_isAvailable) {
                m_isAvailable = isAvailable;
                m_ball.sprite = m_isAvailable ? m_ballAvailable : m_ballNotAvailable;
            }

            return new Vector2(x, y);
        }

        /// <summary>
        /// Portrait: axes swap, so the boundary is the horizontal line at screen y = marking_x and
        /// the D opens downward, toward smaller y.
        /// </summary>
        protected Vector2 placeToPosPortrait(Vector2 pos) {
            float x = (float)0.0;
            float y = (float)0.0;

            // dy is the sideways offset from the middle along screen x; dx is how far below the
            // line the pointer is, positive below it.
            float dy = pos.x - marking_y;
            float dx = marking_x - pos.y;

            if (m_isD == true) {
                // Above the line the marker slides along it, with x limited to half a diameter
                // either side of the middle.
                if (pos.y > marking_x) {
                    y = marking_x;
                    x = pos.x;

                    if (pos.x < marking_y - marking_d / 2.0f) {
                        x = marking_y - marking_d / 2.0f;
                    }else if(pos.x > marking_y + marking_d / 2.0f) {
                        x = marking_y + marking_d / 2.0f;
                    }
                } else if (dx * dx + dy * dy <= marking_r2) {
                    x = pos.x;
                    y = pos.y;
                } else {
                    // Same projection onto the arc as in landscape, with the radial part
                    // subtracted from the line's y so the point lands below it.
                    float tx = Mathf.Sqrt(marking_r2 - ((dy * dy) * marking_r2 / (dy * dy + dx * dx)));
                    y = marking_x - tx;

                    if (dy > 0.1f) {
                        x = marking_y + Mathf.Sqrt((dy * dy) * marking_r2 / (dy * dy + dx * dx)) - 0.10f;
                    } else {
                        x = marking_y - Mathf.Sqrt((dy * dy) * marking_r2 / (dy * dy + dx * dx)) + 0.10f;
                    }
                }
            } else if (m_isHome == true) {
                // Home in portrait: y may not rise above marking_x, x stays one radius plus 0.5 px
                // inside the side edges, and y stays that far above the bottom edge.
                x = pos.x;
                y = pos.y;

                if (pos.y > marking_x) {
                    y = marking_x;
                }

                if (x < m_ballMovement.tablePointMin().x + m_ballMovement.radiusInScreenPoint()) {
                    x = m_ballMovement.tablePointMin().x + m_ballMovement.radiusInScreenPoint() + 0.5f;
                } else if (x > m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint()) {
                    x = m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint() - 0.5f;
                }

                if (y < m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint()) {
                    y = m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint() + 0.5f;
                }
            } else if (m_isAll == true) {  // pool 8
                // Whole table in portrait: every edge is inset by one radius plus 0.5 px.
                x = pos.x;
                y = pos.y;

                if (x < m_ballMovement.tablePointMin().x + m_ballMovement.radiusInScreenPoint()) {
                    x = m_ballMovement.tablePointMin().x + m_ballMovement.radiusInScreenPoint() + 0.5f;
                } else if (x > m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint()) {
                    x = m_ballMovement.tablePointMax().x - m_ballMovement.radiusInScreenPoint() - 0.5f;
                }

                if (y < m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint()) {
                    y = m_ballMovement.tablePointMin().y + m_ballMovement.radiusInScreenPoint() + 0.5f;
                }

                if (y > m_ballMovement.tablePointMax().y - m_ballMovement.radiusInScreenPoint()) {
                    y = m_ballMovement.tablePointMax().y - m_ballMovement.radiusInScreenPoint() - 0.5f;
                }
            }

            m_ballRectTransform.position = new Vector3(x, y, 0);

            bool isAvailable = m_ballMovement.isAvailable(x, y, VELDETOBilliardsParam.idCueBall);
            if (isAvailable != m_isAvailable) {
                m_isAvailable = isAvailable;
                m_ball.sprite = m_isAvailable ? m_ballAvailable : m_ballNotAvailable;
            }

            return new Vector2(x, y);
        }
    }
}
