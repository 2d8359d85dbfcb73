/*
 * Drives the local player's seat. It builds hand and trick views from an VELDETOPrefPlaceMy model,
 * and the lifecycle events refresh the seat labels. onSetModel must run before onCreate, and
 * updatePref does nothing until isCreate is true. onDestroy frees the child views before the base
 * class. Compared with the other seat view, the only hand choice is desktop versus other, no
 * spread option is passed, and the red button can take the place of the nickname override.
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
/// Seat of the local player. It mirrors EVRONIAPrefPlace but always uses "Player 0 Field" with suit
/// grouping and swiping, and it adds the button to play alone.
/// </summary>
public class EVRONIAPrefPlaceMy : EVRONIAGamePlaceMy, ILGVPrefPlaceMy {
    /// <summary>
    /// Same bid displays as the other seat view. m_roundZakaz2 is never assigned in this class but
    /// is dereferenced unchecked in updatePref, so it must be set before creation.
    /// </summary>
    public EVRONIAPrefPlaceScore m_roundZakaz;
    public EVRONIAPrefPlaceScore m_roundZakaz2;
    /// <summary>
    /// Optional panel, shown exactly while the model's m_firstHand is true.
    /// </summary>
    public Image             m_firstHandPanel;

    [NonSerialized]
    public VELDETOPrefPlaceMy     m_pref = null;
    /// <summary>
    /// Declared as EVRONIACardHandActive, so both factory calls in onCreate must return something
    /// assignable to it.
    /// </summary>
    [NonSerialized]
    public EVRONIACardHandActive  m_hand = null;
    [NonSerialized]
    public EVRONIACardTrick       m_trick = null;
    [NonSerialized]
    public EVRONIACardTrump       m_trump = null;

    /// <summary>
    /// When a score prefab is configured, the inherited score object serves as the first bid
    /// display.
    /// </summary>
    protected override void onAwake() {
        base.onAwake();

        if (placeScorePrefab != null) {
            m_roundZakaz = m_score as EVRONIAPrefPlaceScore;
        }
    }

    protected override void onSetModel(VELDETOGamePlace model) {
        base.onSetModel(model);

        // Null for a model that is not an VELDETOPrefPlaceMy; onCreate dereferences it unchecked.
        m_pref = model as VELDETOPrefPlaceMy;
    }

    protected override void onCreate() {
        base.onCreate();

        // All four options are on. m_maxOffset is never passed, so the local hand has no
        // platform-specific spread.
        Dictionary<string, int> args = new Dictionary<string, int>();
        args.Add("m_straight", 1);
        args.Add("m_groupSuits", 1);
        args.Add("m_swiping", 1);
        args.Add("m_avatarTopmost", 1);
        // Web, Windows and Mac get the click variant; every other platform, portrait included,
        // gets the plain active hand.
        if (LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac()) {
            m_hand = EVRONIACardHandActiveClick.handActive(m_pref.hand(), m_game as EVRONIAGame,
                this, "Player 0 Field", args);
        } else {
            m_hand = EVRONIACardHandActive.handActive(m_pref.hand(), m_game as EVRONIAGame,
                this, "Player 0 Field", args);
        }
        // Under the seat's other children, because Unity UI draws later siblings on top.
        m_hand.transform.SetAsFirstSibling();
        // Unlike the other seat, cards are not set inactive here and no spread update follows.
        m_trick = EVRONIACardTrick.trick(m_pref.trick(), m_game as EVRONIAGame,
            this, "Trash", false);

        updatePref();
    }
    
    /// <summary>
    /// Children are destroyed and nulled before the base class, so a repeat call skips them;
    /// m_trump is released if anything has set it.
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
    /// Each of these events only refreshes the labels.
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

    /// <summary>
    /// Same label logic as EVRONIAPrefPlace.updatePref; a change to the rules there must be repeated
    /// here to keep all seats consistent.
    /// </summary>
    public void updatePref() {
        // Events before creation are ignored, and onCreate makes the first call once the views
        // exist.
        if (!isCreate()) {
            return;
        }
        // Relies on m_pref having been set by onSetModel.
        VELDETOPref game_pref = m_pref.m_gamePref;
        bool game_run = game_pref.isGameRun();
        bool round_run = game_pref.isRoundRun();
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

        // Once the round ends, only the game score and the first-hand panel remain visible.
        if (!round_run) {
            return;
        }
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

        // Worked case: a suited bid fills both rank texts with the rank cast to int, shows the
        // suit on both displays, and hides the text label.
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
        // From here the game state overrides the label text. Example: in Whist with m_whist false
        // and m_halfWhist true, the label shows the half-whist text over any bid text.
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
                // A declarer's label is replaced only for ExitWithout3; any other declarer order
                // keeps its bid text.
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
    /// Turns off the nickname override, shows the red button and gives it the self-game text.
    /// </summary>
    public void enableSelfGameButton() {
        m_overrideNick.enabled = false;
        m_buttonRed.gameObject.SetActive(true);
        m_buttonRedLabel.text = localizable("pref.game.button_self_game", "");
    }

    /// <summary>
    /// Undoes the button and override changes but leaves the button label text as it was.
    /// </summary>
    public void disableSelfGameButton() {
        m_overrideNick.enabled = true;
        m_buttonRed.gameObject.SetActive(false);
    }
}
}
