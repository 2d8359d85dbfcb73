/*
 * Drives one column of a slot machine display. It keeps a list of UI images as rows, scrolls them
 * through a sequence of spin states each frame, and lands them on the symbols the model reports.
 * onCreate reads row spacing from the first two images, fills the rows from the current result,
 * and appends two hidden spare images above the top row so the column can wrap continuously. Event
 * handlers drive the state machine: a spin start waits a per-reel delay and enters Prespin, and
 * the stopping event later switches to Filling. Update then advances Basespin, Filling, Damping
 * and Postspin until the reel settles and announces its stop. Other events swap materials and
 * sprites to highlight rows, shadow or expand symbols, and tint reels beyond the active line
 * count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotReel : EVRONIAObject
    {
        /// <summary>
        /// Treated as 1-based: start and stopping delays scale with m_id - 1, so reel 1 gets none,
        /// and symbol() and onAnimStart subtract one from row numbers.
        /// </summary>
        public int m_id;
        /// <summary>
        /// The first m_count entries are the visible rows from top to bottom. onCreate appends two
        /// spares, so the list holds m_count + 2, and postSpin rotates it so index 0 is again the
        /// top row.
        /// </summary>
        public List<Image> m_slots;
        public bool m_isSpin;
        public StateSpin m_state;
        protected bool m_isQuickStop;
        /// <summary>
        /// Visible row count, captured before the spares are appended.
        /// </summary>
        protected int m_count;
        protected float m_startY;
        /// <summary>
        /// Lowest y a row may reach. Below it, moveSlot hides the row and the spin loops wrap it
        /// back to the top.
        /// </summary>
        protected float m_endY;
        /// <summary>
        /// Vertical spacing between rows, positive when the first row sits above the second.
        /// </summary>
        protected float m_betweenY;
        /// <summary>
        /// Distance one wrap lifts a row: the full cycle of m_count + 2 rows. With 3 rows spaced
        /// 100 and m_startY 0 it is 500, so a row just under -300 comes back near 200 and the five
        /// images stay 100 apart.
        /// </summary>
        protected float m_backY;
        public float m_delta;
        /// <summary>
        /// Pixels moved upward during Prespin, compared against m_preOtkat.
        /// </summary>
        protected float m_PreSpinPx;
        /// <summary>
        /// Index of the row that received the last stop symbol, which is the first result symbol.
        /// Damping and Postspin watch its y, and postSpin rotates the list to start at it.
        /// </summary>
        public int m_indexLast;
        public float m_dampingLength;  // дельта которая будет пробежана для loose
        public float m_dampingPx;  // для тормозов
        private List<int> m_reelResult;
        /// <summary>
        /// Copy of the result that Filling consumes from its end.
        /// </summary>
        private List<int> m_reelStop;
        private VELDETOSlotModel m_model;
        private Material m_materialSpriteNormal;
        private Material m_materialSpriteTint;
        private Sprite m_spriteExpanding;  // при наличии символа расширения назначается случайно и затем сохраняется до изменения модели
        /// <summary>
        /// How far Prespin lifts the reel, in pixels, before Basespin takes over.
        /// </summary>
        private float m_preOtkat = 40f;
        /// <summary>
        /// How far the top result row overshoots below m_startY during Damping before Postspin
        /// pulls it back.
        /// </summary>
        private float m_postOtkat = 60f;
        [SerializeField]
        protected LGWSlot m_slot;

        /// <summary>
        /// Start stagger in seconds, multiplied by m_id - 1.
        /// </summary>
        public float m_startDelay = 0.08f;
        /// <summary>
        /// Stop stagger in seconds, multiplied by m_id - 1 and halved on a quick stop.
        /// </summary>
        public float m_stoppingDelay = 0.30f;

        public float m_speed = 1800f;  // px/s
        /// <summary>
        /// Speed used for the current frame; each phase recomputes it.
        /// </summary>
        public float m_speedCurrent = 1800f;

        protected override void onCreate()
        {
            base.onCreate();
            // Starts the lookup at the parent, so the reel's own object is not searched.
            if (m_slot == null) m_slot = transform.parent.GetComponentInParent<LGWSlot>();
            m_materialSpriteNormal = m_slot.materialSpriteReels();
            m_materialSpriteTint = m_slot.materialSpriteTint();
            m_state = StateSpin.None;
            m_isQuickStop = false;
            m_PreSpinPx = 0;
            m_dampingPx = 0;
            m_count = m_slots.Count;
            m_startY = m_slots[0].rectTransform.localPosition.y;
            // Needs at least two images in m_slots.
            m_betweenY = m_startY - m_slots[1].rectTransform.localPosition.y;
            m_endY = m_startY - m_betweenY * m_count; // крайна нижняя координата 
            m_backY = (m_slots.Count + 2) * m_betweenY;
            Image temp = null;

            m_model = m_slot.m_modelSlot;
            VELDETOSlotSpinResult result = m_model.result();
            // A missing result or a symbol of 0 becomes -1, so spriteCreate picks a random symbol
            // for that row.
            for (int i = 0; i < m_slots.Count; i++)
            {
                temp = m_slots[i];
                int symbol = -1;
                if (result != null) {
                    symbol = result.reel(m_id)[i];
                }
                if (symbol == 0) symbol = -1;
                temp.sprite = spriteCreate(symbol);
                temp.overrideSprite = spriteCreate(symbol);
            }
            // Clones the last row twice. tempTop sits two spacings above the top row and
            // tempBottom one spacing above it. Both start hidden with random sprites and become
            // indices m_count and m_count + 1, which postSpin and spinStopAfterDelay address.
            Image tempTop = GameObject.Instantiate(temp, temp.transform.position, temp.transform.rotation, temp.transform.parent);
            tempTop.rectTransform.localPosition = new Vector2(m_slots[0].rectTransform.localPosition.x, m_slots[0].rectTransform.localPosition.y + m_betweenY * 2);
            tempTop.sprite = spriteCreate();
            tempTop.overrideSprite = spriteCreate();
            m_slots.Add(tempTop);
            tempTop.gameObject.SetActive(false);

            Image tempBottom = GameObject.Instantiate(temp, temp.transform.position, temp.transform.rotation, temp.transform.parent);
            tempBottom.rectTransform.localPosition = new Vector2(m_slots[0].rectTransform.localPosition.x, m_slots[0].rectTransform.localPosition.y + m_betweenY);
            tempBottom.sprite = spriteCreate();
            tempBottom.overrideSprite = spriteCreate();
            m_slots.Add(tempBottom);
            tempBottom.gameObject.SetActive(false);


            // These pair with the eventUnsign calls in onRetire. The stopping event is subscribed
            // per spin in onSpinStart instead.
            eventSign("/event/slot/eLinesChange", onLinesChange);
            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/spin/rResult", onSpinResult);
            eventSign("/event/slot/spin/Stop", onSpinStop);
            eventSign("/event/slot/anim/active", onAnimActive);
            eventSign("/event/slot/anim/start", onAnimStart);
            eventSign("/event/slot/anim/stop", onAnimStop);
            eventSign("/event/slot/anim/passive", onAnimPassive);
            eventSign("/event/slot/anim/bigwin", onAnimBigwin);
            eventSign("/event/slot/anim/shadow", onShowShadow);
            eventSign("/event/slot/anim/expanding", onShowExpanding);
            eventSign("/event/match3/match3/init", onMatch3InitEnd);
            eventSign("/event/slot/gamble/start", onGambleStart);
            eventSign("/event/slot/bonus/start", onBonusStart);
            eventSign("/event/slot/bonus/end", onBonusOrGambleEnd);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/eLinesChange", onLinesChange);
            eventUnsign("/event/slot/spin/Start", onSpinStart);
            eventUnsign("/event/slot/spin/rResult", onSpinResult);
            eventUnsign("/event/slot/spin/Stop", onSpinStop);
            eventUnsign("/event/slot/anim/active", onAnimActive);
            eventUnsign("/event/slot/anim/start", onAnimStart);
            eventUnsign("/event/slot/anim/stop", onAnimStop);
            eventUnsign("/event/slot/anim/passive", onAnimPassive);
            eventUnsign("/event/slot/anim/bigwin", onAnimBigwin);
            eventUnsign("/event/slot/anim/shadow", onShowShadow);
            eventUnsign("/event/slot/anim/expanding", onShowExpanding);
            eventUnsign("/event/match3/match3/init", onMatch3InitEnd);
            eventUnsign("/event/slot/gamble/start", onGambleStart);
            eventUnsign("/event/slot/bonus/start", onBonusStart);
            eventUnsign("/event/slot/bonus/end", onBonusOrGambleEnd);
            base.onRetire();
        }

        private Sprite spriteExpanding()
        {
            // The sprite is cached until onSpinStart clears it in script-spin mode or
            // onBonusOrGambleEnd replaces it. Returns null without caching when the model's
            // expanding symbol is 0.
            if (m_spriteExpanding == null)
            {
                if (m_model.symbolExpanding() == 0) return null;
                m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding());
            }
            return m_spriteExpanding;
        }

        private Sprite spriteCreate(int symbol = -1)
        {
            if (symbol == -1)
            {
                // Random.Range with ints excludes the upper bound, so index runs from 1 to
                // symbolCount() - 1 and index 0 is never picked.
                int index = Random.Range(1, m_model.reel(m_id).symbolCount());
                symbol = m_model.reel(m_id).symbol(index);
            }
            // The expanding symbol always uses the cached sprite, so all of its cells share one
            // picture.
            if (m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding()) return spriteExpanding();
            return m_slot.symbol(symbol);
        }

        private Sprite spriteCreateExpanding(int symbol = -1)
        {
            if (symbol == -1) {
                int index = Random.Range(1, m_model.reel(m_id).symbolCount());
                symbol = m_model.reel(m_id).symbol(index);
            }
            return m_slot.symbolExpanding(symbol);
        }
        private Sprite spriteCreateShadow(int symbol = -1)
        {
            if (symbol == -1)
            {
                int index = Random.Range(1, m_model.reel(m_id).symbolCount());
                symbol = m_model.reel(m_id).symbol(index);
            }
            return m_slot.symbolShadow(symbol);
        }
        /// <summary>
        /// Same choice as spriteCreate but with small sprites, used for rows while they move. The
        /// expanding symbol still gets the cached expanding sprite.
        /// </summary>
        private Sprite spriteSmallCreate(int symbol = -1)
        {
            if (symbol == -1)
            {
                int index = Random.Range(1, m_model.reel(m_id).symbolCount());
                symbol = m_model.reel(m_id).symbol(index);
            }
            if (m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding()) return spriteExpanding();
            return m_slot.symbolSmall(symbol);
        }

        /// <summary>
        /// Moves row i down by delta, or up when delta is negative. The row is shown only while its
        /// y lies between m_endY and one spacing above m_startY, which keeps the spares hidden at
        /// rest.
        /// </summary>
        protected void moveSlot(int i, float delta)
        {
            RectTransform temp = m_slots[i].rectTransform;
            temp.localPosition = new Vector3(temp.localPosition.x, temp.localPosition.y - delta);
            if (temp.localPosition.y < m_endY)
            {
                temp.gameObject.SetActive(false);
                return;
            }
            if (temp.localPosition.y > (m_startY + m_betweenY))
            {
                temp.gameObject.SetActive(false);
                return;
            }

            temp.gameObject.SetActive(true);
        }

        protected void onLinesChange(LGEvent e)
        {
            makeTintIfLinesAll();
        }

        /// <summary>
        /// Line counts 3, 9, 27, 81 and 243 each leave one more reel normal by m_id. For example,
        /// at 9 lines reels 1 and 2 stay normal, and higher reels are tinted except for their
        /// middle row. Nothing changes outside all-lines mode or above 243 lines.
        /// </summary>
        protected void makeTintIfLinesAll()
        {
            if (m_model.isLinesAll())
            {
                int lines = m_model.linesCurrent();

                if (lines <= 3)
                {
                    if (m_id == 1)
                    {
                        reelNormal();
                    }
                    else
                    {
                        tintNoCentral();
                    }
                }
                else if(lines <= 9)
                {
                    if (m_id <= 2)
                    {
                        reelNormal();
                    }
                    else
                    {
                        tintNoCentral();
                    }
               }
                else if (lines <= 27)
                {
                    if (m_id <= 3)
                    {
                        reelNormal();
                    }
                    else
                    {
                        tintNoCentral();
                    }
                }
                else if (lines <= 81)
                {
                    if (m_id <= 4)
                    {
                        reelNormal();
                    }
                    else
                    {
                        tintNoCentral();
                    }
                }
                else if (lines <= 243)
                {
                    reelNormal();
                }
            }
        }

        /// <summary>
        /// Touches only the first three rows: row index 1 gets the normal material and rows 0 and 2
        /// get the tint. Logs a warning on each call.
        /// </summary>
        protected void tintNoCentral()
        {
            Debug.LogWarning("tintNoCentral id=" + m_id.ToString());
            for (int i = 0; i < 3; i++)
            {
                m_slots[i].gameObject.SetActive(true);
                if (i == 1)
                {
                    m_slots[i].material = m_materialSpriteNormal;
                }
                else
                {
                    m_slots[i].material = m_materialSpriteTint;
                }
            }
        }

        /// <summary>
        /// Runs one step of the current phase per frame. None and Waitspin do nothing, and each
        /// phase sets the next state itself.
        /// </summary>
        private void Update()
        {
           
            if (m_state == StateSpin.None)
            {
                return;
            }

            if (m_state == StateSpin.Waitspin)
            {
                return;
            }

            if (m_state == StateSpin.Prespin)
            {
                preSpin();
                return;
            }

            if (m_state == StateSpin.Basespin)
            {
                spin();
                return;
            }

            if (m_state == StateSpin.Filling)
            {
                filling();
                return;
            }

            if (m_state == StateSpin.Damping)
            {
                damping();
                return;
            }

            if (m_state == StateSpin.Postspin)
            {
                postSpin();
                return;
            }

          
        }

        /// <summary>
        /// Moves every row up at half speed. With m_speed 1800 at 60 fps that is Round(900 / 60) =
        /// 15 px per frame, so the 40 px threshold is crossed on the third frame.
        /// </summary>
        protected void preSpin()
        {
            m_speedCurrent = m_speed/2;
            m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
            for (int i = 0; i < m_slots.Count; i++)
            {
                moveSlot(i, -m_delta);
            }
            m_PreSpinPx += m_delta;
            if (m_PreSpinPx >= m_preOtkat) m_state = StateSpin.Basespin;
        }

        /// <summary>
        /// Moves rows down at full speed, about 30 px per frame at 60 fps. A row that drops under
        /// m_endY toggles its overrideSprite between a random small sprite and null, then wraps up
        /// by m_backY. Unity shows overrideSprite when it is set, so alternate passes show the
        /// random sprite or the base sprite.
        /// </summary>
        protected void spin()
        {
            m_speedCurrent = m_speed;
            m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
            for (int i = 0; i < m_slots.Count; i++)
            {
                moveSlot(i, m_delta);
                if (m_slots[i].rectTransform.localPosition.y < m_endY)  // первый слот верх
                {
                    if (m_slots[i].overrideSprite == null) m_slots[i].overrideSprite = spriteSmallCreate(); else m_slots[i].overrideSprite = null;
                    moveSlot(i, -m_backY);
                }
            }

        }


        /// <summary>
        /// Like spin, except each wrapping row takes the next symbol from the end of m_reelStop as
        /// its overrideSprite. Rows enter at the top while the reel moves down, so the last result
        /// symbol enters first and ends lowest. When the list empties, the row just filled holds
        /// the first result symbol, and its height above m_startY becomes the damping distance.
        /// </summary>
        protected void filling()
        {
            // Empty before onSpinResult has copied a result, or once filling is done.
            if (m_reelStop.Count == 0) return;
            m_speedCurrent = m_speed;
            m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
            for (int i = 0; i < m_slots.Count; i++)
            {
                moveSlot(i, m_delta);
                if (m_slots[i].rectTransform.localPosition.y < m_endY)  // первый слот верх
                {
                    // Another row can wrap in the same frame after the list has emptied. That row
                    // is only wrapped and gets no new symbol.
                    if (m_reelStop.Count == 0)
                    {
                        LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!! filling m_reelStop.Count=" + m_reelStop.Count.ToString() + " id=" + m_id.ToString() + " slot i=" + i.ToString());
                        moveSlot(i, -m_backY);
                        continue;
                    }
                    int symbol = m_reelStop[m_reelStop.Count - 1];
                    m_reelStop.RemoveAt(m_reelStop.Count - 1);
                    m_slots[i].overrideSprite = spriteCreate(symbol);
                    moveSlot(i, -m_backY);
                    if (m_reelStop.Count == 0)
                    { 
                        m_indexLast = i;
                        m_dampingLength = m_slots[i].rectTransform.localPosition.y - m_startY;
                        m_dampingPx = 0;
                        m_state = StateSpin.Damping;
                    }


                }
            }
        }

        /// <summary>
        /// Speed falls linearly with the share of m_dampingLength still to travel, floored at a
        /// third of m_speed and at 300 px/s. With m_speed 1800, a length of 400 and 200 travelled,
        /// Round(200 / 400 * 1800) = 900. Near the end it holds at 600. Postspin starts once the
        /// top result row is m_postOtkat below m_startY.
        /// </summary>
        protected void damping()
        {
            m_speedCurrent = Mathf.Round((m_dampingLength-m_dampingPx) / m_dampingLength * m_speed);
            if (m_speedCurrent < m_speed/3) m_speedCurrent = m_speed / 3;
            if (m_speedCurrent < 300) m_speedCurrent = 300;
            m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
            m_dampingPx += m_delta;
            if (m_id == 1 || m_id == 2 || m_id == 3) {
            ff++;
            }
            for (int i = 0; i < m_slots.Count; i++)
            {
                moveSlot(i, m_delta);
                if (i == m_indexLast && m_slots[i].rectTransform.localPosition.y < (m_startY - m_postOtkat))
                {
                    m_state = StateSpin.Postspin;
                }
            }
        }
        /// <summary>
        /// Moves rows back up at 0.3 of m_speed (540 px/s for 1800) until the top result row rises
        /// above m_startY.
        /// </summary>
        protected void postSpin()
        {
            m_speedCurrent = Mathf.Round(0.3f * m_speed);
            m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
            m_dampingPx -= m_delta;
            for (int i = 0; i < m_slots.Count; i++)
            {
                moveSlot(i, -m_delta);
                if (i == m_indexLast && m_slots[i].rectTransform.localPosition.y > m_startY)
                {
                    m_state = StateSpin.None;
                }
            }

            // On settling, rotates the list so the top result row is index 0. With 5 images and
            // m_indexLast 3, the order becomes 3, 4, 0, 1, 2. It then snaps the visible rows onto
            // the exact grid, sets their base sprites from the result, parks both spares hidden at
            // their starting heights, and reports the stop with m_id.
            if (m_state== StateSpin.None)
            {
                List<Image> m_slotsNew= new List<Image>();
                for (int i = m_indexLast  ; i < m_slots.Count ; i++)
                {
                    m_slotsNew.Add(m_slots[i]);
                }
                for (int i = 0; i < m_indexLast  ; i++)
                {
                    m_slotsNew.Add(m_slots[i]);
                }
                m_slots.Clear();
                m_slots = m_slotsNew;
                for (int i = 0; i < m_count ; i++)
                {
                    m_slots[i].rectTransform.localPosition =new Vector2( m_slots[i].rectTransform.localPosition.x,  m_startY - m_betweenY * i);
                }
                List<int> symbols = m_model.result().reel(m_id);
                for (int i = 0; i < symbols.Count; i++)
                {
                    m_slots[i].sprite = spriteCreate(symbols[i]);
                }
                m_slots[m_count].rectTransform.localPosition = new Vector2(m_slots[m_count].rectTransform.localPosition.x, m_startY + m_betweenY*2);
                m_slots[m_count + 1].rectTransform.localPosition = new Vector2(m_slots[m_count + 1].rectTransform.localPosition.x, m_startY + m_betweenY);
                m_slots[m_count].gameObject.SetActive(false);
                m_slots[m_count + 1].gameObject.SetActive(false);

                eventSend("/event/slot/reel/stop", m_id);
            }
        }



        /// <summary>
        /// Waits m_id * 0.04 s, for example 0.08 s for reel 2.
        /// </summary>
        protected void onSpinStop(LGEvent e)
        {
            Invoke("spinStopAfterDelay", m_id * 0.04f);
        }

        /// <summary>
        /// Does nothing without a result. Otherwise it sets base sprites to the small versions of
        /// the result symbols, gives both spares random small sprites, and reapplies the line tint.
        /// </summary>
        protected void spinStopAfterDelay() {
            if (m_model.result() == null) return;
            List<int> symbols = m_model.result().reel(m_id);
            for (int i = 0; i < symbols.Count; i++)
            {
                m_slots[i].sprite = spriteSmallCreate(symbols[i]);
            }
            m_slots[m_count].overrideSprite = spriteSmallCreate(-1);
            m_slots[m_count].sprite = spriteSmallCreate(-1);
            m_slots[m_count + 1].overrideSprite = spriteSmallCreate(-1);
            m_slots[m_count + 1].sprite= spriteSmallCreate(-1);
            makeTintIfLinesAll();
        }

        /// <summary>
        /// Subscribes to the stopping event for this spin only, since onStopping unsubscribes
        /// itself. It also resets the first three rows to the normal material before the staggered
        /// start.
        /// </summary>
        protected void onSpinStart(LGEvent e)
        {
            eventSign("/event/slot/stopping", onStopping);
            if (m_model.isStateScriptSpin()) m_spriteExpanding = null;
            gameObject.SetActive(true);
            m_state = StateSpin.Waitspin;
            m_isQuickStop = false;
            for (int i = 0; i < 3; i++)
            {
                m_slots[i].gameObject.SetActive(true);
                m_slots[i].material = m_materialSpriteNormal;
            }
            StartCoroutine(startSpin());
        }

        /// <summary>
        /// Waits m_startDelay * (m_id - 1), which is 0.16 s for reel 3 with 0.08. For each previous
        /// result row, a row that has both sprites set drops its overrideSprite to reveal its base
        /// sprite; any other row gets the small previous symbol as its base sprite.
        /// </summary>
        protected IEnumerator startSpin()
        {
            yield return new WaitForSeconds(m_startDelay * (m_id - 1));
            for (int i = 0; i < 3; i++)
            {
                m_slots[i].gameObject.SetActive(true);
                m_slots[i].material = m_materialSpriteNormal;
            }
            if (m_model.resultPrev() != null)
            {
                List<int> symbols = m_model.resultPrev().reel(m_id);
                for (int i = 0; i < symbols.Count ; i++)
                {

                    if ((m_slots[i].sprite != null) && (m_slots[i].overrideSprite != null))
                    {
                        m_slots[i].overrideSprite = null;
                    }
                    else
                    {
                        m_slots[i].sprite = spriteSmallCreate(symbols[i]);
                    }
                }
            }
            m_state = StateSpin.Prespin;
            m_PreSpinPx = 0;
        }


        /// <summary>
        /// Keeps the result for symbol() and a separate copy for Filling to consume, so popping
        /// leaves m_reelResult intact.
        /// </summary>
        protected void onSpinResult(LGEvent e)
        {
            m_reelResult = m_model.result().reel(m_id);
            m_reelStop = new List<int>(m_reelResult) ;
        }

        /// <summary>
        /// Handles only the first stopping event per spin. e.m_data must be a bool that says
        /// whether to stop quickly.
        /// </summary>
        protected void onStopping(LGEvent e)
        {
            eventUnsign("/event/slot/stopping", onStopping);
            m_isQuickStop = (bool)e.m_data;
            StartCoroutine(startStopping());
        }

        /// <summary>
        /// With m_stoppingDelay 0.30, reel 3 enters Filling after 0.6 s, or after 0.3 s on a quick
        /// stop.
        /// </summary>
        protected IEnumerator startStopping()
        {
            float sd = m_isQuickStop ? m_stoppingDelay / 2 : m_stoppingDelay;
            yield return new WaitForSeconds(sd * (m_id - 1));
            m_state = StateSpin.Filling;
            m_PreSpinPx = 0;
        }

        /// <summary>
        /// Tints the first three rows, then makeTintIfLinesAll restores the normal material where
        /// the line count allows it.
        /// </summary>
        protected void onAnimActive(LGEvent e)
        {
            for (int i = 0; i < 3; i++)
            {
                m_slots[i].material = m_materialSpriteTint;
            }
            makeTintIfLinesAll();
        }

        /// <summary>
        /// The event data is a window number. windowToPair gives the reel x and the 1-based row y,
        /// and the matching row is hidden while its animation plays; onAnimStop shows it again.
        /// </summary>
        protected void onAnimStart(LGEvent e)
        {
            int window = (int)e.m_data;
            VELDETOSlotSymbolCoord r = m_model.windowToPair(window);
            if (r.x == m_id) m_slots[r.y - 1].gameObject.SetActive(false);

        }

        protected void onAnimStop(LGEvent e)
        {
            int window = (int)e.m_data;
            VELDETOSlotSymbolCoord r = m_model.windowToPair(window);
            if (r.x == m_id) m_slots[r.y - 1].gameObject.SetActive(true);

        }

        /// <summary>
        /// Cells that hold the given symbol get its expanding sprite. Other cells get a shadow
        /// sprite when the slot provides one; otherwise they only switch to the tint material and
        /// keep their sprites.
        /// </summary>
        protected void onShowShadow(LGEvent e)
        {
            int symbol = (int)e.m_data;
            List<int> symbols = m_model.result().reel(m_id);
            for (int i = 0; i < symbols.Count; i++)
            {
                if (m_slots[i].sprite != null ) LGES.LogWarning("onShowShadow reel="+m_id.ToString() + " i" + i.ToString() + " " + m_slots[i].sprite.name);
                m_slots[i].gameObject.SetActive(true);
                if (symbols[i] == symbol)
                {
                    m_slots[i].material = m_materialSpriteNormal;
                    m_slots[i].sprite = spriteCreateExpanding(symbols[i]);
                    m_slots[i].overrideSprite = spriteCreateExpanding(symbols[i]);
                }
                else
                {
                    Sprite temp= spriteCreateShadow(symbols[i]);
                    if (temp != null)
                    {
                        m_slots[i].material = m_materialSpriteNormal;
                        m_slots[i].sprite = temp;
                        m_slots[i].overrideSprite = temp;
                    }
                    else
                    {
                        m_slots[i].material = m_materialSpriteTint;
                    }
                }
            }
        }

        protected void onShowExpanding(LGEvent e)
        {
            int reel = (int)e.m_data;
            if (reel != m_id) return;
            StartCoroutine(showExpandingCoroutine());
        }

        /// <summary>
        /// Reads the result before the first wait, then waits 0.1 s. After that it turns each row
        /// not holding the expanding symbol into that symbol, 0.3 s apart with a sound for each.
        /// With one of three rows already expanding, the other two change at 0.4 s and 0.7 s.
        /// </summary>
        protected IEnumerator showExpandingCoroutine()
        {
            List<int> reelResult = m_model.result().reel(m_id);
            yield return new WaitForSeconds(0.1f);
            for (int i=0; i< reelResult.Count;i++)
            {
                if (reelResult[i] != m_model.symbolExpanding())
                {
                    yield return new WaitForSeconds(0.3f);
                    addToExpanding(i);
                    
                }
               
            }

        }

        /// <summary>
        /// Creates a fresh expanding sprite rather than using the cached one.
        /// </summary>
        protected void addToExpanding(int i)
        {
            m_slots[i].gameObject.SetActive(true);
            m_slots[i].material = m_materialSpriteNormal;
            m_slots[i].sprite = spriteCreateExpanding(m_model.symbolExpanding());
            m_slots[i].overrideSprite = spriteCreateExpanding(m_model.symbolExpanding());
            m_slot.m_sounds.playExpanding();
        }

        protected void onAnimPassive(LGEvent e)
        {
            for (int i = 0; i < 3; i++)
            {
                m_slots[i].gameObject.SetActive(true);
            }
            makeTintIfLinesAll();
        }

        /// <summary>
        /// Shows all m_count rows, not only the first three.
        /// </summary>
        protected void onAnimBigwin(LGEvent e)
        {
            for (int i = 0; i < m_count; i++)
            {
                m_slots[i].gameObject.SetActive(true);
            }
            makeTintIfLinesAll();
        }

        /// <summary>
        /// Restores the first three rows to visible and normal. Used as a reset for bonus, gamble
        /// and match-3 start, and by the line tint.
        /// </summary>
        protected void reelNormal()
        {
            for(int i = 0; i < 3; i++)
            {
                m_slots[i].gameObject.SetActive(true);
                m_slots[i].material = m_materialSpriteNormal;
            }
        }

        protected void onBonusStart(LGEvent e)
        {
            reelNormal();
        }
        protected void onGambleStart(LGEvent e)
        {
            reelNormal();
        }

        protected void onMatch3InitEnd(LGEvent e)
        {
            reelNormal();
        }

        protected void onBonusOrGambleEnd(LGEvent e)
        {
            
            // After an expanding bonus, the cached picture is refreshed for the chosen expanding
            // symbol. The event data must be an VELDETOSlotBonusOrGambleResult.
            if ((e.m_data as VELDETOSlotBonusOrGambleResult).id() == VELDETOSlotModel.BONUS_TYPE_EXPANDING && m_model.symbolExpanding() > 0) m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding());

        }


        /// <summary>
        /// id is a 1-based row into the result that onSpinResult stored.
        /// </summary>
        public int symbol(int id)
        {
            return m_reelResult[id - 1];
        }
        public long ff = 1;

        /// <summary>
        /// Phases in the order of one spin: Waitspin during the start delay, Prespin lift,
        /// Basespin, Filling with result symbols, Damping slowdown and overshoot, Postspin return,
        /// then None.
        /// </summary>
        public enum StateSpin
        {
            None = 0,
            Waitspin = 1,
            Prespin = 2,
            Basespin = 3,
            Filling = 4,
            Damping = 5,
            Postspin = 6
        };
    }
}
