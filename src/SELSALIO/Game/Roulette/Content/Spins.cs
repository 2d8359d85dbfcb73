/*
 * Static data for replaying recorded spins. It holds tables that map slot index to number, and,
 * for each recorded spin, its landing number, ball positions and wheel angles. The per-spin arrays
 * are sized for 18 spins, and Wheel reads them after calling Spins.init.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SELSALIO.Game.Roulette.Content
{
    public partial class Spins
    {
        public static int[] places =
        {
            0, 32, 15, 19, 4, 21, 2, 25, 17, 34, 6, 27, 13, 36, 11, 30, 8, 23, 10, 5, 24, 16, 33, 1, 20, 14, 31, 9, 22, 18, 29, 7, 28, 12, 35, 3, 26
        };
        /// <summary>
        /// Same entries as places, with 0 kept first and the other 36 in reverse order.
        /// </summary>
        public static int[] placesReverse =
        {
            0, 26, 3, 35, 12, 28, 7, 29, 18, 22, 9, 31, 14, 20, 1, 33, 16, 24, 5, 10, 23, 8, 30, 11, 36, 13, 27, 6, 34, 17, 25, 2, 21, 4, 19, 15, 32
        };
        
        public static int[] numbers = {20, 26, 17, 14, 23, 13, 33, 19, 23, 12, 5, 19, 35, 17, 31, 9, 5, 31};
        
        /*
         * 0 - ball position
         * 1 - wheel rotation
         */

        public static float[][,] ballPositions = new float[18][,];
        public static float[][] wheelAngles = new float[18][];
    }
}//SELSALIO.Game.Roulette.Content
