/*
 * Drives the on-screen win presentation of a slot view: it reacts to spin, gamble, bonus, freeze,
 * match3 and jackpot events and keeps the info and win texts current. When a spin stops,
 * showWinActive reads the model's result and queues a timed sequence on the sibling
 * EVRONIAAnimHandler: one step per winning combination, the win sound, expanding-symbol reels, and
 * then either a bonus launch or the passive display. Each grid cell has an Animator found at index
 * cell minus one; non-wild cells may copy a donor cell's image instead of running their own clip.
 * The passive phase either cycles combinations with InvokeRepeating or shows all lines at once,
 * and hooks combination sounds onto anim/start events. animOff stops coroutines, that cycling
 * invoke and optionally the queue, and it runs on every spin start, gamble start and bonus start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common.Events;

using SELSALIO.Game;
using SELSALIO.Game.Slots;

using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Solreria.Slots {
    /// <summary>
    /// Event subscriptions are made in onCreate and all removed in onRetire, so every handler below
    /// only runs while the object is alive.
    /// </summary>
    public class EVRONIASlotAnims : EVRONIAObject
    {
        /// <summary>
        /// One Animator per grid cell. Result cells are 1-based, so cell n uses index n - 1 here.
        /// Entries are used without null checks, so every slot must be filled.
        /// </summary>
        public Animator[] m_animators;
        /// <summary>
        /// Parallel to m_animators (index cell - 1) and used for multi-symbol combinations and the
        /// freeze effect. Entries may be null and are checked each time.
        /// </summary>
        public Animator[] m_animatorsDouble;

        [SerializeField]
        protected bool m_isTransition = true;

        [SerializeField]
        protected LGWSlot m_slot;

        [SerializeField]
        protected List<int> m_combs;

        [SerializeField]
        protected EVRONIAObject m_centerInfo;

        [SerializeField]
        protected GameObject m_freespinBorder;

        private EVRONIASlotLines m_lines;
        private EVRONIAAnimHandler m_animHandler;

        /// <summary>
        /// Cached spin result. It is set in onCreate when the model has one and refreshed in
        /// showWinActive; queued steps, coroutines and sound handlers all read this copy.
        /// </summary>
        private VELDETOSlotSpinResult m_result;

        /// <summary>
        /// Double-cell animator last shown, either by a multi-symbol combination or by onFreeze;
        /// freezeEnd hides it.
        /// </summary>
        public Animator m_animatorDouble;
        public Animator m_lightning;

        public Text m_txtInfo;

        public Text m_txtWin;

        public Image m_infoBack;

        /// <summary>
        /// Running win totals, one entry per combination in result order. showWinLine reads entry
        /// i, so the texts show the sum up to that combination.
        /// </summary>
        private List<int> m_listWin;
        private int m_spins;
        /// <summary>
        /// Bonus moves added up across match3 bonus combinations of one result. It is reset in
        /// showWinActive.
        /// </summary>
        private int m_bonusSteps;

        /// <summary>
        /// Taken from m_slot in onCreate, so m_slot must be assigned before this object is created.
        /// </summary>
        public VELDETOSlotModel m_model;
        #region Event
        protected override void onCreate()
        {
            base.onCreate();

            // Each handler is removed by eventUnsignAll in onRetire. The anim/start sound handlers
            // are signed later, in continueWinPassive.
            eventSign("/event/slot/spin/Stop", onSpinStop);
            eventSign("/event/slot/spin/Start", onSpinStart);

            eventSign("/event/slot/gamble/start", onGambleStart);

            eventSign("/event/slot/bonus/start", onBonusStart);
            eventSign("/event/slot/bonus/freeze", onFreeze);

            eventSign("/event/match3/match3/init", onMatch3InitEnd);

            eventSign("/event/slot/bonus/end", onBonusEnd);
            eventSign("/event/slot/gamble/end", onGambleEnd);

            // Both jackpot channels share one handler, which reads a long payload.
            eventSign("/event/slot/jackpot/lite/change", onJackpotChange);
            eventSign("/event/slot/jackpot/mega/change", onJackpotChange);

            m_model = m_slot.m_modelSlot;

            // m_lines is optional and is mostly null-checked. m_animHandler must sit on the same
            // GameObject because it is used without a check.
            m_lines = GetComponentInChildren<EVRONIASlotLines>();
            m_animHandler = GetComponent<EVRONIAAnimHandler>();

            m_spins = 0;

            // Every cell animator is initialised through its EVRONIASlotAnimCell if it has one,
            // then hidden with its text cleared, so no cell shows anything before the first win.
            for (int i = 0; i < m_animators.Length; i++)
            {
                Animator animator = m_animators[i];

                EVRONIASlotAnimCell animCell = animator.GetComponent<EVRONIASlotAnimCell>();
                if (animCell != null)
                {
                    animCell.create();
                }

                animator.gameObject.SetActive(false);

                Text txt = animator.GetComponentInChildren<Text>();
                if (txt != null)
                {
                    txt.text = "";
                }
            }
            if (m_lightning != null)
            {
                m_lightning.gameObject.SetActive(false);
            }
            if (m_centerInfo != null)
            {
                m_centerInfo.hide();
            }
            // If the model has no result yet, m_result stays null and the welcome text is shown
            // instead of a win.
            if (m_model.result() != null)
            {
                m_result = m_model.result();
            }

            if (m_result != null)
            {
                // The win text shows the last result's win even when it is zero, while the info
                // text switches between the game-over and points messages.
                if (m_result.win() == 0)
                {
                    infoSet("spin... game over");
                }
                else
                {
                    infoSet(VELDETOSlotUtil.points(m_result.win(), false) + " points won.");
                }
                winSet(VELDETOSlotUtil.points(m_result.win(), false));
            }
            else
            {
                infoSet("Welcome to \"" + m_model.name() + "\"!");
                winSet("");
            }
            if (m_freespinBorder != null)
            {
                m_freespinBorder.SetActive(false);
            }
        }

        protected override void onRetire()
        {
            // Removes every subscription, including the bubble handlers and the big-win end
            // handler, before the base retire runs.
            eventUnsignAll();

            base.onRetire();
        }
        #endregion
        #region Info & Win
        /// <summary>
        /// Does nothing when no info Text is wired.
        /// </summary>
        protected void infoSet(string txt)
        {
            if (m_txtInfo != null)
            {
                m_txtInfo.text = txt;
            }
        }

        /// <summary>
        /// A null argument means "show the model's total win", formatted with the flag set to true;
        /// an empty string clears the field.
        /// </summary>
        protected void winSet(string txt = null)
        {
            if (m_txtWin != null)
            {
                if (txt == null)
                {
                    txt = VELDETOSlotUtil.points(m_model.win(), true);
                }
                m_txtWin.text = txt;
            }
        }
        #endregion
        #region Anim Start
        /// <summary>
        /// Resets the presentation for a new spin and writes the spin or free-game status line.
        /// </summary>
        protected void onSpinStart(LGEvent e)
        {
            // Runs first so that the previous result's passive cycling, coroutines and queued
            // steps stop before the texts change.
            animOff();

            // Removes the sound handlers signed by continueWinPassive, so anim/start events from
            // the new spin don't replay the old result's combination sounds.
            eventUnsign("/event/slot/anim/start", onAnimStartBubbleOnce);
            eventUnsign("/event/slot/anim/start", onAnimStartBubbleRepeat);

            if (m_model.isStateScriptSpin())
            {
                infoSet("spin...");
                winSet("");
                if (m_infoBack != null)
                {
                    m_infoBack.gameObject.SetActive(false);
                }
                if (m_freespinBorder != null)
                {
                    m_freespinBorder.SetActive(false);
                }
            }
            else if (m_model.isStateScriptFreespin())
            {
                // Turns the model counters into a 1-based game number. Example: freeroundAll 10
                // and freeround 7 give 10 - 7 + 1 = 4, shown as "FREE GAME 4 OF 10".
                int freeIndex = m_model.freeroundAll() - m_model.freeround() + 1;
                if (m_model.multiplicator() > 1)
                {
                    infoSet("free game: " + freeIndex + " of "
                        + m_model.freeroundAll()
                        + ", multiplier:" + m_model.multiplicator() + ", win: "
                        + VELDETOSlotUtil.points(m_model.freeroundWin(), true));
                }
                else
                {
                    // Only the "slots_snowqueen" handle uses the frozen-game wording; all others
                    // show the generic free-game text.
                    if (m_model.handle() == "slots_snowqueen")
                    {
                        infoSet("FROZEN GAME " + freeIndex + " OF "
                            + m_model.freeroundAll());
                    }
                    else
                    {
                        infoSet("FREE GAME " + freeIndex + " OF "
                            + m_model.freeroundAll());
                    }
                }
                if (m_freespinBorder != null)
                {
                    m_freespinBorder.SetActive(true);
                }
                winSet("");

                if (m_infoBack != null)
                {
                    m_infoBack.gameObject.SetActive(true);
                }
            }
        }
        #endregion
        #region Anim Stop
        /// <summary>
        /// Counts the stopped spin, then builds the win presentation for the model's new result.
        /// </summary>
        protected void onSpinStop(LGEvent e)
        {
            m_spins++;

            showWinActive();
        }

        /// <summary>
        /// Stops all presentation state. Passing false keeps m_animHandler's queue, which callers
        /// that run as a queued step need.
        /// </summary>
        protected void animOff(bool animHandlerClear = true)
        {
            // Stops showWinLineInTurn and the expanding-lines coroutine. Invoke calls are not
            // affected, so the passive cycle is cancelled separately below.
            StopAllCoroutines();

            if (m_lines != null)
            {
                m_lines.clear();
            }

            for (int i = 0; i < m_animators.Length; i++)
            {
                Animator animator = m_animators[i];
                animator.StopPlayback();

                animator.gameObject.SetActive(false);

                Text txt = animator.GetComponentInChildren<Text>();
                if (txt != null)
                {
                    txt.text = "";
                }
            }
            // Double animators may be missing for some cells, so null slots are skipped.
            for (int i = 0; i < m_animatorsDouble.Length; i++)
            {
                Animator animator = m_animatorsDouble[i];
                if (animator != null)
                {
                    animator.StopPlayback();

                    animator.gameObject.SetActive(false);

                    Text txt = animator.GetComponentInChildren<Text>();
                    if (txt != null)
                    {
                        txt.text = "";
                    }
                }
            }

            if (m_centerInfo != null)
            {
                m_centerInfo.hide();
            }

            // Ends the InvokeRepeating started by continueWinPassive for lines-all machines.
            CancelInvoke("showWinLineIfLinesAll");

            if (animHandlerClear)
            {
                m_animHandler.clear();
            }
        }
        #endregion
        #region Anim Start (Stop)
        /// <summary>
        /// Rebuilds the whole win sequence for the current result as a list of steps and pauses in
        /// m_animHandler, which plays them in order. Each step below runs later, from the handler,
        /// and not during this call.
        /// </summary>
        protected void showWinActive()
        {
            m_result = m_model.result();

            int winAddForLine;
            int win = 0;
            // Per-spin state is reset here so that showWinLine starts with no previous combination
            // to erase and no bonus moves counted.
            m_bonusSteps = 0;
            m_rCombLast = null;
            m_listWin = new List<int>();

            // A result with neither win nor combinations shows game over at once. The queue below
            // then holds only a pause, the sound step and the passive step.
            if (m_result.win() == 0 && m_result.combinationCount() == 0)
            {
                infoSet("spin... game over");
                winSet("0");
            }

            m_animHandler.clear();
            // A shorter lead-in (200) is used when there are combinations to show, otherwise 400.
            m_animHandler.pause(m_result.combinationCount() > 0 ? 200 : 400);

            // Pause after the first combination. Later indices lower it step by step.
            int pauseForLine = 900;
            int bonusCnt = 0;

            for (int i = 0; i < m_result.combinationCount(); i++)
            {
                VELDETOSlotSpinResultComb rComb = m_result.combination(i);

                VELDETOSlotCombination comb = m_model.comb(rComb.id());

                // Example: combination wins 10 and 20 with multiplier 2 give m_listWin [20, 60].
                winAddForLine = rComb.win() * m_result.multiplicator();
                win = win + winAddForLine;
                m_listWin.Add(win);

                // A match3 bonus combination gets no line step and no pause when the state is both
                // an expanding and a match3 bonus; its total is still added to m_listWin.
                if ((comb.isBonus() && comb.bonusParam() != null && comb.bonusParam().isBonusMatch3()
                    && m_model.isStateScriptBonus(VELDETOSlotModel.BONUS_TYPE_EXPANDING) && m_model.isStateScriptBonus(VELDETOSlotModel.BONUS_TYPE_MATCH3)))
                {
                }
                else
                {
                    // Queues showWinLine(i). The pause that follows sets how long that combination
                    // stays on screen before the next step.
                    m_animHandler.add(showWinLine, i);
                    // Pause shrinks as more lines are shown: index 1 gives 800 down to index 6 at
                    // 350, and 300 from index 7 on; index 0 keeps 900.
                    if (i == 1) pauseForLine = 800;
                    if (i == 2) pauseForLine = 700;
                    if (i == 3) pauseForLine = 600;
                    if (i == 4) pauseForLine = 500;
                    if (i == 5) pauseForLine = 400;
                    if (i == 6) pauseForLine = 350;
                    if (i >= 7) pauseForLine = 300;

                    // Bonus combinations always hold for 1050, whatever their index, and are
                    // counted for the match3 pause further down.
                    if (rComb.isBonus()) { 
                        pauseForLine = 1050; 
                        bonusCnt++;
                    } 
                    // Cell-by-cell combinations override the pause. On "slots_m3elixir" it is 1500
                    // for more than one symbol, else 1000; elsewhere it is 1000 per symbol, so 3
                    // symbols give 3000.
                    if (comb.isShowInturn() && m_model.handle() == "slots_m3elixir")
                    {
                        if (comb.symbolCount() > 1)
                        {
                            pauseForLine = 1500;
                        }
                        else
                        {
                            pauseForLine = 1000;
                        }
                    }
                    else if (comb.isShowInturn())
                    {
                        pauseForLine = comb.symbolCount() * 1000;
                    }
                    m_animHandler.pause(pauseForLine);
                }
            }

            // Pads the last combination's time up to 900. Example: four combinations end on index
            // 3 with 600, so 300 is added.
            if (pauseForLine < 900)
            {
                m_animHandler.pause(900 - pauseForLine);
            }

            if (m_model.handle() == "slots_m3elixir" && m_model.stateScript() == "bonus")
            {
                m_animHandler.pause(500);
            }

            //add sound
            m_animHandler.add(playSoundWin);
            // Waits after the win sound when rounds were added and a freespin-in sound exists:
            // 2500 on "slots_m3elixir", 1000 otherwise.
            if (m_result.addRound() > 0 && m_slot.m_sounds.isFreespinInSound() && m_model.handle() == "slots_m3elixir")
            {
                m_animHandler.pause(2500);
            }
            else if (m_result.addRound() > 0 && m_slot.m_sounds.isFreespinInSound())
            {
                m_animHandler.pause(1000);
            }

            //result show expanding
            if (m_result.winExpanding() > 0)
            {
                // Expanding sequence: shadow the other symbols, then expand each reel that holds
                // the expanding symbol, then walk its lines.
                m_animHandler.add(showSymbolShadow);
                m_animHandler.pause(400);

                int symbExpanding = m_result.symbolExpanding();

                // Reels are numbered from 1. A reel is expanded if any of its symbols equals the
                // expanding symbol, and each such reel adds 1200 of pause.
                for (int reelId = 1; reelId <= m_result.reelCount(); reelId++)
                {
                    List<int> r = m_result.reel(reelId);
                    bool isLock = false;
                    for (int s = 0; s < r.Count; s++)
                    {
                        if (r[s] == symbExpanding)
                        {
                            isLock = true;
                            break;
                        }
                    }
                    if (isLock)
                    {
                        m_animHandler.add(showSymbolExpanding, reelId);
                        m_animHandler.pause(1200);
                    }
                }
                m_animHandler.add(showSymbolExpandingLines);
                // Pause grows with the number of lines the coroutine walks. Example: 3 lines give
                // 3 * 200 + 1000 = 1600.
                pauseForLine = (m_model.groupCurrentList().Count * 200) + 1000;
                m_animHandler.pause(pauseForLine);
            }

            // A match3-only bonus goes straight to the match3 loader. The pre-load wait is 500
            // when more than one bonus combination was counted, otherwise 1900.
            if (m_model.isStateScriptBonus(VELDETOSlotModel.BONUS_TYPE_MATCH3) &&
                !m_model.isStateScriptBonus(VELDETOSlotModel.BONUS_TYPE_EXPANDING))
            {
                m_animHandler.pause(bonusCnt > 1 ? 500 : 1900);
                m_animHandler.add(bonusMatch3Load);
            }
            else
            {
                // For other bonuses the wait before loading depends on the bonus id: wheel 2500,
                // box mine 2000, jackpot reels 200 and any other 3500.
                if (m_model.isStateScriptBonus(0))
                {
                    m_animHandler.add(nextGameIsBonus);
                    if (m_model.bonusId() == VELDETOSlotModel.BONUS_TYPE_WHEEL)
                    {
                        m_animHandler.pause(2500);
                    }
                    else if (m_model.bonusId() == VELDETOSlotModel.BONUS_TYPE_BOX_MINE)
                    {
                        m_animHandler.pause(2000);
                    }
                    else if (m_model.bonusId() == VELDETOSlotModel.BONUS_TYPE_JACKPOT_REELS)
                    {
                        m_animHandler.pause(200);
                    }
                    else
                    {
                        m_animHandler.pause(3500);
                    }
                    m_animHandler.add(bonusLoad);
                }
                else
                {
                    // When the model asks for an action after the round, the free-games result is
                    // announced before the passive display.
                    if (m_model.isActionBetAfterRound())
                    {
                        m_animHandler.add(showPopupFreespinResult);
                        m_animHandler.pause(400);
                    }
                    m_animHandler.add(showWinPassive);
                }
            }
        }

        /// <summary>
        /// Sends the feature-win popup event and writes the free-games total. The result sound only
        /// plays for a total above zero.
        /// </summary>
        protected void showPopupFreespinResult()
        {
            eventSend("/event/slot/popup/feature/win");
            int freespinWin = m_model.freeroundWin();
            infoSet("Free Games Result: " + VELDETOSlotUtil.points(freespinWin, true));
            if (freespinWin > 0)
            {
                m_slot.m_sounds.playFreespinResult();
            }
        }

        /// <summary>
        /// Runs as a queued step, so animOff(false) clears cells and lines but leaves the rest of
        /// the queue in place. A zero expanding symbol sends nothing.
        /// </summary>
        protected void showSymbolShadow()
        {
            animOff(false);

            int symbExpanding = m_result.symbolExpanding();
            if (symbExpanding == 0)
            {
                return;
            }

            // The payload is the expanding symbol id, so listeners can tell which symbol stays
            // lit.
            eventSend("/event/slot/anim/shadow", symbExpanding); ;
        }

        /// <summary>
        /// The payload is the 1-based reel id chosen in showWinActive.
        /// </summary>
        protected void showSymbolExpanding(int reelId)
        {
            eventSend("/event/slot/anim/expanding", reelId);
        }

        protected void showSymbolExpandingLines()
        {
            StartCoroutine(showSymbolExpandingLinesCoroutine());
        }

        /// <summary>
        /// Shows each expanding line in turn, splitting the expanding win evenly and adding it to
        /// the last running total. Example: winPrev 60, winExpanding 900 and 3 lines show 360, 660,
        /// then 960.
        /// </summary>
        IEnumerator showSymbolExpandingLinesCoroutine()
        {
            int winPrev = 0;
            if (m_listWin != null && m_listWin.Count > 0)
            {
                winPrev = m_listWin[m_listWin.Count - 1];
            }
            // Integer share per line, calculated from the list length at the time of the call.
            int winExpandingForOneLine = m_result.winExpanding() / m_model.groupCurrentList().Count;

            int id;
            int win = 0;
            for (int i = 0; i < m_model.groupCurrentList().Count; i++)
            {
                id = m_model.groupCurrentList()[i];
                win = winPrev + (winExpandingForOneLine * (i + 1));

                // Each line waits 0.2 s before it is drawn, so the first line appears only after
                // the first wait.
                yield return new WaitForSeconds(0.20f);

                if (m_lines != null)
                {
                    // Only one active line is drawn at a time: the previous one is deleted first.
                    m_lines.deleteLinesActive();
                    m_lines.showLineActive(id);
                }

                m_slot.m_sounds.playLineWin();

                infoSet(VELDETOSlotUtil.points(win, false) + " points won.");
                winSet(VELDETOSlotUtil.points(win, false));
            }
        }

        /// <summary>
        /// Combination whose cells are currently animated. It is compared with the next combination
        /// so that identical cells are not restarted.
        /// </summary>
        protected VELDETOSlotSpinResultComb m_rCombLast;
        /// <summary>
        /// Next combination index for the passive round-robin. It wraps to 0 after the last one.
        /// </summary>
        private int m_indexPassive;

        /// <summary>
        /// Queued once per shown combination. It updates the texts and sound, then animates the
        /// combination's cells and line while stopping the previous combination's cells.
        /// </summary>
        private void showWinLine(int index)
        {
            if (m_centerInfo != null)
            {
                m_centerInfo.hide();
            }

            // While gambling, nothing is drawn; only the center overlay is hidden.
            if (m_slot.m_state.isGamble())
            {
                return;
            }

            // The first combination announces the start of the active win display.
            if (index == 0)
            {
                eventSend("/event/slot/anim/active");
            }

            // Running total from m_listWin, not this combination's own win, so the texts count up
            // over the steps.
            int win = m_listWin[index];

            VELDETOSlotSpinResultComb rComb = m_result.combination(index);

            VELDETOSlotCombination comb = m_model.comb(rComb.id());

            VELDETOSlotPosition position = m_model.position(rComb.position());

            // Combinations that carry a booster are forwarded with the whole result combination as
            // payload.
            if (rComb.boosterId() > 0)
            {
                eventSend("/event/slot/booster/add/anim", rComb);
            }
            if (win > 0)
            {
                infoSet(VELDETOSlotUtil.points(win, false) + " points won.");
                winSet(VELDETOSlotUtil.points(win, false));
            }

            if (comb.isBonus())
            {
                VELDETOSlotBonusParam bonusParam = comb.bonusParam();
                //update win and steps
                if (bonusParam.isBonusMatch3() && m_result.steps() != bonusParam.steps())
                {
                    // Moves add up across match3 bonus combinations. The "!" wording is used when
                    // this combination alone gives the result's full step count, for example 5 of
                    // 5.
                    m_bonusSteps = m_bonusSteps + bonusParam.steps();
                    infoSet(m_bonusSteps + " bonus-moves won.");
                }
                else if (bonusParam.isBonusMatch3() && m_result.steps() == bonusParam.steps())
                {
                    m_bonusSteps = m_bonusSteps + bonusParam.steps();
                    infoSet(m_bonusSteps + " bonus-moves won!");
                }
                // The overlay shows "+ N" for a partial share and plain "N" when this combination
                // gives all the steps.
                if (bonusParam.isBonusMatch3() && m_centerInfo != null)
                {
                    if (bonusParam.isBonusMatch3() && m_result.steps() != bonusParam.steps())
                    {
                        m_centerInfo.GetComponentInChildren<Text>().text = "+ " + bonusParam.steps() + " bonus moves";
                    }
                    else if (bonusParam.isBonusMatch3() && m_result.steps() == bonusParam.steps())
                    {
                        m_centerInfo.GetComponentInChildren<Text>().text = bonusParam.steps() + " bonus moves";
                    }
                    // The overlay appears 0.25 s later through centerInfoShow, which also removes
                    // the active line.
                    Invoke("centerInfoShow", 0.25f);

                    m_centerInfo.onScaleEnd = onIncreaseEnd;
                }
            }

            if (comb.isBonus())
            {
                m_slot.m_sounds.playLineBonus();
            }
            else
            {
                m_slot.m_sounds.playLineWin();
            }

            // Multi-symbol combinations animate the double-cell animators only. The previous
            // combination is not erased and no line is drawn; the method returns after recording
            // the combination.
            if (comb.isMultiSymbols())
            {
                for (int i = 0; i < rComb.cellCount(); i++)
                {
                    int cell = rComb.cell(i);
                    int symbol = m_result.symbol(cell);

                    Animator animator = m_animatorsDouble[cell - 1];
                    if (animator != null)
                    {
                        m_animatorDouble = animator;

                        m_animatorDouble.gameObject.SetActive(true);
                        m_animatorDouble.enabled = true;
                        animSlot(animator, symbol, rComb);
                    }
                }

                m_lines.deleteLinesActive();

                m_rCombLast = rComb;
                return;
            }

            if (m_lines != null)
            {
                m_lines.deleteLinesActive();
                m_lines.showLineActive(position.id());
            }

            //delete last
            if (index > 0 && m_rCombLast != null)
            {
                // Two consecutive combinations with the same cells in the same order keep their
                // running animations: the method returns before anything restarts, and m_rCombLast
                // already matches.
                VELDETOSlotSpinResultComb rComb1Last = m_rCombLast;
                if (rComb1Last.cellCount() == rComb.cellCount())
                {
                    bool isEqual = true;
                    for (int i = 0; i < rComb1Last.cellCount(); i++)
                    {
                        if (rComb1Last.cell(i) != rComb.cell(i))
                        {
                            isEqual = false;
                            break;
                        }
                    }
                    if (isEqual)
                    {
                        return;
                    }
                }

                // Otherwise the previous combination's cells are stopped and hidden, and each one
                // gets a stop event.
                for (int i = 0; i < rComb1Last.cellCount(); i++)
                {
                    int cell = rComb1Last.cell(i);

                    Animator animator = m_animators[cell - 1];
                    animator.StopPlayback();
                    animator.gameObject.SetActive(false);

                    eventSend("/event/slot/anim/stop", cell);
                }
            }

            //find best symbol
            int beginWithoutWild = 0;
            // Scans from the last cell back and stops at the first non-wild one, so it finds the
            // highest-index non-wild cell. Example: symbols A, W, A, W give index 2; all wilds end
            // at 0.
            for (int i = rComb.cellCount() - 1; i >= 0; i--)
            {
                beginWithoutWild = i;

                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                if (!m_model.symbolObject(symbol).isWild())
                {
                    break;
                }
            }

            int beginWithoutWild2 = 0;
            Image donorImage = null;
            // The donor is the image of that non-wild cell. The other plain cells copy it through
            // EVRONIASlotAnimRepeat. When all cells are wild, the fallback below uses the cell at
            // beginWithoutWild, which is then 0.
            for (int i = rComb.cellCount() - 1; i >= 0; i--)
            {
                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                if (!(m_model.symbolObject(symbol).isWild()) && i == beginWithoutWild)
                {
                    donorImage = m_animators[cell - 1].GetComponent<Image>();
                    beginWithoutWild2 = i;
                    break;
                }
            }
            if (donorImage == null)
            {
                int cell = rComb.cell(beginWithoutWild);
                donorImage = m_animators[cell - 1].GetComponent<Image>();
            }

            //two steps - to synch with sound effects
            for (int i = 0; i < rComb.cellCount(); i++)
            {
                // Cell-by-cell combinations skip both passes; the coroutine queued below animates
                // them.
                if (comb.isShowInturn())
                {
                    break;
                }
                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                VELDETOSlotSymbol сsymbol = m_model.symbolObject(symbol);

                Animator animator = m_animators[cell - 1];

                animator.gameObject.SetActive(true);
                // First pass starts the donor cell and every wild with their own animations, so
                // the donor image is already animating when the copies attach to it.
                if (i == beginWithoutWild2 || сsymbol.isWild())
                {
                    animSlot(animator, symbol, rComb);
                    eventSend("/event/slot/anim/start", cell);
                }
                else if (i == beginWithoutWild)
                {
                    animSlot(animator, symbol, rComb);
                    eventSend("/event/slot/anim/start", cell);
                }
            }

            // Second pass covers the remaining plain cells.
            for (int i = 0; i < rComb.cellCount(); i++)
            {
                if (comb.isShowInturn())
                {
                    break;
                }
                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                VELDETOSlotSymbol сsymbol = m_model.symbolObject(symbol);

                Animator animator = m_animators[cell - 1];

                animator.gameObject.SetActive(true);

                // These cells copy the donor image through EVRONIASlotAnimRepeat when they have
                // one, otherwise they run their own symbol animation.
                if ((i != beginWithoutWild2) && (сsymbol.isWild()) == false && (i != beginWithoutWild))
                {
                    EVRONIASlotAnimRepeat animRepeat = animator.GetComponent<EVRONIASlotAnimRepeat>();
                    if (animRepeat != null)
                    {
                        animRepeat.donorSet(donorImage);
                    }
                    else
                    {
                        animSlot(animator, symbol, rComb);
                    }
                    eventSend("/event/slot/anim/start", cell);
                }
            }

            if (comb.isShowInturn())
            {
                StartCoroutine(showWinLineInTurn(rComb));
            }

            m_rCombLast = rComb;
        }

        /// <summary>
        /// Animates one cell at a time, each with its symbol sound, and waits for roughly its clip
        /// length before the next.
        /// </summary>
        protected IEnumerator showWinLineInTurn(VELDETOSlotSpinResultComb rComb)
        {
            Debug.LogWarning("showWinLineInTurn rComb=" + rComb.id());
            for (int i = 0; i < rComb.cellCount(); i++)
            {
                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                VELDETOSlotSymbol сsymbol = m_model.symbolObject(symbol);

                Animator animator = m_animators[cell - 1];

                animator.gameObject.SetActive(true);
                animSlot(animator, symbol, rComb);
                eventSend("/event/slot/anim/start", cell);
                m_slot.m_sounds.playSymbolOnce(symbol);
                yield return new WaitForSeconds(0.1f);

                // Layer 0's state length is read 0.1 s after the start so that the new state is
                // already active.
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                Debug.Log("stateInfo.length=" + stateInfo.length);
                float length = stateInfo.length;
                // Clips shorter than 1 s still hold the cell for 1 s.
                if (length <= 1)
                {
                    length = 1.0f;
                }
                if (m_model.handle() == "slots_m3elixir")
                {
                    //is hard coded sound
                    yield return new WaitForSeconds(0.20f);
                }
                else
                {
                    // The 0.1 s already waited is subtracted. Example: a 2.5 s clip gives 0.1 +
                    // 2.4 = 2.5 s per cell.
                    yield return new WaitForSeconds(length - 0.10f);
                }
            }

        }

        /// <summary>
        /// Passive display for lines-all machines: each call shows one combination and moves the
        /// round-robin index. Example: with 3 combinations, calls show 0, 1, 2, 0 and so on.
        /// </summary>
        protected void showWinLineIfLinesAll()
        {
            int index = m_indexPassive;
            m_indexPassive++;
            if (m_indexPassive >= m_result.combinationCount())
            {
                m_indexPassive = 0;
            }

            //next
            VELDETOSlotSpinResultComb rComb = m_result.combination(index);
            VELDETOSlotCombination comb = m_model.comb(rComb.id());
            VELDETOSlotPosition position = m_model.position(rComb.position());

            // This combination's own win times the multiplier, not the running total, because it
            // labels a single combination.
            int win = rComb.win() * m_result.multiplicator();

            //delete last
            if (m_rCombLast != null)
            {
                // Same-cells check as in showWinLine. An identical combination keeps its animation
                // and its label.
                VELDETOSlotSpinResultComb rComb1Last = m_rCombLast;
                if (rComb1Last.cellCount() == rComb.cellCount())
                {
                    bool isEqual = true;
                    for (int i = 0; i < rComb1Last.cellCount(); i++)
                    {
                        if (rComb1Last.cell(i) != rComb.cell(i))
                        {
                            isEqual = false;
                            break;
                        }
                    }
                    if (isEqual)
                    {
                        return;
                    }
                }

                for (int i = 0; i < rComb1Last.cellCount(); i++)
                {
                    int cell = rComb1Last.cell(i);

                    Animator animator = m_animators[cell - 1];
                    animator.StopPlayback();
                    animator.gameObject.SetActive(false);

                    eventSend("/event/slot/anim/stop", cell);
                }
            }

            //find best symbol
            int beginWithoutWild = 0;
            // Picks the donor exactly as showWinLine does: the highest-index non-wild cell, or
            // index 0 when all cells are wild.
            for (int i = rComb.cellCount() - 1; i >= 0; i--)
            {
                beginWithoutWild = i;

                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                if (!m_model.symbolObject(symbol).isWild()) { break; }
            }

            int beginWithoutWild2 = 0;
            Image donorImage = null;
            for (int i = rComb.cellCount() - 1; i >= 0; i--)
            {
                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                if (!(m_model.symbolObject(symbol).isWild()) && i == beginWithoutWild)
                {
                    donorImage = m_animators[cell - 1].GetComponent<Image>();
                    beginWithoutWild2 = i;
                    break;
                }
            }
            if (donorImage == null)
            {
                int cell = rComb.cell(beginWithoutWild);
                donorImage = m_animators[cell - 1].GetComponent<Image>();
            }

            //two steps - to synch with sound effects
            for (int i = 0; i < rComb.cellCount(); i++)
            {
                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                VELDETOSlotSymbol сsymbol = m_model.symbolObject(symbol);

                Animator animator = m_animators[cell - 1];

                animator.gameObject.SetActive(true);
                if (i == beginWithoutWild2 || сsymbol.isWild())
                {
                    // Passive donor and wild cells play the state name with a "c" suffix, for
                    // example "07c" for symbol 7, when named states are used.
                    animSlot(animator, symbol, rComb, "c");
                    eventSend("/event/slot/anim/start", cell);
                }
                else if (i == beginWithoutWild)
                {
                    animSlot(animator, symbol, rComb, "c");
                    eventSend("/event/slot/anim/start", cell);
                }
            }

            for (int i = 0; i < rComb.cellCount(); i++)
            {
                int cell = rComb.cell(i);
                int symbol = m_result.symbol(cell);
                VELDETOSlotSymbol сsymbol = m_model.symbolObject(symbol);

                Animator animator = m_animators[cell - 1];

                animator.gameObject.SetActive(true);

                Text txt = animator.GetComponentInChildren<Text>();
                // The win label goes on the middle cell, which is cellCount / 2 in integer
                // arithmetic. Example: 5 cells give index 2 and 4 cells also give 2; the other
                // cells are cleared.
                if (i == Mathf.RoundToInt(rComb.cellCount() / 2))
                {
                    if (txt != null)
                    {
                        txt.text = VELDETOSlotUtil.moneyShort(win);
                    }
                }
                else
                {
                    if (txt != null)
                    {
                        txt.text = "";
                    }
                }

                if ((i != beginWithoutWild2) && !(сsymbol.isWild()) && (i != beginWithoutWild))
                {
                    EVRONIASlotAnimRepeat animRepeat = animator.GetComponent<EVRONIASlotAnimRepeat>();
                    if (animRepeat != null)
                    {
                        animRepeat.donorSet(donorImage);
                    }
                    else
                    {
                        animSlot(animator, symbol, rComb);
                    }
                    eventSend("/event/slot/anim/start", cell);
                }
            }

            m_rCombLast = rComb;
        }

        /// <summary>
        /// Removes the active line, shows the overlay at normal scale, then tweens it to double
        /// size over 0.25 s.
        /// </summary>
        protected void centerInfoShow()
        {
            if (m_lines != null)
            {
                m_lines.deleteLinesActive();
            }

            m_centerInfo.show();
            m_centerInfo.GetComponent<RectTransform>().localScale = Vector3.one;
            m_centerInfo.scaleTo(2, 2, 0.25f, 0, EVRONIATweenBase.Method.EaseInOut);
        }

        protected void onIncreaseEnd(EVRONIAObject obj)
        {
        }

        /// <summary>
        /// Picks one win sound for the result. A bonus intro comes first, then the freespin intro
        /// when rounds were added, then a size-based win sound.
        /// </summary>
        protected void playSoundWin()
        {
            if (m_model.isStateScriptBonus(0))
            {
                int idBonus = m_model.bonusId();
                m_slot.m_sounds.playBonusIn(idBonus);
            }
            else if (m_result.addRound() > 0 && m_slot.m_sounds.isFreespinInSound())
            {
                m_slot.m_sounds.playFreespinIn();
            }
            else
            {
                if (m_result.win() != 0)
                {
                    // After-round freespin results with their own sound stay silent here, leaving
                    // the sound to showPopupFreespinResult.
                    if (m_model.isActionBetAfterRound() && m_slot.m_sounds.isFreespinResultSound())
                    {
                        return;
                    }
                    // Sizes are relative to the bet. Example: bet 100 and win 400 give size 2 with
                    // 5 or fewer lines; with 10 lines, 400 is not under 300, so the big-win branch
                    // applies.
                    if (m_result.win() <= m_model.betCurrent())
                    {
                        m_slot.m_sounds.playSizeWin(1, m_slot.isAutoplay() || m_model.isStateScriptFreespin());
                    }
                    else if ((m_result.win() < m_model.betCurrent() * 5 && m_model.linesCurrent() <= 5) ||
                        (m_result.win() < m_model.betCurrent() * 3 && m_model.linesCurrent() > 5))
                    {
                        m_slot.m_sounds.playSizeWin(2, m_slot.isAutoplay() || m_model.isStateScriptFreespin());
                    }
                    else if (m_slot.isBigWin())
                    {
                        // When the model flags a big win, a bigwin animation event is sent instead
                        // of a sound.
                        if (m_model.isBigwin())
                        {
                            eventSend("/event/slot/anim/bigwin", m_result);
                        }
                        else
                        {
                            m_slot.m_sounds.playSizeWin(3, m_slot.isAutoplay() || m_model.isStateScriptFreespin());
                        }
                    }
                    else
                    {
                        m_slot.m_sounds.playSizeWin(3, m_slot.isAutoplay() || m_model.isStateScriptFreespin());
                    }
                }
            }
        }

        /// <summary>
        /// Final queued step. It drops the active display, waits for a running big-win animation if
        /// there is one, then starts the passive display.
        /// </summary>
        protected void showWinPassive()
        {
            if (m_slot.m_state.isGamble())
            {
                animOff();
                return;
            }

            if (m_lines != null)
            {
                m_lines.clear();
            }

            for (int i = 0; i < m_animators.Length; i++)
            {
                Animator animator = m_animators[i];
                // Only cells whose current layer-0 state loops are hidden; cells in a non-looping
                // state stay visible.
                if (animator.GetCurrentAnimatorStateInfo(0).loop)
                {
                    animator.StopPlayback();
                    animator.gameObject.SetActive(false);
                }
            }

            // Cleared so that the first passive combination is never taken for an identical
            // previous one.
            m_rCombLast = null;

            if (m_slot.isBigWinAnim())
            {
                // The handler removes itself after firing, so continueWinPassive runs once per big
                // win.
                eventSign("/event/slot/anim/bigwin/end", onAnimBigwinEnd);
            }
            else
            {
                continueWinPassive();
            }
        }

        protected void onAnimBigwinEnd(LGEvent e)
        {
            eventUnsign("/event/slot/anim/bigwin/end", onAnimBigwinEnd);
            continueWinPassive();
        }

        #region Anim Finish
        /// <summary>
        /// Announces the passive phase and, outside autoplay and free games, redraws the result's
        /// wins and arms the combination sounds.
        /// </summary>
        protected void continueWinPassive()
        {
            eventSend("/event/slot/anim/passive");

            if (m_slot.isAutoplay())
            {
                return;
            }

            if (m_model.isStateScriptFreespin())
            {
                return;
            }

            // The repeat-sound handler is active at once; the once-sound handler is signed 0.5 s
            // later. onSpinStart removes both.
            eventSign("/event/slot/anim/start", onAnimStartBubbleRepeat);
            Invoke("signAnimStartBubbleOnce", 0.5f);

            if (m_model.isLinesAll())
            {
                if (m_result.combinationCount() == 0)
                {
                    return;
                }

                m_indexPassive = 0;
                // A single combination is drawn once, with no cycling. Several combinations rotate
                // every 1.5 s after a 0.5 s delay until animOff cancels the invoke.
                if (m_result.combinationCount() == 1)
                {
                    showWinLineIfLinesAll();
                }
                else
                {
                    InvokeRepeating("showWinLineIfLinesAll", 0.5f, 1.5f);
                }
                return;
            }

            // If any combination is shown cell by cell, nothing is drawn in the passive phase.
            for (int i = 0; i < m_result.combinationCount(); i++)
            {
                VELDETOSlotSpinResultComb rComb = m_result.combination(i);
                VELDETOSlotCombination comb = m_model.comb(rComb.id());
                if (comb.isShowInturn())
                {
                    return;
                }
            }

            // Non-lines-all machines show every combination together: all passive lines at once,
            // with their cells animated.
            for (int i = 0; i < m_result.combinationCount(); i++)
            {
                VELDETOSlotSpinResultComb rComb = m_result.combination(i);
                VELDETOSlotPosition position = m_model.position(rComb.position());

                if (m_lines != null)
                {
                    m_lines.showLinePassive(position.id());
                }

                //show cells of passive win
                int beginWithoutWildIndex = 0;
                Image donorImage = null;
                // The donor here is the first non-wild cell in forward order. Example: symbols W,
                // A, A choose index 1; all wilds leave the donor null and every cell animates on
                // its own.
                for (int j = 0; j < rComb.cellCount(); j++)
                {
                    int cell = rComb.cell(j);
                    int symbol = m_result.symbol(cell);
                    if (!m_model.symbolObject(symbol).isWild())
                    {
                        donorImage = m_animators[cell - 1].GetComponent<Image>();
                        beginWithoutWildIndex = j;
                        break;
                    }
                }

                //one pass
                for (int j = 0; j < rComb.cellCount(); j++)
                {
                    int cell = rComb.cell(j);
                    int symbol = m_result.symbol(cell);
                    VELDETOSlotSymbol сsymbol = m_model.symbolObject(symbol);

                    Animator animator = m_animators[cell - 1];

                    animator.gameObject.SetActive(true);
                    if (j == beginWithoutWildIndex || сsymbol.isWild())
                    {
                        animSlot(animator, symbol, rComb);
                    }
                    else
                    {
                        EVRONIASlotAnimRepeat animRepeat = animator.GetComponent<EVRONIASlotAnimRepeat>();
                        if (animRepeat != null)
                        {
                            animRepeat.donorSet(donorImage);
                        }
                        else
                        {
                            animSlot(animator, symbol, rComb);
                        }
                    }
                    eventSend("/event/slot/anim/start", cell);
                }
            }
        }

        protected void signAnimStartBubbleOnce()
        {
            eventSign("/event/slot/anim/start", onAnimStartBubbleOnce);
        }

        /// <summary>
        /// Plays the once-sound of a combination that covers the started cell, then unsubscribes so
        /// later anim/start events are ignored. Other matches within the same call still play.
        /// </summary>
        protected void onAnimStartBubbleOnce(LGEvent e)
        {
            if (m_slot.m_sounds.isCombinationsOnce())
            {
                // The payload must be the boxed int cell number that this class sends with
                // anim/start.
                int cell = (int)e.m_data;
                for (int i = 0; i < m_result.combinationCount(); i++)
                {
                    VELDETOSlotSpinResultComb res = m_result.combination(i);

                    if (res.isCell(cell) && m_slot.m_sounds.isCombinationSoundOnce(res.id()))
                    {
                        m_slot.m_sounds.playCombinationOnce(res.id());
                        eventUnsign("/event/slot/anim/start", onAnimStartBubbleOnce);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the repeat sound each time a cell of a flagged combination starts animating, for
        /// as long as it stays subscribed.
        /// </summary>
        protected void onAnimStartBubbleRepeat(LGEvent e)
        {
            if (m_slot.m_sounds.isCombinationsRepeat())
            {
                int cell = (int)e.m_data;
                for (int i = 0; i < m_result.combinationCount(); i++)
                {
                    VELDETOSlotSpinResultComb res = m_result.combination(i);

                    if (res.isCell(cell) && m_slot.m_sounds.isCombinationSoundRepeat(res.id()))
                    {
                        m_slot.m_sounds.playCombinationRepeat(res.id());
                    }
                }
            }
        }
        #endregion
        #endregion
        #region Slot Anim
        /// <summary>
        /// Only an animator that is active, enabled and has a controller is driven; others are left
        /// untouched.
        /// </summary>
        protected void animSlot(Animator animator, int symbol, VELDETOSlotSpinResultComb rComb, string ending = "")
        {
            Debug.LogWarning("animSlot symbol=" + symbol);
            if (animator != null && animator.isActiveAndEnabled && animator.gameObject.activeSelf &&
                animator.runtimeAnimatorController != null)
            {
                if (m_combs != null && m_combs.IndexOf(rComb.id()) >= 0)
                {
                    // Combination states are named with two digits. Example: id 7 plays "comb_07"
                    // and id 12 plays "comb_12", restarting at time 0 on the first layer with that
                    // state.
                    animator.Play("comb_" + (rComb.id() < 10 ? "0" + rComb.id() : "" + rComb.id()), -1, 0);
                }
                else if (m_isTransition)
                {
                    // In transition mode the controller chooses the state from the "id" parameter,
                    // so the ending is not used.
                    animator.SetInteger("id", symbol);
                }
                else
                {
                    // Named mode plays the two-digit symbol plus the ending, for example symbol 3
                    // gives "03", or "03c" from the passive cycle.
                    animator.Play(symbol < 10 ? "0" + symbol + ending : "" + symbol + ending, -1, 0);
                }
            }
        }
        #endregion
        #region Bonus
        /// <summary>
        /// Writes the bonus announcement for the current bonus type and lets the slot show a server
        /// balance if it rose.
        /// </summary>
        protected void nextGameIsBonus()
        {
            if (m_model.isStateScriptBonus(VELDETOSlotModel.BONUS_TYPE_WHEEL_JACKPOT))
            {
                infoSet("Jackpot chance!");
            }
            else if (m_model.isStateScriptBonus(VELDETOSlotModel.BONUS_TYPE_JACKPOT_REELS))
            {
                infoSet("Jackpot!");
            }
            else
            {
                infoSet("Bonus Game!");
            }

            m_slot.balanceFromServerShowIfRise(VELDETOSlotConst.INFO_BALANCE_IS_RISE);
        }

        protected void bonusLoad()
        {
            LGES.LogWarning("bonusLoad");

            if (m_centerInfo != null)
            {
                m_centerInfo.hide();
            }
            // Color-select bonuses are not started from here: center info is hidden but no start
            // event is sent.
            if (m_model.bonusId() == VELDETOSlotModel.BONUS_TYPE_COLOR_SELECT)
            {
                //skip show bonus colors
                return;
            }

            // This object also listens to bonus/start, and onBonusStart turns its animations off.
            eventSend("/event/slot/bonus/start", m_model.bonusId());
        }

        protected void bonusMatch3Load()
        {
            LGES.Log("bonusMatch3Load", false);
            if (m_centerInfo != null)
            {
                m_centerInfo.hide();
            }

            int betLine = m_model.betLineCurrent();

            if (m_model.isLocal())
            {
                // Local games send the board setup as an int array: width, height, colors, line
                // bet, then the result's step count twice. Server games send no payload.
                int[] param = new int[]{ m_result.bonusParam().width(), m_result.bonusParam().height(),
                                        m_result.bonusParam().colors(), betLine, m_result.steps(),
                                        m_result.steps()};
                eventSend("/event/slot/match3/bonus/start", param);
            }
            else
            {
                eventSend("/event/slot/match3/bonus/start");
            }
        }

        /// <summary>
        /// Plays the freeze effect: the lightning and the double animator go on the frozen cell,
        /// then freeze/other is sent 2 s later and freeze/end 2.5 s after that.
        /// </summary>
        protected void onFreeze(LGEvent e)
        {
            LGES.LogWarning("### EVRONIASlotAnim onFreeze ###");

            animOff();
            // Cleared so that the block below always takes the double animator of the frozen cell.
            m_animatorDouble = null;

            if (m_lightning != null)
            {
                RectTransform lightningRect = m_lightning.transform as RectTransform;

                // The frozen cell is the model result's first double position, which is 1-based
                // like every other cell.
                int pValue = m_model.result().posDouble(0);
                RectTransform rReel = m_animators[pValue - 1].transform as RectTransform;

                // Copying anchors, position and offsets puts the lightning exactly over the cell's
                // rectangle.
                lightningRect.anchorMin = rReel.anchorMin;
                lightningRect.anchorMax = rReel.anchorMax;
                lightningRect.anchoredPosition = rReel.anchoredPosition;
                lightningRect.offsetMin = rReel.offsetMin;
                lightningRect.offsetMax = rReel.offsetMax;

                m_lightning.gameObject.SetActive(true);

                // Any earlier double animator was hidden and cleared above, so the one at the
                // frozen cell is taken.
                if (m_animatorDouble == null)
                {
                    int pSymbol = m_result.symbol(pValue);

                    m_animatorDouble = m_animatorsDouble[pValue - 1];
                    if (m_animatorDouble != null)
                    {
                        m_animatorDouble.gameObject.SetActive(true);
                        m_animatorDouble.enabled = true;
                        m_animatorDouble.SetInteger("id", pSymbol);
                    }
                }
            }

            Invoke("freezeOther", 2f);
        }

        /// <summary>
        /// Second freeze stage: it asks other listeners to freeze and schedules the end 2.5 s
        /// later.
        /// </summary>
        protected void freezeOther()
        {
            LGES.LogWarning("### freezeOther ###");
            eventSend("/event/slot/bonus/freeze/other");

            Invoke("freezeEnd", 2.5f);
        }

        /// <summary>
        /// Hides the double animator and the lightning, then signals that the freeze is over.
        /// </summary>
        protected void freezeEnd()
        {
            LGES.LogWarning("### freezeEnd ###");

            if (m_animatorDouble != null)
            {
                m_animatorDouble.StopPlayback();
                m_animatorDouble.gameObject.SetActive(false);
            }
            if (m_lightning != null)
            {
                m_lightning.StopPlayback();
                m_lightning.gameObject.SetActive(false);
            }

            eventSend("/event/slot/bonus/freeze/end");
        }

        protected void onGambleStart(LGEvent e)
        {
            animOff();
        }

        protected void onBonusStart(LGEvent e)
        {
            animOff();
        }

        /// <summary>
        /// Match3 setup hides every cell animator and empties the queue. Lines and running
        /// coroutines are left as they are.
        /// </summary>
        protected void onMatch3InitEnd(LGEvent e)
        {
            for (int i = 0; i < m_animators.Length; i++)
            {
                Animator animator = m_animators[i];
                animator.StopPlayback();
                animator.gameObject.SetActive(false);
            }
            m_animHandler.clear();
        }
        #endregion
        #region End
        /// <summary>
        /// The payload must be a VELDETOSlotBonusOrGambleResult; the texts depend on its bonus id.
        /// </summary>
        protected void onBonusEnd(LGEvent e)
        {
            VELDETOSlotBonusOrGambleResult result = e.m_data as VELDETOSlotBonusOrGambleResult;
            int bonusId = result.id();

            // A multi-freespin bonus shows the first free game only when it has a multiplier above
            // 1 and more than one round; otherwise the info is cleared and the win text is left
            // unchanged.
            if (result.id() == VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
            {
                if (m_model.multiplicator() > 1 && m_model.freeroundAll() > 1)
                {
                    infoSet("free game: 1 of "
                       + m_model.freeroundAll()
                       + ", multiplier:" + m_model.multiplicator());
                }
                else
                {
                    infoSet("");
                }
            }
            else
            {
                // Other bonuses show their bonus win or "bonus end", then refresh the win field
                // from the model total.
                if (m_model.bonusWin() > 0)
                {
                    infoSet(VELDETOSlotUtil.points(m_model.bonusWin(), false) + " points won.");
                }
                else
                {
                    infoSet("bonus end");
                }
                winSet();
            }
        }

        /// <summary>
        /// Both outcomes refresh the win field from the model total; only the info wording differs.
        /// </summary>
        protected void onGambleEnd(LGEvent e)
        {
            if (m_model.win() > 0)
            {
                infoSet("Gamble succeed! Doubled to " + VELDETOSlotUtil.points(m_model.win(), false));
                winSet();
            }
            else
            {
                infoSet("gamble.. game over");
                winSet();
            }
        }

        protected void onJackpotChange(LGEvent e)
        {
            long jackpotWinJack = (long)e.m_data;

            // A payload of -10000 or less shows the jackpot-won message, except while the script
            // state is "bonus".
            if (jackpotWinJack <= -10000 && m_model.stateScript() != "bonus")
            {
                infoSet("Someone has won the jackpot!");
            }
        }
        #endregion
    }
}
