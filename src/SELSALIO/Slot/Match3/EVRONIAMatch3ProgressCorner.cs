/*
 * A corner variant of the multiplier progress view that reacts to the same combination-start,
 * progress-end and chest-title events. It has only a fill image and badges. animTo clamps the
 * combination multiplier, shows the badge for its floored value and widens the fill by moving its
 * right anchor, then pops the badge for a whole multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Match3
{
    //--------------------------------------------------------------
    // View for corner progress bar
    //--------------------------------------------------------------
    public class EVRONIAMatch3ProgressCorner : EVRONIAObject, ILGVMatch3Progress
    {
        #region Properties
        [SerializeField] protected Image m_scaler;
        [SerializeField] protected EVRONIAObject[] m_multies;
        /// <summary>
        /// Last clamped multiplier from animTo, which showProgress reads to pick a badge.
        /// </summary>
        private float m_multi;
        #endregion

        #region Methods
        protected override void onCreate()
        {
            base.onCreate();

            hideProgress();

            eventSign("/event/match3/eAnimCombStart", onAnimCombStart);
            eventSign("/event/match3/eAnimProgressMultiEnd", onAnimProgressMultiEnd);
            eventSign("/event/match3/eAnimChestTitle", onAnimChestTitle);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/match3/eAnimCombStart", onAnimCombStart);
            eventUnsign("/event/match3/eAnimProgressMultiEnd", onAnimProgressMultiEnd);
            eventUnsign("/event/match3/eAnimChestTitle", onAnimChestTitle);

            base.onRetire();
        }

		public void hideProgress()
		{
			m_scaler.gameObject.SetActive(false);
			
			for (var i = 0; i < m_multies.Length; i++)
				if (m_multies[i] != null)
					m_multies[i].gameObject.SetActive(false);
		}
		
		public void showProgress()
		{			
			for (var i = 0; i < m_multies.Length; i++)
				if (m_multies[i] != null)
					m_multies[i].gameObject.SetActive(false);
			
			int idx = Mathf.FloorToInt(m_multi);
			
			// An out-of-range index also hides the fill, so -1 leaves every part hidden.
			if (idx < 0 || idx >= m_multies.Length)
			{
                m_scaler.gameObject.SetActive(false);
                return;
            }

            m_scaler.gameObject.SetActive(true);

            var ob = m_multies[idx];
			
			if (ob != null)
				ob.gameObject.SetActive(true);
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
		
		/// <summary>
		/// Values below 1 other than -1 hide everything, and values above 5 become 5.
		/// </summary>
		public void animTo(float multi)
		{
			m_multi = multi;
			
			if (m_multi < 1f && m_multi != -1)
			{
				hideProgress();
				return;
			}
			
			if (m_multi > 5)
				m_multi = 5;

			showProgress();
			
			// -1 and 1 both keep the fill hidden; here -1 runs no tween.
			if (m_multi == -1)
				m_scaler.gameObject.SetActive(false);
			else if (m_multi == 1)
				m_scaler.gameObject.SetActive(false);
			else
			{
				m_scaler.gameObject.SetActive(true);
        	    // The right anchor grows by a quarter of the parent for each step above 1,
        	    // reaching full width at 5. For example, 3 gives 0.5 and 2.5 gives 0.375.
        	    m_scaler.rectTransform.anchorMax = new Vector2(0.25f*(m_multi-1), 1);
			}
            
            // Only whole multipliers of 1 or more that have a badge slot get the pop animation.
            int idx = (int)m_multi;
            
            if (idx < 1)
				return;
            
            if (idx != m_multi)
                return;
            
			if (idx >= m_multies.Length)
				return;

			var ob = m_multies[idx];
			
			if (ob != null)
			{
				// Snaps the badge small, tweens it to full size, and then onObScaleEnd settles it
				// at 0.6.
				ob.scaleTo(0.2f, 0.2f);
                ob.scaleTo(1f, 1f, 0.25f, 0f, EVRONIATweenBase.Method.EaseInOut);
				ob.onScaleEnd = onObScaleEnd;
			}
		}
		
		protected void onObScaleEnd(MonoBehaviour ob)
		{
            (ob as EVRONIAObject).scaleTo(0.6f, 0.6f, 0.1f, 0f, EVRONIATweenBase.Method.EaseInOut);
		}
        #endregion
    }
}
