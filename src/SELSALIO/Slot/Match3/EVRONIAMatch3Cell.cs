/*
 * Shows one match-3 cell through an Animator driven by integer parameters (color, glow, select,
 * bomb, disappear), plus child overlays for the cursor, line features and freezing. The owning
 * field feeds content through setContent and setNext and positions through setPosition. normal,
 * select and glow redraw the cell, and each calls featureShow last so feature visuals apply over
 * the base color. swapTo and unswapTo tween the cell's EVRONIAObject and report back to the field
 * in their move-end callbacks. Removal runs in two stages: disappear plays the exit animation, and
 * destroy later notifies onDestroy and destroys the game object.
 */
using UnityEngine;

namespace SELSALIO.Slot.Match3
{
    public class EVRONIAMatch3Cell : EVRONIAObject
    {
        /// <summary>
        /// These overlays are hidden in Awake; m_freezing is optional, and every use checks it for
        /// null.
        /// </summary>
        public GameObject           m_cursor;
        public GameObject           m_line;
        public GameObject           m_freezing;
        public ILGVMatch3Field      m_field;
        public EVRONIAObject            m_obj;
        /// <summary>
        /// Called with this cell just before its game object is destroyed.
        /// </summary>
        public System.Action<MonoBehaviour> onDestroy;

        private Animator    m_animator;
        /// <summary>
        /// A value of 0 means no feature; the feature constants come from VELDETOMatch3ModelBase.
        /// </summary>
        private int         m_color;
        private int         m_feature;
        private int         m_posX;
        private int         m_posY;
        /// <summary>
        /// Target grid position and content: swapTo and unswapTo write the position, and setNext
        /// writes all four.
        /// </summary>
        private int         m_posNextX;
        private int         m_posNextY;
        private int         m_colorNext;
        private int         m_featureNext;

        /// <summary>
        /// GetComponentInParent also checks this object itself when finding the field.
        /// </summary>
        void Awake() 
        {
            m_field = GetComponentInParent<ILGVMatch3Field>();

            m_cursor.SetActive(false);
            m_line.SetActive(false);

            if (m_freezing!=null)
            {
                m_freezing.SetActive(false);
            }
        }

        /// <summary>
        /// The Animator is fetched here, not in Awake, so setContent calls made before Start only
        /// store values. This step catches up the drawing once non-empty content is known.
        /// </summary>
        void Start()
        {
            m_animator  = GetComponent<Animator>();

            if (m_color>0 || m_feature>0)
            {
                normal();
            }
        }

        public EVRONIAObject obj()
        {
            return m_obj;
        }

        /// <summary>
        /// Stores the content and redraws at once if Start has already run; otherwise Start redraws
        /// it.
        /// </summary>
        public void setContent(int color, int feature=0)
        {
            m_color = color;
            m_feature = feature;

            if (m_animator!=null)
            {
                normal();
            }
        }

        public void setNext(int color, int feature, int x, int y)
        {
            m_colorNext = color;
            m_featureNext = feature;
            m_posNextX = x;
            m_posNextY = y;
        }

        public void setPosition(int x, int y)
        {
            m_posX = x;
            m_posY = y;
        }
        public int posX()
        {
            return m_posX;
        }
        public int posY()
        {
            return m_posY;
        }
        public int color()
        {
            return m_color;
        }
        public int feature()
        {
            return m_feature;
        }
        public bool isFeature()
        {
            return m_feature>0;
        }
        public bool isFeatureLine()
        {
            return m_feature==VELDETOMatch3ModelBase.F_HOR_LINE || m_feature==VELDETOMatch3ModelBase.F_VERT_LINE;
        }
        public bool isFeatureBomb()
        {
            return m_feature==VELDETOMatch3ModelBase.F_BOMB;
        }
        public bool isFeatureLightning()
        {
            return m_feature==VELDETOMatch3ModelBase.F_LIGHTNING;
        }
        public bool isFeatureChest()
        {
            return m_feature==VELDETOMatch3ModelBase.F_CHEST;
        }
        public bool isFeatureFreezing()
        {
            return m_feature==VELDETOMatch3ModelBase.F_FREEZING;
        }
        public int posNextX()
        {
            return m_posNextX;
        }
        public int posNextY()
        {
            return m_posNextY;
        }
        public int colorNext()
        {
            return m_colorNext;
        }
        public int featureNext()
        {
            return m_featureNext;
        }

        /// <summary>
        /// Requires Start to have run, because m_animator is used directly. Clears glow, select and
        /// bomb, sets color, hides the cursor, then applies the feature.
        /// </summary>
        public void normal()
        {            
            resetGlow();
            resetSelect();
            resetBomb();
            m_animator.SetInteger("color", m_color);
            m_cursor.SetActive(false);

            featureShow();
        }
        /// <summary>
        /// Each reset writes its parameter only when it is non-zero.
        /// </summary>
        protected void resetGlow()
        {
            if (m_animator.GetInteger("glow")!=0)
            {
                m_animator.SetInteger("glow", 0);
            }
        }
        protected void resetSelect()
        {
            if (m_animator.GetInteger("select")!=0)
            {
                m_animator.SetInteger("select", 0);
            }
        }
        protected void resetBomb()
        {
            if (m_animator.GetInteger("bomb")!=0)
            {
                m_animator.SetInteger("bomb", 0);
            }
        }
        protected void resetColor()
        {
            if (m_animator.GetInteger("color")!=0)
            {
                m_animator.SetInteger("color", 0);
            }
        }
        protected void resetColorAndGlowAndSelect()
        {
            resetColor();
            resetGlow();
            resetSelect();
        }
        protected void resetColorAndGlowAndSelectAndBomb()
        {
            resetColor();
            resetGlow();
            resetSelect();
            resetBomb();
        }

        /// <summary>
        /// Picks visuals from m_feature. Each branch sets both the line and the freezing overlay,
        /// so leftovers from an earlier feature are hidden. Bomb, lightning and chest clear the
        /// color, glow and select parameters first; for a bomb, the color value moves into the bomb
        /// parameter.
        /// </summary>
        protected void featureShow()
        {
            if (m_feature==VELDETOMatch3ModelBase.F_BOMB)
            {
                m_line.SetActive(false);
                if (m_freezing!=null)
                {
                    m_freezing.SetActive(false);
                }
                resetColorAndGlowAndSelect();
                m_animator.SetInteger("bomb", m_color);
            }
            else if (m_feature==VELDETOMatch3ModelBase.F_HOR_LINE)
            {
                m_line.SetActive(true);
                if (m_freezing!=null)
                {
                    m_freezing.SetActive(false);
                }
                // Both line features reuse one overlay and choose the orientation by animator
                // state name.
                m_line.GetComponent<Animator>().Play("hor");
            }
            else if (m_feature==VELDETOMatch3ModelBase.F_VERT_LINE)
            {
                m_line.SetActive(true);
                if (m_freezing!=null)
                {
                    m_freezing.SetActive(false);
                }
                m_line.GetComponent<Animator>().Play("vert");
            }
            else if (m_feature==VELDETOMatch3ModelBase.F_LIGHTNING)
            {
                m_line.SetActive(false);
                if (m_freezing!=null)
                {
                    m_freezing.SetActive(false);
                }
                resetColorAndGlowAndSelect();
                m_animator.Play("lightning");
            }
            else if (m_feature==VELDETOMatch3ModelBase.F_CHEST)
            {
                m_line.SetActive(false);
                if (m_freezing!=null)
                {
                    m_freezing.SetActive(false);
                }
                resetColorAndGlowAndSelect();
                // The chest idle animation is skipped while MState reports its chest or
                // instead-steps state.
                if (!MState.isChest() && !MState.isInsteadSteps())
                {
                    m_animator.Play("chest");
                }
            }
            else if (m_feature==VELDETOMatch3ModelBase.F_FREEZING)
            {
                // Freezing keeps the base color and only adds the frost overlay.
                m_line.SetActive(false);
                if (m_freezing!=null)
                {
                    m_freezing.SetActive(true);
                }
            }
            else
            {
                m_line.SetActive(false);
                if (m_freezing!=null)
                {
                    m_freezing.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Clears color, glow, select and bomb and hides the cursor, so only what featureShow draws
        /// remains.
        /// </summary>
        public void glow()
        {
            resetColorAndGlowAndSelect();
            resetBomb();

            m_cursor.SetActive(false);

            featureShow();
        }

        /// <summary>
        /// In the selected look, the color value moves from the color parameter to select; swaps
        /// pass false to hide the cursor.
        /// </summary>
        public void select(bool isCursor=true)
        {
            resetColor();
            resetGlow();
            resetBomb();
            m_animator.SetInteger("select", m_color);
            m_cursor.SetActive(isCursor);

            featureShow();
        }

        /// <summary>
        /// A positive delay schedules disappear by name through Invoke; zero or a negative delay
        /// runs it now.
        /// </summary>
        public void disappear(float delay)
        {
            if (delay>0)
            {
                Invoke("disappear", delay);
            }
            else
            {
                disappear();
            }
        }
        public void disappear()
        {
            // Before Start the Animator is not known, so nothing is played.
            if (m_animator == null)
            {
                return;
            }

            // A frozen cell only thaws: the overlay plays defrosting and the feature drops to 0
            // while the color stays, so the cell remains on the field.
            if (isFeatureFreezing())
            {
                if (m_freezing!=null)
                {
                    m_freezing.GetComponent<Animator>().Play("defrosting");
                }
                m_feature = 0;
            }
            else
            {
                resetColorAndGlowAndSelectAndBomb();
                m_cursor.SetActive(false);
                m_line.SetActive(false);

                // Lightning and chest have their own exit states; any other cell sets disappear to
                // its color.
                if (m_feature==VELDETOMatch3ModelBase.F_LIGHTNING)
                {
                    m_animator.Play("lightning_disappear");
                }
                else if (m_feature==VELDETOMatch3ModelBase.F_CHEST)
                {
                    m_animator.Play("chest_open");
                }
                else
                {
                    m_animator.SetInteger("disappear", m_color);
                }
            }
        }

        /// <summary>
        /// Schedules destroy by name through Invoke after delay seconds.
        /// </summary>
        public void destroyWithDelay(float delay)
        {
            Invoke("destroy", delay);
        }
        /// <summary>
        /// Notifies the listener first, while the cell still exists, then destroys its game object.
        /// </summary>
        public void destroy()
        {
            if (onDestroy!=null)
            {
                onDestroy(this);
            }

            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Reports the cell's stored grid position, not its screen position, to the field.
        /// </summary>
        public void click()
        {
            m_field.click(m_posX, m_posY);
        }

        public void scale(
            float x,
            float y,
            float duration=0f,
            float delay=0f,
            EVRONIATweenBase.Method method=EVRONIATweenBase.Method.EaseInOut
            )
        {
            m_obj.scaleTo(x, y, duration, delay, method);
        }
        /// <summary>
        /// Pulses the cell count times, up to 1.2 and back to 1, 0.25 s each way.
        /// </summary>
        public void scaleAnim(int count)
        {
            // half counts the tweens left. With count 2, half is 4 and the scales run 1.2, 1, 1.2,
            // 1; each end decrements half, an even remainder targets 1.2, an odd one targets 1,
            // and 0 removes the handler. A count of 0 or less still scales up once and stays at
            // 1.2. Any earlier onScaleEnd handler is replaced.
            int half = count * 2;
            m_obj.onScaleEnd = (ob) =>
            {
                if (--half > 0)
                    m_obj.scaleTo(half % 2 == 0 ? 1.2f : 1f, half % 2 == 0 ? 1.2f : 1f, 0.25f);
                else
                    m_obj.onScaleEnd = null;
            };
            m_obj.scaleTo(1.2f, 1.2f, 0.25f);
        }
        public void move(
            float x,
            float y,
            float duration=0f,
            float delay=0f,
            EVRONIATweenBase.Method method=EVRONIATweenBase.Method.EaseInOut
            )
        {
            m_obj.moveTo(x, y, duration, delay, method);
        }
        /// <summary>
        /// Moves the cell in local space: x maps to cellWidth*x and y to -cellHeight*y, since rows
        /// run downward. On arrival onSwapToEnd restores the normal look, stores the cell at its
        /// new spot in the field and counts the move.
        /// </summary>
        public void swapTo(int x, int y)
        {
            select(false);
            m_obj.moveTo(m_field.cellWidth()*x, -m_field.cellHeight()*y, EVRONIAMatch3Field.TIME_SWAP, 0, EVRONIATweenBase.Method.EaseInOut);
            m_posNextX = x;
            m_posNextY = y;
            m_obj.onMoveEnd = (ob)=>{
                onSwapToEnd(ob);
            };
        }
        protected void onSwapToEnd(MonoBehaviour ob)
        {
            normal();
            m_field.setCell(this, m_posNextX, m_posNextY);
            m_field.nbSwapIncrement();
        }

        /// <summary>
        /// Uses the same tween as swapTo, but the move is undone: onHalf turns the cell around at
        /// the neighbor and onUnswap lands it back home.
        /// </summary>
        public void unswapTo(int x, int y)
        {
            select(false);
            m_obj.moveTo(m_field.cellWidth()*x, -m_field.cellHeight()*y, EVRONIAMatch3Field.TIME_SWAP, 0, EVRONIATweenBase.Method.EaseInOut);
            m_posNextX = x;
            m_posNextY = y;
            m_obj.onMoveEnd = (ob)=>{
                onHalf(ob);
            };
        }
        /// <summary>
        /// Swaps current and target positions, so posX/posY report the neighbor during the way
        /// back. Example: going from (2,3) to (3,3), the position is (3,3) and the target (2,3)
        /// while returning.
        /// </summary>
        protected void onHalf(MonoBehaviour ob)
        {
            int x = m_posX;
            int y = m_posY;

            setPosition(m_posNextX, m_posNextY);

            m_posNextX = x;
            m_posNextY = y;
            m_obj.moveTo(m_field.cellWidth()*x, -m_field.cellHeight()*y, EVRONIAMatch3Field.TIME_SWAP, 0, EVRONIATweenBase.Method.EaseInOut);
            m_obj.onMoveEnd = (ob2)=>{
                onUnswap(ob2);
            };
        }
        /// <summary>
        /// Restores the original position; unlike onSwapToEnd, this calls no setCell.
        /// </summary>
        protected void onUnswap(MonoBehaviour ob)
        {
            setPosition(m_posNextX, m_posNextY);
            normal();
            // The match-3 game's field takes the way back as an unswap and goes back to waiting itself.
            if (m_field is SELSALIO.Game.Match3.ILGVMatch3Field gameField)
                gameField.nbSwapIncrement(true);
            else
                m_field.nbSwapIncrement();
            // Waiting for input is set again only once the field's swap counter reaches 2 or more;
            // below that, this method changes no state.
            if (m_field.nbSwaps() >= 2)
            {
                MState.waitSet();
            }
        }

        /// <summary>
        /// Text for logs with position, color and feature.
        /// </summary>
        public string toString()
        {
            return "cell x:"+m_posX.ToString()+" y:"+m_posY.ToString()+" color:"+m_color.ToString()+" feature:"+m_feature.ToString();
        }
    }
}
