/*
 * Plays one-shot sound effects for match3 events through one AudioSource, using clips set in the
 * inspector. onCreate subscribes to the combination, swap, double-win, chest and bomb-step events,
 * and onRetire removes the same handlers before the base teardown. Every sound goes through
 * playOneShot, which skips clips that were not set and stays silent while the optional toggle is
 * off. Plain combinations step through m_combinations using a counter that each model swap resets.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Slot.Match3
{
	//звуки матч3
	public class EVRONIAMatch3Sounds : EVRONIAObject
	{
		public AudioSource source;
		public AudioClip amazing;
		public AudioClip double_win;
		public AudioClip chest_is_down;
		public AudioClip excellent;
		public AudioClip explosion;
		public AudioClip fall;
		public AudioClip fall_end;
		public AudioClip fall_long;
		public AudioClip fall_all;
		public AudioClip fantastic;
		public AudioClip lightning;
		public AudioClip magic;
		public AudioClip step_to_bomb;

		public AudioClip line;

		public AudioClip multi2;
		public AudioClip multi3;
		public AudioClip multi4;
		public AudioClip multi5;

		public AudioClip swap;
		public AudioClip unswap;
		public AudioClip bonus_win;

		public AudioClip[] m_combinations;

		public Toggle m_toggleSound;

		//номер комбинации (3, 4, 5) для проигрывания звука
		private int m_currentComb;
		


		protected override void onCreate()
		{
			base.onCreate();
			eventSign( "/event/match3/eAnimCombStart", onAnimCombStart );
			eventSign( "/event/match3/eModelSwap", onModelSwap );
			eventSign( "/event/match3/eAnimDoublewin", onAnimDoublewin );
			eventSign( "/event/match3/eAnimChestScore", onAnimChestScore );
			eventSign( "/event/match3/eAnimInsteadStepsBomb", onAnimInsteadStepsBomb );
		}
		string soundSwitchValue() 
		{
			return "slot/sound/switch/value";
		}
		protected override void onRetire()
		{
			eventUnsign( "/event/match3/eAnimCombStart", onAnimCombStart );
			eventUnsign( "/event/match3/eModelSwap", onModelSwap );
			eventUnsign( "/event/match3/eAnimDoublewin", onAnimDoublewin );
			eventUnsign( "/event/match3/eAnimChestScore", onAnimChestScore );
			eventUnsign( "/event/match3/eAnimInsteadStepsBomb", onAnimInsteadStepsBomb );
			base.onRetire();
		}

		//проиграть анимацию при удвоении выигрыша
		protected void onAnimDoublewin(LGEvent e)
		{
			playDoubleWin(  );
		}

		//анимация комбинации
		protected void onAnimCombStart( LGEvent e ) 
		{
			VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;
			// The types are checked in this order, so a combination that is both lightning and
			// bomb plays only the lightning sound.
			if (comb.isTypeLightning()) {
				playLightning();
			} else 
			if (comb.isTypeBomb()) {
				playExplosion();
			} else 
			if (comb.isTypeLine()) {
				playLine();
			} else
			if (comb.multi() == comb.multiAsFloat()) {
				playMulti( comb.multi() );
			} else {
				playCombination( m_currentComb++ );
			}
		}

		protected void onModelSwap(LGEvent e)
		{
			m_currentComb = 1;
		}
		//анимация выдачи бонуса в сундуке
		protected void onAnimChestScore( LGEvent e ) 
		{
			playMagic(  );
		}

		//анимация шагов перед появлением большой бомбы
		protected void onAnimInsteadStepsBomb( LGEvent e )
		{
			playStepToBomb(  );
		}

		public void playCombination(int c)
		{
			// The count is 1-based and clamps to the last clip: with three clips, a count of 5
			// plays m_combinations[2].
			if (c > m_combinations.Length) c =  m_combinations.Length;
			playOneShot(m_combinations[c - 1]);
		}

		protected bool isOn()
		{
			// With no toggle assigned, sound counts as on.
			if (m_toggleSound == null) return true;
			return m_toggleSound.isOn;
		}


		protected void playOneShot( AudioClip clip )
		{
			// Any clip field left empty in the inspector just silences that effect.
			if( clip == null )return;
			if( isOn() ) source.PlayOneShot( clip );
		}
		public void stop()
		{
			source.Stop();
		}
    public void playAmazing()
    {
      playOneShot(amazing);
    }
    public void playBonuswin()
		{
			playOneShot( bonus_win );
		}
    public void playDoubleWin()
    {
      playOneShot(double_win);
    }
    public void playChestisdown()
    {
      playOneShot(chest_is_down);
    }
    public void playExcellent()
    {
      playOneShot(excellent);
    }
    public void playExplosion()
    {
      playOneShot(explosion);
    }
    public void playFall()
    {
      playOneShot(fall);
    }
    public void playFallEnd()
    {
      playOneShot(fall_end);
    }
    public void playFallLong()
    {
      playOneShot(fall_long);
    }
    public void playFallAll()
    {
      playOneShot(fall_all);
    }
    public void playFantastic()
    {
      playOneShot(fantastic);
    }
    public void playLightning()
    {
      playOneShot(lightning);
    }
    public void playLine()
    {
      playOneShot(line);
    }
    public void playMagic()
    {
      playOneShot(magic);
    }
    
		public void playMulti( int multi )
    {
      // Only multipliers 2 to 5 have clips; any other value plays nothing.
      if (multi == 2) playOneShot(multi2);
			if (multi == 3) playOneShot(multi3);
      if (multi == 4) playOneShot(multi4);
      if (multi == 5) playOneShot(multi5);
    }
    public void playSwap()
    {
      playOneShot(swap);
    }
    public void playStepToBomb()
    {
      playOneShot(step_to_bomb);
    }
    public void playUnswap()
    {
      playOneShot(unswap);
    }
	}
}
