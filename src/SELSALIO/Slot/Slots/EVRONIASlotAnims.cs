/*
 * Presents spin outcomes on a slot screen. After each spin stop it rebuilds a timed sequence in an
 * animation handler. The sequence shows each winning combination in turn, plays a win sound, runs
 * expanding-symbol steps or enters a bonus, and otherwise ends in a passive loop that keeps the
 * wins visible. The current spin result, the running totals in m_listWin and the last shown
 * combination m_rCombLast are shared by the active and passive show methods; they use them to
 * decide which cell animators to switch off and what the labels read. Event handlers subscribed in
 * onCreate are removed in onRetire. The per-spin anim/start sound handlers are signed during
 * showing and dropped at the next spin start. Several steps are scheduled through Unity's Invoke
 * by method name, so those method names must stay as they are.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace SELSALIO.Slot.Slots {

//##################################################################
//##################################################################
//##################################################################

public class EVRONIASlotAnims : EVRONIAObject {
    /// <summary>
    /// One animator per reel cell. Every cell coordinate taken from a combination is looked up as
    /// m_animators[coord-1], so coordinates are 1-based and must not exceed this array's length.
    /// </summary>
    public Animator[] m_animators;
    /// <summary>
    /// Indexed like m_animators, by coord-1, and used for multi-symbol cells and the freeze effect.
    /// Entries may be null and are checked before use.
    /// </summary>
    public Animator[] m_animatorsDouble;
    /// <summary>
    /// Holds the double animator last switched on by showWinLine or onFreeze; freezeEnd hides
    /// whichever one it holds.
    /// </summary>
    public Animator   m_animatorDouble;
    /// <summary>
    /// Effect that onFreeze moves over the frozen cell and shows; freezeEnd hides it again.
    /// </summary>
    public Animator   m_lightning;
    public GameObject[] m_particles;
    public Text  m_txtInfo;
    public Text  m_txtWin;
    public Image m_infoBack;
    /// <summary>
    /// Overwritten in onCreate with the slot's model, so an inspector value here does not last.
    /// </summary>
    public VELDETOSlotModel m_model;

    [SerializeField]
    protected LGWSlot   m_slot;
    [SerializeField]
    protected bool      m_isTransition = true;
    [SerializeField]
    protected List<int> m_combs;
    [SerializeField]
    protected EVRONIAObject m_centerInfo;
    [SerializeField]
    protected GameObject m_freespinBorder;

    private EVRONIASlotLines m_lines;
    private EVRONIAAnimHandler m_animHandler;
    private VELDETOSlotSpinResult m_result;
    /// <summary>
    /// Running win totals per combination index. With wins 10 and 20 and multiplicator 2, it holds
    /// [20, 60].
    /// </summary>
    private List<int> m_listWin;
    /// <summary>
    /// Counts spin stops; it is only incremented here.
    /// </summary>
    private int m_spins;
    /// <summary>
    /// Bonus moves summed across the bonus combinations shown in one showWinActive sequence; reset
    /// to 0 at its start.
    /// </summary>
    private int m_bonusSteps;
    /// <summary>
    /// Next combination index for the repeating lines-all display; it wraps to 0 after the last
    /// combination.
    /// </summary>
    private int m_indexPassive;
    /// <summary>
    /// The combination whose cells are currently animated, compared against the next one so
    /// unchanged cells keep playing. Set to null at the start of showWinActive and showWinPassive.
    /// </summary>
    protected VELDETOSlotSpinResultComb m_rCombLast;

    //##################################################################
    // create
    //##################################################################

    protected override void onCreate() {
        // The base class is set up before any events are signed or components looked up.
        base.onCreate();

        // Each path signed here is unsigned under the same path and handler in onRetire.
        eventSign("/event/slot/spin/Stop",          onSpinStop);
        eventSign("/event/slot/spin/Start",         onSpinStart);
        eventSign("/event/slot/bet/line/Change",    onBetLineChange);
        eventSign("/event/slot/gamble/start",       onGambleStart);
        eventSign("/event/slot/bonus/start",        onBonusStart);
        eventSign("/event/slot/bonus/freeze",       onFreeze);
        eventSign("/event/match3/match3/init",      onMatch3InitEnd);
        eventSign("/event/slot/bonus/end",          onBonusEnd);
        eventSign("/event/slot/gamble/end",         onGambleEnd);

        // m_slot must be assigned before creation. Its model is read here and by every later
        // handler.
        m_model   = m_slot.m_modelSlot;
        m_lines   = GetComponentInChildren<EVRONIASlotLines>();
        m_animHandler = GetComponent<EVRONIAAnimHandler>();
        m_spins   = 0;

        // Each cell starts hidden with empty text, and its optional anim-cell helper is created
        // once.
        for (int i = 0; i < m_animators.Length; i++) {
            EVRONIASlotAnimCell animCell = m_animators[i].GetComponent<EVRONIASlotAnimCell>();
            if (animCell != null) animCell.create();
            m_animators[i].gameObject.SetActive(false);
            Text t = m_animators[i].GetComponentInChildren<Text>();
            if (t != null)  t.text = "";
        }

        if (m_lightning != null) m_lightning.gameObject.SetActive(false);

        if (m_centerInfo != null) m_centerInfo.hide();

        // If the model already holds a result, the labels show that result's outcome; otherwise
        // they show a welcome line and an empty win.
        if (m_model.result() != null) { m_result = m_model.result(); }
        if (m_result != null) {
            if (m_result.win() == 0) {
                infoSet("spin... game over");
            } else {
                infoSet(VELDETOSlotUtil.points(m_result.win(), false) + " points won.");
            }
            winSet(VELDETOSlotUtil.points(m_result.win(), false));
        } else {
            infoSet("Welcome to \"" + m_model.name() + "\"!");
            winSet("");
        }

        if (m_freespinBorder != null) m_freespinBorder.SetActive(false);
    }

    //##################################################################
    // retire
    //##################################################################
    
    protected override void onRetire() {
        // The anim/start handlers are also removed, because showWinActive, continueWinPassive and
        // signAnimStartBubbleOnce may have signed them.
        eventUnsign("/event/slot/spin/Stop",          onSpinStop);
        eventUnsign("/event/slot/spin/Start",         onSpinStart);
        eventUnsign("/event/slot/bet/line/Change",    onBetLineChange);
        eventUnsign("/event/slot/gamble/start",       onGambleStart);
        eventUnsign("/event/slot/bonus/start",        onBonusStart);
        eventUnsign("/event/slot/bonus/freeze",       onFreeze);
        eventUnsign("/event/match3/match3/init",      onMatch3InitEnd);
        eventUnsign("/event/slot/bonus/end",          onBonusEnd);
        eventUnsign("/event/slot/gamble/end",         onGambleEnd);
        eventUnsign("/event/slot/anim/start",         onAnimStartBubbleOnce);
        eventUnsign("/event/slot/anim/start",         onAnimStartBubbleRepeat);

        base.onRetire();
    }

    //##################################################################

    protected void onBetLineChange(LGEvent e) {
        // Only reacts when the event carries data. The shown value is read from the model, not
        // from the event.
        if (e.m_data != null) {
            infoSet("Bet line is " + m_model.betLineCurrent() + " points");
        }
    }

    //##################################################################
    // labels
    //##################################################################

    protected void infoSet(string txt) {
        if (m_txtInfo != null) {
            m_txtInfo.text = txt;
        }
    }

    /// <summary>
    /// A null argument shows the model's win formatted with points(..., true); an empty string
    /// clears the label instead.
    /// </summary>
    protected void winSet(string txt = null) {
        if (m_txtWin != null) {
            if (txt == null) txt = VELDETOSlotUtil.points(m_model.win(), true);
            m_txtWin.text = txt;
        }
    }

    //##################################################################
    // spin
    //##################################################################

    protected void onSpinStart(LGEvent e) {
        // Clears the previous spin's visuals and queued steps. Dropping the anim/start handlers
        // keeps sound handlers from the previous spin from firing while the reels move.
        animOff();
        eventUnsign("/event/slot/anim/start", onAnimStartBubbleOnce);
        eventUnsign("/event/slot/anim/start", onAnimStartBubbleRepeat);

        // m_result still holds the previous spin here, so its looping combination sounds are
        // stopped before the new spin plays.
        if (m_result != null && m_slot.m_sounds.isCombinationsRepeat()) {
            for (int i = 0; i < m_result.combinationCount(); i++) {
                VELDETOSlotSpinResultComb rComb = m_result.combination(i);
                if (m_slot.m_sounds.isCombinationSoundRepeat(rComb.id())) {
                    m_slot.m_sounds.stopCombinationRepeat(rComb.id());
                }
            }
        }

        // Paid spins reset both labels and hide the free-spin frame; free rounds show a round
        // counter instead.
        if (m_model.isActionBet()) {
            infoSet("spin...");
            winSet("");
            if (m_infoBack != null) m_infoBack.gameObject.SetActive(false);
            if (m_freespinBorder != null) m_freespinBorder.SetActive(false);
        } else if (m_model.isActionRound()) {
            // Worked example: freeroundAll 10 and freeround 10 give round 1; freeround 3 gives
            // round 8.
            int rCurrent = m_model.freeroundAll() - m_model.freeround() + 1;
            if (m_model.multiplicator() > 1) {
                infoSet("free game: " + rCurrent + " of " + m_model.freeroundAll()
                        + ", multiplier:" + m_model.multiplicator() + ", win: " + VELDETOSlotUtil.points(m_model.freeroundWin(), true));
            } else {
                // The game handle string picks the wording of the free-round label.
                if (m_model.handle() == "slots_snowqueen") {
                    infoSet("FROZEN GAME " + rCurrent + " OF " + m_model.freeroundAll());
                } else {
                    infoSet("FREE GAME " + rCurrent + " OF " + m_model.freeroundAll());
                }
            }
            if (m_freespinBorder != null) m_freespinBorder.SetActive(true);
            winSet("");
            if (m_infoBack != null) m_infoBack.gameObject.SetActive(true);
        }
    }

    //##################################################################

    protected void onSpinStop(LGEvent e) {
        // Each stop rebuilds the whole presentation from the model's latest result.
        m_spins++;
        showWinActive();
    }

    //##################################################################
    // anim off
    //##################################################################

    protected void animOff(bool animHandlerClear = true) {
        // Pass false when the caller is itself a queued handler step, so the rest of the sequence
        // is kept.
        if (m_lines != null) { m_lines.clear(); }
        for (int i = 0; i < m_animators.Length; i++) {
            Animator animator = m_animators[i];
            animator.StopPlayback();
            m_animators[i].gameObject.SetActive(false);
            Text t = animator.GetComponentInChildren<Text>();
            if (t != null)  t.text = "";
        }

        for (int i = 0; i < m_animatorsDouble.Length; i++) {
            if (m_animatorsDouble[i] != null && m_animatorsDouble[i].gameObject != null) {
                m_animatorsDouble[i].gameObject.SetActive(false);
            }
        }

        if (m_centerInfo != null) m_centerInfo.hide();
        
        // Stops the repeating lines-all cycle that continueWinPassive starts with InvokeRepeating.
        CancelInvoke("showWinLineIfLinesAll");

        // Clearing the handler drops every queued show step and pause.
        if (animHandlerClear) m_animHandler.clear();
    }
    
    //##################################################################
    // show
    //##################################################################

    protected void showWinActive() {
        // The sequence is rebuilt from scratch on each call; everything below only appends steps
        // and pauses to m_animHandler in order.
        m_result = m_model.result();

        int comb, win = 0;
        m_bonusSteps = 0;
        m_rCombLast = null;
        m_listWin = new List<int>();

        // A zero-win result sets the labels now, but the sequence below is still built.
        if (m_result.win() == 0) {
            infoSet("spin... game over");
            winSet("0");
        }

        // The first pause is 200 when there are combinations to show and 400 when there are none.
        m_animHandler.clear();
        m_animHandler.pause((m_result.combinationCount() > 0) ? 200 : 400);

        // For this handle the repeat-sound handler is signed during the active phase, so
        // combination sounds start with the first cell animations.
        if (m_model.handle() == "slots_cleo") {
            eventSign("/event/slot/anim/start", onAnimStartBubbleRepeat);
        }

        // Gap after each shown combination. Combination 0 keeps 900 unless it is a bonus.
        int pause = 900;

        int bonusCombs = 0;
        for (comb = 0; comb < m_result.combinationCount(); comb++) {
            VELDETOSlotSpinResultComb rComb = m_result.combination(comb);
            VELDETOSlotCombination    combo = m_model.comb(rComb.id());

            // The running total is stored before the skip check below, so m_listWin stays aligned
            // with combination indices, which showWinLine relies on.
            win += (rComb.win() * m_result.multiplicator());
            m_listWin.Add(win);

            // A match3 bonus combination gets no show step and no pause when both the expanding
            // and match3 bonus actions are pending.
            if (combo.isBonus() && combo.bonusParam() != null && combo.bonusParam().isBonusMatch3() && m_model.isActionBonus(VELDETOSlotModel.BONUS_TYPE_EXPANDING) && m_model.isActionBonus(VELDETOSlotModel.BONUS_TYPE_MATCH3)) {
                continue;
            }

            m_animHandler.add(showWinLine, comb, null);

            // The gap shrinks as more combinations follow. With three combinations the gaps are
            // 900, 800 and 700; index 7 onward uses 300.
            if (comb == 1) {
                pause = 800;
            } else if (comb == 2) {
                pause = 700;
            } else if (comb == 3) {
                pause = 600;
            } else if (comb == 4) {
                pause = 500;
            } else if (comb == 5) {
                pause = 400;
            } else if (comb == 6) {
                pause = 350;
            } else if (comb >= 7) {
                pause = 300;
            }

            // last bonus pause
            if (rComb.isBonus()) {
                // A bonus combination always gets 1050, and the count of bonus combinations
                // shortens the match3 lead-in later.
                pause = 1050;
                bonusCombs++;
            }

            m_animHandler.pause(pause);
        }

        // Keeps the gap after the last combination at 900 or more. If the last gap was 700, 200
        // more is added. With no combinations, or a final bonus at 1050, nothing is added.
        if (pause < 900) {
            m_animHandler.pause(900 - pause);
        }

        // The win sound follows the shown lines. An extra 1000 is left when free rounds were added
        // and a free-spin entry sound exists.
        m_animHandler.add(playSoundWin);
        if (m_result.addRound() > 0 && m_slot.m_sounds.isFreespinInSound()) {
            m_animHandler.pause(1000);
        }

        // Expanding-win steps are the shadow, one expansion per reel holding the expanding symbol,
        // and then the expanding lines.
        if (m_result.winExpanding() > 0) {
            m_animHandler.add(showSymbolShadow);
            m_animHandler.pause(400);

            int expandingSymbol = m_result.symbolExpanding(); // expanding symbol id

            // Reels are numbered from 1 here, and each reel is scanned for the expanding symbol
            // id.
            for (int reel = 1; reel <= m_result.reelCount(); reel++) {
                List<int> symbols_in_reel = m_result.reel(reel);
                bool symbol_exists = false;
                // The comb variable is reused as the index into the reel's symbols.
                for (comb = 0; comb < symbols_in_reel.Count; comb++) {
                    if (symbols_in_reel[comb] == expandingSymbol) {
                        symbol_exists = true;
                        break;
                    }
                }
                if (symbol_exists) {
                    m_animHandler.add(showSymbolExpanding, reel);
                    m_animHandler.pause(1200);
                }
            }

            m_animHandler.add(showSymbolExpandingLines);
            // The pause grows by 200 per group line plus 1000; for 5 lines it is 2000. The
            // coroutine it covers waits 0.2 s per line.
            pause = m_model.groupCurrentList().Count * 200 + 1000;
            m_animHandler.pause(pause);
        }

        // Every bonus branch returns before showWinPassive is queued, so the passive loop does not
        // start when a bonus follows. The match3-only case is checked before the generic bonus 0
        // cases.
        if (m_model.isActionBonus(VELDETOSlotModel.BONUS_TYPE_MATCH3) && !m_model.isActionBonus(VELDETOSlotModel.BONUS_TYPE_EXPANDING)) {
            // Two or more bonus combinations each already added a 1050 pause, so only 500 more is
            // waited; otherwise 1900.
            m_animHandler.pause((bonusCombs > 1) ? 500 : 1900);
            m_animHandler.add(bonusMatch3Load);
            return;
        } else if (m_model.isActionBonus(0) && m_model.handle() == "slots_wd") {
            m_animHandler.pause(4000);
            m_animHandler.add(bonusLoad);
            return;
        } else if (m_model.isActionBonus(0) && m_model.handle() == "slots_cleo") {
            m_animHandler.pause(100);
            m_animHandler.add(bonusLoad);
            return;
        } else if (m_model.isActionBonus(0)) {
            m_animHandler.pause(1900);
            m_animHandler.add(bonusLoad);
            return;
        } else if (m_model.isActionBetAfterRound()) {
            m_animHandler.add(showPopupFreespinResult);
            m_animHandler.pause(400);
        }

        m_animHandler.add(showWinPassive); // must be last
    }

    //##################################################################
    
    protected void showPopupFreespinResult() {
        // Reports the free-round total from the model. The result sound only plays when that total
        // is positive.
        eventSend("/event/slot/popup/feature/win");
        int win = m_model.freeroundWin();
        infoSet("Free Games Result: " + VELDETOSlotUtil.points(win, true));
        if (win > 0) m_slot.m_sounds.playFreespinResult();

    }

    //##################################################################
    
    protected void showSymbolShadow() {
        // Called as a queued step, so animOff is told to keep the handler's remaining sequence.
        animOff(false);
        int symbol = m_result.symbolExpanding();
        // A symbolExpanding of 0 sends no shadow event.
        if (symbol == 0) { return; }
        eventSend("/event/slot/anim/shadow", symbol);
    }

    protected void showSymbolExpanding(int reelId) {
        eventSend("/event/slot/anim/expanding", reelId);
    }

    protected void showSymbolExpandingLines() {
        // Runs as a coroutine so the per-line updates are spread over time instead of all
        // happening in one frame.
        StartCoroutine(showSymbolExpandingLinesCoroutine());
    }

    IEnumerator showSymbolExpandingLinesCoroutine() {
        int id;
        int i;

        // Starts from the last running total, the sum of all regular combinations, so expanding
        // wins add on top of it.
        int winPrev = 0;
        if (m_listWin != null && m_listWin.Count > 0) {
            winPrev = m_listWin[m_listWin.Count-1];
        }

        // Integer division splits the expanding win evenly. A win of 100 over 3 lines gives 33 per
        // line, and the labels read winPrev+33, +66, +99.
        int winExpandingForOneLine = m_result.winExpanding() / m_model.groupCurrentList().Count;

        int win = 0;
        for (i = 0; i < m_model.groupCurrentList().Count; i++) {
            id = m_model.groupCurrentList()[i];
            win = winPrev + (winExpandingForOneLine * (i + 1));
            // Each line waits 0.2 s before it replaces the previous active line and updates the
            // labels.
            yield return new WaitForSeconds(0.2f);
            if (m_lines != null) {
                m_lines.deleteLinesActive();
                m_lines.showLineActive(id);
            }
            m_slot.m_sounds.playLineWin();
            infoSet(VELDETOSlotUtil.points(win, false) + " points won.");
            winSet(VELDETOSlotUtil.points(win, false));
        }
    }

    //##################################################################
    
    private void showWinLine(int index) {
        // index is both the combination index in m_result and the index into m_listWin filled by
        // showWinActive.
        if (m_centerInfo != null) m_centerInfo.hide();

        // Nothing is shown while the slot is in gamble state.
        if (m_slot.m_state.isGamble()) return;
        if (index == 0) eventSend("/event/slot/anim/active");

        // Shows the running total up to this combination, not this combination's own win.
        int winSpin = m_listWin[index];
        VELDETOSlotSpinResultComb rComb = m_result.combination(index);
        VELDETOSlotCombination    combo = m_model.comb(rComb.id());
        VELDETOSlotPosition         pos = m_model.position(rComb.position());
        // Combinations carrying a booster send the whole combination object with the event.
        if (rComb.boosterId() > 0) eventSend("/event/slot/booster/add/anim", rComb);   

        // The labels are only updated when the running total is positive.
        if (winSpin > 0) {
            infoSet(VELDETOSlotUtil.points(winSpin, false) + " points won.");
            winSet(VELDETOSlotUtil.points(winSpin, false));
        }

        if (combo.isBonus()) {
            VELDETOSlotBonusParam bp = combo.bonusParam();
            // Bonus moves accumulate per shown combination. The "!" wording is used when this
            // combination's steps equal the result's total. With two 5-step combinations and a
            // total of 10, both read ".": first "5", then "10".
            if (bp.isBonusMatch3() && m_result.steps() != bp.steps()) {
                m_bonusSteps += bp.steps();
                infoSet(m_bonusSteps + " bonus-moves won.");
            } else if (bp.isBonusMatch3() && m_result.steps() == bp.steps()) {
                m_bonusSteps += bp.steps();
                infoSet(m_bonusSteps + " bonus-moves won!");
            }

            // The center panel shows "+ N" when the steps are part of a larger total. It appears
            // after 0.25 s through centerInfoShow, invoked by name.
            if (bp.isBonusMatch3() && m_centerInfo != null) {
                if (bp.isBonusMatch3() && m_result.steps() != bp.steps()) {
                    m_centerInfo.GetComponentInChildren<Text>().text = "+ " + bp.steps() + " bonus moves";
                } else if (bp.isBonusMatch3() && m_result.steps() == bp.steps()) {
                    m_centerInfo.GetComponentInChildren<Text>().text = bp.steps() + " bonus moves";
                }
                Invoke("centerInfoShow", 0.25f);
                m_centerInfo.onScaleEnd = onIncreaseEnd;
            }
        }

        // play sound line once
        if (combo.isBonus()) {
            m_slot.m_sounds.playLineBonus();
        } else {
            m_slot.m_sounds.playLineWin();
        }

        // multisymbol
        if (pos.forMultiSymbol() && rComb.cellCount() == 2) {
            int coord = rComb.cell(0);
            int symbol = m_result.symbol(coord);

            m_animatorDouble = m_animatorsDouble[coord-1];
            if (m_animatorDouble != null) {
                m_animatorDouble.gameObject.SetActive(true);
                m_animatorDouble.enabled = true;
                m_animatorDouble.SetInteger("id", symbol);
            }

            m_lines.deleteLinesActive();
            m_rCombLast = rComb;

            return;
        }

        // Every cell gets its double animator and an anim/start event; m_animatorDouble ends as
        // the last non-null one.
        if (combo.isMultiSymbols()) {
            for (int n = 0; n < rComb.cellCount(); n++) {
                int coord = rComb.cell(n);
                int symbol = m_result.symbol(coord);

                Animator animatorDouble = m_animatorsDouble[coord-1];
                if (animatorDouble != null) {
                    m_animatorDouble = animatorDouble;
                    m_animatorDouble.gameObject.SetActive(true);
                    m_animatorDouble.enabled = true;
                    animSlot(animatorDouble, symbol, rComb);
                }
                eventSend("/event/slot/anim/start", coord);
            }

            m_lines.deleteLinesActive();
            m_rCombLast = rComb;
            return;
        }


        // anim all
        if (m_lines != null) {
            // Only the current combination's line stays drawn.
            m_lines.deleteLinesActive();
            m_lines.showLineActive(pos.id());
        }

        // From the second combination on, m_rCombLast holds the previously shown one, or null when
        // the combinations before were skipped. Every path that returns after showing sets it,
        // except the "no change" return below, which leaves it unchanged.
        if (index > 0 && m_rCombLast != null) {
            VELDETOSlotSpinResultComb rCombPrev = m_rCombLast;

            // not change
            if (rCombPrev.cellCount() == rComb.cellCount()) {
                // haveChanges stays true only when every cell matches the previous combination in
                // order. In that case the method returns and the previous animations keep playing.
                bool haveChanges = true;
                for (int coordIndex = 0; coordIndex < rCombPrev.cellCount(); coordIndex++) {
                    if (rCombPrev.cell(coordIndex) != rComb.cell(coordIndex)) {
                        haveChanges = false;
                        break;
                    }
                }

                if (haveChanges) {
                    return;
                }
            }

            // anim passive off
            for (int cellIndex = 0; cellIndex < rCombPrev.cellCount(); cellIndex++) {
                // Every cell of the previous combination is stopped and hidden before the new one
                // starts.
                int coord = rCombPrev.cell(cellIndex);
                Animator animator = m_animators[coord-1];
                animator.StopPlayback(); // always pause
                animator.gameObject.SetActive(false);

                eventSend("/event/slot/anim/stop", coord);
            }
        }

        // detect not wild index
        int indexWild = 0;
        // Scans from the last cell backwards and stops at the first non-wild symbol. Symbols [A,
        // B, W, W] give indexWild 1. If all are wild, the scan ends at 0.
        for (int cellIndex = rComb.cellCount() - 1; cellIndex >= 0; cellIndex--) {
            indexWild = cellIndex;
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);
            if (!m_model.symbolObject(symbol).isWild()) {
               break;
            }
        }

        // Picks the cell at indexWild as the image donor when it is not wild. For [A, B, W, W]
        // this is cell 1, and indexRepeat becomes 1.
        int indexRepeat = 0;
        Image donorDest = null;
        for (int cellIndex = rComb.cellCount() - 1; cellIndex >= 0; cellIndex--) {
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);
            if (!m_model.symbolObject(symbol).isWild() &&  cellIndex == indexWild) {
                donorDest  = m_animators[coord-1].GetComponent<Image>();
                indexRepeat = cellIndex;
                break;
            }
        }

        // All-wild case: the donor image is taken from cell 0, and indexRepeat stays 0.
        if (donorDest == null){
            int coord = rComb.cell(indexWild);
            donorDest = m_animators[coord-1].GetComponent<Image>();
        }

        // anim active wild
        for (int cellIndex = 0; cellIndex < rComb.cellCount(); cellIndex++) {
            // The first pass starts the donor and wild cells, so the donor is animating before the
            // second pass hands its image to the other cells.
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);

            VELDETOSlotSymbol symbolObject = m_model.symbolObject(symbol);

            Animator animator = m_animators[coord-1];
            animator.gameObject.SetActive(true);

            // The donor cell and every wild cell run their own animation.
            if (cellIndex == indexRepeat || symbolObject.isWild()) {
                animSlot(animator, symbol, rComb);
                eventSend("/event/slot/anim/start", coord);
            } else if (cellIndex == indexWild) {
                animSlot(animator, symbol, rComb);
                eventSend("/event/slot/anim/start", coord);
            }
        }

        // anim active not wild
        for (int cellIndex = 0; cellIndex < rComb.cellCount(); cellIndex++) {
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);
            VELDETOSlotSymbol symbolObject = m_model.symbolObject(symbol);

            Animator animator = m_animators[coord-1];
            animator.gameObject.SetActive(true);

            if (cellIndex != indexRepeat && !symbolObject.isWild() && cellIndex != indexWild) {
                // Cells with an EVRONIASlotAnimRepeat copy the donor's image instead of running their
                // own animation. Cells without one animate their own symbol.
                EVRONIASlotAnimRepeat ar = animator.GetComponent<EVRONIASlotAnimRepeat>();
                // Every cell animated here also sends anim/start, so the sound handlers can match
                // it by coordinate.
                if (ar != null) {
                    ar.donorSet(donorDest);
                } else {
                    animSlot(animator, symbol, rComb);
                }
                eventSend("/event/slot/anim/start", coord); 
            }
        }

        // Recorded after every full show, so the next call can compare cells against it.
        m_rCombLast = rComb;
    }

    protected void showWinLineIfLinesAll() {
        // Index cycling with wraparound: with 3 combinations, successive calls show 0, 1, 2, 0.
        int index = m_indexPassive;
        m_indexPassive++; if (m_indexPassive >= m_result.combinationCount()) {m_indexPassive = 0;}

        VELDETOSlotSpinResultComb rComb = m_result.combination(index);
        VELDETOSlotCombination    combo = m_model.comb(rComb.id());
        VELDETOSlotPosition         pos = m_model.position(rComb.position());

        // This combination's own win with the multiplier; it is written on the middle cell below.
        int win = rComb.win() * m_result.multiplicator();

        // anim passive off
        if (m_rCombLast != null) {
            // There is no index check here, because showWinPassive resets m_rCombLast to null
            // before this cycle starts.
            VELDETOSlotSpinResultComb rCombPrev = m_rCombLast;

            // not change
            if (rCombPrev.cellCount() == rComb.cellCount()) {
                // When the cell set is unchanged, the call returns, but m_indexPassive has already
                // advanced.
                bool haveChanges = true;
                for (int coordIndex = 0; coordIndex < rCombPrev.cellCount(); coordIndex++) {
                    if (rCombPrev.cell(coordIndex) != rComb.cell(coordIndex)) {
                        haveChanges = false;
                        break;
                    }
                }

                if (haveChanges) {
                    return;
                }
            }

            // anim passive off
            for (int cellIndex = 0; cellIndex < rCombPrev.cellCount(); cellIndex++) {
                int coord = rCombPrev.cell(cellIndex);
                Animator animator = m_animators[coord-1];
                animator.StopPlayback(); // always pause
                animator.gameObject.SetActive(false);

                eventSend("/event/slot/anim/stop", coord);
            }
        }

        // detect not wild index
        int indexWild = 0;
        // Same backward wild scan as in showWinLine.
        for (int cellIndex = rComb.cellCount() - 1; cellIndex >= 0; cellIndex--) {
            indexWild = cellIndex;
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);
            if (!m_model.symbolObject(symbol).isWild()) {
               break;
            }
        }

        // Donor selection matches showWinLine.
        int indexRepeat = 0;
        Image donorDest = null;
        for (int cellIndex = rComb.cellCount() - 1; cellIndex >= 0; cellIndex--) {
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);
            if (!m_model.symbolObject(symbol).isWild() &&  cellIndex == indexWild) {
                donorDest  = m_animators[coord-1].GetComponent<Image>();
                indexRepeat = cellIndex;
                break;
            }
        }

        // All-wild case: the donor comes from cell 0.
        if (donorDest == null){
            int coord = rComb.cell(indexWild);
            donorDest = m_animators[coord-1].GetComponent<Image>();
        }

        // anim active wild
        for (int cellIndex = 0; cellIndex < rComb.cellCount(); cellIndex++) {
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);

            VELDETOSlotSymbol symbolObject = m_model.symbolObject(symbol);

            Animator animator = m_animators[coord-1];
            animator.gameObject.SetActive(true);

            if (cellIndex == indexRepeat || symbolObject.isWild()) {
                // The "c" suffix only affects animSlot's direct-play mode, giving state names such
                // as "03c".
                animSlot(animator, symbol, rComb, "c");
                eventSend("/event/slot/anim/start", coord);
            } else if (cellIndex == indexWild) {
                animSlot(animator, symbol, rComb, "c");
                eventSend("/event/slot/anim/start", coord);
            }
        }

        // anim active not wild
        for (int cellIndex = 0; cellIndex < rComb.cellCount(); cellIndex++) {
            int coord = rComb.cell(cellIndex);
            int symbol = m_result.symbol(coord);
            VELDETOSlotSymbol symbolObject = m_model.symbolObject(symbol);

            Animator animator = m_animators[coord-1];
            animator.gameObject.SetActive(true);

            Text text = animator.GetComponentInChildren<Text>();
            // Integer division happens before rounding: 5 cells give index 2, and 4 cells also
            // give 2. Text on the other cells is cleared.
            if (cellIndex == Mathf.RoundToInt(rComb.cellCount() / 2)){
                if (text != null) text.text = VELDETOSlotUtil.moneyShort(win);
            } else {
                if (text != null) text.text = "";
            }


            if (cellIndex != indexRepeat && !symbolObject.isWild() && cellIndex != indexWild) {
                EVRONIASlotAnimRepeat ar = animator.GetComponent<EVRONIASlotAnimRepeat>();
                if (ar != null) {
                    ar.donorSet(donorDest);
                } else {
                    // Non-donor cells without a repeat component play their own state, without the
                    // "c" suffix.
                    animSlot(animator, symbol, rComb);
                }
                eventSend("/event/slot/anim/start", coord); 
            }
        }

        // Recorded so the next cycle can compare against this combination.
        m_rCombLast = rComb;
    }

    protected void centerInfoShow() {
        // Runs through Invoke from showWinLine. Lines are removed and the panel's scale is reset
        // to 1 before it is tweened to 2 over 0.25 s.
        if (m_lines != null) m_lines.deleteLinesActive();
        m_centerInfo.show();
        m_centerInfo.transform.localScale = Vector3.one;
        m_centerInfo.scaleTo(2f, 2f, 0.25f, 0f, EVRONIATweenBase.Method.EaseInOut);
    }

    /// <summary>
    /// Assigned as the scale-end callback by showWinLine; it does nothing.
    /// </summary>
    protected void onIncreaseEnd(EVRONIAObject obj) {
    }

    //##################################################################
    
    protected void playSoundWin() {
        // Priority order: bonus entry sound, then free-spin entry sound, then a win-size sound.
        if (m_model.isActionBonus(0)) {
            int idBonus = m_model.bonusIdFromActions();
            m_slot.m_sounds.playBonusIn(idBonus);
        } else if (m_result.addRound() > 0 && m_slot.m_sounds.isFreespinInSound()) {
            m_slot.m_sounds.playFreespinIn(); 
        } else {
            // No size sound plays for a zero win, or when a combination has a repeat sound, which
            // plays through anim/start instead.
            if (m_result.win() == 0) return;
            if (isCombinationSoundRepeat()) return;

            // Tiers with a bet of 10: a win of 10 or less gives tier 1. With 5 or fewer lines, a
            // win below 50 gives tier 2; with more than 5 lines, a win below 30 gives tier 2.
            // Anything larger gives tier 3 or big-win handling.
            if (m_result.win() <= m_model.betCurrent()) {
                m_slot.m_sounds.playSizeWin(1, m_slot.isAutoplay() || m_model.isActionRound());
            } else if ((m_result.win() < m_model.betCurrent() * 5 && m_model.linesCurrent() <= 5) ||
                       (m_result.win() < m_model.betCurrent() * 3 && m_model.linesCurrent() > 5)
            ) {
                m_slot.m_sounds.playSizeWin(2, m_slot.isAutoplay() || m_model.isActionRound());
            } else if (m_slot.isBigWin()) {
                // When the model flags a big win, the result is sent with the big-win event and no
                // size sound is played here.
                if (m_model.isBigwin()) {
                    eventSend("/event/slot/anim/bigwin", m_result);
                } else {
                    m_slot.m_sounds.playSizeWin(3, m_slot.isAutoplay() || m_model.isActionRound());
                }
            } else {
                m_slot.m_sounds.playSizeWin(3, m_slot.isAutoplay() || m_model.isActionRound());
            }
        }
    }

    //##################################################################
    // anim of winning lines offline
    //##################################################################

    protected void showWinPassive() {
        // In gamble state everything is switched off and the passive loop does not start.
        if (m_slot.m_state.isGamble()) { animOff(); return; }

        // clear lines
        if (m_lines != null) {
            // The active line and symbol animations are wiped before the passive display.
            m_lines.clear();
        }
        // clear symbols
        for (int i = 0; i < m_animators.Length; i++) {
            // Every cell is hidden, so the lines-all cycle starts from hidden cells.
            m_animators[i].StopPlayback(); // always pause
            m_animators[i].gameObject.SetActive(false);
        }

        // clear
        m_rCombLast = null;

        // While the big-win animation runs, the passive display waits for its end event.
        if (m_slot.isBigWinAnim()) {
            eventSign("/event/slot/anim/bigwin/end", onAnimBigwinEnd);
        } else {
            continueWinPassive();
        }
    }

    protected void onAnimBigwinEnd(LGEvent e) {
        // Unsigned first, so one big-win end continues the passive display only once.
        eventUnsign("/event/slot/anim/bigwin/end", onAnimBigwinEnd);
        continueWinPassive();
    }

    protected void continueWinPassive() {
        // The passive event is always sent. The cell animations below are skipped in autoplay and
        // during free rounds.
        eventSend("/event/slot/anim/passive");

        // do not animate win comb in autoplay
        if (m_slot.isAutoplay()) { return; }
        if (m_model.isActionRound()) {
            return;
        }

        // The once-only sound handler is signed 0.5 s later, so only anim/start events sent after
        // that can reach it.
        eventSign("/event/slot/anim/start", onAnimStartBubbleRepeat);
        Invoke("signAnimStartBubbleOnce", 0.5f);

        // anim all
        if (m_model.isLinesAll()) {
            // Lines-all mode either shows a single combination once or cycles through several
            // every 1.5 s after 0.5 s. animOff cancels the cycle.
            if (m_result.combinationCount() == 0) {
                return;
            }
            // The cycle always restarts from the first combination.
            m_indexPassive = 0;
            if (m_result.combinationCount() == 1) {showWinLineIfLinesAll();}
            else {InvokeRepeating("showWinLineIfLinesAll", 0.5f, 1.5f);}
            return;
        }

        // Other modes show every combination at once, with passive lines.
        for (int index = 0; index < m_result.combinationCount(); index++) {
            VELDETOSlotSpinResultComb rComb = m_result.combination(index);
            VELDETOSlotCombination combo = m_model.comb(rComb.id());

            // Multi-symbol combinations only send anim/start for their cells here.
            if (combo.isMultiSymbols()) {
                for (int cellIndex = 0; cellIndex < rComb.cellCount(); cellIndex++) {
                    int coord = rComb.cell(cellIndex);
                    eventSend("/event/slot/anim/start", coord);
                }
            } else {
                // anim lines passive
                VELDETOSlotPosition pos = m_model.position(rComb.position());
                if (m_lines != null) {
                    m_lines.showLinePassive(pos.id());
                }

                // detect not wild index
                int indexRepeat = 0;
                Image donorDest = null;
                // Unlike the active display, this scans forward for the first non-wild cell. [W,
                // A, B] makes cell 1 the donor. If all cells are wild, the donor stays null and
                // every cell animates itself as a wild.
                for (int cellIndex = 0; cellIndex < rComb.cellCount(); cellIndex++) {
                    int coord = rComb.cell(cellIndex);
                    int symbol = m_result.symbol(coord);
                    if (!m_model.symbolObject(symbol).isWild()) {
                        donorDest  = m_animators[coord-1].GetComponent<Image>();
                        indexRepeat = cellIndex;
                        break;
                    }
                }

                // anim active
                for (int cellIndex = 0; cellIndex < rComb.cellCount(); cellIndex++) {

                    int coord = rComb.cell(cellIndex);
                    int symbol = m_result.symbol(coord);
                    VELDETOSlotSymbol symbolObject = m_model.symbolObject(symbol);

                    Animator animator = m_animators[coord-1];
                    animator.gameObject.SetActive(true);

                    // The donor cell and the wilds animate their own symbol. Other cells copy the
                    // donor when they have a repeat component.
                    if (cellIndex == indexRepeat || symbolObject.isWild()) {
                        animSlot(animator, symbol, rComb);
                    } else {
                        EVRONIASlotAnimRepeat ar = animator.GetComponent<EVRONIASlotAnimRepeat>();
                        if (ar != null) {
                            ar.donorSet(donorDest);
                        } else {
                            animSlot(animator, symbol, rComb);
                        }
                    }

                    // Each cell sends anim/start, which the once and repeat sound handlers use to
                    // find combinations covering the cell.
                    eventSend("/event/slot/anim/start", coord);
                }
            }
        }
    }

    protected void signAnimStartBubbleOnce() {
        // Invoked by name from continueWinPassive after 0.5 s.
        eventSign("/event/slot/anim/start", onAnimStartBubbleOnce);
    }

    protected void onAnimStartBubbleOnce(LGEvent e) {
        // sounds combinations
        if (m_slot.m_sounds.isCombinationsOnce()) {
            // The event data is the 1-based cell coordinate sent with anim/start.
            int coord = (int)e.m_data;
            for (int index = 0; index < m_result.combinationCount(); index++) {
                VELDETOSlotSpinResultComb rComb = m_result.combination(index);
                // The handler unsigns itself on the first match, but the loop goes on, so several
                // combinations covering this cell can each play within this one call.
                if (rComb.isCell(coord) && m_slot.m_sounds.isCombinationSoundOnce(rComb.id())) {
                    m_slot.m_sounds.playCombinationOnce(rComb.id());                            
                    eventUnsign("/event/slot/anim/start", onAnimStartBubbleOnce);
                }
            }
        }
    }

    protected void onAnimStartBubbleRepeat(LGEvent e) {
        // No repeat sound plays while a bonus action is pending.
        if (m_model.isActionBonus(0)) {
            return;
        }

        LGES.LogWarning("!! onAnimStartBubbleRepeat coord=" + (int)e.m_data);
        
        // sounds combinations
        if (m_slot.m_sounds.isCombinationsRepeat()) {
            // Each combination covering this cell that has a repeat sound starts it again.
            int coord = (int)e.m_data;

            for (int index = 0; index < m_result.combinationCount(); index++) {
                VELDETOSlotSpinResultComb rComb = m_result.combination(index);
                if (rComb.isCell(coord) && m_slot.m_sounds.isCombinationSoundRepeat(rComb.id())) {
                    m_slot.m_sounds.playCombinationRepeat(rComb.id());
                }
            }
        }
    }

    public bool isCombinationSoundRepeat() {
        // Returns false before any spin result exists.
        if (m_result == null) {
            return false;
        }

        // True when repeat mode is on and at least one combination in the result has a repeat
        // sound; playSoundWin uses this to skip its size sound.
        if (m_slot.m_sounds.isCombinationsRepeat()) {
            for (int index = 0; index < m_result.combinationCount(); index++) {
                VELDETOSlotSpinResultComb rComb = m_result.combination(index);
                if (m_slot.m_sounds.isCombinationSoundRepeat(rComb.id())) {
                    return true;
                }
            }
        }

        return false;
    }

    protected void animSlot(Animator animator, int symbol, VELDETOSlotSpinResultComb rComb, string ending = "") {
        // Only animators that are active, enabled and have a controller are driven; the others are
        // left as they are.
        if (animator != null
            && animator.isActiveAndEnabled
            && animator.gameObject.activeSelf
            && animator.runtimeAnimatorController != null
        ) {
            // Combination-specific states come first. Id 7 plays "comb_07" and id 12 plays
            // "comb_12", restarting on the default layer at time 0.
            if (m_combs != null && m_combs.IndexOf(rComb.id()) >= 0) {
                int idComb = rComb.id();
                string s = "" + idComb;
                animator.Play("comb_" + ((rComb.id() < 10) ? "0" + s : s), -1, 0);
            } else if (m_isTransition) {
                // Transition mode leaves the state change to the animator, through its "id"
                // parameter.
                animator.SetInteger("id", symbol);
            } else {
                string s = "" + symbol;
                // Direct mode pads single digits: symbol 3 with ending "c" plays "03c", and symbol
                // 12 plays "12".
                animator.Play((symbol < 10) ? "0" + s + ending : s + ending, -1, 0);
            }
        }
    }

    protected void bonusLoad() {
        // Queued as the last step when a bonus is pending; it hides the center panel and announces
        // the bonus start.
        LGES.LogWarning("bonusLoad");
        if (m_centerInfo != null) m_centerInfo.hide();
        eventSend("/event/slot/bonus/start");
    }

    protected void bonusMatch3Load() {
        LGES.Log("bonusMatch3Load");
        if (m_centerInfo != null) m_centerInfo.hide();
        // In local mode the bonus parameters travel with the event in this order: width, height,
        // colors, bet line, steps, steps. Otherwise the event carries no data.
        int line = m_model.betLineCurrent();
        if (m_model.isLocal()) {
            int[] data = new int[]{
                m_result.bonusParam().width(),
                m_result.bonusParam().height(),
                m_result.bonusParam().colors(),
                line,
                m_result.steps(),
                m_result.steps(),
            };
            eventSend("/event/slot/match3/bonus/start", data);
        } else {
            eventSend("/event/slot/match3/bonus/start");
        }
    }

    protected void onFreeze(LGEvent e) {
        // The freeze sequence runs onFreeze, then freezeOther after 2 s, then freezeEnd after 2.5
        // s more, all through Invoke by name.
        LGES.LogWarning("### EVRONIASlotAnim onFreeze ###");
        animOff(true);
        m_animatorDouble = null;

        if (m_lightning != null) {
            // The lightning takes the anchors, position and offsets of the first double-position
            // cell, so it sits exactly over that cell.
            RectTransform r2 = m_lightning.transform as RectTransform;

            // The coordinate is 1-based, like every cell coordinate used with m_animators.
            int coord = m_model.result().posDouble(0);
            RectTransform r = m_animators[coord-1].transform as RectTransform;

            r2.anchorMin = r.anchorMin;
            r2.anchorMax = r.anchorMax;
            r2.anchoredPosition = r.anchoredPosition;
            r2.offsetMin = r.offsetMin;
            r2.offsetMax = r.offsetMax;
            m_lightning.gameObject.SetActive(true);

            // Any earlier double animator was hidden and cleared above, so the one at the frozen
            // cell is taken.
            if (m_animatorDouble == null) {
                int symbol = m_result.symbol(coord);
                m_animatorDouble = m_animatorsDouble[coord-1];
                if (m_animatorDouble != null) {
                    m_animatorDouble.gameObject.SetActive(true);
                    m_animatorDouble.enabled = true;
                    m_animatorDouble.SetInteger("id", symbol);
                }
            }
        }

        // The next freeze stage is scheduled by method name.
        Invoke("freezeOther", 2f);
    }

    protected void freezeOther() {
        LGES.LogWarning("### freezeOther ###");
        eventSend("/event/slot/bonus/freeze/other");
        // Closes the freeze after a further 2.5 s.
        Invoke("freezeEnd", 2.5f);
    }

    protected void freezeEnd() {
        LGES.LogWarning("### freezeEnd ###");
        // The double animator and the lightning are stopped and hidden before the end event is
        // sent.
        if (m_animatorDouble != null) {
            m_animatorDouble.StopPlayback();
            m_animatorDouble.gameObject.SetActive(false);
        }
        if (m_lightning != null) {
            m_lightning.StopPlayback();
            m_lightning.gameObject.SetActive(false);
        }
        eventSend("/event/slot/bonus/freeze/end");
    }

    //##################################################################
    // ui logic
    //##################################################################

    protected void onGambleStart(LGEvent e) {
        // Gamble start clears every win animation and queued step.
        animOff();
    }

    protected void onBonusStart(LGEvent e) {
        // Bonus start clears the reel animations the same way.
        animOff();
    }

    protected void onMatch3InitEnd(LGEvent e) {
        // Cells are hidden and queued steps cleared; unlike animOff, the lines and center panel
        // are left as they are.
        for (int i = 0; i < m_animators.Length; i++) {
            Animator animator = m_animators[i];
            animator.StopPlayback();
            m_animators[i].gameObject.SetActive(false);
        }
        m_animHandler.clear();
    }

    protected void onBonusEnd(LGEvent e) {
        // The event data is expected to be a bonus-or-gamble result carrying the bonus id.
        VELDETOSlotBonusOrGambleResult r = e.m_data as VELDETOSlotBonusOrGambleResult;

        int idBonus = r.id();

        // After a multiplier free-spin bonus, the label announces the first game only when both
        // the multiplier and the round count exceed 1.
        if (r.id() == VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI) {
            if (m_model.multiplicator() > 1 && m_model.freeroundAll() > 1) {
                infoSet("free game: 1 of " + m_model.freeroundAll() + ", multiplier:" + m_model.multiplicator());
            } else {
                infoSet("");
            }
        } else {
            // Other bonuses show the model's win, or "bonus end" when there is none. winSet(null)
            // then shows the model's win.
            infoSet((m_model.win() > 0) ? VELDETOSlotUtil.points(m_model.win(), false)
                    + " points won." : "bonus end");
            winSet(null);
        }
    }

    protected void onGambleEnd(LGEvent e) {
        // The game handle chooses the wording for the gamble outcome.
        if (m_model.handle() == "slots_wd") {
            infoSet((m_model.win() > 0) ? "Doubled to " + VELDETOSlotUtil.points(m_model.win(), false)
                    + " points" : "gamble.. game over");           
        } else {
            infoSet((m_model.win() > 0) ? "Gamble succeed! Doubled to " + VELDETOSlotUtil.points(m_model.win(), false)
                    : "gamble.. game over");
        }
        // The win label is refreshed from the model after the gamble.
        winSet(null);
    }
}

//##################################################################
//##################################################################
//##################################################################

} // end of namespace
