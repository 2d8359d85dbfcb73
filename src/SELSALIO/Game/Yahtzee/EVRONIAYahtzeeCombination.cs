/*
 * Shows one row of the Yahtzee score table, tied to a single scoring category through m_category,
 * which the score table sets before calling create. The row listens to round, turn and context
 * events. A throw updates the potential score shown for a seat. An offer to the local player shows
 * or hides this row's pick button and starts its glow. A click sends the category as a turn event.
 * A finished choice writes the final score, plays a sound and lights the row's background for that
 * seat.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Yahtzee.Place;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Yahtzee
{
    public class EVRONIAYahtzeeCombination : EVRONIAObject
    {
        public Text m_textCombination = null;

        /// <summary>
        /// These arrays are indexed by seat: element i belongs to the seat whose m_id is i + 1.
        /// </summary>
        public Text[] m_textScore = null;
        public Text[] m_textButtons = null;
        public Button[] m_buttons = null;

        [HideInInspector]
        public string m_category;

        public Image[] m_buttonEffects = null;
        public Image[] m_backEffects = null;

        /// <summary>
        /// Set when a category offer arrives, if this row's potential score equals the local seat's
        /// scoreMax; it makes the glow in animButtonStep repeat.
        /// </summary>
        protected bool m_animMax;
        protected int m_scoreMax;
        protected VELDETOYahtzee m_yahtzee;

        protected override void onCreate()
        {
            base.onCreate();

            m_yahtzee = m_context as VELDETOYahtzee;

            // m_category must already be set at this point, because the label below and every
            // handler registered here read it.
            m_textCombination.text = localizable("yahtzee.combination." + m_category);

            foreach (var button in m_buttons)
            {
                button.gameObject.SetActive(false);
            }

            foreach (var score in m_textScore)
            {
                score.text = "-";
            }

            foreach (var score in m_textButtons)
            {
                score.text = "";
            }

            foreach (var effect in m_backEffects)
            {
                effect.gameObject.SetActive(false);
            }

            eventSign("/event/Yahtzee/round/begin", onRoundBegin);
            eventSign("/event/Yahtzee/turn/offer/my", onTurnOfferMy);
            eventSign("/event/Yahtzee/turn/make/throw/my", onTurnMakeThrowMy);
            eventSign("/event/Yahtzee/turn/make/category/my", onTurnMakeCategoryMy);
            eventSign("/event/Yahtzee/turn/send/category", onTurnSendCategory);
            eventSign("/event/Yahtzee/turn/make/throw/other", onTurnMakeThrowOther);
            eventSign("/event/Yahtzee/turn/make/category/other", onTurnMakeCategoryOther);
            eventSign("/event/Yahtzee/context", onContext);
        }

        protected override void onRetire()
        {
            base.onRetire();
        }

        /// <summary>
        /// Puts the row back into the same blank state that onCreate sets up.
        /// </summary>
        protected void onRoundBegin(LGEvent e)
        {
            foreach (var button in m_buttons)
            {
                button.gameObject.SetActive(false);
            }

            foreach (var score in m_textScore)
            {
                score.text = "-";
            }

            foreach (var score in m_textButtons)
            {
                score.text = "";
            }

            foreach (var effect in m_backEffects)
            {
                effect.gameObject.SetActive(false);
            }
        }

        protected void onTurnMakeThrowMy(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlaceMy;
            // For the local seat the score text changes at once. It shows the moving score only
            // when the category's state flag is true, and "-" otherwise.
            m_textScore[place.m_id - 1].text = place.m_movingState[m_category] ? place.m_movingScore[m_category].ToString() : "-";
            // Only the delayed button-text update depends on isShow; the score text above is
            // written either way.
            if (!isShow())
            {
                return;
            }

            StartCoroutine(setTextButtonCoroutine(place));
        }

        protected IEnumerator setTextButtonCoroutine(VELDETOYahtzeePlaceMy place)
        {
            // After 0.3 seconds the button shows the moving score, whatever the state flag says.
            yield return new WaitForSeconds(0.3f);
            m_textButtons[place.m_id - 1].text = place.m_movingScore[m_category].ToString();
        }

        public void onTurnMakeThrowOther(LGEvent e)
        {
            // Other seats get no immediate update: their score text changes only after the delay,
            // and only while the view is shown.
            var place = e.m_data as VELDETOYahtzeePlace;
            if (!isShow())
            {
                return;
            }

            StartCoroutine(setTextOtherCoroutine(place));
        }

        protected IEnumerator setTextOtherCoroutine(VELDETOYahtzeePlace place)
        {
            yield return new WaitForSeconds(0.3f);
            m_textScore[place.m_id - 1].text = place.m_movingState[m_category] ? place.m_movingScore[m_category].ToString() : "-";
        }

        public void onTurnMakeCategoryMy(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlaceMy;
            // Only the row whose category was just picked writes the final score, hides its button
            // and plays a sound; every other row turns off its background effect for that seat.
            if (place.m_categoryLast == m_category)
            {
                m_textScore[place.m_id - 1].text = place.m_scorelast.ToString();
                m_buttons[place.m_id - 1].gameObject.SetActive(false);
                // A score of 0 plays the null sound. Otherwise m_throws equal to 2 plays the X2
                // sound, and anything else plays the normal sound. For example, a score of 25 with
                // m_throws 2 plays X2.
                if (place.m_scorelast == 0)
                {
                    LGApplication.app().sounds().playYahtzeeCombNull();
                }
                else if (place.m_throws == 2)
                {
                    LGApplication.app().sounds().playYahtzeeCombX2();
                }
                else
                {
                    LGApplication.app().sounds().playYahtzeeComb();
                }

                if (m_backEffects != null)
                {
                    m_backEffects[place.m_id - 1].gameObject.SetActive(true);
                }
            }
            else
            {
                if (m_backEffects != null)
                {
                    m_backEffects[place.m_id - 1].gameObject.SetActive(false);
                }
            }
            // This runs for every row, so after a pick all of this seat's button texts read "-".
            m_textButtons[place.m_id - 1].text = "-";
        }

        public void onTurnMakeCategoryOther(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlace;
            // Works like onTurnMakeCategoryMy, except that no button is hidden and the button
            // texts are not touched.
            if (place.m_categoryLast == m_category)
            {
                m_textScore[place.m_id - 1].text = place.m_scorelast.ToString();

                if (place.m_scorelast == 0)
                {
                    LGApplication.app().sounds().playYahtzeeCombNull();
                }
                else if (place.m_throws == 2)
                {
                    LGApplication.app().sounds().playYahtzeeCombX2();
                }
                else
                {
                    LGApplication.app().sounds().playYahtzeeComb();
                }

                if (m_backEffects != null)
                {
                    m_backEffects[place.m_id - 1].gameObject.SetActive(true);
                }
            }
            else
            {
                if (m_backEffects != null)
                {
                    m_backEffects[place.m_id - 1].gameObject.SetActive(false);
                }
            }
        }

        protected void onTurnOfferMy(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlaceMy;
            var actions = place.m_actions;
            // An action of exactly "throw" clears and hides the button. An action string that
            // contains "category" shows the button only if this category is still in the seat's
            // list. Anything else hides it.
            if (actions == "throw")
            {
                m_textButtons[place.m_id - 1].text = "";
                m_buttons[place.m_id - 1].gameObject.SetActive(false);
            }
            else if (actions.Contains("category") && place.m_categories.Contains(m_category))
            {
                m_buttons[place.m_id - 1].gameObject.SetActive(true);
                m_buttons[place.m_id - 1].interactable = true;
            }
            else
            {
                m_buttons[place.m_id - 1].gameObject.SetActive(false);
            }

            // The glow starts only when actions is exactly "category". m_animMax is set after
            // animButton starts the coroutine, but the coroutine first reads it 0.5 seconds later,
            // so it sees the new value. For example, a scoreMax of 30 and a moving score of 30
            // here make the glow repeat; "chance" never repeats.
            if (actions == "category")
            {
                animButton(place);
                m_animMax = place.scoreMax() == place.m_movingScore[m_category];
                if (m_category == "chance")
                {
                    m_animMax = false;
                }
            }
        }

        protected void animButton(VELDETOYahtzeePlaceMy pmy)
        {
            StartCoroutine(animButtonStep(pmy));
        }

        /// <summary>
        /// Shows the effect for 0.5 seconds. If m_animMax is set, it then blinks four more times,
        /// each 0.3 seconds off and 0.3 seconds on, about 2.9 seconds in all.
        /// </summary>
        protected IEnumerator animButtonStep(VELDETOYahtzeePlaceMy pmy)
        {
            m_buttonEffects[pmy.m_id - 1].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            m_buttonEffects[pmy.m_id - 1].gameObject.SetActive(false);

            if (m_animMax)
            {
                for (int i = 1; i <= 4; ++i)
                {
                    yield return new WaitForSeconds(0.3f);
                    m_buttonEffects[pmy.m_id - 1].gameObject.SetActive(true);
                    yield return new WaitForSeconds(0.3f);
                    m_buttonEffects[pmy.m_id - 1].gameObject.SetActive(false);
                }
            }
        }

        public void onClick()
        {
            CancelInvoke("animButtonStep");
            foreach (var effect in m_buttonEffects)
            {
                effect.gameObject.SetActive(false);
            }
            // The effects are switched off before the coroutines stop, so no glow is left lit; any
            // pending delayed text update on this row is also dropped.
            StopAllCoroutines();
            // Every row, this one included, gets this event in onTurnSendCategory and makes its
            // buttons non-interactable until the next offer.
            eventSend("/event/Yahtzee/turn/send/category", m_category);
        }

        protected void onTurnSendCategory(LGEvent e)
        {
            foreach (var button in m_buttons)
            {
                button.interactable = false;
            }
        }
        /// <summary>
        /// Rebuilds the row from a full game state. For each seat id from 1 to placeCount, it
        /// writes the score text and the button text from whichever seat model type that seat
        /// holds.
        /// </summary>
        protected void onContext(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzee;
            for(int i = 0; i < place.placeCount(); ++i)
            {
                var placeNow = place.placeById(i + 1) as VELDETOYahtzeePlace;
                var myplace = place.placeById(i + 1) as VELDETOYahtzeePlaceMy;
                if (placeNow != null)
                {
                    m_textScore[placeNow.m_id - 1].text = placeNow.m_movingState[m_category] ? placeNow.m_movingScore[m_category].ToString() : "-";
                    m_textButtons[placeNow.m_id - 1].text = placeNow.m_movingScore[m_category].ToString();
                }
                if (myplace != null)
                {
                    m_textScore[myplace.m_id - 1].text = myplace.m_movingState[m_category] ? myplace.m_movingScore[m_category].ToString() : "-";
                    m_textButtons[myplace.m_id - 1].text = myplace.m_movingScore[m_category].ToString();
                }
            }

        }
    }
}
