using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Roulette.Content
{
    public partial class Spins
    {
        // Wheel's recording mode: 0.02 s physics steps, the wheel at 44.5 deg/s until the ball has sat
        // 25 steps in its pocket, then slowing by 3 deg/s² to rest; every fourth step is kept.
        private const float c_step = 0.02f;
        private const float c_wheelSpeed = 44.5f;
        private const float c_wheelDamping = 3.0f;
        private const int c_stepsInPocket = 25;
        private const int c_stepsSpiral = 80;
        // The ball's track on the rim and the pockets, round the wheel's axis in the space the wheel
        // turns in (the ball is the wheel's sibling, so turning the wheel moves the pockets, not the ball).
        private const float c_rimRadius = 3.2f;
        private const float c_rimY = 0.45f;
        private const float c_pocketRadius = 2.2f;
        private const float c_pocketY = 0.2f;
        private const float c_ballSpeedEnd = 200f;

        /// <summary>
        /// Works out the recording for each entry of numbers: the wheel turning from 0 and slowing to
        /// rest, the ball thrown the other way round on the rim and spiralling in to that number's
        /// pocket (the pocket i * 360 / 37 degrees round from zero, as the result detectors sit).
        /// </summary>
        public static void init()
        {
            if (wheelAngles[wheelAngles.Length - 1] != null)
                return;
            for (int i = 0; i < numbers.Length; i++)
                record(i);
        }

        private static void record(int index)
        {
            float pocket = Array.IndexOf(places, numbers[index]) * 360 / 37;
            float speedStart = 520f + 15f * (index % 4);
            float spiral = c_stepsSpiral * c_step;

            // The ball leaves the rim after the number of steps that brings it over its pocket.
            int rimSteps = 0;
            float best = 360f;
            for (int n = 300; n < 345; n++)
            {
                float t = n * c_step + spiral;
                float miss = Mathf.Abs(((pocket + c_wheelSpeed * t - ballAngle(t, n * c_step, speedStart)) % 360f + 540f) % 360f - 180f);
                if (miss < best)
                {
                    best = miss;
                    rimSteps = n;
                }
            }
            float rim = rimSteps * c_step;
            float landing = rim + spiral;
            float turns = 360f * Mathf.Round((ballAngle(landing, rim, speedStart) - pocket - c_wheelSpeed * landing) / 360f);

            List<float> angles = new List<float>();
            List<Vector3> positions = new List<Vector3>();
            float wheel = 0f;
            float speed = c_wheelSpeed;
            int landStep = rimSteps + c_stepsSpiral - 1;
            for (int n = 0; speed > 0f; n++)
            {
                float t = (n + 1) * c_step;
                // Kept unwrapped: Wheel.arraysFill halves neighbouring angles, which a 360 to 0 wrap would break.
                wheel += speed * c_step;
                if (n >= landStep + c_stepsInPocket)
                    speed -= c_wheelDamping * c_step;

                float angle = pocket + wheel + turns;
                float blend = 1f;
                if (t < landing)
                {
                    float free = ballAngle(t, rim, speedStart);
                    float s = Mathf.Clamp01((t - rim) / spiral);
                    blend = s * s * (3f - 2f * s);
                    angle = free + (angle - free) * blend;
                }
                if (n % 4 != 0)
                    continue;
                float radius = c_rimRadius + (c_pocketRadius - c_rimRadius) * blend;
                float rad = angle * Mathf.Deg2Rad;
                angles.Add(Mathf.Round(wheel * 100f) / 100f);
                positions.Add(new Vector3(Mathf.Round(radius * Mathf.Sin(rad) * 100f) / 100f,
                    Mathf.Round((c_rimY + (c_pocketY - c_rimY) * blend) * 1000f) / 1000f,
                    Mathf.Round(radius * Mathf.Cos(rad) * 1000f) / 1000f));
            }

            wheelAngles[index] = angles.ToArray();
            ballPositions[index] = new float[positions.Count, 3];
            for (int i = 0; i < positions.Count; i++)
            {
                ballPositions[index][i, 0] = positions[i].x;
                ballPositions[index][i, 1] = positions[i].y;
                ballPositions[index][i, 2] = positions[i].z;
            }
        }

        // The ball's angle before it drops into a pocket: thrown from 0 against the wheel, slowing
        // evenly on the rim to c_ballSpeedEnd, then to a stop over the spiral in.
        private static float ballAngle(float t, float rim, float speedStart)
        {
            if (t <= rim)
                return -(speedStart * t - (speedStart - c_ballSpeedEnd) / rim * t * t / 2f);
            float spiral = c_stepsSpiral * c_step;
            float s = Mathf.Min(t - rim, spiral);
            return -((speedStart + c_ballSpeedEnd) / 2f * rim + c_ballSpeedEnd * (s - s * s / (2f * spiral)));
        }
    }
}//SELSALIO.Game.Roulette.Content
