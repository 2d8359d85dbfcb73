/*
 * Plays match-3 sound effects through one AudioSource. Event handlers pick a clip, other match-3
 * code calls the public play methods directly, and every clip goes through playOneShot, which
 * skips unassigned clips and respects the sound toggle. The toggle is saved as "1" or "0" under a
 * fixed file key; onCreate reads it and soundSwitch writes it. Ordinary combinations play
 * escalating clips from m_combinations, counted from 1 again after each eModelSwap.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Match3
{
	public class EVRONIAMatch3Sounds : EVRONIAObject
	{
		public AudioSource source;

		public AudioClip amazing;
		public AudioClip game_win;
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
		public AudioClip win1;
		public AudioClip win2;
		public AudioClip win3;
		public AudioClip game_over;
		public AudioClip game_start;
		public AudioClip bet_add;
		public AudioClip rating;

		/// <summary>
		/// Escalating combination clips, chosen 1-based by playCombination.
		/// </summary>
		public AudioClip[] m_combinations;

		public Toggle m_toggleSound;

		/// <summary>
		/// Next escalating clip number. It is set to 1 on each eModelSwap and incremented for each
		/// ordinary combination.
		/// </summary>
		private int m_currentComb;

		protected override void onCreate()
		{
			base.onCreate();

			if (m_toggleSound != null)
			{
				SELSALIO.Common.File.LGFileString fs = new SELSALIO.Common.File.LGFileString();
				// Sound defaults to on when nothing has been saved or the load fails.
				string content = "1";
				if (fs.load(soundSwitchValue()))
				{
					content = fs.contentString();
				}
				m_toggleSound.isOn = content == "1";
			}

			eventSign("/event/m3/eAnimCombStart", onAnimCombStart);
			eventSign("/event/m3/eModelSwap", onModelSwap);
			eventSign("/event/m3/eAnimGamewin", onAnimGamewin);
			eventSign("/event/m3/eAnimChestScore", onAnimChestScore);
			eventSign("/event/m3/eAnimInsteadStepsBomb", onAnimInsteadStepsBomb);
		}
		private string soundSwitchValue()
		{
			return "match3/sound/switch/value";
		}
		/// <summary>
		/// Saves the toggle's current state. m_toggleSound is read without a check, so the toggle
		/// must be assigned.
		/// </summary>
		public void soundSwitch()
		{
			SELSALIO.Common.File.LGFileString fs = new SELSALIO.Common.File.LGFileString();
			fs.contentStringSet(m_toggleSound.isOn ? "1" : "0" );
			fs.save(soundSwitchValue());
		}
		/// <summary>
		/// Without a toggle, sound is always on.
		/// </summary>
		protected bool isOn()
		{
			if (m_toggleSound == null)
			{
				return true;
			}
			return m_toggleSound.isOn;
		}
		protected override void onRetire()
		{
			eventUnsign("/event/m3/eAnimCombStart", onAnimCombStart);
			eventUnsign("/event/m3/eModelSwap", onModelSwap);
			eventUnsign("/event/m3/eAnimGamewin", onAnimGamewin);
			eventUnsign("/event/m3/eAnimChestScore", onAnimChestScore);
			eventUnsign("/event/m3/eAnimInsteadStepsBomb", onAnimInsteadStepsBomb);
			base.onRetire();
		}
		protected void onAnimGamewin(LGEvent e)
		{
			playGameWin();
		}
		protected void onAnimCombStart(LGEvent e)
		{
			VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;
			// Checks run in a fixed order, so a combination that is both lightning and bomb plays
			// only the lightning clip.
			if (comb.isTypeLightning())
			{
				playLightning();
				return;
			}
			if (comb.isTypeBomb())
			{
				playExplosion();
				return;
			}
			if (comb.isTypeLine())
			{
				playLine();
				return;
			}
			// Any whole-number multiplier returns here, and only 2 to 5 have a clip, so other
			// whole values play nothing. Fractional multipliers fall through to the escalating
			// sequence.
			if (comb.multi() == comb.multiAsFloat())
			{
				playMulti(comb.multi());
				return;
			}
			playCombination(m_currentComb++);
		}
		protected void onModelSwap(LGEvent e)
		{
			m_currentComb = 1;
		}
		protected void onAnimChestScore(LGEvent e)
		{
			playMagic();
		}
		protected void onAnimInsteadStepsBomb(LGEvent e)
		{
			playStepToBomb();
		}

		public void playCombination(int c)
		{
			// Clamps to the array length and indexes from 1: with five clips, c = 7 plays the
			// fifth clip.
			if (c > m_combinations.Length)
			{
				c = m_combinations.Length;
			}
			playOneShot(m_combinations[c - 1]);
		}
		/// <summary>
		/// PlayOneShot lets clips overlap on the single source instead of replacing each other.
		/// </summary>
		protected void playOneShot(AudioClip clip)
		{
			if (clip == null)
			{
				return;
			}
			if (isOn())
			{
				source.PlayOneShot(clip);
			}
		}
		public void stop()
		{
			source.Stop();
		}
		public void playAmazing()
		{
			playOneShot(amazing);
		}
		public void playBetAdd()
		{
			playOneShot(bet_add);
		}
		public void playRatingPlus()
		{
			playOneShot(rating);
		}
		public void playGameWin()
		{
			playOneShot(game_win);
		}
		public void playGameOver()
		{
			playOneShot(game_over);
		}
		public void playGameStart()
		{
			playOneShot(game_start);
		}
		public void playWin(int i)
		{
			// Only levels 1 to 3 have a clip; other values play nothing.
			if (i == 1)
			{
				playOneShot(win1);
			}
			if (i == 2)
			{
				playOneShot(win2);
			}
			if (i == 3)
			{
				playOneShot(win3);
			}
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
		public void playMulti(int multi)
		{
			if (multi == 2)
			{
				playOneShot(multi2);
			}
			if (multi == 3)
			{
				playOneShot(multi3);
			}
			if (multi == 4)
			{
				playOneShot(multi4);
			}
			if (multi == 5)
			{
				playOneShot(multi5);
			}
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
