/*
 * Keeps the list of card views for a hand in step with the hand's model and lays those views out,
 * either at once or after a scheduled delay. restore and placeCard copy each model card's view
 * into m_cards in model order, and put null in the slot of a gap or of a card with no view.
 * restore also creates new views when m_cards is empty and no card was temporarily removed.
 * displayCards gathers the non-null views and passes them to Animate, which reparents, raises and
 * sets the disclosed flag of each card before calling the overridable placeCards layout hook.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card
{
	[System.Serializable]
	public class EVRONIACardHand : EVRONIACardCollection
	{
		public EVRONIAGameObject m_player;
		
		/// <summary>
		/// When true, Animate sets each card's disclosed to false; when false, it sets disclosed to
		/// true.
		/// </summary>
		public bool m_allowsUserInteraction = false;
		/// <summary>
		/// Cleared by placeCard and removeCard. When true, restore rebuilds m_cards from existing
		/// model views even if the list is empty, instead of creating new card objects.
		/// </summary>
		public bool m_wasCardTemporaryRemoved = false;
		
		
		/// <summary>
		/// Layout hook: this version positions nothing and returns the list unchanged, so
		/// subclasses override it to arrange cards.
		/// </summary>
		public virtual List<EVRONIACard> placeCards( List<EVRONIACard> pieceArray )
		{
			return pieceArray;
		}
		
		/// <summary>
		/// Shared by every hand and incremented once per delayed display, so each scheduled event
		/// gets its own name, for example placeCardsHand_1, then placeCardsHand_2.
		/// </summary>
		private static int g_handCtr = 0;
		
		
		public override void displayCards( float delay )
		{
			List<EVRONIACard> pieceArray = new List<EVRONIACard> (  );

			for ( var j = 0; j < m_cards.Count; j++ ) {
				if ( m_cards[ j ] != null ) {
					EVRONIACard curCard = m_cards[ j ] as EVRONIACard;
					pieceArray.Add ( curCard );
				}
			}
			
			// With zero delay, Animate runs synchronously on an event with an empty name, which
			// tells Animate there is no subscription to remove.
			if( delay == 0.0f ) {
				Animate( LGEvent.lgEvent ( "", 0, this, pieceArray ) );
			}
			else {
				// The handler is subscribed under this unique name and unsubscribed by Animate
				// when the event arrives. The delay is in seconds and is scheduled in
				// milliseconds, so 0.25 becomes 250.
				string c_eventName = "placeCardsHand_" + ++g_handCtr;
				eventSign( c_eventName, Animate);
				eventSchedule( c_eventName, 1, 0L, ( long)( delay * 1000 ), pieceArray );
			}
		}
		
		public void Animate( LGEvent e )
		{
			if( e.m_name != "" ){
				eventUnsign ( e.m_name, Animate );
			}
			
			List<EVRONIACard> pieceArray = e.m_data as List<EVRONIACard>;
			
			for ( var j = 0; j < pieceArray.Count; j++ ) {
				
				EVRONIACard cur = pieceArray[ j ];
				if ( cur == null ) {
					continue;
				}
				
				cur.transform.SetParent ( this.transform );	
				
				
				m_owner.bringSubviewToFront ( cur );
				
								
				if( m_allowsUserInteraction ) {
					cur.disclosed = false;
					placeCards ( pieceArray );
				}
				else {
					cur.disclosed = true;
					placeCards ( pieceArray );
				}				
			}
			
		}
		
		/// <summary>
		/// Removes each card view from the owner and unlinks view and model in both directions,
		/// then empties the list; null slots are skipped.
		/// </summary>
		public override void destroy()
		{
			foreach( EVRONIACard item in m_cards ) {
				if( item == null ) {
					continue;
				}
				m_owner.removeChild( item );
				item.m_model.m_view = null;
				item.m_model = null;
			}
			m_cards.Clear();
		}
		
		/// <summary>
		/// Ignores its arguments and rebuilds all of m_cards from the model's card order, so slot i
		/// always matches model card i, with null for gaps and viewless cards.
		/// </summary>
		public override void placeCard( ILGVCard card, int pos )
		{
			m_wasCardTemporaryRemoved = false;
			m_cards.Clear ();
			
			
			for( int i = 0; i < this.m_model.cards().Count; i++ ){
				
				VELDETOCard c = this.m_model.cards()[i];
				
				if( c.m_gap )
				{
					m_cards.Add ( null );
					Debug.LogError ( "!!!!!!!!!!!!!!!!!!!!!!! Gap in card hand - IMPOSSIBLE !!!!!!!!!!!!!!!" );
				}
				else
				if( c.m_view == null )
				{
					m_cards.Add ( null );
					Debug.LogError ( "!!!!!!!!!!!!!!!!!!!!!!! CARD WITHOUT VIEW in card hand - IMPOSSIBLE !!!!!!!!!!!!!!!" );
				}
				else
				{
					m_cards.Add ( c.m_view );
				}
			}
		}
		
		public override void removeCard( ILGVCard card )
		{
			m_cards.Remove ( card );
			m_wasCardTemporaryRemoved = false;
		}
		
		public override void restore()
		{			
			if( m_model == null )
			{
				return;
			}
			
			// When the list already holds entries or a card was temporarily removed, existing
			// views are reused; new views are only created on the path below.
			if( m_cards.Count != 0 || m_wasCardTemporaryRemoved )
			{
				m_cards.Clear ();
				
				for( int i = 0; i < this.m_model.cards().Count; i++ )
				{
					VELDETOCard c = this.m_model.cards()[i];
	
					if( c.m_gap )
					{
						m_cards.Add ( null );
					}
					else
					if( c.m_view == null )
					{
						m_cards.Add ( null );
					}
					else
					{
						m_cards.Add ( c.m_view );
					}
				}
				
				displayCards ( 0.0f );
				return;
			}
			
			for( int i = 0; i < this.m_model.cards().Count; i++ ){
				VELDETOCard c = this.m_model.cards()[i];
				
				if( c.m_gap )
				{
					m_cards.Add ( null );
					continue;
				}
				
				// Creates a view for each non-gap model card and links model and view both ways.
				// It then places the view at the template card's position, sized to the template.
				EVRONIACard card = EVRONIACard.card ( m_cardPrefab, m_owner );
				ILGVCard curCard = card;
				card.m_model = c;
				c.m_view = card;

				
				
				m_owner.bringSubviewToFront( card );
				
				// The scale is template size divided by card size; for example, a template 100
				// wide over a card 200 wide gives 0.5.
				card.scaleTo ( m_cardTemplate.rect.width / card.GetComponent<RectTransform>().rect.width, 
				    m_cardTemplate.rect.height / card.GetComponent<RectTransform>().rect.height );
				
				card.transform.SetParent ( transform );
				card.transform.position = m_cardTemplate.transform.position;
				
				m_cards.Add ( curCard );
			}
			displayCards ( 0.0f );
		}
	}
}
