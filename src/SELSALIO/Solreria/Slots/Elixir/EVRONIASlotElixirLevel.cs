/*
 * Shows the player's level number and a discrete progress of colors done out of total colors for
 * the color bonus. The level comes from the level set event and the progress from each accumulator
 * show event. Both are stored, then passed on to the text and the progress widget.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Game.Slots;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots.Elixir {
    public class EVRONIASlotElixirLevel : EVRONIAObject {
        //----- DECLARE -----//
        [SerializeField] protected EVRONIASlotDiscreteProgress m_progress;
        [SerializeField] protected Text m_txtLevel;

        private int m_level;
        private int m_color;
        private int m_colors;

        //----- METHODS -----//
        protected override void onCreate() {
            base.onCreate();

            m_level = 6;
            m_color = 4;
            m_colors = 7;

            // Clears the text and sets the counts to zero, so the first accumulator show draws
            // without animation.
            setLevel(0);
            setProgress(0, 0);

            eventSign("/event/slot/level/set", onLevelSet);

            eventSign("/event/slot/bonus/accum/show", onBonusAccumShow);
        }

        protected override void onRetire() {
            eventUnsign("/event/slot/level/set", onLevelSet);

            eventUnsign("/event/slot/bonus/accum/show", onBonusAccumShow);

            base.onRetire();
        }


        protected void onLevelSet(LGEvent e) {
            int level = (int)e.m_data;

            setLevel(level);
        }
        
        protected void onBonusAccumShow(LGEvent e) {
            LGData data = e.m_data as LGData;

            // There is no bonus id check here, so every accumulator show updates the count.
            int colors = data.attrInt("colors");
            int done = data.attrInt("done");

            setProgress(done, colors, true);
        }

        public void setLevel(int level) {
            m_level = level;
            // Level 0 shows empty text rather than "0".
            if (m_level == 0) {
                m_txtLevel.text = "";
            }
            else {
                m_txtLevel.text = m_level.ToString();
            }
        }

        public void setProgress(int color, int colors, bool isAnim = false) {
            int colorsPrev = m_colors;

            m_color = color;
            m_colors = colors;
        
            // After a zero total, as right after creation, the new progress is drawn at once
            // instead of animated. For example, 0 of 0 followed by 2 of 7 draws 2 of 7 directly.
            if (colorsPrev == 0) {
                m_progress.setProgress(m_color, m_colors, false);
            }
            else {
                m_progress.setProgress(m_color, m_colors, isAnim);
            }
        }
    }
}
