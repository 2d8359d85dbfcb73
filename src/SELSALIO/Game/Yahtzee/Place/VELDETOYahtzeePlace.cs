/*
 * Holds the state of a Yahtzee seat other than the local one: dice, offered actions and
 * categories, and two dictionaries keyed by every entry in VELDETOYahtzee.COMBINATIONS.
 * m_movingScore holds a score per category and m_movingState a flag per category; the score-table
 * rows read both. resetPlace rebuilds them and zeroes m_scoreRound on create, at game begin and
 * whenever the place is cleared. Round end and game end ask for that clear through clear(1.0f).
 */
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Yahtzee.Place
{
    public class VELDETOYahtzeePlace : VELDETOGamePlace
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

        public VELDETOYahtzeePlace()
            : base()
        {

        }

        public VELDETOYahtzeePlace(int id, VELDETOPlace place, VELDETOUser user)
            : base(id, place, user)
        {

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
        /// New dictionaries are built rather than cleared, so a reference taken before the reset
        /// keeps its old values. Every category gets an entry, which lets the rows index by key
        /// without a missing-key error.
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
