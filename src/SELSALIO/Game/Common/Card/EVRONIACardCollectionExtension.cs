namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// Short forms of the card collection property setters. Given a set, the set gets the value and
    /// the other cards of the collection its opposite (modify); a null set or none means every card.
    /// </summary>
    public static class EVRONIACardCollectionExtension
    {
        public static void cardsPropertyActive(this ILGVCardCollection collection, VELDETOCardSet cards, bool active)
        {
            collection.cardsPropertyActive(cards, active, true);
        }

        public static void cardsPropertyShadowed(this ILGVCardCollection collection, VELDETOCardSet cards, bool shadowed)
        {
            collection.cardsPropertyShadowed(cards, shadowed, true);
        }

        public static void cardsPropertyShadowed(this ILGVCardCollection collection)
        {
            collection.cardsPropertyShadowed(null, true, false);
        }

        public static void cardsPropertyHighlighted(this ILGVCardCollection collection, VELDETOCardSet cards)
        {
            collection.cardsPropertyHighlighted(cards, true, true);
        }
    }
}
