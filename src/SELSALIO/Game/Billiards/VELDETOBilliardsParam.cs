/*
 * Holds the table and ball dimensions for the current billiards variant and exposes them through
 * static properties. init picks values by the game's handle, derives the diameter, circumference
 * and coordinate scale, and registers the object as the static instance. Any earlier instance is
 * destroyed. Every static getter reads that instance, so init must run before any of them is used.
 */
using UnityEngine;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Billiards
{
    public class VELDETOBilliardsParam : VELDETOGameObject
    {
        protected float m_width;
        protected float m_height;
        protected float m_scale;
        protected float m_radiusBall;
        protected float m_diameterBall;
        protected float m_circleBall;
        protected float m_Ball;
        protected int m_idCueBall;

        protected VELDETOBilliards m_billiards;
        protected string m_handle;

        protected float m_wh;


        protected override bool onCreate()
        {
            return true;
        }

        public void init(VELDETOBilliards billiards)
        {
            // 他LGMBilliardsParamオブジェクトがシーン内に存在したら消去
            if (m_instance != null)
            {
                // Only one object serves the static properties, so a new game's parameters replace
                // the old object and destroy it.
                m_instance.destroy();
            }
            m_instance = this;

            m_billiards = billiards;

            // ハンドルを取得
            m_handle = m_billiards.handle();

            // ゲーム別の設定
            if (m_handle == "snooker")
            {
                // Every game uses the same value here, so scale differs only through table width.
                m_wh = 1.868f;
                m_width = 356.9f;
                m_height = 177.8f;
                m_radiusBall = 4.4625f;
                m_idCueBall = (int)EVRONIABall.SnookerBallId.White;
            }
            else if (m_handle == "pool_8" || m_handle == "pool_9")
            {
                m_wh = 1.868f;
                m_width = 233.68f;
                m_height = 116.84f;
                m_radiusBall = 3.7973f;
                // Pool and piramida_amer use 16 as the cue ball id; snooker uses
                // SnookerBallId.White, which is 22.
                m_idCueBall = 16;
            }
            else if (m_handle == "piramida_amer")
            {
                // The snooker table with 68 mm balls, scaled as snooker's 52.5 mm ones: 3.4 * 1.7.
                m_wh = 1.868f;
                m_width = 356.9f;
                m_height = 177.8f;
                m_radiusBall = 5.78f;
                m_idCueBall = 16;
            }

            // A handle that matches none of the branches leaves width, height, radius and cue id
            // at their previous values. Snooker's radius 4.4625 gives a diameter of 8.925 and a
            // circumference of about 28.04. The scale is 1.868·2 divided by the width, about
            // 0.010468 for the 356.9 tables and 0.015988 for the 233.68 one.
            m_diameterBall = 2.0f * m_radiusBall;
            m_circleBall = Mathf.PI * m_diameterBall;

            // 座標のスケール
            m_scale = m_wh * 2.0f / m_width;
        }

        /// <summary>
        /// Set only by init; nothing in this class resets it to null.
        /// </summary>
        static protected VELDETOBilliardsParam m_instance = null;

        public static string handle
        {
            get { return m_instance.m_handle; }
        }
        public static bool isGameSnooker
        {
            get { return m_instance.m_handle == "snooker"; }
        }
        public static bool isGamePool8
        {
            get { return m_instance.m_handle == "pool_8"; }
        }
        /// <summary>
        /// True for pool_9 only; isGamePool counts it as pool too.
        /// </summary>
        public static bool isGamePool9
        {
            get { return m_instance.m_handle == "pool_9"; }
        }
        public static bool isGamePool
        {
            // isGamePool is true for both pool handles. isGameRussian matches piramida_amer, which
            // has the snooker table size with larger balls.
            get { return m_instance.m_handle == "pool_8" || m_instance.m_handle == "pool_9"; }
        }
        public static bool isGameRussian
        {
            get { return m_instance.m_handle == "piramida_amer"; }
        }
        public static float width
        {
            get { return m_instance.m_width; }
        }
        public static float height
        {
            get { return m_instance.m_height; }
        }
        public static float scale
        {
            get { return m_instance.m_scale; }
        }
        /// <summary>
        /// r, d and c are the ball radius, diameter and circumference, in the same units as width
        /// and height.
        /// </summary>
        public static float r
        {
            get { return m_instance.m_radiusBall; }
        }
        public static float d
        {
            get { return m_instance.m_diameterBall; }
        }
        public static float c
        {
            get { return m_instance.m_circleBall; }
        }
        public static int idCueBall
        {
            get { return m_instance.m_idCueBall; }
        }
        public static VELDETOBilliards billiards
        {
            get { return m_instance.m_billiards; }
        }
    }
}
