/*
 * Keeps a list of card views and sets five display flags on them: active, highlighted, shadowed,
 * disclosed and freezed. Each flag can be set in three ways: on every card at once, on cards
 * picked by a card set, or after a delay. A delayed call signs a handler to a fresh event name and
 * schedules that event with its arguments packed as the payload. The handler then unsigns itself
 * and calls the immediate form. Clearing either fades cards out and unlinks each one from its
 * model when its fade ends (clean), or unlinks them all at once (cleanImmediate); both empty
 * m_cards before returning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Sound;

namespace SELSALIO.Game.Common.Card
{
    public class EVRONIACardCollection : EVRONIAActiveObject, ILGVCardCollection
    {
        /// <summary>
        /// Static, so one counter is shared by every collection instance. Each delayed call
        /// pre-increments it, so the first event name ends in "_1" and every call gets a new
        /// suffix, even when two delays overlap.
        /// </summary>
        protected static int g_vcollectionCtr = 0;
        public EVRONIAObject m_cardPrefab = null;

        public RectTransform m_view = null;
        public RectTransform m_cardTemplate = null;
        public bool m_immediate;
        public VELDETOCardCollection m_model = null;

        //Current cards.
        protected List<ILGVCard> m_cards = null;

        /// <summary>
        /// Replaces the null field initializer with an empty list. cards() and the loops below
        /// therefore never meet a null list.
        /// </summary>
        public EVRONIACardCollection()
        {

            m_cards = new List<ILGVCard>();
        }

        //Adding a card.
        public virtual void placeCard(ILGVCard card, int pos) { }

        //Removing a card.
        public virtual void removeCard(ILGVCard card) { }

        //Displaying the cards from.
        public virtual void displayCardsFrom(float delay) {}

        //Displaying the cards to.
        public virtual void displayCardsTo(float delay) {}

        //Getting the cards.
        public virtual List<ILGVCard> cards()
        {
            // Hands out the live list itself, not a copy, so a caller that adds or removes entries
            // changes this collection's contents directly.
            return m_cards;
        }

        //Setting the delay.
        public virtual void setDelay(float delay) { }

        //Displaying cards.
        public virtual void displayCards(float delay) { }

        //Destroying the view.
        public virtual void destroy()
        {

        }

        //Cleaning the collection.
        public virtual void clean()
        {

            // The loop casts each entry to EVRONIACard, so every non-null entry in m_cards must be an
            // EVRONIACard.
            foreach(EVRONIACard card in m_cards)
            {

                // The list may hold null slots; they are skipped here and in every other loop over
                // m_cards.
                if (card == null) continue;

                // Sets the fade-end callback before starting the fade, so onDestroyCard runs for
                // each card once its alpha reaches zero.
                card.onAlphaEnd = onDestroyCard;
                // Fades to alpha 0 over the card's own animation duration, with 0 as the last
                // argument.
                card.alphaTo(0, card.m_animationDuration, 0);   
                
            }

            // The list is emptied at once while the fades are still running. The callbacks fire
            // later for cards no longer listed, which is why onDestroyCard works on the card it is
            // given and never looks it up in m_cards.
            m_cards.Clear();
        }
        /// <summary>
        /// Fade-end callback for clean. It detaches the card from the owner when there is one and
        /// clears the model-to-view link in both directions, so the model no longer refers to this
        /// view.
        /// </summary>
        public void onDestroyCard(EVRONIAObject card){

            EVRONIACard c = card as EVRONIACard;

            if(m_owner != null){

                m_owner.removeChild(c);
            }
            if(c.m_model != null){

                c.m_model.m_view = null;    
            }
            c.m_model = null;  
        }

        //Cleaning immediately the collection.
        public virtual void cleanImmediate()
        {

            // Does the same unlinking as onDestroyCard, but synchronously and with no fade, so
            // every card is detached before the list is cleared.
            foreach (EVRONIACard card in m_cards)
            {

                if (card == null) continue;

                if (m_owner != null)
                {

                    m_owner.removeChild(card);
                }
                if (card.m_model != null)
                {

                    card.m_model.m_view = null;
                }
                card.m_model = null;
                
            }

            m_cards.Clear();
        } 

        //Changing the active state of the cards.
        public void cardsPropertyActive(VELDETOCardSet cards, 
                                        bool active, bool modify)
        {
            
            // A null set means "all cards", so the call is routed to the overload that sets the
            // same value on every eligible card.
            if(cards == null){

                cardsPropertyActive(active);
                return;
            }
            
            // With modify, every eligible card in this collection is written. Cards whose model is
            // in the set get the value, and all others get its opposite. For example, with cards
            // A, B and C and the set {B}, active=true leaves B active and A and C inactive.
            if(modify){
            
                foreach(EVRONIACard card in m_cards){
                    
                    if(card == null) continue;
                    if(card.m_model == null) continue;
                    // Gap entries are never touched by any of the property setters, so they keep
                    // whatever flags they already have.
                    if(card.m_model.m_gap == true) continue;
        
                    // Membership is tested by model object, so a view counts as in the set only
                    // while its m_model reference is the one the set holds.
                    if(cards.cards().Contains(card.m_model)){
                        
                        card.m_active = active;
                    }
                    else{
                        
                        card.m_active = !active;
                    }
                }
            }
            else{
            
                // Without modify, only the set's cards are visited, and cards outside the set keep
                // their current state. A set card is changed only if its view is listed in this
                // collection, so views belonging to other collections are left alone.
                foreach(VELDETOCard card in cards.cards()){
                    
                    if(m_cards.Contains(card.m_view)){
                        
                        (card.m_view as EVRONIACard).m_active = active;
                    }
                }
            }
        }

        //Changing the highlighted state of the cards.
        public virtual void cardsPropertyHighlighted(VELDETOCardSet cards, 
                                                     bool highlighted, bool modify)
        {
            
            // Same selection rules as the active setter (null set, modify, membership by model),
            // applied to the highlighted flag; unlike the others this overload is virtual.
            if(cards == null){
                
                cardsPropertyHighlighted(highlighted);
                return;
            }
            
            // The modify branch sets highlighted on set members and its opposite on every other
            // non-gap card.
            if(modify){
            
                foreach(EVRONIACard card in m_cards){
                    
                    if(card == null) continue;

                    if(card.m_model == null) continue;
                    if(card.m_model.m_gap == true) continue;
                    
                    if(cards.cards().Contains(card.m_model)){
                        
                        card.highlighted = highlighted;
                    }
                    else{
                        
                        card.highlighted = !highlighted;
                    }
                }
            }
            else{
                
                foreach(VELDETOCard card in cards.cards()){
                    
                    if(m_cards.Contains(card.m_view)){
                        
                        (card.m_view as EVRONIACard).highlighted = highlighted;
                    }
                }
            }
        }

        //Changing the shadowed state of the cards.
        public void cardsPropertyShadowed(VELDETOCardSet cards, 
                                          bool shadowed, bool modify)
        {
            
            // Shadowed follows the same three-way choice: null set, modify, or only the set's own
            // views.
            if(cards == null){
                
                cardsPropertyShadowed(shadowed);
                return;
            }
            
            // With modify, shadowed=true on the set {B} of A, B, C shadows B and unshadows A and
            // C.
            if(modify){
            
                foreach(EVRONIACard card in m_cards){
                    
                    if(card == null) continue;

                    if(card.m_model == null) continue;
                    if(card.m_model.m_gap == true) continue;
                    
                    if(cards.cards().Contains(card.m_model)){
                        
                        card.shadowed = shadowed;
                    }
                    else{
                        
                        card.shadowed = !shadowed;
                    }
                }
            }
            else{
                
                foreach(VELDETOCard card in cards.cards()){
                    
                    if(m_cards.Contains(card.m_view)){
                        
                        (card.m_view as EVRONIACard).shadowed = shadowed;
                    }
                }
            }
        }

        //Changing the disclosed state of the cards.
        public void cardsPropertyDisclosed(VELDETOCardSet cards, 
                                           bool disclosed, bool modify)
        {
            
            // Disclosed uses the same routing; a null set delegates to the all-cards overload.
            if(cards == null){
                
                cardsPropertyDisclosed(disclosed);
                return;
            }
            
            // With modify, every non-gap card is written, members with the value and non-members
            // with its opposite.
            if(modify){
            
                foreach(EVRONIACard card in m_cards){
                    
                    if(card == null) continue;

                    if(card.m_model == null) continue;
                    if(card.m_model.m_gap == true) continue;
                    
                    if(cards.cards().Contains(card.m_model)){
                        
                        card.disclosed = disclosed;
                    }
                    else{
                        
                        card.disclosed = !disclosed;
                    }
                }
            }
            else{
                
                foreach(VELDETOCard card in cards.cards()){
                    
                    if(m_cards.Contains(card.m_view)){
                        
                        (card.m_view as EVRONIACard).disclosed = disclosed;
                    }
                }
            }
        }

        //Changing the freezed state of the cards.
        public void cardsPropertyFreezed(VELDETOCardSet cards, 
                                         bool freezed, bool modify)
        {
            
            // Freezed uses the same routing as the other four flags.
            if(cards == null){
                
                cardsPropertyFreezed(freezed);
                return;
            }
            
            // With modify, set members get the value and non-members its opposite; gap and
            // modelless cards are skipped.
            if(modify){
            
                foreach(EVRONIACard card in m_cards){
                    
                    if(card == null) continue;

                    if(card.m_model == null) continue;
                    if(card.m_model.m_gap == true) continue;
                    
                    if(cards.cards().Contains(card.m_model)){
                        
                        card.freezed = freezed;
                    }
                    else{
                        
                        card.freezed = !freezed;
                    }
                }
            }
            else{
                
                foreach(VELDETOCard card in cards.cards()){
                    
                    if(m_cards.Contains(card.m_view)){
                        
                        (card.m_view as EVRONIACard).freezed = freezed;
                    }
                }
            }
        }

        /// <summary>
        /// The delayed all-cards form sends the flag as an int (1 or 0) rather than an array, and
        /// onActive uses exactly this payload type to pick the all-cards path.
        /// </summary>
        public void cardsPropertyActive(bool active, float delay){

            string name = "vcollectionActive_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onActive);
            // The delay in seconds is converted to whole milliseconds by truncation, e.g. 0.5
            // gives 500 and 0.0015 gives 1.
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), active?1:0);
        }

        public void cardsPropertyActive(VELDETOCardSet cards, 
                                        bool active, bool modify, 
                                        float delay){

            // A null set falls back to the delayed all-cards form, so the handler never receives
            // an array holding a null set.
            if(cards == null){

                cardsPropertyActive(active, delay);
                return;
            }

            string name = "vcollectionActive_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onActive);
            // The set and both flags are packed in a fixed order, with the flags as ints. onActive
            // reads slots 0, 1 and 2 in this same order, so the two must change together.
            object [] tab = new object[3];
            tab[0] = cards;
            tab[1] = active?1:0;
            tab[2] = modify?1:0;
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), tab);
        }
        /// <summary>
        /// Handler for both delayed active forms. It unsigns itself by the event's name first, so
        /// the one-off name does not stay bound after it fires.
        /// </summary>
        protected void onActive(LGEvent e){

            if(e.m_name != null)
            {

                eventUnsign(e.m_name, onActive);
            }

            // An int payload comes only from the all-cards form. Passing a null set then routes
            // through the set overload to the all-cards setter.
            if(e.m_data.GetType() == typeof(int)){
                
                bool active = ((int)e.m_data)!=0;
                cardsPropertyActive(null, active, false);
            }
            else{

                // Any other payload is taken to be the three-slot array built by the set form, and
                // its int slots are turned back into bools.
                object [] tab = e.m_data as object[];
                VELDETOCardSet cards = tab[0] as VELDETOCardSet;
                bool active =  ((int)tab[1])!=0;
                bool modify =  ((int)tab[2])!=0;
                cardsPropertyActive(cards, active, modify);
            }
        }


        /// <summary>
        /// Delayed highlighted works like the delayed active form, with its own name prefix and the
        /// onHighlighted handler.
        /// </summary>
        public void cardsPropertyHighlighted(bool highlighted, float delay){

            string name = "vcollectionHighlighted_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onHighlighted);
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), highlighted?1:0);
        }

        public void cardsPropertyHighlighted(VELDETOCardSet cards, 
                                             bool highlighted, bool modify, 
                                             float delay){

            if(cards == null){

                cardsPropertyHighlighted(highlighted, delay);
                return;
            }

            string name = "vcollectionHighlighted_" + (++g_vcollectionCtr).ToString();

            // The set, flag and modify values are packed in the order onHighlighted reads them.
            eventSign(name, onHighlighted);
            object [] tab = new object[3];
            tab[0] = cards;
            tab[1] = highlighted?1:0;
            tab[2] = modify?1:0;
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), tab);
        }
        /// <summary>
        /// Unsigns by name, then chooses the all-cards or set path by payload type, as onActive
        /// does.
        /// </summary>
        protected void onHighlighted(LGEvent e){

            if(e.m_name != null)
            {

                eventUnsign(e.m_name, onHighlighted);
            }

            if(e.m_data.GetType() == typeof(int)){
                
                bool highlighted = ((int)e.m_data)!=0;
                cardsPropertyHighlighted(null, highlighted, false);
            }
            else{

                object [] tab = e.m_data as object[];
                VELDETOCardSet cards = tab[0] as VELDETOCardSet;
                bool highlighted =  ((int)tab[1])!=0;
                bool modify =  ((int)tab[2])!=0;
                cardsPropertyHighlighted(cards, highlighted, modify);
            }
        }


        /// <summary>
        /// Delayed shadowed: a new counter suffix, the onShadowed handler, and an int payload for
        /// the all-cards case.
        /// </summary>
        public void cardsPropertyShadowed(bool shadowed, float delay){

            string name = "vcollectionShadowed_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onShadowed);
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), shadowed?1:0);
        }

        public void cardsPropertyShadowed(VELDETOCardSet cards, 
                                          bool shadowed, bool modify, 
                                          float delay){

            if(cards == null){

                cardsPropertyShadowed(shadowed, delay);
                return;
            }

            string name = "vcollectionShadowed_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onShadowed);
            object [] tab = new object[3];
            tab[0] = cards;
            tab[1] = shadowed?1:0;
            tab[2] = modify?1:0;
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), tab);
        }
        /// <summary>
        /// Unsigns, then dispatches on an int payload versus a three-slot array, and reapplies
        /// through the immediate setter.
        /// </summary>
        protected void onShadowed(LGEvent e){

            if(e.m_name != null)
            {

                eventUnsign(e.m_name, onShadowed);
            }

            if(e.m_data.GetType() == typeof(int)){
                
                bool shadowed = ((int)e.m_data)!=0;
                cardsPropertyShadowed(null, shadowed, false);
            }
            else{

                object [] tab = e.m_data as object[];
                VELDETOCardSet cards = tab[0] as VELDETOCardSet;
                bool shadowed =  ((int)tab[1])!=0;
                bool modify =  ((int)tab[2])!=0;
                cardsPropertyShadowed(cards, shadowed, modify);
            }
        }


        /// <summary>
        /// Delayed disclosed on all cards, carrying a 1 or 0 payload to onDisclosed.
        /// </summary>
        public void cardsPropertyDisclosed(bool disclosed, float delay){

            string name = "vcollectionDisclosede_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onDisclosed);
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), disclosed?1:0);
        }

        public void cardsPropertyDisclosed(VELDETOCardSet cards, 
                                           bool disclosed, bool modify, 
                                           float delay){

            if(cards == null){

                cardsPropertyDisclosed(disclosed, delay);
                return;
            }

            // Because the counter is shared, this name never repeats a suffix used by any other
            // delayed call.
            string name = "vcollectionDisclosed_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onDisclosed);
            object [] tab = new object[3];
            tab[0] = cards;
            tab[1] = disclosed?1:0;
            tab[2] = modify?1:0;
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), tab);
        }
        /// <summary>
        /// Unsigns by name, then restores the bools and calls the immediate disclosed setter.
        /// </summary>
        protected void onDisclosed(LGEvent e){

            if(e.m_name != null)
            {

                eventUnsign(e.m_name, onDisclosed);
            }

            if(e.m_data.GetType() == typeof(int)){
                
                bool disclosed = ((int)e.m_data)!=0;
                cardsPropertyDisclosed(null, disclosed, false);
            }
            else{

                object [] tab = e.m_data as object[];
                VELDETOCardSet cards = tab[0] as VELDETOCardSet;
                bool disclosed =  ((int)tab[1])!=0;
                bool modify =  ((int)tab[2])!=0;
                cardsPropertyDisclosed(cards, disclosed, modify);
            }
        }


        /// <summary>
        /// Delayed freezed on all cards; the bool is sent as 1 or 0.
        /// </summary>
        public void cardsPropertyFreezed(bool freezed, float delay){

            string name = "vcollectionFreezed_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onFreezed);
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), freezed?1:0);
        }

        public void cardsPropertyFreezed(VELDETOCardSet cards, 
                                         bool freezed, bool modify, 
                                         float delay){

            if(cards == null){

                cardsPropertyFreezed(freezed, delay);
                return;
            }

            string name = "vcollectionFreezed_" + (++g_vcollectionCtr).ToString();

            eventSign(name, onFreezed);
            object [] tab = new object[3];
            tab[0] = cards;
            tab[1] = freezed?1:0;
            tab[2] = modify?1:0;
            eventSchedule(name, 1, (long)(delay * 1000), (long)(delay * 1000), tab);
        }
        /// <summary>
        /// Unsigns, then decodes either the int or the array and reapplies freezed immediately.
        /// </summary>
        protected void onFreezed(LGEvent e){

            if(e.m_name != null)
            {

                eventUnsign(e.m_name, onFreezed);
            }

            if(e.m_data.GetType() == typeof(int)){
                
                bool freezed = ((int)e.m_data)!=0;
                cardsPropertyFreezed(null, freezed, false);
            }
            else{

                object [] tab = e.m_data as object[];
                VELDETOCardSet cards = tab[0] as VELDETOCardSet;
                bool freezed =  ((int)tab[1])!=0;
                bool modify =  ((int)tab[2])!=0;
                cardsPropertyFreezed(cards, freezed, modify);
            }
        }



        /// <summary>
        /// All-cards setter. It skips null entries, cards without a model and gap cards, and gives
        /// every remaining card the same value.
        /// </summary>
        public void cardsPropertyActive(bool active){

            foreach(EVRONIACard card in m_cards){
                
                if(card == null) continue;
                if(card.m_model == null) continue;
                if(card.m_model.m_gap == true) continue;
    
                card.m_active = active;
            }
        }

        /// <summary>
        /// Writes the same highlighted value on every non-null, non-gap card that has a model.
        /// </summary>
        public void cardsPropertyHighlighted(bool highlighted){

            foreach(EVRONIACard card in m_cards){
                
                if(card == null) continue;
                if(card.m_model == null) continue;
                if(card.m_model.m_gap == true) continue;
    
                card.highlighted = highlighted;
            }
        }

        /// <summary>
        /// Writes the same shadowed value on every card that passes the null, model and gap checks.
        /// </summary>
        public void cardsPropertyShadowed(bool shadowed){

            foreach(EVRONIACard card in m_cards){
                
                if(card == null) continue;
                if(card.m_model == null) continue;
                if(card.m_model.m_gap == true) continue;
    
                card.shadowed = shadowed;
            }
        }

        /// <summary>
        /// Writes the same disclosed value on every eligible card; gap cards keep their current
        /// state.
        /// </summary>
        public void cardsPropertyDisclosed(bool disclosed){

            foreach(EVRONIACard card in m_cards){
                
                if(card == null) continue;
                if(card.m_model == null) continue;
                if(card.m_model.m_gap == true) continue;
    
                card.disclosed = disclosed;
            }
        }

        /// <summary>
        /// Writes the same freezed value on every eligible card, skipping null, modelless and gap
        /// entries as the other setters do.
        /// </summary>
        public void cardsPropertyFreezed(bool freezed){

            foreach(EVRONIACard card in m_cards){
                
                if(card == null) continue;
                if(card.m_model == null) continue;
                if(card.m_model.m_gap == true) continue;
    
                card.freezed = freezed;
            }
        }
    }
}
