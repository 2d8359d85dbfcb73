/*
 * Unity view controller for a card game that sits on a VELDETOPref model. It builds the round
 * field, line field, prikup, deck and trash views when the local user enters as waiter, player or
 * watcher, and tears them down on destroy. Card clicks and swipes are routed by where the card
 * lies (line field, own hand or elsewhere) and by the model's state (Snos or Game) to calls on the
 * user's own place or on the place from getPassPlace. The model side calls the public show and
 * close methods to open or remove modal windows built from the serialized prefabs. m_pref must be
 * set through onSetModel before any enter callback, because every view builder reads its fields.
 */
namespace SELSALIO.Game.Pref {
    using System.Collections.Generic;

    using SELSALIO.Common;
    using SELSALIO.Game.Common;
    using SELSALIO.Game.Common.Card;
    using SELSALIO.Game.Common.Context;
    using SELSALIO.Game.Common.Modal;
    using SELSALIO.Game.Common.Place;
    using SELSALIO.Game.Common.Result;
    using SELSALIO.Game.Pref.Convention;
    using SELSALIO.Game.Pref.Place;
    using SELSALIO.Game.Pref.Modal;
    using UnityEngine;
    using UnityEngine.UI;

    public class EVRONIAPref : EVRONIAGame, ILGVPref {
        /// <summary>
        /// Bid window prefab used by showBidWindowForPlaceFromMinBidWithMisere; each prefab field
        /// down to m_modalPrefReturnSnosPrefab is passed to modalCreate by one method below.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_modalPrefBidPrefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefOrderPrefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefMisereSelectPrefab;
        /// <summary>
        /// Three whist-or-pass layouts; showWhistOrPassWindowForPlaceWithVariants picks one by how
        /// many variants it receives.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_modalPrefWhistOrPass1Prefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefWhistOrPass2Prefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefWhistOrPass3Prefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefOpenOrClosePrefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefSelfGameRequestPrefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefSelfGamePrefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefWaitSelfGamePrefab;
        [SerializeField]
        protected EVRONIAObject m_modalPrefPulyaPrefab;
        /// <summary>
        /// Opened from onClick or onSwipe once two cards lie in the line field during Snos, but
        /// only when the auto toggle is off.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_modalPrefReturnSnosPrefab;
        /// <summary>
        /// Instantiated once per enter under the "PulyaButtonPlace" transform; its click handler is
        /// pulyaCreate.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_buttonPulyaPrefab;

        /// <summary>
        /// When on, the two cards in the line field are sent automatically after a one second delay
        /// instead of asking through the ReturnSnos window; onAuto reads it without a null check.
        /// </summary>
        [SerializeField]
        public Toggle m_auto;
        /// <summary>
        /// Panel that onFrame shows only while the model is in the Snos state; the enter and leave
        /// callbacks for player and watcher hide it.
        /// </summary>
        [SerializeField]
        public GameObject m_autoGO;
        [SerializeField]
        public Text m_autoYes;
        [SerializeField]
        public Text m_autoNo;
        [SerializeField]
        public Text m_autoA;

        /// <summary>
        /// Created lazily by pulyaCreate and cleared on model change and destroy, so the next click
        /// builds a fresh window for the current model.
        /// </summary>
        [System.NonSerialized]
        public EVRONIAPrefPulya m_pulya;

        /// <summary>
        /// The model cast to VELDETOPref; it stays null if the model is of another type.
        /// </summary>
        [System.NonSerialized]
        public VELDETOPref m_pref;
        /// <summary>
        /// These five views are created by the enter callbacks and owned here; onDestroy destroys
        /// each one.
        /// </summary>
        [System.NonSerialized]
        public EVRONIACardField m_roundField;
        [System.NonSerialized]
        public EVRONIACardField m_lineField;
        [System.NonSerialized]
        public EVRONIACardField m_prikup;
        [System.NonSerialized]
        public EVRONIACardDeck m_deck;
        [System.NonSerialized]
        public EVRONIACardTrash m_trash;

        protected override void onSetModel(VELDETOGame model) {
            base.onSetModel(model);
            m_pref = m_model as VELDETOPref;
            // Drops the window built for the previous model so pulyaCreate rebuilds it against the
            // new one.
            m_pulya = null;
        }

        protected override void onCreate()
        {
            base.onCreate();
        }

        protected override void onDestroy() {
            // Each view is destroyed and its field set to null, so a later destroy or rebuild does
            // not touch it again.
            if (m_roundField != null) {
                m_roundField.destroy();
                m_roundField = null;
            }
            if (m_lineField != null) {
                m_lineField.destroy();
                m_lineField = null;
            }
            if (m_prikup != null) {
                m_prikup.destroy();
                m_prikup = null;
            }
            if (m_deck != null) {
                m_deck.destroy();
                m_deck = null;
            }
            if (m_trash != null) {
                m_trash.destroy();
                m_trash = null;
            }
            m_pulya = null;
            base.onDestroy();
        }

        protected override void onOptionChange() {
            // Refreshes every place view; the local user's place is handled as EVRONIAPrefPlaceMy
            // and every other place as EVRONIAPrefPlace.
            foreach (var i in m_places.Values) {
                if (i.isMyPlace ()) {
                    (i as EVRONIAPrefPlaceMy).updatePref ();
                } else {
                    (i as EVRONIAPrefPlace).updatePref ();
                }
            }
        }

        protected override void onContext(VELDETOGameContext context)
        {
            base.onContext(context);
        }

        /// <summary>
        /// Called when seating order changes; the old round field is destroyed first so only one
        /// round field view exists per model field.
        /// </summary>
        protected sealed override void onPlaceOrder(Dictionary<int, int> order) {
            if (m_roundField != null) {
                m_roundField.destroy();
                m_roundField = null;
            }
            m_roundField = EVRONIACardFieldRound.field (m_pref.m_roundField, this, "RoundField");
        }

		/// <summary>
		/// Creator entry and leave need no view setup here.
		/// </summary>
		protected sealed override void onEnterAsCreator() {}
		protected sealed override void onLeaveAsCreator() {}
        /// <summary>
        /// Waiters get the full table and the pulya button, but unlike player and watcher entry the
        /// auto panel is not hidden here.
        /// </summary>
        protected sealed override void onEnterAsWaiter() {
            m_roundField = EVRONIACardFieldRound.field (m_pref.m_roundField, this, "RoundField");
            m_lineField = EVRONIACardField.field (m_pref.m_lineField, this, "LineField");
            m_prikup = EVRONIACardField.field (m_pref.m_prikup, this, "Prikup");
            m_deck = EVRONIACardDeck.deck (m_pref.m_deck, this, "Deck");
            m_trash = EVRONIACardTrash.trash (m_pref.m_trash, this, "Trash", true);
            pulyaButtonCreate ();
        }
        protected sealed override void onLeaveAsWaiter() {}
        protected sealed override void onEnterAsPlayer() {
            m_roundField = EVRONIACardFieldRound.field (m_pref.m_roundField, this, "RoundField");
            m_lineField = EVRONIACardField.field (m_pref.m_lineField, this, "LineField");
            m_prikup = EVRONIACardField.field (m_pref.m_prikup, this, "Prikup");
            m_deck = EVRONIACardDeck.deck (m_pref.m_deck, this, "Deck");
            m_trash = EVRONIACardTrash.trash (m_pref.m_trash, this, "Trash", true);
            pulyaButtonCreate ();
            m_autoGO.gameObject.SetActive (false);
        }
        /// <summary>
        /// Leaving only hides the auto panel; the card views stay until onDestroy.
        /// </summary>
        protected sealed override void onLeaveAsPlayer() {
            m_autoGO.gameObject.SetActive (false);
        }
        protected sealed override void onEnterAsWatcher() {
            m_roundField = EVRONIACardFieldRound.field (m_pref.m_roundField, this, "RoundField");
            m_lineField = EVRONIACardField.field (m_pref.m_lineField, this, "LineField");
            m_prikup = EVRONIACardField.field (m_pref.m_prikup, this, "Prikup");
            m_deck = EVRONIACardDeck.deck (m_pref.m_deck, this, "Deck");
            m_trash = EVRONIACardTrash.trash (m_pref.m_trash, this, "Trash", true);
            pulyaButtonCreate ();
            m_autoGO.gameObject.SetActive (false);
        }
        protected sealed override void onLeaveAsWatcher() {
            m_autoGO.gameObject.SetActive (false);
        }

        /// <summary>
        /// Runs onFrame every frame, so the auto panel tracks the model state without any event.
        /// </summary>
        void Update() {
            onFrame ();
        }
        /// <summary>
        /// Leaves the panel as it is when the model is not a VELDETOPref or there is no local
        /// VELDETOPrefPlaceMy; otherwise it is visible only during Snos.
        /// </summary>
        protected void onFrame() {
            VELDETOPref pref = m_model as VELDETOPref;
            if (pref == null) {
                return;
            }
            var placeMy = m_model.placeMy () as VELDETOPrefPlaceMy;
            if (placeMy == null) {
                return;
            }
            m_autoGO.gameObject.SetActive (pref.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos);
        }

        protected override void onGameBegin(bool begin)
        {
            // Only the begin notification refreshes an already opened pulya window; the false call
            // does nothing.
            if (!begin) {
                return;
            }
			if (m_pulya != null) {
				m_pulya.updatePulya ();
			}
        }

        protected override void onRoundBegin(bool begin)
        {
        }

        /// <summary>
        /// Refreshes the pulya window after each round so its scores include the result just
        /// played.
        /// </summary>
        protected override void onRoundEnd(VELDETOGameRoundResult result) {
			if (m_pulya != null) {
				m_pulya.updatePulya ();
			}
        }

        protected override void onGameEnd(VELDETOGameResult result)
        {
        }

        protected void pulyaButtonCreate() {
            // Without a window there is nothing to attach to, so neither the button nor the auto
            // labels are set up.
            if (m_window == null) {
                return;
            }
            RectTransform place = find<RectTransform>("PulyaButtonPlace");
            if (place != null) {
                GameObject button = m_buttonPulyaPrefab.instantiate ();

                button.transform.SetParent (place, false);
                // Each call adds a fresh button with its own listener; it is not removed on leave.
                button.GetComponent<Button> ().onClick.AddListener(pulyaCreate);
            }
            if (m_autoYes != null) {
                m_autoYes.text = localizable ("pref.game.info_auto_yes");
            }
            if (m_autoNo != null) {
                m_autoNo.text = localizable ("pref.game.info_auto_no");
            }
            if (m_autoA != null) {
                m_autoA.text = localizable ("pref.game.info_auto");
            }
            // Syncs the yes/no labels to the toggle's current value right after they get their
            // texts.
            onAuto ();
        }
        /// <summary>
        /// Shows exactly one of the yes/no labels to match the toggle; it should be called again
        /// whenever the toggle changes.
        /// </summary>
        public void onAuto() {
            if (m_autoYes != null) {
                m_autoYes.gameObject.SetActive (m_auto.isOn);
            }
            if (m_autoNo != null) {
                m_autoNo.gameObject.SetActive (!m_auto.isOn);
            }
        }

        /// <summary>
        /// Direction codes 1 to 4 are handled; any other value just falls through to the base
        /// handler. For example, direction 2 on a hand card during Snos moves it to the line field,
        /// while during Game it plays the card as the user's hit.
        /// </summary>
        public override bool onSwipe(EVRONIAGameObject obj, int direction) {
            logMsg ("<color=green><b>EVRONIAPref::onSwipe</b></color> " + direction);
            VELDETOPref pref = m_model as VELDETOPref;
            VELDETOPrefPlaceMy placeMy = m_model.placeMy () as VELDETOPrefPlaceMy;
            VELDETOPref.LGPrefState state = pref.m_state;
            EVRONIACard card = obj as EVRONIACard;
            switch (direction) {
            case 2:
                // A card counts as in the hand when its location id is the hand's id or the hand
                // holds a card whose id equals that location id.
                if (card.m_model.location ().m_id == placeMy.hand ().m_id || placeMy.hand ().cardFind (card.m_model.location ().m_id) != null) {
                    if (pref.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos) {
                        placeMy.snestiOneCardWithDelay (card.m_model, 0.01f);
                        // Once two cards occupy the line field without gaps, the choice goes
                        // either to the automatic send or to the confirmation window.
                        if (pref.m_lineField.cardCountNoGap () >= 2) {
                            if ((m_auto != null) && m_auto.isOn) {
                                // cardsUseCount(2) supplies the two line-field cards; the one
                                // second delay lets the second card's move finish first.
                                placeMy.turnSnestiTwoCardsWithDelay (pref.m_lineField.cardsUseCount (2), 1.0f);
                            } else {
                                EVRONIAPrefVote modal = modalCreate (m_modalPrefReturnSnosPrefab, this, true) as EVRONIAPrefVote;
                                modal.m_data = placeMy;
                                modal.updateWindowDataWithReturnSnosVariants ();
                                // The countdown is the place's total time capped at 60, so 90
                                // gives 60 and 45 gives 45.
                                modal.showModal (0.01f, placeMy.totalTime () > 60 ? 60 : placeMy.totalTime ());
                            }
                        }
                    } else if (state == VELDETOPref.LGPrefState.LGPrefStateGame) {
                        placeMy.turnHitCardWithDelay (card.m_model, 0.01f);
                    }
                }
                break;
            case 1:
                // Direction 1 on a line-field card during Snos pulls it back to the hand; on any
                // other card it plays through the pass place, but only in landscape and during
                // Game.
                if (card.m_model.location ().m_id == pref.m_lineField.m_id || pref.m_lineField.cardFind (card.m_model.location ().m_id) != null) {
                    if (state == VELDETOPref.LGPrefState.LGPrefStateSnos) {
                        placeMy.revertOneCardWithDelay (card.m_model, 0.01f);
                    }
                } else {
                    if (LGApplication.app ().isLandscape ()) {
                        if (state == VELDETOPref.LGPrefState.LGPrefStateGame) {
                            // getPassPlace may return null, in which case the swipe plays nothing.
                            ILGMPrefPlace place = m_pref.getPassPlace ();
                            if (place != null) {
                                place.turnHitCardWithDelay (card.m_model, 0.01f);
                            }
                        }
                    }
                }
                break;
            case 4:
                // Directions 4 and 3 act the same: in portrait during Game the card is played
                // through the pass place.
                if (LGApplication.app ().isPortrait ()) {
                    if (state == VELDETOPref.LGPrefState.LGPrefStateGame) {
                        ILGMPrefPlace place = m_pref.getPassPlace ();
                        if (place != null) {
                            place.turnHitCardWithDelay (card.m_model, 0.01f);
                        }
                    }
                }
                break;
            case 3:
                if (LGApplication.app ().isPortrait ()) {
                    if (state == VELDETOPref.LGPrefState.LGPrefStateGame) {
                        ILGMPrefPlace place = m_pref.getPassPlace ();
                        if (place != null) {
                            place.turnHitCardWithDelay (card.m_model, 0.01f);
                        }
                    }
                }
                break;
            }
            // The base handler always runs after the game-specific handling and its result is
            // returned.
            return base.onSwipe (obj, direction);
        }

        /// <summary>
        /// Checks where the card lies in a fixed order: line field first, then own hand, then
        /// anywhere else. The same click can therefore revert, send or play a card depending on
        /// location and state.
        /// </summary>
        public override bool onClick(EVRONIAGameObject obj)
        {
            VELDETOPref pref = m_model as VELDETOPref;
            VELDETOPrefPlaceMy placeMy = m_model.placeMy () as VELDETOPrefPlaceMy;
            VELDETOPref.LGPrefState state = pref.m_state;
            EVRONIACard card = obj as EVRONIACard;

            logMsg ("<color=red><b>EVRONIAPref::onClick</b></color> " + card.m_model.m_id);
            // With no local VELDETOPrefPlaceMy, only the base handler runs.
            if (placeMy == null) {
                return base.onClick(obj);
            }
            logMsg ("card.m_model.location ().m_id == placeMy.hand ().m_id " + (card.m_model.location ().m_id == placeMy.hand ().m_id));
            logMsg ("placeMy.hand ().cardFind (card.m_model.location ().m_id) != null " + (placeMy.hand ().cardFind (card.m_model.location ().m_id) != null));
            if (card.m_model.location ().m_id == pref.m_lineField.m_id || pref.m_lineField.cardFind (card.m_model.location ().m_id) != null) {
                logMsg ("<color=red><b>revertOneCardWithDelay</b></color>");
                if (state == VELDETOPref.LGPrefState.LGPrefStateSnos) {
                    placeMy.revertOneCardWithDelay (card.m_model, 0.01f);
                }
            } else if (card.m_model.location ().m_id == placeMy.hand ().m_id || placeMy.hand ().cardFind (card.m_model.location ().m_id) != null) {
                if (pref.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos) {
                    logMsg ("<color=red><b>Snos</b></color>");
                    placeMy.snestiOneCardWithDelay (card.m_model, 0.01f);
                    if (pref.m_lineField.cardCountNoGap() >= 2) {
                        if ((m_auto != null) && m_auto.isOn) {
                            placeMy.turnSnestiTwoCardsWithDelay(pref.m_lineField.cardsUseCount(2), 1.0f);
                        } else {
                            EVRONIAPrefVote modal = modalCreate (m_modalPrefReturnSnosPrefab, this, true) as EVRONIAPrefVote;
                            modal.m_data = placeMy;
                            modal.updateWindowDataWithReturnSnosVariants ();
                            modal.showModal (0.01f, placeMy.totalTime () > 60 ? 60 : placeMy.totalTime ());
                        }
                    }
                } else if (state == VELDETOPref.LGPrefState.LGPrefStateGame) {
                    logMsg ("<color=red><b>turnHitCardWithDelay</b></color>");
                    placeMy.turnHitCardWithDelay (card.m_model, 0.01f);
                }
            } else {
                // A card outside the line field and hand is played through the pass place during
                // Game, and unlike swipes this does not depend on screen orientation.
                if (state == VELDETOPref.LGPrefState.LGPrefStateGame) {
                    logMsg ("<color=red><b>turnHitCardWithDelay</b></color>");
                    ILGMPrefPlace place = m_pref.getPassPlace ();
                    if (place != null) {
                        place.turnHitCardWithDelay (card.m_model, 0.01f);
                    }
                }
			}
            return base.onClick(obj);
        }

        protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
        {
            // Bid, vote and self-game request windows are destroyed before the result window is
            // built, so none of them stays open over it.
            modalDestroy (typeof(EVRONIAPrefBid));
            modalDestroy (typeof(EVRONIAPrefVote));
            modalDestroy (typeof(EVRONIAPrefSelfGameRequest));
            EVRONIAGameModal modal = base.modalRoundEnd(result);
            if (modal != null)
            {
                // Shown after 1.5 seconds with a 10 second countdown.
                modal.showModal(1.5f, 10.0f);
            }
            return modal;
        }

        protected override EVRONIAGameModal modalGameEnd(VELDETOGameResult result)
        {
            modalDestroy (typeof(EVRONIAPrefBid));
            modalDestroy (typeof(EVRONIAPrefVote));
            modalDestroy (typeof(EVRONIAPrefSelfGameRequest));
            EVRONIAGameModal modal = base.modalGameEnd(result);
            if (modal != null)
            {
                // When a round result window is still present, every other modal except the game
                // result is hidden before it shows.
                if (modalFind("EVRONIAGameRoundResult") != null)
                {
                    modalHideAll(modal.className());
                }
                modal.showModal(0.01f, 10.0f);
            }
            return modal;
        }

        protected override EVRONIAGameModal modalGameMenu()
        {
            // Returns the base menu cast to EVRONIAGameMenu; if that cast fails the result is
            // null.
            return base.modalGameMenu() as EVRONIAGameMenu;
        }

        private void pulyaCreate() {
            logMsg ("<color=green><b>EVRONIAPref::pulyaCreate</b></color>");
            // firstUpdatePulya runs once when the window is created; updatePulya then runs on
            // every open so the data is current.
            if (m_pulya == null) {
                m_pulya = modalCreate(m_modalPrefPulyaPrefab, this, true) as EVRONIAPrefPulya;
                m_pulya.m_data = this;
                m_pulya.firstUpdatePulya();
            }
            m_pulya.updatePulya ();
            m_pulya.showModal(0.01f);
        }

        /// <summary>
        /// Opens the bid window for the local place, starting from minBid and with the misere value
        /// passed on to the window.
        /// </summary>
        public void showBidWindowForPlaceFromMinBidWithMisere(VELDETOPrefPlaceMy place, VELDETOPref.LGPrefOrder minBid, int misere)
        {
            logMsg ("<color=green><b>EVRONIAPref::showBidWindowForPlaceFromMinBidWithMisere</b></color>");

            EVRONIAPrefBid modal = modalCreate(m_modalPrefBidPrefab, this, true) as EVRONIAPrefBid;
            modal.m_data = place;
            modal.updateWindowDataWithMinBidWithMisere(minBid, misere);
            // Same 60 second cap on the place's total time as every other window here.
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }

        /// <summary>
        /// Uses the order prefab but the same EVRONIAPrefBid window type as the bid.
        /// </summary>
        public void showOrderWindowForPlaceFromMinOrder(VELDETOPrefPlaceMy place, VELDETOPref.LGPrefOrder minOrder)
        {
            logMsg ("<color=green><b>EVRONIAPref::showOrderWindowForPlaceFromMinOrder</b></color>");

            EVRONIAPrefBid modal = modalCreate(m_modalPrefOrderPrefab, this, true) as EVRONIAPrefBid;
            modal.m_data = place;
            modal.updateWindowDataWithMinOrder(minOrder);
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
		}

        /// <summary>
        /// The variants list is handed to the window as it is; the misere select prefab decides how
        /// they are shown.
        /// </summary>
        public void showMisereSelectWindowForPlaceWithVariants(VELDETOPrefPlaceMy place, List<string> variants)
        {
            logMsg ("<color=green><b>EVRONIAPref::showMisereSelectWindowForPlaceWithVariants</b></color>");

            EVRONIAPrefVote modal = modalCreate(m_modalPrefMisereSelectPrefab, this, true) as EVRONIAPrefVote;
            modal.m_data = place;
            modal.updateWindowDataWithMisereSelectVariants(variants);
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }

        public void showWhistOrPassWindowForPlaceWithVariants(VELDETOPrefPlaceMy place, List<string> variants)
        {
            logMsg ("<color=green><b>EVRONIAPref::showWhistOrPassWindowForPlaceWithVariants</b></color>");
            EVRONIAPrefVote modal = null;
            // One variant uses the first layout only when the convention has m_stalingrad set; two
            // and three variants use their own layouts, and any other case opens no window.
            if (variants.Count == 1 && (m_pref.m_convention as VELDETOPrefConvention).m_stalingrad) {
                modal = modalCreate (m_modalPrefWhistOrPass1Prefab, this, true) as EVRONIAPrefVote;
            } else if (variants.Count == 2) {
                modal = modalCreate (m_modalPrefWhistOrPass2Prefab, this, true) as EVRONIAPrefVote;
            } else if (variants.Count == 3) {
                modal = modalCreate (m_modalPrefWhistOrPass3Prefab, this, true) as EVRONIAPrefVote;
            }
            // When no layout matched, the place gets no window and no timer.
            if (modal != null) {
                modal.m_data = place;
                modal.updateWindowDataWithWhistOrPassVariants (variants);
                modal.showModal (0.01f, place.totalTime () > 60 ? 60 : place.totalTime ());
            }
        }

        public void showOpenOrCloseWindowForPlaceWithVariants(VELDETOPrefPlaceMy place, List<string> variants)
        {
            logMsg ("<color=green><b>EVRONIAPref::showOpenOrCloseWindowForPlaceWithVariants</b></color>");
            EVRONIAPrefVote modal = modalCreate(m_modalPrefOpenOrClosePrefab, this, true) as EVRONIAPrefVote;
            modal.m_data = place;
            modal.updateWindowDataWithOpenOrCloseVariants(variants);
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }

        /// <summary>
        /// The red button opens a self-game request bound to the place's model, with that model's
        /// total time capped at 60.
        /// </summary>
        public override void onButtonRedTouch(ILGVGamePlaceMy place) {
            logMsg ("<color=green><b>EVRONIAPref::onButtonRedTouch</b></color>");
            EVRONIAPrefSelfGameRequest modal = modalCreate(m_modalPrefSelfGameRequestPrefab, this, true) as EVRONIAPrefSelfGameRequest;
            modal.m_data = (place as EVRONIAPrefPlaceMy).m_model;
            modal.updateWindowDataWithSelfGameVariants();
            modal.showModal(0.01f, place.m_model.totalTime() > 60 ? 60 : place.m_model.totalTime());
        }

        /// <summary>
        /// Shows another player's self-game offer, given as offerPlace and variant, to the local
        /// place.
        /// </summary>
        public void showSelfGameWindowForPlaceFromPlaceWithVariant(VELDETOPrefPlaceMy place, VELDETOPrefPlace offerPlace, int variant)
        {
            logMsg ("<color=green><b>EVRONIAPref::showSelfGameWindowForPlaceFromPlaceWithVariant</b></color>");
            EVRONIAPrefVote modal = modalCreate(m_modalPrefSelfGamePrefab, this, true) as EVRONIAPrefVote;
            modal.m_data = place;
            modal.updateWindowDataWithSelfGameFromPlaceWithVariant(offerPlace, variant);
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }

        /// <summary>
        /// Closes the window by destroying modals of the EVRONIAPrefVote type, the same type used
        /// by the vote, whist, misere, open-or-close and ReturnSnos windows.
        /// </summary>
        public void closeSelfGameWindowForPlaceDueToReluctancePlace(VELDETOPrefPlaceMy place, VELDETOPrefPlace reluctancePlace)
        {
            logMsg ("<color=green><b>EVRONIAPref::closeSelfGameWindowForPlaceDueToReluctancePlace</b></color>");
            modalDestroy(typeof(EVRONIAPrefVote));
        }

        /// <summary>
        /// Shown to the player who asked, while the others answer the self-game offer for the given
        /// variant.
        /// </summary>
        public void showWaitForAnswerForSelfGameWindowForPlaceWithVariant(VELDETOPrefPlaceMy place, int variant)
        {
            logMsg ("<color=green><b>EVRONIAPref::showWaitForAnswerForSelfGameWindowForPlaceWithVariant</b></color>");
            EVRONIAPrefVote modal = modalCreate(m_modalPrefWaitSelfGamePrefab, this, true) as EVRONIAPrefVote;
            modal.m_data = place;
            modal.updateWindowDataWaitWithSelfGameVariant(variant);
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }

        /// <summary>
        /// Removes the waiting window through the same EVRONIAPrefVote type destroy as
        /// closeSelfGameWindowForPlaceDueToReluctancePlace.
        /// </summary>
        public void closeWaitForAnswerForSelfGameWindowForPlaceDueToReluctancePlace(VELDETOPrefPlaceMy place, VELDETOPrefPlace reluctancePlace)
        {
            logMsg ("<color=green><b>EVRONIAPref::closeWaitForAnswerForSelfGameWindowForPlaceDueToReluctancePlace</b></color>");
            modalDestroy(typeof(EVRONIAPrefVote));
        }
    }
}
