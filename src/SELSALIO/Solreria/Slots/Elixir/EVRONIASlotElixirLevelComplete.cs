/*
 * Shows a level complete panel with the reward, bonus count and next level when a level result
 * event arrives. The panel hides after six seconds or when hideLevelComplete is called.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots.Elixir {
    public class EVRONIASlotElixirLevelComplete : EVRONIAObject {
        //----- DECLARE -----//
        [SerializeField] protected Text m_txtReward;
        [SerializeField] protected Text m_txtBonusCount;
        [SerializeField] protected Text m_txtNextLevel;

        //----- METHODS -----//
        protected override void onCreate() {
            base.onCreate();
            
            eventSign("/event/slot/level/result", onLeveLResult);

            // The texts stay empty until the first result.
            m_txtReward.text = "";
            m_txtBonusCount.text = "";
            m_txtNextLevel.text = "";
        }

        protected override void onRetire() {
            eventUnsign("/event/slot/level/result", onLeveLResult);

            base.onRetire();

        }

        protected void onLeveLResult(LGEvent e) {
            show();

            VELDETOSlotLevelResult result = e.m_data as VELDETOSlotLevelResult;
            m_txtReward.text = result.rewardString();
            m_txtBonusCount.text = result.bonusCountString();
            m_txtNextLevel.text = result.nextLevel().ToString();

            // Hides the panel by name after 6 seconds; hideLevelComplete cancels this if the panel
            // closes first.
            Invoke("hideLevelComplete", 6f);
        }

        protected void onSpinStart(LGEvent e) {
            hideLevelComplete();
        }

        public void hideLevelComplete() {
            // Does nothing once retired.
            if (isRetire()) return;


            if (isShow()) {
                hide();
                // CancelInvoke with no arguments cancels every pending Invoke on this component,
                // including the 6 second hide.
                CancelInvoke();
            }
        }
    }
}
