/*
 * Shows the combination multiplier as a bar made of a starter image, a stretching scaler and a
 * marker, plus one badge from m_multies. A combination-start event passes the combination's
 * multiplier to animTo, while progress-multi-end and chest-title events hide everything. animTo
 * stores the value in m_multi, caps it at 5 and calls showProgress, which reads m_multi to pick
 * the badge; animTo then resizes the scaler and moves the marker. The value -1 takes its own path:
 * the scaler is tweened, and the bar hides through the onScaleEnd handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;


namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3Progress : EVRONIAObject, ILGVMatch3Progress
    {

        [SerializeField] protected Image m_starter;
        
        [SerializeField] protected Image m_scaler;
        
        [SerializeField] protected Image m_up;
        
        [SerializeField] protected EVRONIAObject[] m_multies;
        
        
        /// <summary>
        /// Scaler width and marker x are taken once at creation; animTo places the marker from
        /// these base values, so repeated calls do not drift.
        /// </summary>
        private float m_width;
        private float m_upPosX;
        
        /// <summary>
        /// Last multiplier given to animTo after the cap at 5; showProgress uses it to choose the
        /// badge.
        /// </summary>
        private float m_multi;

        protected override void onCreate () {
            base.onCreate();
            
            hideProgress();
            
            m_width = m_scaler.rectTransform.rect.width;
            m_upPosX = m_up.rectTransform.anchoredPosition.x;
            
            eventSign("/event/m3/eAnimCombStart", onAnimCombStart);
            eventSign("/event/m3/eAnimProgressMultiEnd", onAnimProgressMultiEnd);
            eventSign("/event/m3/eAnimChestTitle", onAnimChestTitle);
            
        }

        protected override void onRetire() {
            // Unsigns the same three handlers signed in onCreate; keep both lists in step when
            // adding an event.
            eventUnsign("/event/m3/eAnimCombStart", onAnimCombStart);
            eventUnsign("/event/m3/eAnimProgressMultiEnd", onAnimProgressMultiEnd);
            eventUnsign("/event/m3/eAnimChestTitle", onAnimChestTitle);
            base.onRetire();
        }

        public void hideProgress()
        {
            m_starter.gameObject.SetActive(false);
            m_scaler.gameObject.SetActive(false);
            m_up.gameObject.SetActive(false);
            
            for (int i=0; i<m_multies.Length; i++)
            {
                if (m_multies[i] != null) m_multies[i].gameObject.SetActive(false);
            }
        }
        
        public void showProgress()
        {
            m_starter.gameObject.SetActive(true);
            m_scaler.gameObject.SetActive(true);
            m_up.gameObject.SetActive(true);
            
            for (int i=0; i<m_multies.Length; i++)
            {
                if (m_multies[i] != null) m_multies[i].gameObject.SetActive(false);
            }
            
            // Flooring picks the badge, so 2.5 shows m_multies[2] and -1 shows none.
            int multor = Mathf.FloorToInt(m_multi);
            if (multor < 0) return;
            
            // With the cap at 5, m_multies needs six entries for multiplier 5 to have a badge.
            if (multor >= m_multies.Length) return;
            EVRONIAObject ob = m_multies[multor];
            if (ob != null) ob.gameObject.SetActive(true);
             
        }
        
        
        protected void onAnimChestTitle(LGEvent e)
        {
            hideProgress();
        }
        
        protected void onAnimCombStart(LGEvent e)
        {
	    	VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;
	    	animTo(comb.multiAsFloat());    
	    }
	    
	    protected void onAnimProgressMulti(LGEvent e)
        {
            int multi = (int)e.m_data;
            animTo(multi);
        }
        
        protected void onAnimProgressMultiEnd(LGEvent e)
        {
            hideProgress();
        }
        
        
        public void animTo(float multi)
        {
            m_multi = multi;
            
            // Everything under 1 hides the bar except -1, so 0.5 hides while 1 and -1 go on.
            if ( m_multi < 1 && m_multi != -1) {
                hideProgress();
                return;
            }
            
            if (m_multi > 5 ){
                m_multi = 5;
            }
            
            // showProgress turns all three bar parts on; the branches below then switch off what
            // each case does not use.
            showProgress();
            
            if ( m_multi == -1)
            {
                // For -1 the scaler is tweened without the marker, and onProgressScaleEnd, set as
                // its onScaleEnd handler, hides the whole progress.
                m_scaler.GetComponent<EVRONIAObject>().scaleTo(0.2f, 1, 0.3f, 0, EVRONIATweenBase.Method.EaseInOut);
                m_up.gameObject.SetActive(false);
                m_scaler.GetComponent<EVRONIAObject>().onScaleEnd = onProgressScaleEnd;
            }
            else if ( m_multi == 1)
            {
                m_scaler.gameObject.SetActive(false);
                m_up.gameObject.SetActive(false);
                
            }
            else
            {
                // The scaler stretches by the capped m_multi - 1, and the marker moves one bar width per step
                // above 2. For example, multi 3 gives scale 2 and the marker at m_upPosX +
                // m_width.
                m_scaler.GetComponent<EVRONIAObject>().scaleTo(m_multi-1, 1);
                m_up.rectTransform.anchoredPosition = new Vector2(m_upPosX + m_width * (m_multi - 2), 0);
            }
            
            // Only whole multipliers pop a badge: 3 animates m_multies[3], 2.5 stops at the next
            // check, and -1 stops here.
            int multor = (int)m_multi;
            if (multor < 1) return;
            
            if (multor != m_multi) return;
            
            if (multor >= m_multies.Length) return;
            
            EVRONIAObject ob = m_multies[multor];
            if (ob != null)
            {
                // The badge is set to 0.2, eased back to full size, and onObScaleEnd then eases it
                // down to 0.6.
                ob.scaleTo(0.2f, 0.2f);
                ob.scaleTo(1, 1, 0.25f, 0, EVRONIATweenBase.Method.EaseInOut);
                ob.onScaleEnd = onObScaleEnd;
            }
            
        }   
        
        protected void onProgressScaleEnd(MonoBehaviour ob)
        {
            hideProgress();
        }
        protected void onObScaleEnd(MonoBehaviour ob)
        {
            (ob as EVRONIAObject).scaleTo(0.6f, 0.6f, 0.1f, 0, EVRONIATweenBase.Method.EaseInOut);
        }
        
    }
}
