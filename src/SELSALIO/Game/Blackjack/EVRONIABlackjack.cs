/*
 * Runs the Blackjack table view: when a player or watcher enters, it finds its child UI
 * components, binds each to the shared model, builds the deck, trash and dealer-hand views, and
 * subscribes to model events. State changes drive the animated flow. At the bet state the dealer
 * hand is cleared, and at the game state cards move from the deck to the places and then to the
 * dealer. At the finish state the dealer's cards are revealed, each hand's win is shown in turn,
 * and a balance refresh is sent. Timed steps are chained through Unity's Invoke by method name, so
 * renaming any of those methods without updating the strings stops the chain. Leaving as player,
 * watcher or waiter tears everything down through onDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Blackjack
{ 
    public class EVRONIABlackjack : EVRONIAGame, ILGVBlackjack
    {
        /// <summary>
        /// Set from m_model in onEnter; every event handler and timed step reads state, deck and
        /// dealer cards through it, so all of them depend on onEnter having run first.
        /// </summary>
        protected VELDETOBlackjack m_blackjack;

        // Timer ( as Bet Timer/Round Timer/Extended Time )
        protected EVRONIABlackjackTimer m_timer;

        // All UI/Input Buttons for this game
        protected EVRONIABlackjackButtons m_buttons;

        // Current Account Balance
        protected EVRONIABlackjackBalance m_balance;

        /// <summary>
        /// Its starting value is restored from the stored "blackjack_sound_on" file in onEnter.
        /// </summary>
        protected Toggle m_toggleSound;

        /// <summary>
        /// These three views are created in onEnter only while null, so a second entry reuses them
        /// instead of building new ones.
        /// </summary>
        [HideInInspector] public SELSALIO.Game.Common.Card.EVRONIACardDeck m_deck;
        [HideInInspector] public SELSALIO.Game.Common.Card.EVRONIACardTrash m_trash;
        [HideInInspector] public SELSALIO.Game.Common.Card.EVRONIACardHandLine m_handDealer;

        /// <summary>
        /// Lower turning point for the shuffle animation, drawn afresh each time deckIncrease
        /// overshoots: a random 30% to 80% of m_deckLength.
        /// </summary>
        protected float m_minDeckSize;

        /// <summary>
        /// Player ids are 1-based while the scene objects are numbered from zero, so pid 1 resolves
        /// to "Place0" and pid 3 to "Place2".
        /// </summary>
        public override SELSALIO.Game.Common.Place.EVRONIAGamePlace relativePlayerPlacer(int pid)
        {
            pid--;
            return find<SELSALIO.Game.Common.Place.EVRONIAGamePlace>("Place" + pid.ToString());
        }
        /// <summary>
        /// Resolves the place by name exactly as the single-argument overload does.
        /// </summary>
        public override SELSALIO.Game.Common.Place.EVRONIAGamePlace relativePlayerPlacer(int pid, List<SELSALIO.Game.Common.Place.EVRONIAGamePlace> places)
        {
            pid--;
            return find<SELSALIO.Game.Common.Place.EVRONIAGamePlace>("Place" + pid.ToString());
        }

        protected override void onStart()
        {
            base.onStart();
            Debug.LogWarning("EVRONIABlackjack.onStart time=" + Time.time.ToString());
        }

        protected sealed override void onHideGame() { }
        /// <summary>
        /// Hides the shared "CompositeBG" object when it exists; onEnter does the same, so the
        /// background stays hidden whichever path shows the game.
        /// </summary>
        protected sealed override void onShowGame()
        {
            GameObject go = GameObject.Find("CompositeBG");
            if (go != null)
            {
                go.SetActive(false);
            }
        }
        
        /// <summary>
        /// Builds the table in a fixed order: the model cast comes first because the deck, trash
        /// and dealer views need m_blackjack. The dealer hand must exist before any known dealer
        /// cards are moved into it, and events are subscribed last, once every view is in place.
        /// Timer, buttons, balance, deck, trash and dealer hand are created only while null. The
        /// remaining components are looked up and created again on every entry.
        /// </summary>
        void onEnter()
        {
            Debug.LogWarning("EVRONIABlackjack.onEnter time=" + Time.time.ToString() + " m_model=" + m_model?.ToString());

            GameObject go = GameObject.Find("CompositeBG");
            if (go != null)
            {
                go.SetActive(false);
            }

            GameObject canvas = GameObject.Find("Canvas");
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

            // The toggle is set only when the file loads; content "1" turns sound on and any other
            // content turns it off.
            GameObject tgl_sound = GameObject.Find("toggle_sound");
            if (tgl_sound != null)
            {
                m_toggleSound = tgl_sound.GetComponent<Toggle>();
                if (m_toggleSound != null)
                {
                    SELSALIO.Common.File.LGFileString f = new SELSALIO.Common.File.LGFileString();
                    if (f.load("blackjack_sound_on"))
                    {
                        bool sound_on = f.contentString() == "1";
                        m_toggleSound.isOn = sound_on;
                    }
                }
            }

            // A cast with as, so m_blackjack is null when the model is of another type.
            m_blackjack = m_model as VELDETOBlackjack;

            if (m_timer == null)
            {
                m_timer = GetComponentInChildren<EVRONIABlackjackTimer>();
                m_timer.create(m_model);
            }


            EVRONIABlackjackMinMax minMax = GetComponentInChildren<EVRONIABlackjackMinMax>();
            minMax.create(m_model);

            EVRONIABlackjackInfo info = GetComponentInChildren<EVRONIABlackjackInfo>();
            if (info != null)
            {
                info.create(m_model);
            }

            if (m_buttons == null)
            {
                m_buttons = GetComponentInChildren<EVRONIABlackjackButtons>();
                if (m_buttons != null)
                {
                    m_buttons.create(m_model);
                }
            }

            if (m_balance == null)
            {
                m_balance = GetComponentInChildren<EVRONIABlackjackBalance>();
                if (m_balance != null)
                {
                    m_balance.create();
                }
            }

            // Each coin is bound to the model; the coin with m_id 3 is switched on as the starting
            // selection, and the others keep their current toggle state.
            var coins = GetComponentsInChildren<EVRONIABlackjackCoin>();
            for (int i = 0; i < coins.Length; i++)
            {
                coins[i].create(m_model);
                Toggle tgl = coins[i].GetComponent<Toggle>();
                if (coins[i].m_id == 3)
                {
                    tgl.isOn = true;
                }
            }

            // Moving each place button to the first sibling makes Unity UI draw it before, and so
            // behind, the other children of the same parent.
            var btns = GetComponentsInChildren<EVRONIABlackjackPlaceButton>();
            for (int i = 0; i < btns.Length; i++)
            {
                btns[i].create(m_model);
                btns[i].transform.SetAsFirstSibling();
            }

            EVRONIABlackjackPlaceInfo [] pinfos = GetComponentsInChildren<EVRONIABlackjackPlaceInfo>();
            foreach (EVRONIABlackjackPlaceInfo pi in pinfos)
            {
                pi.create(m_model);
            }

            EVRONIABlackjackPlaceInfoSplit[] pinfos_split = GetComponentsInChildren<EVRONIABlackjackPlaceInfoSplit>();
            foreach (EVRONIABlackjackPlaceInfoSplit pi in pinfos_split)
            {
                pi.create(m_model);
            }

            EVRONIABlackjackDealerInfo dinfo = GetComponentInChildren<EVRONIABlackjackDealerInfo>();
            dinfo.create(m_model);

            Debug.LogWarning("EVRONIABlackjack m_blackjack.m_deck.cards().Count=" + m_blackjack.m_deck.cards().Count.ToString());

            if (m_deck == null)
            {
                m_deck = EVRONIABlackjackDeck.deckBlackjack(m_blackjack.m_deck, this, "Deck", 39);
            }
            if (m_trash == null)
            {
                m_trash = SELSALIO.Game.Common.Card.EVRONIACardTrash.trash(m_blackjack.m_trash, this, "Trash", true);
            }

            if (m_handDealer == null)
            {
                Dictionary<string, int> param = new Dictionary<string, int>();
                param.Add("m_straight", 1);
                m_handDealer = EVRONIABlackjackHandLine.handDealer(m_blackjack.m_handDealer, m_blackjack.m_view as EVRONIAGame, param);
            }

            // A non-empty dealer string at entry means the round is already under way, so the
            // dealer area is activated and its cards are moved at once rather than waiting for a
            // state change.
            if (m_blackjack.m_dealerCards.Length > 0)
            {
                SELSALIO.Game.Common.Card.VELDETOCardSet.set(m_blackjack.m_dealerCards);
                m_handDealer.transform.parent.gameObject.SetActive(true);
                getDealerCardsFromDeck();
            }

            var chipsSplit = GetComponentsInChildren<EVRONIABlackjackChipStackBetSplit>();
            for (int i = 0; i < chipsSplit.Length; i++)
            {
                chipsSplit[i].create(m_model);
                chipsSplit[i].bringToFront();
            }

            var chips = GetComponentsInChildren<EVRONIABlackjackChipStackBet>();
            for (int i = 0; i < chips.Length; i++)
            {
                chips[i].create(m_model);
                chips[i].bringToFront();
            }

            // Stacks of insurance bets
            EVRONIABlackjackChipStackInsurance[] cinss = GetComponentsInChildren<EVRONIABlackjackChipStackInsurance>();
            foreach (EVRONIABlackjackChipStackInsurance cins in cinss)
            {
                cins.create(m_model);
            }

            // Stacks of insuranceSplit bets
            EVRONIABlackjackChipStackInsuranceSplit[] cinsss = GetComponentsInChildren<EVRONIABlackjackChipStackInsuranceSplit>();
            foreach (EVRONIABlackjackChipStackInsuranceSplit cins in cinsss)
            {
                cins.create(m_model);
            }

            // Paired with LG_EVENT_BALANCE_GAME_END, which onDestroy sends.
            eventSend("LG_EVENT_BALANCE_GAME_START");

            eventSign("/event/Blackjack/change/state", onChangeState);
            eventSign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
            eventSign("/event/Blackjack/deck/shuffle", onDeckShuffle);
        }

        /// <summary>
        /// Retires the shared prefab holder, sends the balance end event, and drops the state and
        /// turn-offer subscriptions. It then retires timer, buttons and balance, cleans the deck
        /// and trash views, and finally calls base.onRetire. It is reached from each leave hook
        /// below.
        /// </summary>
        protected sealed override void onDestroy()
        {
            if (EVRONIABlackjackPrefabs.self != null)
            {
                EVRONIABlackjackPrefabs.self.retire();
            }
            eventSend("LG_EVENT_BALANCE_GAME_END");
            eventUnsign("/event/Blackjack/change/state", onChangeState);
            eventUnsign("/event/Blackjack/turn/offer/game", onTurnOfferGame);

            if (m_timer != null) { m_timer.retire(); }
            if (m_buttons != null) { m_buttons.retire(); }
            if (m_balance != null) { m_balance.retire(); }

            if (m_deck != null) { m_deck.clean(); }
            if (m_trash != null) { m_trash.clean(); }

            base.onRetire();
        }

        /// <summary>
        /// The bet and game branches are exclusive, while the finish check is separate. In finish,
        /// the dealer reveal is scheduled for 0.25 s and each present place's hand is shaded at
        /// once.
        /// </summary>
        protected void onChangeState(LGEvent e = null)
        {
            if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_blackjack.m_handDealer.clean();
                Blackjack.Common.AudioManager.instance().clearCards();
            }
            else if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                getCardsFromDeckToPlaces();
            }

            if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                Invoke("showDealerCardsOnFinish", 0.25f);

                foreach (Place.EVRONIABlackjackPlace place in m_places.Values)
                {
                    if (place != null)
                    {
                        place.handShadow();
                    }
                }
            }
        }

        /// <summary>
        /// Each non-null place first pulls its own cards. Then, on one timeline, the deck is
        /// refilled at 0.3 s, the dealer's cards are moved at 0.35 s and the deck is refilled again
        /// at 0.8 s.
        /// </summary>
        protected void getCardsFromDeckToPlaces()
        {
            int p = 0;
            foreach (Place.EVRONIABlackjackPlace place in m_places.Values)
            {
                if (place != null)
                {
                    place.getCardsFromDeck();
                    p++;
                }
            }
            Blackjack.Common.AudioManager.instance().placeCards(0f);
            Invoke("deckFill", 0.3f);
            Invoke("getDealerCardsFromDeck", 0.35f);
            Invoke("deckFill", 0.8f);
        }

        protected void deckFill() {
            m_blackjack.deckFill();
        }

        /// <summary>
        /// The dealer string is comma-separated card ids; "12,40" takes cards 12 and 40 out of the
        /// deck model and moves them into the dealer hand. An empty string returns before any sound
        /// is played.
        /// </summary>
        protected void getDealerCardsFromDeck() {
            if (m_blackjack.m_dealerCards.Length == 0) {
                return;
            }
            Blackjack.Common.AudioManager.instance().placeCards(0f);
            string[] cards = m_blackjack.m_dealerCards.Split(',');
            foreach (String card_str in cards)
            {
                m_blackjack.m_deck.cardUse(LGCommon.stringToInt(card_str)).move(m_blackjack.m_deck, m_blackjack.m_handDealer);
            }
        }
        
        /// <summary>
        /// Reveals the dealer hand: the first card in the hand takes the server's first id and is
        /// moved within the hand over 0.6 s. cards[1] is not moved here; drawing starts at index 2,
        /// one card every 0.2 s from 0.8 s. With "5,17,30,44", card 30 moves at 0.8 s and card 44
        /// at 1.0 s. The loop leaves i at 4, so the end step runs at 0.8 + 0.3 × 3 = 1.7 s. With
        /// three ids the end step runs at 1.4 s, and with fewer than three at 0.8 s.
        /// </summary>
        public void showDealerCardsOnFinish()
        {
            string[] cards = m_blackjack.m_dealerCards.Split(',');
            // if server set only one card(first) - dealer takes second card from game

            SELSALIO.Game.Common.Card.VELDETOCardSet cs = m_blackjack.m_handDealer.cardsUse();
            // An empty dealer hand returns here before anything is scheduled, so the end event and
            // the win display do not follow.
            if (cs == null) { return; }
            if (cs.cardFirst() == null) { return; }

            cs.cardFirst().m_id = LGCommon.stringToInt(cards[0]);
            cs.move(m_blackjack.m_handDealer, 0.6f);
            
            if (cards.Length > 2)
            {
                int i = 2;
                for (; i < cards.Length; i++)
                {
                    m_blackjack.m_deck.cardUse(LGCommon.stringToInt(cards[i])).move(m_blackjack.m_deck, m_blackjack.m_handDealer,
                        0.8f + 0.2f * (i-2));
                    
                }
                // Exactly three ids means a single extra card, so the single-card sound is played
                // instead of the multi-card one.
                if (cards.Length == 3)
                {
                    Blackjack.Common.AudioManager.instance().placeCard(1.1f);
                }
                else
                {
                    Blackjack.Common.AudioManager.instance().placeCards(1.1f);
                }

                Invoke("onShowDealerCardsOnFinish", 0.8f + 0.3f * (i-1));
            } else
            {
                Invoke("onShowDealerCardsOnFinish", 0.8f);
            }
        }
        /// <summary>
        /// Announces that the dealer reveal has finished and starts the win display 1.3 s later.
        /// </summary>
        public void onShowDealerCardsOnFinish()
        {
            eventSend("/event/Blackjack/Finish/show/dealer/end");

            Invoke("showWinOnPlaces", 1.3f);
        }

        /// <summary>
        /// Gives each hand whose win is shown its own 1.5 s slot; i counts the hands shown so far
        /// across all places. A main hand qualifies with a bet and a weight of at most 21, or with
        /// insurance; a split hand follows the same test using its split fields. If place A shows
        /// main and split and place B shows main, the delays are 0, 1.5 and 3.0 s, and showWinEnd
        /// runs at 4.5 s. With no qualifying hand it runs at 0 s.
        /// </summary>
        protected void showWinOnPlaces()
        {
            eventSend("/event/Blackjack/show/win/places/start");

            int i = 0;
            foreach (Place.EVRONIABlackjackPlace place in m_places.Values)
            {
                if (place != null)
                {
                    if (((place.m_blackjackPlace.m_allBet > 0) && (LGCommon.stringToInt(place.m_blackjackPlace.m_weights) <= 21)) ||
                        (place.m_blackjackPlace.m_insurance > 0))
                    {
                        place.showWinAfterDelay(i * 1.5f);
                        i++;
                    }
                }

                if ((place != null) &&
                    (((place.m_blackjackPlace.m_betSplit > 0) && (LGCommon.stringToInt(place.m_blackjackPlace.m_weightsSplit) <= 21)) ||
                    (place.m_blackjackPlace.m_insuranceSplit > 0)))
                {
                    place.showWinSplitAfterDelay(i * 1.5f);
                    i++;
                }
            }
            Invoke("showWinEnd", i * 1.5f);
        }

        /// <summary>
        /// The state check skips the balance refresh and end event when a new round has already
        /// left the finish state during the delays.
        /// </summary>
        protected void showWinEnd()
        {
            if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                eventSend("LG_EVENT_BALANCE_GAME", -1L);
                eventSend("/event/Blackjack/show/win/end");
            }
        }

        /// <summary>
        /// Shades each present place's hand when a turn is offered, but only while the model is in
        /// the game state.
        /// </summary>
        protected void onTurnOfferGame(LGEvent e = null)
        {
            foreach (Place.EVRONIABlackjackPlace place in m_places.Values)
            {
                if ((place != null) && (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame))
                {
                    place.handShadow(); 
                }
            }
        }

        /// <summary>
        /// Starts two repeating 0.1 s timers: the grow-shrink oscillation begins at 0.1 s, and
        /// normalization begins at 5 s and stops it.
        /// </summary>
        protected void onDeckShuffle(LGEvent e)
        {
            InvokeRepeating("deckIncrease", 0.1f, 0.1f);
            InvokeRepeating("deckNormalize", 5.0f, 0.1f);
        }
        
        /// <summary>
        /// Adds 50 per tick. Once the counter passes the deck length, growth stops, a sound plays,
        /// a new random floor is picked and shrinking starts. For a length of 312 and a counter of
        /// 300, the next tick reaches 350 and turns; a random factor of 0.5 gives a floor of 156.
        /// </summary>
        protected void deckIncrease()
        {
            m_blackjack.m_deckCurrent += 50;

            if (m_blackjack.m_deckCurrent > m_blackjack.m_deckLength)
            {
                CancelInvoke("deckIncrease");
                Blackjack.Common.AudioManager.instance().placeCards(0f);
                m_minDeckSize = m_blackjack.m_deckLength * UnityEngine.Random.Range(0.3f, 0.8f);
                InvokeRepeating("deckDecrease", 0.1f, 0.1f);
            }

            m_blackjack.deckFill();
        }

        /// <summary>
        /// Removes 50 per tick and switches back to growing once below the floor, so the counter
        /// keeps bouncing until deckNormalize cancels both timers.
        /// </summary>
        protected void deckDecrease()
        {
            m_blackjack.m_deckCurrent -= 50;

            if (m_blackjack.m_deckCurrent < m_minDeckSize)
            {
                CancelInvoke("deckDecrease");
                InvokeRepeating("deckIncrease", 0.1f, 0.1f);
            }
            m_blackjack.deckFill();
        }

        /// <summary>
        /// Each tick cancels both oscillation timers, then adds 20 until the counter passes the
        /// length. It then clamps to exactly m_deckLength and cancels itself. Starting from 200
        /// with a length of 312, the sixth tick reaches 320 and is clamped to 312.
        /// </summary>
        protected void deckNormalize()
        {
            CancelInvoke("deckDecrease");
            CancelInvoke("deckIncrease");

            m_blackjack.m_deckCurrent += 20;
            if (m_blackjack.m_deckCurrent > m_blackjack.m_deckLength)
            {
                m_blackjack.m_deckCurrent = m_blackjack.m_deckLength;
                CancelInvoke("deckNormalize");
            }

            m_blackjack.deckFill();
        }

        protected sealed override void onEnterAsCreator(){ }
        protected sealed override void onLeaveAsCreator() { }
        
        protected sealed override void onEnterAsWaiter() { }
        protected sealed override void onLeaveAsWaiter() { onDestroy(); }
        
        /// <summary>
        /// Players and watchers get the same full table setup; the creator hooks and waiter entry
        /// do nothing, and every leave except the creator's tears the table down.
        /// </summary>
        protected sealed override void onEnterAsPlayer() { onEnter(); }
        protected sealed override void onLeaveAsPlayer() { onDestroy(); }

        protected sealed override void onEnterAsWatcher() { onEnter(); }
        protected sealed override void onLeaveAsWatcher() { onDestroy(); }
    }
}
