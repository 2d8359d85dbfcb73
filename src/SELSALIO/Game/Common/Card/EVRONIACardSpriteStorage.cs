using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The card prefabs and card art of the game scene, as a shared instance: the prefab of each
    /// card view, the card back, the faces in id order (CardFaces[id - 1]) and the frame of a free
    /// place on the table.
    /// </summary>
    public class EVRONIACardSpriteStorage : EVRONIAObject
    {
        public EVRONIAObject         CardPrefab;
        public EVRONIAObject         CardTrumpPrefab;
        public EVRONIAObject         DeckPrefab;
        public EVRONIAObject         FieldPrefab;
        public EVRONIAObject         FieldActivePrefab;
        public EVRONIAObject         FieldRoundPrefab;
        public EVRONIAObject         HandLinePrefab;
        public EVRONIAObject         HandFanPrefab;
        public EVRONIAObject         HandActivePrefab;
        public EVRONIAObject         HandActiveClickPrefab;
        public EVRONIAObject         HandColumnActivePrefab;
        public EVRONIAObject         TrashPrefab;
        public EVRONIAObject         TrickPrefab;

        public Sprite                CardBack;
        public Sprite                CardPlace;
        public Sprite[]              CardFaces;

        private static EVRONIACardSpriteStorage m_current;
        public static EVRONIACardSpriteStorage current {
            get {
                return m_current;
            }
        }

        protected override void onAwake()
        {
            base.onAwake();
            // The last storage to wake up is the one the cards use.
            m_current = this;
        }

        /// <summary>
        /// The face of a card id; the back for an unknown card or an id without art.
        /// </summary>
        public Sprite face(int id)
        {
            if (CardFaces == null || id < 1 || id > CardFaces.Length || CardFaces[id - 1] == null)
            {
                return CardBack;
            }
            return CardFaces[id - 1];
        }
    }
}
