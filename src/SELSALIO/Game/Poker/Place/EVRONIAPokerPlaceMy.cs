/*
 * Drives the on-screen view of the local player's own seat at a poker table. initPlace runs from
 * onStart and fills m_pokerPlace, m_poker, m_hand and m_chips. These must be set before the public
 * game callbacks run, because most of them read those fields: smallBlind, bet, fold, inWait,
 * drawWin and the others. Each callback updates the balance, action and combination labels, the
 * cards, the chips and the highlight backgrounds. The class also sets up the shared action buttons
 * and the pre-selection toggles, whose listeners forward to the seat model's turn methods or to
 * the autoturner given by autoturnerSet. The bet slider ("roll") reports amounts through an event
 * that only changes the bet or raise amount while m_isBet or m_isRaise is set. A coroutine watches
 * a key chord that switches a probability readout, which is fed by probability events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Poker.Convention;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SELSALIO.Game.Poker.Place {
public class EVRONIAPokerPlaceMy : EVRONIAGamePlaceMy, ILGVPokerPlaceMy, ILGVPokerPlace {
	/// <summary>
	/// Template for the tip; initPlace instantiates a copy into m_tipClone, and tipHide works on
	/// that copy, not on this template.
	/// </summary>
	[SerializeField] public EVRONIAPokerTip m_tip;
	public	EVRONIAPokerTip m_tipClone;
	[SerializeField] public Text m_combination;
	[SerializeField] public Text m_action;
	[SerializeField] public Text m_gameBalance;
	[SerializeField] public Image m_backActive;
	[SerializeField] public Image m_backCenterActive;
	[SerializeField] public Image m_backWin;
	[SerializeField] public Image m_backAfterWin;
	[SerializeField] public GameObject placeTimerWaitPrefab;
	[SerializeField] protected RectTransform placeTimerWaitPlace;
	[SerializeField] protected Image m_break;
	[SerializeField] protected Text m_prob;
	[SerializeField] protected Text m_probTime;
	[SerializeField] protected Text m_probPlayers;
	/// <summary>
	/// Filled in initPlace by casting m_model; when the model is of another type it stays null,
	/// initPlace stops early, and the callbacks that check it do nothing.
	/// </summary>
	[NonSerialized] public VELDETOPokerPlaceMy m_pokerPlace;
	[NonSerialized] public VELDETOPoker m_poker;
	[NonSerialized] public EVRONIACardHandLine m_hand;
	[NonSerialized] public EVRONIACardTrick m_trick;
	[NonSerialized] public EVRONIAPokerChipStack m_chips;
	[NonSerialized] public EVRONIAObject m_button;
	[NonSerialized] public int m_chpr;
	[NonSerialized] public EVRONIAGamePlaceTimer m_timerWait;
	/// <summary>
	/// Full length given to the wait timer. initPlace sets it to 300000 only when it creates the
	/// timer, and inWait uses it as the refill value and as the timer's total.
	/// </summary>
	[NonSerialized] private int m_initialWaitTime;
	/// <summary>
	/// Bet and raise limits for the current offer, written by the enable...Button methods. m_curBet
	/// and m_curRaise are the amounts that onButtonBet and onButtonRaise send, and onRollChange
	/// updates them.
	/// </summary>
	[NonSerialized] private int m_minBet;
	[NonSerialized] private int m_maxBet;
	[NonSerialized] private int m_curBet;
	[NonSerialized] private int m_minRaise;
	[NonSerialized] private int m_maxRaise;
	[NonSerialized] private int m_curRaise;
	[NonSerialized] private int m_call;
	[NonSerialized] private long m_oldBalance;
	/// <summary>
	/// True only while the roll slider is shown for a ranged bet or raise. They decide which amount
	/// onRollChange writes, and disableAllButtons clears both.
	/// </summary>
	[NonSerialized] private bool m_isBet;
	[NonSerialized] private bool m_isRaise;
	/// <summary>
	/// Set from outside through autoturnerSet; the toggle handlers do nothing while it is null.
	/// </summary>
	VELDETOPokerAutoturner m_autoturner;
    /// <summary>
    /// Switched by the key chord in CheckForKeyPress; read through isProb.
    /// </summary>
    [NonSerialized] public bool m_isProb;
    /// <summary>
    /// Set when the chord is pressed and cleared when Y is released, so one press and release flips
    /// m_isProb exactly once.
    /// </summary>
    private bool m_keyDown;

    protected override void onSetModel(VELDETOGamePlace model) {
		base.onSetModel(model);
	}
	/// <summary>
	/// Resets the cached bet, raise and call amounts to zero and starts the per-frame key watcher
	/// before initPlace runs in onStart.
	/// </summary>
	protected override void onCreate() {
		base.onCreate();
		m_minBet = 0;
		m_maxBet = 0;
		m_curBet = 0;
		m_call = 0;
		m_minRaise = 0;
		m_maxRaise = 0;
		m_curRaise = 0;
		m_oldBalance = 0;

        // "ctrl + alt + y" для включения счетчика вероятностей
        StartCoroutine(CheckForKeyPress());
    }
	protected override void onStart() {
		base.onStart();
		initPlace();
	}
	/// <summary>
	/// Order matters: m_pokerPlace and m_poker are needed by the hand, chips, button and label
	/// steps below. Event subscriptions come last, after the labels and views they update exist.
	/// </summary>
	protected void initPlace() {
		logWrn("EVRONIAPokerPlaceMy::initPlace");

		m_pokerPlace = m_model as VELDETOPokerPlaceMy;
		if (m_pokerPlace == null) { logWrn("initPlace m_pokerPlace undefined", "orange"); return; }

        if (m_prob != null) { m_prob.text = ""; }
        if (m_probPlayers != null) { m_probPlayers.text = ""; }
        if (m_probTime != null) { m_probTime.text = ""; }

        m_combination.text = "";
		m_action.text = "";
		m_gameBalance.text = "";

		m_poker = m_pokerPlace.m_poker;

		Dictionary<string, int> backHandLineFixedIndexes = new Dictionary<string, int>() { {"m_straight", 1} };
		// The hand view is created only once, so a repeated initPlace reuses the existing one and
		// only resets its flags.
		if(m_hand == null)
		{
            m_hand = EVRONIACardHandLine.hand(m_pokerPlace.hand(), (EVRONIAGame) m_game, this, "Hand", backHandLineFixedIndexes);
        }
        m_hand.m_straight = true;
        m_hand.m_allowsUserInteraction = true;
		// Making the hand's container the first sibling draws it beneath its later siblings in the
		// UI hierarchy.
		m_hand.transform.parent.SetAsFirstSibling();
		// When the seat already holds cards, for example on joining a hand in progress, they are
		// marked disclosed and moved into the hand, so they show face up at once.
		if (m_pokerPlace.m_cards.Length > 0) {
			VELDETOCardSet cardSet = m_pokerPlace.m_hand.cardsUse(m_pokerPlace.m_cards);
			foreach(VELDETOCard card in cardSet.cards()) { card.m_view.disclosed = true; }
			m_hand.transform.parent.gameObject.SetActive(true);
			cardSet.move(m_pokerPlace.m_hand);
		}

		// The stack is created once; chipSum with no argument then shows the seat's current bet
		// divided by 100.
		if (m_chips == null) { m_chips = EVRONIAPokerChipStack.stackPlace(this, m_poker); }
		m_chips.bringToFront();
		chipSum();

		EVRONIAGame game = (EVRONIAGame) m_game;
		// Each initPlace makes a new tip copy. If the game has a "Tips" child, the copy is moved
		// there and its scale is reset to one, because SetParent keeps the world transform and
		// would otherwise change the local scale.
		GameObject tipInstance = m_tip.instantiate();
		m_tipClone = tipInstance.GetComponent<EVRONIAPokerTip>();
		m_tipClone.create();
		Transform tipPlace = game.transform.Find("Tips");
		if (tipPlace) {
			m_tipClone.transform.SetParent(tipPlace);
			m_tipClone.transform.localScale = Vector3.one;
		}


		if (m_trick == null) { m_trick = EVRONIACardTrick.trick(m_pokerPlace.trick(), (EVRONIAGame) m_game, this, "Trash", false); }

		// The turn timer is hidden unless it is this seat's turn.
		if (m_timerTurn != null && m_timerTurn.transform.parent != null) {
			if (! m_pokerPlace.isTurn()) { m_timerTurn.transform.parent.gameObject.SetActive(false); }
		}

		// The button object is found among the parents and moved under the game's "Button"
		// transform only the first time. After that it is only shown or hidden, depending on
		// whether the seat has the button.
		if (m_button == null) {
			m_button = findInParent<EVRONIAObject>("Button");

			Transform buttonsPlace = game.transform.Find("Button");
			m_button.transform.SetParent(buttonsPlace);
		}
		if (m_pokerPlace.hasButton()) { m_button.show(); } else { m_button.hide(); }


		EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_FOLD).text = localizable("poker.poker_tgl_fold");
		EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_RAISE).text = localizable("poker.poker_tgl_raise");

		// AddListener adds without replacing, so each call of initPlace adds one more listener;
		// onStart is the only caller here.
		EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_FOLD).onValueChanged.AddListener(onToggleFold);
		EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_RAISE).onValueChanged.AddListener(onToggleRaise);

		EVRONIAPoker.toggleAutoRebuy().onValueChanged.AddListener(onAutoRebuy);

		// Removed again in clean, so the slider stops driving this seat after it leaves or is
		// destroyed.
		eventSign(EVRONIAPokerRoll.eventRollChange, onRollChange);

		// The wait timer is built once from the prefab. It and the break image start visible only
		// when the seat is OutGame, which is the waiting state that inWait and outWait switch.
		if (placeTimerWaitPrefab != null && m_timerWait == null) {
			GameObject timerWaitGo = Instantiate(placeTimerWaitPrefab);
			// Passing false keeps the prefab's local layout values under the new parent.
			timerWaitGo.transform.SetParent(placeTimerWaitPlace, false);
			m_timerWait = timerWaitGo.GetComponent<EVRONIAGamePlaceTimer>();

			m_initialWaitTime = 300000;

			m_timerWait.setTime(m_initialWaitTime);

			m_timerWait.gameObject.SetActive(m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame);
			m_break.gameObject.SetActive(m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame);
		}

		themeSet();
		m_backActive.gameObject.SetActive(false);
		m_backCenterActive.gameObject.SetActive(false);

		// The action label is restored from the current seat state, so a seat entering mid-hand
		// shows all-in, fold or waiting at once.
		if (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn) {
			setAction("poker.poker_action_allin");
		}
		else if (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold) {
			setAction("poker.poker_action_fold");
		}
		else if (pokerPlace().placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
			setAction("poker.poker_action_in_wait");
		}

		balanceSet();
		setCombination();

		eventSign("/event/poker/theme_change", onTheme);
        eventSign(LGAPoker.eventProbabilityChange, onProbChange);
        eventSign(LGAPoker.eventProbabilityClear, onProbClear);
    }

    /// <summary>
    /// Runs once per frame for the life of the component. The chord needs LeftCtrl and LeftAlt held
    /// while Y goes down this frame; the flip happens on Y release, so holding Y cannot toggle
    /// again. Switching on shows a placeholder until probability data arrives; switching off clears
    /// all three labels.
    /// </summary>
    IEnumerator CheckForKeyPress()
    {
        while (true)
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.Y) && Input.GetKeyDown(KeyCode.Y))
            {
                m_keyDown = true;
            }

            if (m_keyDown && Input.GetKeyUp(KeyCode.Y))
            {
                m_isProb = !m_isProb;
                m_keyDown = false;

                if (m_isProb)
                {
                    m_prob.text = "wait %";
                }
                else
                {
                    probClear();
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Event data is a dictionary with "prob", "players" and "time", and it is applied whatever
    /// m_isProb is. The colour compares prob × players / 2 with 50: with 4 players, prob 30 gives
    /// 60, which is green; 25 gives 50, which is white; 20 gives 40, which is red. The label itself
    /// shows the raw prob value.
    /// </summary>
    protected void onProbChange(LGEvent e)
    {
        Dictionary<string, object> data = e.m_data as Dictionary<string, object>;
        if (m_prob != null)
        {
            float pot = (float)Convert.ToDouble(data["prob"]) * Convert.ToInt32(data["players"]) / 2;
            pot.ToString("F1");
            m_prob.text = Convert.ToString(data["prob"]) + "%";

            if (pot > 50.5f)
            {
                m_prob.color = Color.green;
            }
            else if (pot >= 49.5f)
            {
                m_prob.color = Color.white;
            }
            else
            {
                m_prob.color = Color.red;
            }
        }
        if (m_probTime != null)
        {
            m_probTime.text = Convert.ToString(data["time"]) + " sec";
        }
        if (m_probPlayers != null)
        {
            m_probPlayers.text = Convert.ToString(data["players"]) + " players";
        }
    }

    protected void onProbClear(LGEvent e)
    {
        probClear();
    }

    protected void probClear()
    {
        if (m_prob != null) { m_prob.text = ""; }
        if (m_probTime != null) { m_probTime.text = ""; }
        if (m_probPlayers != null) { m_probPlayers.text = ""; }
    }

    private void onTheme(LGEvent e) {
		themeSet();
	}

    public bool isProb()
    {
        return m_isProb;
    }

    /// <summary>
    /// Applies the current theme palette. The "Back" and "BackCenter" children and their Image
    /// components are optional and are skipped when absent.
    /// </summary>
    public void themeSet() {
		m_backCenterActive.color = VELDETOPokerColor.themeColorLight();
		m_backActive.color = VELDETOPokerColor.themeColorSated();
		m_backWin.color = VELDETOPokerColor.themeColorSated();
		m_backAfterWin.color = VELDETOPokerColor.themeColorSated();

		Transform back = transform.Find("Back");
		if (back != null) {
			Image backImage = back.GetComponent<Image>();
			if (backImage != null) {
				backImage.color = VELDETOPokerColor.themeColorDim();
			}
		}
		Transform backCenter = transform.Find("BackCenter");
		if (backCenter != null) {
			Image backCenterImage = backCenter.GetComponent<Image>();
			if (backCenterImage != null) {
				backCenterImage.color = VELDETOPokerColor.themeColorDiscolor();
			}
		}
	}
	/// <summary>
	/// Acts only when the toggle is switched on and the seat model's action bitmask includes
	/// SetCoins. It then requests a rebuy at once and hides the buttons, so no other turn can be
	/// sent with it.
	/// </summary>
	protected void onAutoRebuy(bool value) { if (value) { if ((m_pokerPlace.action() & VELDETOPoker.LGPokerActions.LGPokerActionSetCoins) > 0) { m_pokerPlace.turnSetCoins(); disableAllButtons(); } } }
	protected void onMaxLimit(bool value) {}
	/// <summary>
	/// clean(true) also removes the roll listener, empties the seat view, cancels pending Invoke
	/// calls and hides the object.
	/// </summary>
	protected override sealed void onDestroy() {
		clean(true);

		eventUnsign("/event/poker/theme_change", onTheme);

        StopCoroutine(CheckForKeyPress());
    }

	///////////////////////////////////////////////////
	public ILGMPokerPlace pokerPlace() { return m_pokerPlace; }
	public EVRONIACardHand hand() { return m_hand; }
	public EVRONIACardHand handOpen() { return m_hand;}
	public EVRONIAObject button() { return m_button; }
	public int callValue() { return m_call; }
	public int minBet() { return m_minBet; }
	public int maxBet() { return m_maxBet; }
	public int minRaise() { return m_minRaise; }
	public int maxRaise() { return m_maxRaise; }
	public long oldBalance() { return m_oldBalance; }
	public void autoturnerSet(VELDETOPokerAutoturner at) { m_autoturner = at; }
	///////////////////////////////////////////////////
	private void onRollChange(LGEvent e) {
		int value = (int) e.m_data;
		if (m_isBet) {
			m_curBet = value;
			EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_RAISE).text = "BET (" + LGCommon.moneyFormattedPokerShort(m_curBet / 100) + ")";
		}
		if (m_isRaise) {
			m_curRaise = value;
			EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_RAISE).text = "RAISE (" + LGCommon.moneyFormattedPokerShort(m_curRaise / 100) + ")";
		}
	}
	/// <summary>
	/// Win backgrounds are cleared in Shop state and whenever the seat is not the winner. The hand
	/// is hidden for seats with no part in the hand (None, NoGame or OutGame).
	/// </summary>
	public void updateState() {
		if (m_poker == null) { return; }

		if ((m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNone)
			||
			(m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNoGame)
		) {
			emptyState();
		}
		else if (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop) {
			m_backAfterWin.gameObject.SetActive(false);
			m_backWin.gameObject.SetActive(false);
		}

		if (m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin) {
			m_backAfterWin.gameObject.SetActive(false);
			m_backWin.gameObject.SetActive(false);
		}

		if ((m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone)
			||
			(m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame)
			||
			(m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
		) {
			m_hand.transform.parent.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// The action label is kept for an OutGame seat so that its waiting message stays visible after
	/// the table empties.
	/// </summary>
	protected void emptyState() {
		if (m_timerTurn != null && m_timerTurn.transform.parent != null) {
			m_timerTurn.transform.parent.gameObject.SetActive(false);
		}

		m_combination.text = "";
		if (m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) { m_action.text = ""; }

		if (m_hand != null) { m_hand.clean(); }

		m_backAfterWin.gameObject.SetActive(false);
		m_backWin.gameObject.SetActive(false);
	}
	/// <summary>
	/// The balance is written even for an empty seat, but it is only visible while the seat is
	/// occupied.
	/// </summary>
	public void balanceSet() {
		if (m_pokerPlace != null) {
			m_gameBalance.text = LGCommon.moneyFormatted3(m_pokerPlace.m_gameBalance);
			m_gameBalance.gameObject.SetActive(m_pokerPlace.isOccupy());
		}
	}
	///////////////////////////////////////////////////
	public void onPokerGameNoGame() {
		emptyState();
		disableAllButtons();
	}
	public void onPokerGameBegin() {
		updateState();
		balanceSet();
		disableAllButtons();
	}
	/// <summary>
	/// In round 1 the previous hand's labels and cards are cleared. The hand is shown only for a
	/// seat taking part that has cards. Buttons are hidden except for folded or waiting seats,
	/// which keep the ones already shown. The toggles appear 0.4 s later through Invoke.
	/// </summary>
	public void onPokerGameShop() {
		if (m_poker == null) { return; }

		if (m_poker.m_round == 1) {
			m_combination.text = "";
			if (m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) { m_action.text = ""; }

			if (m_hand != null) { m_hand.clean(); }
		}

		if (
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone)
			&&
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame)
			&&
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
		) {
			if ((m_hand != null) && (m_pokerPlace.cards().Length > 0)) { m_hand.transform.parent.gameObject.SetActive(true); }
		}

		m_backAfterWin.gameObject.SetActive(false);
		m_backWin.gameObject.SetActive(false);

		balanceSet();

		if (
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold)
			&&
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
			) {
			disableAllButtons();
		}

		togglesShowWithDelay(0.4f);
	}
	/// <summary>
	/// Buttons follow the same Fold and OutGame exception as in onPokerGameShop; the pre-selection
	/// toggles are always removed at the end of a hand.
	/// </summary>
	public void onPokerGameFinish() {
		updateState();

		if (m_pokerPlace == null) { return; }

		if (
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold)
			&&
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
			) {
			disableAllButtons();
		}

		togglesHide();
	}
	public void thereIsNoMoneyForNewGame() {
	}
	/// <summary>
	/// Updates the balance and the chip stack before the label, so all three show the blind just
	/// posted.
	/// </summary>
	public void smallBlind() {
		if (m_pokerPlace == null) { return; }

		balanceSet();
		chipSum();
		setAction("poker.poker_action_sb");
		tipShow("poker.poker_tip_sb", 2.2f);
	}
	public void bigBlind() {
		if (m_pokerPlace == null) { return; }

		chipSum();
		// Passes the seat's current bet to the autoturner's static big-blind handler before the
		// label changes.
		VELDETOPokerAutoturner.gTurnWithBigBlind(m_pokerPlace.bet());
		setAction("poker.poker_action_bb");
		tipShow("poker.poker_tip_bb", 2.2f);
	}
	/// <summary>
	/// Clears m_running, records the fold on the model and hides the buttons. It then removes table
	/// labels and highlights and shades this seat's cards without highlight, so the folded hand is
	/// visibly out.
	/// </summary>
	public void fold() {
		if (m_pokerPlace == null) { return; }

		m_running = false;

		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionFold);
		balanceSet();
		disableAllButtons();

		m_poker.m_poker.cleanTableLabels();
		m_poker.m_poker.cleanTableHighlights();

		VELDETOCardSet cardSetShadowed = m_pokerPlace.hand().cardsUse();
		m_hand.cardsPropertyShadowed(cardSetShadowed, true, false);
		m_hand.cardsPropertyHighlighted(cardSetShadowed, false, false);
		
		setAction("poker.poker_action_fold");
		turnOfferShow(false);
		tipShow("poker.poker_tip_fold", 2.2f);
		LGApplication.app().sounds().playPokerFold();
	}
	/// <summary>
	/// togglesShow(true) switches all pre-selections off before showing them, because a check
	/// changes which pre-selections make sense.
	/// </summary>
	public void check() {
		if (m_pokerPlace == null) { return; }

		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionCheck);
		balanceSet();
		disableAllButtons();
		setAction("poker.poker_action_check");
		turnOfferShow(false);
		tipShow("poker.poker_tip_check", 2.2f);
		togglesShow(true);
		LGApplication.app().sounds().playPokerCheck();
	}
	public void bet(int bet) {
		if (m_pokerPlace == null) { return; }

		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionBet);
		balanceSet();
		chipSum();
		disableAllButtons();

		// The amount is shown in hundredths with integer division: 1250 is formatted as 12.
		string moneyFormattedPokerShort = LGCommon.moneyFormattedPokerShort(bet / 100);

		setAction("poker.poker_action_bet", "white", moneyFormattedPokerShort);
		turnOfferShow(false);
		tipShow("poker.poker_tip_bet", moneyFormattedPokerShort, 2.2f);
		togglesShow(true);
		LGApplication.app().sounds().playPokerBet();
	}
	public void call(int bet) {
		if (m_pokerPlace == null) { return; }

		// A zero amount means the caller left it to the seat: it becomes the current bet minus the
		// previous one, for example 400 − 100 = 300, shown as 3.
		if (bet == 0) { bet = (int) (m_pokerPlace.bet() - m_pokerPlace.betPrev()); }
		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionCall);
		balanceSet();
		chipSum();
		disableAllButtons();

		string moneyFormattedPokerShort = LGCommon.moneyFormattedPokerShort(bet / 100);

		setAction("poker.poker_action_call", "white", moneyFormattedPokerShort);
		turnOfferShow(false);
		tipShow("poker.poker_tip_call", moneyFormattedPokerShort, 2.2f);
		togglesShow(true);
		LGApplication.app().sounds().playPokerBet();
	}
	public void raise(int bet) {
		if (m_pokerPlace == null) { return; }

		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionRaise);
		balanceSet();
		chipSum();
		disableAllButtons();

		string moneyFormattedPokerShort = LGCommon.moneyFormattedPokerShort(bet / 100);

		setAction("poker.poker_action_raise", "white", moneyFormattedPokerShort);
		turnOfferShow(false);
		tipShow("poker.poker_tip_raise", moneyFormattedPokerShort, 2.2f);
		togglesShow(true);
		LGApplication.app().sounds().playPokerBet();
	}
	/// <summary>
	/// Unlike bet, call and raise, all-in hides the toggles instead of showing them, since the seat
	/// has nothing left to pre-select.
	/// </summary>
	public void allin(int bet) {
		if (m_pokerPlace == null) { return; }

		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionAllIn);
		balanceSet();
		chipSum();
		disableAllButtons();
		setAction("poker.poker_action_allin");
		turnOfferShow(false);
		tipShow("poker.poker_tip_allin", 2.2f);
		togglesHide();
		LGApplication.app().sounds().playPokerBet();
	}
	public void setCoins() {
		if (m_pokerPlace == null) { return; }

		// The model's action is recorded only outside Shop state; the balance is refreshed and the
		// buttons hidden either way.
		if (m_poker.m_state != VELDETOPoker.LGPokerState.LGPokerStateShop) { m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionSetCoins); }
		balanceSet();
		disableAllButtons();
	}
	public void resetCoins() {
		if (m_pokerPlace == null) { return; }

		if (m_poker.m_state != VELDETOPoker.LGPokerState.LGPokerStateShop) { m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionResetCoins); }
		balanceSet();
		tipShow("poker.poker_tip_reset_coins", 2.2f);
		disableAllButtons();
	}
	/// <summary>
	/// Order: record the action, mark the seat Miss, move the hand's cards to the trick, and then
	/// updateState hides the hand. After that the labels are set and the wait timer starts.
	/// </summary>
	public void inWait() {
		if (m_pokerPlace == null) { return; }

		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionInWait);
		m_pokerPlace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
		handToTrick();

		updateState();

		balanceSet();
		disableAllButtons();

		setAction("poker.poker_action_in_wait");
		tipShow("poker.poker_tip_in_wait", 4);
		m_combination.text = "";

		m_timerWait.gameObject.SetActive(true);
		m_break.gameObject.SetActive(true);

		// A spent or unset remaining wait is refilled to the full duration. The visible timer
		// continues from the remaining wait.
		if (m_pokerPlace.m_currentWaitTime <= 0) {
			m_pokerPlace.m_currentWaitTime = m_initialWaitTime;
		}

		// The timer's total is always the full wait, while its current value is the remaining wait
		// kept on the model, for example 120000 left of 300000.
		m_timerWait.setTime(m_initialWaitTime);
		m_timerWait.setCurrentTime(m_pokerPlace.m_currentWaitTime);
		m_timerWait.start();
	}
	public EVRONIAGamePlaceTimer timerWait() { return m_timerWait; }
	public Image breakImage() { return m_break; }
	/// <summary>
	/// Reverses inWait: marks the seat Light, sets the labels, and hides and stops the wait timer
	/// along with the break image.
	/// </summary>
	public void outWait() {
		m_pokerPlace.actionSet(VELDETOPoker.LGPokerActions.LGPokerActionOutWait);
		m_pokerPlace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;

		updateState();
		balanceSet();
		disableAllButtons();
		setAction("poker.poker_action_out_wait");
		tipShow("poker.poker_tip_out_wait", 4);

		m_timerWait.gameObject.SetActive(false);
		m_break.gameObject.SetActive(false);
		m_timerWait.stop();
	}
	/// <summary>
	/// In Shop or Replace state, isShow switches the turn timer, the active backgrounds and
	/// (inversely) the action label together; hiding also stops the timer. In any other state all
	/// of these are forced off whatever isShow is.
	/// </summary>
	public void turnOfferShow(bool isShow = true) {
        logMsg("<color='red'>my turnOfferShow\"</color>");
		if (m_poker == null) { return; }

		if ((m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop)
			||
			(m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateReplace)
		) {
			if (m_timerTurn != null && m_timerTurn.transform.parent != null) {
				m_timerTurn.transform.parent.gameObject.SetActive(isShow);
				if (! isShow) { m_timerTurn.stop(); }
			}

			m_action.gameObject.SetActive(! isShow);

			m_backActive.gameObject.SetActive(isShow);
			m_backCenterActive.gameObject.SetActive(isShow);
		}
		else {
			m_backActive.gameObject.SetActive(false);
			m_backCenterActive.gameObject.SetActive(false);

			m_timerTurn.stop();
			m_timerTurn.transform.parent.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Toggles are numbered from 1 to TOGGLES_COUNT. Setting isOn to false can fire their
	/// listeners, and autoDeselect is then called once more explicitly to clear any pre-selected
	/// move.
	/// </summary>
	public void togglesHide() {
		for (int i = 1; i <= EVRONIAPoker.TOGGLES_COUNT; i++) {
			EVRONIAPoker.toggle(i).isOn = false;
		}
		EVRONIAPoker.toggles().SetActive(false);

        if (m_autoturner != null)
        {
            m_autoturner.autoDeselect();
        }
    }
	/// <summary>
	/// Invoke cannot pass arguments, so the flag is stored in m_togglesOff for togglesShowDelayed.
	/// The string has to match that method's name, and CancelInvoke in clean drops a pending call.
	/// </summary>
	public void togglesShowWithDelay(float delay = 0.5f, bool toggleOff = false) {
		m_togglesOff = toggleOff;
		Invoke("togglesShowDelayed", delay);
	}
	private bool m_togglesOff;
	private void togglesShowDelayed() { togglesShow(m_togglesOff); }
	/// <summary>
	/// Only a seat in Game state whose turn it is not gets toggles. Four layouts follow from the
	/// betting state: calling the big blind in round 1, no bet yet, seat behind the top bet, and
	/// seat level with it. Whenever a toggle's label changes meaning, it is first switched off and
	/// the autoturner is deselected, so an old pre-selection is not carried out under a new
	/// meaning.
	/// </summary>
	public void togglesShow(bool toggleOff = false) {
		if (m_pokerPlace == null) { return; }
		if (m_pokerPlace.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame) { return; }
		if (m_pokerPlace.isTurn()) { return; }

		if (toggleOff) { for (int i = 1; i <= EVRONIAPoker.TOGGLES_COUNT; i++) { EVRONIAPoker.toggle(i).isOn = false; } }
		for (int i = 1; i <= EVRONIAPoker.TOGGLES_COUNT; i++) { EVRONIAPoker.toggle(i).gameObject.SetActive(true); }

		if (m_poker == null) { return; }
		if (m_poker.m_convention == null) { return; }

		EVRONIAPoker.togglesSpacingSet(15.0f);

		VELDETOPokerConvention conv = (VELDETOPokerConvention) m_poker.m_convention;
		EVRONIAPoker.toggles().SetActive(true);
		if (m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame) {
			// Example with ante 2 and chip price 100: in round 1, while the seat has bet under 200
			// and nobody has bet over 200, the toggles offer "call BB / fold" and "call", and
			// check-call is hidden.
			if ((m_poker.m_round == 1) && (m_pokerPlace.bet() < (conv.m_ante * conv.m_chipPrice)) && (m_poker.betMax() <= (conv.m_ante * conv.m_chipPrice))) {
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_FOLD).text = localizable("poker.poker_tgl_call_bb"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).onValueChanged.AddListener(onToggleCAllBBFold);
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text = localizable("poker.poker_tgl_call"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.AddListener(onToggleCAll);
				EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).gameObject.SetActive(false);

				EVRONIAPoker.togglesSpacingSet(50.0f);
			}
			else if ((m_poker.betMax() == 0)) {
				if (EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_FOLD).text != localizable("poker.poker_tgl_check_fold")) {
					if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn) { m_autoturner.autoDeselect(); }
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn = false;
				}
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_FOLD).text = localizable("poker.poker_tgl_check_fold"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).onValueChanged.AddListener(onToggleCheckFold);

				if (EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text != localizable("poker.poker_tgl_check")) {
					if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn) { m_autoturner.autoDeselect(); }
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn = false;
				}
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text = localizable("poker.poker_tgl_check"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.AddListener(onToggleCheck);

				if (EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_CALL).text != localizable("poker.poker_tgl_check_call")) {
					if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).isOn) { m_autoturner.autoDeselect(); }
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).isOn = false;
				}
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_CALL).text = localizable("poker.poker_tgl_check_call"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).onValueChanged.AddListener(onToggleCheckCall);

				EVRONIAPoker.togglesSpacingSet(15.0f);
			}
			else if ((m_pokerPlace.bet() < m_poker.betMax())) {
				string bet = LGCommon.moneyFormattedPokerShort((m_poker.betMax() - m_pokerPlace.bet()) / 100);
				if (EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_FOLD).text != localizable("poker.poker_tgl_call") + " " + bet + " / " + localizable("poker.poker_tgl_fold")) {
					if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn && EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_FOLD).text == localizable("poker.poker_tgl_call_bb")) {
						EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_FOLD).isOn = true;
						m_autoturner.autoFold();
					}
					else {
						if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn) { m_autoturner.autoDeselect(); }
					}
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn = false;
				}
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_FOLD).text = localizable("poker.poker_tgl_call") + " " + bet + " / " + localizable("poker.poker_tgl_fold"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).onValueChanged.AddListener(onToggleCallFold);

				if ((EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK_CALL).text == localizable("poker.poker_tgl_check_call"))
					&&
					(EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).isOn)) {
					
					EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text = localizable("poker.poker_tgl_call");
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn = true;
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).isOn = false;
					m_autoturner.autoCheckCallSelect();
				}

				if (EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text != localizable("poker.poker_tgl_call")) {
					if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn) { m_autoturner.autoDeselect(); }
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn = false;
				}
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text = localizable("poker.poker_tgl_call"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.AddListener(onToggleCAll);
				EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).gameObject.SetActive(false);

				EVRONIAPoker.togglesSpacingSet(50.0f);
			}
			else {
				if (EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text != localizable("poker.poker_tgl_call")) {
					if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn) { m_autoturner.autoDeselect(); }
					EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn = false;
				}
				EVRONIAPoker.toggleText(EVRONIAPoker.TOGGLE_CHECK).text = localizable("poker.poker_tgl_call"); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.RemoveAllListeners(); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).onValueChanged.AddListener(onToggleCAll);
				EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).gameObject.SetActive(false); EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).gameObject.SetActive(false);

				EVRONIAPoker.togglesSpacingSet(180.0f);
			}
		}
	}

	///////////////////////////////////////////////////
	private void onToggleFold(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_FOLD).isOn) { m_autoturner.autoFoldSelect(); } else { m_autoturner.autoDeselect(); }
		EventSystem.current.SetSelectedGameObject(null);
	}
	private void onToggleCAllBBFold(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn) { m_autoturner.autoCallBBFoldSelect(); } else { m_autoturner.autoDeselect(); }
	  	EventSystem.current.SetSelectedGameObject(null);
    }
	private void onToggleCallFold(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn) { m_autoturner.autoCallFoldSelect();} else { m_autoturner.autoDeselect(); }
	  	EventSystem.current.SetSelectedGameObject(null);
    }
	private void onToggleCheckFold(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_FOLD).isOn) { m_autoturner.autoCheckFoldSelect(); } else { m_autoturner.autoDeselect(); }
	}
	private void onToggleCheck(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn) { m_autoturner.autoCheckSelect(); } else { m_autoturner.autoDeselect(); }
	  	EventSystem.current.SetSelectedGameObject(null);
    }
	private void onToggleCAll(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK).isOn) { m_autoturner.autoCheckCallSelect(); } else { m_autoturner.autoDeselect(); }
	}
	private void onToggleCheckCall(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_CHECK_CALL).isOn) { m_autoturner.autoCheckCallSelect(); } else { m_autoturner.autoDeselect(); }
	  	EventSystem.current.SetSelectedGameObject(null);
    }
	private void onToggleRaise(bool value) {
		if (m_autoturner == null) { return; }
		if (EVRONIAPoker.toggle(EVRONIAPoker.TOGGLE_RAISE).isOn) { m_autoturner.autoRaiseAnySelect(); } else { m_autoturner.autoDeselect(); }
	  	EventSystem.current.SetSelectedGameObject(null);
    }

	public void tipShow(string refTip, string param, float duration = 2.2f) {
	}
	public void tipShow(string refTip, float duration = 2.2f) {
	}
	/// <summary>
	/// Hides the copy made in initPlace, so it needs initPlace to have run.
	/// </summary>
	public void tipHide() {
		m_tipClone.tipHide(null);
	}
	/// <summary>
	/// Recognises only "red", "orange" and "gray"; any other colour name gives white. A null param
	/// shows the localised text alone.
	/// </summary>
	public void setAction(string refAction, string color = "white", string param = null) {
		m_action.text = (param != null) ? localizable(refAction) + " " + param : localizable(refAction);

		if (color == "red") { m_action.color = Color.red; }
		else if (color == "orange") { m_action.color = new Color(1.0f, 0.6f, 0); }
		else if (color == "gray") { m_action.color = new Color(0.6f, 0.6f, 0.6f); }
		else { m_action.color = Color.white; }
	}
	/// <summary>
	/// Any combination not listed leaves the previous text in place. The text is white only for the
	/// winner at Finish, otherwise grey. At Finish the action label is cleared for seats still
	/// playing normally. For the winner the combination name moves into the action label and the
	/// combination label is cleared.
	/// </summary>
	public void setCombination() {
		VELDETOPoker.LGPokerCombinations combination = m_pokerPlace.combination();
		if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationRoyalFlush) { m_combination.text = localizable("poker.poker_combination_royal_flush"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationStraightFlush) { m_combination.text = localizable("poker.poker_combination_straight_flush"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFourOfAKind) { m_combination.text = localizable("poker.poker_combination_four_of_a_kind"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFullHouse) { m_combination.text = localizable("poker.poker_combination_full_house"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFlush) { m_combination.text = localizable("poker.poker_combination_flush"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationStraight) { m_combination.text = localizable("poker.poker_combination_straight"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationThreeOfAKind) { m_combination.text = localizable("poker.poker_combination_three_of_a_kind"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationTwoPairs) { m_combination.text = localizable("poker.poker_combination_two_pairs"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationOnePair) { m_combination.text = localizable("poker.poker_combination_one_pair"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationThreeHigh) { m_combination.text = localizable("poker.poker_combination_three_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFourHigh) { m_combination.text = localizable("poker.poker_combination_four_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationFiveHigh) { m_combination.text = localizable("poker.poker_combination_five_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationSixHigh) { m_combination.text = localizable("poker.poker_combination_six_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationSevenHigh) { m_combination.text = localizable("poker.poker_combination_seven_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationEightHigh) { m_combination.text = localizable("poker.poker_combination_eight_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationNineHigh) { m_combination.text = localizable("poker.poker_combination_nine_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationTenHigh) { m_combination.text = localizable("poker.poker_combination_ten_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationJackHigh) { m_combination.text = localizable("poker.poker_combination_jack_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationQueenHigh) { m_combination.text = localizable("poker.poker_combination_queen_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationKingHigh) { m_combination.text = localizable("poker.poker_combination_king_high"); }
		else if (combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationAceHigh) { m_combination.text = localizable("poker.poker_combination_ace_high"); }

		if ((m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) && (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)) { m_combination.color = Color.white; }
		else { m_combination.color = new Color(0.6f, 0.6f, 0.6f); }

		if ((m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish)
			&&
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold)
			&&
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn)
			&&
			(m_pokerPlace.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
		) {
			m_action.text = "";
		}

		if (m_pokerPlace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin) {
			m_action.text = m_combination.text;
			m_combination.text = "";
		}
	}
	/// <summary>
	/// Moves the cards returned by cardsUse from the seat's hand to its trick, at model level.
	/// </summary>
	public void handToTrick() { m_pokerPlace.m_hand.cardsUse().move(m_pokerPlace.m_hand, m_pokerPlace.m_trick); }
	/// <summary>
	/// Returns without effect for an unoccupied seat, a NoGame or OutGame seat, or one with no
	/// cards. Each card moves from the deck into the hand, with the deal sound offset by 0, 0.2,
	/// 0.4 s and so on; the combination label is updated afterwards.
	/// </summary>
	public void getCardsFromDeck() {
		if (m_pokerPlace == null) { return; }

		if (! m_pokerPlace.isOccupy()) { return; }
		if (	(m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame)
			||	(m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
			)
		{
			return;
		}

		if (m_pokerPlace.m_cards.Length == 0) { return; }

		VELDETOCardHand cardHand = m_pokerPlace.m_hand;
		VELDETOCardSet cardSet = VELDETOCardSet.set(m_pokerPlace.m_cards);

		float delay = 0.0f;
		foreach(VELDETOCard card in cardSet.cards()) {
			card.move(m_poker.m_deck, cardHand);
			LGApplication.app().sounds().playPokerCard(delay, 1.0f);
			delay += 0.2f;
		}
		cardHand.m_view.cardsPropertyDisclosed(null, false, false);

		setCombination();
	}
	public void openCards() {
		if (m_poker == null) { return; }

		if (! m_pokerPlace.isOccupy()) { return; }
		if (m_poker.m_state != VELDETOPoker.LGPokerState.LGPokerStateFinish) { return; }
		if (m_pokerPlace.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold) { return; }
		if (
			(m_pokerPlace.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
			&&
			(m_pokerPlace.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn)
			&&
			(m_pokerPlace.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)
		) {
			return;
		}

		int length = m_pokerPlace.m_cards.Length;
		if (length == 0) { return; }
	}
	///////////////////////////////////////////////////
	private void onButtonFold() { m_pokerPlace.turnFold(); disableAllButtons(); }
	private void onButtonCheck() { m_pokerPlace.turnCheck(); disableAllButtons(); }
	private void onButtonCall() { m_pokerPlace.turnCall(); disableAllButtons(); }
	private void onButtonRaise() { m_pokerPlace.turnRaise(m_curRaise); disableAllButtons(); }
	private void onButtonBet() { m_pokerPlace.turnBet(m_curBet); disableAllButtons(); }
	private void onButtonAllin() { m_pokerPlace.turnAllIn(); disableAllButtons(); }
	private void onButtonSetCoins() { m_pokerPlace.turnSetCoins(); disableAllButtons(); }
	private void onButtonResetCoins() { m_pokerPlace.turnResetCoins(); disableAllButtons(); }
	private void onButtonInWait() { m_pokerPlace.turnInWait(); disableAllButtons(); }
	private void onButtonOutWait() { m_pokerPlace.turnOutWait(); disableAllButtons(); }
	/// <summary>
	/// Buttons run from 1 to BUTTONS_COUNT, plus the two extra slots 21 and 22 and the slider.
	/// Clearing m_isBet and m_isRaise makes later slider events do nothing until a ranged offer is
	/// enabled again.
	/// </summary>
	public void disableAllButtons() {
		for (int i = 1; i <= EVRONIAPoker.BUTTONS_COUNT; i++) { EVRONIAPoker.button(i).gameObject.SetActive(false); }
		EVRONIAPoker.button21().gameObject.SetActive(false);
		EVRONIAPoker.button22().gameObject.SetActive(false);
		EVRONIAPoker.roll().setActive(false);
		m_isBet = false;
		m_isRaise = false;
	}
	public void enableFoldButton() {
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_FOLD).gameObject.SetActive(true);
		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_FOLD).text = "FOLD";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_FOLD).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_FOLD).onClick.AddListener(onButtonFold);
	}
	public void enableFoldButton2() {
		EVRONIAPoker.button21().gameObject.SetActive(true);
		EVRONIAPoker.buttonText21().text = "FOLD";
		EVRONIAPoker.button21().onClick.RemoveAllListeners(); EVRONIAPoker.button21().onClick.AddListener(onButtonFold);
	}
	public void enableCheckButton() {
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_CHECK).gameObject.SetActive(true);
		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_CHECK).text = "CHECK";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_CHECK).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_CHECK).onClick.AddListener(onButtonCheck);
	}
	/// <summary>
	/// A fixed bet: min, max and current are all the given amount, the slider is hidden and m_isBet
	/// stays false.
	/// </summary>
	public void enableBetButtonWithBet(int bet) {
		m_minBet = bet;
		m_maxBet = bet;
		m_curBet = bet;
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).gameObject.SetActive(true);
		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_RAISE).text = "BET (" + LGCommon.moneyFormattedPokerShort(bet / 100) + ")";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.AddListener(onButtonBet);
		EVRONIAPoker.roll().setActive(false);
	}
	/// <summary>
	/// A minimum at or above the maximum falls back to a fixed bet of maxBet. Otherwise the slider
	/// spans the range with chipPrice × ante / 2 as its third argument, for example 100 × 2 / 2 =
	/// 100, and starts at the minimum.
	/// </summary>
	public void enableBetButtonWithMinBetWithMaxBet(int minBet, int maxBet) {
		if (minBet >= maxBet) {
			enableBetButtonWithBet(maxBet);
			return;
		}

		m_minBet = minBet;
		m_maxBet = maxBet;
		m_curBet = minBet;
		m_isBet = true;

		VELDETOPokerConvention conv = (VELDETOPokerConvention) m_model.m_game.m_convention;
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).gameObject.SetActive(true);
		EVRONIAPoker.roll().adjust(minBet, maxBet, conv.m_chipPrice * conv.m_ante / 2);
		EVRONIAPoker.roll().setActive(true);

		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_RAISE).text = "BET (" + LGCommon.moneyFormattedPokerShort(m_curBet / 100) + ")";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.AddListener(onButtonBet);
	}
	/// <summary>
	/// Stores the amount for callValue; the click itself sends turnCall with no amount.
	/// </summary>
	public void enableCallButtonWithCall(int call) {
		m_call = call;
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_CALL).gameObject.SetActive(true);
		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_CALL).text = "CALL (" + LGCommon.moneyFormattedPokerShort(call / 100) + ")";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_CALL).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_CALL).onClick.AddListener(onButtonCall);
	}
	public void enableRaiseButtonWithRaise(int raise) {
		m_minRaise = raise;
		m_maxRaise = raise;
		m_curRaise = raise;
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).gameObject.SetActive(true);
		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_RAISE).text = "RAISE (" + LGCommon.moneyFormattedPokerShort(raise / 100) + ")";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.AddListener(onButtonRaise);
		EVRONIAPoker.roll().setActive(false);
	}
	/// <summary>
	/// Mirrors the ranged bet: when the minimum is at or above the maximum it becomes a fixed raise
	/// of maxRaise; otherwise the slider is set up and m_curRaise starts at the minimum.
	/// </summary>
	public void enableRaiseButtonWithMinRaiseWithMaxRaise(int minRaise, int maxRaise) {
		logMsg("enableRaiseButtonWithMinRaiseWithMaxRaise + minRaise=" + minRaise.ToString() + " maxRaise=" + maxRaise.ToString(), "green");

		if (minRaise >= maxRaise) {
			enableRaiseButtonWithRaise(maxRaise);
			return;
		}

		m_minRaise = minRaise;
		m_maxRaise = maxRaise;
		m_curRaise = minRaise;
		m_isRaise = true;

		VELDETOPokerConvention conv = (VELDETOPokerConvention) m_model.m_game.m_convention;
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).gameObject.SetActive(true);
		EVRONIAPoker.roll().adjust(minRaise, maxRaise, conv.m_chipPrice * conv.m_ante / 2);
		EVRONIAPoker.roll().setActive(true);

		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_RAISE).text = "RAISE (" + LGCommon.moneyFormattedPokerShort(m_curRaise / 100) + ")";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_RAISE).onClick.AddListener(onButtonRaise);
	}
	public void enableAllInButton() {
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_ALL_IN).gameObject.SetActive(true);
		EVRONIAPoker.buttonText(EVRONIAPoker.BUTTON_ALL_IN).text = "All-IN";
		EVRONIAPoker.button(EVRONIAPoker.BUTTON_ALL_IN).onClick.RemoveAllListeners(); EVRONIAPoker.button(EVRONIAPoker.BUTTON_ALL_IN).onClick.AddListener(onButtonAllin);
	}
	public void enableAllInButton2() {
		EVRONIAPoker.button22().gameObject.SetActive(true);
		EVRONIAPoker.buttonText22().text = "All-IN";
		EVRONIAPoker.button22().onClick.RemoveAllListeners(); EVRONIAPoker.button22().onClick.AddListener(onButtonAllin);
	}
	/// <summary>
	/// Slots 21 and 22 are each shared by several buttons: 21 by fold-2, rebuy and reset-coins, and
	/// 22 by all-in-2, in-wait and out-wait. The last one enabled sets the text and replaces the
	/// click listener.
	/// </summary>
	public void enableSetCoinsButton() {
		EVRONIAPoker.button21().gameObject.SetActive(true);
		EVRONIAPoker.buttonText21().text = localizable("poker.poker_rebuy");
		EVRONIAPoker.button21().onClick.RemoveAllListeners(); EVRONIAPoker.button21().onClick.AddListener(onButtonSetCoins);
	}
	public void enableResetCoinsButton() {
		EVRONIAPoker.button21().gameObject.SetActive(true);
		EVRONIAPoker.buttonText21().text = "reset_coins";
		EVRONIAPoker.button21().onClick.RemoveAllListeners(); EVRONIAPoker.button21().onClick.AddListener(onButtonResetCoins);
	}
	public void enableInWaitButton() {
		EVRONIAPoker.button22().gameObject.SetActive(true);
		EVRONIAPoker.buttonText22().text = localizable("poker.poker_in_wait");
		EVRONIAPoker.button22().onClick.RemoveAllListeners(); EVRONIAPoker.button22().onClick.AddListener(onButtonInWait);
	}
	public void enableOutWaitButton() {
		EVRONIAPoker.button22().gameObject.SetActive(true);
		EVRONIAPoker.buttonText22().text = localizable("poker.poker_out_wait");
		EVRONIAPoker.button22().onClick.RemoveAllListeners(); EVRONIAPoker.button22().onClick.AddListener(onButtonOutWait);
	}
	public void switchToAutoButtonsPanel() {}
	public void switchToMainButtonsPanel() {}
	public void setCoinsAnimated(long balance) {}

	public void moveChipsFromFieldToHandInAmount(long chips) {
	}
	///////////////////////////////////////////////////
	protected override sealed void onEnterAsCreator() {}
	protected override sealed void onLeaveAsCreator() {}
	protected override sealed void onEnterAsWaiter() {}
	protected override sealed void onLeaveAsWaiter() { clean(); }
	/// <summary>
	/// Entering as player or watcher shows the seat and restores the waiting label for an OutGame
	/// seat.
	/// </summary>
	protected override sealed void onEnterAsPlayer() {
		show();

		if (pokerPlace().placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
			setAction("poker.poker_action_in_wait");
		}
	}
	protected override sealed void onLeaveAsPlayer() { clean(); }
	protected override sealed void onEnterAsWatcher() {
		show();

		if (pokerPlace().placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
			setAction("poker.poker_action_in_wait");
		}
	}
	protected override sealed void onLeaveAsWatcher() { clean(); }
	/// <summary>
	/// Removes the slider listener, empties the seat view and cancels pending Invoke calls (delayed
	/// toggles and balance). It hides the object unless hiding is false.
	/// </summary>
	private void clean(bool hiding = true) {
		eventUnsign(EVRONIAPokerRoll.eventRollChange, onRollChange);

		emptyState();
		CancelInvoke();
		if (hiding) { hide(); }
	}

	///////////////////////////////////////////////////
	public void cleanChips() {
	}
	/// <summary>
	/// -1 marks "no amount given", in which case the seat's current bet divided by 100 is used.
	/// </summary>
	public void chipSum(long sum = -1) {
		if (sum == -1) { sum = m_pokerPlace.bet() / 100; }
		m_chips.chipSum(sum);
	}
	public void betFly(float delay = 0.0f, bool useSound = false) {
		if (m_poker == null) { return; }

		Transform fieldChips = EVRONIAPokerChipStorage.current.m_fieldChips;
		float step = 10.0f;
		// Spreads the chips by seat id: with 6 seats and step 10, id 2 gives (6−2)·10 − 8·10/2 =
		// 0, id 0 gives 20, and id 5 gives −30.
		float offsetX = (m_poker.placeCount() - m_pokerPlace.m_id) * step - (m_poker.placeCount() + 2) * step / 2.0f;
		Vector3 position = new Vector3(fieldChips.localPosition.x + offsetX, fieldChips.localPosition.y, fieldChips.localPosition.z);
		m_chips.fly(fieldChips.parent, position, delay, 0.5f, true, useSound);
	}
	public void drawBeforeWin() {
		tipHide();
		setCombination();
	}
	/// <summary>
	/// Highlights the cards found by bc() and shows the winnings from winCalc, scaled back by 100.
	/// The big-win sound needs the win to cover the seat's total bet and also chipCount ×
	/// chipPrice; covering only the total bet gives the small sound; a smaller win plays nothing.
	/// </summary>
	public void drawWin() {
		VELDETOCardSet cs = m_pokerPlace.m_hand.cardsAnyFind(m_pokerPlace.bc());
		m_hand.cardsPropertyShadowed(cs, false, true);
		m_hand.cardsPropertyHighlighted(cs, true, true);
		
		m_backAfterWin.gameObject.SetActive(false);
		m_backWin.gameObject.SetActive(true);

		long winCalc = this.winCalc();
		m_gameBalance.text = "+" + LGCommon.moneyFormatted3(winCalc * 100);

		if ((m_pokerPlace.m_win >= m_pokerPlace.m_betAll)
			&&
			(m_pokerPlace.m_win >= (m_pokerPlace.m_poker.m_convention.m_chipCount * m_pokerPlace.m_poker.m_convention.m_chipPrice))
		) {
			LGApplication.app().sounds().playPokerWinBig();
		}
		else if (m_pokerPlace.m_win >= m_pokerPlace.m_betAll)
        {
			LGApplication.app().sounds().playPokerWinSmall();
        }
	}
	public void drawAfterWin() {
		m_hand.cardsPropertyShadowed(false);
		m_hand.cardsPropertyHighlighted(false);

		m_backAfterWin.gameObject.SetActive(true);
		m_backWin.gameObject.SetActive(false);
	}
	/// <summary>
	/// A win that covers the seat's total bet lights m_backWin for a single winner, or
	/// m_backAfterWin when there are several. The chip x offset is (index+1)·80 − winners·50 − 30,
	/// so with 2 winners index 0 sits at −50 and index 1 at 30.
	/// </summary>
	public void drawWinEnd(int index, int winners = 1) {
		if (m_pokerPlace.m_win >= m_pokerPlace.m_betAll) {
			m_backAfterWin.gameObject.SetActive(winners > 1);

			m_backWin.gameObject.SetActive((winners == 1));
		}
		else {
			m_backAfterWin.gameObject.SetActive(false);
			m_backWin.gameObject.SetActive(false);
		}

		long winCalc = this.winCalc();

		Transform fieldChips = EVRONIAPokerChipStorage.current.m_fieldChips;
		EVRONIAPokerChipStack chips = EVRONIAPokerChipStack.stack(winCalc, m_poker, false, fieldChips.parent, fieldChips);
		chips.transform.localPosition = new Vector3(fieldChips.localPosition.x + (index + 1) * 80 - (winners * 50) - 30.0f, fieldChips.localPosition.y, fieldChips.localPosition.z);

		Vector3 winnerGainPosition = m_gameBalance.transform.position;
		// The balance label's world position is converted into the chip parent's local space,
		// because fly takes local coordinates under that parent.
		Vector3 localChipsPosition = fieldChips.parent.InverseTransformPoint(winnerGainPosition);

		chips.fly(fieldChips.parent, localChipsPosition, 0.2f, 0.5f, false, true);

		// The balance label is restored 0.75 s later, after the 0.2 s delay and 0.5 s flight,
		// replacing the "+win" text set in drawWin.
		Invoke("balanceSet", 0.75f);
	}
	/// <summary>
	/// The fee applies only when the win exceeds the seat's total bet. Example: win 1000, betAll
	/// 200, fee 5 gives (100000 − 1000) / 95 = 1042 with long division. That is then divided by 100
	/// to give 10. A win of at most betAll is only divided by 100.
	/// </summary>
	protected long winCalc() {
		long win = m_pokerPlace.m_win;

		int fee = 0;
		if (m_pokerPlace.m_win > m_pokerPlace.m_betAll) {
			fee = m_poker.m_adapterHelper.gameFee();
			win = (m_pokerPlace.m_win * 100 - m_pokerPlace.m_betAll * fee) / (100 - fee);
		}
		// win / 100 is already integer division on a long, so FloorToInt gets a whole number and
		// keeps it as it is.
		win = Mathf.FloorToInt(win / 100);

		return win;
	}
}
}
