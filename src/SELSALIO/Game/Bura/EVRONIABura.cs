/*
 * A Unity view that drives a Bura table for the local player. The first of onEnterAsPlayer,
 * onGameBegin or onLoadRecoverData to run binds to the VELDETOBura model and builds the trump,
 * deck, field and turner views; the m_bura null check stops the later ones from building them
 * again. updateBura turns the model's allowed card groups into the modes for the local player:
 * play-all (m_all), a combo of five or more (m_comboCards), or a single largest group
 * (m_maxCards). Swipes and clicks toggle hand cards into the selection m_cards, which swipe lays
 * out in the turner. The red and green buttons send a choice to the model as comma-joined card
 * IDs. updateBura must run before any swipe or button handler, because m_cards and the other lists
 * are only created there.
 */
using SELSALIO.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Bura
{
	/// <summary>
	/// Each field below is rebuilt from the model by updateBura and read by the swipe and button
	/// handlers.
	/// </summary>
	public class EVRONIABura: EVRONIAGame, ILGVBura
	{
		[NonSerialized]
		public EVRONIACardDeck m_deck;
		[NonSerialized]
		public EVRONIACardField m_field;
		[NonSerialized]
		public EVRONIACardFieldActive m_turner;
		[NonSerialized]
		public VELDETOBura m_bura;
		[NonSerialized]
		public EVRONIACardTrump m_trump;
		
		/// <summary>
		/// IDs of the hand cards the player has selected, in the order picked; swipe puts
		/// m_cards[k] into row k of the turner.
		/// </summary>
		[NonSerialized]
		public List<int> m_cards;
		/// <summary>
		/// The groups of card IDs the model allows to be played together; a selection is valid when
		/// one group contains all of it.
		/// </summary>
		[NonSerialized]
		public List<List<int>> m_availCards;
		/// <summary>
		/// Comma-joined IDs of the only largest group of at most four cards; null when there is a
		/// tie for largest or the shortcut is cleared by a manual selection.
		/// </summary>
		[NonSerialized]
		public string m_maxCards;
		/// <summary>
		/// The first group of five or more entries whose first entry equals the local place minus
		/// one, copied whole including that first entry.
		/// </summary>
		[NonSerialized]
		public List<int> m_comboCards;
		
		/// <summary>
		/// True when the local player is next and exactly one group of fewer than five entries
		/// exists, so a single swipe plays it.
		/// </summary>
		protected bool m_all;
	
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
		/// Leaving as waiter, player or watcher tears down every child view through onDestroy.
		/// </summary>
		protected sealed override void onLeaveAsWaiter()
		{
			onDestroy();
		}
	
		/// <summary>
		/// Unlike onGameBegin, this always creates the turner and does not call m_trump.update().
		/// </summary>
		protected sealed override void onEnterAsPlayer()
		{
			if (m_bura != null) {
				return;
			}
			m_bura = m_model as VELDETOBura;
			
			if (true) {
				m_trump = EVRONIACardTrump.trump(m_bura.m_trump, this, "Trump", "Suit");
				// The trump view shows only the suit, not the trump card itself.
				m_trump.m_showCard = false;
				m_trump.m_showSuit = true;
			}
			if (true) {
				m_deck = EVRONIACardDeck.deck(m_bura.m_deck, this, "Deck");
			}
			if (true) {
				m_field = EVRONIACardField.field(m_bura.m_field, this, "Field", 1);
			}
			if (true) {
				m_turner = EVRONIACardFieldActive.fieldA(m_bura.m_turner, this, "Turner", 1, null);
				m_turner.m_swiping = true;
				m_turner.m_straight = true;
			}
		}
	
		protected sealed override void onLeaveAsPlayer()
		{
			onDestroy();
		}
	
		protected sealed override void onEnterAsWatcher()
		{
		}
	
		protected sealed override void onLeaveAsWatcher()
		{
			onDestroy();
		}
	
		/// <summary>
		/// Runs setup only if no earlier hook has done it; the turner is created only when
		/// placeMy() finds a seat for the local player.
		/// </summary>
		protected sealed override void onGameBegin(bool begin)
		{
			if (m_bura != null) {
				return;
			}
			m_bura = m_model as VELDETOBura;
			
			if (true) {
				m_trump = EVRONIACardTrump.trump(m_bura.m_trump, this, "Trump", "Suit");
				m_trump.m_showCard = false;
				m_trump.m_showSuit = true;
				m_trump.update();
			}
			if (true) {
				m_deck = EVRONIACardDeck.deck(m_bura.m_deck, this, "Deck");
			}
			if (true) {
				m_field = EVRONIACardField.field(m_bura.m_field, this, "Field", 1);
			}
			if (placeMy() != null) {
				m_turner = EVRONIACardFieldActive.fieldA(m_bura.m_turner, this, "Turner", 1, null);
				m_turner.m_swiping = true;
				m_turner.m_straight = true;
			}
		}
	
		/// <summary>
		/// Clearing m_bura lets the next entry hook rebuild the views. GetComponentsInChildren also
		/// returns this transform, so it is skipped. Each other descendant is unparented before
		/// Destroy, because Unity destroys objects only at the end of the frame and would otherwise
		/// leave them in the hierarchy until then.
		/// </summary>
		protected sealed override void onDestroy()
		{
			m_bura = null;
			Transform[] tt = transform.GetComponentsInChildren<Transform>();
			foreach (Transform t in tt) {
				if (t != transform) {
					t.SetParent(null);
					Destroy(t.gameObject);
				}
			}
			base.onDestroy();
		}
	
		/// <summary>
		/// Restores the field with the immediate flag for this call only, or builds the views as
		/// onGameBegin does. It then highlights the field cards played by one seat and reapplies
		/// the selection modes.
		/// </summary>
		protected sealed override void onLoadRecoverData(LGData data, bool immediate)
		{
			if (m_bura != null) {
				m_field.m_immediate = immediate;
				m_field.restore();
				m_field.m_immediate = false;
			} else {
				m_bura = m_model as VELDETOBura;
				
				if (true) {
					m_trump = EVRONIACardTrump.trump(m_bura.m_trump, this, "Trump", "Suit");
					m_trump.m_showCard = false;
					m_trump.m_showSuit = true;
					m_trump.update();
				}
				if (true) {
					m_deck = EVRONIACardDeck.deck(m_bura.m_deck, this, "Deck");
				}
				if (true) {
					m_field = EVRONIACardField.field(m_bura.m_field, this, "Field", 1);
				}
				if (placeMy() != null) {
					m_turner = EVRONIACardFieldActive.fieldA(m_bura.m_turner, this, "Turner", 1, null);
					m_turner.m_swiping = true;
					m_turner.m_straight = true;
				}
			}
			if (m_field.m_model.cardCount() > 0) {
				// b starts at the zero-based index of the next player and steps back one seat per
				// loop, wrapping from 0 to placeCount()-1. Example: 4 seats and next()=1 give b=0,
				// and one step gives b=3.
				int b = m_bura.next()-1;
				for (int i=0; i<m_field.m_model.cardCountNoGap() / (m_field.m_model.cardCount() / m_field.m_rows); i++) {
					b--;
					if (b < 0) {
						b = m_bura.placeCount()-1;
					}
				}
				VELDETOCardSet set = VELDETOCardSet.set();
				int p1 = m_bura.current();
				// During the Place phase, when current equals next, the highlighted seat is the
				// one before next, wrapping from 1 to placeCount().
				if (m_bura.current() == m_bura.next() && m_bura.phase() == (int)VELDETOBura.BuraPhase.Place) {
					p1 = (m_bura.next() == 1) ? m_bura.placeCount() : m_bura.next()-1;
				}
				for (int i=0; i<m_field.cards().Count; i++) {
					// Adding placeCount keeps the left side non-negative, because C# % keeps the
					// dividend's sign. Example: 4 seats, p1=2, b=3 gives (2-1-3+4)%4=2, so field
					// slots 2, 6, 10 and so on are selected.
					if ((p1-1-b+m_bura.placeCount()) % m_bura.placeCount() == i % m_bura.placeCount()) {
						set.cardAdd(m_field.m_model.cardAt(i));
					}
				}
				m_field.cardsPropertyHighlighted(set, true, true);
				m_field.cardsPropertyShadowed(set, false, true);
				// With dynamic facedown only the selected cards are marked undisclosed; otherwise
				// every field card is.
				if (m_bura.m_facedown == (int)Convention.VELDETOBuraConvention.VELDETOBuraFacedown.FacedownDynamic) {
					m_field.cardsPropertyDisclosed(set, false, true);
				} else {
					m_field.cardsPropertyDisclosed(false);
				}
			}
			updateBura();
		}
		
		/// <summary>
		/// Rebuilds all selection state from the model, which discards any current selection.
		/// </summary>
		public void updateBura()
		{
			if (m_bura == null) {
				return;
			}
			m_cards = new List<int>();
			m_comboCards = new List<int>();
			m_availCards = new List<List<int>>();
			m_maxCards = null;
			for (int i=0; i<m_bura.getAvail().Count; i++) {
				m_availCards.Add(m_bura.getAvail()[i]);
			}
			m_all = false;
			// The play-all mode is only checked when the player is next, and it excludes every
			// other mode.
			if (m_bura.next() == m_adapterHelper.m_myPlace && m_availCards.Count == 1 && m_availCards[0].Count < 5) {
				m_all = true;
			} else {
				for (int i=0; i<m_availCards.Count; i++) {
					List<int> list = m_availCards[i];
					if (list.Count >= 5 && list[0] == m_adapterHelper.m_myPlace-1) {
						for (i=0; i<list.Count; i++) {
							m_comboCards.Add(list[i]);
						}
						break;
					}
				}
				// Example of the largest-group pick: group sizes 3, 3, 4 set the first 3, clear it
				// on the tie, then set the 4. Sizes 3, 3, 2 end with null.
				if (m_bura.current() == m_adapterHelper.m_myPlace) {
					int max = 0;
					for (int i=0; i<m_availCards.Count; i++) {
						List<int> list = m_availCards[i];
						if (list.Count <= 4) {
							if (list.Count > max) {
								max = list.Count;
								string s = list[0].ToString();
								for (int j=1; j < list.Count; j++) {
									s = s+","+list[j].ToString();
								}
								m_maxCards = s;
							} else if (list.Count == max) {
								m_maxCards = null;
							}
						}
					}
				}
			}
			VELDETOGamePlace place = m_bura.placeMy();
			if (place != null) {
				(place.m_view as EVRONIABuraPlaceMy).updateBura();
			}
		}
		
		/// <summary>
		/// Up or left swipes are handled and return true. A card in the local hand goes to swipeUp;
		/// any other card, such as one already in the turner, goes to swipeDown, which toggles it
		/// back.
		/// </summary>
		public override bool onSwipe(EVRONIAGameObject obj, int direction)
		{
			if (direction == (int)LGCardDirection.Up || direction == (int)LGCardDirection.Left) {
				logMsg("Turn Card");
				EVRONIACard card = obj as EVRONIACard;
				if (card.m_model.location() == (placeMy() as EVRONIABuraPlaceMy).m_hand.m_model) {
					swipeUp(card);
				} else {
					swipeDown(card);
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// A click is handled as an upward swipe.
		/// </summary>
		public override bool onClick(EVRONIAGameObject obj)
		{
			return onSwipe(obj, (int)LGCardDirection.Up);
		}
		 
		/// <summary>
		/// Plays the first available group, for example [3,17,22] as "3,17,22"; with no groups
		/// nothing is sent.
		/// </summary>
		public override void onButtonRedTouch(ILGVGamePlaceMy place)
		{
			if (m_availCards != null && m_availCards.Count > 0) {
				string s = m_availCards[0][0].ToString();
				for (int j=1; j < m_availCards[0].Count; j++) {
					s = s+","+m_availCards[0][j].ToString();
				}
				m_bura.turn(s);
			}
		}

		public void comboTry()
		{
			if (m_comboCards != null && m_comboCards.Count > 0) {
				combo();
			}
		}

		/// <summary>
		/// Sends the combo only when it holds at least five entries.
		/// </summary>
		public void combo()
		{
			if (m_comboCards.Count < 5) {
				return;
			}
			string s = m_comboCards[0].ToString();
			for (int j=1; j < m_comboCards.Count; j++) {
				s = s+","+m_comboCards[j].ToString();
			}
			m_bura.combo(s);
		}

		/// <summary>
		/// Priority: a bura claim when m_winByBura is 2 and both the field and the selection are
		/// empty, then the largest-group shortcut, then the selection. The last branch indexes
		/// m_cards[0], so it expects at least one selected card.
		/// </summary>
		public override void onButtonGreenTouch(ILGVGamePlaceMy place)
		{
			if (m_bura.m_winByBura == 2 && m_field.cards().Count == 0 && m_cards.Count == 0) {
				m_bura.bura();
				return;
			}
			if (m_maxCards != null) {
				m_bura.turn(m_maxCards);
				m_maxCards = null;
				return;
			}
			string s = m_cards[0].ToString();
			for (int j=1; j < m_cards.Count; j++) {
				s = s+","+m_cards[j].ToString();
			}
			m_bura.turn(s);
		}

		protected override void onGameEnd(VELDETOGameResult result)
		{
			clear();
		}

		/// <summary>
		/// Only views that have already been built are cleaned.
		/// </summary>
		protected override void onClear()
		{
			if (m_deck != null) {
				m_deck.clean();
			}
			if (m_field != null) {
				m_field.clean();
			}
		}

		public void swipeDown(EVRONIACard currentCard)
		{
			swipe(currentCard);
		}

		/// <summary>
		/// Priority: a combo is sent first, then play-all, and otherwise the card is toggled.
		/// </summary>
		public void swipeUp(EVRONIACard currentCard)
		{
			if (m_comboCards != null && m_comboCards.Count > 0) {
				logMsg("Combo!");
				combo();
				return;
			}
			// The hand is laid out again without any selected cards, then the red button plays the
			// only available group.
			if (m_all) {
				logMsg("All!");
				List<EVRONIACard> cardsNew = new List<EVRONIACard>();
				cardsNew = new List<EVRONIACard>();
				VELDETOCardHand hand = (m_bura.placeMy() as VELDETOBuraPlace).m_hand;
				for (int i=0; i<hand.cardCount(); i++) {
					int p1 = hand.cardAt(i).m_id;
					EVRONIACard card = hand.cardAt(i).m_view as EVRONIACard;
					if (!m_cards.Contains(p1)) {
						card.transform.SetParent((hand.m_view as EVRONIACardHandActive).transform); 
						cardsNew.Add(card);
					}
				}
				(hand.m_view as EVRONIACardHandActive).placeCards(cardsNew);
				onButtonRedTouch(null);
				return;
			}
			swipe(currentCard);
		}

		/// <summary>
		/// Toggles the card in m_cards if the new selection still fits a group. It then lays the
		/// selection into the turner and lays the rest of the hand back into the hand view.
		/// </summary>
		public void swipe(EVRONIACard currentCard)
		{
			int i;
			EVRONIACard card;
			List<EVRONIACard> cardsNew = new List<EVRONIACard>();
			VELDETOCardHand hand = (m_bura.placeMy() as VELDETOBuraPlace).m_hand;
			// A rejected card is not added; laying the hand out again returns it to its hand
			// position.
			if (currentCard == null || !checkAvail(currentCard)) {
				logMsg("!Avail ((");
				
				cardsNew = new List<EVRONIACard>();
				for (i=0; i<hand.cardCount(); i++) {
					int p1 = hand.cardAt(i).m_id;
					card = hand.cardAt(i).m_view as EVRONIACard;
					if (!m_cards.Contains(p1)) {
						card.transform.SetParent((hand.m_view as EVRONIACardHandActive).transform); 
						cardsNew.Add(card);
					}
				}
				(hand.m_view as EVRONIACardHandActive).placeCards(cardsNew);
				
				return;
			}
			
			// Any manual change drops the largest-group shortcut.
			m_maxCards = null;
			
			if (m_cards.Contains(currentCard.m_model.m_id)) {
				m_cards.Remove(currentCard.m_model.m_id);
			} else {
				m_cards.Add(currentCard.m_model.m_id);
			}
			// pos is the index of the first empty field slot. Field slot i is column i %
			// placeCount and row i / placeCount, and the selection fills column pos. Example: 3
			// seats, 6 slots, slot 0 filled and slot 1 empty give pos=1, so two selected cards go
			// to slots 1 and 4.
			int pos = 0;
			if (m_bura.m_field.cardCount() > 0) {
				for (int i1=0; i1<m_bura.m_field.cardCount() && m_bura.m_field.cardAt(i1) != null; i1++) {
					pos++;
				}
				for (i=0; i<m_bura.m_field.cardCount(); i++) {
					if (i % m_bura.placeCount() != pos) {
						cardsNew.Add(null);
					} else if (i / m_bura.placeCount() >= m_cards.Count) {
						cardsNew.Add(null);
					} else {
						int id = m_cards[i / m_bura.placeCount()];
						card = hand.cardFind(id).m_view as EVRONIACard;
						if (card != null) {
							bringSubviewToFront(card);
							card.transform.SetParent(m_turner.transform);
						}
						card.disclosed = false;
						cardsNew.Add(card);
					}
				}
			} else {
				// With an empty field each selected card is followed by placeCount-1 gaps.
				// Example: 3 seats and 2 cards give [c0,null,null,c1,null,null].
				for (i=0; i<m_cards.Count; i++) {
					int id = m_cards[i];
					card = hand.cardFind(id).m_view as EVRONIACard;
					if (card != null) {
						bringSubviewToFront(card);
						card.transform.SetParent(m_turner.transform);
					}
					card.disclosed = false;
					cardsNew.Add(card);
					for (int i1=1; i1<m_bura.placeCount(); i1++) {
						cardsNew.Add(null);
					}
				}
			}
			logMsg("PlaceCards"+cardsNew.Count.ToString());
			m_turner.m_availCards = new List<EVRONIACard>();
			m_turner.placeCards(cardsNew);
			
			// Unselected hand cards are moved back under the hand view and laid out again.
			cardsNew = new List<EVRONIACard>();
			for (i=0; i<hand.cardCount(); i++) {
				int p1 = hand.cardAt(i).m_id;
				card = hand.cardAt(i).m_view as EVRONIACard;
				if (!m_cards.Contains(p1)) {
					card.transform.SetParent((hand.m_view as EVRONIACardHandActive).transform); 
					cardsNew.Add(card);
				}
			}
			(hand.m_view as EVRONIACardHandActive).placeCards(cardsNew);
			
			VELDETOGamePlace place = m_bura.placeMy();
			if (place != null) {
				(place.m_view as EVRONIABuraPlaceMy).updateBura2();
			}
		}

		/// <summary>
		/// Checks the selection as it would be after toggling currentCard: removed if present,
		/// added otherwise. An empty result is accepted. Example: selection {5}, tapping card 9,
		/// group [5,9,12] gives true; group [5,12] alone gives false.
		/// </summary>
		public bool checkAvail(EVRONIACard currentCard)
		{
			List<int> list = new List<int>();
			for (int i=0; i<m_cards.Count; i++) {
				if (m_cards[i] != currentCard.m_model.m_id) {
					list.Add(m_cards[i]);
				}
			}
			if (!m_cards.Contains(currentCard.m_model.m_id)) {
				list.Add(currentCard.m_model.m_id);
			}
			if (list.Count == 0) {
				return true;
			}
			for (int i=0; i<m_availCards.Count; i++) {
				List<int> list1 = m_availCards[i];
				if (list1.Count >= list.Count) {
					bool containsAll = true;
					for (int j=0; j<list.Count; j++) {
						if (!list1.Contains(list[j])) {
							containsAll = false;
						}
					}
					if (containsAll) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// True only when some group has exactly as many entries as the selection and contains
		/// every selected ID; an empty selection gives false.
		/// </summary>
		public bool checkStrongAvail()
		{
			List<int> list = new List<int>();
			for (int i=0; i<m_cards.Count; i++) {
				list.Add(m_cards[i]);
			}
			if (list.Count == 0) {
				return false;
			}
			for (int i=0; i<m_availCards.Count; i++) {
				List<int> list1 = m_availCards[i];
				if (list1.Count == list.Count) {
					bool containsAll = true;
					for (int j=0; j<list.Count; j++) {
						if (!list1.Contains(list[j])) {
							containsAll = false;
						}
					}
					if (containsAll) {
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// True when no group larger than the selection contains all of it, so the selection cannot
		/// be extended. Example: selection {5,9} with group [5,9,12] gives false; with group [5,9]
		/// only it gives true.
		/// </summary>
		public bool checkAuto()
		{
			for (int i=0; i<m_availCards.Count; i++) {
				List<int> list1 = m_availCards[i];
				if (list1.Count > m_cards.Count) {
					bool containsAll = true;
					for (int j=0; j<m_cards.Count; j++) {
						if (!list1.Contains(m_cards[j])) {
							containsAll = false;
						}
					}
					if (containsAll) {
						return false;
					}
				}
			}
			return true;
		}
	}
}
