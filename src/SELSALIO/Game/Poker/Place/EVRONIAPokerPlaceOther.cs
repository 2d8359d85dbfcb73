/*
 * Drives the on-screen seat of another player at a poker table. It builds the seat's card hands,
 * chip stack, tip, dealer button and wait timer from the seat model, then mirrors game and seat
 * state into labels, backgrounds and card visibility. initPlace runs from both onStart and
 * onPlayerEnter and creates each runtime object only when it is still null, so later calls only
 * refresh the text, button, theme, action label and balance. The game drives the seat through the
 * round hooks, the action methods (fold, check, bet, call, raise, allin) and the win sequence
 * drawBeforeWin, drawWin, drawAfterWin and drawWinEnd; each action records itself on the model,
 * refreshes the balance and hides the turn offer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Poker.Place {

/// <summary>
/// Seat view for a non-local player; it keeps references to both the view objects and the model
/// seat and poker game, and most methods assume initPlace has already filled them.
/// </summary>
public class EVRONIAPokerPlaceOther : EVRONIAGamePlace, ILGVPokerPlace {
    [SerializeField]
    public Text                     m_combination;

    [SerializeField]
    public Text                     m_action;

    [SerializeField]
    public Text                     m_gameBalance;

    [SerializeField]
    public Text                     m_plusBalance;

    [SerializeField]
    public Image                    m_backActive;

    [SerializeField]
    public Image                    m_backCenterActive;

    [SerializeField]
    public Image                    m_backAfterWin;

    [SerializeField]
    public Image                    m_backWin;

    /// <summary>
    /// Template for the seat's tip; it is never shown directly, and initPlace instantiates
    /// m_tipClone from it and moves the clone under the game's "Tips" transform.
    /// </summary>
    [SerializeField]
    public EVRONIAPokerTip              m_tip;
    public EVRONIAPokerTip              m_tipClone;

    /// <summary>
    /// Optional prefab for the wait timer; when it is left unassigned m_timerWait stays null, and
    /// inWait and outWait, which use the timer without a check, then cannot run.
    /// </summary>
    [SerializeField]
    public GameObject               placeTimerWaitPrefab;

    [SerializeField]
    protected RectTransform         placeTimerWaitPlace;

    [SerializeField]
    protected Image                 m_break;

    /// <summary>
    /// Runtime views built in initPlace from the model's hands, trick and chip stack; they are not
    /// serialized and are created only once per component.
    /// </summary>
    [NonSerialized]
    public EVRONIACardHandLine          m_hand;

    [NonSerialized]
    public EVRONIACardHandLine          m_handOpen;

    [NonSerialized]
    public EVRONIACardTrick             m_trick;

    [NonSerialized]
    public EVRONIAPokerChipStack        m_chips;

    [NonSerialized]
    public EVRONIAObject                m_button;

    [NonSerialized]
    public VELDETOPokerPlaceOther       m_pokerPlace;

    [NonSerialized]
    public VELDETOPoker                 m_poker;

    [NonSerialized]
    public EVRONIAGamePlaceTimer        m_timerWait;

    /// <summary>
    /// Total time given to the wait timer, set once when the timer is created (5 * 60000 = 300000)
    /// and reused by inWait as the timer's full length.
    /// </summary>
    [NonSerialized]
    private int m_initialWaitTime;

    [NonSerialized]
    private int                      m_call;

    /// <summary>
    /// Holds the visibility of the first turn offer shown before the first initPlace; initPlace
    /// applies it to the turn timer once and then clears it.
    /// </summary>
    [NonSerialized]
    private bool                     m_firstOffer               = false;

    [NonSerialized]
    private bool                     m_wasFirstOffer            = false;

    [NonSerialized]
    private bool                     m_wasInit               = false;

 
    // / Events
    // /

    protected override void onSetModel(VELDETOGamePlace model) {
        base.onSetModel(model);
    }

    protected override void onAwake () {
        base.onAwake();
    }

    protected override void onStart () {
        base.onStart();
        initPlace();
    }

    /// <summary>
    /// Returns false when the model is not a VELDETOPokerPlaceOther, before any hand or chip view
    /// is built, or when the seat has no user, in which case the seat is hidden after hands, chips,
    /// tip and trick exist. Otherwise it finishes by choosing the action label and balance and
    /// returns true.
    /// </summary>
    private bool initPlace()
    {
        // The first call only: shows the turn timer if turnOfferShow(true) ran before init, so an
        // offer that arrived before start is not lost.
        if(!m_wasInit)
        {
            m_wasInit = true;
            if (m_timerTurn != null && m_timerTurn.transform.parent != null)
            {
                m_timerTurn.transform.parent.gameObject.SetActive(m_firstOffer);
            }
            m_firstOffer = false;
        }
        m_combination.text = "";
        m_action.text = "";
        m_gameBalance.text = "";
        m_pokerPlace = m_model as VELDETOPokerPlaceOther;
        if (m_pokerPlace == null) {
            return false;
        }
        m_poker = m_pokerPlace.m_poker;
        // Both hand lines are built straight, and m_straight is set again after creation so that
        // reused hands keep the same layout.
        Dictionary<string, int> options = new Dictionary<string, int>
        {
            { "m_straight", 1 },
        };
        if (m_hand == null) {
            m_hand = EVRONIACardHandLine.hand(m_pokerPlace.hand(), m_game as EVRONIAGame, this, "Hand", options);
        }
        m_hand.m_straight = true;
        if (m_handOpen == null) {
            m_handOpen = EVRONIACardHandLine.hand(m_pokerPlace.handOpen(), m_game as EVRONIAGame, this, "HandOpen", options);
        }
        m_handOpen.m_straight = true;
        m_handOpen.m_allowsUserInteraction = true; 
        // Later siblings draw on top in Unity UI, so the closed hand ends up above the open hand.
        m_handOpen.transform.parent.SetAsLastSibling();
        m_hand.transform.parent.SetAsLastSibling();
        // Moves the plus-balance label into the same container as the hands so that drawWin can
        // raise it above them with SetAsLastSibling.
        m_plusBalance.transform.parent.SetParent(m_hand.transform.parent.parent);

        if (m_chips == null) {
            m_chips = EVRONIAPokerChipStack.stackPlace(this, m_poker, 0);
        }
        m_chips.bringToFront();
        // -1 makes chipSum read the current bet from the model.
        chipSum(-1);

        EVRONIAGame      aGame = m_game as EVRONIAGame;
        
        // A tip clone is instantiated only on the first init call.
        if (m_tipClone == null) {
            var tipPref = m_tip.instantiate();
            m_tipClone = tipPref.GetComponent<EVRONIAPokerTip>();
            m_tipClone.create();
        }

        Transform tipCloneParent = aGame.transform.Find("Tips");
        if (tipCloneParent)
        {
            m_tipClone.transform.SetParent(tipCloneParent);
            m_tipClone.transform.localScale = Vector3.one;
        }

        if (m_trick == null) {
            m_trick = EVRONIACardTrick.trick(m_pokerPlace.m_trick, m_game as EVRONIAGame, this, "Trash", false);
        }
        
        // Checked after the hands, chips, tip and trick are built so that an empty seat still has
        // them ready for a later onPlayerEnter.
        if((m_model == null) || (m_model.m_user == null)) {
            hide();
            return false;
        }

        // Only the first time: the button is found under this seat's parents and moved under the
        // game's "Button" transform, so later searches here would no longer find it.
        if (m_button == null) {
            m_button = findInParent<EVRONIAObject>("Button");
            Transform buttonsParent = aGame.transform.Find("Button");
            m_button.transform.SetParent(buttonsParent);
        }
        if (m_pokerPlace.hasButton()) {
            m_button.show();
        }
        else {
            m_button.hide();
        }

        if (isShow() == false) {
            show();
        }

        // The wait timer and break image start visible only when the seat is already out of the
        // game, for example for a player who was waiting when the view was created.
        if (placeTimerWaitPrefab != null && m_timerWait == null)
        {
            GameObject timer = Instantiate(placeTimerWaitPrefab);
            timer.transform.SetParent(placeTimerWaitPlace, false);
            m_timerWait = timer.GetComponent<EVRONIAGamePlaceTimer>();
            m_initialWaitTime = 5 * 60000;   //5 инутты
            m_timerWait.setTime(m_initialWaitTime);
            m_timerWait.gameObject.SetActive(m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame);
            m_break.gameObject.SetActive(m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame);
        }

        

        themeSet();
        m_backActive.gameObject.SetActive(false);
        m_backCenterActive.gameObject.SetActive(false);
        // Restores the action label from the seat state, checked in the order all-in, fold,
        // out-of-game; any other state keeps the empty text set above.
        if (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn) {
            setAction("poker.poker_action_allin");
        } else if (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold) {
            setAction("poker.poker_action_fold");
        } else if (pokerPlace().placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
            setAction("poker.poker_action_in_wait");
        }
        balanceSet();
        // Subscribes to theme changes so themeSet reruns; onDestroy removes this handler.
        eventSign ("/event/poker/theme_change", this.onTheme);
        return true;
    }

    private void onTheme(LGEvent e) {
        themeSet();
    }

    /// <summary>
    /// Recolors the active, win and after-win backgrounds from the current theme; the "Back" and
    /// "BackCenter" children are optional and skipped when missing or without an Image.
    /// </summary>
    public void themeSet() {
        m_backCenterActive.color = VELDETOPokerColor.themeColorLight();
        m_backActive.color       = VELDETOPokerColor.themeColorSated();
        m_backWin.color          = VELDETOPokerColor.themeColorSated();
        m_backAfterWin.color     = VELDETOPokerColor.themeColorSated();

        Transform back = this.transform.Find("Back");
        if (back != null) {
            Image defimage = back.GetComponent<Image>();
            if (defimage != null) {
                defimage.color = VELDETOPokerColor.themeColorDim();
            }
        }
        Transform back1 = this.transform.Find("BackCenter");
        if (back1 != null) {
            Image defimage = back1.GetComponent<Image>();
            if (defimage != null) {
                defimage.color = VELDETOPokerColor.themeColorDiscolor();
            }
        }
    }

    // / Events
    // /

    protected sealed override void onDestroy () {
        // Cancels a pending balanceSet scheduled by drawWinEnd before the object goes away.
        CancelInvoke();
        eventUnsign ("/event/poker/theme_change", this.onTheme);
        base.onDestroy();
    }
    // /
    // / EVRONIAPokerPlace
    // /

    public ILGMPokerPlace pokerPlace() {
        return m_pokerPlace;
    }
    public EVRONIACardHand hand() {
        return m_hand;
    }
    public EVRONIACardHand handOpen() {
        return m_handOpen;
    }
    public EVRONIAObject button() {
        return m_button;
    }


    // / Logic
    // /

    public void updateState() {
        if (m_poker == null) {
            return;
        }
        if ((m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNone) || (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNoGame)) {
            m_hand.transform.parent.gameObject.SetActive(false);
            m_handOpen.transform.parent.gameObject.SetActive(false);
            m_backAfterWin.gameObject.SetActive(false);
            m_backWin.gameObject.SetActive(false);
        }
        else if (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop) {
            m_hand.transform.parent.gameObject.SetActive(true);
            m_handOpen.transform.parent.gameObject.SetActive(false);
            m_backAfterWin.gameObject.SetActive(false);
            m_backWin.gameObject.SetActive(false);
        }
        else if (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) {
            // At the finish, the cards string "0,0" keeps the closed hand showing, while an empty
            // string hides both lines and also empties the model's hands; any other value leaves
            // visibility as it was.
            if (m_pokerPlace.cards() == "0,0") {
                m_hand.transform.parent.gameObject.SetActive(true);
                m_handOpen.transform.parent.gameObject.SetActive(false);
            }
            else if (m_pokerPlace.cards() == "") {
                m_hand.transform.parent.gameObject.SetActive(false);
                m_handOpen.transform.parent.gameObject.SetActive(false);

                m_pokerPlace.m_hand.clean();
                m_pokerPlace.m_handOpen.clean();
            }
        }
        // The win backgrounds only stay on for a winning seat.
        if (m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin) {
            m_backAfterWin.gameObject.SetActive(false);
            m_backWin.gameObject.SetActive(false);
        }
        if  (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold) {
            m_hand.transform.parent.gameObject.SetActive(true);
            m_handOpen.transform.parent.gameObject.SetActive(false);
        }
        if ((m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone) || (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame) || (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)) {
            m_hand.transform.parent.gameObject.SetActive(false);
            m_handOpen.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets chips, turn timer, labels, both hand views and the win backgrounds; with hiding left
    /// true it also hides the seat. It reads m_model.m_id for the log line, so the model must be
    /// set.
    /// </summary>
    private void clean (bool hiding = true) {
        cleanChips();
        Debug.LogWarning(m_model.m_id.ToString() + "Show false");
        if (m_timerTurn != null && m_timerTurn.transform.parent != null) {
            m_timerTurn.transform.parent.gameObject.SetActive(false);
        }
        m_combination.text = "";
        m_action.text = "";
        if (m_hand != null) {
            m_hand.transform.parent.gameObject.SetActive(false);
            m_hand.clean();
        }
        if (m_handOpen != null) {
            m_handOpen.transform.parent.gameObject.SetActive(false);
            m_handOpen.clean();
        }
        m_backAfterWin.gameObject.SetActive(false);
        m_backWin.gameObject.SetActive(false);
        if (hiding) {
            hide();
        }
    }

    /// <summary>
    /// Shows the formatted game balance only for an occupied seat and always hides the plus-balance
    /// popup, which is how the popup from drawWin is dismissed.
    /// </summary>
    public void balanceSet () {
        if (m_pokerPlace != null) {
            m_gameBalance.text = LGCommon.moneyFormatted3(m_pokerPlace.m_gameBalance);
            m_gameBalance.gameObject.SetActive(m_pokerPlace.isOccupy());
            m_plusBalance.transform.parent.gameObject.SetActive(false);
        }
    }

    public void onPokerGameNoGame() {
        updateState();
        balanceSet();
    }

    public void onPokerGameBegin() {
        updateState();
        balanceSet();
    }

    /// <summary>
    /// On round 1 the combination and action labels are cleared, but a seat that is out of the game
    /// keeps its action label so the waiting text stays.
    /// </summary>
    public void onPokerGameShop() {
        if (m_poker == null) {
            return;
        }
        if (m_poker.m_round == 1) {
            m_combination.text = "";
            if (m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
                m_action.text = "";
            }
        }
        if (m_hand != null) {
            m_hand.transform.parent.gameObject.SetActive(true);
        }
        if (m_handOpen != null) {
            m_handOpen.transform.parent.gameObject.SetActive(false);
        }
        m_backAfterWin.gameObject.SetActive(false);
        m_backWin.gameObject.SetActive(false);
        balanceSet();
    }

    public void onPokerGameFinish() {
        updateState();
    }

    /// <summary>
    /// Both blinds show the chips for the bet already on the model; bigBlind also passes that bet
    /// to the autoturner.
    /// </summary>
    public void smallBlind() {
        if (m_pokerPlace == null) {
            return;
        }
        balanceSet();
        chipSum(-1);
        setAction("poker.poker_action_sb");
        tipShow("poker.poker_tip_sb", 2.2f);
    }

    public void bigBlind() {
        if (m_pokerPlace == null) {
            return;
        }
        balanceSet();
        chipSum(-1);
        VELDETOPokerAutoturner.gTurnWithBigBlind(m_pokerPlace.bet());
        setAction("poker.poker_action_bb");
        tipShow("poker.poker_tip_bb", 2.2f);
    }

    /// <summary>
    /// Stops the seat, moves the model hand's cards to the poker trash and then empties the model
    /// hand; m_poker must be set for the move.
    /// </summary>
    public void fold() {
        if (m_pokerPlace == null) {
            return;
        }
        m_running = false;
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionFold);
        balanceSet();
        LGApplication.app().sounds().playPokerFold();
        m_pokerPlace.hand().cardsUse().move(m_pokerPlace.hand(), m_poker.m_trash);
        if (VELDETOPokerAutoturner.autoturner() != null) {
            VELDETOPokerAutoturner.gTurnWithBet(m_pokerPlace.bet());
        }
        setAction("poker.poker_action_fold");
        this.turnOfferShow(false);
        tipShow("poker.poker_tip_fold", 2.2f);
        m_pokerPlace.m_hand.clean();
    }

    public  void check() {
        if (m_pokerPlace == null) {
            return;
        }
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionCheck);
        balanceSet();
        LGApplication.app().sounds().playPokerCheck();
        if (VELDETOPokerAutoturner.autoturner() != null) {
            VELDETOPokerAutoturner.gTurnWithBet(m_pokerPlace.bet());
        }
        setAction("poker.poker_action_check");
        this.turnOfferShow(false);
        tipShow("poker.poker_tip_check", 2.2f);
    }

    public void bet(int bet) {
        if (m_pokerPlace == null) {
            return;
        }
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionBet);
        balanceSet();
        LGApplication.app().sounds().playPokerBet();
        if (VELDETOPokerAutoturner.autoturner() != null) {
            VELDETOPokerAutoturner.gTurnWithBet(m_pokerPlace.bet());
        }
        // Integer division before formatting, for example a bet of 250 shows as 2.
        string sBet = LGCommon.moneyFormattedPokerShort(bet / 100);
        setAction("poker.poker_action_bet", "white", sBet);
        this.turnOfferShow(false);
        chipSum(-1);
        tipShow("poker.poker_tip_bet", sBet,  2.2f);
    }

    /// <summary>
    /// A bet of 0 means the amount is derived from the model: current bet minus previous bet, for
    /// example 500 - 200 = 300, shown as 3.
    /// </summary>
    public void call(int bet) {
        if (m_pokerPlace == null) {
            return;
        }
        if (bet == 0) {
            bet = (int)(m_pokerPlace.bet() - m_pokerPlace.betPrev());
        }
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionCall);
        balanceSet();
        LGApplication.app().sounds().playPokerBet();
        if (VELDETOPokerAutoturner.autoturner() != null) {
            VELDETOPokerAutoturner.gTurnWithBet(m_pokerPlace.bet());
        }
        string sBet = LGCommon.moneyFormattedPokerShort(bet / 100);
        setAction("poker.poker_action_call", "white", sBet);
        this.turnOfferShow(false);
        chipSum(-1);
        tipShow("poker.poker_tip_call", sBet, 2.2f);
    }

    public void raise(int bet) {
        if (m_pokerPlace == null) {
            return;
        }
        // Records the action with LGPokerActionCall while the label and tip use the raise texts.
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionCall);
        balanceSet();
        LGApplication.app().sounds().playPokerBet();
        if (VELDETOPokerAutoturner.autoturner() != null) {
            VELDETOPokerAutoturner.gTurnWithBet(m_pokerPlace.bet());
        }
        string sBet = LGCommon.moneyFormattedPokerShort(bet / 100);
        setAction("poker.poker_action_raise", "white", sBet);
        this.turnOfferShow(false);
        chipSum(-1);
        tipShow("poker.poker_tip_raise", sBet,  2.2f);
    }

    public void allin(int bet) {
        if (m_pokerPlace == null) {
            return;
        }
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionAllIn);
        balanceSet();
        LGApplication.app().sounds().playPokerBet();
        if (VELDETOPokerAutoturner.autoturner() != null) {
            VELDETOPokerAutoturner.gTurnWithBet(m_pokerPlace.bet());
        }
        setAction("poker.poker_action_allin");
        this.turnOfferShow(false);
        chipSum(-1);
        tipShow("poker.poker_tip_allin",   2.2f);
    }

    public void setCoins () {
    }

    public void resetCoins () {
    }

    /// <summary>
    /// Puts the seat into waiting: the model's cards go to the trick, the place state becomes Miss,
    /// hands are hidden by updateState and the wait timer and break image are shown.
    /// </summary>
    public void inWait() {
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionInWait);
        handsToTrick();
        m_pokerPlace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
        updateState();
        balanceSet();
        setAction("poker.poker_action_in_wait");
        tipShow("poker.poker_tip_in_wait", 4.0f);
        m_combination.text = "";
        m_timerWait.gameObject.SetActive(true);
        m_break.gameObject.SetActive(true);
        // The model's remaining time is reset only if it has run out. The view timer below
        // continues from the model's remaining time.
        if (m_pokerPlace.m_currentWaitTime <= 0)
        {
            m_pokerPlace.m_currentWaitTime = m_initialWaitTime;
        }
        // The timer's full length is always the initial time, while its current position comes
        // from the model, so a returning waiter keeps its remaining time.
        m_timerWait.setTime(m_initialWaitTime);
        m_timerWait.setCurrentTime(m_pokerPlace.m_currentWaitTime);
        m_timerWait.start();
    }

    public EVRONIAGamePlaceTimer timerWait()
    {
        return m_timerWait;
    }

    public Image breakImage()
    {
        return m_break;
    }

    /// <summary>
    /// Reverses inWait: the place state becomes Light, the action and tip switch to the out-of-wait
    /// texts, and the wait timer is hidden and stopped.
    /// </summary>
    public void outWait() {
        m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionOutWait);
        m_pokerPlace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
        updateState();
        balanceSet();
        setAction("poker.poker_action_out_wait");
        tipShow("poker.poker_tip_out_wait", 4.0f);
        m_timerWait.gameObject.SetActive(false);
        m_break.gameObject.SetActive(false);
        m_timerWait.stop();
    }

    /// <summary>
    /// Moves both model hands into the model trick; a hand whose cardsUse returns null is skipped.
    /// </summary>
    public void handsToTrick() {
        VELDETOCardSet lCards = m_pokerPlace.m_hand.cardsUse();
        if (lCards != null) {
            lCards.move(m_pokerPlace.m_hand, m_pokerPlace.m_trick);
        }

        VELDETOCardSet lOpenCards = m_pokerPlace.m_handOpen.cardsUse();
        if (lOpenCards != null) {
            lOpenCards.move(m_pokerPlace.m_handOpen, m_pokerPlace.m_trick);
        }
    }

    /// <summary>
    /// Shows or hides the turn timer, swapping the action label for the active backgrounds. The
    /// first call also records the value for initPlace, and later calls leave that record alone.
    /// </summary>
    public void turnOfferShow (bool isShow = true) {
        if (m_timerTurn != null && m_timerTurn.transform.parent != null) {
            m_timerTurn.transform.parent.gameObject.SetActive(isShow);
        }
        if(!m_wasFirstOffer)
        {
            m_firstOffer = isShow;
            m_wasFirstOffer = true;
        }
        m_action.gameObject.SetActive(!isShow);
        m_backActive.gameObject.SetActive(isShow);
        m_backCenterActive.gameObject.SetActive(isShow);
    }



    public void tipShow (string refTip, string param, float duration = 2.2f) {

    }

    public void tipShow (string refTip, float duration = 2.2f) {

    }

    public void tipHide () {
        if (m_tipClone != null) {
            m_tipClone.tipHide(null);
        }
    }

    /// <summary>
    /// Unknown colors fall back to white. With a param the text becomes the localized label, a
    /// space and the param, for example the bet label followed by "3". The combination label is
    /// always cleared, so an action replaces a shown combination.
    /// </summary>
    public void setAction (string refAction, string color = "white", string param = null) {
        m_action.text = param != null ? this.localizable(refAction) + " " + param : this.localizable(refAction);
        if (color == "red") {
            m_action.color = Color.red;
        }
        else if (color == "orange") {
            m_action.color = new Color(1.0f, 0.6f, 0.0f);
        }
        else if (color == "gray") {
            m_action.color = new Color(0.6f, 0.6f, 0.6f);
        }
        else {
            m_action.color = Color.white;
        }
        m_combination.text = "";
    }


    /// <summary>
    /// Maps the model's combination to its localized text; a combination not listed leaves the
    /// previous text. The label is white only for a winning seat at the finish and gray otherwise,
    /// and it is emptied for Fold, None, NoGame and OutGame seats.
    /// </summary>
    public void setCombination() {
        if (m_pokerPlace == null) {
            return;
        }
        VELDETOPoker.LGPokerCombinations combination = m_pokerPlace.combination();
        if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationRoyalFlush) {
            m_combination.text = this.localizable("poker.poker_combination_royal_flush");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationStraightFlush) {
            m_combination.text = this.localizable("poker.poker_combination_straight_flush");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFourOfAKind) {
            m_combination.text = this.localizable("poker.poker_combination_four_of_a_kind");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFullHouse) {
            m_combination.text = this.localizable("poker.poker_combination_full_house");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFlush) {
            m_combination.text = this.localizable("poker.poker_combination_flush");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationStraight) {
            m_combination.text = this.localizable("poker.poker_combination_straight");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationThreeOfAKind) {
            m_combination.text = this.localizable("poker.poker_combination_three_of_a_kind");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationTwoPairs) {
            m_combination.text = this.localizable("poker.poker_combination_two_pairs");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationOnePair) {
            m_combination.text = this.localizable("poker.poker_combination_one_pair");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationThreeHigh) {
            m_combination.text = this.localizable("poker.poker_combination_three_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFourHigh) {
            m_combination.text = this.localizable("poker.poker_combination_four_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFiveHigh) {
            m_combination.text = this.localizable("poker.poker_combination_five_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationSixHigh) {
            m_combination.text = this.localizable("poker.poker_combination_six_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationSevenHigh) {
            m_combination.text = this.localizable("poker.poker_combination_seven_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationEightHigh) {
            m_combination.text = this.localizable("poker.poker_combination_eight_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationNineHigh) {
            m_combination.text = this.localizable("poker.poker_combination_nine_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationTenHigh) {
            m_combination.text = this.localizable("poker.poker_combination_ten_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationJackHigh) {
            m_combination.text = this.localizable("poker.poker_combination_jack_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationQueenHigh) {
            m_combination.text = this.localizable("poker.poker_combination_queen_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationKingHigh) {
            m_combination.text = this.localizable("poker.poker_combination_king_high");
        } else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationAceHigh) {
            m_combination.text = this.localizable("poker.poker_combination_ace_high");
        }
        if ((m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) && (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)) {
            m_combination.color = Color.white;
        }
        else {
            m_combination.color = new Color(0.6f, 0.6f, 0.6f);
        }
        if (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold || (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone) || (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame) || (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)) {
            m_combination.text = "";
        }
        // At the finish the action label is cleared so the combination stands alone, except for
        // Fold and OutGame seats, whose labels stay.
        if ((m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) && (m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold) && (m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)) {
            m_action.text = "";
        }
    }

    /// <summary>
    /// Deals the model's card string from the poker deck into the closed hand, or into the open
    /// hand at the finish; each card's sound is delayed 0.2 more than the last, so three cards play
    /// at 0, 0.2 and 0.4.
    /// </summary>
    public void getCardsFromDeck () {
        if (m_pokerPlace == null) {
            return;
        }
        if (!m_pokerPlace.isOccupy()) {
            return;
        }
        if ((m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame) || (m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)) {
            return;
        }
        if (m_pokerPlace.m_cards.Length == 0) {
            return;
        }
        VELDETOCardHand aHand = m_pokerPlace.m_hand;
        if (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) {
            aHand = m_pokerPlace.m_handOpen;
        }
        VELDETOCardSet set = VELDETOCardSet.@set(m_pokerPlace.m_cards);
        float aDelay = 0.0f;
        foreach (VELDETOCard card in set.cards()) {
            card.move(m_poker.m_deck, aHand);
            LGApplication.app().sounds().playPokerCard(aDelay);
            aDelay += 0.2f;
        }
    }

    /// <summary>
    /// Reveals cards only at the finish for an occupied seat in Game, AllIn or Win state with a
    /// card string that is neither empty nor "0,0".
    /// </summary>
    public void openCards () {
        if (m_poker == null) {
            return;
        }
        if (!m_pokerPlace.isOccupy()) {
            return;
        }
        if (m_poker.m_state != VELDETOPoker.LGPokerState.LGPokerStateFinish) {
            return;
        }
        if (m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold) {
            return;
        }
        if ((m_pokerPlace.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame) && (m_pokerPlace.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn) && (m_pokerPlace.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)) {
            return;
        }
        if (m_pokerPlace.m_cards.Length == 0) {
            return;
        }
        if (m_pokerPlace.m_cards == "0,0") {
            return;
        }
        // Picks from the model hand the cards named by the card string, marks their views
        // disclosed and moves them into the open hand, whose container is made visible first.
        VELDETOCardSet useCards = m_pokerPlace.m_hand.cardsUse(m_pokerPlace.m_cards);
        foreach (VELDETOCard card in useCards.cards()) {
            card.m_view.disclosed = true;
        }
        m_handOpen.transform.parent.gameObject.SetActive(true);

        useCards.move(m_pokerPlace.m_handOpen);
        onOpenCards();
    }

    /// <summary>
    /// Empties the closed hand view once its cards are open; None, NoGame, OutGame and Fold seats
    /// keep theirs.
    /// </summary>
    public void onOpenCards () {
        if ((m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone) || (m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame) || (m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) || (m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold)) {
            return;
        }
        m_hand.clean();
    }

    // / Events
    // /

    protected override void onPlayerEnter () {
        initPlace();
    }

    /// <summary>
    /// Role changes need no handling here; the overrides are sealed, so subclasses cannot add any.
    /// </summary>
    protected sealed override void onEnterAsCreator () {}
    protected sealed override void onLeaveAsCreator () {}
    protected sealed override void onEnterAsWaiter  () {}
    protected sealed override void onLeaveAsWaiter  () {}
    protected sealed override void onEnterAsPlayer  () {}
    protected sealed override void onLeaveAsPlayer  () {}
    protected sealed override void onEnterAsWatcher () {}
    protected sealed override void onLeaveAsWatcher () {}

    protected sealed override void onClear () {
        clean();
    }

    // / Logic
    // /

    public void cleanChips (){
    }

    /// <summary>
    /// -1 is the sentinel for the model's current bet divided by 100 with integer division, for
    /// example 1250 gives 12; m_pokerPlace and m_chips must already exist.
    /// </summary>
    public void chipSum (long sum = -1) {
        if (sum == -1) {
            sum = m_pokerPlace.bet() / 100;
        }
        m_chips.chipSum(sum);
    }

    /// <summary>
    /// Flies the seat's chips to the field, spread by seat id in steps of width 10. With 6 seats,
    /// seat 2 lands at (6 - 2) * 10 - 8 * 10 / 2 = 0 from the field chips, and seat 0 lands at 60 -
    /// 40 = 20.
    /// </summary>
    public void betFly (float delay = 0.0f, bool useSound = false) {
        if (m_poker == null) {
            return;
        }
        Transform aFieldChips = EVRONIAPokerChipStorage.current.m_fieldChips;
        float width = 10;
        float aPosX = (m_poker.placeCount() - m_pokerPlace.m_id) * width - (m_poker.placeCount() + 2) * width / 2;
        Vector3 position = new Vector3(aFieldChips.localPosition.x + aPosX, aFieldChips.localPosition.y, aFieldChips.localPosition.z);
        m_chips.fly(aFieldChips.parent, position, delay, 0.5f, true, useSound);
    }

    public void drawBeforeWin() {
        tipHide();
        setCombination();
    }

    /// <summary>
    /// Highlights the model's best cards in the open hand unless the card string is "0,0" or empty,
    /// then swaps the balance label for the plus popup showing winCalc. The win sound plays only
    /// when the win is at least the total bet, that is when winCalc is not negative.
    /// </summary>
    public void drawWin() {
        if (m_pokerPlace.cards() != "0,0" && m_pokerPlace.cards() != "") {
            VELDETOCardSet cards = m_pokerPlace.m_handOpen.cardsAnyFind(m_pokerPlace.bc());
            m_handOpen.cardsPropertyShadowed(cards, false, true);
            m_handOpen.cardsPropertyHighlighted(cards, true, true);
        }
        m_backAfterWin.gameObject.SetActive(false);
        m_backWin.gameObject.SetActive(true);
        long win = winCalc();
        m_plusBalance.transform.parent.gameObject.SetActive(true);
        m_plusBalance.transform.parent.SetAsLastSibling();
        m_gameBalance.gameObject.SetActive(false);
        m_plusBalance.text = "+" + SELSALIO.Common.LGCommon.moneyFormatted3(win);
        if (m_pokerPlace.m_win >= m_pokerPlace.m_betAll) {
            LGApplication.app().sounds().playPokerWinOther();
        }
    }

    public void drawAfterWin() {
        handOpen().cardsPropertyShadowed(false);
        handOpen().cardsPropertyHighlighted(false);
        m_backAfterWin.gameObject.SetActive(true);
        m_backWin.gameObject.SetActive(false);
    }

    /// <summary>
    /// With a win at least as large as the total bet, a sole winner gets the win background and
    /// split winners get the after-win one. A new stack worth win / 100 is placed at (index + 1) *
    /// 80 - winners * 50 - 30 from the field chips, for example 0 for a single winner and -50 and
    /// 30 for two winners.
    /// </summary>
    public void drawWinEnd(int index, int winners = 1) {
        if (m_pokerPlace.m_win >= m_pokerPlace.m_betAll) {
            m_backAfterWin.gameObject.SetActive(winners > 1);
            m_backWin.gameObject.SetActive(winners == 1);
        } else {
            m_backAfterWin.gameObject.SetActive(false);
            m_backWin.gameObject.SetActive(false);
        }

        long win = winCalc();
        Transform aFieldChips = EVRONIAPokerChipStorage.current.m_fieldChips;
        EVRONIAPokerChipStack chipStack = EVRONIAPokerChipStack.stack(win / 100, m_poker, false, aFieldChips.parent, aFieldChips);
        chipStack.transform.localPosition = new Vector3(aFieldChips.localPosition.x + (index + 1) * 80 - winners * 50 - 30, aFieldChips.localPosition.y, aFieldChips.localPosition.z);
        Vector3 aWorldPosition = m_gameBalance.transform.position;
        Vector3 aFlyPosition = aFieldChips.parent.InverseTransformPoint(aWorldPosition);
        chipStack.fly(aFieldChips.parent, aFlyPosition, 0.2f, 0.5f, false, true);
        // Invoke looks the method up by name, so renaming balanceSet silently stops the plus popup
        // from closing after 0.75.
        Invoke("balanceSet", 0.75f);
    }



    /// <summary>
    /// Net win is the model's win minus everything the seat bet, for example 1000 - 400 = 600; it
    /// can be negative when the seat won back less than it bet.
    /// </summary>
    protected long winCalc() {
        return (m_pokerPlace.m_win - m_pokerPlace.m_betAll);
    }

}

}
