/*
 * Passes short cues on to the bowler system, the event bus and the slot sound player, and keeps no
 * state of its own. Drop-end cues 1 to 3 become step calls on the bowler, which fills the green
 * and red bars in the sweeps it computes. Glow-end cues let the bowler pick a bubble effect. Glow
 * starts, big boiling and bonus load are sent as events for other listeners, and sound cues play
 * only when a sound player is assigned.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

using SELSALIO.Solreria.Bonus;

namespace SELSALIO.Solreria.Slots.Elixir {
    public class EVRONIASlotElixirAnimEvents : EVRONIAObject {
        //----- DECLARE -----//
        [SerializeField] protected EVRONIASlotBowlerSystem m_bowlerSystem;
        [SerializeField] protected EVRONIASlotBonusWitch m_bonusWitch;
        [SerializeField] protected EVRONIASlotBonusColorSelect m_bonus;

        [SerializeField] protected EVRONIASlotSounds m_sounds;
        
        //----- METHODS -----//
        public void greenDropStart (int reel) { // reel 1 .. 3
            m_bowlerSystem.greenDropStart(reel);
        }
        public void greenDropEnd1 () {
            // These cues cover only the three partial sweeps; step 0 is never sent from here.
            m_bowlerSystem.progressGreenStep(1);   
        }   
        public void greenDropEnd2 () {
            m_bowlerSystem.progressGreenStep(2);   
        }   
        public void greenDropEnd3 () {
            m_bowlerSystem.progressGreenStep(3);   
        }   

        public void greenGlowStart () {
            eventSend("/event/slot/green/glow/start");   
        }
        public void greenGlowEnd () {
            m_bowlerSystem.greenGlowEnd();   
        }   

        public void redDropStart () {
            m_bowlerSystem.redDropStart();   
        }
        public void redDropEnd1 () {
            m_bowlerSystem.progressRedStep(1);   
        }   
        public void redDropEnd2 () {
            m_bowlerSystem.progressRedStep(2);   
        }   
        public void redDropEnd3 () {
            m_bowlerSystem.progressRedStep(3);   
        }   

        public void redGlowStart() {
            eventSend("/event/slot/red/glow/start");   
        }
        public void redGlowEnd() {
            m_bowlerSystem.redGlowEnd();   
        }

        public void elixirProgress() {
        }

        public void bowlerBubblesBigStart() {
            eventSend("/event/slot/bowler/buubles/big/start");   

            // sounds
            if (m_sounds != null) m_sounds.playSpecial("bonus_in_boiling");   
        }

        public void bonusLoad() {
            // Sends the color select bonus type as the event data, which is the same id the bowler
            // filters on.
            eventSend("/event/slot/bonus/start", VELDETOSlotModel.BONUS_TYPE_COLOR_SELECT);
        }

        // sounds        
        public void bonusExit() {
            m_bonus.bonusExit();
        }

        public void bonusBubblesWinLevel() {
            if (m_sounds != null) m_sounds.playSpecial("bonus_bubbles_win_level");   
        }   
        public void bonusBubblesWin() {
            if (m_sounds != null) m_sounds.playSpecial("bonus_bubbles_win");   
        }   
        public void bonusBubblesLose() {
            if (m_sounds != null) m_sounds.playSpecial("bonus_bubbles_lose");   
        }   
  
    }   
}
