using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Game.Billiards
{
    /// <summary>
    /// ビリヤードの球.
    /// </summary>
    public class EVRONIABall : MonoBehaviour
    {
        // ボールの番号
        public int id;
        public Color color = EVRONIABall.Color.None;
        // ボールの位置
        public float x;
        public float y;
        /// <summary>
        /// ab is the mean of a and b.
        /// </summary>
        public float a;
        public float b;
        public float distanceBitok;
        [HideInInspector]
        public bool m_isGame = true;
        public float ab { get { return (a + b) / 2.0f; } }

        /// <summary>
        /// 球の色の種類.
        /// </summary>
        public enum Color
        {
            None,   // 無色で何もない事を表します
            White,  // 白色
            Red,    // 赤色
            Yellow, // 黄色
            Green,  // 緑色
            Brown,  // 茶色
            Blue,   // 青色
            Pink,   // ピンク色
            Black,  // 黒色
        }
        /// <summary>
        /// スヌーカーの球のID.
        /// </summary>
        public enum SnookerBallId
        {
            Red1 = 1,   // 赤1
            Red2,       // 赤2
            Red3,       // 赤3
            Red4,       // 赤4
            Red5,       // 赤5
            Red6,       // 赤6
            Red7,       // 赤7
            Red8,       // 赤8
            Red9,       // 赤9
            Red10,      // 赤10
            Red11,      // 赤11
            Red12,      // 赤12
            Red13,      // 赤13
            Red14,      // 赤14
            Red15,      // 赤15
            Yellow,     // 黄
            Green,      // 緑
            Brown,      // 茶色
            Blue,       // 青
            Pink,       // ピンク
            Black,      // 黒
            White       // 白球
        }
    }
}
