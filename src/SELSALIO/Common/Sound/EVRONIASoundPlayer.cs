/*
 * Plays the game's sound effects through three AudioSources, taking clips by string key from
 * per-game storage components spawned from prefabs. On creation it reads a stored on/off flag,
 * then uses setProject on a context string to choose which storages to spawn. Each spawned storage
 * is parented under this object and loads its audio at once. Every public play method first checks
 * that its storage exists. It then fetches the named clip and sends it to playOneShot (delayed by
 * a coroutine if asked) or to one of two looping sources that stop themselves after a set duration
 * via Invoke. The on/off flag is checked only when a sound is requested, and a storage must be
 * spawned before its sounds can play.
 */
using UnityEngine;
using SELSALIO.Common.File;

/**
 * @brief Player of sound
 */
namespace SELSALIO.Common.Sound {
/// <summary>
/// Overrides onCreate and onRetire of EVRONIAObject and implements ISounds. The three AudioSource
/// fields must be assigned before any play or stop call, because the methods use them without null
/// checks.
/// </summary>
public class EVRONIASoundPlayer : EVRONIAObject, ISounds {
	/// <summary>
	/// Shared by every one-shot sound. PlayOneShot lets clips overlap on it, and stop() cuts all of
	/// them at once.
	/// </summary>
	public AudioSource sourceOneShot; // Audiosource for one time sound
	/// <summary>
	/// Used only by playLoop1, which drives the timeout clip; stopTimeout checks the clip name on
	/// this source.
	/// </summary>
	public AudioSource sourceLoop1; // Audiosource for looping sound
	/// <summary>
	/// Used only by playLoop2, for the Yahtzee dice loop.
	/// </summary>
	public AudioSource sourceLoop2; // Audiosource for looping sound
	
	/// <summary>
	/// Any of these prefabs may be left unassigned; its instantiate method then does nothing, and
	/// that group's sounds stay silent.
	/// </summary>
	public GameObject m_soundBilliardsStoragePrefab; // Prefab of sound storage for billiards
	public GameObject m_soundCardStoragePrefab; // Prefab of sound storage for cards
	public GameObject m_soundDominoStoragePrefab; // Prefab of sound storage for domino tiles
	public GameObject m_soundGameBaseStoragePrefab; // Prefab of sound storage for general sounds
	public GameObject m_soundLobbyStoragePrefab; // Prefab of sound storage for lobby sounds
	public GameObject m_soundNardiStoragePrefab; // Prefab of sound storage for nardi - backgammon
	public GameObject m_soundPokerStoragePrefab; // Prefab of sounds storage for poker
	public GameObject m_soundYahtzeeStoragePrefab; // Prefab of sound storage for Yahtzee

    /// <summary>
    /// Starts true, but onCreate overwrites it from the stored switch value, and soundSwitch keeps
    /// this field and the stored value in step.
    /// </summary>
    protected bool m_isOn = true; // If true sounds is On

	/// <summary>
	/// Each storage stays null until its instantiate method runs. Every play method tests its
	/// storage for null first, so sounds of a group not set up for the current project are silently
	/// skipped.
	/// </summary>
	protected ISoundStorage m_soundBilliardsStorage=null; // Instantitated prefab with sounds for billiards
	protected ISoundStorage m_soundCardStorage=null; // Instantitated prefab with sounds for cards
	protected ISoundStorage m_soundDominoStorage=null; // Instantitated prefab with sounds for domino tiles
	protected ISoundStorage m_soundGameBaseStorage=null; // Instantitated prefab with sounds for general sounds
	protected ISoundStorage m_soundLobbyStorage=null; // Instantitated prefab with sounds for lobby sounds
	protected ISoundStorage m_soundNardiStorage=null; // Instantitated prefab with sounds for nardi - backgammon
	protected ISoundStorage m_soundPokerStorage=null; // Instantitated prefab with sounds for poker
	protected ISoundStorage m_soundYahtzeeStorage=null; // Instantitated prefab with sounds for Yahtzee


	/// <summary>
	/// Falls back to "1" (on) when nothing can be loaded, so sound is on by default. Any stored
	/// content other than exactly "1", such as "0" or "true", turns sound off.
	/// </summary>
	protected override void onCreate() {
		var file = new LGFileString();
		string str="1";
        // load reports success as a bool; on failure str keeps its default "1".
        if (file.load(soundSwitchValue())) {
			str=file.contentString();
        }
		if (str == "1") m_isOn = true;
		else m_isOn=false;
        // m_context comes from the base class. If it is not a string, the as-cast gives null and
        // setProject returns without spawning any storage, which leaves every play method silent.
        setProject(m_context as string);
    }

	/// <summary>
	/// A single storage key, read by onCreate and written by soundSwitch.
	/// </summary>
	private string soundSwitchValue() {
		return "common/sound/switch/value";
	}

	/// <summary>
	/// Stores "1" or "0" under the switch key so the choice survives the next onCreate, then
	/// updates the in-memory flag. Turning sound off only blocks new requests; a loop already
	/// playing runs until its timer or stop() ends it.
	/// </summary>
	public void soundSwitch(bool isOn) {
		var file = new LGFileString();
		file.contentStringSet(isOn? "1": "0");
		file.save(soundSwitchValue());
		m_isOn = isOn;
    }

	/// <summary>
	/// Read by playOneShot, playLoop1 and playLoop2 at the moment a sound is requested.
	/// </summary>
	public bool isOn() {
		return m_isOn;
    }

    protected override void onRetire(){
		base.onRetire();
    }

	/// <summary>
	/// All eight instantiate methods follow this pattern. They act at most once per storage, since
	/// a non-null field makes repeat calls no-ops, and only when the prefab is assigned. The prefab
	/// must carry a component implementing ISoundStorage, because the result of GetComponent is
	/// used at once.
	/// </summary>
	public void instantiateSoundDominoStorage() {
		if (m_soundDominoStorage==null && m_soundDominoStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundDominoStoragePrefab);
			// Parenting under this object places the spawned storage in the player's transform
			// hierarchy.
			tmp.transform.SetParent(this.transform);
			m_soundDominoStorage = tmp.GetComponent<ISoundStorage>();
			// Audio is loaded right away, so clips are ready before the first play call.
			m_soundDominoStorage.loadAudioData();
        }
    }

	/// <summary>
	/// The unload methods release the audio data but leave the storage field set. A later
	/// instantiate call for the same group therefore sees a non-null field and does not load the
	/// data again.
	/// </summary>
	public void unloadSoundDominoStorage() {
		if (m_soundDominoStorage!=null) {
			m_soundDominoStorage.unloadAudioData();
		}
    }

	/// <summary>
	/// The game base storage backs general sounds such as game begin and end, the timeout loop, and
	/// figure and piece moves. Every project set-up except the slot one spawns it.
	/// </summary>
	public void instantiateSoundGameBaseStorage() {
		if (m_soundGameBaseStorage==null && m_soundGameBaseStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundGameBaseStoragePrefab);
			tmp.transform.SetParent(this.transform);
			m_soundGameBaseStorage = tmp.GetComponent<ISoundStorage>();
			m_soundGameBaseStorage.loadAudioData();
        }
    }

	public void unloadSoundGameBaseStorage() {
		if (m_soundGameBaseStorage!=null) {
			m_soundGameBaseStorage.unloadAudioData();
		}
    }

	/// <summary>
	/// The lobby storage is spawned by every set*Project method, including setSlotProject.
	/// </summary>
	public void instantiateSoundLobbyStorage() {
		if (m_soundLobbyStorage==null && m_soundLobbyStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundLobbyStoragePrefab);
			tmp.transform.SetParent(this.transform);
			m_soundLobbyStorage = tmp.GetComponent<ISoundStorage>();
			m_soundLobbyStorage.loadAudioData();
        }
    }

	public void unloadSoundLobbyStorage() {
		if (m_soundLobbyStorage!=null) {
			m_soundLobbyStorage.unloadAudioData();
		}
    }

	public void instantiateSoundBilliardsStorage() {
		if (m_soundBilliardsStorage==null && m_soundBilliardsStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundBilliardsStoragePrefab);
			tmp.transform.SetParent(this.transform);
			m_soundBilliardsStorage = tmp.GetComponent<ISoundStorage>();
			m_soundBilliardsStorage.loadAudioData();
        }
    }

	public void unloadSoundBilliardsStorage() {
		if (m_soundBilliardsStorage!=null) {
			m_soundBilliardsStorage.unloadAudioData();
		}
    }

	public void instantiateSoundCardStorage() {
		if (m_soundCardStorage==null && m_soundCardStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundCardStoragePrefab);
			tmp.transform.SetParent(this.transform);
			m_soundCardStorage = tmp.GetComponent<ISoundStorage>();
			m_soundCardStorage.loadAudioData();
        }
    }

	public void unloadSoundCardStorage() {
		if (m_soundCardStorage!=null) {
			m_soundCardStorage.unloadAudioData();
		}
    }

	public void instantiateSoundNardiStorage() {
		if (m_soundNardiStorage==null && m_soundNardiStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundNardiStoragePrefab);
			tmp.transform.SetParent(this.transform);
			m_soundNardiStorage = tmp.GetComponent<ISoundStorage>();
			m_soundNardiStorage.loadAudioData();
        }
    }

	public void unloadSoundNardiStorage() {
		if (m_soundNardiStorage!=null) {
			m_soundNardiStorage.unloadAudioData();
		}
    }

	public void instantiateSoundPokerStorage(){
		if (m_soundPokerStorage==null && m_soundPokerStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundPokerStoragePrefab);
			tmp.transform.SetParent(this.transform);
			m_soundPokerStorage = tmp.GetComponent<ISoundStorage>();
			m_soundPokerStorage.loadAudioData();
        }
    }

	public void unloadSoundPokerStorage(){
			if (m_soundPokerStorage!=null) {
			m_soundPokerStorage.unloadAudioData();
		}
    }

	public void instantiateSoundYahtzeeStorage(){
		if (m_soundYahtzeeStorage==null && m_soundYahtzeeStoragePrefab!=null) {
			var tmp = GameObject.Instantiate(m_soundYahtzeeStoragePrefab);
			tmp.transform.SetParent(this.transform);
			m_soundYahtzeeStorage = tmp.GetComponent<ISoundStorage>();
			m_soundYahtzeeStorage.loadAudioData();
        }
    }

	public void unloadSoundYahtzeeStorage(){
		if (m_soundYahtzeeStorage!=null) {
			m_soundYahtzeeStorage.unloadAudioData();
		}
    }

	/// <summary>
	/// Spawns all eight storages and is also the fallback for unmatched project names. The calls
	/// are independent of each other, so their order does not change the result.
	/// </summary>
	public void setClubProject() {
		instantiateSoundLobbyStorage();
		instantiateSoundGameBaseStorage();
		instantiateSoundCardStorage();
		instantiateSoundBilliardsStorage();
		instantiateSoundPokerStorage();
		instantiateSoundNardiStorage();
		instantiateSoundDominoStorage();
		instantiateSoundYahtzeeStorage();
    }

	/// <summary>
	/// Card games get the lobby, base and card storages only; poker has its own storage through
	/// setPokerProject.
	/// </summary>
	public void setCardProject() {
		instantiateSoundLobbyStorage();
		instantiateSoundGameBaseStorage();
		instantiateSoundCardStorage();
    }

	/// <summary>
	/// Board games get only the lobby and base storages, and their move sounds come from the game
	/// base storage.
	/// </summary>
	public void setBoardProject() {
		instantiateSoundLobbyStorage();
		instantiateSoundGameBaseStorage();
    }

	public void setNardiProject() {
		instantiateSoundLobbyStorage();
		instantiateSoundGameBaseStorage();
		instantiateSoundNardiStorage();
    }

	public void setDominoProject() {
		instantiateSoundLobbyStorage();
		instantiateSoundGameBaseStorage();
		instantiateSoundDominoStorage();
    }

	public void setPokerProject() {
		instantiateSoundLobbyStorage();
		instantiateSoundGameBaseStorage();
		instantiateSoundPokerStorage();
    }

	/// <summary>
	/// Slots get only the lobby storage, so game base sounds such as playTimeout stay silent.
	/// </summary>
	public void setSlotProject() {
		instantiateSoundLobbyStorage();
    }

	/// <summary>
	/// Tests substrings in the order below and acts on the first hit, so order matters: a name
	/// containing both "club" and "poker" gets the full club set. string.Contains is ordinal and
	/// case-sensitive, so "Poker" matches nothing and falls through to the default club set. A null
	/// name returns early without spawning anything.
	/// </summary>
	public void setProject(string projectName) {
		if (projectName==null) {
			return;
        }
		if (projectName.Contains("club")) {
			setClubProject();
			return;
        }
		// "lg" is tested before every game name, so any name holding those two letters gets the
		// full club set.
		if (projectName.Contains("lg")) {
			setClubProject();
			return;
        }
		if (projectName.Contains("cards")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("bridge")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("bura")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("debertz")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("devatka")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("domino")) {
			setDominoProject();
			return;
        }
		if (projectName.Contains("durak")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("joker")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("nardi")) {
			setNardiProject();
			return;
        }
		if (projectName.Contains("poker")) {
			setPokerProject();
			return;
        }
		if (projectName.Contains("pref")) {
			setCardProject();
			return;
        }
		if (projectName.Contains("shahmati")) {
			setBoardProject();
			return;
        }
		if (projectName.Contains("shashki")) {
			setBoardProject();
			return;
        }
		if (projectName.Contains("slot")) {
			setSlotProject();
			return;
        }
		if (projectName.Contains("tysacha")) {
			setCardProject();
			return;
        }
		//default
		setClubProject();
    }
	/**
	 * Stops all audio sources.
	 */
	public void stop() {
		sourceOneShot.Stop();
		sourceLoop1.Stop();
		sourceLoop2.Stop();
		// StopAllCoroutines cancels coroutines started on this behaviour, which drops delayed
		// one-shots still waiting in doPlayOneShotAfterDelay. Pending Invoke timers of the loops
		// are left in place and later only stop an already stopped source.
		StopAllCoroutines();
    }

	/// <summary>
	/// The on/off flag is checked here when the request is made, not when a delayed clip fires. A
	/// sound scheduled with delay 2 therefore still plays if sound is switched off one second
	/// later.
	/// </summary>
	protected void playOneShot(AudioClip clip, float delay=0, float volume=1){
		if (clip==null) return;
		if (isOn()) {
			// Only an exact zero plays at once; any other delay, such as 0.5, goes through the
			// coroutine.
			if (delay==0) {
				sourceOneShot.PlayOneShot(clip, volume);
				return;
            }
			StartCoroutine(doPlayOneShotAfterDelay(clip, delay, volume));
        }
    }

	/// <summary>
	/// WaitForSeconds counts scaled time, so a changed Time.timeScale stretches or shortens the
	/// delay.
	/// </summary>
	protected System.Collections.IEnumerator doPlayOneShotAfterDelay(AudioClip clip, float delay, float volume=1) {
		yield return new WaitForSeconds(delay);
		sourceOneShot.PlayOneShot(clip, volume);
    }

	/// <summary>
	/// Loops the clip on sourceLoop1 and schedules stopLoop1 after duration seconds. A 3-second
	/// clip with duration 10, for example, repeats and is cut at 10 seconds. A zero or negative
	/// duration plays nothing.
	/// </summary>
	protected void playLoop1(AudioClip clip, float duration=1, float volume=1) {
		if (clip==null) return;
		if (duration<=0) return;
		if (isOn()) {
			// While a loop is already playing, the new request is dropped entirely, including its
			// duration; the first request's timer still decides when the loop ends.
			if (sourceLoop1.isPlaying) return;
			sourceLoop1.loop = true;
			sourceLoop1.clip = clip;
            sourceLoop1.Play();
			Invoke(nameof(stopLoop1), duration);
		}
    }
	/// <summary>
	/// When this is called early, CancelInvoke clears the pending timer so it cannot cut a later
	/// loop. When the timer itself calls this, the cancel has nothing to remove.
	/// </summary>
	protected void stopLoop1() {
        CancelInvoke(nameof(stopLoop1));
		sourceLoop1.Stop();		
	}

	/// <summary>
	/// Same rules as playLoop1, but on sourceLoop2 with its own stopLoop2 timer, so both loops can
	/// run at once.
	/// </summary>
	protected void playLoop2(AudioClip clip, float duration=1, float volume=1){
		if (clip==null) return;
		if (duration<=0) return;
		if (isOn()) {
			if (sourceLoop2.isPlaying) return;
			sourceLoop2.loop = true;
			sourceLoop2.clip = clip;
			sourceLoop2.Play();
			Invoke(nameof(stopLoop2), duration);
        }
    }
	protected void stopLoop2() {
        CancelInvoke(nameof(stopLoop2));
        sourceLoop2.Stop();
	}

	/// <summary>
	/// Each sound comes in two overloads with the same key; this one passes volume on to
	/// playOneShot.
	/// </summary>
	public void playAchievement(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("achievement"), delay, volume);
		}
    }
	/// <summary>
	/// A call with one argument binds to this overload, because C# prefers the candidate that needs
	/// no default filled in. It always plays at volume 1.
	/// </summary>
	public void playAchievement(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("achievement"), delay, 1);
		}
    }
	public void playBalanceMinus(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("balance_minus"), delay, volume);
		}
    }
	public void playBalanceMinus(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("balance_minus"), delay, 1);
		}
    }
	public void playBalancePlus(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("balance_plus"), delay, volume);
		}
    }
	public void playBalancePlus(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("balance_plus"), delay, 1);
		}
    }
	public void playEnter(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("enter"), delay, volume);
		}
    }
	public void playEnter(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("enter"), delay, 1);
		}
    }
	public void playGift(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("gift"), delay, volume);
		}
    }
	public void playGift(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("gift"), delay, 1);
		}
    }
	public void playMessage(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("message"), delay, volume);
		}
    }
	public void playMessage(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("message"), delay, 1);
		}
    }
	public void playMessageTable(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("message_table"), delay, volume);
		}
    }
	public void playMessageTable(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("message_table"), delay, 1);
		}
    }
	public void playToEnemy(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("to_enemy"), delay, volume);
		}
    }
	public void playToEnemy(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("to_enemy"), delay, 1);
		}
    }
	public void playToFriend(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("to_friend"), delay, volume);
		}
    }
	public void playToFriend(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("to_friend"), delay, 1);
		}
    }
	public void playUncheckEnemy(float delay=0, float volume=1) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("uncheck_enemy"), delay, volume);
		}
    }
	public void playUncheckEnemy(float delay=0) {
		if (m_soundLobbyStorage!=null) {
			playOneShot(m_soundLobbyStorage.getAudioClip("uncheck_enemy"), delay, 1);
		}
    }

	/// <summary>
	/// Billiards sounds need the billiards storage, which only setClubProject spawns, whether
	/// chosen directly or as the default.
	/// </summary>
	public void playBilliardLoose(float delay=0, float volume=1) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_loose"), delay, volume);
		}
    }
	public void playBilliardLoose(float delay=0) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_loose"), delay, 1);
		}
    }
	public void playBilliardKeyKick(float delay=0, float volume=1) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_keykick"), delay, volume);
		}
    }
	public void playBilliardKeyKick(float delay=0) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_keykick"), delay, 1);
		}
    }
	public void playBilliardBoardKick(float delay=0, float volume=1) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_boardkick"), delay, volume);
		}
    }
	public void playBilliardBoardKick(float delay=0) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_boardkick"), delay, 1);
		}
    }
	public void playBilliardBallBallSoft(float delay=0, float volume=1) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_ballball_soft"), delay, volume);
		}
    }
	public void playBilliardBallBallSoft(float delay=0) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_ballball_soft"), delay, 1);
		}
    }
	public void playBilliardBallBallSlow(float delay=0, float volume=1) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_ballball_slow"), delay, volume);
		}
    }
	public void playBilliardBallBallSlow(float delay=0) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_ballball_slow"), delay, 1);
		}
    }
	public void playBilliardBallBallLob(float delay=0, float volume=1) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_ballball_lob"), delay, volume);
		}
    }
	public void playBilliardBallBallLob(float delay=0) {
		if (m_soundBilliardsStorage!=null) {
			playOneShot(m_soundBilliardsStorage.getAudioClip("billiard_ballball_lob"), delay, 1);
		}
    }
	/// <summary>
	/// Card sounds need the card storage, which the club and card project set-ups spawn.
	/// </summary>
	public void playCardDeal(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_deal"), delay, volume);
		}
    }
	public void playCardDeal(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_deal"), delay, 1);
		}
    }
	public void playCardPrikup(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_prikup"), delay, volume);
		}
    }
	public void playCardPrikup(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_prikup"), delay, 1);
		}
    }
	public void playCardPut(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_put"), delay, volume);
		}
    }
	public void playCardPut(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_put"), delay, 1);
		}
    }
	public void playCardTake(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_take"), delay, volume);
		}
    }
	public void playCardTake(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_take"), delay, 1);
		}
    }
	public void playCardTrick(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_trick"), delay, volume);
		}
    }
	public void playCardTrick(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("card_trick"), delay, 1);
		}
    }
	public void playCardMaryazhMy(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("maryazh_my"), delay, volume);
		}
    }
	public void playCardMaryazhMy(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("maryazh_my"), delay, 1);
		}
    }
	public void playCardMaryazhOpponent(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("maryazh_opponent"), delay, volume);
		}
    }
	public void playCardMaryazhOpponent(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("maryazh_opponent"), delay, 1);
		}
    }

	public void playCardJoker(float delay=0, float volume=1) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("joker"), delay, volume);
		}
    }
	public void playCardJoker(float delay=0) {
		if (m_soundCardStorage!=null) {
			playOneShot(m_soundCardStorage.getAudioClip("joker"), delay, 1);
		}
    }

	/// <summary>
	/// Domino sounds need the domino storage from the club or domino set-ups.
	/// </summary>
	public void playDominoDobor(float delay=0, float volume=1) {
		if (m_soundDominoStorage!=null) {
			playOneShot(m_soundDominoStorage.getAudioClip("domino_dobor"), delay, volume);
		}
    }
	public void playDominoDobor(float delay=0) {
		if (m_soundDominoStorage!=null) {
			playOneShot(m_soundDominoStorage.getAudioClip("domino_dobor"), delay, 1);
		}
    }
	public void playDominoMove(float delay=0, float volume=1) {
		if (m_soundDominoStorage!=null) {
			playOneShot(m_soundDominoStorage.getAudioClip("domino_move"), delay, volume);
		}
    }
	public void playDominoMove(float delay=0) {
		if (m_soundDominoStorage!=null) {
			playOneShot(m_soundDominoStorage.getAudioClip("domino_move"), delay, 1);
		}
    }
	public void playDominoShuffle(float delay=0, float volume=1) {
		if (m_soundDominoStorage!=null) {
			playOneShot(m_soundDominoStorage.getAudioClip("domino_shuffle"), delay, volume);
		}
    }
	public void playDominoShuffle(float delay=0) {
		if (m_soundDominoStorage!=null) {
			playOneShot(m_soundDominoStorage.getAudioClip("domino_shuffle"), delay, 1);
		}
    }
	
	/// <summary>
	/// General game sounds come from the game base storage, which every set-up except the slot one
	/// spawns.
	/// </summary>
	public void playGameOffer(float delay=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("game_offer"), delay, volume);
		}
    }
	public void playGameOffer(float delay=0) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("game_offer"), delay, 1);
		}
    }
	public void playGameBegin(float delay=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("game_begin"), delay, volume);
		}
    }
	public void playGameBegin(float delay=0) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("game_begin"), delay, 1);
		}
    }
	public void playGameEnd(float delay=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("game_end"), delay, volume);
		}
    }
	public void playGameEnd(float delay=0) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("game_end"), delay, 1);
		}
    }
	public void playPlayerIn(float delay=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("player_in"), delay, volume);
		}
    }
	public void playPlayerIn(float delay=0) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("player_in"), delay, 1);
		}
    }
	/// <summary>
	/// playBetter has only the two-parameter form, so a call with just a delay plays at volume 1
	/// through its default.
	/// </summary>
	public void playBetter(float delay=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("better"), delay, volume);
		}
    }
	/// <summary>
	/// duration defaults to 0, which playLoop1 rejects, so callers must pass a positive duration
	/// for the timeout loop to sound. It runs on sourceLoop1 until that time passes or stopTimeout
	/// is called.
	/// </summary>
	public void playTimeout(float duration=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playLoop1(m_soundGameBaseStorage.getAudioClip("time_out"), duration, volume);
		}
    }
	/// <summary>
	/// One-argument calls bind here and use volume 1; the duration must still be positive.
	/// </summary>
	public void playTimeout(float duration=0) {
		if (m_soundGameBaseStorage!=null) {
			playLoop1(m_soundGameBaseStorage.getAudioClip("time_out"), duration, 1);
		}
    }
	/// <summary>
	/// Stops sourceLoop1 only if its current clip is named "time_out", so another clip set on that
	/// source is not cut.
	/// </summary>
	public void stopTimeout() {
		if (sourceLoop1.clip!=null && sourceLoop1.clip.name=="time_out") {
			// Cancelling the timer before stopping keeps an old stopLoop1 from ending the next
			// timeout loop early.
			CancelInvoke(nameof(stopLoop1));
			sourceLoop1.Stop();
		}
    }

	public void playFigureMove(float delay=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("figure_move"), delay, volume);
		}
    }
	public void playFigureMove(float delay=0) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("figure_move"), delay, 1);
		}
    }
	public void playPieceMove(float delay=0, float volume=1) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("piece_move"), delay, volume);
		}
    }
	public void playPieceMove(float delay=0) {
		if (m_soundGameBaseStorage!=null) {
			playOneShot(m_soundGameBaseStorage.getAudioClip("piece_move"), delay, 1);
		}
    }
	/// <summary>
	/// Nardi sounds need the nardi storage from the club or nardi set-ups.
	/// </summary>
	public void playNardiBlotToBar(float delay=0, float volume=1) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_blot_to_bar"), delay, volume);
		}
    }
	public void playNardiBlotToBar(float delay=0) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_blot_to_bar"), delay, 1);
		}
    }
	public void playNardiDice(float delay=0, float volume=1) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_dice"), delay, volume);
		}
    }
	public void playNardiDice(float delay=0) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_dice"), delay, 1);
		}
    }
	public void playNardiGoFirst(float delay=0, float volume=1) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_go_first"), delay, volume);
		}
    }
	public void playNardiGoFirst(float delay=0) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_go_first"), delay, 1);
		}
    }
	public void playNardiMove(float delay=0, float volume=1) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_move"), delay, volume);
		}
    }
	public void playNardiMove(float delay=0) {
		if (m_soundNardiStorage!=null) {
			playOneShot(m_soundNardiStorage.getAudioClip("nardi_move"), delay, 1);
		}
    }
	/// <summary>
	/// Poker sounds need the poker storage from the club or poker set-ups.
	/// </summary>
	public void playPokerBet(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_bet"), delay, volume);
		}
    }
	public void playPokerBet(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_bet"), delay, 1);
		}
    }
	public void playPokerCard(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_card"), delay, volume);
		}
    }
	public void playPokerCard(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_card"), delay, 1);
		}
    }
	public void playPokerCheck(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_check"), delay, volume);
		}
    }
	public void playPokerCheck(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_check"), delay, 1);
		}
    }
	public void playPokerClearBets(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_clear_bets"), delay, volume);
		}
    }
	public void playPokerClearBets(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_clear_bets"), delay, 1);
		}
    }
	public void playPokerFold(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_fold"), delay, volume);
		}
    }
	public void playPokerFold(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_fold"), delay, 1);
		}
    }
	public void playPokerWinBig(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_win_big"), delay, volume);
		}
    }
	public void playPokerWinBig(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_win_big"), delay, 1);
		}
    }
	public void playPokerWinOther(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_win_other"), delay, volume);
		}
    }
	public void playPokerWinOther(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_win_other"), delay, 1);
		}
    }
	public void playPokerWinSmall(float delay=0, float volume=1) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_win_small"), delay, volume);
		}
    }
	public void playPokerWinSmall(float delay=0) {
		if (m_soundPokerStorage!=null) {
			playOneShot(m_soundPokerStorage.getAudioClip("poker_win_small"), delay, 1);
		}
    }

	/// <summary>
	/// Only the club set-up spawns the Yahtzee storage. As with playTimeout, the default duration
	/// of 0 plays nothing; a positive duration loops the dice clip on sourceLoop2 at volume 1.
	/// </summary>
	public void playYahtzeeDices(float duration=0) {
		if (m_soundYahtzeeStorage!=null) {
			playLoop2(m_soundYahtzeeStorage.getAudioClip("yahtzee_dice"), duration, 1);
		}
    }
	public void stopYahtzeeDices() {
		// The same name check as stopTimeout, applied to sourceLoop2 with "yahtzee_dice".
		if (sourceLoop2.clip!=null && sourceLoop2.clip.name=="yahtzee_dice") {
			CancelInvoke(nameof(stopLoop2));
			sourceLoop2.Stop();
		}
    }
	/// <summary>
	/// The Yahtzee combination sounds exist only in the two-parameter form.
	/// </summary>
	public void playYahtzeeCombX2(float delay=0, float volume=1) {
		if (m_soundYahtzeeStorage!=null) {
			playOneShot(m_soundYahtzeeStorage.getAudioClip("yahtzee_comb_x2"), delay, volume);
		}
    }
	public void playYahtzeeComb(float delay=0, float volume=1) {
		if (m_soundYahtzeeStorage!=null) {
			playOneShot(m_soundYahtzeeStorage.getAudioClip("yahtzee_comb"), delay, volume);
		}
    }
	public void playYahtzeeCombNull(float delay=0, float volume=1) {
		if (m_soundYahtzeeStorage!=null) {
			playOneShot(m_soundYahtzeeStorage.getAudioClip("yahtzee_comb_null"), delay, volume);
		}
    }
}
}
