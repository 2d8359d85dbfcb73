/*
 * Active hand where taps replace swipes and drags: the first tap selects a card and a further tap
 * acts on it. A press only remembers the card. Releasing on that same card selects it, moves the
 * selection to it from another card, or, when it was already selected and has somewhere to go,
 * clicks it and deselects. Raw touches are hit-tested directly without the swipe recognizer, and a
 * raw press on an available card marks it as the target. The next deselect then reports that
 * target through onDrag. The hand also redisplays itself on each application screen event.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card
{
	[System.Serializable]
	public class EVRONIACardHandActiveClick : EVRONIACardHandActive
	{
		protected EVRONIACard m_selectedCard;

		/// <summary>
		/// Builds like the base factory but from the click prefab. It leaves m_swiping and
		/// m_dragging at their prefab values unless props set them, creates no recognizer and
		/// subscribes to the screen event.
		/// </summary>
		public static new EVRONIACardHandActiveClick handActive ( VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, string templateName = "Player 0 Field", Dictionary<string,int> props = null )
		{
			var go = EVRONIACardSpriteStorage.current.HandActiveClickPrefab.instantiate();
			
			go.transform.SetParent ( parent.transform, false );
			
			var r = go.GetComponent<EVRONIACardHandActiveClick>();
			
			r.m_owner = parent;
			r.m_player = place;
			
			var t = parent.find<RectTransform>( templateName ); // gets first element of type rectTransform, wich name==templateName; 

			go.transform.SetParent( t, false );
			
			r.m_cardTemplate = t.transform.Find( "card" ).GetComponent<RectTransform>();
			r.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
			r.m_model = f;
			f.m_view = r;
			
			r.m_view = t.GetComponent<RectTransform>();
			
			r.m_straight = true;
			
			r.m_nextCardInRowPosition = NEXT_CARD_RIGHT | NEXT_CARD_ABOVE;
			r.m_centerOffset = 0;

			if ( props != null )
			{
				foreach( string key in props.Keys )
				{
					if ( key == "m_swiping" ) r.m_swiping = ( props [ key ] > 0 ); else
					if ( key == "m_dragging" ) r.m_dragging = ( props [ key ] > 0 ); else
					if ( key == "m_groupSuits" ) r.m_groupSuits = ( props [ key ] > 0 ); else
					if ( key == "m_straight" ) r.m_straight = ( props [ key ] > 0 ); else
					if ( key == "m_centerOffset" ) r.m_centerOffset = props [ key ]; else
					if ( key == "m_minOffset" ) r.m_minOffset = props [ key ]; else
					if ( key == "m_maxOffset" ) r.m_maxOffset = props [ key ]; else
					if ( key == "m_nextCardInRowPosition" ) r.m_nextCardInRowPosition = props [ key ]; else
					if ( key == "m_avatarTopmost" ) r.m_avatarTopmost = ( props [ key ] > 0 );
				}
			}
			
			r.m_row1 = new List<EVRONIACard>();
			r.m_row2 = new List<EVRONIACard>();

			r.m_availCards = new List<EVRONIACard>();
			
			r.m_owner.m_activeObjects.Add ( r );
			
			if ( f.cards().Count != 0 )
			{
				r.restore ();
			}
			

			// Each application screen event redisplays the cards with no delay.
			r.eventSign ( "/event/application/screen", r.onScreen );
			
			return r;
		}
		
		protected void onScreen( LGEvent e )
		{
			displayCards ( 0.0f );
		}
		
		/// <summary>
		/// Only remembers the pressed card; selection waits for release on that same card.
		/// </summary>
		public override void touchesBegan( EVRONIAActiveObject obj, Vector2 coords )
		{			
			EVRONIACard card = obj as EVRONIACard;
			if( !m_cards.Contains( card ) )
			{
				return;
			}
			
			m_currentCard = card;
		}
		
		/// <summary>
		/// Moves are ignored, so a card never follows the finger.
		/// </summary>
		public override void touchesMoved( EVRONIAActiveObject obj, Vector2 coords )
		{			
		}
		
		public override void touchesEnded( EVRONIAActiveObject obj, Vector2 coords )
		{					
			if( obj != m_currentCard )
			{
				return;
			}
			
			if( m_selectedCard == null )
			{
				selectCard( m_currentCard );
			}
			else
			if( m_selectedCard != m_currentCard )
			{
				deselectCard ( m_selectedCard );
				selectCard( m_currentCard );
			}
			else
			if( m_willSwipe )
			{
				click ();
				deselectCard ( m_selectedCard );
			}
			
			m_currentCard = null;
		}
		
		/// <summary>
		/// Looks up places using m_currentCard's id, so the caller must set m_currentCard to the
		/// card first, as both callers do.
		/// </summary>
		protected void selectCard( EVRONIACard c )
		{
			m_selectedCard = c;
			
			m_willSwipe = m_owner.setAvailablePlaces( m_currentCard.m_model.m_id );
			
			m_correct = false;
			
			m_currentIsSelected = true;
			
			if( !m_scale )
			{
				m_selectedCard.scaleTo ( 1.46f, 1.47f, 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut ); // by 47pt as 95px was 70pt
			}
		}
		
		/// <summary>
		/// After selectCard, m_currentIsSelected is true and the first block is skipped. An
		/// unsnapped card shrinks back, a marked target is reported through onDrag, and otherwise
		/// the cards are reordered; the field is reset either way.
		/// </summary>
		protected void deselectCard( EVRONIACard c )
		{
			m_availCards.Clear();
			
			if( !m_currentIsSelected )
			{
				if( m_selectedCard != null )
				{
					m_selectedCard.restore();
					m_owner.restoreField ();
				}
				
				if( !m_currentIsSelected )
				{
					m_selectedCard = null;
					return;
				}
			}
			
			if( !m_scale && !m_correct )
			{
				m_selectedCard.scaleTo( m_cardTemplate.rect.width / m_selectedCard.GetComponent<RectTransform>().rect.width,
				                       m_cardTemplate.rect.height / m_selectedCard.GetComponent<RectTransform>().rect.height, 0.5f, 0.0f, 
				                       EVRONIATweenBase.Method.EaseInOut );
			}

			
			if( m_correct )
			{
				m_owner.onDrag ( m_selectedCard, m_correctPlace, null );
				
			}
			else
			{
				arrange ();
			}
			m_owner.restoreField ();
			
			m_currentIsSelected = false;
			m_selectedCard = null;
		}
		
		
		// Bypass method
		
		public override void touchesBegan(Vector2 touch)   // was: CGPoint
		{
			if( m_currentCard != null || !m_owner.isTouchesAvailable ())
			{
				return;
			}
			
			logMsg ( "EVRONIACardHandActiveClick Touches began" + touch.ToString() );
			
			EVRONIACard card = m_owner.hitTest( touch ) as EVRONIACard;

			if( card != null && m_cards.Contains( card ) )
			{
				card.touchesBegan( touch );
			}
			else
			if( card != null && m_availCards.Contains ( card ) )
			{
				m_correctPlace = card.m_index;
				m_correct = true;
			}
		}
		
		public override void touchesMoved(Vector2 touch)   // was: CGPoint
		{
			EVRONIACard card = m_owner.hitTest( touch ) as EVRONIACard;

			if( card != null && m_cards.Contains( card ) )
			{
				card.touchesMoved( touch );
			}
		}
		
		/// <summary>
		/// A release anywhere but on a hand card deselects, which reports a target marked by the
		/// press.
		/// </summary>
		public override void touchesEnded(Vector2 touch)  // was: CGPoint
		{
			EVRONIACard card = m_owner.hitTest( touch ) as EVRONIACard;

			if( card != null && m_cards.Contains( card ) )
			{
				card.touchesEnded( touch );
			}
			else
			{
				if( m_selectedCard != null )
				{
					deselectCard ( m_selectedCard );
				}
			}
			
			m_currentCard = null;
		}
		
		/// <summary>
		/// Handled exactly like a release.
		/// </summary>
		public override void touchesCancelled( Vector2 touch ) // was: CGPoint
		{
			EVRONIACard card = m_owner.hitTest( touch ) as EVRONIACard;

			if( card != null && m_cards.Contains( card ) )
			{
				card.touchesEnded( touch );
			}
			else
			{
				if( m_selectedCard != null )
				{
					deselectCard ( m_selectedCard );
				}
			}
			
			m_currentCard = null;
		}
	}
}
