/*
 * A rating bar whose fill width follows LGAMatch3.ratingMax measured against 60% of ratingLimit.
 * Script init sets the fill without animation. Each server-finish-end event sets it with
 * animation, but the sound, the bounce and the m_backActive highlight play only when the clamped
 * rating grew by more than 0.5 since the last call. The highlight is switched off again in the
 * onScaleEnd handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;


namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3ProgressBet : EVRONIAObject
    {

        [SerializeField] protected GameObject m_back;
        [SerializeField] protected GameObject m_backActive;
        
        [SerializeField] protected Image m_scaler;
        
        protected LGWMatch3 m_match3;
        protected LGAMatch3 m_lgaMatch3;
        protected VELDETOMatch3Model m_model;
        
        protected EVRONIAObject m_scalerObj;

        /// <summary>
        /// Last clamped rating; a new value must exceed it by more than 0.5 to animate.
        /// </summary>
        protected double m_rating;
        

        protected override void onCreate () {
            base.onCreate();
            
            // m_context must be an LGWMatch3, or the next line throws.
            m_match3 = m_context as LGWMatch3;
            m_lgaMatch3 = m_match3.lgaMatch3();
            m_model = m_match3.model();
            
            m_scalerObj = m_scaler.GetComponent<EVRONIAObject>();
            
            eventSign("/event/m3/server/finish/end", onServerFinishEnd);
            
            eventSign("/event/m3/script/init", onScriptInit);
        }
        
        void OnDestroy()
        {
            eventUnsign("/event/m3/server/finish/end", onServerFinishEnd);
            eventUnsign("/event/m3/script/init", onScriptInit);
        }
        
        
	    protected void onServerFinishEnd(LGEvent e)
        {
            scaleTo(m_lgaMatch3.ratingMax());
        }
        
        protected void onScriptInit(LGEvent e)
        {
            scaleTo(m_lgaMatch3.ratingMax(), false);
        }
        
        public void scaleTo(double rating, bool anim = true)
        {
            // Example: ratingLimit 100 caps at 60, so rating 30 fills half the width, and 90
            // clamps to 60 and fills all of it.
            double rl = m_lgaMatch3.ratingLimit() * 0.6f;
            if (rating > rl) rating = rl;
            
            float scale = (float)(rating / rl);
            
            m_scaler.rectTransform.anchorMax = new Vector2(scale, 1);
            
            
            // Compared after clamping, so gains above the cap play no sound and no bounce.
            if (anim && rating - m_rating > 0.5 && m_scalerObj != null)
            {
                m_match3.m_sounds.playRatingPlus();
                
                m_scalerObj.scaleTo(0.95f, 1);
                m_scalerObj.scaleTo(1, 1, 0.5f, 0, EVRONIATweenBase.Method.BounceOut);
                m_scalerObj.onScaleEnd = onObScaleEnd;
                m_backActive.SetActive(true);
            }
            
            m_rating = rating;
            
        }
        
        protected void onObScaleEnd(MonoBehaviour ob)
        {
            m_backActive.SetActive(false);
        }
        
    }
}
