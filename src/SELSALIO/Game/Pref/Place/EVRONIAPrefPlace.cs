/*
 * Renders a table seat that belongs to another player. onSetModel stores the seat model, and
 * onCreate then uses it to build a card-hand view and a trick view, so onSetModel must run first.
 * onCreate also fills the labels and sets the card spread. The five overridden events (player
 * enter and leave, round offer, round end, game end) all call updatePref. updatePref first hides
 * the bid displays and then shows only what the current round and game state call for. onDestroy
 * frees the child views before the base class tears down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Pref.Place {
/// <summary>
/// View for a seat other than the local player's, driven by an VELDETOPrefPlace model. Label state is
/// rebuilt from the model on every lifecycle event, so nothing here keeps state of its own between
/// updates.
/// </summary>
public class EVRONIAPrefPlace : EVRONIAGamePlace {
    /// <summary>
    /// Two bid displays, each with optional rank text and suit parts. onAwake may replace
    /// m_roundZakaz with the inherited score object, but this class never assigns m_roundZakaz2.
    /// updatePref reads both without a null check, so both must be set before the seat is created.
    /// </summary>
    public EVRONIAPrefPlaceScore m_roundZakaz;
    public EVRONIAPrefPlaceScore m_roundZakaz2;
    /// <summary>
    /// Optional, since every use checks it for null; when present it is visible exactly while the
    /// model's m_firstHand is true.
    /// </summary>
    public Image             m_firstHandPanel;

    /// <summary>
    /// These are filled at runtime: m_pref in onSetModel and the views in onCreate. NonSerialized
    /// keeps Unity from storing them with the scene or prefab.
    /// </summary>
    [NonSerialized]
    public VELDETOPrefPlace       m_pref = null;
    [NonSerialized]
    public EVRONIACardHand        m_hand = null;
    [NonSerialized]
    public EVRONIACardTrick       m_trick = null;
    [NonSerialized]
    public EVRONIACardTrump       m_trump = null;

    /// <summary>
    /// Runs before a model is attached; when a score prefab is configured, the inherited score
    /// object serves as the first bid display.
    /// </summary>
    protected override void onAwake() {
        base.onAwake();

        if (placeScorePrefab != null) {
            // The "as" cast yields null if m_score is not an EVRONIAPrefPlaceScore, and updatePref
            // would then throw on its first m_roundZakaz access.
            m_roundZakaz = m_score as EVRONIAPrefPlaceScore;
        }
    }

    protected override void onSetModel(VELDETOGamePlace model) {
        base.onSetModel(model);

        // Stays null if the model is not an VELDETOPrefPlace; onCreate and updatePref read it without
        // a check, so a model of another type fails there.
        m_pref = model as VELDETOPrefPlace;
    }

    protected override void onCreate() {
        base.onCreate();

        // Default field prefab, kept for DL and for any alignment other than UL or UR.
        string hand_prefab = "Player 0 Field";
        // A hand flagged m_nullify gets the tighter PC spread of 30 instead of 55, the same rule
        // updateHandView applies later.
        bool nullify = m_pref.hand().m_nullify;
        // Options for the hand view are passed by name, with 1 meaning on.
        Dictionary<string, int> args = new Dictionary<string, int>();
        args.Add("m_straight", 1);
        args.Add("m_avatarTopmost", 1);
        // m_maxOffset is added only on PC; on other platforms the hand view gets no value for it
        // here.
        if (LGApplication.app().isPc()) {
            args.Add("m_maxOffset", nullify ? 30 : 55);
        }
        // Upper seats swipe and use their own field prefabs; these are ordinal string compares, so
        // m_align must match exactly, case included.
        if (m_align.Equals("UL")) {
            args.Add("m_swiping", 1);
            hand_prefab = "Player 1 Field";
        } else
        if (m_align.Equals("UR")) {
            args.Add("m_swiping", 1);
            hand_prefab = "Player 2 Field";
        }
        // Platform picks the hand class: web, Windows and Mac get the click variant, portrait
        // seats other than DL get the column layout, and everything else gets the plain active
        // hand. Example: a UL seat on a portrait phone gets EVRONIACardHandColumnActive with
        // "Player 1 Field" and swiping on.
        if (LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac()) {
            m_hand = EVRONIACardHandActiveClick.handActive(m_pref.hand(), m_game as EVRONIAGame,
                this, hand_prefab, args);
        } else
        if (LGApplication.app().isPortrait() && m_align != "DL") {
            m_hand = EVRONIACardHandColumnActive.handActive(m_pref.hand(), m_game as EVRONIAGame,
                this, hand_prefab, args);
        } else {
            m_hand = EVRONIACardHandActive.handActive(m_pref.hand(), m_game as EVRONIAGame,
                this, hand_prefab, args);
        }
        // Unity UI draws later siblings on top, so the hand goes first to sit under the seat's
        // other children.
        m_hand.transform.SetAsFirstSibling();
        // The local seat's view does not make this call.
        m_hand.cardsPropertyActive(false);
        m_trick = EVRONIACardTrick.trick(m_pref.trick(), m_game as EVRONIAGame,
            this, "Trash", false);

        // Fills the labels once at creation; after this, only the lifecycle overrides refresh
        // them.
        updatePref();
        updateHandView();
    }

    /// <summary>
    /// Each child is destroyed and its field cleared before the base teardown, so a second call
    /// skips them. m_trump is released here if anything has set it.
    /// </summary>
    protected override void onDestroy() {
        if (m_hand != null) {
            m_hand.destroy();
            m_hand = null;
        }
        if (m_trick != null) {
            m_trick.destroy();
            m_trick = null;
        }
        if (m_trump != null) {
            m_trump.destroy();
            m_trump = null;
        }

        base.onDestroy();
    }

    /// <summary>
    /// These events only refresh labels; the hand layout is not redone.
    /// </summary>
    protected override void onPlayerEnter() {
        updatePref();
    }

    protected override void onPlayerLeave() {
        updatePref();
    }
	
    protected override void onRoundBeginOffer() {
        updatePref();
    }
    
    protected override void onRoundEnd() {
        updatePref();
    }
    
    protected override void onGameEnd() {
        updatePref();
    }

    public void updatePref() {
        // Events that arrive before creation do nothing here, and onCreate calls this itself once
        // the views exist.
        if (!isCreate()) {
            return;
        }
        // Relies on m_pref having been set by onSetModel.
        VELDETOPref game_pref = m_pref.m_gamePref;
        bool game_run = game_pref.isGameRun();
        bool round_run = game_pref.isRoundRun();
        // First pass: the game score shows while a game runs, and the round score only while a
        // round runs with the game option on. The order label and all four bid parts start hidden.
        if (m_scoreGameLabel != null) {
            m_scoreGameLabel.gameObject.SetActive(game_run);
        }
        if (m_scoreRoundLabel != null) {
            m_scoreRoundLabel.gameObject.SetActive(round_run && game_pref.isGameOption());
        }
        if (m_scoreOrderLabel != null) {
            m_scoreOrderLabel.gameObject.SetActive(false);
        }
        if (m_roundZakaz.m_rang != null) {
            m_roundZakaz.m_rang.gameObject.SetActive(false);
        }
        if (m_roundZakaz.m_suit != null) {
            m_roundZakaz.m_suit.gameObject.SetActive(false);
        }
        if (m_roundZakaz2.m_rang != null) {
            m_roundZakaz2.m_rang.gameObject.SetActive(false);
        }
        if (m_roundZakaz2.m_suit != null) {
            m_roundZakaz2.m_suit.gameObject.SetActive(false);
        }
        if (m_firstHandPanel != null) {
            m_firstHandPanel.gameObject.SetActive(m_pref.m_firstHand);
        }

        // Outside a round, only the game score and the first-hand panel can be visible.
        if (!round_run) {
            return;
        }
        // In a round the text order label is the default, and a suited bid swaps it for the two
        // rank-and-suit displays.
        if (m_scoreOrderLabel != null) {
            m_scoreOrderLabel.gameObject.SetActive(true);
        }
        if (m_roundZakaz.m_rang != null) {
            m_roundZakaz.m_rang.gameObject.SetActive(false);
        }
        if (m_roundZakaz.m_suit != null) {
            m_roundZakaz.m_suit.gameObject.SetActive(false);
        }
        if (m_roundZakaz2.m_rang != null) {
            m_roundZakaz2.m_rang.gameObject.SetActive(false);
        }
        if (m_roundZakaz2.m_suit != null) {
            m_roundZakaz2.m_suit.gameObject.SetActive(false);
        }

        // Orders above None are real bids, with rank and suit taken from game_pref. Example: a
        // suited bid whose rank casts to 7 writes "7" into both rank texts and draws the suit on
        // both displays, while the text label stays hidden.
        if (m_pref.m_order > VELDETOPref.LGPrefOrder.LGPrefOrderNone) {
            VELDETOPref.LGPrefOrder order = m_pref.m_order;
            LGCardValue rang = game_pref.rangOfTheBid(order);
            LGCardSuit suit = game_pref.suitOfTheBid(order);
            string label_text = "";
            if (suit > LGCardSuit.LGCardSuitNone) {
                if (m_scoreOrderLabel != null) {
                    m_scoreOrderLabel.gameObject.SetActive(false);
                }
                if (m_roundZakaz.m_rang != null) {
                    m_roundZakaz.m_rang.gameObject.SetActive(true);
                }
                if (m_roundZakaz.m_suit != null) {
                    m_roundZakaz.m_suit.gameObject.SetActive(true);
                }
                if (m_roundZakaz2.m_rang != null) {
                    m_roundZakaz2.m_rang.gameObject.SetActive(true);
                }
                if (m_roundZakaz2.m_suit != null) {
                    m_roundZakaz2.m_suit.gameObject.SetActive(true);
                }
                label_text = ((int)rang).ToString();
                if (m_roundZakaz.m_rang != null) {
                    m_roundZakaz.m_rang.text = label_text;
                }
                if (m_roundZakaz.m_suit != null) {
                    m_roundZakaz.showSuit(suit);
                }
                if (m_roundZakaz2.m_rang != null) {
                    m_roundZakaz2.m_rang.text = label_text;
                }
                if (m_roundZakaz2.m_suit != null) {
                    m_roundZakaz2.showSuit(suit);
                }
            } else {
                // Suitless bids use the text label. The two misere orders get their own keys, the
                // two NoPrikup numeric orders get the rank number plus a localized suffix, and any
                // other suitless order shows the bare rank number.
                if (order == VELDETOPref.LGPrefOrder.LGPrefOrderMisere) {
                    label_text = localizable("pref.game.place_misere", "");
                } else
                if (order == VELDETOPref.LGPrefOrder.LGPrefOrderMisereNoPrikup) {
                    label_text = localizable("pref.game.place_misere_no_prikup", "");
                } else
                if (order == VELDETOPref.LGPrefOrder.LGPrefOrder9NoPrikup || order == VELDETOPref.LGPrefOrder.LGPrefOrder10NoPrikup) {
                    label_text = ((int)rang).ToString() + localizable("pref.game.place_no_prikup", "");
                } else {
                    label_text = ((int)rang).ToString();
                }
                if (m_scoreOrderLabel != null) {
                    m_scoreOrderLabel.text = label_text;
                }
            }
        }
        // Second pass: the game state can override the text set above. In Torgovlya or Snos, None
        // shows pass, below None clears the text, and a real bid keeps its bid text.
        if (game_pref.m_state == VELDETOPref.LGPrefState.LGPrefStateTorgovlya || game_pref.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos) {
            if (m_scoreOrderLabel != null) {
                if (m_pref.m_order == VELDETOPref.LGPrefOrder.LGPrefOrderNone) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_pass", "");
                } else
                if (m_pref.m_order < VELDETOPref.LGPrefOrder.LGPrefOrderNone) {
                    m_scoreOrderLabel.text = "";
                }
            }
        } else
        if (game_pref.m_state == VELDETOPref.LGPrefState.LGPrefStateZakaz) {
            if (m_scoreOrderLabel != null) {
                // In Zakaz, the declarer's label changes only for ExitWithout3; otherwise the
                // declarer keeps the bid text.
                if (m_pref.m_declarer) {
                    if (m_pref.m_order == VELDETOPref.LGPrefOrder.LGPrefOrderExitWithout3) {
                        m_scoreOrderLabel.text = localizable("pref.game.place_exit_without3", "");
                    }
                } else
                if (m_pref.m_order == VELDETOPref.LGPrefOrder.LGPrefOrderNone) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_pass", "");
                } else
                if (m_pref.m_order < VELDETOPref.LGPrefOrder.LGPrefOrderNone) {
                    m_scoreOrderLabel.text = "";
                }
            }
        } else
        if (game_pref.m_state == VELDETOPref.LGPrefState.LGPrefStateMisereSelect) {
            if (m_scoreOrderLabel != null) {
                // Checks run in priority order, so a seat with both m_whist and m_pass set shows
                // the lovly text.
                if (m_pref.m_whist) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_lovly", "");
                } else
                if (m_pref.m_pass) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_pass", "");
                } else
                if (!m_pref.m_declarer) {
                    m_scoreOrderLabel.text = "";
                }
            }
        } else
        if (game_pref.m_state == VELDETOPref.LGPrefState.LGPrefStateWhist) {
            if (m_scoreOrderLabel != null) {
                // Whist beats half whist, which beats pass; a non-declarer with none of these gets
                // an empty label.
                if (m_pref.m_whist) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_whist", "");
                } else
                if (m_pref.m_halfWhist) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_half_whist", "");
                } else
                if (m_pref.m_pass) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_pass", "");
                } else 
                if (!m_pref.m_declarer) {
                    m_scoreOrderLabel.text = "";
                }
            }
        } else
        if (m_scoreOrderLabel != null) {
            if (m_pref.m_whist) {
                if (game_pref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere) {
                    m_scoreOrderLabel.text = localizable("pref.game.place_lovly", "");
                } else {
                    m_scoreOrderLabel.text = localizable("pref.game.place_whist", "");
                }
            } else
            if (m_pref.m_pass) {
                m_scoreOrderLabel.text = localizable("pref.game.place_pass", "");
            } else 
            if (!m_pref.m_declarer) {
                m_scoreOrderLabel.text = "";
            }
        }
    }

    /// <summary>
    /// Needs m_hand to be an EVRONIACardHandActive on PC, because the "as" cast gives null otherwise
    /// and the assignment would throw.
    /// </summary>
    public void updateHandView() {
        // Reapplies the 30 or 55 spread from onCreate using the live hand model's m_nullify, on PC
        // only.
        bool nullify = m_hand.m_model.m_nullify;
        if (LGApplication.app().isPc()) {
            (m_hand as EVRONIACardHandActive).m_maxOffset = nullify ? 30 : 55;
        }
    }
}
}
