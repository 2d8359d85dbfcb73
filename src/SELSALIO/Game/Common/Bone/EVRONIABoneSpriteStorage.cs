using UnityEngine;

namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// The bone prefabs and bone art of the game scene, as a shared instance: the prefab of each
    /// bone view, the back, the faces (BoneFaces[(value1 - 1) * 7 + value2 - 1]) and the lock mark.
    /// </summary>
    public class EVRONIABoneSpriteStorage : EVRONIAObject
    {
        public EVRONIAObject         BonePrefab;
        public EVRONIAObject         DeckPrefab;
        public EVRONIAObject         FieldPrefab;
        public EVRONIAObject         HandFanPrefab;
        public EVRONIAObject         HandActivePrefab;
        public EVRONIAObject         HandActiveClickPrefab;

        public Sprite                BoneBack;
        public Sprite[]              BoneFaces;

        private static EVRONIABoneSpriteStorage m_current;
        public static EVRONIABoneSpriteStorage current {
            get {
                return m_current;
            }
        }

        protected override void onAwake()
        {
            base.onAwake();
            // The last storage to wake up is the one the bones use.
            m_current = this;
        }

        /// <summary>
        /// The face of a bone id; the back for an unknown bone, a placeholder or an id without art.
        /// </summary>
        public Sprite face(int id)
        {
            int index = (id / 10 - 1) * 7 + id % 10 - 1;
            if (id <= 10 || BoneFaces == null || id % 10 < 1 || index < 0 || index >= BoneFaces.Length || BoneFaces[index] == null)
            {
                return BoneBack;
            }
            return BoneFaces[index];
        }
    }
}
