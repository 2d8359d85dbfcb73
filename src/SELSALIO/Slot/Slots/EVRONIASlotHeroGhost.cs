/*
 * Drives a hero character's animator from slot events: on create it subscribes handlers to spin
 * start, spin stop, bonus end and gamble end, and on retire it removes them. Spin start plays the
 * spin animation, and spin stop stores the result and picks either the laugh or the idle
 * animation.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;


namespace SELSALIO.Slot.Slots {
	public class EVRONIASlotHeroGhost : EVRONIASlotHero {
		private Animator m_animator;
		private int m_id;
		private VELDETOSlotSpinResult m_result;
		private VELDETOSlotModel m_model;

		private void Awake() {
			// The animator is cached here, so the play methods need Awake to have run first.
			m_animator = GetComponent<Animator>();
		}
		protected override void onCreate() {
			base.onCreate();
			m_model = m_slot.m_modelSlot;
			eventSign( "/event/slot/spin/Start", new System.Action< LGEvent >( this.onSpinStart ) );
			eventSign( "/event/slot/spin/Stop", new System.Action< LGEvent >( this.onSpinStop ) );
			eventSign( "/event/slot/bonus/end", new System.Action< LGEvent >( this.onBonusOrGambleEnd ) );
			eventSign( "/event/slot/gamble/end", new System.Action< LGEvent >( this.onBonusOrGambleEnd ) );
		}
		protected override void onRetire() {
			eventUnsign( "/event/slot/spin/Start", new System.Action< LGEvent >( this.onSpinStart ) );
			eventUnsign( "/event/slot/spin/Stop", new System.Action< LGEvent >( this.onSpinStop ) );
			eventUnsign( "/event/slot/bonus/end", new System.Action< LGEvent >( this.onBonusOrGambleEnd ) );
			eventUnsign( "/event/slot/gamble/end", new System.Action< LGEvent >( this.onBonusOrGambleEnd ) );
			base.onRetire();
		}

		public void playIdle() {
			m_animator.Play("idle");
			// m_id records the animation last played: 1 for idle, 2 for spin, 3 for laugh.
			m_id = 1;
		}

		public void playSpin() {
			m_animator.Play("spin");
			m_id = 2;
		}
		public void playLaugh() {
			m_slot.m_sounds.playHeroLaugh();
			m_animator.Play("laugh");
			m_id = 3;
		}
		
		public void playRandom() {
			int random = Random.Range(1, 9);
			
		}
		// events
		protected void onSpinStart( LGEvent e ) {
			playSpin();
		}

		protected void onSpinStop( LGEvent e ) {
			m_result = e.m_data as VELDETOSlotSpinResult;
			
			// Laughs only when lossCount is 3, 6, 9 and so on, the bet is an action bet and
			// autoplay is off; a count of 4, or autoplay being on, falls back to idle.
			if(m_model.lossCount() > 2 && m_model.lossCount() % 3 == 0 && m_model.isActionBet() && !m_slot.isAutoplay()){
				playLaugh();
			} else {
				playIdle();
			}
		}

		protected void onBonusOrGambleEnd( LGEvent e ) {
		}

	}
}
