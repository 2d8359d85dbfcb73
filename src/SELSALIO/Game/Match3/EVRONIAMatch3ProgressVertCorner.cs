/*
 * A vertical corner version of the multiplier display: one scaler image whose anchorMax.y rises
 * with the multiplier, and one badge from m_multies chosen by the floored value. Combination-start
 * events pass the combination's multiplier to animTo, and progress-multi-end and chest-title
 * events hide the display. animTo caps the value at 5 and calls showProgress to pick the badge. It
 * then sets the scaler height and pops the badge for whole values. The value -1 leaves the scaler
 * hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;


namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3ProgressVertCorner : EVRONIAObject, ILGVMatch3Progress
    {

        [SerializeField] protected Image m_scaler;
        [SerializeField] protected EVRONIAObject[] m_multies;
        /// <summary>
        /// Capped multiplier from the last animTo call, read by showProgress.
        /// </summary>
        private float m_multi;

        protected override void onCreate () {
            base.onCreate();
            hideProgress();
            eventSign("/event/m3/eAnimCombStart", onAnimCombStart);
            eventSign("/event/m3/eAnimProgressMultiEnd", onAnimProgressMultiEnd);
            eventSign("/event/m3/eAnimChestTitle", onAnimChestTitle);
        }

        protected override void onRetire() {
            // Mirrors the three subscriptions made in onCreate.
            eventUnsign("/event/m3/eAnimCombStart", onAnimCombStart);
            eventUnsign("/event/m3/eAnimProgressMultiEnd", onAnimProgressMultiEnd);
            eventUnsign("/event/m3/eAnimChestTitle", onAnimChestTitle);
            base.onRetire();
        }

        public void hideProgress()
        {
            m_scaler.gameObject.SetActive(false);
            for (int i=0; i<m_multies.Length; i++) if (m_multies[i] != null) m_multies[i].gameObject.SetActive(false);
        }
        
        public void showProgress()
        {
            for (int i=0; i<m_multies.Length; i++) if (m_multies[i] != null) m_multies[i].gameObject.SetActive(false);
            
            // An index outside m_multies also hides the scaler: -1 floors to -1, and 5 with a
            // five-entry array gives 5, both out of range.
            int multor = Mathf.FloorToInt(m_multi);
            if (multor < 0 || multor >= m_multies.Length) {
                m_scaler.gameObject.SetActive(false);
                return;
            }
            
            m_scaler.gameObject.SetActive(true);
            EVRONIAObject ob = m_multies[multor];
            if (ob != null) ob.gameObject.SetActive(true);
        }
        
        protected void onAnimChestTitle(LGEvent e){ hideProgress(); }
        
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
        
        protected void onAnimProgressMultiEnd(LGEvent e){ hideProgress(); }
        

        public void animTo(float multi)
        {
            m_multi = multi;
            
            // Values under 1 other than -1 hide everything; -1 goes on but ends with no badge and
            // no scaler shown.
            if ( m_multi < 1 && m_multi != -1) {
                hideProgress();
                return;
            }
            
            if (m_multi > 5 ) m_multi = 5;
            
            showProgress();
            
            if ( m_multi == -1)
            {
                m_scaler.gameObject.SetActive(false);
            }
            else if ( m_multi == 1)
            {
                m_scaler.gameObject.SetActive(false);
            }
            else
            {
                // Turned on again here even when showProgress hid it for an index beyond the badge
                // array.
                m_scaler.gameObject.SetActive(true);
                // Height grows a quarter per step above 1: 2 gives 0.25, 4 gives 0.75, and the cap
                // of 5 gives the full 1.
                m_scaler.rectTransform.anchorMax = new Vector2(1, 0.25f * (m_multi-1));
            }
            
            int multor = (int)m_multi;
            // Only whole multipliers pop their badge; 3.5 returns at the next check.
            if (multor < 1) return;
            if (multor != m_multi) return;
            if (multor >= m_multies.Length)  return;
            
            EVRONIAObject ob = m_multies[multor];
            if (ob != null)
            {
                // The badge is set to 0.2, eased back to 1, and onObScaleEnd then eases it to 0.6.
                ob.scaleTo(0.2f, 0.2f);
                ob.scaleTo(1, 1, 0.25f, 0, EVRONIATweenBase.Method.EaseInOut);
                ob.onScaleEnd = onObScaleEnd;
            }
            
        }   
        
        /// <summary>
        /// Settles the popped badge at 0.6; the sender is assumed to be an EVRONIAObject.
        /// </summary>
        protected void onObScaleEnd(MonoBehaviour ob)
        {
            (ob as EVRONIAObject).scaleTo(0.6f, 0.6f, 0.1f, 0, EVRONIATweenBase.Method.EaseInOut);
        }
        
    }
}
