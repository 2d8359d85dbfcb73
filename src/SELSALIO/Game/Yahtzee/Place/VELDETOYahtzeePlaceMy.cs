/*
 * Holds the local seat's per-category state, filled the same way as in VELDETOYahtzeePlace by
 * resetPlace. It adds scoreMax, which the combination rows compare against their own moving score
 * to decide whether the pick button's glow repeats. At game end it sets a blue light along with
 * the shine state.
 */
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;
using System.Collections.Generic;

namespace SELSALIO.Game.Yahtzee.Place
{
    /// <summary>
    /// Seat model for the local player, with the same per-category data as VELDETOYahtzeePlace plus
    /// scoreMax.
    /// </summary>
    public class VELDETOYahtzeePlaceMy : VELDETOGamePlaceMy
    {
        public List<int> m_dices;
        public List<int> m_indexes;
        public string m_actions;
        public List<string> m_categories;
        public Dictionary<string, int> m_movingScore;
        public Dictionary<string, bool> m_movingState;
        public int m_throws;
        public string m_categoryLast;
        public int m_scorelast;

        public VELDETOYahtzeePlaceMy()
            : base()
        {

        }

        public VELDETOYahtzeePlaceMy(int id, VELDETOPlace place, VELDETOUser user)
            : base(id, place, user)
        {

        }

        /// <summary>
        /// Returns the highest m_movingScore among categories whose m_movingState flag is false,
        /// leaving out "chance". For example, scores of 30, 25 and 40, with the 40 flagged true,
        /// give 30. If no category qualifies, the result is 0. It needs m_movingState to have every
        /// key of m_movingScore, which resetPlace provides.
        /// </summary>
        public int scoreMax()
        {
            int res = 0;
            foreach(var pair in m_movingScore)
            {
                if(pair.Key == "chance")
                {
                    continue;
                }
                if(!m_movingState[pair.Key] && pair.Value > res)
                {
                    res = pair.Value;
                }
            }
            return res;
        }

        protected override sealed void onSetView(ILGVGamePlace view)
        {
            base.onSetView(view);
        }

        protected override sealed bool onCreate()
        {
            resetPlace();

            return true;
        }

        protected override sealed void onGameBegin(bool begin)
        {
            resetPlace();
        }

        protected override sealed void onRoundBegin(bool begin)
        {
        }

        protected override sealed void onGameEnd()
        {
            m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
            clear(1.0f);
        }

        protected override sealed void onRoundEnd()
        {
            clear(1.0f);
        }

        protected override void onClear()
        {
            resetPlace();
        }

        /// <summary>
        /// Both dictionaries are rebuilt with an entry for every category, so scoreMax and the rows
        /// can look up any key without a missing-key error.
        /// </summary>
        protected void resetPlace()
        {
            m_movingScore = new Dictionary<string, int>();
            m_movingState = new Dictionary<string, bool>();
            foreach (var combination in VELDETOYahtzee.COMBINATIONS)
            {
                m_movingScore[combination] = 0;
                m_movingState[combination] = false;
            }
            m_scoreRound = 0;
        }
    }
}
