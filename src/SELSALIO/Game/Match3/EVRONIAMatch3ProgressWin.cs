/*
 * Tracks winnings as a text counter and a cursor that rises along the win bar. Each
 * combination-start event adds the combination score times the price to m_points, capped at the
 * model's win, and refreshes the text. It fires "/event/m3/eAnimGamewin" when the total first
 * crosses the win threshold: pointWin times price, doubled when the super game is supported.
 * cursorAndBackSet then raises the cursor in proportion and, at the single threshold, turns on the
 * animation objects and whitens the grey backgrounds. Title-show-end resets the display, and
 * start-end resets it unless the total reached twice the threshold.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;


namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3ProgressWin : EVRONIAObject
    {

        [SerializeField] protected Text m_txtPoints;
        
        [HeaderAttribute("пикселей до порога выигрыша")]
        [TooltipAttribute("как правило - это половина от высоты префаба progress_win в локальных пикселях")]
        [SerializeField] protected float m_zero = 350;
        
        [SerializeField] protected RectTransform m_cursor;
        [SerializeField] protected Image m_cursorBack;
        
        /// <summary>
        /// Cursor anchors as placed in the prefab; every offset is added to these, and reset
        /// restores them.
        /// </summary>
        protected Vector2 m_cursorAnchorMin;
        protected Vector2 m_cursorAnchorMax;
        
        [SerializeField] protected GameObject m_animCursor;
        [SerializeField] protected GameObject m_animBack;
        
        [SerializeField] protected Image m_back;
        [SerializeField] protected Image m_backSteps;
        
        protected LGWMatch3 m_match3;
        protected VELDETOMatch3Model m_model;
        protected LGAMatch3 m_lgaMatch3;
        
        /// <summary>
        /// Running total that moves the cursor; turn end and total clear show the model's win in
        /// the text without copying it here.
        /// </summary>
        protected float m_points;
        protected int m_pointwin;
        

        protected override void onCreate () {
            base.onCreate();
            
            m_cursorAnchorMin = m_cursor.anchorMin;
            m_cursorAnchorMax = m_cursor.anchorMax;
            
            m_match3 = m_context as LGWMatch3;
            m_model = m_match3.model();
            m_lgaMatch3 = m_match3.lgaMatch3();
            
            m_points = 0;
            // The threshold base is read once here, so later changes to the model's pointWin are
            // not seen.
            m_pointwin = m_model.pointWin();
            
            m_animCursor.SetActive(false);
            m_animBack.SetActive(false);
            
            // Grey backgrounds mark a total still below the threshold; cursorAndBackSet turns them
            // white.
            if (m_back != null) m_back.color = new Color(0.7f,0.7f,0.7f);
            if (m_backSteps != null) m_backSteps.color = new Color(0.7f,0.7f,0.7f);
            
            m_txtPoints.text = points(m_model.win());
            
            
            m_cursor.anchorMin = m_cursorAnchorMin;
            m_cursor.anchorMax = m_cursorAnchorMax;
            
            if (m_cursorBack != null) m_cursorBack.color = new Color(0.75f,0.75f,0.75f);
            
            eventSign("/event/m3/eAnimCombStart", onAnimCombStart);
            
            eventSign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
            eventSign("/event/m3/eTitleShowEnd", onTitleShowEnd);
            eventSign("/event/m3/start/End", onStartEnd);
            
            eventSign("/event/m3/eAnimTotalClear", onAnimTotalClear);
            
        }
        
        protected override void onRetire() {
            
            eventUnsign("/event/m3/eAnimCombStart", onAnimCombStart);
            
            eventUnsign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
            eventUnsign("/event/m3/eTitleShowEnd", onTitleShowEnd);
            eventUnsign("/event/m3/start/End", onStartEnd);
            
            eventUnsign("/event/m3/eAnimTotalClear", onAnimTotalClear);
            
            base.onRetire();
        }
        
        public void reset()
        {
            m_animCursor.SetActive(false);
            m_animBack.SetActive(false);
            
            if (m_back != null) m_back.color = new Color(0.7f,0.7f,0.7f);
            if (m_backSteps != null) m_backSteps.color = new Color(0.7f,0.7f,0.7f);
            
            m_txtPoints.text = "";
            m_points = 0;
            
            m_cursor.anchorMin = m_cursorAnchorMin;
            m_cursor.anchorMax = m_cursorAnchorMax;
        }

      

        public string points(object pnt, bool showNull= false)
        {
            // The "#,#" format prints nothing for zero, so showNull returns "0" instead; no caller
            // in this file passes it, so a zero total shows an empty text. Other values get group
            // separators, such as 1,234,567 under a comma culture.
            if (showNull && pnt.ToString() == "0") return "0";
            return String.Format("{0:#,#}", pnt);
        }
        
        public void pointsSet()
        {
            // Copies the model's win into the running total and moves the cursor to match.
            m_points = m_model.win();
            m_txtPoints.text = points(m_points);
            
            cursorAndBackSet();
        }

        protected void onAnimCombStart(LGEvent e)
        {
            VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;   
            float plus = comb.score() * m_model.price();
            
            float before = m_points;
            m_points += plus;
            
            // Capped so the animated total never shows more than the model has recorded.
            if (m_points > m_model.win()) m_points = m_model.win();
            
            m_txtPoints.text = points(m_points);
        
            
            if (m_lgaMatch3.isSupportSuperGame())
            {
                // Fires only on the crossing call: with pointWin 100 and price 2 the threshold
                // here is 400, so going from 350 to 420 fires and 420 to 500 does not.
                if (m_points >= m_pointwin * m_model.price() * 2 && before < m_pointwin * m_model.price() * 2)
                {
                    eventSend("/event/m3/eAnimGamewin", null);
                }
            }
            else
            {
                if (m_points >= m_pointwin * m_model.price() && before < m_pointwin * m_model.price())
                {
                    eventSend("/event/m3/eAnimGamewin", null);
                }
            }
                
                
            cursorAndBackSet();    
            
        }
        
        protected void cursorAndBackSet()
        {
            
            // The cursor offset is half the total-to-threshold ratio, capped at 3 for one-step
            // games, 2.41 with the super game, else 2. For example, 300 points against a threshold
            // of 200 give 1.5 and raise both anchors by 0.75.
            float scaleToChange = m_points / (float)(m_pointwin * m_model.price());
            if (m_lgaMatch3.isOneStep())
            {
                if (scaleToChange > 3) scaleToChange = 3;
            }
            else
            {
                if (m_lgaMatch3.isSupportSuperGame())
                {
                    if (scaleToChange > 2.41f) scaleToChange = 2.41f;
                }
                else
                {
                    if (scaleToChange > 2) scaleToChange = 2;
                }
            }
            
            
            m_cursor.anchorMin = new Vector2(m_cursorAnchorMin.x, m_cursorAnchorMin.y + scaleToChange/2);
            m_cursor.anchorMax = new Vector2(m_cursorAnchorMax.x, m_cursorAnchorMax.y + scaleToChange/2);
            
            // Uses the single threshold even with the super game, so the highlights come on at
            // half the total that fires the win event.
            if (m_points >= m_pointwin * m_model.price())
            {
                m_animCursor.SetActive(true);
                m_animBack.SetActive(true);
                if (m_back != null && m_back.color.r < 0.99f) m_back.color = new Color(1,1,1);
                if (m_backSteps != null && m_backSteps.color.r < 0.99f) m_backSteps.color = new Color(1,1,1);
                if (m_cursorBack != null && m_cursorBack.color.r < 0.99f) m_cursorBack.color = new Color(1,1,1);
            }
        }
        
        protected void onAnimTotalClear(LGEvent e)
        {
            // m_data must hold a boxed int; the added points are not capped at the model's win
            // here.
            float plus = (int)e.m_data * m_model.price();
            m_points += plus;
            
            m_txtPoints.text = points(m_model.win());

            cursorAndBackSet();  
        }
        
        protected void onAnimTurnEnd(LGEvent e)
        {
            m_txtPoints.text = points(m_model.win());
        }
        
        protected void onTitleShowEnd(LGEvent e)
        {
            reset();
        }
        
        protected void onStartEnd(LGEvent e)
        {
            // Keeps the display when the total reached twice the threshold, such as after a
            // super-game win; lower totals are cleared.
            if (m_points < 2 * m_pointwin * m_model.price())
            {
                reset();
            }
        }
        
    }
}
