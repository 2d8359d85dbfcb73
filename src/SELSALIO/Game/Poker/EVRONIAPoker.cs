/*
 * Drives the on-screen poker table: it holds the scene's action buttons, pre-action toggles and
 * roll widget, and rebuilds the deck, trash, field and bank chip stack from the VELDETOPoker model
 * each time a player or watcher enters. The last entered instance is stored in g_poker, and every
 * static accessor reads that instance's fields, so they need an entry to have run first. A
 * repeating scheduled event drives onTimer, which updates sit-out timers and the join button. The
 * public animation steps (dealing, chip flight, dealer button move, winner highlighting) are
 * called from outside in game order, and the bank stack and pot label are refreshed from the
 * model's bank whenever chips settle.
 */
using SELSALIO.Common;

namespace SELSALIO.Game.Poker
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;
	using SELSALIO.Common.Events;
	using SELSALIO.Game.Common;
	using Event = SELSALIO.Common.Events.LGEvent;
	using SELSALIO.Game.Common.Card;
    using SELSALIO.Game.Poker.Place;
    using SELSALIO.Game.Poker.Modal;
    using System.Linq;

    /// <summary>
    /// The enter and leave hooks are sealed overrides. The player and watcher entry paths run the
    /// same rebuild steps and differ only in toggle visibility and the join button.
    /// </summary>
    public class EVRONIAPoker  : EVRONIAGame, ILGVPoker
	{

		/// <summary>
		/// Holds the time of the last timer tick and is reset on each entry. onTimer subtracts it
		/// from LGCommon.now() to get the elapsed time and then overwrites it, so the first tick
		/// after entry measures from the moment of entry.
		/// </summary>
		public static long g_ctime;
		[SerializeField]
		protected EVRONIAObject m_modalPokerRebuyPrefab;

		[SerializeField]
        protected Button m_button1;
		[SerializeField]
        protected Button m_button2;
		[SerializeField]
        protected Button m_button3;
		[SerializeField]
        protected Button m_button4;
		[SerializeField]
        protected Button m_button5;
		[SerializeField]
        protected Button m_button21;
		[SerializeField]
        protected Button m_button22;
		[SerializeField]
		protected GameObject m_toggles;
		[SerializeField]
		protected Toggle m_toggle1;
		[SerializeField]
		protected Toggle m_toggle2;
		[SerializeField]
		protected Toggle m_toggle3;
		[SerializeField]
		protected Toggle m_toggle4;
		[SerializeField]
		protected Toggle m_toggle5;
		[SerializeField]
		protected Text m_toggleText1;
		[SerializeField]
		protected Text m_toggleText2;
		[SerializeField]
		protected Text m_toggleText3;
		[SerializeField]
		protected Text m_toggleText4;
		[SerializeField]
		protected Text m_toggleText5;
		[SerializeField]
        protected Toggle m_toggleMaxLimit;
		[SerializeField]
        protected Toggle m_toggleAutoRebuy;
		[SerializeField]
		protected EVRONIAPokerRoll m_roll;





		public static EVRONIAPoker g_poker;
		/// <summary>
		/// Button indices 1 to 5 are the values accepted by button() and buttonText(); any other
		/// index makes them return null.
		/// </summary>
		public const int BUTTON_FOLD = 1, BUTTON_CHECK = 2, BUTTON_CALL = 3, BUTTON_RAISE = 4, BUTTON_ALL_IN = 5, BUTTONS_COUNT = 5;
		/// <summary>
		/// Toggle indices 1 to 5 are the values accepted by toggle() and toggleText(); any other
		/// index makes them return null.
		/// </summary>
		public const int TOGGLE_FOLD = 1, TOGGLE_CHECK_FOLD = 2, TOGGLE_CHECK = 3, TOGGLE_CHECK_CALL = 4, TOGGLE_RAISE = 5, TOGGLES_COUNT = 5;
		[NonSerialized]
		public EVRONIAAnimHandler m_animHandler;
		[NonSerialized]
		public EVRONIACardDeck m_deck;
		[NonSerialized]
        public EVRONIACardTrash m_trash;
		[NonSerialized]
		public EVRONIAPokerCardField m_field;
		[NonSerialized]
        public EVRONIAPokerChipStack m_stackBank;
		[NonSerialized]
		public Text m_pot;
		[NonSerialized]
		public VELDETOPoker m_poker;



		/// <summary>
		/// Searches the chosen button and its children for a Text on every call rather than caching
		/// it. Like every static accessor here, it throws NullReferenceException if g_poker has
		/// never been set.
		/// </summary>
		public static Text buttonText(int index)
		{
			if (index == 1)
				return g_poker.m_button1.GetComponentInChildren<Text>();
			if (index == 2)
				return g_poker.m_button2.GetComponentInChildren<Text>();
			if (index == 3)
				return g_poker.m_button3.GetComponentInChildren<Text>();
			if (index == 4)
				return g_poker.m_button4.GetComponentInChildren<Text>();
			if (index == 5)
				return g_poker.m_button5.GetComponentInChildren<Text>();
			return null;
		}

		public static Button button(int index)
		{
			if (index == 1)
				return g_poker.m_button1;
			if (index == 2)
				return g_poker.m_button2;
			if (index == 3)
				return g_poker.m_button3;
			if (index == 4)
				return g_poker.m_button4;
			if (index == 5)
				return g_poker.m_button5;
			return null;
		}

		public static Button button21()
		{
			return g_poker.m_button21;
		}

		public static Button button22()
		{
			return g_poker.m_button22;
		}

		public static Text buttonText21()
		{
            return g_poker.m_button21.GetComponentInChildren<Text>();
		}

		public static Text buttonText22()
		{
			return g_poker.m_button22.GetComponentInChildren<Text>();
		}

		public static Toggle toggleAutoRebuy()
		{
			return g_poker.m_toggleAutoRebuy;
		}
		public static Toggle toggleMaxLimit()
		{
			return g_poker.m_toggleMaxLimit;
		}
		public static void showModalRebuy()
		{
            g_poker.showRebuy();
		}

		public static GameObject toggles()
		{
			return g_poker.m_toggles;
		}

		/// <summary>
		/// Returns without effect when the toggle row or its HorizontalLayoutGroup is missing, so
		/// callers need no null checks of their own.
		/// </summary>
		public static void togglesSpacingSet(float spacing)
		{
			if (g_poker.m_toggles == null)
				return;
			var component = g_poker.m_toggles.GetComponent<HorizontalLayoutGroup>();
			if (component == null)
				return;
            component.spacing = spacing;
		}

		public static Toggle toggle(int index)
		{
			if (index == 1)
				return g_poker.m_toggle1;
			if (index == 2)
				return g_poker.m_toggle2;
			if (index == 3)
				return g_poker.m_toggle3;
			if (index == 4)
				return g_poker.m_toggle4;
			if (index == 5)
				return g_poker.m_toggle5;
			return null;
		}

		public static Text toggleText(int index)
		{
			if (index == 1)
				return g_poker.m_toggleText1;
			if (index == 2)
				return g_poker.m_toggleText2;
			if (index == 3)
				return g_poker.m_toggleText3;
			if (index == 4)
				return g_poker.m_toggleText4;
			if (index == 5)
				return g_poker.m_toggleText5;
			return null;
		}

        public static EVRONIAAnimHandler animHandler
		{
			get { return g_poker.m_animHandler; }
		}

		public static ILGVPokerRoll roll()
		{
			return g_poker.m_roll;
		}


        /// <summary>
        /// Hides the buttons as soon as the object is created, so none of them is visible before an
        /// entry hook lays them out.
        /// </summary>
        protected sealed override void onAwake()
		{
			base.onAwake();
            buttonsHide();
		}

        /// <summary>
        /// Cancels pending Invoke calls, drops the model, removes the theme listener and hides
        /// every place's dealer button. It then destroys the table's dynamic children while keeping
        /// its fixed controls, and calls the base teardown last.
        /// </summary>
        protected sealed override void onDestroy()
		{
			CancelInvoke();
    		m_poker=null;
    		eventUnsign("/event/poker/theme_change", this.onTheme);
		    foreach(ILGVPokerPlace p in m_places.Values)
            {
                if (p != null)
                {
                    if (p.button() != null)
                    {
                        p.button().hide();
                    }
                }
            }
		    // The list is gathered before anything is destroyed, so each descendant is tested on
		    // its own. A Button or Toggle anywhere below an object (inactive ones included) keeps
		    // that object and all its ancestors. A Text, a kept name or the roll component keeps
		    // only the object that carries it.
		    Transform[] trs=transform.GetComponentsInChildren<Transform>();
		    foreach(Transform t in trs)
		    {
		           if(t==transform)
                        continue;
		           if(t.gameObject.GetComponentInChildren<UnityEngine.UI.Button>(true)!=null)
		              continue;
		           if(t.gameObject.GetComponentInChildren<UnityEngine.UI.Toggle>(true)!=null)
		              continue;
		           if(t.gameObject.GetComponent<Text>()!=null)
                        continue;
		           if(t.gameObject.name=="Chips")
		              continue;
		           if(t.gameObject.name=="Tips")
		           	  continue;
		           if(t.gameObject.name=="Button")
		           	  continue;
		           if(t.gameObject.name=="Roll")
		              continue;
		            if(t.gameObject.GetComponent<EVRONIAPokerRoll>()!=null)
		                continue;
		            // Detaching first takes the object out of the hierarchy at once. Destroy only
		            // takes effect at the end of the frame, so without this, lookups such as
		            // transform.Find in the same frame would still see it.
		            t.SetParent(null);
		            GameObject.Destroy(t.gameObject);
            }
            
			base.onDestroy();
		}

        protected sealed override void onEnterAsCreator()
		{
		}

        protected sealed override void onLeaveAsCreator()
		{
		}

        protected sealed override void onEnterAsWaiter()
		{
		}

        /// <summary>
        /// Leaving as waiter runs the full teardown, the same one used when leaving as watcher.
        /// </summary>
        protected sealed override void onLeaveAsWaiter()
		{
            onDestroy();
		}
		
		
		/// <summary>
		/// Hides each action button one by one but activates their shared parent. Later code can
		/// then show a single button without first re-enabling the container.
		/// </summary>
		protected void buttonsHide()
		{
			m_button1.gameObject.SetActive(false);
			m_button2.gameObject.SetActive(false);
			m_button3.gameObject.SetActive(false);
			m_button4.gameObject.SetActive(false);
			m_button5.gameObject.SetActive(false);
			m_button1.transform.parent.gameObject.SetActive(true);
			m_button21.gameObject.SetActive(false);
			m_button22.gameObject.SetActive(false);
            m_toggles.gameObject.SetActive(false);
		}


        /// <summary>
        /// Order matters here: register g_poker and the timer baseline, reset animations,
        /// invocations, schedules and listeners, and then rebuild the view objects from m_model.
        /// The placement steps further down read m_deck, m_stackBank and m_pot, which are set
        /// earlier.
        /// </summary>
        protected sealed override void onEnterAsPlayer()
        {
            Debug.LogWarning("!!!!!! " + uniqueName() + "EVRONIAPoker::onEnterAsPlayer");
			g_poker = this;
			g_ctime = LGCommon.now();
			// get handler
            m_animHandler = this.GetComponent<EVRONIAAnimHandler>();
			m_animHandler.clear();
			// hide all buttons
            buttonsHide();
			// clear all
			CancelInvoke();
            // Removing every schedule and listener first means a repeated entry never leaves a
            // second timer running or a duplicate listener. This includes the theme listener that
            // is signed again at the end.
            eventUnscheduleAll();
            eventUnsignAll();
            // add events
			eventSign(m_chat.eventName(), this.onChat);
			eventSign("poker_wait_timer", this.onTimer);
			eventSchedule("poker_wait_timer", 0, 1000, 1000, this);
			m_toggleAutoRebuy.isOn = false;
			m_toggleMaxLimit.isOn = false;


            // init poker
            m_poker=m_model as VELDETOPoker;

			// create deck
            if (m_deck!=null)
				m_deck.destroy();
            // The previous deck, trash and field are destroyed before new ones are built from the
            // model, so re-entering never leaves duplicate card objects.
            m_deck = EVRONIACardDeck.deck(m_poker.m_deck, this, "Deck");
			// create trash
            if (m_trash!=null)
                m_trash.destroy();
			m_trash = EVRONIACardTrash.trash(m_poker.m_trash, this, "Trash");
			// create field
            if (m_field!=null)
                m_field.destroy();
			m_field = EVRONIAPokerCardField.fieldPoker(m_poker.m_field, this, "Field");
			// create bank chip stack
            if (m_stackBank != null)
                m_stackBank.retire(true);
            m_stackBank = EVRONIAPokerChipStack.stack(0,m_poker);
			// set place a chip
			var Chips=transform.Find("Chips");
			var Tips=transform.Find("Tips");
			// Button, Chips and Tips are moved to the end of the sibling list in that order. Tips
			// therefore draws above Chips, which draws above the dealer-button layer, and the roll
			// is moved last so it draws on top of all three.
			transform.Find("Button").SetAsLastSibling();
			Chips.SetAsLastSibling();
			Tips.SetAsLastSibling();
			m_stackBank.transform.SetParent(Chips);
			// EVRONIAPokerChipStorage.current must already exist; the pot label is borrowed from
			// it rather than found under this table.
			m_pot=EVRONIAPokerChipStorage.current.m_pot;
			// set roll
			m_roll.transform.SetAsLastSibling();


			// Joining during Shop or Finish needs the bank, the table cards and the live hands
			// restored at once. Any other state shows only the bank chips and an empty pot label.
			if(m_poker.m_state==VELDETOPoker.LGPokerState.LGPokerStateShop ||
			   	m_poker.m_state==VELDETOPoker.LGPokerState.LGPokerStateFinish)
			{
				placeChipsOnField();
				logWrn("!!!!!! EVRONIAPoker::onEnterAsPlayer before m_poker.m_field.cardsUse m_poker.m_tableCards="+m_poker.m_tableCards);
				m_poker.m_field.cardsUse(m_poker.m_tableCards);
				foreach(object o in m_poker.m_places)
				{
					var place=o as ILGMPokerPlace;
					if(place==null)
						continue;
					if(place.placePoker()==null)
						continue;
					if(place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame ||
						place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn ||
						place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)
					{
						// A hand arrives as a comma-separated string of card ids; for example,
						// "12,40" moves cards 12 and 40 into the place's hand. Only places in
						// game, all-in or winning are given cards.
						foreach(string s in place.cards().Split(','))
						{
							VELDETOCard.card(LGCommon.stringToInt(s)).move(place.hand());
						}
					}
				}
				
			}
			else
			{
				
				// The bank is divided by 100 before it reaches the chip stack, and the integer
				// division drops the remainder: a bank of 12345 shows 123.
				m_stackBank.chipSum(m_poker.m_bank/100);
				m_pot.text="";
			}

			// open cards for places with WIN state (from loot!)
			if(m_poker.m_state==VELDETOPoker.LGPokerState.LGPokerStateFinish)
			{
                // On Finish, a place's cards are opened when the place folded or already has open
                // cards. drawWinEnd(0,1) passes index 0 of a count of 1, the same arguments
                // drawWinEnd(object) gives a lone winner.
                foreach (object o in m_poker.m_places)
                {
                    var place = o as ILGMPokerPlace;
                    if (place == null)
                        continue;
                    if (place.placePoker() == null)
                        continue;
                    if (place.placePoker().handOpen() == null)
                        continue;
                    if (place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold || place.placePoker().handOpen().cards().Count>0)
                    {
                        place.placePoker().openCards();
                        place.placePoker().drawWinEnd(0,1);
                    }
                }
			}







			// hide all button on places
			foreach(ILGVPokerPlace place in m_places.Values)
			{
                // Every place's button is hidden first, and the next loop shows it only at the
                // first place whose model holds it; the break keeps at most one dealer button
                // visible.
                if (place ==null)
                    continue;
                if (place.pokerPlace() == null)
                    continue;
                if (place.button()==null)
                    continue;
                place.button().hide();
			}

			// set button on right place
			foreach(ILGVPokerPlace place in m_places.Values)
			{
                if (place == null)
                    continue;
                if (place.pokerPlace() == null)
                    continue;
                if (place.button()==null)
                    continue;
                if (!place.pokerPlace().hasButton())
                    continue;
			    place.button().show();
			    break;
			}

			// toggles
			toggleAutoRebuy().gameObject.SetActive(true);
			toggleMaxLimit().gameObject.SetActive(true);
			// The theme is applied now and again on every theme_change event. The listener is
			// signed after eventUnsignAll, so exactly one remains after re-entry.
			themeSet();
			eventSign("/event/poker/theme_change", this.onTheme);
        }

		private void onTheme(Event e)
		{
			themeSet();
		}

		/// <summary>
		/// Tints the back_left and back_right images under the window's Back child with the theme
		/// color. It changes nothing unless both images exist, and it leaves the current colors
		/// alone when themeColor() returns Color.clear.
		/// </summary>
		private void themeSet()
		{
			Transform t=m_window.transform.Find("Back");
			if(t!=null)
			{
                Image img1=null;
                Image img2=null;
                Transform t1 = t.Find("back_left");
                Transform t2 = t.Find("back_right");
                if(t1!=null)
                    img1=t1.GetComponent<Image>();
                if(t2!=null)
                    img2=t2.GetComponent<Image>();
                if(img1!=null && img2!=null)
                {
                    Color theme=VELDETOPokerColor.themeColor();
                    if(theme!=Color.clear)
                    {
                        img1.color=theme;
                        img2.color=theme;
                    }
                }
			}
		}
		


        protected sealed override void onLeaveAsPlayer()
        {
        }

        /// <summary>
        /// Runs the same rebuild as player entry but skips the diagnostic logs, hides the toggles
        /// and offers a join button instead.
        /// </summary>
        protected sealed override void onEnterAsWatcher()
        {
			g_poker = this;
			g_ctime = LGCommon.now();

			// get handler
            m_animHandler = this.GetComponent<EVRONIAAnimHandler>();
			m_animHandler.clear();
			// hide all buttons
            buttonsHide();
			// clear all
			CancelInvoke();
            eventUnscheduleAll();
            eventUnsignAll();
            // add events
			eventSign(m_chat.eventName(), this.onChat);
			eventSign("poker_wait_timer", this.onTimer);
			eventSchedule("poker_wait_timer", 0, 1000, 1000, this);
			m_toggleAutoRebuy.isOn = false;
			m_toggleMaxLimit.isOn = false;
            // init poker
            m_poker=m_model as VELDETOPoker;
			// create deck
            if (m_deck!=null)
				m_deck.destroy();
            m_deck =  EVRONIACardDeck.deck(m_poker.m_deck, this, "Deck");
			// create trash
            if (m_trash!=null)
                m_trash.destroy();
			m_trash =  EVRONIACardTrash.trash(m_poker.m_trash, this, "Trash");
			// create field
            if (m_field!=null)
                m_field.destroy();
			m_field =  EVRONIAPokerCardField.fieldPoker(m_poker.m_field, this, "Field");
			// create bank chip stack
            if (m_stackBank != null)
                m_stackBank.retire(true);
            m_stackBank = EVRONIAPokerChipStack.stack(0,m_poker);
			// set place a chip
			var Chips=transform.Find("Chips");
			var Tips=transform.Find("Tips");
			transform.Find("Button").SetAsLastSibling();
			Chips.SetAsLastSibling();
			Tips.SetAsLastSibling();
			m_stackBank.transform.SetParent(Chips);
			m_pot=EVRONIAPokerChipStorage.current.m_pot;
			// set roll
			m_roll.transform.SetAsLastSibling();


			if(m_poker.m_state==VELDETOPoker.LGPokerState.LGPokerStateShop ||
			   	m_poker.m_state==VELDETOPoker.LGPokerState.LGPokerStateFinish)
			{
				placeChipsOnField();
				m_poker.m_field.cardsUse(m_poker.m_tableCards);
				foreach(object o in m_poker.m_places)
				{
					var place=o as ILGMPokerPlace;
					if(place==null)
                        continue;
					if(place.placePoker()==null)
						continue;
					if(place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame ||
						place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn ||
						place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)
					{
						foreach(string s in place.cards().Split(','))
						{
							VELDETOCard.card(LGCommon.stringToInt(s)).move(place.hand());
						}
					}
				}
			}
			else
			{
				m_stackBank.chipSum(m_poker.m_bank/100);
				m_pot.text="";
			}


			// open cards for places with WIN state (from loot!)
			if(m_poker.m_state==VELDETOPoker.LGPokerState.LGPokerStateFinish)
			{
                foreach (object o in m_poker.m_places)
                {
                    var place = o as ILGMPokerPlace;
                    if (place == null)
                        continue;
                    if (place.placePoker() == null)
                        continue;
                    if (place.placePoker().handOpen() == null)
                        continue;
                    if (place.placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold || place.placePoker().handOpen().cards().Count>0)
                    {
                        place.placePoker().openCards();
                        place.placePoker().drawWinEnd(0,1);
                    }
                }
			}






			// toggles
			toggleAutoRebuy().gameObject.SetActive(false);
			toggleMaxLimit().gameObject.SetActive(false);

			// show "join" button
            button22().gameObject.SetActive(m_poker.placeFreeCount()>0);
            buttonText22().text=localizable("game.game_join");
            // Clearing the listeners before adding one keeps repeated entries from stacking
            // handlers, which would otherwise call gamePlayerEnterToPlace several times per click.
            button22().onClick.RemoveAllListeners();
            button22().onClick.AddListener(this.onButtonWatcherToPlayer);

        }


        /// <summary>
        /// Hides the join button before asking to take a place, so the button is gone by the time
        /// entry starts.
        /// </summary>
        protected void onButtonWatcherToPlayer()
        {
            // hide button
            button22().gameObject.SetActive(false);
            // player join game
            this.gamePlayerEnterToPlace(-1);

        }


        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        /// <summary>
        /// Reports a swipe as handled only for direction 1 or 2, and for those it only logs; any
        /// other direction returns false.
        /// </summary>
        public override bool onSwipe(EVRONIAGameObject obj, int direction)
        {
            if (direction == 2 || direction == 1)
            {
                logMsg("Turn Card");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empties the deck, trash and field views without destroying them; any view that was never
        /// created is skipped.
        /// </summary>
        protected override void onClear()
        {
            if (m_deck != null)
                m_deck.clean();
            if (m_trash != null)
                m_trash.clean();
            if (m_field != null)
                m_field.clean();
        }

        #region CASINO_CALLBACKS

        private void onTimer(Event data)
		{
			// Elapsed is the measured gap between ticks rather than a fixed step, so a late tick
			// still subtracts the whole gap. For example, ticks at now() values 10000 and 11250
			// take 1250 off each sitting-out place's wait timer.
			var elapsed=(int)(LGCommon.now()-g_ctime);
			g_ctime=LGCommon.now();
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    if (place ==null)
				    continue;
			    if (place.pokerPlace() == null)
				    continue;
			    // Places without a timer widget are skipped. breakImage() is not checked, so it
			    // must exist whenever timerWait() does.
			    if (place.timerWait()==null)
				    continue;
			    // check if player is sitout than start timer on seat
			    if (place.pokerPlace().placeState()==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
			    {
                    place.timerWait().gameObject.SetActive(true);
                    place.breakImage().gameObject.SetActive(true);
                    place.pokerPlace().reduceCurrentWaitTimer(elapsed);
                }
			    else
			    {
                    place.timerWait().gameObject.SetActive(false);
                    place.breakImage().gameObject.SetActive(false);
                }			    
			}

			// update place count
            if (m_adapterHelper.m_joinType==2)
            {
                button22().gameObject.SetActive( m_poker.placeFreeCount()>0);
            }

        }

        #endregion

        public void showRebuy()
        {
            // This uses the place of the local player; if placeMy is not an VELDETOPokerPlaceMy, the
            // modal gets null data.
            var modal = modalCreate(m_modalPokerRebuyPrefab, this, true) as EVRONIAPokerRebuy;
			var data=m_poker.placeMy() as VELDETOPokerPlaceMy;
            // The data is assigned and update() is called before showModal, so the modal opens
            // already showing the local place's values.
            modal.m_data=data;
            modal.update();
			modal.showModal();
        }

		// animated button move from place on place
        public void buttonMove()
		{
			// A single pass finds placeFrom, the last place whose button is currently shown, and
			// placeTo, the last place whose model holds the button. The first check does not skip
			// the rest of the loop, so one place can be both.
			ILGVPokerPlace placeFrom=null;
			ILGVPokerPlace placeTo=null;
			foreach(ILGVPokerPlace place in m_places.Values)
			{
				if (place!=null)
                    if (place.button()!=null)
			            if (place.button().isShow())
				            placeFrom=place;
                if (place ==null)
                    continue;
                if (place.pokerPlace()==null)
                    continue;
                if(!place.pokerPlace().hasButton())
                    continue;
			    placeTo=place;
			}
			// check it is need
			if(placeTo==null)
				return;
			// With no visible button, there is nothing to animate from, so the target button is
			// shown directly.
			if(placeFrom==null)
            {
                placeTo.button().show();
				return;
            }
			// create new button and move to from --> to
            var btnTmp = placeFrom.button().instantiate();
			var trans=transform.Find("Button");
            btnTmp.transform.SetParent(trans);
            btnTmp.transform.localPosition=placeFrom.button().transform.localPosition;
			btnTmp.transform.localScale=Vector3.one;
			placeFrom.button().hide();
			var posEnd=placeTo.button().transform.localPosition;

			var btn=btnTmp.GetComponent<EVRONIAObject>();
			// Setting onMoveEnd lets onButtonMoveEnd retire the copy when the tween completes.
			btn.onMoveEnd=onButtonMoveEnd;
			btn.moveTo(posEnd.x,posEnd.y,0.4f,0,EVRONIATweenBase.Method.EaseInOut);
		}

		// animated button move end -- remove new button and show old
		protected void onButtonMoveEnd(MonoBehaviour btn)
		{
			(btn as EVRONIAObject).retire(true);
			// After retiring the copy, the holder is worked out again from the model rather than
			// taken from buttonMove. If the button changed hands during the tween, the current
			// holder's button is the one shown.
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    if (place != null)
                    if (place.button()!=null)
				        place.button().hide();
			}
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    if (place ==null)
				    continue;
			    if (place.pokerPlace() == null)
				    continue;
			    if(!place.pokerPlace().hasButton())
				    continue;
                if (place.button() == null)
                    continue;
                place.button().show();
			    break;
			}
		}



		// move 3 cards to field, eneble card properties
		public void getCardsFromDeckToField()
		{
			// Returns early when there is no model or model deck. Round 1 deals three cards with
			// card sounds staggered at 0, 0.15 and 0.3; every other round deals one card and plays
			// no sound.
			logWrn("!!!!yy getCardsFromDeckToField");
            if(m_poker==null)
				return;
            logWrn("!!!!yy getCardsFromDeckToField m_poker.m_round="+m_poker.m_round);
            if(m_poker.m_deck==null)
				return;
			if(m_poker.m_round==1)
			{
				m_poker.m_deck.cardsUseCount(3).move(m_poker.m_deck,m_poker.m_field,0);
				LGApplication.app().sounds().playPokerCard(0f,1f);
				LGApplication.app().sounds().playPokerCard(0.15f,1f);
				LGApplication.app().sounds().playPokerCard(0.3f,1f);
			}
			else
				m_poker.m_deck.cardsUseCount(1).move(m_poker.m_deck,m_poker.m_field,0);
		}

		// move 2 cards from deck to all places (multiple method)
		public void getCardsFromDeckToPlaces()
		{
			// Null entries in m_places are skipped by the null-conditional call; this applies to
			// the other per-place loops as well.
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    place?.getCardsFromDeck();
			}
		}

		// open cards on all places
		public void openCardsOnPlaces()
		{
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    place?.openCards();
			}
		}

		// hide tips on all places
		public void tipshide()
		{
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    place?.tipHide();
			}
		}

		// shadow table cards and opened hands on finish
		public void cardsPropertyShadowedOnFinish()
		{
			// The field is shadowed only when the table-cards string is not "0,0,0". A place's
			// open hand is un-highlighted and then shadowed only when its cards string is neither
			// "0,0" nor empty.
			if(m_poker.m_tableCards!="0,0,0")
			{
				m_field.cardsPropertyShadowed();
			}
			foreach(ILGVPokerPlace place in m_places.Values)
			{
				if(place!=null && place.pokerPlace()!=null)
				if(place.pokerPlace().cards()!="0,0" && place.pokerPlace().cards()!="")
				{
					place.handOpen().cardsPropertyHighlighted(false);
					place.handOpen().cardsPropertyShadowed();
				}
			}
		}


		// set card properties (highlight and shadow) for all player cards and table cards
		public void setCardsProperties()
		{

			// Acts only in Shop state and only for the local player's place; in every other state,
			// or with no local place, nothing changes. The combination label is updated whether or
			// not the place is still in the hand.
			if(m_poker.m_state==VELDETOPoker.LGPokerState.LGPokerStateShop)
			{
				var p=m_poker.placeMy() as VELDETOPokerPlaceMy;
				if(p==null)
					return;
				if(p.m_placePoker==null)
					return;
				if(p.m_placeState==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame || p.m_placeState==VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn)
				{
					// The field cards and the player's own cards are each looked up with
					// cardsAnyFind using the place's bc() value, and each set is highlighted in
					// its own view.
					var cards=m_field.m_model.cardsAnyFind(p.bc());
					m_field.cardsPropertyHighlighted(cards);
                    var cardsMy = p.m_hand.cardsAnyFind(p.bc());
					if (p.m_placePoker.m_hand !=null) 
						p.m_placePoker.m_hand.cardsPropertyHighlighted(cardsMy);
				}
				else
				{
					m_field.cardsPropertyHighlighted(false);
					if(p.m_placePoker.m_hand !=null)
						p.m_placePoker.m_hand.cardsPropertyHighlighted(false);
				}
                p.m_placePoker.setCombination();
			}
		}

		public void cleanTableLabels()
		{
		}

		public void cleanTableHighlights()
		{
		}




		public void cleanChips()
		{
		}

		public void cleanChipsAnimated()
		{
		}

  

		// set pot value, by default clean if pot==0
		public void potSet(bool showZero=false)
		{
			// A positive pot is formatted with moneyFormatted3. Zero or less shows "0" only when
			// showZero is true and clears the label otherwise.
			var n=m_poker.pot();
			if(n>0)
				m_pot.text=LGCommon.moneyFormatted3(n);
			else if(showZero)
				m_pot.text="0";
			else
				m_pot.text="";
		}



		// animated fly of all places bets to field 
	    // also set pot value
		public void moveChipsToField()
		{
			// Bets fly in first, and the bank stack is updated after a 0.6 delay so the chips land
			// before it changes. m_bank is read now and carried as event data, so a later change
			// to m_bank does not affect this update.
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    place?.betFly();
			}
			LGApplication.app().sounds().playPokerClearBets(0f,1f);
			if(m_poker!=null)
				placeChipsOnFieldWithDelay(m_poker.m_bank,0.6f);
		}

		// set bank value to ???
		public void placeChipsOnField()
		{
			// The immediate form of the bank update: the same division by 100, then the pot label
			// is refreshed.
			long bank=m_poker.m_bank;
			m_stackBank.chipSum(bank/100);
			potSet();
		}


		// set bank value to ??? with delay (nedd for animated start after current animated finish)
		public void placeChipsOnFieldWithDelay(long cents, float delay=0)
		{
			// The handler is signed under an event name unique to this instance, and the event is
			// scheduled with the delay multiplied by 1000 (0.6 gives 600), carrying cents as its
			// data.
			eventSign(uniqueEvent("event_place_chips"), this.onPlaceChipsOnField);
			eventSchedule(uniqueEvent("event_place_chips"), 1, 0, (long)(delay*1000), cents);
		}
		// set bank value to ???
		public void onPlaceChipsOnField(Event e)
		{
			// The handler removes itself when the event has a name, so the subscription made in
			// placeChipsOnFieldWithDelay covers one firing.
			if(e.m_name!="")
				eventUnsign(e.m_name, this.onPlaceChipsOnField);
			// Unboxing to long works because placeChipsOnFieldWithDelay passes a long. A boxed int
			// here would throw InvalidCastException.
			long bank=(long)e.m_data;
			m_stackBank.chipSum(bank/100);
			potSet();
		}











		// move to front all places for pomrpahis animations
		public void drawPlacesBeforeWin()
		{
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    if (place != null)
				    place.drawBeforeWin();
			}
		}

		// hide tips
		public void tipsHide()
		{
			foreach(ILGVPokerPlace place in m_places.Values)
			{
			    if (place != null)
				    place.tipHide();
			}
		}

		// begin win combination for one lwinner
		public void drawWinPlace(object p)
		{
			// Takes object so it can be passed as untyped data. An argument that is not a place
			// returns silently.
			var place=p as ILGMPokerPlace;
			if(place==null)
				return;
			// When the table-cards string has at least three characters, all cards are shadowed
			// first. The winner's field cards are then unshadowed and highlighted, so only they
			// stand out.
			if(m_poker.m_tableCards.Length>=3)
			{
				cardsPropertyShadowedOnFinish();
				var cards=m_poker.m_field.cardsAnyFind(place.bc());
				m_field.cardsPropertyShadowed(cards,false);
				m_field.cardsPropertyHighlighted(cards);
				}
			place.placePoker().drawWin();
		}

		// end win combination delayed for all (places.length) winner
		public void drawWinEnd(object w)
		{
			// w must be a List<ILGMPokerPlace>; any other type leaves l null, and l.Count throws.
			// The field marks are cleared and the bank stack is set to 0.
			List<ILGMPokerPlace> l=w as List<ILGMPokerPlace>;
			m_field.cardsPropertyShadowed(false);
			m_field.cardsPropertyHighlighted(false);
			m_stackBank.chipSum(0);
			// Each winner gets its index and the total; three winners receive (0,3), (1,3) and
			// (2,3), so each place knows its position among them.
			for(int i=0;i<l.Count;i++)
			{
				l[i].placePoker().drawWinEnd(i,l.Count);
			}
		}
	}
}
