/*
 * Touch-driven hand that splits its cards into two rows and turns touches into swipes, clicks or
 * drags onto target cards. Raw screen touches arrive through the Vector2 overloads, which feed the
 * swipe recognizer and forward to the card under the finger or next to the current one. The
 * object-and-coordinate overloads track the current card, enlarge it on press, follow the finger
 * while dragging and snap it onto an available card. m_currentCard, m_currentIsSelected,
 * m_interfaceState and m_correct are shared across these handlers and reset on release or cancel.
 * Swipe and click callbacks hand the current card to the owner game, then clear the selection if
 * the card's model changed collection, or restore the card otherwise.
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
	public class EVRONIACardHandActive : EVRONIACardHandLine
	{
		public bool m_swiping;
		/// <summary>
		/// When true, the current card follows the finger and can snap onto an entry of
		/// m_availCards. The factory defaults it to false.
		/// </summary>
		public bool m_dragging;	
		private EVRONIASvipeGestureRecognizer m_recognizer;
	
		/// <summary>
		/// Drop targets for dragging. Cleared on every release and cancel; null entries are
		/// skipped.
		/// </summary>
		public List<EVRONIACard> m_availCards;
		
		/// <summary>
		/// Card being pressed, or null when none is.
		/// </summary>
		protected EVRONIACard m_currentCard;
		/// <summary>
		/// Card position captured at press; the card returns here on a release without a snap.
		/// </summary>
		protected Vector2 m_currentOld;
		/// <summary>
		/// Press point in the owner's local space; finger deltas are measured from it.
		/// </summary>
		protected Vector2 m_targetOld;
		/// <summary>
		/// True while the card sits snapped on a target from m_availCards.
		/// </summary>
		protected bool m_correct;
		/// <summary>
		/// m_index of the target the card last snapped to, sent to onDrag on release.
		/// </summary>
		protected int m_correctPlace;
		
		protected bool m_currentIsSelected;
		protected bool m_willSwipe;
		
		protected int m_interfaceState; // 0 - not selected, 1 - clicked, 2 - decided to be swiped	
		/// <summary>
		/// Held true while touchesMoved ends and re-begins the card, so rescaling guarded by it is
		/// skipped.
		/// </summary>
		protected bool m_scale;		
		
		// convenient order											
		protected List<EVRONIACard> m_row1;
		/// <summary>
		/// Cards placed after the first HandMaxCardsInRow, refilled by each placeCards.
		/// </summary>
		protected List<EVRONIACard> m_row2;
		
		
		/// <summary>
		/// Instantiates the prefab inside the named template RectTransform, links model and view
		/// both ways and applies layout defaults, then any overrides from props. It registers the
		/// hand with the owner's active objects, builds cards if the model holds any, and creates
		/// the swipe recognizer.
		/// </summary>
		public static EVRONIACardHandActive handActive ( VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, string templateName = "Player 0 Field", Dictionary<string,int> props = null )
		{
			var go = EVRONIACardSpriteStorage.current.HandActivePrefab.instantiate();
			
			var r = go.GetComponent<EVRONIACardHandActive>();
			
			r.m_owner = parent;
			r.m_player = place;

			var t = parent.find<RectTransform>( templateName ); // gets first element of type rectTransform, wich name==templateName; 

			go.transform.SetParent( t, false );			
			
			r.m_cardTemplate = t.transform.Find( "card" ).GetComponent<RectTransform>();
			r.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
			r.m_model = f;
			f.m_view = r;
			
			r.m_view = t.GetComponent<RectTransform>();
			
			r.m_swiping = true;
			r.m_dragging = false;			
			
			r.m_straight = true;
			
			r.m_nextCardInRowPosition = NEXT_CARD_RIGHT | NEXT_CARD_ABOVE;
			r.m_centerOffset = 0;

			if ( props != null )
			{
				foreach( string key in props.Keys )
				{
					// Each recognised key sets one field. Flags are true only for values above
					// zero, and unrecognised keys are ignored.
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
			
			// The rows must exist before restore, because restore leads through displayCards and
			// Animate into placeCards, which fills them.
			r.m_row1 = new List<EVRONIACard>();
			r.m_row2 = new List<EVRONIACard>();

			r.m_availCards = new List<EVRONIACard>();
			
			r.m_owner.m_activeObjects.Add ( r );
			
			if ( f.cards().Count != 0 )
			{
				r.restore ();
			}
			
			r.m_recognizer = new EVRONIASvipeGestureRecognizer();

			r.m_recognizer.m_isRound = true;
			r.m_recognizer.m_owner = r.m_owner;
			r.m_recognizer.m_target = r;
						
			return r;
		}
		
	
		/// <summary>
		/// Hides every card face and splits cards by index: with a limit of 8 and 11 cards, indices
		/// 0 to 7 go to row 1 and 8 to 10 to row 2. It then defers to the base layout.
		/// </summary>
		public override List<EVRONIACard> placeCards( List<EVRONIACard> pieceArray )
		{
			if( m_currentCard != null ) m_currentCard = null;
			
			m_row1.Clear ();
			m_row2.Clear ();
			
			for( int i = 0; i < pieceArray.Count; i++ )
			{
				EVRONIACard card = pieceArray[i];
				
				
				card.disclosed = false;
				
				if( i < HandMaxCardsInRow )
				{
					m_row1.Add ( card );
				}
				else
				{
					m_row2.Add ( card );
				}
			}
			
			return base.placeCards( pieceArray );
		}
		
		
		/// <summary>
		/// Records the model's collection before handing the card to the owner. If onSwipe moved it
		/// elsewhere, selection resets; otherwise the card is restored.
		/// </summary>
		public override void swipeUp()
		{
			if ( m_currentCard == null )
			{
				return;
			}
			
			VELDETOCardCollection location = m_currentCard.m_model.location ();   
			m_owner.onSwipe ( m_currentCard, 2 );

			// onSwipe may clear the current card or its model, so both are checked again before
			// use.
			if ( m_currentCard == null || m_currentCard.m_model == null )
			{
				return;
			}
			
			if( m_currentCard == null )
			{
				return;
			}
			
			if( m_currentCard.m_model.location() != location )
			{
				m_currentIsSelected = false;
				m_currentCard = null;
				m_interfaceState = 0;
			}
			else
			{
				m_currentCard.restore();
			}
		}
		
		/// <summary>
		/// Same flow as swipeUp with a different code passed to onSwipe.
		/// </summary>
		public override void swipeDown()
		{
			if ( m_currentCard == null )
			{
				return;
			}
			
			VELDETOCardCollection location = m_currentCard.m_model.location ();   
			
			m_owner.onSwipe ( m_currentCard, 1 );
			
			if ( m_currentCard == null || m_currentCard.m_model == null )
			{
				return;
			}
			
			if( m_currentCard.m_model.location() != location )
			{
				m_currentIsSelected = false;
				m_currentCard = null;
				m_interfaceState = 0;
			}
			else
			{
				m_currentCard.restore();
			}
		}
		
		public override void swipeLeft()
		{
			if ( m_currentCard == null )
			{
				return;
			}
			
			VELDETOCardCollection location = m_currentCard.m_model.location ();   
			
			m_owner.onSwipe ( m_currentCard, 3 );
			
			// As with up/down, the model is null-checked after onSwipe here.
			if ( m_currentCard == null || m_currentCard.m_model == null )
			{
				return;
			}
			
			if( m_currentCard.m_model.location() != location )
			{
				m_currentIsSelected = false;
				m_currentCard = null;
				m_interfaceState = 0;
			}
			else
			{
				m_currentCard.restore();
			}
		}
		
		/// <summary>
		/// Same flow as swipeUp with a different code passed to onSwipe.
		/// </summary>
		public override void swipeRight()
		{
			if ( m_currentCard == null )
			{
				return;
			}
			
			VELDETOCardCollection location = m_currentCard.m_model.location ();   
			
			m_owner.onSwipe ( m_currentCard, 4 );
			
			if ( m_currentCard == null || m_currentCard.m_model == null )
			{
				return;
			}
			
			if( m_currentCard.m_model.location() != location )
			{
				m_currentIsSelected = false;
				m_currentCard = null;
				m_interfaceState = 0;
			}
			else
			{
				m_currentCard.restore();
			}
		}
		
		/// <summary>
		/// Like the swipes, but when the card moved it only clears m_currentCard, leaving
		/// m_currentIsSelected and m_interfaceState unchanged.
		/// </summary>
		public override void click()
		{
			if ( m_currentCard == null )
			{
				return;
			}
			
			VELDETOCardCollection location = m_currentCard.m_model.location ();
			
			m_owner.onClick ( m_currentCard );
			
			if ( m_currentCard == null || m_currentCard.m_model == null )
			{
				return;
			}
			
			if( m_currentCard == null )
			{
				return;

			}
			
			if( m_currentCard.m_model.location() != location )
			{
				m_currentCard = null;
			}
			else
			{
				m_currentCard.restore();
			}
		}
		
		public override void touchesBegan( EVRONIAActiveObject obj, Vector2 coords )
		{
			// Screen coordinates are scaled by the application scale and mapped into the owner's
			// local space, so they compare with card positions.
			var point = m_owner.transform.worldToLocalMatrix.MultiplyPoint ( new Vector3( coords.x, coords.y ) * LGApplication.app().scale() );
			var f_pos = new Vector2( point.x, point.y );
			
			EVRONIACard card = obj as EVRONIACard;
			if( !m_cards.Contains ( card ) )
			{
				return;
			}
			
			m_currentCard = card;
			
			m_interfaceState = 1;
			
			// setAvailablePlaces reports whether the card has anywhere to go. If it has none, the
			// recognizer's gesture is ended at once so no swipe fires from this press.
			m_willSwipe = m_owner.setAvailablePlaces( m_currentCard.m_model.m_id );
			
			if( !m_willSwipe )
			{
				m_recognizer.touchesEnded( new Vector3( coords.x, coords.y, -1.0f ) );
			}
			
			m_correct = false;
			
			m_targetOld = f_pos;
			
			m_currentIsSelected = true;
			
			// Enlarges the card on a fresh press, but not on a re-press made from touchesMoved.
			if( !m_scale )
			{
				m_currentCard.scaleTo ( 1.46f, 1.47f, 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut ); // by 47pt as 95px was 70pt
			}
			
			m_currentOld = new Vector2 ( m_currentCard.x(), m_currentCard.y() );
		}
		
		
		public override void touchesMoved( EVRONIAActiveObject obj, Vector2 coords )
		{			
			var point = m_owner.transform.worldToLocalMatrix.MultiplyPoint ( new Vector3( coords.x, coords.y ) * LGApplication.app().scale() );
			var f_pos = new Vector2( point.x, point.y );
			
			EVRONIACard card = obj as EVRONIACard;
			
			if( !m_currentIsSelected )
			{
				return;
			}
			
			if( m_interfaceState == 0 )
			{
				return;
			}
			
			// State 1: the card is pressed but has not yet moved far enough to choose between
			// swipe, drag or moving to a neighbour.
			if( m_interfaceState == 1 )
			{
				int v_count1 = m_row1.Count;
				int v_offset;
				
				int v_fullWidth = ( int )m_view.rect.width;
				int v_cardWidthDiv2 = ( int )( card.GetComponent<RectTransform>().rect.width / 2.0f );
				
				// Spacing between row 1 cards, capped at half a card width. For example, width
				// 600, half card 40 and 6 cards give (600-40)/5 = 112, which is capped to 40.
				// Fewer than two cards give 0.
				if ( v_count1 < 2 ) v_offset = 0; else    
				{
					v_offset = ( v_fullWidth - v_cardWidthDiv2 ) / ( v_count1 - 1 );
				
					if( v_offset > v_cardWidthDiv2 )
					{
						v_offset = v_cardWidthDiv2;
					}
				}

				
				// A rise of more than a quarter card height enters state 2. The card starts
				// following the finger when dragging is on and there is no swipe target; otherwise
				// the recognizer is told a new swipe begins.
				if( f_pos.y - m_targetOld.y > ( card.GetComponent<RectTransform>().rect.height ) / 4.0f )
				{
					m_interfaceState = 2;
					
					if( m_dragging && !m_willSwipe )
					{
						m_currentCard.moveTo( m_currentOld.x - ( m_targetOld.x - f_pos.x ), m_currentOld.y - ( m_targetOld.y - f_pos.y ) );
					}
					else
					{
						m_recognizer.m_newSwipe = true;					
					}
					
					return;
					
				}
				else if( Mathf.Abs( m_targetOld.x - f_pos.x ) > v_offset )
				{							
					// For the last card in a row, a finger right of its x plus half its width
					// keeps the card.
					if( m_row1.IndexOf( m_currentCard ) == m_row1.Count - 1 && m_row1.Count > 0 ||
					    m_row2.IndexOf( m_currentCard ) == m_row2.Count - 1 && m_row2.Count > 0 )
					{
						if( m_currentCard.x() + m_currentCard.GetComponent<RectTransform>().rect.width / 2.0f < f_pos.x )
						{
							return;
						}
					}
					
					// For the first card in a row, a finger left of its x plus half its width
					// keeps the card.
					if( m_row1.IndexOf( m_currentCard ) == 0 ||
					    m_row2.IndexOf( m_currentCard ) == 0 )
					{
						if( m_currentCard.x() + m_currentCard.GetComponent<RectTransform>().rect.width / 2.0f > f_pos.x )
						{
							return;
						}
					}
					
					// didn't finish the swipe
					m_currentCard.touchesEnded( coords );
					return;
				}
				
				return;
			}
			
			// State 2 with the finger back below the press point and within half a card width
			// sideways: the card is ended and pressed again.
			if( f_pos.y - m_targetOld.y < 0.0f )
			{
					
				if( Mathf.Abs( m_targetOld.x - f_pos.x ) < ( card.GetComponent<RectTransform>().rect.width ) / 2.0f )
				{
					m_scale = true;
					card.touchesEnded( coords );
					card.touchesBegan( coords );
					m_scale = false;
				}
			}
			
			
			// Hit-tests the finger against each target's bounds in owner space. On the first frame
			// over a target, the card rotates to match it, shrinks to template size and tweens
			// onto the target's centre in this hand's space.
			if( m_dragging && !m_willSwipe )
			{
				for( int i = 0; i < m_availCards.Count; i++ )
				{
					EVRONIACard a = m_availCards[i];
					
					if( a == null )
					{
						continue;
					}
					
					Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds ( m_owner.transform, a.transform );
					
					if( Mathf.Abs( f_pos.x - bounds.center.x ) < a.GetComponent<RectTransform>().rect.width * 0.5f )
					{
						if( Mathf.Abs( f_pos.y - bounds.center.y ) < a.GetComponent<RectTransform>().rect.height * 0.5f )
						{
							m_correctPlace = a.m_index;

							if( !m_correct )
							{
								m_currentCard.rotateTo ( a.rotation (), 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut );
								m_currentCard.scaleTo( m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width,
							   		m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut );

								
								bounds = RectTransformUtility.CalculateRelativeRectTransformBounds ( this.transform, a.transform );
								m_currentCard.moveTo( bounds.center.x, bounds.center.y, 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut );
							}
							
							m_correct = true;
							
							return;
						}
					}
				}
				
				// Off every target: undo the snap if there was one, then follow the finger. For
				// example, a card at (100,50) pressed at (110,60) with the finger at (130,90)
				// moves to (120,80).
				if( m_correct )
				{
					m_currentCard.rotateTo ( 0.0f, 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut );
					m_currentCard.scaleTo ( 1.46f, 1.47f );// by 47pt as 95px was 70pt
				}
				m_correct = false;
					
				m_currentCard.moveTo( m_currentOld.x - ( m_targetOld.x - f_pos.x ), m_currentOld.y - ( m_targetOld.y - f_pos.y ) );
			}		
		
		}
		
		/// <summary>
		/// Without dragging or without a selection, the card is restored and the field reset, and
		/// the method stops there if nothing was selected. Otherwise an unsnapped card shrinks and
		/// returns to its press position. Then a snap made while dragging is reported through
		/// onDrag; anything else just reorders the cards.
		/// </summary>
		public override void touchesEnded( EVRONIAActiveObject obj, Vector2 coords )
		{			
			m_availCards.Clear();
		
			if( !m_dragging || !m_currentIsSelected )
			{
				if( m_currentCard != null )
				{
					m_currentCard.restore();
					m_owner.restoreField ();
				}
				
				if( !m_currentIsSelected )
				{
					m_currentCard = null;
					return;
				}
			}
			
			if( !m_scale && !m_correct )
			{
				m_currentCard.scaleTo( m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width,
				   							m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 0.5f, 0.0f, 
											EVRONIATweenBase.Method.EaseInOut );

				if( !m_correct || !m_dragging )
				{
					m_currentCard.moveTo( m_currentOld.x, m_currentOld.y, 0.5f, 0.0f, EVRONIATweenBase.Method.EaseInOut );
				}
			}

			
			if( m_correct && m_dragging )
			{
				m_owner.restoreField ();
				m_owner.onDrag ( m_currentCard, m_correctPlace, null );
			}
			else
			{
				arrange ();
				m_owner.restoreField ();
			}
			
			m_currentIsSelected = false;
			m_currentCard = null;
			m_interfaceState = 0;
		}
	    
		
	    /// <summary>
	    /// Shrinks an unsnapped card and clears the selection, without restoring the field or
	    /// reporting a drag.
	    /// </summary>
	    public override void touchesCancelled( EVRONIAActiveObject obj, Vector2 coords )
		{	
			m_availCards.Clear();
			
			if( !m_scale && !m_correct )
			{
				if( m_currentCard != null )
				{
					m_currentCard.scaleTo ( m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width, 
					                       m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 
					                       0.5f, 0.0f, EVRONIATweenBase.Method.EaseInOut );
				}
			}
			
			m_interfaceState = 0;
			m_currentIsSelected = false;
			m_currentCard = null;
	    }

		
		// Bypass method
		
		public override void touchesBegan(Vector2 touch)   // was: CGPoint
		{
			Vector3 point1 = new Vector3 ( touch.x, touch.y, 0.0f );
			
			m_recognizer.touchesBegan ( point1 );
			
			if( m_currentCard != null || !m_owner.isTouchesAvailable ())
			{
				return;
			}
			
			logMsg ( "EVRONIACardHandActive Touches began" + touch.ToString() );
			
			EVRONIACard card = m_owner.hitTest( touch ) as EVRONIACard;

			if( card != null && m_cards.Contains( card ) )
			{
				card.touchesBegan( touch );
			}
		}
		
		/// <summary>
		/// Finds the current card's row and index and steps the index toward the finger's side. If
		/// forwarding the move releases the card, the neighbour at that index is pressed when it
		/// lies within two card widths. For example, with index 3 in row 1 and the finger to its
		/// left, card 2 is pressed.
		/// </summary>
		public override void touchesMoved(Vector2 touch)   // was: CGPoint
		{		
			Vector3 point1 = new Vector3 ( touch.x, touch.y, 0.0f );
			
			m_recognizer.touchesMoved ( point1 );
			
			int index = -1;
			int row = 1;
			
			if( m_currentCard != null )
			{
				index = m_row1.IndexOf ( m_currentCard );
				
				if( index < 0 )
				{
					row = 2;
					index = m_row2.IndexOf ( m_currentCard );
				}
				
				if( m_currentCard.x() > point1.x )
				{
					index--;
				}
				else
				{
					index++;
				}
				
				m_currentCard.touchesMoved( touch );
			}
			
			if( m_currentCard == null )
			{
				EVRONIACard card = null;
				
				if( row == 1 )
				{
					if( index > -1 && index < m_row1.Count )
					{
						card = m_row1[ index ];
					}
				}
				else
				{
					if( index > -1 && index < m_row2.Count )
					{
						card = m_row2[ index ];
					}
				}
				
				if( card != null )
				{
					if( Mathf.Abs( card.x() - point1.x) < card.GetComponent<RectTransform>().rect.width * 2.0f )
					{
						logMsg ( "New card in sequence began" );
						card.touchesBegan( touch );
					}
				}
			}
		}
		
		public override void touchesEnded(Vector2 touch)  // was: CGPoint
		{
			Vector3 point1 = new Vector3 ( touch.x, touch.y, 0.0f );
			
			m_recognizer.touchesEnded ( point1 );
			
			if( m_currentCard != null )
			{
				m_currentCard.touchesEnded( touch );
			}
		}
		
		/// <summary>
		/// A cancel ends the recognizer gesture the same way a release does.
		/// </summary>
		public override void touchesCancelled( Vector2 touch ) // was: CGPoint
		{
			Vector3 point1 = new Vector3 ( touch.x, touch.y, 0.0f );
			
			m_recognizer.touchesEnded ( point1 );
			
			if( m_currentCard != null )
			{
				m_currentCard.touchesEnded( touch );
			}
		}		
		
		/// <summary>
		/// Unregisters from the owner's active objects before the base destroy removes card views.
		/// </summary>
		public override void destroy() 
		{
			m_owner.m_activeObjects.Remove( this );
			
			m_recognizer = null;
			
			base.destroy ();
		}
		
		/// <summary>
		/// Raises the cards in list order, so later cards draw above earlier ones.
		/// </summary>
		public void arrange()
		{
			for( var i = 0; i < m_cards.Count; i++ ){
				
				var cur = m_cards[ i ] as EVRONIACard;
				if ( cur == null ) {
					continue;
				}
				
				m_owner.bringSubviewToFront( cur );
			}
		}
	}
}
