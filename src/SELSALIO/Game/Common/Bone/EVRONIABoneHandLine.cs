/*
 * Lays out a hand in rows of at most HandMaxBonesInRow bones. Bones are spaced by the holder
 * width, clamped between the m_minOffset and m_maxOffset percentages of a bone's short side. The
 * NEXT_CARD flags in m_nextBoneInRowPosition choose the side rows start from, which way rows stack
 * and the draw order. Each bone is scaled to the template, tilted unless m_straight, moved and
 * faded to full opacity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// Hand view that lays bones out in rows of up to HandMaxBonesInRow, spread over the holder
    /// and at most m_maxOffset percent of a bone apart (one bone plus 46 when unset).
    /// </summary>
    public class EVRONIABoneHandLine : EVRONIABoneHand
    {
        public static int HandMaxBonesInRow = 14;
        public static int NEXT_CARD_LEFT = 0b0001;
        public static int NEXT_CARD_RIGHT = 0b0010;
        public static int NEXT_CARD_ABOVE = 0b0100;
        public static int NEXT_CARD_UNDER = 0b1000;

        public bool m_straight;
        public int m_centerOffset;
        public int m_maxOffset;
        public int m_minOffset;
        public int m_nextBoneInRowPosition;
        public bool m_avatarTopmost;

        public override List<EVRONIABone> placeBones(List<EVRONIABone> pieceArray)
        {
            int ctr = pieceArray.Count;
            if (ctr < 1) return pieceArray;

            // NEXT_CARD_UNDER raises the bones from last to first, so earlier bones sit on top.
            if ((m_nextBoneInRowPosition & NEXT_CARD_UNDER) > 0)
            {
                for (int i = ctr - 1; i > -1; i--) m_owner.bringSubviewToFront(pieceArray[i]);
            }

            int boneLong = (int)Mathf.Max(m_boneTemplate.rect.width, m_boneTemplate.rect.height);
            int w = (int)Mathf.Min(m_boneTemplate.rect.width, m_boneTemplate.rect.height);
            int holderWidth = (int)m_view.rect.width;
            // For example, a 60×120 template and a 500-wide holder give w 60, boneLong 120 and a
            // first x of -220. NEXT_CARD_LEFT moves that to +220, and later bones then step
            // leftwards.
            int x = -(holderWidth - w) / 2;
            bool left = (m_nextBoneInRowPosition & NEXT_CARD_LEFT) > 0;
            if (left) x += holderWidth - w;

            int plc = Mathf.Min(ctr, HandMaxBonesInRow);
            int offsetX = 0;
            if (plc > 1)
            {
                // With 5 bones the spread is 440 / 4 = 110, which the default maximum of 60 + 46 =
                // 106 clamps down.
                offsetX = (holderWidth - w) / (plc - 1);
                int maxOffset = m_maxOffset > 0 ? w * m_maxOffset / 100 : w + 46;
                int minOffset = m_minOffset > 0 ? w * m_minOffset / 100 : 0;
                offsetX = Mathf.Clamp(offsetX, minOffset, Mathf.Max(minOffset, maxOffset));
            }
            if (left) offsetX = -offsetX;

            // With boneLong 120 the step is 45. Each next row's y is offsetY minus this step, so
            // with NEXT_CARD_ABOVE rows go 45 down, and without it they go 45 up.
            int rowStep = (m_nextBoneInRowPosition & NEXT_CARD_ABOVE) > 0 ? boneLong / 3 + 5 : -(boneLong / 3 + 5);
            int j = 0, offsetY = 0;
            while (j < ctr)
            {
                int inRow = Mathf.Min(plc, ctr - j);
                int currentX = 0;
                if (m_centerOffset > 0)
                {
                    // m_centerOffset centres each row on that x. For 5 bones 106 apart the row is
                    // 484 wide, so a centre of 250 makes it start at 250 - 242 = 8.
                    currentX = Mathf.Max(0, m_centerOffset - (Mathf.Abs(offsetX) * (inRow - 1) + w) / 2);
                }
                for (int i = 0; i < inRow; i++, j++, currentX += offsetX)
                {
                    EVRONIABone h = pieceArray[j];
                    // A freezed bone keeps where it is but still uses its slot, so the bones after
                    // it do not close up.
                    if (h == null || h.freezed) continue;
                    RectTransform rt = h.find<RectTransform>();
                    float time = m_immediate ? 0 : h.m_animationDuration;
                    h.rotateTo(m_straight ? 0 : SELSALIO.Common.LGCommon.getRnd(0, 5), time, 0, EVRONIATweenBase.Method.EaseInOut);
                    h.scaleTo(w / rt.rect.width, boneLong / rt.rect.height, time, 0, EVRONIATweenBase.Method.EaseInOut);
                    h.moveTo(x + currentX, offsetY, time, 0, EVRONIATweenBase.Method.EaseInOut);
                    h.alphaTo(1.0f, time, 0);
                }
                offsetY -= rowStep;
            }

            if (m_avatarTopmost && m_player != null)
            {
                // The avatar is raised through the parent of the player's transform, after all
                // bones are moved.
                m_owner.bringSubviewToFront(m_player.transform.parent.gameObject);
            }
            return pieceArray;
        }
    }
}
