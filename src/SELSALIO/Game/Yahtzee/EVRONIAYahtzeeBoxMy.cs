/*
 * Shows the local player's five dice as toggles, where a toggle that is on marks a held die. The
 * box is created with the player's place as context and subscribes to round, turn-offer,
 * throw-result, category-sent and context events to shade, lock and enable the dice and the throw
 * button. Pressing throw calls sendTurnThrow, which starts the roll animations and raises the
 * event that EVRONIAYahtzee relays to the server. When the result event comes back,
 * onTurnMakeThrowMy sends each rolling die to its face. Animator states carry the seat id:
 * "random{id}", "loop{id}" and "{id}{face}", with triggers "to{face}".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Yahtzee.Place;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Yahtzee
{
    public class EVRONIAYahtzeeBoxMy : EVRONIAObject
    {
        [SerializeField] 
        protected Toggle[] m_dices = null;

        [SerializeField]
        protected Animator[] m_animators = null;

        [SerializeField]
        protected Button[] m_buttonThrows = null;

        [SerializeField]
        protected Image m_back = null; 

        /// <summary>
        /// The throw button's outline, blinked by animButtonOutlineStep to draw attention to the
        /// button.
        /// </summary>
        [HideInInspector]
        protected Outline m_buttonOutline = null;

        /// <summary>
        /// Fixed at 5, so m_dices and m_animators need at least five entries.
        /// </summary>
        private int m_countDices = 5;

        /// <summary>
        /// Counts blink steps; the blinking stops after 10 of them.
        /// </summary>
        private int m_countAnim = 0;

        private Button m_buttonThrow = null;

        private Text m_textThrowCount = null;

        private VELDETOYahtzeePlaceMy m_placeMy = null;

        #region методы UnityGameObj

        /// <summary>
        /// The context must be a VELDETOYahtzeePlaceMy. Every throw button is hidden and only the
        /// one at index id-1 is shown, so seat 1 uses element 0 and the array needs one button per
        /// seat. The box starts dimmed and unusable until a turn is offered.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();
            m_placeMy = m_context as VELDETOYahtzeePlaceMy;
            foreach (var animator in m_animators)
            {
                animator.Play($"{"random"}{m_placeMy.m_id}");
            }

            foreach (var button in m_buttonThrows)
            {
                button.gameObject.SetActive(false);
            }

            m_buttonThrow = m_buttonThrows[m_placeMy.m_id - 1];
            m_textThrowCount = m_buttonThrow.GetComponentInChildren<Text>();
            m_buttonThrow.gameObject.SetActive(true);
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = "";

            togglesEnable(false);
            togglesShadow(true);
            backActive(false);

            m_buttonOutline = m_buttonThrow.GetComponent<Outline>();
            m_buttonThrow.interactable = false;

            eventSign("/event/Yahtzee/round/begin", onRoundBegin);
            eventSign("/event/Yahtzee/round/end", onRoundEnd);
            eventSign("/event/Yahtzee/turn/offer/my", onTurnOfferMy);
            eventSign("/event/Yahtzee/turn/make/throw/my", onTurnMakeThrowMy);
            eventSign("/event/Yahtzee/turn/send/category", onTurnSendCategory);
            eventSign("/event/Yahtzee/context", onContext);
        }

        protected override void onRetire()
        {
            base.onRetire();
        }

        #endregion

        #region методы EVRONIAYahtzeeBoxMy
        /// <summary>
        /// A lighter gray background marks the box as active.
        /// </summary>
        protected void backActive(bool b)
        {
            if (m_back)
                m_back.color = b ? new Color(0.9f, 0.9f, 0.9f) : new Color(0.65f, 0.65f, 0.65f);
        }

        /// <summary>
        /// Here true means gray-tinted dice and false means full white.
        /// </summary>
        protected void togglesShadow(bool b)
        {
            for (var i = 0; i < m_countDices; i++)
            {
                m_dices[i].image.color = b ? new Color(0.7f, 0.7f, 0.7f) : new Color(1f, 1f, 1f);
            }
        }

        protected void togglesEnable(bool b)
        {
            for (var i = 0; i < m_countDices; i++)
            {
                m_dices[i].interactable = b;
            }
        }

        /// <summary>
        /// Clears every hold so that all dice roll on the next throw.
        /// </summary>
        protected void togglesUnlock()
        {
            for (var i = 0; i < m_countDices; i++)
            {
                m_dices[i].isOn = false;
            }
        }

        #endregion

        #region методы работы с панелью команд
        protected void onRoundBegin(LGEvent e)
        {
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = "";
            togglesEnable(false);
            togglesShadow(true);
            backActive(false);
        }

        /// <summary>
        /// Unlike round begin, round end also disables the throw button.
        /// </summary>
        protected void onRoundEnd(LGEvent e)
        {
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = "";
            togglesEnable(false);
            togglesShadow(true);
            backActive(false);
            m_buttonThrow.interactable = false;
        }

        /// <summary>
        /// Runs as a coroutine so the mixed case can wait before enabling the button.
        /// </summary>
        protected void onTurnOfferMy(LGEvent e)
        {
            var pmy = e.m_data as VELDETOYahtzeePlaceMy;
            StartCoroutine(turnOfferMy(pmy));
        }

        /// <summary>
        /// Picks a state from the offered actions string. Exactly "throw" is the first throw of a
        /// turn: holds are cleared and toggles stay locked, since nothing has been rolled yet. A
        /// string with both "throw" and "category" lets the player hold dice and throw again.
        /// Exactly "category" leaves only scoring. Any other string changes nothing.
        /// </summary>
        protected IEnumerator turnOfferMy(VELDETOYahtzeePlaceMy pmy)
        {
            var act = pmy.m_actions;
            if (act == "throw")
            {
                togglesShadow(false);
                togglesEnable(false);
                backActive(true);
                togglesUnlock();
                m_buttonThrow.interactable = true;
                if (m_textThrowCount.IsNotNull())
                    m_textThrowCount.text = $"{pmy.m_throws}";
                // Only the first-throw case starts the outline blinking.
                animButtonOutline();

            }
            else if (act.Contains("throw") && act.Contains("category"))
            {
                togglesShadow(false);
                togglesEnable(true);
                backActive(true);
                if (m_textThrowCount.IsNotNull())
                    m_textThrowCount.text = $"{pmy.m_throws}";

                yield return new WaitForSeconds(0.2f);
                m_buttonThrow.interactable = true;
            }
            else if (act == "category")
            {
                togglesShadow(true);
                togglesEnable(false);
                backActive(false);
                if (m_textThrowCount.IsNotNull())
                    m_textThrowCount.text = "";
                m_buttonThrow.interactable = false;
            }
        }

        /// <summary>
        /// The first step runs after 0.1 s and later ones every 0.3 s.
        /// </summary>
        protected void animButtonOutline()
        {
            InvokeRepeating("animButtonOutlineStep", 0.1f, 0.3f);
            m_countAnim = 0;
        }

        /// <summary>
        /// Each step flips the outline. The tenth step, at about 0.1 + 9×0.3 = 2.8 s, switches the
        /// outline off and cancels the repetition.
        /// </summary>
        protected void animButtonOutlineStep()
        {
            if (m_buttonOutline != null)
            {
                m_buttonOutline.enabled = !m_buttonOutline.enabled;
            }
            m_countAnim++;

            if (m_countAnim >= 10)
            {
                if (m_buttonOutline != null)
                    m_buttonOutline.enabled = false;
                m_countAnim = 0;
                CancelInvoke("animButtonOutlineStep");
            }
        }

        /// <summary>
        /// Collects the indexes of dice that are not held; holding dice 1 and 3 gives [0,2,4]. Each
        /// of those dice starts its seat's loop animation, and the list goes out on the event that
        /// EVRONIAYahtzee turns into a server turn.
        /// </summary>
        public void sendTurnThrow()
        {
            CancelInvoke("animButtonOutlineStep");
            m_buttonThrow.interactable = false;

            togglesShadow(false);
            togglesEnable(false);
            List<int> throwIndexes = new List<int>();
            for (var i = 0; i < m_countDices; i++)
            {
                if (m_dices[i].isOn == false)
                {
                    throwIndexes.Add(i);
                    m_animators[i].Play($"{"loop"}{m_placeMy.m_id}");
                }
            }

            eventSend("/event/Yahtzee/turn/send/throw", throwIndexes);
            LGApplication.app().sounds().playYahtzeeDices(0.73f);
        }

        /// <summary>
        /// Faces come from the model's m_dices. Only dice that are not held get the "to{face}"
        /// trigger, so held dice keep their current face.
        /// </summary>
        public void onTurnMakeThrowMy(LGEvent e)
        {
            var pmy = e.m_data as VELDETOYahtzeePlaceMy; ;

            for (var i = 0; i < pmy.m_dices.Count; i++)
            {
                if (m_dices[i].isOn == false)
                    m_animators[i].SetTrigger($"{"to"}{pmy.m_dices[i]}");
            }
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = $"{pmy.m_throws}";
        }

        /// <summary>
        /// Dims the box as soon as the player's own category choice is sent, without waiting for
        /// the server.
        /// </summary>
        protected void onTurnSendCategory(LGEvent e)
        {
            togglesShadow(true);
            togglesEnable(false);
            backActive(false);
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = "";
            m_buttonThrow.interactable = false;
        }


        /// <summary>
        /// Restores the box from a model snapshot. The throw count is shown only when it is above
        /// 0, and each die jumps straight to its state "{id}{face}" with no roll, e.g. seat 2 with
        /// face 5 plays "25".
        /// </summary>
        protected void onContext(LGEvent e)
        {
            var yahtzee = e.m_data as VELDETOYahtzee;
            var pmy = yahtzee.placeMy() as VELDETOYahtzeePlaceMy;
            if (pmy == null) return;
            if (m_textThrowCount.IsNotNull())
                m_textThrowCount.text = pmy.m_throws > 0 ? $"{pmy.m_throws}" : "";
            for (var i = 0; i < pmy.m_dices.Count; i++)
            {
                m_animators[i].Play($"{pmy.m_id}{pmy.m_dices[i]}");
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
