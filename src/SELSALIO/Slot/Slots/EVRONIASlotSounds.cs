/*
 * Plays the sound effects and background loops of a slot machine through three AudioSources.
 * source takes most one-shot effects, sourceFade takes win and reel-spin clips that can fade out,
 * and sourceDoubleLoop takes the looping slot, double and bonus music plus the combination clips.
 * onCreate restores the saved sound on/off state, builds the combination lookups from clip names
 * and subscribes to spin, freespin and bonus events whose state Update and playFreespin read
 * later. Update runs every frame to fade sourceFade, silence or restore the loop when the toggle
 * changes, and duck the loop while reels spin. Each path that starts playback checks isOn first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

namespace SELSALIO.Slot.Slots {

public class EVRONIASlotSounds : EVRONIAObject {
	/// <summary>
	/// Receives the one-shot effects from playOneShot; stopOneShot and a prevStop request stop
	/// everything playing on it.
	/// </summary>
	public AudioSource	source;
	/// <summary>
	/// Plays one clip at a time, set by playSizeWin or playReelSpin; Update lowers its volume while
	/// m_clipFade is set.
	/// </summary>
	public AudioSource	sourceFade;
	/// <summary>
	/// Carries whichever loop is current (slot, double, bonus or super bonus) and, through
	/// playOneShotCombination, the combination clips layered over it.
	/// </summary>
	public AudioSource	sourceDoubleLoop;
	public AudioClip	bet;
	public AudioClip	bet_max;
	public AudioClip	bigwin;
	public AudioClip	bonus_attempt;
	public AudioClip	bonus_end;
	public AudioClip	bonus_loop;
	public AudioClip	bonus_loop_super;
	public AudioClip	bonus_win;
	public AudioClip	bonus_zero;
	public AudioClip	bonus_win_super;
	public AudioClip	bonus_lose;
	public AudioClip	bonus_in;
	public AudioClip	bonus_attempt_win;
	public AudioClip	bonus_attempt_empty;
	public AudioClip	bonus_turn;
	public AudioClip	bonus_attempt_win_super;
	public AudioClip	bonus_attempt_empty_super;
	public AudioClip	bonus_turn_super;
	public AudioClip	bonus_shoot;
	public AudioClip	bonus_shoot_target;
	public AudioClip	bonus_shoot_miss;
	public AudioClip[]	bonus_in_array;
	public AudioClip[]	bonus_win_array;

	/// <summary>
	/// Clip names drive the lookups built in onCreate: a name with '-' is a play-once clip, one
	/// without is a repeat clip, and every '_'-separated token after the first is a numeric id.
	/// </summary>
	public AudioClip[]	combination_array;
	protected Dictionary<int, AudioClip>	m_combinationsRepeat;
	/// <summary>
	/// An id can collect several once clips; playCombinationOnce picks one of them at random.
	/// </summary>
	protected Dictionary<int, List<AudioClip>>	m_combinationsOnce;
	/// <summary>
	/// Busy flags keyed by combination name (the part before '-'), set while a clip plays and
	/// cleared by a coroutine after the clip's length.
	/// </summary>
	protected Dictionary<string, bool>	m_combinationsOncePlaying;
	/// <summary>
	/// Busy flags for repeat clips, keyed by the full clip name.
	/// </summary>
	protected Dictionary<string, bool>	m_combinationsRepeatPlaying;

	public AudioClip	click;
	public AudioClip	double_loop;
	public AudioClip	double_lose;
	public AudioClip	double_win;
	public AudioClip	double_continue;
	public AudioClip	double_exit;
	public AudioClip	double_click;
	public AudioClip	double_open;
	public AudioClip	expanding;
	public AudioClip	free_spin;
	public AudioClip	free_spin_in;
	public AudioClip	free_spin_stop;
	public AudioClip	free_spin_result;
	public AudioClip[]	free_spin_array;
	public AudioClip	hero_laugh;
	public AudioClip	hit;
	public AudioClip	line_priz;
	public AudioClip	line_select;
	public AudioClip	line_bonus;
	public AudioClip	line_win;
	public AudioClip	reel_bonusstop_1;
	public AudioClip	reel_bonusstop_2;
	public AudioClip	reel_bonusstop_3;
	public AudioClip	reel_scatterstop_1;
	public AudioClip	reel_scatterstop_2;
	public AudioClip	reel_scatterstop_3;
	public AudioClip	reel_spin;
	public AudioClip	reel_spin_1;
	public AudioClip	reel_spin_2;
	public AudioClip	reel_spin_3;
	public AudioClip	reel_spin_4;
	public AudioClip	reel_spin_5;
	public AudioClip	slot_loop;
	public AudioClip	reel_stop;
	public AudioClip	reel_stop_1;
	public AudioClip	reel_stop_2;
	public AudioClip	reel_stop_3;
	public AudioClip	reel_stop_4;
	public AudioClip	reel_stop_5;
	public AudioClip	roulette;
	public AudioClip	rgb_change_colors;
	public AudioClip	rgb_coffin_empty;
	public AudioClip	rgb_coffin_shuffle;
	public AudioClip	rgb_coffin_start;
	public AudioClip	dice;
	public AudioClip	win_1;
	public AudioClip	win_2;
	public AudioClip	win_3;
	/// <summary>
	/// Clip that sourceFade is fading; while it is null, Update leaves sourceFade's volume alone.
	/// </summary>
	protected AudioClip	m_clipFade;

	/// <summary>
	/// Target volume for the slot loop; Update ducks the loop relative to it and restores the loop
	/// toward it.
	/// </summary>
	protected float	m_volumeSlotLoop;
	/// <summary>
	/// Loop volume saved when Update mutes the loop, put back on unmute.
	/// </summary>
	protected float	m_volumeLoopBeforeOff;
	/// <summary>
	/// 1-based pick from free_spin_array, set by a freespin-quest bonus result or
	/// freespinSoundIdSet; 0 means playFreespin rotates instead.
	/// </summary>
	protected int	m_freespinSoundId;
	/// <summary>
	/// Next rotation index into free_spin_array; reset to 0 by the first-freespin event.
	/// </summary>
	protected int	m_freespinSoundIndex;

	public Toggle	m_toggleSound;
	protected bool	m_isSpin = false;
	/// <summary>
	/// sourceFade.time at the previous fade step, so Update subtracts only the clip time that
	/// passed since then.
	/// </summary>
	protected float	m_fadeTimePrev;
	/// <summary>
	/// Seconds of clip time needed to remove a volume of 1.0; from the start volume of 0.9 the clip
	/// drops below 0.02 after about 1.76 seconds.
	/// </summary>
	protected float	m_fadeLength = 2f;

	protected override void onCreate () {
		base.onCreate();

		// Without a toggle, isOn reports true. With one, the saved switch value is applied, and a
		// missing save counts as on ("1").
		if(m_toggleSound != null) {
			LGFileString mute = new LGFileString();
			string value = "1";
			if(mute.load(soundSwitchValue())) {
				value = mute.contentString();
			}
			m_toggleSound.isOn = value == "1";
		}

		m_freespinSoundId = 0;
		m_freespinSoundIndex = 0;

		m_combinationsOncePlaying = new Dictionary<string, bool>();
		m_combinationsRepeatPlaying = new Dictionary<string, bool>();

		m_combinationsOnce = new Dictionary<int, List<AudioClip>>();
		m_combinationsRepeat = new Dictionary<int, AudioClip>();
		// Example: a clip named 'c_3_7-1' joins the once lists of ids 3 and 7 with flag key
		// 'c_3_7'; a clip named 'c_4' becomes the repeat clip of id 4 with flag key 'c_4'. Token 0
		// of the split is a prefix and is never used as an id.
		for (int i = 0; i < combination_array.Length; i++) {
			string combinationName = combination_array[i].name;
			AudioClip clip = combination_array[i];
			if (combinationName.Contains ("-")) {
				string	combination = combinationName.Split ('-') [0];
				if (!m_combinationsOncePlaying.ContainsKey (combination)) {
					m_combinationsOncePlaying.Add (combination, false);
				}
				string[] arrayIds = combination.Split ('_');
				for (int j = 1; j < arrayIds.Length; j++) {
					int id = arrayIds [j].stringToInt ();
					if (!m_combinationsOnce.ContainsKey (id)) {
						m_combinationsOnce.Add (id, new List<AudioClip> ());
					}
					m_combinationsOnce [id].Add (clip);
				}
			} else {
				if (!m_combinationsRepeatPlaying.ContainsKey (combinationName)) {
					m_combinationsRepeatPlaying.Add (combinationName, false);
				}
				string[] arrayIds = combinationName.Split ('_');
				for (int j = 1; j < arrayIds.Length; j++) {
					int id = arrayIds [j].stringToInt ();
					// An id keeps its first repeat clip; a later clip with the same id is skipped.
					if (!m_combinationsRepeat.ContainsKey (id)) {
						m_combinationsRepeat.Add (id, clip);
					}
				}
			}
		}

		// The handlers only record state: m_isSpin drives loop ducking in Update, and the freespin
		// handlers choose which clip playFreespin uses.
		eventSign ("/event/slot/spin/Start", onSpinStart);
		eventSign ("/event/slot/spin/Stop", onSpinStop);
		eventSign ("/event/slot/freespin/first", onFreespinFirst);
		eventSign ("/event/slot/bonus/end", onBonusEnd);
	}

	protected void onSpinStart(LGEvent e) {
		m_isSpin = true;
	}

	protected void onSpinStop(LGEvent e) {
		m_isSpin = false;
	}

	protected void onFreespinFirst(LGEvent e) {
		m_freespinSoundIndex = 0;
	}

	protected void onBonusEnd(LGEvent e) {
		// Only a freespin-quest result changes m_freespinSoundId; its data becomes the 1-based
		// index that playFreespin uses.
		VELDETOSlotBonusOrGambleResult result = e.m_data as VELDETOSlotBonusOrGambleResult;
		if (result.id() == VELDETOSlotModel.BONUS_FREESPIN_QUEST) {
			m_freespinSoundId = (int)result.data ();
		}
	}

	protected override void onRetire() {
		// Subscriptions made in onCreate are removed before the base retire runs.
		eventUnsignAll ();
		base.onRetire ();
	}

	string soundSwitchValue() {
		return "slot/sound/switch/value";
	}

	/// <summary>
	/// Bound to the toggle: saves the new state as '1' or '0'. When turning on, it resumes a loop
	/// clip that was assigned but not playing, such as one set by playSlotLoop while sound was off.
	/// </summary>
	public void soundSwitch() {
		LGFileString mute = new LGFileString();
		mute.contentStringSet(m_toggleSound.isOn ? "1" : "0");
		mute.save(soundSwitchValue());

		if (m_toggleSound.isOn) {
			if (sourceDoubleLoop != null) {
				if (sourceDoubleLoop.clip != null) {
					if (!sourceDoubleLoop.isPlaying) {
						sourceDoubleLoop.Play ();
					}
				}
			}
		}
	}

	/// <summary>
	/// The toggle's image is hidden while sound is on and shown while it is off.
	/// </summary>
	public void soundToggleImageControl() {
		if (m_toggleSound.isOn) {
			m_toggleSound.image.enabled = false;
		} else {
			m_toggleSound.image.enabled = true;
		}
	}

	/// <summary>
	/// With no toggle assigned, sound is treated as on.
	/// </summary>
	protected bool isOn() {
		if (m_toggleSound == null)
			return true;

		return m_toggleSound.isOn;
	}

	public void stop() {
		source.Stop ();
		sourceFade.Stop ();
	}

	public bool isCombinationsRepeat() {
		return (m_combinationsRepeat.Count > 0);
	}

	public bool isCombinationsOnce() {
		return (m_combinationsOnce.Count > 0);
	}

	public bool isCombinationSoundRepeat(int id) {
		return m_combinationsRepeat.ContainsKey (id);
	}

	public bool isCombinationSoundOnce(int id) {
		return m_combinationsOnce.ContainsKey (id);
	}

	/// <summary>
	/// Returns the flag key of the id's first registered clip (the text before '-'), for example
	/// 'c_3_7' for 'c_3_7-1'.
	/// </summary>
	public string combinationSoundOnceName(int id) {
		if (!m_combinationsOnce.ContainsKey (id)) {
			return null;
		}

		string	name = m_combinationsOnce [id] [0].name;
		if (name.Contains ("-")) {
			name = name.Split ('-') [0];
		}

		return name;
	}

	public string combinationSoundRepeatName(int id) {
		if (!m_combinationsRepeat.ContainsKey (id)) {
			return null;
		}

		return m_combinationsRepeat [id].name;
	}

	/// <summary>
	/// Uses the second '_' token as the id: 'c_3_7' plays id 3, so a name holding several ids plays
	/// only through its first one.
	/// </summary>
	public void playCombinationOnceForName(string name) {
		int id = (name.Split ('_') [1]).stringToInt ();
		playCombinationOnce (id);
	}

	public void playCombinationRepeatForName(string name) {
		int id = (name.Split ('_') [1]).stringToInt ();
		playCombinationRepeat (id);
	}

	/// <summary>
	/// The random clip may come from any combination holding this id, but the busy flag checked and
	/// set is the one named by the id's first clip. While that flag is set, further calls are
	/// ignored.
	/// </summary>
	public void playCombinationOnce(int id) {
		if (!m_combinationsOnce.ContainsKey (id)) {
			return;
		}

		List<AudioClip>	clipList = m_combinationsOnce [id];
		int randIndex = UnityEngine.Random.Range (0, clipList.Count);
		AudioClip	clip = clipList [randIndex];
		string	name = combinationSoundOnceName (id);
		if (!m_combinationsOncePlaying [name]) {
			m_combinationsOncePlaying [name] = true;
			playOneShotCombination (clip);
			StartCoroutine (onPlayCombinationOnce (name, clip.length));
		}
	}

	IEnumerator onPlayCombinationOnce(string name, float time) {
		yield return new WaitForSeconds (time);
		m_combinationsOncePlaying [name] = false;
	}

	/// <summary>
	/// Each id has a single clip here; a call made during its playback is ignored until the
	/// coroutine clears the flag.
	/// </summary>
	public void playCombinationRepeat(int id) {
		if (!m_combinationsRepeat.ContainsKey (id)) {
			return;
		}

		AudioClip	clip = m_combinationsRepeat [id];
		string	name = combinationSoundRepeatName (id);
		if (!m_combinationsRepeatPlaying [name]) {
			m_combinationsRepeatPlaying [name] = true;
			playOneShotCombination (clip);
			StartCoroutine (onPlayCombinationRepeat (name, clip.length));
		}
	}

	/// <summary>
	/// Stops the whole loop source, not just the combination clip, and only while the flag is set
	/// and sound is on. The flag is left for the coroutine to clear. Clearing the loop clip makes
	/// later stop*Loop calls return early.
	/// </summary>
	public void stopCombinationRepeat(int id) {
		if (!m_combinationsRepeat.ContainsKey (id)) {
			return;
		}

		AudioClip	clip = m_combinationsRepeat [id];
		string	name = combinationSoundRepeatName (id);
		if (m_combinationsRepeatPlaying [name]) {
			if (clip == null) {
				return;
			}
			if (isOn ()) {
				sourceDoubleLoop.Stop ();
				sourceDoubleLoop.clip = null;
			}
		}
	}

	IEnumerator onPlayCombinationRepeat(string name, float t) {
		yield return new WaitForSeconds (t);
		m_combinationsRepeatPlaying [name] = false;
	}

	/// <summary>
	/// Combination clips go to sourceDoubleLoop so they play over the current loop; prevStop also
	/// removes the loop clip.
	/// </summary>
	protected void playOneShotCombination(AudioClip clip, bool prevStop = false) {
		if (clip == null)
			return;

		if (isOn ()) {
			if (prevStop) {
				sourceDoubleLoop.Stop ();
				sourceDoubleLoop.clip = null;
			}
			sourceDoubleLoop.PlayOneShot (clip);
		}
	}

	/// <summary>
	/// prevStop stops what source is playing and clears its clip before the new one-shot starts, as
	/// playDoubleExit requests.
	/// </summary>
	protected void playOneShot(AudioClip clip, bool prevStop = false) {
		if (clip == null)
			return;

		if (isOn()) {
			if (prevStop) {
				source.Stop ();
				source.clip = null;
			}
			source.PlayOneShot (clip);
		}
	}

	/// <summary>
	/// The clip argument only gates on null; the whole of source is stopped, whatever it is
	/// playing.
	/// </summary>
	protected void stopOneShot(AudioClip clip) {
		if (clip == null)
			return;

		if (isOn() && source != null) {
			source.Stop ();
			source.clip = null;
		}
	}

	/// <summary>
	/// A positive volume becomes the stored loop volume; otherwise the last value is kept, or 0.5
	/// on first use. The source starts at that value times 0.03 (0.5 gives 0.015). With sound on,
	/// Update raises any playing loop at or below 0.1 to m_volumeLoopBeforeOff or m_volumeSlotLoop
	/// on the next frame.
	/// </summary>
	public void playSlotLoop(float volume = -1f) {
		if (volume > 0) {
			m_volumeSlotLoop = volume;
		} else if (m_volumeSlotLoop <= 0) {
			m_volumeSlotLoop = 0.5f;
		}

		if (sourceDoubleLoop == null)
			return;

		if (slot_loop == null)
			return;

		sourceDoubleLoop.clip = slot_loop;
		sourceDoubleLoop.volume = m_volumeSlotLoop * 0.03f;
		sourceDoubleLoop.loop = true;

		if (isOn()) {
			sourceDoubleLoop.Play ();
		}
	}

	/// <summary>
	/// Keeps the clip assigned so the slot loop can be resumed. CancelInvoke drops a pending
	/// delayed continueDoubleLoop.
	/// </summary>
	public void stopSlotLoop() {
		if (sourceDoubleLoop == null)
			return;
		if (sourceDoubleLoop.clip == null)
			return;

		this.CancelInvoke ();
		sourceDoubleLoop.Stop ();
	}

	/// <summary>
	/// stopSlotLoop runs first, so any pending continuation is cancelled before the double loop
	/// takes the source.
	/// </summary>
	public void playDoubleLoop(float volume = 1f) {
		stopSlotLoop ();

		if (sourceDoubleLoop == null)
			return;

		if (double_loop == null)
			return;

		sourceDoubleLoop.clip = double_loop;
		sourceDoubleLoop.volume = volume;
		sourceDoubleLoop.loop = true;

		if (isOn()) {
			sourceDoubleLoop.Play ();
		}
	}

	/// <summary>
	/// With a delay, the loop is silenced now and continueDoubleLoopLocal runs later through Invoke
	/// by name. Any stop*Loop call before then cancels it.
	/// </summary>
	public void continueDoubleLoop(float delay = 0f) {
		if (sourceDoubleLoop == null)
			return;

		if (!isOn ()) {
			return;
		}

		if (delay > 0) {
			sourceDoubleLoop.Stop ();
			Invoke ("continueDoubleLoopLocal", delay);
		} else {
			continueDoubleLoopLocal ();
		}
	}

	/// <summary>
	/// Each call raises the volume by 0.2. When no clip is set, it restarts double_loop at 0.2, so
	/// the volume ends at 0.4.
	/// </summary>
	protected void continueDoubleLoopLocal() {
		if (sourceDoubleLoop == null)
			return;

		if (!isOn ()) {
			return;
		}

		if (sourceDoubleLoop.clip == null) {
			sourceDoubleLoop.clip = double_loop;
			sourceDoubleLoop.volume = 0.2f;
		}
		sourceDoubleLoop.volume += 0.2f;
		sourceDoubleLoop.loop = true;

		if (sourceDoubleLoop == null)
			return;

		if (isOn()) {
			sourceDoubleLoop.Play ();
		}
	}

	/// <summary>
	/// Clears the clip so a later stop call returns early, then by default hands the source back to
	/// the slot loop at its stored volume.
	/// </summary>
	public void stopDoubleLoop(bool startSlotLoop = true) {
		if (sourceDoubleLoop == null)
			return;
		if (sourceDoubleLoop.clip == null)
			return;

		this.CancelInvoke ();
		sourceDoubleLoop.Stop ();
		sourceDoubleLoop.clip = null;

		if (startSlotLoop) {
			this.playSlotLoop ();
		}
	}

	public void playBonusLoop(float volume = 1f) {
		stopSlotLoop ();

		if (sourceDoubleLoop == null)
			return;

		if (bonus_loop == null)
			return;

		sourceDoubleLoop.clip = bonus_loop;
		sourceDoubleLoop.volume = volume;
		sourceDoubleLoop.loop = true;

		if (isOn()) {
			sourceDoubleLoop.Play ();
		}
	}

	/// <summary>
	/// Behaves like stopDoubleLoop with startSlotLoop always true.
	/// </summary>
	public void stopBonusLoop() {
		if (sourceDoubleLoop == null)
			return;
		if (sourceDoubleLoop.clip == null)
			return;

		this.CancelInvoke ();
		sourceDoubleLoop.Stop ();
		sourceDoubleLoop.clip = null;

		playSlotLoop ();
	}

	public void playBonusSuperLoop(float volume = 1f) {
		stopSlotLoop ();

		if (sourceDoubleLoop == null)
			return;

		if (bonus_loop_super == null)
			return;

		sourceDoubleLoop.clip = bonus_loop_super;
		sourceDoubleLoop.volume = volume;
		sourceDoubleLoop.loop = true;

		if (isOn()) {
			sourceDoubleLoop.Play ();
		}
	}

	/// <summary>
	/// The clip is not cleared here. playSlotLoop replaces it when slot_loop is set; otherwise
	/// bonus_loop_super stays assigned but stopped.
	/// </summary>
	public void stopBonusSuperLoop() {
		if (sourceDoubleLoop == null)
			return;
		if (sourceDoubleLoop.clip == null)
			return;

		this.CancelInvoke ();
		sourceDoubleLoop.Stop ();

		playSlotLoop ();
	}

	/// <summary>
	/// Starts sourceFade at 0.9 and records its time as the fade baseline for Update.
	/// </summary>
	protected void playFade() {
		if (!isOn ()) {
			return;
		}

		sourceFade.volume = 0.9f;
		sourceFade.Play ();
		m_fadeTimePrev = sourceFade.time;
	}

	public void playBet() {
		playOneShot (bet);
	}

	public void playBetMax() {
		playOneShot (bet_max);
	}

	public void playBigwin() {
		playOneShot (bigwin);
	}

	public void playRoulette() {
		playOneShot (roulette);
	}

	public void stopRoulette() {
		stopOneShot (roulette);
	}

	public void playHit() {
		playOneShot (hit);
	}

	public void playDoubleClick() {
		playOneShot (double_click);
	}

	public void playDoubleOpen() {
		playOneShot (double_open);
	}

	public void playBonusAttempt(bool prevStop = false) {
		playOneShot (bonus_attempt, prevStop);
	}

	public void playBonusAttemptWin(bool prevStop = false) {
		playOneShot (bonus_attempt_win, prevStop);
	}

	public void playBonusAttemptLose(bool prevStop = false) {
		playOneShot (bonus_attempt_empty, prevStop);
	}

	public void playBonusEnd(bool prevStop = false) {
		playOneShot (bonus_end, prevStop);
	}

	public void playBonusLose(bool prevStop = false) {
		playOneShot (bonus_lose, prevStop);
	}

	public void playBonusShoot(bool prevStop = false) {
		playOneShot (bonus_shoot, prevStop);
	}

	public void playBonusShootTarget(bool prevStop = false) {
		playOneShot (bonus_shoot_target, prevStop);
	}

	public void playBonusShootMiss(bool prevStop = false) {
		playOneShot (bonus_shoot_miss, prevStop);
	}

	/// <summary>
	/// bonus_win takes precedence over the array. The array is 1-based, so id 2 plays
	/// bonus_win_array[1], and an id of 0 or one beyond the array length plays nothing.
	/// </summary>
	public void playBonusWin(int id = 0, bool prevStop = false) {
		if (bonus_win != null) {
			playOneShot (bonus_win, prevStop);
		} else {
			if (id > 0 && bonus_win_array.Length >= id) {
				playOneShot (bonus_win_array [id - 1], prevStop);
			}
		}
	}

	public void playBonusZero(int id = 0, bool prevStop = false) {
		if (bonus_zero != null) {
			playOneShot (bonus_zero, prevStop);
		}
	}

	public void playBonusSuperWin(bool prevStop = false) {
		playOneShot (bonus_win_super, prevStop);
	}

	public void playBonusTurn(bool prevStop = false) {
		playOneShot (bonus_turn, prevStop);
	}

	public void playBonusSuperAttemptWin(bool prevStop = false) {
		playOneShot (bonus_attempt_win_super, prevStop);
	}

	public void playBonusSuperAttemptLose(bool prevStop = false) {
		playOneShot (bonus_attempt_empty_super, prevStop);
	}

	public void playBonusSuperTurn(bool prevStop = false) {
		playOneShot (bonus_turn_super, prevStop);
	}

	public void playExpanding() {
		playOneShot (expanding);
	}

	public void playClick() {
		playOneShot (click);
	}

	public void playDice() {
		playOneShot (dice);
	}

	public void playRGBChangeColors() {
		playOneShot (rgb_change_colors);
	}

	public void playRGBCoffinEmpty() {
		playOneShot (rgb_coffin_empty);
	}

	public void playRGBCoffinShuffle() {
		playOneShot (rgb_coffin_shuffle);
	}

	public void playRGBCoffinStart() {
		playOneShot (rgb_coffin_start);
	}

	public void playDoubleLose() {
		playOneShot (double_lose);
	}

	/// <summary>
	/// Returns the clip length so the caller can wait for it; returns 0 when there is no clip.
	/// </summary>
	public float playDoubleWin() {
		if (double_win == null)
			return 0f;

		playOneShot(double_win);
		if (double_win != null) {
			return double_win.length;
		}

		return 0.1f;
	}

	public void playDoubleContinue() {
		playOneShot (double_continue);
	}

	public void playDoubleExit() {
		playOneShot (double_exit, true);
	}

	public void freespinSoundIdSet(int id) {
		m_freespinSoundId = id;
	}

	/// <summary>
	/// Works in three modes, in order. First, a fixed 1-based clip from m_freespinSoundId when it
	/// is in range; otherwise a rotation through free_spin_array; otherwise the single free_spin
	/// clip. With three clips and id 0, successive calls play 0, 1, 2, 0. With id 2 every call
	/// plays free_spin_array[1], and an out-of-range id such as 5 falls back to rotation.
	/// </summary>
	public float playFreespin() {
		if (m_freespinSoundId > 0 && free_spin_array.Length >= m_freespinSoundId) {
			playOneShot (free_spin_array [m_freespinSoundId-1]);
			if (free_spin_array [m_freespinSoundId-1] != null) {
				return free_spin_array [m_freespinSoundId-1].length;
			}
		} else {
			if (free_spin_array != null && free_spin_array.Length != 0) {
				if (m_freespinSoundIndex >= free_spin_array.Length) {
					m_freespinSoundIndex = 0;
				}
				playOneShot (free_spin_array [m_freespinSoundIndex]);
				float length = free_spin_array [m_freespinSoundIndex].length;
				m_freespinSoundIndex++;
				return length;
			} else {
				playOneShot (free_spin);
				if (free_spin != null) {
					return free_spin.length;
				}
			}
		}

		return 0.1f;
	}

	/// <summary>
	/// Returns 0.1 instead of a length when free_spin_in is missing, so callers always get a
	/// positive wait.
	/// </summary>
	public float playFreespinIn() {
		playOneShot (free_spin_in);
		if (free_spin_in != null) {
			return free_spin_in.length;
		}

		return 0.1f;
	}

	public float freespinInLength() {
		return free_spin_in.length;
	}

	/// <summary>
	/// A missing or zero-length free_spin_stop falls back to the regular reel-stop choice.
	/// </summary>
	public void playFreespinStop() {
		if (free_spin_stop && free_spin_stop.length > 0) {
			playOneShot (free_spin_stop);
		} else {
			playReelStop ();
		}
	}

	public void playFreespinResult() {
		if (free_spin_result && free_spin_result.length > 0) {
			playOneShot (free_spin_result);
		}
	}

	public bool isFreespinResultSound() {
		return (free_spin_result && free_spin_result.length > 0);
	}

	public bool isFreespinInSound() {
		return (free_spin_in && free_spin_in.length > 0);
	}

	public void playHeroLaugh() {
		playOneShot (hero_laugh);
	}

	/// <summary>
	/// Chooses from the longest gap-free run starting at reel_stop_1. With 1–3 set and 4 missing,
	/// it plays one of the first three at random, and a clip after a gap is never used. With none
	/// of them set, it plays reel_stop.
	/// </summary>
	public void playReelStop() {
		if (reel_stop_1 != null &&
			reel_stop_2 != null &&
			reel_stop_3 != null &&
			reel_stop_4 != null &&
			reel_stop_5 != null) {
			reelStop (5);
		} else if (reel_stop_1 != null &&
			reel_stop_2 != null &&
			reel_stop_3 != null &&
			reel_stop_4 != null) {
			reelStop (4);
		} else if (reel_stop_1 != null &&
			reel_stop_2 != null &&
			reel_stop_3 != null) {
			reelStop (3);
		} else if (reel_stop_1 != null &&
			reel_stop_2 != null) {
			reelStop (2);
		} else if (reel_stop_1 != null) {
			playOneShot (reel_stop_1);
		} else {
			if(reel_stop != null)
				playOneShot (reel_stop);
		}
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, hence range + 1: range 3 yields 1, 2 or 3.
	/// </summary>
	protected void reelStop(int range) {
		int randomId = UnityEngine.Random.Range (1, range + 1);
		if (randomId == 1) {
			playOneShot (reel_stop_1);
		} else if (randomId == 2) {
			playOneShot (reel_stop_2);
		} else if (randomId == 3) {
			playOneShot (reel_stop_3);
		} else if (randomId == 4) {
			playOneShot (reel_stop_4);
		} else if (randomId == 5) {
			playOneShot (reel_stop_5);
		}
	}

	public void playLinePriz() {
		playOneShot (line_priz);
	}

	public void playLineSelect() {
		playOneShot (line_select);
	}

	/// <summary>
	/// bonus_in is preferred whenever it is set. Only when it is missing and bonusId is positive is
	/// bonus_in_array searched, matching the id after '-' in each clip name: 'b-2' plays for
	/// bonusId 2. Negative ids and no match return 0.
	/// </summary>
	public float playBonusIn(int bonusId = 0) {
		if (bonusId == 0) {
			playOneShot (bonus_in);
			if (bonus_in != null) {
				return bonus_in.length;
			}
		} else if (bonusId > 0) {
			if (bonus_in != null) {
				playOneShot (bonus_in);
				return bonus_in.length;
			} else {
				if (bonus_in_array != null && bonus_in_array.Length != 0) {
					for (int i = 0; i < bonus_in_array.Length; i++) {
						AudioClip audio = bonus_in_array [i];
						int id = audio.name.Split ('-') [1].stringToInt ();
						if (id == bonusId) {
							playOneShot (audio);
							return audio.length;
						}
					}
					return 0f;
				} else {
					return 0f;
				}
			}
		}

		return 0f;
	}

	public float bonusInLength() {
		return bonus_in.length;
	}

	/// <summary>
	/// Falls back to line_win when line_bonus is missing or zero-length.
	/// </summary>
	public void playLineBonus() {
		if (line_bonus && line_bonus.length > 0) {
			playOneShot (line_bonus);
		} else {
			playOneShot (line_win);
		}
	}

	public void playLineWin() {
		playOneShot (line_win);
	}

	/// <summary>
	/// Without fade, the win clip is a one-shot on source. With fade, it replaces whatever
	/// sourceFade plays and Update fades it out. A num other than 1–3 reuses the previous
	/// m_clipFade.
	/// </summary>
	public void playSizeWin(int num, bool fade = false) {
		if (!fade) {
			if (num == 1) {
				playOneShot (win_1);
			} else if (num == 2) {
				playOneShot (win_2);
			} else if (num == 3) {
				playOneShot (win_3);
			}
		} else {
			if (num == 1) {
				m_clipFade = win_1;
			} else if (num == 2) {
				m_clipFade = win_2;
			} else if (num == 3) {
				m_clipFade = win_3;
			}
			sourceFade.Stop ();
			sourceFade.clip = m_clipFade;
			playFade ();
		}
	}

	/// <summary>
	/// Runs three steps each frame: fade sourceFade, mirror the toggle onto the loop volume, then
	/// duck or restore the loop around spins.
	/// </summary>
	void Update() {
		if (sourceFade.isPlaying) {
			if (m_clipFade != null) {
				// Volume falls by elapsed clip seconds divided by m_fadeLength, so a 0.1 s frame
				// removes 0.05. m_fadeTimePrev only advances while fading, so the first fading
				// frame after fadeReelSpin subtracts all time since playFade.
				float delta = (sourceFade.time - m_fadeTimePrev) / m_fadeLength;
				sourceFade.volume = sourceFade.volume - delta;
				m_fadeTimePrev = sourceFade.time;
				if (sourceFade.volume < 0.02) {
					sourceFade.Stop ();
				}
			}
		}

		if (sourceDoubleLoop == null)
			return;

		// Muting sets the loop volume to 0 instead of stopping it. Because this runs every frame,
		// from the second muted frame the saved volume is 0, so on unmute the loop returns to
		// m_volumeSlotLoop.
		if (!isOn ()) {
			if (sourceDoubleLoop.isPlaying) {
				m_volumeLoopBeforeOff = sourceDoubleLoop.volume;
				sourceDoubleLoop.volume = 0f;
			}
			return;
		} else if (isOn ()) {
			if (sourceDoubleLoop.isPlaying && sourceDoubleLoop.volume <= 0.1f) {
				if (m_volumeLoopBeforeOff == 0f) {
					m_volumeLoopBeforeOff = m_volumeSlotLoop;
				}
				sourceDoubleLoop.volume = m_volumeLoopBeforeOff;
			}
		}

		// During a spin, any playing loop drops 10% per frame while at or above m_volumeSlotLoop -
		// 0.05, so 0.5 settles near 0.45 or 0.405. Afterwards only slot_loop grows 10% per frame
		// until it reaches m_volumeSlotLoop, for example 0.405, 0.4455, 0.49, 0.539.
		if (m_isSpin) {
			if (sourceDoubleLoop.isPlaying && sourceDoubleLoop.volume >= (m_volumeSlotLoop - 0.05f)) {
				sourceDoubleLoop.volume *= 0.9f;
			}
		} else {
			if (sourceDoubleLoop.isPlaying && sourceDoubleLoop.volume < m_volumeSlotLoop && sourceDoubleLoop.clip == slot_loop) {
				sourceDoubleLoop.volume *= 1.1f;
			}
		}
	}

	public void playReelBonusStop(int num) {
		if (num == 1) {
			playOneShot (reel_bonusstop_1);
		} else if (num == 2) {
			playOneShot (reel_bonusstop_2);
		} else if (num == 3) {
			playOneShot (reel_bonusstop_3);
		}
	}

	public void playReelScatterStop(int num) {
		if (num == 1) {
			playOneShot (reel_scatterstop_1);
		} else if (num == 2) {
			playOneShot (reel_scatterstop_2);
		} else if (num == 3) {
			playOneShot (reel_scatterstop_3);
		}
	}

	/// <summary>
	/// num 0 plays the freespin sound, and autoplay uses one-shots that cannot fade. Otherwise the
	/// clip object itself is renamed 'reel_spin', and it plays on sourceFade without fading until
	/// fadeReelSpin is called. A num above 5 keeps sourceFade's previous clip.
	/// </summary>
	public void playReelSpin(int num = 1, bool autoplay = false) {
		if (num == 0) {
			playFreespin ();
		} else if (autoplay) {
			if (num == 1) {
				playOneShot (reel_spin_1);
			} else if (num == 2) {
				playOneShot (reel_spin_2);
			} else if (num == 3) {
				playOneShot (reel_spin_3);
			} else if (num == 4) {
				playOneShot (reel_spin_4);
			} else if (num == 5) {
				playOneShot (reel_spin_5);
			}
		} else {
			if (num == 1) {
				sourceFade.clip = reel_spin_1;
			} else if (num == 2) {
				sourceFade.clip = reel_spin_2;
			} else if (num == 3) {
				sourceFade.clip = reel_spin_3;
			} else if (num == 4) {
				sourceFade.clip = reel_spin_4;
			} else if (num == 5) {
				sourceFade.clip = reel_spin_5;
			}
			sourceFade.clip.name = "reel_spin";
			m_clipFade = null;
			playFade ();
		}
	}

	/// <summary>
	/// The 'reel_spin' name set by playReelSpin marks a spin clip; setting m_clipFade starts
	/// Update's fade of it.
	/// </summary>
	public void fadeReelSpin() {
		if (sourceFade.clip && sourceFade.clip.name == "reel_spin") {
			m_clipFade = sourceFade.clip;
		}
	}

}

}
