/*
 * Shows one other seat's dice as images with lock overlays and animators, bound to that seat's
 * place. Every opponent box receives the same turn events, so the handlers check the place id and
 * ignore other seats' events. Round begin and a fresh turn offer reset the dice and locks. A throw
 * plays a roll and then the server's faces, and a category choice dims the box again. The context
 * event restores the throw count and faces straight from the bound place.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Yahtzee.Place;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Yahtzee
{
    public class EVRONIAYahtzeeBoxOther : EVRONIAObject
    {
        #region методы UnityGameObj
        [SerializeField]
        protected Image[] m_dices = null;

        [SerializeField]
        protected GameObject[] m_locks = null;

        [SerializeField]
        protected Animator[] m_animators = null;

        [SerializeField]
        protected Text m_textThrowCount = null;

        [SerializeField]
        protected Image m_back = null;

        private VELDETOYahtzeePlace m_place = null;

        /// <summary>
        /// Fixed at 5, so m_dices needs at least five entries.
        /// </summary>
        private int m_countDices = 5;

        protected override void onCreate()
        {
            base.onCreate();
            // The context must be a VELDETOYahtzeePlace; its id selects the seat's animation state
            // names and filters events.
            m_place = m_context as VELDETOYahtzeePlace;
            foreach (var animator in m_animators)
            {
                animator.Play($"{"random"}{m_place.m_id}");
            }
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = "";
            dicesShadow(true);
            backActive(false);
            unlock();
            eventSign("/event/Yahtzee/round/begin", onRoundBegin);
            eventSign("/event/Yahtzee/turn/offer/other", onTurnOfferOther);
            eventSign("/event/Yahtzee/turn/make/throw/other", onTurnMakeThrowOther);
            eventSign("/event/Yahtzee/turn/make/category/other", onTurnMakeCategoryOther);
            eventSign("/event/Yahtzee/context", onContext);
        }
        protected override void onRetire()
        {
            base.onRetire();
        }
        #endregion

        #region методы EVRONIAYahtzeeBoxOther
        /// <summary>
        /// With no list, every lock is hidden. With a list of rerolled indexes, a lock shows on
        /// each die not in it: [0,2] shows locks on dice 1, 3 and 4.
        /// </summary>
        protected void unlock(List<int> indexes = null)
        {
            if (indexes == null)
            {
                for (var i = 0; i < m_locks.Length; i++)
                {
                    m_locks[i].SetActive(false);
                }
            }
            else
            {
                for (var i = 0; i < m_locks.Length; i++)
                {
                    m_locks[i].SetActive(!indexes.Contains(i));
                }
            }
        }

        /// <summary>
        /// A lighter gray marks the seat whose turn it is.
        /// </summary>
        protected void backActive(bool b)
        {
            if (m_back)
                m_back.color = b ? new Color(0.9f, 0.9f, 0.9f) : new Color(0.7f, 0.7f, 0.7f);
        }

        protected void dicesShadow(bool b)
        {
            for (var i = 0; i < m_countDices; i++)
            {
                m_dices[i].color = b ? new Color(0.8f, 0.8f, 0.8f) : new Color(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Applies to every opponent box regardless of seat.
        /// </summary>
        protected void onRoundBegin(LGEvent e)
        {
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = "";
            dicesShadow(true);
            backActive(false);
            unlock();
        }

        /// <summary>
        /// Exactly "throw" starts a fresh turn and clears the locks. The combined "throw" and
        /// "category" state keeps the locks from the previous throw.
        /// </summary>
        protected void onTurnOfferOther(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlace;
            if (m_place.m_id != place.m_id) return;
            var act = place.m_actions;
            if (act == "throw")
            {
                dicesShadow(false);
                backActive(true);
                unlock();
                if (m_textThrowCount.IsNotNull())
                    m_textThrowCount.text = $"{place.m_throws}";
            }
            else if (act.Contains("throw") && act.Contains("category"))
            {
                dicesShadow(false);
                backActive(true);
                if (m_textThrowCount.IsNotNull())
                    m_textThrowCount.text = $"{place.m_throws}";
            }
        }

        protected void onTurnMakeThrowOther(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlace;
            if (m_place.m_id != place.m_id) return;
            StartCoroutine(animTurnCoroutine(place));
        }
        /// <summary>
        /// m_indexes lists the dice that were rerolled. Those dice loop for 0.3 s with sound, then
        /// each gets the trigger for its new face from m_dices; locks and the throw count follow
        /// the same throw.
        /// </summary>
        protected IEnumerator animTurnCoroutine(VELDETOYahtzeePlace place)
        {
            unlock(place.m_indexes);
            for (var i = 0; i < place.m_indexes.Count; i++)
            {
                m_animators[place.m_indexes[i]].Play($"{"loop"}{place.m_id}");
            }
            LGApplication.app().sounds().playYahtzeeDices(0.73f);
            yield return new WaitForSeconds(0.3f);
            for (var i = 0; i < place.m_indexes.Count; i++)
            {
                m_animators[place.m_indexes[i]].SetTrigger($"{"to"}{place.m_dices[place.m_indexes[i]]}");
            }
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = $"{place.m_throws}";
        }

        protected void onTurnMakeCategoryOther(LGEvent e)
        {
            var place = e.m_data as VELDETOYahtzeePlace;
            if (m_place.m_id != place.m_id) return;
            dicesShadow(true);
            backActive(false);
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = "";
        }


        /// <summary>
        /// The event data is not used; the box reads its own bound place. Each die jumps straight
        /// to state "{id}{face}".
        /// </summary>
        protected void onContext(LGEvent e)
        {
            var yahtzee = e.m_data;
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = m_place.m_throws > 0 ? $"{m_place.m_throws}" : "";
            for (var i = 0; i < m_place.m_dices.Count; i++)
            {
                m_animators[i].Play($"{m_place.m_id}{m_place.m_dices[i]}");
            }
        }

        /// <summary>
        /// Debug helper; the integer Random.Range excludes its upper bound, so the face is 1 to 3.
        /// </summary>
        public void animTest()
        {
            m_animators[0].Play("loop1");
            int dice = UnityEngine.Random.Range(1, 4);
            m_animators[0].SetTrigger($"{"to"}{dice}");
        }
        #endregion
    }
}
