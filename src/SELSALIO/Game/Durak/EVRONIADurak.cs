/*
 * Drives the Durak table view. It builds the trump, deck, discard and field card views from the
 * VELDETODurak model, and it keeps the remaining-card counter and the seat views in step with that
 * model. It turns taps, swipes, drags and the two buttons into the model calls turn, take, pass
 * and phase. The views are built lazily by whichever of onEnterAsPlayer, onGameBegin or
 * onLoadRecoverData runs first while m_durak is null, and onDestroy clears m_durak so the next
 * entry builds them again. During a take, the field cards swing through a chain of rotation
 * callbacks that runs until takeFinish clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Durak.Place;

namespace SELSALIO.Game.Durak
{
	public class EVRONIADurak: EVRONIAGame, ILGVDurak
	{
		[NonSerialized]	public	EVRONIACardDeck					m_deck;
		[NonSerialized]	public	EVRONIACardTrash				m_trash;
		[NonSerialized]	public	EVRONIACardField				m_field;
		[NonSerialized]	public	VELDETODurak					m_durak;
		[NonSerialized]	public	EVRONIACardTrump				m_trump;
		[NonSerialized]	public	Text						m_cardCount;
		[NonSerialized]	private	int							m_offset;
		/// <summary>
		/// Set by takeStart and cleared by takeFinish and onDestroy, so the take animation is
		/// scheduled at most once per take.
		/// </summary>
		[NonSerialized]	protected bool							m_isTakesStarted;
		/// <summary>
		/// Teamplay backdrops for the player and watcher modes; onDestroy keeps objects named
		/// Back22P and Back22W when it clears the children.
		/// </summary>
		[SerializeField]	protected		GameObject			back22P;
		[SerializeField]	protected		GameObject			back22W;

		protected override sealed void onEnterAsCreator()	{}
		protected override sealed void onLeaveAsCreator()	{}

		protected override sealed void onEnterAsWaiter()	{}
		protected override sealed void onLeaveAsWaiter()	{onDestroy();}

		/// <summary>
		/// The watcher backdrop is always hidden here, and the player backdrop is shown only in
		/// teamplay; the views are built only while m_durak is still null.
		/// </summary>
		protected override sealed void onEnterAsPlayer	()		
		{
			back22W.SetActive(false);
			if (m_model.m_convention.m_teamplay){
                back22P.SetActive(true);
            }
            else{
                back22P.SetActive(false);
            }
			if (m_durak==null)
			{
				m_durak	= m_model as VELDETODurak;


				// Create Trump.
				m_trump	= EVRONIACardTrump.trump(m_durak.m_trump,this,"Trump","Suit",true,true,false);


				// Create Deck.
				m_deck = EVRONIACardDeck.deck(m_durak.m_deck,this,"Deck");

				// Create Trash.
				m_trash = EVRONIACardTrash.trash(m_durak.m_trash,this,"Trash");			

				// Create Field.
				m_field = EVRONIACardField.field(m_durak.m_field,this,"Field",1);

				// Find Card Count
				m_cardCount	= find<Text>("CardCount");
				if (m_cardCount!=null)
				{
					m_cardCount.text	= "";
				}
			}
		}
		protected override sealed void onLeaveAsPlayer	()	{onDestroy();}

		protected override sealed void onEnterAsWatcher	()	
		{
			back22P.SetActive(false);
			if (m_model.m_convention.m_teamplay){
                back22W.SetActive(true);
            }
            else{
                back22W.SetActive(false);
            }
		}
		protected override sealed void onLeaveAsWatcher	()	{onDestroy();}

		/// <summary>
		/// Repeats the lazy build of onEnterAsPlayer; whichever runs first creates the views, and
		/// the other finds m_durak already set and does nothing.
		/// </summary>
		protected override sealed void onGameBegin		(bool begin)	
		{
			if (m_durak==null)
			{
				m_durak	= m_model as VELDETODurak;

				// Create Trump.
				m_trump	= EVRONIACardTrump.trump(m_durak.m_trump,this,"Trump","Suit",true,true,false);

				// Create Deck.
				m_deck = EVRONIACardDeck.deck(m_durak.m_deck,this,"Deck");

				// Create Trash.
				m_trash = EVRONIACardTrash.trash(m_durak.m_trash,this,"Trash");			

				// Create Field.
				m_field = EVRONIACardField.field(m_durak.m_field,this,"Field",1);

				// Find Card Count
				m_cardCount	= find<Text>("CardCount");
				if (m_cardCount!=null)
				{
					m_cardCount.text	= "";
				}
			}
		}

		/// <summary>
		/// Clearing m_durak makes the next enter, game begin or recovery rebuild every view.
		/// </summary>
		protected override sealed void onDestroy			()
		{
			m_durak		= null;
			m_isTakesStarted	= false;

			// GetComponentsInChildren includes this transform itself, hence the t!=transform test;
			// every other descendant not named Back22P or Back22W is detached and destroyed.
			Transform[]	tt	= transform.GetComponentsInChildren<Transform>();
			foreach (Transform t in tt)
			{
				if (t.gameObject.name != "Back22P" && t.gameObject.name != "Back22W" && t!=transform)
				{
					// Unity's Destroy takes effect at the end of the frame, so detaching first
					// keeps the dying objects out of lookups under this transform made later in
					// the same frame.
					t.SetParent(null);
					Destroy(t.gameObject);
				}
			}
			base.onDestroy();
		}

		/// <summary>
		/// When the views already exist, recovery only refreshes them; otherwise it builds them,
		/// showing the trump card face only when isEmpty() is false.
		/// </summary>
		protected override sealed void onLoadRecoverData	(LGData data, bool immediate)
		{
			if (m_durak!=null)
			{
				m_trump.m_showCard	= (m_durak.isEmpty()==false);
				m_trump.update();

				if (m_cardCount!=null)
				{
					// The counter is the deck's card count plus one while isEmpty() is false, the
					// same test that shows the trump: 10 cards in the deck display as 11.
					m_cardCount.text	= (m_durak.m_deck.cardCount()+(m_durak.isEmpty()? 0 : 1))+"";
				}

				// The immediate flag applies to this restore only and is reset so later field
				// updates are not forced immediate.
				m_field.m_immediate	= immediate;
				m_field.restore();
				m_field.m_immediate	= false;

				// -1 refreshes the seats without revealing a card, since
				// EVRONIADurakPlace.showstart ignores values below 1.
				updateDurak(-1);
				// A takes() value of 1 starts the take animation; the flag in takeStart keeps a
				// repeated call from scheduling it twice.
				if (m_durak.takes()==1)
				{
					takeStart();
				}
			}
			else
			{
				m_durak	= m_model as VELDETODurak;

				// Create Trump.
				m_trump	= EVRONIACardTrump.trump(m_durak.m_trump,this,"Trump","Suit",!m_durak.isEmpty(),true,false);

				// Create Deck.
				m_deck = EVRONIACardDeck.deck(m_durak.m_deck,this,"Deck");

				// Create Trash.
				m_trash = EVRONIACardTrash.trash(m_durak.m_trash,this,"Trash");			

				// Create Field.
				m_field = EVRONIACardField.field(m_durak.m_field,this,"Field",1);

				// Find Card Count
				m_cardCount	= find<Text>("CardCount");
				if (m_cardCount!=null)
				{
					m_cardCount.text	= (m_durak.m_deck.cardCount()+(m_durak.isEmpty()? 0 : 1))+"";
				}

				if (m_durak.takes()==1)
				{
					takeStart();
				}
			}
		}

		/// <summary>
		/// Refreshes the counter and the local hand view, then passes showstart to every seat's
		/// showstart as the card id to reveal.
		/// </summary>
		public void updateDurak(int showstart)
		{
			if (m_durak==null)
			{
				return;
			}
			if (m_cardCount!=null)
			{
				m_cardCount.text	= (m_durak.m_deck.cardCount()+(m_durak.isEmpty()? 0 : 1))+"";
			}


			VELDETOGamePlace	my			= m_durak.placeMy();
			if (my!=null)
			{
				EVRONIADurakPlaceMy	myview		= my.m_view as EVRONIADurakPlaceMy;
				myview.updateDurak();
			}


			foreach (EVRONIAGamePlace v in m_places.Values)
			{
				if (v.isMyPlace())
				{
					EVRONIADurakPlaceMy	place	= v as EVRONIADurakPlaceMy;
					place.showstart(showstart);
				}
				else
				{
					EVRONIADurakPlace	place	= v as EVRONIADurakPlace;
					place.showstart(showstart);
				}
			}
		}

		/// <summary>
		/// Puts a placeholder card into each field slot the model lists for this card id and adds
		/// it to the local hand's m_availCards. Returns true only when exactly one slot is listed,
		/// and false for none, for several, or with no local seat.
		/// </summary>
		public override bool setAvailablePlaces(int card)
		{
			List<int>				places	= m_durak.getAvail()[card];

			if (places.Count==0)
			{
				return false;
			}

			VELDETOGamePlace		my		= m_durak.placeMy();
			if (my==null)
			{
				return false;
			}

			foreach (int index in places)
			{
				EVRONIACard	iv	= EVRONIACard.card(EVRONIACardSpriteStorage.current.CardPrefab, this);
				if (LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac())
				{
					iv.m_active	= true;
				}

				// Prepare card.
				iv.transform.SetParent(m_field.transform);
				iv.m_index	= index;
				// An index past the end pads the list with nulls first: with 3 cards and index 5,
				// nulls go to slots 3 and 4 and the placeholder to 5; an index inside the list
				// overwrites that slot.
				if (index<m_field.cards().Count)
				{
					m_field.cards()[index]	= iv;
				}
				else
				{
					while (index>m_field.cards().Count)
					{
						m_field.cards().Add(null);
					}
					m_field.cards().Add(iv);
				}
				(my.m_view as EVRONIADurakPlaceMy).m_hand.m_availCards.Add(iv);
			}

			// The hand view of the chosen card becomes the field's rotation template before the
			// field is laid out.
			m_field.m_rotationTemplate	= (my as VELDETODurakPlace).m_hand.cardFind(card).m_view as EVRONIAObject;
			m_field.displayCards();

			if (places.Count==1)
			{
				// Take or Pass.
				return true;
			}

			// Turn ?
			return false;
		}
		/// <summary>
		/// Undoes the placeholders listed in the field's m_availCards by taking each out of the
		/// field list and destroying it, then animates the remaining cards back into place.
		/// </summary>
		public override void restoreField()
		{
			logMsg("restoreField");

			m_field.m_rotationTemplate	= null;

			// Remove extra non placed cards.
			if (m_field.m_availCards.Count>0)
			{
				for (int i=0;i<m_field.m_availCards.Count;++i)
				{
					EVRONIACard	iv		= m_field.m_availCards[i];
					int		i2		= m_field.cards().IndexOf(iv);

					// If onSwipe has already put a real card into a placeholder's slot, Contains
					// is false and the placeholder is only destroyed.
					if (m_field.cards().Contains(iv))
					{
						// A placeholder in the last slot at an even index is removed, and one in
						// the second-last slot followed by null removes both slots. Any other is
						// set to null so the later cards keep their indices: [A, B, P] and [A, B,
						// P, null] both become [A, B].
						if (i2==(m_field.cards().Count-1) && i2%2==0)
						{
							m_field.cards().RemoveAt(i2);
						}
						else
						if (i2==(m_field.cards().Count-2) && m_field.cards()[i2+1]==null)
						{
							m_field.cards().RemoveAt(i2);
							m_field.cards().RemoveAt(i2);
						}
						else
						{
							m_field.cards()[i2]	= null;
						}
					}
					iv.destroy();
				}
				m_field.m_availCards.Clear();


				// Animate field restore
				List<EVRONIACard>	cards	= new List<EVRONIACard>();
				for (int i=0;i<m_field.cards().Count;++i)
				{
					cards.Add(m_field.cards()[i] as EVRONIACard);
				}

				// The list handed to Animate always has an even count, so 3 cards get a trailing
				// null.
				if (cards.Count%2!=0)
				{
					cards.Add(null);
				}
				LGEvent		e1		= LGEvent.lgEvent("",0, this, cards);
				m_field.Animate(e1);
			}
		}
		/// <summary>
		/// Only direction 2 plays the card and returns true, whether or not a turn is sent; any
		/// other direction returns false.
		/// </summary>
		public override bool onSwipe	(EVRONIAGameObject obj, int direction)									
		{
			if (direction==2)
			{
				EVRONIACard	iv	= obj as EVRONIACard;

				// While a placeholder is showing, the real card takes its slot in the field list,
				// tweens to its position and to the template's size over 0.35 seconds, and the
				// hand is laid out again without it.
				if (m_field.m_availCards.Count>0)
				{
					if (m_field.m_availCards[0]!=null)
					{
						if (m_field.cards().Contains(m_field.m_availCards[0]))
						{
							m_field.cards()[m_field.cards().IndexOf(m_field.m_availCards[0])]	= iv;
							iv.transform.SetParent(m_field.transform);
							iv.moveTo(m_field.m_availCards[0].x(),m_field.m_availCards[0].y(), 0.35f, 0f, EVRONIATweenBase.Method.EaseInOut);
							iv.scaleTo(	m_field.m_cardTemplate.rect.width	/(iv.transform as RectTransform).rect.width,
											m_field.m_cardTemplate.rect.height	/(iv.transform as RectTransform).rect.height,
											0.35f, 0f, EVRONIATweenBase.Method.EaseInOut);
							iv.bringToFront();

							(placeMy() as EVRONIADurakPlaceMy).m_hand.m_wasCardTemporaryRemoved	= true;
							(placeMy() as EVRONIADurakPlaceMy).m_hand.cards().Remove(iv);


							List<EVRONIACard>		cards	= new List<EVRONIACard>();
							for (int i=0;i<(placeMy() as EVRONIADurakPlaceMy).m_hand.cards().Count;++i)
							{
								cards.Add((placeMy() as EVRONIADurakPlaceMy).m_hand.cards()[i] as EVRONIACard);
							}
							(placeMy() as EVRONIADurakPlaceMy).m_hand.placeCards(cards);
						}
					}
				}
				iv.touchesCancelled(new Vector2(0,0));
				// The turn goes to the first field index the model lists for this card id; a
				// missing entry or an empty list sends no turn.
				Dictionary<int, List<int>>	avail	= m_durak.getAvail();

				if (avail!=null && avail.ContainsKey(iv.m_model.m_id) && avail[iv.m_model.m_id]!=null && avail[iv.m_model.m_id].Count>0)
				{
					m_durak.turn(iv.m_model.m_id,avail[iv.m_model.m_id][0]);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// A click plays the card the same way as a swipe in direction 2.
		/// </summary>
		public override bool onClick	(EVRONIAGameObject obj)			 										{return onSwipe(obj,2);}
		/// <summary>
		/// The turn for the dropped slot is sent first. The card enters the field list only if that
		/// slot already exists, with no null padding as in setAvailablePlaces.
		/// </summary>
		public override bool onDrag		(EVRONIAGameObject obj, int place, EVRONIAGameObject dst)					{logMsg("Turn Card"); EVRONIACard iv = obj as EVRONIACard; m_durak.turn(iv.m_model.m_id,place); iv.bringToFront();
																												if (place>-1 && place<m_field.cards().Count)
																												{
																													iv.transform.SetParent(m_field.transform);
																													m_field.cards()[place]	= iv;
																												}
																												return true;}
		public override void onButtonRedTouch	(ILGVGamePlaceMy place)				{logMsg("Take"); m_durak.take();}
		/// <summary>
		/// The green button ends the phase when the local seat's m_phaseEnd is set, and passes
		/// otherwise.
		/// </summary>
		public override void onButtonGreenTouch	(ILGVGamePlaceMy place)				{logMsg("Pass"); if ((placeMy() as EVRONIADurakPlaceMy).m_phaseEnd) {m_durak.phase();} else {m_durak.pass();}}

		/// <summary>
		/// Runs once per scheduled event: it unsigns and unschedules itself, then rotates each
		/// field card that has a model to -5 with onRotateEnd1 chained to keep it swinging.
		/// </summary>
		private void takeStart(LGEvent e)
		{
			eventUnsign(e.m_name, takeStart);
			eventUnschedule(e.m_name);

			foreach (EVRONIACard iv in m_field.cards())
			{
				if (iv!=null && iv.m_model!=null)
				{
					iv.onRotateEnd	= onRotateEnd1;
					iv.rotate2(-5.0f,0.15f,0);
				}
			}
		}
		/// <summary>
		/// The flag keeps repeated calls from signing and scheduling the event again before
		/// takeFinish.
		/// </summary>
		public void takeStart()
		{
			if (m_isTakesStarted==false)
			{
				m_isTakesStarted	= true;
				eventSign("takeStart",takeStart);
				eventSchedule("takeStart",1,1000,1000,this);
			}
		}
		/// <summary>
		/// Only sets the callback, so the added card joins the swing once a rotation on it ends; it
		/// does not start rotating here.
		/// </summary>
		public void takeAdd(ILGVCard iv)
		{
			EVRONIACard	card	= iv as EVRONIACard;
			if (card==null)
			{
				return;
			}

			card.onRotateEnd	= onRotateEnd1;
		}

		/// <summary>
		/// onRotateEnd1 and onRotateEnd2 hand off to each other, swinging a card between 5 and -5
		/// in 0.15 second steps until onRotateEnd is cleared.
		/// </summary>
		private void onRotateEnd1(EVRONIAObject o)
		{
			o.onRotateEnd	= onRotateEnd2;
			o.rotate2(	 5.0f,0.15f,0);
		}
		private void onRotateEnd2(EVRONIAObject o)
		{
			o.onRotateEnd	= onRotateEnd1;
			o.rotate2(	-5.0f,0.15f,0);
		}

		/// <summary>
		/// Clearing onRotateEnd breaks the chain, so these handlers queue no further rotation; the
		/// cards' last angle is not reset here.
		/// </summary>
		public void takeFinish()
		{
			m_isTakesStarted	= false;

			foreach (EVRONIACard iv in m_field.cards())
			{
				if (iv!=null)
				{
					iv.onRotateEnd	= null;
				}
			}

		}

		protected override void onGameEnd	(VELDETOGameResult result)									{clear();}

		/// <summary>
		/// Each container is cleaned only if it was built, and the counter is left blank.
		/// </summary>
		protected override void onClear		()
		{
			if (m_deck 	 != null)
				m_deck.clean();
			if (m_field  != null)
				m_field.clean();
			if (m_trash  != null)
				m_trash.clean();

			if (m_cardCount!=null)
			{
				m_cardCount.text	= "";
			}
		}
	}
}
