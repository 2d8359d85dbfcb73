using UnityEngine;
using UnityEngine.UI;


using SELSALIO.Common;
using SELSALIO.Game.Common;


using SELSALIO.Common.Events;

namespace SELSALIO.Game.Poker
{
    /// <summary>
    /// A single chip whose sprite is picked by color index, with an optional money label.
    /// </summary>
    public class EVRONIAPokerChip : EVRONIAObject
    {
        [SerializeField]
        public Sprite[]                m_colors;
        [SerializeField]
        public Image                   m_image;
        [SerializeField]
        public Text                    m_text;

        [HideInInspector]
        public int m_color;


        /// <summary>
        /// The color indexes m_colors, so it must be less than the number of sprites, 0 to 4 if it
        /// follows ChipColors. Without a parent the chip goes into the shared chip field, so
        /// EVRONIAPokerChipStorage must already be awake.
        /// </summary>
        public static EVRONIAPokerChip chip(int color, Transform parent = null, string money = "") {

            if (parent == null) {
                parent = EVRONIAPokerChipStorage.current.m_field;
            }

            GameObject inst =
                EVRONIAPokerChipStorage
                .current
                .PokerChipPrefab
                .instantiate();
            EVRONIAPokerChip chip = inst.GetComponent<EVRONIAPokerChip>();

            chip.m_color = color;

            // Reparenting keeps the world transform, so the scale is reset to one right after.
            inst.transform.SetParent(parent);
            chip.m_image.sprite = chip.m_colors[color];

            chip.transform.localScale = Vector3.one;

            // Chip prefabs without a label are allowed, and the text is then ignored.
            if (chip.m_text != null) {
                chip.m_text.text = money;
            }

            return chip;
        }

        public void setText(string txt) {
            if (m_text == null) {
                return;
            }

            m_text.text = txt;
        }

        /// <summary>
        /// Order matches m_colors and the chip values in EVRONIAPokerChipStack: Blue = 1, up to Magenta
        /// = 100.
        /// </summary>
        public enum ChipColors
        {
            Blue = 0,
            Yellow = 1,
            Red = 2,
            Green = 3,
            Magenta = 4,
        }
    }
}
