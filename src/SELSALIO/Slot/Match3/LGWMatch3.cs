/*
 * Drives a match-3 window over a model taken from its context. onCreate finds and creates the
 * child field, score, title, progress, pay table and sound components. initMatch3 clears old
 * subscriptions, waits for the model's init event and passes its parameters to the model;
 * onMatch3InitEnd then shows the window, writes the opening text and subscribes the game events.
 * Those handlers add combination and chest scores, times the model price, to m_points and animate
 * the step counter. When the model has no steps left, exit runs after 5.6 seconds and sends
 * m_points as a gamble or bonus result. MState keeps a static game state that every window shares.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Slots;
using SELSALIO.Common.Events;
using SELSALIO.Common;

namespace SELSALIO.Slot.Match3
{
    public class LGWMatch3 : EVRONIAObject
    {
        [SerializeField]
        public Text m_txtPoints;
        [SerializeField]
        protected Text m_txtSteps;
        [SerializeField]
        protected GameObject m_back;

        VELDETOMatch3Model m_model;
        ILGVMatch3Field m_field;
        /// <summary>
        /// Running on-screen total: it starts at the model's win, grows by combination and chest
        /// scores times price, and is the value exit sends.
        /// </summary>
        long m_points;
        int m_step;
        /// <summary>
        /// Count of steps converted to bombs so far, used to build the ordinal text.
        /// </summary>
        int m_stepInstead;
        ILGVMatch3Progress m_progress;
        EVRONIAMatch3Score m_score;
        EVRONIAMatch3Title m_animTitle;

        EVRONIAMatch3ProgressDouble m_progressDouble;
        EVRONIAMatch3PayTable m_payTable;

        [HideInInspector]
        public EVRONIAMatch3Sounds m_sounds;

        /// <summary>
        /// Blanks the texts and hides the backdrop so that nothing shows before onMatch3InitEnd
        /// fills them.
        /// </summary>
        void Awake()
        {
            m_txtPoints.text = "";
            if (m_txtSteps != null)
                m_txtSteps.text = "";

            if (m_back != null)
                m_back.SetActive(false);
        }
        protected override void onCreate()
        {
            base.onCreate();

            // The context must be an VELDETOMatch3Model; every later model call assumes this cast
            // worked.
            m_model = m_context as VELDETOMatch3Model;

            m_field = GetComponentInChildren<ILGVMatch3Field>();
            
            m_score = GetComponentInChildren<EVRONIAMatch3Score>();
            // Score, title, progress, pay table and sounds are used without null checks, so each
            // must exist under this object; only the double-progress component is optional.
            m_score.create(this);

            m_animTitle = GetComponentInChildren<EVRONIAMatch3Title>();
            m_animTitle.create(this);

            m_progress = GetComponentInChildren<ILGVMatch3Progress>();
            m_progress.create();

            m_progressDouble = GetComponentInChildren<EVRONIAMatch3ProgressDouble>();
            if (m_progressDouble != null)
            {
                m_progressDouble.create();
            }

            m_payTable = GetComponentInChildren<EVRONIAMatch3PayTable>();
            m_payTable.create();

            // Sounds are looked up on this object itself, not in its children.
            m_sounds = GetComponent<EVRONIAMatch3Sounds>();
            m_sounds.create();
        }
        protected override void onRetire()
        {
            // Clears the model before the view parts; score, title and progress are null-checked
            // here, but the pay table and sounds are not.
            m_model.clear();
            
            eventUnsign("/event/match3/eModelSwap", onModelSwap);
            eventUnsign("/event/match3/eAnimCombStart", onAnimCombScoreEnd);
            eventUnsign("/event/match3/eModelTurnEnd", onModelTurnEnd);
            eventUnsign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
            eventUnsign("/event/match3/eModelInsteadStepsResult", onModelInsteadStepsResult);
            eventUnsign("/event/match3/eAnimInsteadStepsBomb", onAnimInsteadStepsBomb);
            eventUnsign("/event/match3/eAnimInsteadStepsBombEnd", onAnimInsteadStepsBombEnd);
            eventUnsign("/event/match3/eAnimChestEnd", onAnimChestEnd);
            eventUnsign("/event/match3/step/plus", onStepPlus);

            m_field.clear();

            if (m_score != null)
                m_score.retire(true);

            if (m_animTitle != null)
                m_animTitle.retire(true);
            
            if (m_progress != null)
                m_progress.retire(true);

            if (m_progressDouble != null)
            {
                m_progressDouble.retire(true);
            }

            m_payTable.retire(true);

            m_sounds.retire(true);

            LGES.Log("LGWMatch3 onRetire end uniqueName=" + uniqueName(), true);
            base.onRetire();
        }

        public ILGVMatch3Field field()
        {
            return m_field;
        }
        public VELDETOMatch3Model model()
        {
            return m_model;
        }
        /// <summary>
        /// Reads the model's win on each call; m_points is the separately accumulated total shown
        /// on screen.
        /// </summary>
        public long win()
        {
            return m_model.win();
        }

        /**
            int level
            int enter
            int amount
            int instant
            int steps
            int allow_instead_steps

            int level
            int enter
            int amount
            int instant
            int steps
            int allow_instead_steps
            long win
            int win_type
            string predefules
            string predefinedSteps
        */
        public void initMatch3(int[] param = null)
        {
            LGES.LogWarning("initMatch3");
            // Removes subscriptions and text left from a previous round, so handlers are not
            // subscribed twice.
            clear();
            // Subscribed before initParam so that the init event raised by the model is not
            // missed.
            eventSign("/event/match3/match3/init", onMatch3InitEnd);

            if (param != null) 
            {
                // Only arrays of 6 or 8 values are passed on; null or any other length leaves the
                // model unchanged here.
                if (param.Length == 6)
                {
                    m_model.initParam(param[0], param[1], param[2], param[3], param[4], param[5]);
                }
                else if (param.Length == 8)
                {
                    m_model.initParam(param[0], param[1], param[2], param[3], param[4], param[5], param[6], param[7]);
                }
            }
        }
        protected void onMatch3InitEnd(LGEvent e)
        {
            LGES.LogWarning("onMatch3InitEnd");
            VELDETOMatch3Model model = e.m_data as VELDETOMatch3Model;
            eventUnsign("/event/match3/match3/init", onMatch3InitEnd);
            show();

            if (m_back != null)
                m_back.SetActive(true);

            // Starts from the model's current win, so later combination and chest scores add to
            // it.
            m_points = m_model.win();
            // Every window shares this static state; possibleTurnSet has an effect only while the
            // state is Wait.
            MState.waitSet();
            if (m_model.isGamble())
            {
                // Gamble mode shows the target; a double win of 200 gives "Double to 200 or more."
                m_txtPoints.text = "Double to " + VELDETOSlotUtil.points(m_model.doublewin(), false) + " or more.";
                if (m_progressDouble != null)
                {
                    m_progressDouble.initProgress(model);
                }
            }
            else
            {
                // A full step count means no move has been made yet; step 10 of 10 shows "You have
                // 10 moves."
                if (m_model.step() == m_model.steps())
                    m_txtPoints.text = "You have " + m_model.step() + " moves.";
                else if (m_model.step() == 1)
                    m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points. " + m_model.step() + " move.";
                else
                    m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points. " + m_model.step() + " moves.";

                if (m_progressDouble != null)
                {
                    m_progressDouble.hide();
                }
            }
            m_step = m_model.step();
            if (m_txtSteps != null)
            {
                m_txtSteps.text = m_step.ToString();
            }

            m_field.initField();
            m_progress.hideProgress();

            m_payTable.initScores(m_model.price());

            // Game events are subscribed only after the field is ready; clear and onRetire remove
            // them again.
            eventSign("/event/match3/eModelSwap", onModelSwap);
            eventSign("/event/match3/eAnimCombStart", onAnimCombScoreEnd);
            eventSign("/event/match3/eModelTurnEnd", onModelTurnEnd);
            eventSign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
            eventSign("/event/match3/eModelInsteadStepsResult", onModelInsteadStepsResult);
            eventSign("/event/match3/eAnimInsteadStepsBomb", onAnimInsteadStepsBomb);
            eventSign("/event/match3/eAnimInsteadStepsBombEnd", onAnimInsteadStepsBombEnd);
            eventSign("/event/match3/eAnimChestEnd", onAnimChestEnd);
            eventSign("/event/match3/step/plus", onStepPlus);

            // Sends this window so that listeners know the board is ready.
            eventSend("/event/match3/window/init/end", this);
        }
        protected void pointsShow()
        {
            // Outside bonus mode, the text line is left as it is.
            if (m_model.isBonus())
            {
                // While a chest score is pending and conversion has not started, the count shown
                // is insteadSteps rather than step.
                if (m_model.isChestScore() && !m_model.isInsteadSteps())
                {
                    if (m_model.insteadSteps() == 1)
                        m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points. " + m_model.insteadSteps() + " move.";
                    else
                        m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points. " + m_model.insteadSteps() + " moves.";
                }
                else
                {
                    if (m_model.isInsteadSteps())
                    {
                        m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points won. ";
                    }
                    else if (m_model.step() == 1)
                    {
                        m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points. " + m_model.step() + " move.";
                    }
                    else
                    {
                        m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points. " + m_model.step() + " moves.";
                    }
                }
            }
        }
        protected void onModelSwap(LGEvent e)
        {
            pointsShow();
        }
        protected void onAnimCombScoreEnd(LGEvent e)
        {
            // Runs on the eAnimCombStart event; the data must be a combination.
            VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;
            long points = comb.score();
            long price = m_model.price();
            // Adds score times price; a score of 30 at price 5 adds 150.
            m_points += points * price;
            pointsShow();
        }
        protected void onModelTurnEnd(LGEvent e)
        {
            m_step = m_model.step();
            // Turn end and extra steps both re-read the step from the model and animate the
            // counter.
            stepChange();
        }
        protected void onStepPlus(LGEvent e)
        {
            m_step = m_model.step();
            stepChange();
        }
        protected void onAnimChestEnd(LGEvent e)
        {
            long chestScore = m_model.chestScoreResult();
            long price = m_model.price();
            // The chest score is priced the same way as combinations; the chest message appears
            // only in bonus mode.
            m_points += chestScore * price;
            if (m_model.isBonus())
            {
                m_txtPoints.text = VELDETOSlotUtil.points(m_points, true) + " points won. Chest delivered!";
            }
        }
        protected void onModelInsteadStepsResult(LGEvent e)
        {
            // Resets the counter that onAnimInsteadStepsBomb increments once per converted step;
            // the white colour is set only when there are steps to convert.
            m_stepInstead = 0;
            if (m_model.insteadSteps() > 0 && m_txtSteps != null)
                m_txtSteps.color = Color.white;
        }
        protected void onAnimInsteadStepsBomb(LGEvent e)
        {
            m_stepInstead++;
            // Ordinal suffix: 1 gives "st", 2 "nd", 3 "rd" and 4 or more "th", as in "Conversion
            // of 2nd step from 5 to bomb".
            string a = "th";
            if (m_stepInstead == 1)
                a = "st";
            else if (m_stepInstead == 2)
                a = "nd";
            else if (m_stepInstead == 3)
                a = "rd";
            m_txtPoints.text = "Conversion of " + m_stepInstead + a + " step from " + m_model.insteadSteps() + " to bomb";
        }
        protected void onAnimInsteadStepsBombEnd(LGEvent e)
        {
            m_txtPoints.text = "Additional sum calculation";
        }
        protected void stepChange(float delay = 0.0f)
        {
            
            // The counter animation needs m_txtSteps to carry an EVRONIAObject for scaling.
            if (m_txtSteps == null)
                return;
            EVRONIAObject sc = m_txtSteps.GetComponent<EVRONIAObject>();
            // Three-stage pulse: shrink to 0.6 over 0.25 s, then onStepDecrease writes the new
            // number and grows to 1.4, then onStepIncrease settles at 1 over 0.1 s.
            sc.scaleTo(0.6f, 0.6f, 0.25f, delay);
            sc.onScaleEnd = onStepDecrease;
        }
        protected void onStepDecrease(MonoBehaviour ob)
        {
            if (m_txtSteps == null)
                return;
            EVRONIAObject sc = ob as EVRONIAObject;
            // Writes m_step while the counter is shrunk, so the change happens at the smallest
            // scale.
            m_txtSteps.text = m_step.ToString();
            sc.scaleTo(1.4f, 1.4f, 0.25f, 0);
            sc.onScaleEnd = onStepIncrease;
        }
        protected void onStepIncrease(MonoBehaviour ob)
        {
            EVRONIAObject sc = ob as EVRONIAObject;
            sc.scaleTo(1, 1, 0.1f, 0.0f);
        }
        protected void onAnimTurnEnd(LGEvent e)
        {
            // Zero steps ends the game: bonus mode shows the model's final win, and exit follows
            // after 5.6 seconds; otherwise the running total is refreshed.
            if (m_model.step() == 0)
            {
                if (m_model.isBonus())
                {
                    m_txtPoints.text = VELDETOSlotUtil.points(m_model.win(), true) + " points won!";
                }
                Invoke("exit", 5.6f);
            }
            else
            {
                pointsShow();
            }
        }

        /// <summary>
        /// Unsubscribes the game events and blanks the texts, field and double-progress; null
        /// checks let it run when these parts are absent.
        /// </summary>
        public void clear()
        {
            eventUnsign("/event/match3/match3/init", onMatch3InitEnd);
            eventUnsign("/event/match3/eAnimCombStart", onAnimCombScoreEnd);
            eventUnsign("/event/match3/eModelTurnEnd", onModelTurnEnd);
            eventUnsign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
            eventUnsign("/event/match3/eModelInsteadStepsResult", onModelInsteadStepsResult);
            eventUnsign("/event/match3/eAnimInsteadStepsBomb", onAnimInsteadStepsBomb);
            eventUnsign("/event/match3/eAnimInsteadStepsBombEnd", onAnimInsteadStepsBombEnd);
            eventUnsign("/event/match3/eAnimChestEnd", onAnimChestEnd);
            eventUnsign("/event/match3/step/plus", onStepPlus);

            if (m_txtPoints != null)
                m_txtPoints.text = "";
            if (m_txtSteps != null)
                m_txtSteps.text = "";

            if (m_field != null)
                m_field.clear();

            if (m_progressDouble != null)
            {
                m_progressDouble.clear();
            }
        }

        public void exit()
        {
            m_model.isChestArtifact();
            
            // Unsubscribes and hides before the result is sent, so no later game event updates the
            // window.
            clear();
            hide();

            if (m_back != null)
                m_back.SetActive(false);

            // In gamble mode, a total below the double win pays nothing; with a double win of 200,
            // 180 points sends 0 and 250 sends 250.
            if (m_model.isGamble())
            {
                if (m_points < m_model.doublewin())
                    m_points = 0;
                eventSend("/event/match3/result", m_points);
                eventSend("/event/slot/match3/gamble/result", m_points);
                return;
            }
            // In bonus mode the full total is sent; when neither mode is set, no result is sent.
            if (m_model.isBonus())
            {
                eventSend("/event/match3/result", m_points);
                eventSend("/event/slot/match3/bonus/result", m_points);
                return;
            }
        }
    }

    /// <summary>
    /// Holds one state and a possible-turn flag in static fields, so every board sees the same
    /// values.
    /// </summary>
    public class MState
    {
        /// <summary>
        /// None is 0, which is also the value of the static field before any setter runs.
        /// </summary>
        public enum State{None=0,Wait,Swap, Chest, InsteadSteps}
        protected static State m_state;
        private static bool m_isPossibleTurn = false;

        public static void noneSet()
        {
            m_state = State.None;
        }
        public static bool isNone()
        {
            return (m_state == State.None);
        }
        public static void waitSet()
        {
            m_state = State.Wait;
        }
        public static bool isWait()
        {
            return (m_state == State.Wait);
        }
        public static void chestSet()
        {
            m_state = State.Chest;
        }
        public static bool isChest()
        {
            return (m_state == State.Chest);
        }
        public static void insteadStepsSet()
        {
            m_state = State.InsteadSteps;
        }
        public static bool isInsteadSteps()
        {
            return (m_state == State.InsteadSteps);
        }
        public static void swapSet()
        {
            // Entering Swap clears the possible-turn flag.
            m_state = State.Swap;
            m_isPossibleTurn = false;
        }
        public static bool isSwap()
        {
            return (m_state == State.Swap);
        }
        public static void possibleTurnSet()
        {
            // Marks a possible turn only while in Wait; in any other state the flag is left
            // unchanged.
            if (isWait())
            {
                m_isPossibleTurn = true;
            }
        }
        public static bool isPossibleTurn()
        {
            return m_isPossibleTurn;
        }
    }
}
