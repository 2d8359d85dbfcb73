/*
 * Shows the Yahtzee score table. On create it gives each combination row the category at the same
 * index in VELDETOYahtzee.COMBINATIONS and creates that row with the same game. It keeps one total
 * text per seat: all totals are set to "0" at round begin, rebuilt from each seat's m_scoreGame on
 * a context event, and refreshed for one seat whenever that seat picks a category.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Yahtzee.Place;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SELSALIO.Game.Yahtzee
{
    public class EVRONIAYahtzeeScoreTable : EVRONIAObject
    {
        [SerializeField] protected EVRONIAYahtzeeCombination[] m_combinations = null;
        [SerializeField] protected Text[] m_textScoreTotal = null;
        [SerializeField] protected Text m_textScoreTitle = null;
        [SerializeField] protected GameObject m_columnLeftGO = null;
        [SerializeField] protected GameObject m_columnRightGO = null;

        protected VELDETOYahtzee m_yahtzee;

        protected override void onCreate()
        {
            base.onCreate();

            m_yahtzee = m_context as VELDETOYahtzee;

            // The loop runs over m_combinations, so COMBINATIONS needs at least as many entries as
            // there are rows. m_category is assigned before create because the row's onCreate
            // reads it.
            for (int i = 0; i < m_combinations.Length; ++i)
            {
                var category = VELDETOYahtzee.COMBINATIONS[i];
                m_combinations[i].m_category = category;
                m_combinations[i].create(m_yahtzee);
            }

            m_textScoreTitle.text = localizable("yahtzee.game.total");
            // The totals stay blank until a round begins or a context event arrives.
            foreach (var score in m_textScoreTotal)
            {
                score.text = "";
            }

            eventSign("/event/Yahtzee/round/begin", onRoundBegin);
            eventSign("/event/Yahtzee/context", onContext);
            eventSign("/event/Yahtzee/turn/make/category/my", onTurnMakeCategoryMy);
            eventSign("/event/Yahtzee/turn/make/category/other", onTurnMakeCategoryOther);
        }

        protected override void onRetire()
        {
            base.onRetire();
        }

        protected void onRoundBegin(LGEvent e)
        {
            foreach (var place in m_textScoreTotal)
            {
                place.text = "0";
            }
        }

        protected void onContext(LGEvent e)
        {
            // Seat ids run from 1 to placeCount and map to total index id - 1; a seat that is
            // neither model type keeps its old text.
            for(int i = 0; i < m_yahtzee.placeCount(); ++i)
            {
                var placeNow = m_yahtzee.placeById(i + 1) as VELDETOYahtzeePlace;
                var myplace = m_yahtzee.placeById(i + 1) as VELDETOYahtzeePlaceMy;
                if (placeNow != null)
                {
                    m_textScoreTotal[placeNow.m_id - 1].text = placeNow.m_scoreGame.ToString();
                }
                if (myplace != null)
                {
                    m_textScoreTotal[myplace.m_id - 1].text = myplace.m_scoreGame.ToString();
                }
            }

        }
        public void onTurnMakeCategoryMy(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlaceMy;
            m_textScoreTotal[place.m_id - 1].text = place.m_scoreGame.ToString();
        }
        public void onTurnMakeCategoryOther(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlace;
            m_textScoreTotal[place.m_id - 1].text = place.m_scoreGame.ToString();
        }
        /// <summary>
        /// Flips each column that is assigned, so calling this twice restores the original
        /// visibility.
        /// </summary>
        public void changeActive()
        {
            if (m_columnLeftGO != null)
            {
                m_columnLeftGO.SetActive(!m_columnLeftGO.activeSelf);
            }
            if (m_columnRightGO != null)
            {
                m_columnRightGO.SetActive(!m_columnRightGO.activeSelf);
            }
        }
    }
}
