/*
 * Drives the on-screen board of a match-3 game. It builds one view cell per model cell, turns
 * clicks into selections, swaps and booster actions on the model, and plays back what the model
 * reports through the event bus. Model events are turned into steps for the EVRONIAAnimHandler,
 * and each step is paired with the event name that marks its end, so swaps, combination effects
 * and falls play one after another. Falls, bolts, lines and explosions finish through tween
 * counters and spawned-object callbacks, with Invoke timers as fallbacks. initField must run
 * first, because it fills m_model, m_cells and the event subscriptions that clear and onRetire
 * remove.
 */
using SELSALIO.Slot.Match3;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Match3
{
    /// <summary>
    /// Grid view that mirrors the model: m_cells[x, y] holds the view for model cell (x, y), with x
    /// growing to the right and y growing downward, so row 0 is at the top.
    /// </summary>
    public class EVRONIAMatch3Field : EVRONIAObject, ILGVMatch3Field
    {
        /// <summary>
        /// Durations in seconds. They are public and static, so a change affects every field.
        /// TIME_FALL_CELL applies per row fallen, and TIME_LIGHTNING_CELL per cell of distance a
        /// bolt travels.
        /// </summary>
        public static float TIME_SWAP = 0.14f;
        public static float TIME_FALL_CELL = 0.075f;
        public static float TIME_LIGHTNING_CELL = 0.08f;

        /// <summary>
        /// Grid spacing in UI units: cell (x, y) sits at anchored position (m_cellWidth * x,
        /// -m_cellHeight * y). With the defaults, (2, 3) gives (262, -393).
        /// </summary>
        [SerializeField]
        protected int m_cellWidth = 131;
        [SerializeField]
        protected int m_cellHeight = 131;
        /// <summary>
        /// Templates, kept inactive after initField. Every view cell, line, explosion and bolt is
        /// an Instantiate copy placed under the template's parent, so the copies share its layout
        /// space.
        /// </summary>
        public Image m_cell;
        public Image m_lineHor;
        public Image m_lineVert;
        public Image m_explosion;
        public Image m_bullet;
        public EVRONIAMatch3Boosters m_boosters;
        public LGWMatch3 m_match3;
        private LGAMatch3 m_lgaMatch3;
        /// <summary>
        /// Longest fall window, (height + 1) * TIME_FALL_CELL, used as the fallback timer in
        /// animFalls. A height of 8 gives 9 * 0.075 = 0.675 seconds.
        /// </summary>
        public float m_timeFallMax;
        [SerializeField]
        protected EVRONIAObject m_shadow;
        /// <summary>
        /// Anchored position from which the bombs added by instead steps fly into their cells.
        /// </summary>
        [SerializeField]
        protected Vector2 m_startBombInsteadSteps = new Vector2(-280, 150);
        
        /// <summary>
        /// Built by initField and set to null by clear. getCell, normal and most animation steps
        /// index it with no null check, so they need a completed initField.
        /// </summary>
        private EVRONIAMatch3Cell[,] m_cells = null;
        private VELDETOMatch3Model m_model;
        private EVRONIAAnimHandler m_animHandler;
        private Mask m_mask;

        /// <summary>
        /// Grid coordinates of the first and second selected cells. doSwapCells, animSwap and
        /// animUnswap read them, which is why swapCells sets all four before swapping.
        /// </summary>
        private int m_firstX;
        private int m_firstY;
        private int m_secondX;
        private int m_secondY;

        /// <summary>
        /// Click selection state: neither flag set means nothing is selected, and only m_isFirst
        /// set means one cell is picked and waiting for a second.
        /// </summary>
        private bool m_isFirst;
        private bool m_isSecond;
        /// <summary>
        /// Counts nbSwapIncrement calls since the last doSwapCells; reaching 2 marks the swap or
        /// unswap as finished.
        /// </summary>
        private int m_nbSwaps;

        /// <summary>
        /// Pending tweens of the running fall step and lightning step. Each finished tween
        /// decrements its counter, and reaching zero ends the step.
        /// </summary>
        private int m_countTweensFall;
        private int m_countTweensLightning;
        /// <summary>
        /// Shared between animCombLightning and the bolt callbacks. The near list holds cells still
        /// waiting for a bolt to hop on to them; the far list holds cells reached directly by a
        /// bolt from the center.
        /// </summary>
        private List<EVRONIAMatch3Cell> m_cellsNearLightning;
        private List<EVRONIAMatch3Cell> m_cellsFarLightning;
        private List<EVRONIAMatch3Cell> m_cellsFall;
        /// <summary>
        /// Cascade whose falls are playing, kept for animFallsTerminate because a method called by
        /// Invoke takes no arguments.
        /// </summary>
        private VELDETOMatch3CascadeResult m_lastResult;
        /// <summary>
        /// Winnings of the current turn, summed by pointsAdd. clear and fallDownAll reset it, and
        /// so does each model swap in one-step mode.
        /// </summary>
        protected float m_points = 0;

        void Awake ()
        {

        }

        /// <summary>
        /// Rebuilds the field from the model. clear runs first, so a second call retires the old
        /// views and drops the old subscriptions before subscribing again.
        /// </summary>
        public void initField ()
        {
            clear ();

            m_model = m_match3.model ();
            m_lgaMatch3 = m_match3.lgaMatch3 ();
            m_animHandler = this.GetComponent <EVRONIAAnimHandler> ();
            if (m_shadow) {
                m_shadow.hide ();
            }
            m_mask = this.GetComponentInParent <Mask> ();
            
            // The template is active only while it is copied, so the copies start active; it is
            // hidden again after the loop.
            m_cell.gameObject.SetActive (true);
            m_cells = new EVRONIAMatch3Cell[m_model.width (), m_model.height ()];
            for (int y = 0; y < m_model.height (); y++)
            {
                for (int x = 0; x < m_model.width (); x++)
                {
                    Image cell = Instantiate (m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
                    cell.rectTransform.anchoredPosition = new Vector2 (m_cellWidth * x, -m_cellHeight * y);
                    EVRONIAMatch3Cell cellField = cell.GetComponent <EVRONIAMatch3Cell> ();
                    VELDETOMatch3Cell cellModel = m_model.get (x, y);
                    cellField.setContent (cellModel.color (), cellModel.feature ());
                    cellField.setPosition (x, y);
                    m_cells[x, y] = cellField;
                }
            }
            m_cell.gameObject.SetActive (false);
            m_lineHor.gameObject.SetActive (false);
            m_lineVert.gameObject.SetActive (false);
            m_explosion.gameObject.SetActive (false);
            m_bullet.gameObject.SetActive (false);
            
            // A rebuild drops any half-made selection and any swap count.
            m_isFirst  = false;
            m_isSecond  = false;
            m_nbSwaps = 0;
            
            m_countTweensFall = 0;
            m_cellsFall = new List<EVRONIAMatch3Cell> ();
            m_timeFallMax = (m_model.height () + 1) * TIME_FALL_CELL;
            
            // eAnimTurnEnd and eAnimChestTitle are also sent by this class, from animTurnEnd,
            // animInsteadStepsEnd and animChestDown, so the field reacts to its own sends.
            eventSign ("/event/m3/eModelSwap", onModelSwap);
            eventSign ("/event/m3/eModelCascadeResultFirst", onModelCascadeResultFirst);
            eventSign ("/event/m3/eModelCascadeResult", onModelCascadeResult);
            eventSign ("/event/m3/eModelTurnEnd", onModelTurnEnd);
            eventSign ("/event/m3/eModelInsteadStepsResult", onModelInsteadStepsResult);
            eventSign ("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
            eventSign ("/event/m3/eAnimChestTitle", onAnimChestTitle);
            eventSign ("/event/m3/eAnimChestScore", onAnimChestScore);
            eventSign ("/event/m3/eAnimChestEnd", onAnimChestEnd);
        }

        /// <summary>
        /// Retires every view and resets the points. The unsubscribe list must match the one in
        /// initField so that no handler stays attached.
        /// </summary>
        public void clear ()
        {
            if (m_cells != null) {
                foreach (EVRONIAMatch3Cell c in m_cells) {
                    if (c != null) {
                        c.retire (true);
                    }
                }
            }
            m_cells = null;
            m_points = 0;
            
            eventUnsign ("/event/m3/eModelSwap", onModelSwap);
            eventUnsign ("/event/m3/eModelCascadeResultFirst", onModelCascadeResultFirst);
            eventUnsign ("/event/m3/eModelCascadeResult", onModelCascadeResult);
            eventUnsign ("/event/m3/eModelTurnEnd", onModelTurnEnd);
            eventUnsign ("/event/m3/eModelInsteadStepsResult", onModelInsteadStepsResult);
            eventUnsign ("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
            eventUnsign ("/event/m3/eAnimChestTitle", onAnimChestTitle);
            eventUnsign ("/event/m3/eAnimChestScore", onAnimChestScore);
            eventUnsign ("/event/m3/eAnimChestEnd", onAnimChestEnd);
        }

        /// <summary>
        /// Unsubscribes the same nine handlers as clear before the base retire logic runs.
        /// </summary>
        override protected void onRetire ()
        {
            eventUnsign ("/event/m3/eModelSwap", onModelSwap);
            eventUnsign ("/event/m3/eModelCascadeResultFirst", onModelCascadeResultFirst);
            eventUnsign ("/event/m3/eModelCascadeResult", onModelCascadeResult);
            eventUnsign ("/event/m3/eModelTurnEnd", onModelTurnEnd);
            eventUnsign ("/event/m3/eModelInsteadStepsResult", onModelInsteadStepsResult);
            eventUnsign ("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
            eventUnsign ("/event/m3/eAnimChestTitle", onAnimChestTitle);
            eventUnsign ("/event/m3/eAnimChestScore", onAnimChestScore);
            eventUnsign ("/event/m3/eAnimChestEnd", onAnimChestEnd);
            base.onRetire ();
        }

        /// <summary>
        /// Switches the ancestor Mask and its Image together, and does nothing if initField found
        /// no Mask. onStepBombCellDestroy turns it off and animStepBombEnd turns it back on.
        /// </summary>
        public void maskEnable (bool en)
        {
            if (m_mask == null) return;
            m_mask.enabled = en;
            m_mask.GetComponent <Image>().enabled = en;
        }

        public LGWMatch3 match3Window ()
        {
            return m_match3;
        }

        public float cellWidth ()
        {
            return m_cellWidth;
        }

        public float cellHeight ()
        {
            return m_cellHeight;
        }
       
        /// <summary>
        /// No bounds check: x must be in [0, width) and y in [0, height).
        /// </summary>
        public EVRONIAMatch3Cell getCell (int x, int y)
        {
            return m_cells [x, y];
        }
       
        /// <summary>
        /// Writes the view into the grid and into its own coordinates. Whatever view was already in
        /// that slot stays alive and is not retired here.
        /// </summary>
        public void setCell (EVRONIAMatch3Cell cell, int x, int y)
        {
            cell.setPosition (x, y);
            m_cells[x, y] = cell;
        }
        
        /// <summary>
        /// Makes an active view at grid position (posX, posY) but leaves m_cells and the view's
        /// coordinates unchanged. addAndDown uses it for views that start above row 0, for example
        /// at posY = -2.
        /// </summary>
        public EVRONIAMatch3Cell createCell (int color, int feature, int posX, int posY)
        {
            Image cell = Instantiate (m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
            cell.rectTransform.anchoredPosition = new Vector2 (m_cellWidth * posX, -m_cellHeight * posY);
            EVRONIAMatch3Cell cellField = cell.GetComponent <EVRONIAMatch3Cell> ();
            cellField.setContent (color, feature);
            cellField.gameObject.SetActive (true);
            return cellField;
        }
        
        /// <summary>
        /// Same as createCell, but also records (x, y) on the view and stores it in m_cells.
        /// </summary>
        public EVRONIAMatch3Cell createAndSetCell (int color, int feature, int x, int y)
        {
            Image cell = Instantiate (m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
            cell.rectTransform.anchoredPosition = new Vector2 (m_cellWidth * x, -m_cellHeight * y);
            EVRONIAMatch3Cell cellField = cell.GetComponent <EVRONIAMatch3Cell> ();
            cellField.setContent (color, feature);
            cellField.gameObject.SetActive (true);
            cellField.setPosition (x, y);
            m_cells [x, y] = cellField;
            return cellField;
        }

        /// <summary>
        /// Puts a view with the vanishing view's queued next content, set earlier by setNext, in
        /// the same slot.
        /// </summary>
        public EVRONIAMatch3Cell createNextCell (EVRONIAMatch3Cell cell)
        {
            return createAndSetCell (cell.colorNext (), cell.featureNext (), cell.posX (), cell.posY ());
        }
        
        /// <summary>
        /// Ignored unless MState is in the wait state, which animTurnEnd and a finished unswap
        /// restore. A booster is applied first; otherwise the first click selects a cell, and the
        /// second click deselects it, swaps with a neighbour, or becomes a new first selection.
        /// </summary>
        public void click (int x, int y)
        {
            if (!MState.isWait ()) return;

            Debug.Log ("click x=" + x + " y=" + y + " m_isFirst=" + m_isFirst);
            VELDETOMatch3Cell model = m_model.get (x, y);

            // Бустер Х1
            int booster = 0;
            if (m_boosters != null) {
                // toggleOn is read on every click. Boosters 1 to 4 act at once on the clicked
                // cell, while booster 5 is acted on only in the second-click branch.
                booster = m_boosters.toggleOn ();
                if (booster > 0) {
                    // Chest and frozen cells reject every booster, 5 included, and the click then
                    // does nothing else.
                    if (model.isFeatureChest () || model.isFeatureFreezing ()) {
                        return;
                    }
                    EVRONIAMatch3Cell cell2 = m_cells [x, y];
                    normal ();
                    
                    // Убрать счет Х1
                    if (booster == 1) {
                        // Booster 1 enters the swap state and deletes the cell in the model.
                        // onModelSwap skips the swap animation when m_model.isCellDel() is true.
                        MState.swapSet ();
                        m_model.cellDel (x, y);
                        m_boosters.boosterUse (booster);
                        return;
                    }
                    // Жезл Х2
                    if (booster == 2) {
                        // Boosters 2 to 4 keep the cell's color and give it a horizontal line,
                        // bomb or lightning feature, in both model and view, without calling
                        // MState.swapSet.
                        m_model.setCell (x, y, cell2.color (), (int)VELDETOMatch3Cell.FEATURE.HorLine);
                        cell2.setContent (cell2.color (), (int)VELDETOMatch3Cell.FEATURE.HorLine);
                        m_boosters.boosterUse (booster);
                        return;
                    }
                    // Молния (лампочка) Х3
                    if (booster == 3) {
                        m_model.setCell (x, y, cell2.color (), (int)VELDETOMatch3Cell.FEATURE.Bomb);
                        cell2.setContent (cell2.color (), (int)VELDETOMatch3Cell.FEATURE.Bomb);
                        m_boosters.boosterUse (booster);
                        return;
                    }
                    // Подковка Х4
                    if (booster == 4) {
                        m_model.setCell (x, y, cell2.color (), (int)VELDETOMatch3Cell.FEATURE.Lightning);
                        cell2.setContent (cell2.color (), (int)VELDETOMatch3Cell.FEATURE.Lightning);
                        m_boosters.boosterUse (booster);
                        return;
                    }
                }
            }

            // первый вызов
            if (!m_isFirst) {
                // Frozen cells cannot be picked as either cell of a swap.
                if (model.isFeatureFreezing ()) {
                    return;
                }
                m_isFirst = true;
                m_isSecond = false;
                normal ();
                m_firstX = x;
                m_firstY = y;
                m_cells [x, y].select (true);
                return;    
            }
            
            // второй вызов
            if (m_isFirst && !m_isSecond) {
                if (model.isFeatureFreezing ()) {
                    return;
                }
                m_isSecond = true;
                m_secondX = x;
                m_secondY = y;

                // Нажат тот же камень
                if (m_secondX == m_firstX && m_secondY == m_firstY) {
                    m_cells [x, y].normal ();
                    m_isFirst = false;
                    m_isSecond = false;
                    return;
                }

                // Бустер обмена дальних ячеек 
                if (booster == 5) {
                    m_model.setBoosterSwapFar (true);
                    doSwapCells ();
                    if (m_boosters != null) {
                        m_boosters.boosterUse (booster);
                    }
                    return;
                }
                
                // Обычный обмен
                if (m_model.isNeighbours (m_firstX, m_firstY, m_secondX, m_secondY)) {
                    doSwapCells ();
                    return;
                } else {
                    m_isFirst = true;
                    m_isSecond = false;
                    
                    normal ();
                    m_firstX = x;
                    m_firstY = y;
                    m_cells [x, y].select (true);
                    return;
                }
            }
        }
        
        /// <summary>
        /// Resets every view to its unselected look.
        /// </summary>
        public void normal ()
        {
            for (int y = 0; y < m_model.height (); y++)
            {
                for (int x = 0; x < m_model.width (); x++)
                {
                    m_cells [x, y].normal ();
                }
            }
        }
        
        /// <summary>
        /// Swap entry point for callers other than click. Out-of-range coordinates make it do
        /// nothing, and unlike click it checks neither MState nor freezing.
        /// </summary>
        public void swapCells (int fx, int fy, int sx, int sy)
        {
            if (fx < 0 || fy < 0 || sx < 0 || sy < 0) {
                return;
            }
            if (fx >= m_model.width () || sx >= m_model.width () || fy >= m_model.height () || sy >= m_model.height ()) {
                return;
            }
            m_firstX = fx;
            m_firstY = fy;
            m_secondX = sx;
            m_secondY = sy;
            doSwapCells ();
        }
        
        /// <summary>
        /// Clears the selection, the anim queue and the swap counter, then asks the model to swap.
        /// When the model refuses, or when one-step mode has less money than the bet, the views
        /// only play the swap-and-back animation.
        /// </summary>
        protected void doSwapCells ()
        {
            // вызывается для отпускания переменных на удержании во время свапа
            MState.swapSet ();
            m_isFirst = false;
            m_isSecond = false;
            m_animHandler.clear ();
            m_nbSwaps = 0;
            normal ();

            // In this case the model is never asked, so no turn is made. nbSwapIncrement sends
            // moneyLessBet under the same test once its unswap count reaches 2.
            if (m_lgaMatch3.isOneStep () && m_lgaMatch3.isMoneyLessBet ()) {
                animUnswap ();
                return;
            }
            
            if (!m_model.swapBallsWithDifficulty (m_firstX, m_firstY, m_secondX, m_secondY)) {
                animUnswap ();
            }
        }
        
        /// <summary>
        /// Each view is taken from m_cells at the stored first and second coordinates and sent
        /// toward the other view's posX and posY.
        /// </summary>
        protected void animUnswap ()
        {
            m_match3.m_sounds.playUnswap ();
            
            EVRONIAMatch3Cell cell1 = m_cells[m_firstX, m_firstY];
            EVRONIAMatch3Cell cell2 = m_cells[m_secondX, m_secondY];
            cell1.unswapTo (cell2.posX (), cell2.posY ());
            cell2.unswapTo (cell1.posX (), cell1.posY ());
        }
        
        protected void animSwap ()
        {
            m_match3.m_sounds.playSwap ();

            EVRONIAMatch3Cell cell1 = m_cells[m_firstX, m_firstY];
            EVRONIAMatch3Cell cell2 = m_cells[m_secondX, m_secondY];
            cell1.swapTo (cell2.posX (), cell2.posY ());
            cell2.swapTo (cell1.posX (), cell1.posY ());
        }
        
        /// <summary>
        /// Counts calls since doSwapCells. From the second call on, an unswap returns MState to
        /// wait, and in one-step mode with money below the bet it also sends moneyLessBet; any
        /// other call sends eSwapEnd. Every call after the second repeats that outcome.
        /// </summary>
        public void nbSwapIncrement (bool unswap = false)
        {
            m_nbSwaps++;
            if (unswap && m_nbSwaps >= 2) {
                MState.waitSet ();
                if (m_lgaMatch3.isOneStep () && m_lgaMatch3.isMoneyLessBet ()) {
                    eventSend ("/event/m3/moneyLessBet");
                } 
            } else if (m_nbSwaps >= 2) {
                eventSend ("/event/m3/eSwapEnd");
            }
        }
        
        public int nbSwaps ()
        {
            return m_nbSwaps;
        }
        
        /// <summary>
        /// The swap animation is queued to end on eSwapEnd, which nbSwapIncrement sends, and the
        /// combinations carried by the event are queued after it.
        /// </summary>
        protected void onModelSwap (LGEvent e)
        {
            if (m_lgaMatch3.isOneStep ()) {
                // In one-step mode the winnings of each turn start again from zero.
                m_points = 0;
            }
            VELDETOMatch3CascadeResult res = e.m_data as VELDETOMatch3CascadeResult;

            // анимация свапа
            if (!m_model.isCellDel ()) {
                // Skipped for a booster-1 deletion, which has no pair of cells to swap.
                m_animHandler.add (animSwap, null, "/event/m3/eSwapEnd", null);
            }
            
            // анимация комбинаций
            animCombsAdd (res);
        }

        /// <summary>
        /// Only the refill of this cascade is queued; its combinations are not animated here.
        /// </summary>
        protected void onModelCascadeResultFirst (LGEvent e)
        {
            VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;
            Debug.Log ("onModelCascadeResultFirst level=" + result.level ());
            animFallsAdd (result);
        }
        
        // Результат одного каскада (Сгенерирован лки задуман игроком)
        protected void onModelCascadeResult (LGEvent e)
        {
            VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;
            
            // анимация комбинаций
            animCombsAdd (result);
            
            // анимация падения фишек
            animFallsAdd (result);
        }

        /// <summary>
        /// animTurnEnd is handed to the anim handler rather than run at once.
        /// </summary>
        protected void onModelTurnEnd (LGEvent e)
        {
            m_animHandler.add (animTurnEnd);
        }

        /// <summary>
        /// Adds score * price of a combination to m_points. It inserts a 1400 ms pause when the
        /// total first crosses the threshold, which is the bet, or twice the bet when the super
        /// game is supported. With bet 10 and no super game, 8 + 5 = 13 crosses 10 and pauses; a
        /// later 13 + 7 does not, because the earlier total was already 10 or more.
        /// </summary>
        protected void pointsAdd (VELDETOMatch3Combination comb)
        {
            float points = comb.score () * m_model.price ();
            float pMem = m_points;
            m_points += points;
            if (m_lgaMatch3.isSupportSuperGame ()) {
                if (m_points >= m_lgaMatch3.bet () * 2 && pMem < m_lgaMatch3.bet () * 2) {
                    m_animHandler.pause (1400);
                }
            } else if (m_points >= m_lgaMatch3.bet () && pMem < m_lgaMatch3.bet ()) {
                m_animHandler.pause (1400);
            }
        }
        
        /// <summary>
        /// Queues the effects of one cascade by kind: lightning first, then plain matches with a
        /// 400 ms pause each, then lines, then bombs. A cascade above level 1 waits 200 ms after
        /// its start step. Points are added as each step is queued, so a threshold pause follows
        /// the combination that crosses it.
        /// </summary>
        protected void animCombsAdd (VELDETOMatch3CascadeResult result)
        {
            m_animHandler.add (animCascadeStart, result);
            if (result.level () > 1) {
                m_animHandler.pause (200);
            }

            // Молнии
            VELDETOMatch3Combination comb = null;
            for (int i = 0; i < result.combinations().Count; i++) {
                comb = result.combinations ()[i];
                if (comb.isTypeLightning ()) {
                    // Lightning, line and bomb steps carry the event their effect sends at its
                    // end. Line and bomb names include comb.id(), matching onLineDestroy and
                    // onExplosionDestroy, so each end event names one combination.
                    m_animHandler.add (animCombLightning, comb, "/event/m3/eAnimLightningEnd");
                    pointsAdd (comb);
                }
            }
            
            // Исчезновение камней
            for (int i = 0; i < result.combinations().Count; i++) {
                comb = result.combinations ()[i];
                if (comb.isType1 ()) {
                    m_animHandler.add (animCombType1, comb);
                    m_animHandler.pause (400);
                    pointsAdd (comb);
                }
            }
            
            // линии
            for (int i = 0; i < result.combinations().Count; i++) {
                comb = result.combinations ()[i];
                if (comb.isTypeHorLine () || comb.isTypeVertLine ()) {
                    m_animHandler.add (animCombLine, comb, "/event/m3/eAnimLineEnd_" + comb.id ());
                    pointsAdd (comb);
                }
            }
            
            // Бомбы
            for (int i = 0; i < result.combinations().Count; i++) {
                comb = result.combinations ()[i];
                if (comb.isTypeBomb ()) {
                    m_animHandler.add (animCombBomb, comb, "/event/m3/eAnimExplosionEnd_" + comb.id ());
                    pointsAdd (comb);
                }
            }
            
        }
        
        /// <summary>
        /// Falls are queued only when the cascade has a refill board. The step ends on the
        /// level-specific fall event sent by animFallsTerminate, onShift or onAddAndDown.
        /// </summary>
        protected void animFallsAdd (VELDETOMatch3CascadeResult result)
        {
            if (result.boardFill () != null) {
                m_animHandler.add (animFalls, result, "/event/m3/eAnimCascadeFallEnd_" + result.level ());
            }
        }
        
        protected void animCascadeStart (object res)
        {
            VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;
            eventSend ("/event/m3/eAnimCascadeStart", result); 
        }
        
        /// <summary>
        /// Existing views drop onto the gaps and new views drop in from above. Their new slots are
        /// written into m_cells only after every tween has started, so shiftEmptiness still reads
        /// the grid as it was before the fall.
        /// </summary>
        protected void animFalls (object res)
        {
            VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;
            
            m_countTweensFall = 0;
            m_cellsFall.Clear ();
            shiftEmptiness (result);
            int fillHeght = fillEmptiness (result);
            // A refill of up to 3 rows in the fullest column plays the short fall sound; a taller
            // refill plays the long one.
            if (fillHeght <= 3) {
                m_match3.m_sounds.playFall ();
            } else {
                m_match3.m_sounds.playFallLong ();
            }
            for (int i = 0; i < m_cellsFall.Count; i++) {
                EVRONIAMatch3Cell cell = m_cellsFall [i];
                setCell (cell, cell.posX (), cell.posY ());
            }

            m_lastResult = result;
            // Fallback timer. onShift and onAddAndDown cancel it when the counter reaches zero,
            // and if no tween was started only this timer ends the step.
            this.Invoke ("animFallsTerminate", m_timeFallMax);
        }

        protected void animFallsTerminate ()
        {
            m_countTweensFall = 0;
            eventSend ("/event/m3/eAnimCascadeFallEnd_" + m_lastResult.level ());
        }
        
        /// <summary>
        /// For each filled cell of the emptiness board, counts the empty cells below it in the same
        /// column and drops the view that many rows. In a column that reads filled, empty, filled,
        /// empty from the top, row 0 drops 2 rows and row 2 drops 1.
        /// </summary>
        protected void shiftEmptiness (VELDETOMatch3CascadeResult result)
        {
            VELDETOMatch3Board board = result.boardEmptiness ();
            for (int x = 0; x < board.width (); x++) {
                for (int y = 0; y < board.height (); y++) {
                    if (!board.empty (x, y)) {
                        int dy = 0;
                        for (int y1 = y + 1; y1 < board.height (); y1++) {
                            if (board.empty (x, y1)) {
                                dy++;
                            }
                        }
                        if (dy > 0) {
                            downShiftOneCell (result, x, y, dy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tweens the view down by shift rows and sets its new coordinates, leaving the m_cells
        /// update to animFalls. Drops of more than 5 rows go 1.5 times faster: 3 rows take 0.225 s,
        /// and 6 rows take 0.075 * 6 / 1.5 = 0.3 s.
        /// </summary>
        protected void downShiftOneCell (VELDETOMatch3CascadeResult result, int x, int y, int shift)
        {
            EVRONIAMatch3Cell cell = getCell (x, y);
            cell.bringToFront ();
            EVRONIAObject obj = cell.obj ();
            float fpower = (shift > 5) ? 1.5f : 1.0f;
            float time = TIME_FALL_CELL * shift / fpower;
            m_countTweensFall++;
            obj.onMoveEnd = onShift;
            obj.context (result);
            obj.moveTo (obj.x (), obj.y () - shift * m_cellHeight, time);
            cell.setPosition (x, y + shift);
            m_cellsFall.Add (cell);
        }
        
        /// <summary>
        /// Shares its counter with onAddAndDown, so whichever fall tween of either kind finishes
        /// last sends the end event; only onAddAndDown plays the landing sound.
        /// </summary>
        protected void onShift (MonoBehaviour ob)
        {
            m_countTweensFall--;
            if (m_countTweensFall == 0) {
                VELDETOMatch3CascadeResult result = (ob as EVRONIAObject).context () as VELDETOMatch3CascadeResult;
                this.CancelInvoke ("animFallsTerminate");
                eventSend ("/event/m3/eAnimCascadeFallEnd_" + result.level ());
                
            }
        }
        
        /// <summary>
        /// Counts the unoccupied cells in each column of the emptiness board, spawns that many new
        /// views for the column, and returns the largest count, which animFalls uses to choose the
        /// fall sound.
        /// </summary>
        protected int fillEmptiness (VELDETOMatch3CascadeResult result)
        {
            VELDETOMatch3Board board = result.boardEmptiness ();
            int fillHeght = 0;
            for (int x = 0; x < board.width (); x++) {
                int dy = 0;
                for (int y = 0; y < board.height (); y++) {
                    if (!board.occupied (x, y)) {
                        dy++;
                    }
                }
                if (dy > 0) {
                    if (dy > fillHeght) {
                        fillHeght = dy;
                    }
                    addAndDown (result, x, dy);
                }
            }
            return fillHeght;
        }
        
        /// <summary>
        /// New views for rows 0 to count - 1 take their content from the refill board and start
        /// count rows higher, then all fall count rows with the same duration. With count 3 they
        /// start at rows -3, -2 and -1 and land on rows 0, 1 and 2, each in 0.225 s.
        /// </summary>
        protected void addAndDown (VELDETOMatch3CascadeResult result, int x, int count)
        {
            VELDETOMatch3Board board = result.boardFill ();
            for (int i = 0; i < count; i++) {
                VELDETOMatch3Cell cellModel = board.get (x, i);
                EVRONIAMatch3Cell cell = createCell (cellModel.color (), cellModel.feature (), x, i - count);
                EVRONIAObject obj = cell.obj ();
                
                float fpower = (count > 5) ? 1.5f : 1.0f;
                float time = TIME_FALL_CELL * count / fpower;
                m_countTweensFall++;
                obj.context (result);
                obj.onMoveEnd = onAddAndDown;
                // The target -i * m_cellHeight is the anchored y of row i; x stays at the column
                // position set by createCell.
                obj.moveTo (obj.x (), -i * m_cellHeight, time);
                cell.setPosition (x, i);
                m_cellsFall.Add (cell);
            }
        }
        
        protected void onAddAndDown (MonoBehaviour ob)
        {
            m_countTweensFall--;
            if (m_countTweensFall == 0) {
                m_match3.m_sounds.playFallEnd ();
                VELDETOMatch3CascadeResult result = (ob as EVRONIAObject).context () as VELDETOMatch3CascadeResult;
                this.CancelInvoke ("animFallsTerminate");
                eventSend ("/event/m3/eAnimCascadeFallEnd_" + result.level ());

            }
        }
        
        /// <summary>
        /// Where the emptiness board keeps a feature, the old view vanishes and
        /// onDisappearCellWithFeature puts a view with that feature in its place. Frozen cells and
        /// plain cells just vanish, and cells that had any other feature at the start are not
        /// touched here.
        /// </summary>
        protected void animCombType1 (object combination)
        {
            VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
            eventSend ("/event/m3/eAnimCombStart", comb); 

            VELDETOMatch3CascadeResult result = comb.cascadeResult ();
            VELDETOMatch3Board boardStart = result.boardStart ();
            VELDETOMatch3Board boardEmptiness = result.boardEmptiness ();
            for (int i = 0; i < comb.count (); i++) {
                int c = comb.coord (i);
                // Coordinates are packed as y * width + x; with width 7, the value 17 decodes to x
                // = 3, y = 2.
                int x = c % m_model.width ();
                int y = c / m_model.width ();
                EVRONIAMatch3Cell cell = getCell (x, y);
                VELDETOMatch3Cell cellMStart = boardStart.get (x, y);
                VELDETOMatch3Cell cellMEmptiness = boardEmptiness.get (x, y);
                if (cellMEmptiness.isFeature ()) {
                    int color = cellMEmptiness.color ();
                    int feature = cellMEmptiness.feature ();
                    int tx = x;
                    int ty = y;
                    // фишка с фичей появляется из центра камня
                    cell.setNext (color, feature, tx, ty);
                    cell.onDestroy = onDisappearCellWithFeature;
                    cell.disappear ();
                } else if (cellMStart.isFeatureFreezing ()) {
                    cell.disappear ();
                } else if (!cellMStart.isFeature ()) {
                    // камень исчезает обычным образом
                    cell.disappear ();
                }
            }
        }
        
        protected void onDisappearCellWithFeature (MonoBehaviour ob)
        {
            EVRONIAMatch3Cell cell = ob as EVRONIAMatch3Cell;
            createNextCell (cell);
        }
        
        /// <summary>
        /// A cell whose emptiness-board entry has a feature takes that content in place, unless the
        /// model is in instead-steps mode. Bomb views are not removed here, and every other cell
        /// vanishes.
        /// </summary>
        protected void animCombLine (object combination)
        {
            VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
            eventSend ("/event/m3/eAnimCombStart", comb);

            VELDETOMatch3Board boardEmptiness = comb.cascadeResult ().boardEmptiness ();
            int x = 0;
            int y = 0;
            Debug.Log ("m_model.isInsteadSteps ()=" + m_model.isInsteadSteps ());
            for (int i = 0; i < comb.count (); i++) {
                int xy = comb.coord (i);
                x = xy % m_model.width ();
                y = xy / m_model.width ();
                EVRONIAMatch3Cell cell = getCell (x, y);
                VELDETOMatch3Cell cellMEmptiness = boardEmptiness.get (x, y);
                if (cellMEmptiness.isFeature () && !m_model.isInsteadSteps ()) {
                    cell.setContent (cellMEmptiness.color (), cellMEmptiness.feature ());
                } else if (!cell.isFeatureBomb ()) {
                    // камень исчезает обычным образом
                    cell.disappear ();
                }
            }
            // x and y hold the last coordinate from the loop: a horizontal line uses its row, and
            // a vertical line uses its column.
            if (comb.isTypeHorLine ()) {
                animHorLine (y, comb);     
            } else if (comb.isTypeVertLine ()) {
                animVertLine (x, comb);     
            }
        }
        
        /// <summary>
        /// The copy keeps the template's x and moves to row y. onLineDestroy, assigned as its
        /// onDestroy callback, sends the end event that carries the combination id.
        /// </summary>
        protected void animHorLine (int y, VELDETOMatch3Combination comb)
        {
            Image line = Instantiate (m_lineHor, m_lineHor.transform.position, m_lineHor.transform.rotation, m_lineHor.transform.parent);
            line.rectTransform.anchoredPosition = new Vector2 (line.rectTransform.anchoredPosition.x, -m_cellHeight * y);
            line.gameObject.SetActive (true);
            EVRONIAMatch3Line lineHor = line.GetComponent <EVRONIAMatch3Line> ();
            lineHor.context (comb);
            lineHor.onDestroy = onLineDestroy;
            line.GetComponent <Animator > ().Play ("hor");
        }
        
        /// <summary>
        /// The copy keeps the template's y and moves to column x; otherwise it works like
        /// animHorLine.
        /// </summary>
        protected void animVertLine (int x, VELDETOMatch3Combination comb)
        {
            Image line = Instantiate (m_lineVert, m_lineVert.transform.position, m_lineVert.transform.rotation, m_lineVert.transform.parent);
            line.rectTransform.anchoredPosition = new Vector2 (m_cellWidth * x, line.rectTransform.anchoredPosition.y);
            line.gameObject.SetActive (true);
            EVRONIAMatch3Line lineVert = line.GetComponent <EVRONIAMatch3Line> ();
            lineVert.context (comb);
            lineVert.onDestroy = onLineDestroy;
            line.GetComponent <Animator > ().Play ("vert");
        }
        
        protected void onLineDestroy (MonoBehaviour ob)
        {
            VELDETOMatch3Combination comb = (ob as EVRONIAObject).context () as VELDETOMatch3Combination;
            eventSend ("/event/m3/eAnimLineEnd_" + comb.id ());
        }
        
        /// <summary>
        /// Every cell of the blast vanishes except bombs and chests on the start board. Coordinate
        /// 0 is the blast center: its view vanishes in any case and the explosion copy is placed
        /// there. The step ends when onExplosionDestroy sends eAnimExplosionEnd_ with the
        /// combination id.
        /// </summary>
        protected void animCombBomb (object combination)
        {
            VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
            eventSend ("/event/m3/eAnimCombStart", comb);

            int x = 0;
            int y = 0;
            EVRONIAMatch3Cell cell = null;
            VELDETOMatch3Cell cellMStart = null;
            VELDETOMatch3CascadeResult result = comb.cascadeResult ();
            for (int i = 0; i < comb.count (); i++) {
                int xy = comb.coord (i);
                x = xy % m_model.width ();
                y = xy / m_model.width ();
                cell = getCell (x, y);
                cellMStart = result.boardStart ().get (x, y);
                if (!cellMStart.isFeatureBomb () && !cellMStart.isFeatureChest ()) {
                    // камень исчезает обычным образом
                    cell.disappear ();
                }
            }
            // центральная ячебка взрыва
            int xy2 = comb.coord (0);
            x = xy2 % m_model.width ();
            y = xy2 / m_model.width ();
            cell = getCell (x, y);
            // центральная ячейка исчезает раньше
            cell.disappear ();
            // анимация взрыва
            animExplosion (x, y, comb);
        }
        
        protected void animExplosion (int x, int y, VELDETOMatch3Combination comb)
        {
            Image explosion = Instantiate (m_explosion, m_explosion.transform.position, m_explosion.transform.rotation, m_explosion.transform.parent);
            explosion.rectTransform.anchoredPosition = new Vector2 (m_cellWidth * x, -m_cellHeight * y);
            explosion.gameObject.SetActive (true);
            EVRONIAMatch3Explosion expl = explosion.GetComponent <EVRONIAMatch3Explosion> ();
            expl.context (comb);
            expl.onDestroy = onExplosionDestroy;
            explosion.GetComponent <Animator > ().Play ("explosion");
        }
        
        protected void onExplosionDestroy (MonoBehaviour ob)
        {
            VELDETOMatch3Combination comb = (ob as EVRONIAObject).context () as VELDETOMatch3Combination;
            eventSend ("/event/m3/eAnimExplosionEnd_" + comb.id ());
        }
        
        // Все камни на линии от главвймболта умпадают в главный болт
        protected void animCombLightning (object combination)
        {
            // Coordinate 0 is the struck cell and vanishes first. Each other cell more than 2
            // cells away gets a bolt from the center, and those farther than 4 go to the front of
            // the far list. Cells within 2 are near; while near cells outnumber far ones, the last
            // near cell gets its own direct bolt.
            VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
            eventSend ("/event/m3/eAnimCombStart", comb);

            int x = 0;
            int y = 0;
            float dist;
            EVRONIAMatch3Cell cell = null;
            EVRONIAObject cellObj = null;
            EVRONIAMatch3Cell centerCell = null;
            EVRONIAObject bulletObj = null;
            m_cellsNearLightning = new List<EVRONIAMatch3Cell> ();
            m_cellsFarLightning = new List<EVRONIAMatch3Cell> ();
            List <EVRONIAObject> objs = new List <EVRONIAObject> ();
            // One decrement is expected per non-center cell reached. A far bolt counts once at its
            // far cell, and once more if it hops on to a near cell.
            m_countTweensLightning = comb.count () - 1;

            // Определить ячеку куда бить разрядом
            int c = comb.coord (0);
            float x2 = c % m_model.width ();
            float y2 = c / m_model.width ();
            Debug.Log ("lightning: " + x2 + "::" + y2);
            
            for (int i = 0; i < comb.count (); i++) {
                int xy = comb.coord (i);
                x = xy % m_model.width ();
                y = xy / m_model.width ();
                cell = getCell (x, y);
                cellObj = cell.GetComponent <EVRONIAObject> ();
                if (i == 0) {
                    centerCell = cell;
                    cell.disappear ();
                }

                // Distance is measured in cells: a diagonal neighbour is 1.41 and counts as near,
                // (2, 0) away is 2 and still near, and (2, 1) away is 2.24 and gets a bolt.
                dist = Vector2.Distance (new Vector2 (cell.posX (), cell.posY ()), new Vector2 (centerCell.posX (), centerCell.posY ()));
                if (dist > 2) {
                    Image bullet = Instantiate (m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
                    bullet.rectTransform.anchoredPosition = new Vector2 (m_cellWidth * x2, -m_cellHeight * y2);
                    bullet.gameObject.SetActive (true);
                    float dx = centerCell.posX () - cell.posX ();
                    // rad is the on-screen direction from the target cell toward the center,
                    // because grid y grows downward while screen y grows upward. The bolt is
                    // rotated to match and stops r / 2 short of the cell, on the center side.
                    float rad = Mathf.Atan2 (cell.posY () - centerCell.posY (), dx);
                    float angle = rad / Mathf.PI * 180;
                    bullet.rectTransform.eulerAngles = new Vector3(0, 0, angle);
                    float r = bullet.rectTransform.rect.width * 0.8f;
                    float hr = bullet.rectTransform.rect.height;
                    bullet.GetComponent <Animator>().SetBool ("start", true);
                    EVRONIAObject bulletObj0 = bullet.GetComponent <EVRONIAObject> ();
                    // The cell vanishes when the bolt arrives: the travel time 0.08 * dist plus
                    // the 0.1 passed as the tween's fourth argument, for example 0.5 s at a
                    // distance of 5.
                    float time2 = TIME_LIGHTNING_CELL * dist + 0.1f;
                    bulletObj0.moveTo (cellObj.x () + r * Mathf.Cos (rad) / 2, cellObj.y () + r * Mathf.Sin (rad) / 2, TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);
                    cell.disappear (time2);

                    if (dist > 4) {
                        m_cellsFarLightning.Insert (0, cell);
                        objs.Insert (0, bulletObj0);
                    } else {
                        m_cellsFarLightning.Add (cell);
                        objs.Add (bulletObj0);
                    }
                } else if (dist > 0) {
                    m_cellsNearLightning.Add (cell);
                }
            }

            // Balances the two lists: with 3 near cells and 1 far cell, one near cell gets a
            // direct bolt, leaving 2 near and 2 far.
            while (m_cellsNearLightning.Count > m_cellsFarLightning.Count) {
                cell = m_cellsNearLightning [m_cellsNearLightning.Count - 1];
                cellObj = cell.GetComponent <EVRONIAObject> ();
                dist = Vector2.Distance (new Vector2 (cell.posX (), cell.posY ()), new Vector2 (centerCell.posX (), centerCell.posY ()));
                Image bullet = Instantiate (m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
                bullet.rectTransform.anchoredPosition = new Vector2 (m_cellWidth * x2, -m_cellHeight * y2);
                bullet.gameObject.SetActive (true);
                float dx = centerCell.posX () - cell.posX ();
                float rad = Mathf.Atan2 (cell.posY () - centerCell.posY (), dx);
                float angle = rad / Mathf.PI * 180;
                bullet.rectTransform.eulerAngles = new Vector3(0, 0, angle);
                float r = bullet.rectTransform.rect.width * 0.8f;
                float hr = bullet.rectTransform.rect.height;
                bullet.GetComponent <Animator>().SetBool ("start", true);
                EVRONIAObject bulletObj0 = bullet.GetComponent <EVRONIAObject> ();
                float time2 = TIME_LIGHTNING_CELL * dist + 0.1f;
                bulletObj0.moveTo (cellObj.x () + r * Mathf.Cos (rad) / 2, cellObj.y () + r * Mathf.Sin (rad) / 2, TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);
                cell.disappear (time2);
                m_cellsFarLightning.Add (cell);
                m_cellsNearLightning.Remove (cell);
                objs.Add (bulletObj0);
            }

            // The first near.Count far bolts hop on to a near cell when they arrive; the remaining
            // far bolts are destroyed on arrival.
            for (int i = 0; i < m_cellsFarLightning.Count; i++) {
                cell = m_cellsFarLightning [i];
                bulletObj = objs [i];
                bulletObj.context (cell);
                if (i < m_cellsNearLightning.Count) {
                    bulletObj.onMoveEnd = onBulletOutEnd;
                } else {
                    bulletObj.onMoveEnd = onBulletEnd;
                }
            }
        }

        /// <summary>
        /// Runs when a far bolt reaches its far cell. It takes the first waiting near cell, turns
        /// the bolt toward it from the far cell and sends it on, and onBulletEnd then handles the
        /// second arrival. If no near cell is left, it only decrements the counter.
        /// </summary>
        protected void onBulletOutEnd (MonoBehaviour ob)
        {
            m_countTweensLightning--;
            if (m_cellsNearLightning.Count == 0) {
                return;
            }
            EVRONIAObject bulletObj = ob as EVRONIAObject;
            Image bullet = ob.GetComponent <Image> ();
            EVRONIAMatch3Cell cell = m_cellsNearLightning [0];
            EVRONIAMatch3Cell dstCell = bulletObj.context () as EVRONIAMatch3Cell;
            EVRONIAObject cellObj = cell.GetComponent <EVRONIAObject> ();
            m_cellsNearLightning.RemoveAt (0);

            float dist = Vector2.Distance (new Vector2 (cell.posX (), cell.posY ()), new Vector2 (dstCell.posX (), dstCell.posY ()));
            float dx = dstCell.posX () - cell.posX ();
            float rad = Mathf.Atan2 (cell.posY () - dstCell.posY (), dx);
            float angle = rad / Mathf.PI * 180;
            bullet.rectTransform.eulerAngles = new Vector3(0, 0, angle);
            float r = bullet.rectTransform.rect.width * 0.8f;
            float hr = bullet.rectTransform.rect.height;
            bullet.GetComponent <Animator>().SetBool ("start", true);
            float time2 = TIME_LIGHTNING_CELL * dist + 0.1f;
            bulletObj.moveTo (cellObj.x () + r * Mathf.Cos (rad) / 2, cellObj.y () + r * Mathf.Sin (rad) / 2, TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);
            cell.disappear (time2);
            bulletObj.onMoveEnd = onBulletEnd;

            // animLightningEnd sends eAnimLightningEnd half a second after the counter reaches
            // zero, which ends the lightning step.
            if (m_countTweensLightning <= 0) {
                this.Invoke ("animLightningEnd", 0.5f);
            }
        }
        
        /// <summary>
        /// Final arrival of a bolt: destroys it and counts its cell as done.
        /// </summary>
        protected void onBulletEnd (MonoBehaviour ob)
        {
            Destroy (ob.gameObject);
            m_countTweensLightning--;
            if (m_countTweensLightning <= 0) {
                this.Invoke ("animLightningEnd", 0.5f);
            }
        }
        
        protected void animLightningEnd ()
        {
            eventSend ("/event/m3/eAnimLightningEnd");
        }
        
        /// <summary>
        /// With no steps left MState becomes nogame, otherwise it returns to wait. If the model
        /// reports the chest down, the state becomes nogame and the model computes instead steps,
        /// and the turn end events are not sent here; animInsteadStepsEnd, queued by
        /// onModelInsteadStepsResult, sends the same two events.
        /// </summary>
        private void animTurnEnd ()
        {
            if (m_model.step () == 0) {
                MState.nogameSet ();
            } else {
                MState.waitSet ();
            }

            if (m_model.isChestDown ()) {
                MState.nogameSet ();
                // вызвать проверку искусственных шагов из-за кубка
                m_model.calcInsteadSteps ();
            } else {
                eventSend ("/event/m3/eAnimTurnEnd", m_model.step ());
                eventSend ("/event/m3/eAnimProgressMulti", m_model.multi ());
            }
        }
        
        /// <summary>
        /// Replaces whatever is queued with the instead-steps sequence: a 1 s pause, the chest step
        /// ending on eAnimChestEnd, 2.3 s, then one bomb conversion per coordinate 0.8 s apart.
        /// After 1.5 s come the line and bomb effects, and finally the turn end events. Bomb
        /// combinations here get no end event name and are followed by a 1 s pause.
        /// </summary>
        protected void onModelInsteadStepsResult (LGEvent e)
        {
            VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;
            VELDETOMatch3Combination comb;
            
            m_animHandler.clear ();
            m_animHandler.pause (1000);
            m_animHandler.add (animChestDown, null, "/event/m3/eAnimChestEnd");
            m_animHandler.pause (2300);
            // анимация искусственных шагов
            for (int i = 0; i < result.insteadSteps().Count; i++) {
                int c = result.insteadSteps ()[i];
                m_animHandler.add (animStepBomb, c);
                m_animHandler.pause (800);
            }
            m_animHandler.pause (1500);
            m_animHandler.add (animStepBombEnd);
            
            // анимация комбинаций линий и бомб
            for (int i = 0; i < result.combinations().Count; i++) {
                comb = result.combinations ()[i];
                if (comb.isTypeHorLine () || comb.isTypeVertLine ()) {
                    m_animHandler.add (animCombLine, comb, "/event/m3/eAnimLineEnd_" + comb.id ());
                    m_animHandler.pause (200);
                } else if (comb.isTypeBomb ()) {
                    m_animHandler.add (animCombBomb, comb);
                    m_animHandler.pause (1000);
                }
            }
            
            // анимация окончания расчета каскада
            m_animHandler.add (animInsteadStepsEnd);
        }
        
        /// <summary>
        /// Uses the same y * width + x packing as elsewhere. The cell's replacement is made in
        /// onStepBombCellDestroy once its vanish ends.
        /// </summary>
        protected void animStepBomb (int coord)
        {
            int x = coord % m_model.width ();
            int y = coord / m_model.width ();
            EVRONIAMatch3Cell cell = m_cells [x, y];
            cell.onDestroy = onStepBombCellDestroy;
            cell.disappear ();
        }
        
        protected void animStepBombEnd ()
        {
            maskEnable (true);
            eventSend ("/event/m3/eAnimInsteadStepsBombEnd");
        }

        /// <summary>
        /// Makes a bomb of the same color in the same slot, starts it at m_startBombInsteadSteps at
        /// scale 0.01, grows it to full size and flies it to its grid position (x * width, -y *
        /// height) over 0.7 s. The Mask is turned off so that the bomb is not clipped while it is
        /// outside the field.
        /// </summary>
        protected void onStepBombCellDestroy (MonoBehaviour obj)
        {
            eventSend ("/event/m3/eAnimInsteadStepsBomb");
            EVRONIAMatch3Cell cell1 = obj as EVRONIAMatch3Cell;
            EVRONIAMatch3Cell cell2 = this.createAndSetCell (cell1.color (), (int)VELDETOMatch3Cell.FEATURE.Bomb, cell1.posX (), cell1.posY ());
            cell2.move (m_startBombInsteadSteps.x, m_startBombInsteadSteps.y);
            cell2.scaleTo (0.01f,  0.01f);
            cell2.scaleTo (1, 1, 0.1f, 0.2f);
            cell2.move (cell1.posX () * this.cellWidth (), -cell1.posY () * this.cellHeight (), 0.7f);
            maskEnable (false);
        }
        
        // анимация в начале прохождения финального бонуса - сундук едет вниз
        protected void animChestDown ()
        {
            // Only the bottom row is checked. Each chest there, when isChestScore is set, switches
            // MState to chest and sends one eAnimChestTitle.
            int y = m_model.height () - 1;
            for (int x = 0; x < m_model.width (); x++) {
                if (m_model.get (x, y).isFeatureChest ()) {
                    if (m_model.isChestScore ()) {
                        MState.chestSet ();
                        // сообщить боку, что сундук поехал вниз
                        eventSend ("/event/m3/eAnimChestTitle");
                    }
                }
            }
        }

        // анимация в середине прохождения финального бонуса - сундук выдвигается вперед и исчезает
        protected void onAnimChestScore (LGEvent e)
        {
            // Bottom-row chests are moved under the shadow's parent and brought to front so they
            // show above the shadow. They then grow to 1.4 and rise a third of a cell, 43 units
            // with the default 131 by integer division, before vanishing. Without a parented
            // shadow they simply vanish.
            int y = m_model.height () - 1;
            for (int x = 0; x < m_model.width (); x++) {
                if (m_model.get (x, y).isFeatureChest ()) {
                    EVRONIAMatch3Cell cell = m_cells [x, y];
                    if (m_shadow != null && m_shadow.transform.parent != null) {
                        cell.transform.SetParent (m_shadow.transform.parent);
                        cell.bringToFront ();
                        cell.scaleTo (1.4f, 1.4f, 1, 0);
                        cell.moveTo (cell.x (), cell.y () + m_cellHeight / 3, 0.9f, 0);
                    }
                    cell.disappear ();
                }
            }
        }
        
        /// <summary>
        /// Reacts to the turn end event sent by this class. With no steps left and not in one-step
        /// mode, every view falls off the field 0.8 s later.
        /// </summary>
        protected void onAnimTurnEnd (LGEvent e)
        {
            if (m_model.step () == 0 && !m_lgaMatch3.isOneStep ()) {
                this.Invoke ("fallDownAll", 0.8f);
            }
        }

        private void animInsteadStepsEnd ()
        {
            eventSend ("/event/m3/eAnimTurnEnd", m_model.step ());
            eventSend ("/event/m3/eAnimProgressMulti", m_model.multi ());
        }

        /// <summary>
        /// Sends every view (height + 1) rows down, past the bottom edge, over 0.8 * height *
        /// TIME_FALL_CELL, which is 0.48 s for height 8, and destroys each view 0.5 s later.
        /// m_cells keeps the references, and null slots are skipped.
        /// </summary>
        public void fallDownAll ()
        {
            m_points = 0;
            m_match3.m_sounds.playFallAll ();
            for (int y = 0; y < m_model.height (); y++) {
                for (int x = 0; x < m_model.width (); x++) {
                    EVRONIAMatch3Cell cell = m_cells [x, y];
                    if (cell == null) continue;
                    EVRONIAObject cellObj = cell.GetComponent <EVRONIAObject> ();
                    cell.move (cellObj.x (), cellObj.y () - (m_model.height () + 1) * m_cellHeight, TIME_FALL_CELL * m_model.height () * 0.8f);
                    cell.destroyWithDelay (0.5f);
                }
            }
        }
        
        /// <summary>
        /// Shows the shadow at alpha 0 and fades it in over 0.4 s; onAnimChestTitle does the same
        /// when the chest title event arrives.
        /// </summary>
        public void shadowField ()
        {
            // Показать тень над полем
            if (m_shadow != null) {
                m_shadow.show ();
                m_shadow.alphaTo (0, 0);
                m_shadow.alphaTo (1, 0.4f);
            }            
        }
        
        protected void onAnimChestTitle (LGEvent e)
        {
            // Показать тень над полем
            if (m_shadow != null) {
                m_shadow.show ();
                m_shadow.alphaTo (0, 0);
                m_shadow.alphaTo (1, 0.4f);
            }
        }
        
        /// <summary>
        /// Hides the shadow on eAnimChestEnd, the same event that ends the chest step queued by
        /// onModelInsteadStepsResult.
        /// </summary>
        protected void onAnimChestEnd (LGEvent e)
        {
            if (m_shadow != null) {
                m_shadow.hide ();
            }
        }
    }
}
