/*
 * Drives a horizontal multiplier bar for match3 combinations, made of a start piece, a scaled bar,
 * an end marker and badges indexed by whole multiplier. On creation it hides everything, records
 * the bar width and the marker's x, and subscribes to the combination-start, progress-end and
 * chest-title events. Each combination start passes the combination's float multiplier to animTo,
 * which clamps it, shows the parts, scales the bar, moves the marker and pops the badge for a
 * whole multiplier. The progress-end and chest-title events hide the whole bar.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Match3
{
    //--------------------------------------------------------------
    // View for progress bar
    //--------------------------------------------------------------
    public class EVRONIAMatch3Progress : EVRONIAObject, ILGVMatch3Progress
    {
        #region Properties
        [SerializeField] protected Image m_starter, m_scaler, m_up;
        [SerializeField] protected EVRONIAObject[] m_multies;
        /// <summary>
        /// Bar width captured at creation; the marker moves this far for each multiplier step.
        /// </summary>
        private float m_width;
        /// <summary>
        /// The marker's starting x, which is the origin for the offset computed in animTo.
        /// </summary>
        private float m_upPosX;
        /// <summary>
        /// Last multiplier given to animTo after clamping; showProgress reads it to pick a badge.
        /// </summary>
        private float m_multi;
        #endregion

        #region Methods
        protected override void onCreate()
        {
            base.onCreate();

            hideProgress();

            m_width = m_scaler.rectTransform.rect.width;
            m_upPosX = m_up.rectTransform.anchoredPosition.x;

            LGES.Log("EVRONIAMatch3Progress m_upPosX=" + m_upPosX + " uniqueName=" + uniqueName(), true);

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
            m_starter.gameObject.SetActive(false);
            m_scaler.gameObject.SetActive(false);
            m_up.gameObject.SetActive(false);

            for (var i = 0; i < m_multies.Length; i++)
                if (m_multies[i] != null)
                    m_multies[i].gameObject.SetActive(false);
        }

        public void showProgress()
        {
            m_starter.gameObject.SetActive(true);
            m_scaler.gameObject.SetActive(true);
            m_up.gameObject.SetActive(true);

            for (var i = 0; i < m_multies.Length; i++)
                if (m_multies[i] != null)
                    m_multies[i].gameObject.SetActive(false);
            
            // Flooring maps 2.5 to badge 2 and -1 to no badge; indexes outside the array show
            // nothing.
            int idx = Mathf.FloorToInt(m_multi);
            
            if (idx < 0)
				return;

			if (idx >= m_multies.Length)
				return;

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
        /// Accepts -1 as a special value, and otherwise 1 to 5. Other values below 1 hide the bar,
        /// and values above 5 are clamped to 5.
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

            // For -1, this starts a tween on the bar, hides the marker and registers
            // onProgressScaleEnd so the whole bar hides when the tween ends.
            if (m_multi == -1)
            {
                m_scaler.GetComponent<EVRONIAObject>().scaleTo(0.2f, 1f, 0.3f, 0f, EVRONIATweenBase.Method.EaseInOut);
                m_up.gameObject.SetActive(false);
                m_scaler.GetComponent<EVRONIAObject>().onScaleEnd = onProgressScaleEnd;
            }
            else if (m_multi == 1)
            {
                // Multiplier 1 leaves only the start piece and badge 1 visible.
                m_scaler.gameObject.SetActive(false);
                m_up.gameObject.SetActive(false);
            }
            else
            {
                // scaleTo gets the multiplier minus 1, and the marker moves one bar width per step
                // above 2. For example, 3.5 gives 2.5 and a marker x of m_upPosX + 1.5 × m_width.
                m_scaler.GetComponent<EVRONIAObject>().scaleTo(m_multi - 1f, 1f);
                m_up.rectTransform.anchoredPosition = new Vector2(m_upPosX + m_width * (m_multi - 2), 0);
            }

            // The badge pop runs only for whole multipliers from 1 up that have an array slot. A
            // value of 2.5 shows badge 2 through showProgress but does not animate it, and -1
            // stops here.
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

        /// <summary>
        /// Runs when the -1 bar tween finishes.
        /// </summary>
        protected void onProgressScaleEnd(MonoBehaviour ob)
        {
            hideProgress();
        }

        /// <summary>
        /// Final badge size. The cast expects the sender to be an EVRONIAObject.
        /// </summary>
        protected void onObScaleEnd(MonoBehaviour ob)
        {
            (ob as EVRONIAObject).scaleTo(0.6f, 0.6f, 0.1f, 0f, EVRONIATweenBase.Method.EaseInOut);
        }
        #endregion
    }
}
