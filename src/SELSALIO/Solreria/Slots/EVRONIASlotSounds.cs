/*
 * Plays every sound of a slot game through four AudioSources: ordinary one-shots and loops on
 * source, fading win and reel-spin sounds on sourceFade, background and mode loops plus
 * combination cues on sourceDoubleLoop, and symbol and special cues on sourceSpecial. onCreate
 * must run first: it restores the saved sound switch and builds the lookup tables from clip names,
 * and the play methods that use those tables depend on them. Spin start and stop events set
 * m_isSpin, which Update reads each frame to lower or raise the background loop, while Update also
 * fades sourceFade and mutes or restores the loop when the toggle changes. Most play methods do
 * nothing when their clip is null or the sound toggle is off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots
{
    /// <summary>
    /// Holds the clips assigned in the inspector plus tables built from clip names; callers choose
    /// a sound by method, number or name, never by the clip itself.
    /// </summary>
    public class EVRONIASlotSounds : EVRONIAObject
    {
        public AudioSource source;
        public AudioSource sourceFade;
        public AudioSource sourceDoubleLoop;
        public AudioSource sourceSpecial;

        public AudioClip bet;
        public AudioClip bet_max;
        public AudioClip bigwin;

        public AudioClip bonus_attempt;
        public AudioClip bonus_end;
        public AudioClip bonus_loop;
        public AudioClip bonus_loop_super;
        public AudioClip bonus_win;
        public AudioClip bonus_win_super;
        public AudioClip bonus_lose;
        public AudioClip bonus_in;
        public AudioClip bonus_attempt_win;
        public AudioClip bonus_attempt_empty;
        public AudioClip bonus_turn;
        public AudioClip bonus_attempt_win_super;
        public AudioClip bonus_attempt_empty_super;
        public AudioClip bonus_turn_super;
        public AudioClip bonus_jackpot;
        public AudioClip bonus_zero;
        public AudioClip bonus_shoot;
        public AudioClip bonus_shoot_target;
        public AudioClip bonus_shoot_miss;

        public AudioClip timeout;

        public AudioClip[] bonus_in_array;
        public AudioClip[] bonus_win_array;
        public AudioClip[] bonus_attempt_win_array;
        public AudioClip[] bonus_attempt_lose_array;

        // combination
        public AudioClip[] combination_array;

        /// <summary>
        /// Maps each numeric id parsed from a repeat combination clip name to one clip; when two
        /// clips share an id, the first in combination_array is kept.
        /// </summary>
        protected Dictionary<int, AudioClip> m_combinationsRepeat;
        /// <summary>
        /// Maps each id parsed from a once combination clip name (one containing '-') to every clip
        /// that names it, so one id can hold several variants to pick from at random.
        /// </summary>
        protected Dictionary<int, List<AudioClip>> m_combinationsOnce;

        /// <summary>
        /// Busy flags keyed by the clip name before '-'; true while a clip of that group is still
        /// sounding, so repeated requests are ignored until the coroutine clears the flag.
        /// </summary>
        protected Dictionary<string, bool> m_combinationsOncePlaying;
        /// <summary>
        /// Busy flags keyed by the full repeat clip name, set and cleared the same way as the once
        /// flags.
        /// </summary>
        protected Dictionary<string, bool> m_combinationsRepeatPlaying;

        public AudioClip click;
        public AudioClip double_loop;
        public AudioClip double_lose;
        public AudioClip double_win;
        public AudioClip double_continue;
        public AudioClip double_exit;
        public AudioClip double_click;
        public AudioClip double_open;
        public AudioClip expanding;

        public AudioClip free_spin;
        public AudioClip free_spin_in;
        public AudioClip free_spin_stop;
        public AudioClip free_spin_result;

        public AudioClip line_priz;
        public AudioClip line_select;
        public AudioClip line_bonus;

        public AudioClip[] free_spin_array;

        public AudioClip hit;

        public AudioClip[] reel_jackpot_stop_array;

        public AudioClip line_win;

        public AudioClip reel_bonusstop_1;
        public AudioClip reel_bonusstop_2;
        public AudioClip reel_bonusstop_3;

        public AudioClip reel_scatterstop_1;
        public AudioClip reel_scatterstop_2;
        public AudioClip reel_scatterstop_3;

        public AudioClip reel_spin;
        public AudioClip reel_spin_1;
        public AudioClip reel_spin_2;
        public AudioClip reel_spin_3;
        public AudioClip reel_spin_4;
        public AudioClip reel_spin_5;
        public AudioClip slot_loop;

        public AudioClip reel_stop;
        public AudioClip reel_stop_1;
        public AudioClip reel_stop_2;
        public AudioClip reel_stop_3;
        public AudioClip reel_stop_4;
        public AudioClip reel_stop_5;

        public AudioClip reel_bonus_stopping;

        public AudioClip roulette;
        public AudioClip rgb_change_colors;
        public AudioClip rgb_coffin_empty;
        public AudioClip rgb_coffin_shuffle;
        public AudioClip rgb_coffin_start;

        // symbols
        public AudioClip[] symbol_array;
        /// <summary>
        /// Maps a symbol id, taken from the second '_' part of each symbol_array clip name, to its
        /// clip.
        /// </summary>
        protected Dictionary<int, AudioClip> m_symbolOnce;
        public AudioClip[] special_array;
        /// <summary>
        /// Maps the full clip name of each special_array entry to its clip; playSpecial looks up
        /// either a bare name or name + "_" + id.
        /// </summary>
        protected Dictionary<string, AudioClip> m_special;

        public AudioClip dice;

        public AudioClip win_1;
        public AudioClip win_2;
        public AudioClip win_3;

        public AudioClip[] m_combinations;

        public AudioClip wheel;

        /// <summary>
        /// Clip that Update fades out on sourceFade; null means sourceFade plays at its set volume
        /// with no fade.
        /// </summary>
        protected AudioClip m_clipFade;
        /// <summary>
        /// Base volume of the background slot loop; 0 until playSlotLoop first sets it, after which
        /// it stays at the last positive value given or the 0.5 default.
        /// </summary>
        protected float m_volumeSlotLoop = 0f;
        /// <summary>
        /// Loop volume saved when the toggle mutes sourceDoubleLoop, used to restore it when sound
        /// comes back on.
        /// </summary>
        protected float m_volumeLoopBeforeOff = 0f;

        public Toggle m_toggleSound;

        /// <summary>
        /// One-based index into free_spin_array chosen by a free-spin quest bonus; 0 means no fixed
        /// choice, so playFreespin rotates through the array instead.
        /// </summary>
        protected int m_freespinSoundId;
        /// <summary>
        /// Next position for the rotating free-spin sound, wrapped back to 0 at the end of
        /// free_spin_array.
        /// </summary>
        protected int m_freespinIndex;

        /// <summary>
        /// True between the spin start and spin stop events; Update lowers the loop volume while it
        /// is set.
        /// </summary>
        protected bool m_isSpin;
        /// <summary>
        /// Playback time of sourceFade at the previous frame, so Update can measure how far the
        /// clip advanced since then.
        /// </summary>
        protected float m_fadeTimePrev;
        /// <summary>
        /// Seconds of playback over which a fade drops the volume by 1.0.
        /// </summary>
        protected float m_fadeLength = 2.0f;

        /// <summary>
        /// Reads the saved switch value into the toggle, then builds the combination, symbol and
        /// special tables from clip names, then subscribes to events. Every entry of
        /// combination_array, symbol_array and special_array must be non-null, and each symbol name
        /// needs a '_' part.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();


            if(m_toggleSound != null)
            {
                // With nothing saved yet (load reporting failure) the default "1" leaves sound on.
                LGFileString str = new LGFileString();
                
                string val = "1";
                
                if(str.load(soundSwitchValue()))
                {
                    val = str.contentString();
                }

                m_toggleSound.isOn = val == "1";
            }

            m_freespinSoundId = 0;
            m_freespinIndex = 0;

            m_combinationsOncePlaying = new Dictionary<string, bool>();
            m_combinationsRepeatPlaying = new Dictionary<string, bool>();

            // create comb
            m_combinationsOnce = new Dictionary<int, List<AudioClip>>();
            m_combinationsRepeat = new Dictionary<int, AudioClip>();
            // A name such as "comb_3_7-2" goes to the once table: the part before '-' ("comb_3_7")
            // becomes the busy-flag key, and ids 3 and 7 each get this clip added. A name without
            // '-', such as "comb_4_5", maps ids 4 and 5 to the clip in the repeat table.
            for (int i = 0; i < combination_array.Length; i++)
            {
                string name = combination_array[i].name;
                AudioClip clip = combination_array[i];

                if(name.Contains("-"))
                {
                    string oname = name.Split('-')[0];
                    
                    if(!m_combinationsOncePlaying.ContainsKey(oname))
                    {
                        m_combinationsOncePlaying.Add(oname, false);
                    }

                    string[] splits = oname.Split('_');

                    // Starts at 1 because the first '_' part is a prefix, not an id.
                    for (int j = 1; j < splits.Length; j++)
                    {
                        int id = LGCommon.stringToInt(splits[j]);
                        if(!m_combinationsOnce.ContainsKey(id))
                        {
                            m_combinationsOnce.Add(id, new List<AudioClip>());
                        }

                        m_combinationsOnce[id].Add(clip);
                    }
                }
                else
                {                 
                    if(!m_combinationsRepeatPlaying.ContainsKey(name))
                    {
                        m_combinationsRepeatPlaying.Add(name, false);
                    }

                    string[] splits = name.Split('_');

                    for (int j = 1; j < splits.Length; j++)
                    {
                        int id = LGCommon.stringToInt(splits[j]);
                        // ContainsKey keeps the first clip for an id, so a later clip naming the
                        // same id is ignored.
                        if(!m_combinationsRepeat.ContainsKey(id))
                        {
                            m_combinationsRepeat.Add(id, clip);
                        }
                    }
                }
            }
            
            // symbols
            m_symbolOnce = new Dictionary<int, AudioClip>();
            for (int i = 0; i < symbol_array.Length; i++)
            {
                int symId = LGCommon.stringToInt(symbol_array[i].name.Split("_")[1]);
                AudioClip clip = symbol_array[i];
                // Dictionary.Add throws when two symbol clips parse to the same id, so symbol ids
                // must be unique.
                m_symbolOnce.Add(symId, clip);
            }
            
            // specials
            m_special = new Dictionary<string, AudioClip>();
            for (int i = 0; i < special_array.Length; i++)
            {
                string name = special_array[i].name;
                AudioClip clip = special_array[i];

                // Clip names must be unique for the same reason: Add throws on a repeated key.
                m_special.Add(name, clip);
            }


            // These handlers stay registered until onRetire removes every subscription.
            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/spin/Stop", onSpinStop);

            eventSign("/event/slot/bonus/end", onBonusEnd);

        }

        protected void onSpinStart(LGEvent e)
        {
            m_isSpin = true;
        }
        protected void onSpinStop(LGEvent e)
        {
            m_isSpin = false;
        }

        /// <summary>
        /// Only the free-spin quest bonus changes the free-spin sound; its data must be a boxed
        /// int, which selects a 1-based entry of free_spin_array for playFreespin.
        /// </summary>
        protected void onBonusEnd(LGEvent e)
        {
            VELDETOSlotBonusOrGambleResult b = e.m_data as VELDETOSlotBonusOrGambleResult;

            if(b.id() == VELDETOSlotModel.BONUS_FREESPIN_QUEST)
            {
                m_freespinSoundId = (int)b.data();
            }
        }

        protected override void onRetire()
        {
            eventUnsignAll();

            base.onRetire();
        }

        /// <summary>
        /// Storage key shared by onCreate, which reads the switch, and soundSwitch, which writes
        /// it.
        /// </summary>
        string soundSwitchValue()
        {
            return "slot/sound/switch/value";
        }

        /// <summary>
        /// Saves the toggle as "1" or "0", so the next onCreate restores it, and resumes a loop
        /// that still has a clip assigned but had stopped. Needs m_toggleSound assigned.
        /// </summary>
        public void soundSwitch()
        {
            LGFileString str = new LGFileString();
            str.contentStringSet(m_toggleSound.isOn ? "1" : "0");
            str.save(soundSwitchValue());

            if(m_toggleSound.isOn && sourceDoubleLoop != null && sourceDoubleLoop.clip != null && !sourceDoubleLoop.isPlaying)
            {
                sourceDoubleLoop.Play();
            }
        }

        /// <summary>
        /// With no toggle assigned, sound counts as on.
        /// </summary>
        protected bool isOn()
        {
            if(m_toggleSound == null)
            {
                return true;
            }

            return m_toggleSound.isOn;
        }

        /// <summary>
        /// Stops the one-shot, fade and special sources; sourceDoubleLoop and its loop keep
        /// playing.
        /// </summary>
        public void stop()
        {
            source.Stop();
            sourceFade.Stop();
            sourceSpecial.Stop();
        }

        public bool isCombinationsRepeat()
        {
            return m_combinationsRepeat.Count > 0;
        }

        public bool isCombinationsOnce()
        {
            return m_combinationsOnce.Count > 0;
        }

        public bool isCombinationSoundRepeat(int id)
        {
            return m_combinationsRepeat.ContainsKey(id);
        }
        
        public bool isCombinationSoundOnce(int id)
        {
            return m_combinationsOnce.ContainsKey(id);
        }

        /// <summary>
        /// Returns the busy-flag key for an id, taken from the first clip stored under that id with
        /// any "-suffix" removed; null for an unknown id.
        /// </summary>
        public string combinationSoundOnceName(int id)
        {
            if(!m_combinationsOnce.ContainsKey(id))
            {
                return null;
            }

            string name = m_combinationsOnce[id][0].name;
            if(name.Contains("-"))
            {
                name = name.Split('-')[0];
            }

            return name;
        }
        
        public string combinationSoundRepeatName(int id)
        {
            if(!m_combinationsRepeat.ContainsKey(id))
            {
                return null;
            }

            return m_combinationsRepeat[id].name;
        }

        /// <summary>
        /// Uses only the second '_' part of the name as the id, so "comb_3_7" plays id 3.
        /// </summary>
        public void playCombinationOnceForName(string name)
        {
            int id = LGCommon.stringToInt(name.Split('_')[1]);
            playCombinationOnce(id);
        }

        public void playCombinationRepeatForName(string name)
        {
            int id = LGCommon.stringToInt(name.Split('_')[1]);
            playCombinationRepeat(id);
        }


        /// <summary>
        /// Picks a random variant for the id, but the busy flag comes from the first clip in the
        /// list, so variants under one id share that clip's flag. While the flag is set, further
        /// calls do nothing. The flag is set and the timer started even when sound is off.
        /// </summary>
        public void playCombinationOnce(int id)
        {
            if(!m_combinationsOnce.ContainsKey(id))
            {
                return;
            }
            
            List<AudioClip> clips = m_combinationsOnce[id];
            // Random.Range with ints excludes the upper bound, so the index is always within the
            // list.
            int index = UnityEngine.Random.Range(0, clips.Count);
            AudioClip clip = clips[index];

            string name = combinationSoundOnceName(id);

            if(!m_combinationsOncePlaying[name])
            {
                m_combinationsOncePlaying[name] = true;

                playOneShotCombination(clip);
                
                StartCoroutine(onPlayCombinationOnce(name, clip.length));
            } 
        }

        /// <summary>
        /// Clears the busy flag once the clip's length in seconds has passed, letting the same
        /// group play again.
        /// </summary>
        IEnumerator onPlayCombinationOnce(string name, float time)
        {
            yield return new WaitForSeconds(time);
            
            m_combinationsOncePlaying[name] = false;
        }

        /// <summary>
        /// Same gating as playCombinationOnce, but with a single clip per id and a flag keyed by
        /// that clip's full name.
        /// </summary>
        public void playCombinationRepeat(int id)
        {
            if(!m_combinationsRepeat.ContainsKey(id))
            {
                return;
            }
            
            AudioClip clip = m_combinationsRepeat[id];

            string name = combinationSoundRepeatName(id);

            if(!m_combinationsRepeatPlaying[name])
            {
                m_combinationsRepeatPlaying[name] = true;

                playOneShotCombination(clip);
                
                StartCoroutine(onPlayCombinationRepeat(name, clip.length));
            }      
        }

        IEnumerator onPlayCombinationRepeat(string name, float t)
        {
            yield return new WaitForSeconds(t);

            m_combinationsRepeatPlaying[name] = false;
        }

        /// <summary>
        /// Plays combination cues on sourceDoubleLoop, layered over whatever loop it holds;
        /// prevStop stops that loop and clears its clip first.
        /// </summary>
        protected void playOneShotCombination(AudioClip clip, bool prevStop = false)
        {
            if(clip == null)
            {
                return;
            }
            
            if(isOn())
            {
                if(prevStop)
                {
                    sourceDoubleLoop.Stop();
                    sourceDoubleLoop.clip = null;
                }

                sourceDoubleLoop.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Plays the symbol's clip on sourceSpecial; an unknown id, sound off or a missing
        /// sourceSpecial all do nothing.
        /// </summary>
        public void playSymbolOnce(int id)
        {
            if(!m_symbolOnce.ContainsKey(id)) 
            {
                return;
            }

            if(!isOn())
            {
                return;
            }

            if(sourceSpecial == null)
            {
                return;
            }

            AudioClip clip = m_symbolOnce[id];
            sourceSpecial.PlayOneShot(clip);
        }

        /// <summary>
        /// Looks up name + "_" + id, so ("x", 2) plays the clip named "x_2".
        /// </summary>
        public void playSpecial(string name, int id)
        {
            if(!m_special.ContainsKey(name + "_" + id.ToString()))
            {
                return;
            }

            if(!isOn())
            {
                return;
            }

            if(sourceSpecial == null)
            {
                return;
            }

            AudioClip clip = m_special[name + "_" + id.ToString()];
            sourceSpecial.PlayOneShot(clip);
        }
        /// <summary>
        /// Looks up the exact clip name; volume scales this one-shot only.
        /// </summary>
        public void playSpecial(string name, float volume = 1)
        {
            if(!m_special.ContainsKey(name))
            {
                return;
            }

            if(!isOn())
            {
                return;
            }

            if(sourceSpecial == null)
            {
                return;
            }

            AudioClip clip = m_special[name];
            sourceSpecial.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// Shared path for nearly every sound: a one-shot on source, skipped for a null clip or
        /// when sound is off. prevStop first stops source and clears its clip, which ends a loop
        /// started with playLoop.
        /// </summary>
        protected void playOneShot(AudioClip clip, bool prevStop = false)
        {
            if(clip == null)
            {
                return;
            }

            if(isOn())
            {
                if(prevStop)
                {
                    source.Stop();
                    source.clip = null;
                }

                source.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// The clip only guards against null: any non-null clip stops source entirely and clears
        /// its clip, whatever is playing.
        /// </summary>
        protected void stopOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }

            if(isOn())
            {
                if(source != null)
                {
                    source.Stop();
                    source.clip = null;
                }
            }
        }

        /// <summary>
        /// Replaces source's clip with a looping one; source.loop stays true afterwards until
        /// something changes it.
        /// </summary>
        protected void playLoop(AudioClip clip, bool prevStop = false)
        {
            if (clip == null)
            {
                return;
            }

            if(isOn())
            {
                if (prevStop)
                {
                    source.Stop();
                    source.clip = null;
                }

                source.loop = true;
                source.clip = clip;
                source.Play();
            }
        }

        /// <summary>
        /// Does nothing when no clip is assigned, so calling it twice is harmless.
        /// </summary>
        public void stopLoop()
        {
            if (source == null)
            {
                return;
            }
            
            if (source.clip == null)
            {
                return;
            }

            source.Stop();
            source.clip = null;
        }

        /// <summary>
        /// A positive volume becomes the new base; otherwise the stored base is kept, or 0.5 is
        /// used if none was set. The source plays at base × 0.03, so the default gives 0.015. The
        /// clip is assigned even with sound off, so soundSwitch or Update can start or restore it
        /// later.
        /// </summary>
        public void playSlotLoop(float volume = -1)
        {
            if(volume > 0)
            {
                m_volumeSlotLoop = volume;
            }
            else if(m_volumeSlotLoop <= 0)
            {
                m_volumeSlotLoop = 0.5f;
            }

            if(sourceDoubleLoop == null)
            {
                return;
            }

            if(slot_loop == null)
            {
                return;
            }
            
            sourceDoubleLoop.clip = slot_loop;
            sourceDoubleLoop.volume = m_volumeSlotLoop * 0.03f;
            sourceDoubleLoop.loop = true;
            if(isOn())
            {
                sourceDoubleLoop.Play();
            }
        }

        /// <summary>
        /// CancelInvoke cancels every pending Invoke on this component, including a delayed
        /// continueDoubleLoopLocal, before the loop is stopped and its clip cleared. A source with
        /// no clip returns before that, leaving pending Invokes in place.
        /// </summary>
        public void stopSlotLoop()
        {
            if (sourceDoubleLoop == null)
            {
                return;
            }
            
            if (sourceDoubleLoop.clip == null)
            {
                return;
            }

            CancelInvoke();

            sourceDoubleLoop.Stop();
            sourceDoubleLoop.clip = null;
        }

        /// <summary>
        /// Replaces the slot loop with double_loop at the given volume; stopSlotLoop runs first, so
        /// the slot loop is gone even if double_loop is missing.
        /// </summary>
        public void playDoubleLoop(float volume)
        {
            stopSlotLoop();

            if(sourceDoubleLoop == null)
            {
                return;
            }

            if(double_loop == null)
            {
                return;
            }

            sourceDoubleLoop.clip = double_loop;
            sourceDoubleLoop.volume = volume;
            sourceDoubleLoop.loop = true;

            if(isOn())
            {
                sourceDoubleLoop.Play();
            }
        }

        /// <summary>
        /// With a delay, the loop is stopped now and restarted later through Invoke, which finds
        /// continueDoubleLoopLocal by name, so renaming that method breaks delayed restarts.
        /// Nothing happens while sound is off.
        /// </summary>
        public void continueDoubleLoop(float delay = 0)
        {
            if(sourceDoubleLoop == null)
            {
                return;
            }

            if(!isOn())
            {
                return;
            }
            
            if(delay > 0)
            {
                sourceDoubleLoop.Stop();
                Invoke("continueDoubleLoopLocal", delay);
            }
            else
            {
                continueDoubleLoopLocal();
            }
        }

        /// <summary>
        /// Each call raises the loop volume by 0.2. A loop whose clip was cleared restarts
        /// double_loop at 0.2 and plays at 0.4, while an existing volume of 0.3 becomes 0.5.
        /// </summary>
        protected void continueDoubleLoopLocal()
        {
            if(sourceDoubleLoop == null)
            {
                return;
            }

            if(!isOn())
            {
                return;
            }

            if(sourceDoubleLoop.clip == null)
            {
                sourceDoubleLoop.clip = double_loop;
                sourceDoubleLoop.volume = 0.2f;
            }

            float vol = sourceDoubleLoop.volume;
            sourceDoubleLoop.volume = vol + 0.2f;
            sourceDoubleLoop.loop = true;

            if(sourceDoubleLoop == null)
            {
                return;
            }

            if(isOn())
            {
                sourceDoubleLoop.Play();
            }
        }

        /// <summary>
        /// Clears the loop and, unless told otherwise, brings back the slot loop at its stored base
        /// volume.
        /// </summary>
        public void stopDoubleLoop(bool startSlotLoop = true)
        {
            if (sourceDoubleLoop == null)
            {
                return;
            }
            
            if (sourceDoubleLoop.clip == null)
            {
                return;
            }

            CancelInvoke();

            sourceDoubleLoop.Stop();
            sourceDoubleLoop.clip = null;

            if(startSlotLoop)
            {
                playSlotLoop();
            }
        }

        /// <summary>
        /// Swaps the slot loop for bonus_loop at the given volume; stopBonusLoop reverses this.
        /// </summary>
        public void playBonusLoop(float volume)
        {
            stopSlotLoop();

            if(sourceDoubleLoop == null)
            {
                return;
            }

            if(bonus_loop == null)
            {
                return;
            }

            sourceDoubleLoop.clip = bonus_loop;
            sourceDoubleLoop.volume = volume;
            sourceDoubleLoop.loop = true;

            if(isOn())
            {
                sourceDoubleLoop.Play();
            }
        }
        

        public void stopBonusLoop()
        {
            if (sourceDoubleLoop == null)
            {
                return;
            }
            
            if (sourceDoubleLoop.clip == null)
            {
                return;
            }

            CancelInvoke();

            sourceDoubleLoop.Stop();
            sourceDoubleLoop.clip = null;

            playSlotLoop();
        }

        /// <summary>
        /// wheel is assigned without a null check, so a missing wheel clip leaves the source with
        /// no clip to play.
        /// </summary>
        public void playWheelLoop(float volume = 1)
        {
            stopSlotLoop();

            if(sourceDoubleLoop == null)
            {
                return;
            }

            sourceDoubleLoop.clip = wheel;
            sourceDoubleLoop.volume = volume;
            sourceDoubleLoop.loop = true;

            if(isOn())
            {
                sourceDoubleLoop.Play();
            }
        }

        public void stopWheelLoop()
        {
            if (sourceDoubleLoop == null)
            {
                return;
            }
            
            if (sourceDoubleLoop.clip == null)
            {
                return;
            }

            CancelInvoke();

            sourceDoubleLoop.Stop();
            sourceDoubleLoop.clip = null;

            playSlotLoop();
        }

        public void playBonusSuperLoop(float volume)
        {
            stopSlotLoop();

            if(sourceDoubleLoop == null)
            {
                return;
            }

            if(bonus_loop_super == null)
            {
                return;
            }

            sourceDoubleLoop.clip = bonus_loop_super;
            sourceDoubleLoop.volume = volume;
            sourceDoubleLoop.loop = true;

            if(isOn())
            {
                sourceDoubleLoop.Play();
            }
        }

        /// <summary>
        /// Stops the loop without clearing its clip; playSlotLoop then replaces the clip when
        /// slot_loop is assigned.
        /// </summary>
        public void stopBonusSuperLoop()
        {
            if (sourceDoubleLoop == null)
            {
                return;
            }
            
            if (sourceDoubleLoop.clip == null)
            {
                return;
            }

            CancelInvoke();

            sourceDoubleLoop.Stop();

            playSlotLoop();
        }


        /// <summary>
        /// Starts sourceFade at 0.9 and records its playback time so Update's first fade step
        /// measures from here.
        /// </summary>
        protected void playFade()
        {
            if(isOn())
            {
                sourceFade.volume = 0.9f;
                sourceFade.Play();

                m_fadeTimePrev = sourceFade.time;
            }
        }



        public void playBet()
        {
            playOneShot(bet);
        }
        
        public void playBetMax()
        {
            playOneShot(bet_max);
        }

        public void playBigwin()
        {
            playOneShot(bigwin);
        }


        public void playRoulette()
        {
            playOneShot(roulette);
        }

        public void playReelBonusStopping()
        {
            playOneShot(reel_bonus_stopping);
        }


        public void playDoubleClick()
        {
            playOneShot(double_click);
        }

        public void playDoubleOpen()
        {
            playOneShot(double_open);
        }

        public void playBonusAttempt(bool prevStop = false)
        {
            playOneShot(bonus_attempt, prevStop);
        }

        /// <summary>
        /// A single bonus_attempt_win clip takes precedence; otherwise id picks a 1-based entry, so
        /// id 2 plays index 1, and 0 or an id past the array end plays nothing.
        /// </summary>
        public void playBonusAttemptWin(int id = 0, bool prevStop = false)
        {
            if(bonus_attempt_win != null)
            {                   
                playOneShot(bonus_attempt_win, prevStop);
                
                return;
            }

            if(id > 0 && bonus_attempt_win_array.Length >= id)
            {
                playOneShot(bonus_attempt_win_array[id - 1], prevStop);
            }
        }


        /// <summary>
        /// Same selection as playBonusAttemptWin, using bonus_attempt_empty and the lose array.
        /// </summary>
        public void playBonusAttemptLose(int id = 0, bool prevStop = false)
        {
            if (bonus_attempt_empty != null)
            {                   
                playOneShot(bonus_attempt_empty, prevStop);
                
                return;
            }

            if(id > 0 && bonus_attempt_lose_array.Length >= id)
            {
                playOneShot(bonus_attempt_lose_array[id - 1], prevStop);
            }
        }

        public void playBonusEnd(bool prevStop = false)
        {
            playOneShot(bonus_end, prevStop);
        }

        public void playBonusLose(bool prevStop = false)
        {
            playOneShot(bonus_lose, prevStop);
        }

        public void playBonusShoot(bool prevStop = false)
        {
            playOneShot(bonus_shoot, prevStop);
        }

        public void playBonusShootTarget(bool prevStop = false)
        {
            playOneShot(bonus_shoot_target, prevStop);
        }

        public void playBonusShootMiss(bool prevStop = false)
        {
            playOneShot(bonus_shoot_miss, prevStop);
        }



        public void playBonusJackpot()
        {
            playOneShot(bonus_jackpot);
        }

        public void playBonusZero()
        {
            playOneShot(bonus_zero);
        }

        /// <summary>
        /// Same precedence: bonus_win if set, otherwise the 1-based entry of bonus_win_array.
        /// </summary>
        public void playBonusWin(int id = 0, bool prevStop = false)
        {
            if(bonus_win != null)
            {                   
                playOneShot(bonus_win, prevStop);
                
                return;
            }

            if(id > 0 && bonus_win_array.Length >= id)
            {
                playOneShot(bonus_win_array[id - 1], prevStop);
            }
        }

        public void playBonusSuperWin(bool prevStop = false)
        {
            playOneShot(bonus_win_super, prevStop);
        }

        public void playBonusTurn(bool prevStop = false)
        {
            playOneShot(bonus_turn, prevStop);
        }

        public void playBonusSuperAttemptWin(bool prevStop = false)
        {
            playOneShot(bonus_attempt_win_super, prevStop);
        }


        public void playBonusSuperAttemptLose(bool prevStop = false)
        {
            playOneShot(bonus_attempt_empty_super, prevStop);
        }


        
        public void playBonusSuperTurn(bool prevStop = false)
        {
            playOneShot(bonus_turn_super, prevStop);
        }


        public void playExpanding()
        {
            playOneShot(expanding);
        }

        public void playClick()
        {
            playOneShot(click);
        }

        public void playDice()
        {
            playOneShot(dice);
        }

        public void playDiceLoop()
        {
            playLoop(dice);
        }

        public void playHit()
        {
            playOneShot(hit);
        }

        public void playRGBChangeColors()
        {
            playOneShot(rgb_change_colors);
        }

        public void playRGBCoffinEmpty()
        {
            playOneShot(rgb_coffin_empty);
        }

        public void playRGBCoffinShuffle()
        {
            playOneShot(rgb_coffin_shuffle);
        }

        public void playRGBCoffinStart()
        {
            playOneShot(rgb_coffin_start);
        }

        public void playDoubleLose()
        {
            playOneShot(double_lose);
        }

        /// <summary>
        /// Returns the clip length in seconds so a caller can wait for it to finish, or 0 when
        /// there is no clip.
        /// </summary>
        public float playDoubleWin()
        {
            if(double_win == null)
            {
                return 0;
            }

            playOneShot(double_win);

            if(double_win != null)
            {
                return double_win.length;
            }

            return 0.1f;
        }


        public void playDoubleContinue()
        {
            playOneShot(double_continue);
        }

        public void playDoubleExit()
        {
            // Passes prevStop, so a loop playing on source ends before the exit sound.
            playOneShot(double_exit, true); // prev stop
        }



        public void freespinSoundIdSet(int id)
        {
            m_freespinSoundId = id;
        }

        /// <summary>
        /// Three modes in order: a fixed 1-based entry chosen by the bonus, then rotation through
        /// free_spin_array, then the single free_spin clip. With three entries and no fixed id,
        /// calls play indexes 0, 1, 2, 0 and so on. Returns the played clip's length, or 0.1 when
        /// the chosen clip is null.
        /// </summary>
        public float playFreespin()
        {
            // An id past the array end falls through to rotation instead of playing nothing.
            if(m_freespinSoundId > 0 && free_spin_array.Length >= m_freespinSoundId)
            {
                playOneShot(free_spin_array[m_freespinSoundId - 1]);
                if(free_spin_array[m_freespinSoundId - 1] != null)
                {
                    return free_spin_array[m_freespinSoundId - 1].length;
                }
                return 0.1f;
            }
            else if(free_spin_array.Length > 0)
            {
                playOneShot(free_spin_array[m_freespinIndex]);

                float len = free_spin_array[m_freespinIndex].length;

                m_freespinIndex++;
                if(m_freespinIndex >= free_spin_array.Length)
                {
                    m_freespinIndex = 0;
                }

                return len;
            }

            playOneShot(free_spin);

            if(free_spin != null)
            {
                return free_spin.length;
            }

            return 0.1f;
        }
        /// <summary>
        /// Returns the clip length for timing, or 0.1 when free_spin_in is not assigned.
        /// </summary>
        public float playFreespinIn()
        {
            playOneShot(free_spin_in);

            if(free_spin_in != null)
            {
                return free_spin_in.length;
            }

            return 0.1f;
        }

        /// <summary>
        /// Needs free_spin_in assigned; unlike playFreespinIn it has no null fallback.
        /// </summary>
        public float freespinInLength()
        {
            return free_spin_in.length;
        }

        /// <summary>
        /// A Unity object converts to false when null, so a missing or zero-length free_spin_stop
        /// falls back to an ordinary reel-stop sound.
        /// </summary>
        public void playFreespinStop()
        {
            if(free_spin_stop && free_spin_stop.length > 0)
            {
                playOneShot(free_spin_stop);
            }
            else
            {
                playReelStop();
            }
        }
        public void playFreespinResult()
        {
            if(free_spin_result && free_spin_result.length > 0)
            {
                playOneShot(free_spin_result);
            }
        }

        public bool isFreespinResultSound()
        {
            return free_spin_result && free_spin_result.length > 0;
        }

        public bool isFreespinInSound()
        {
            return free_spin_in && free_spin_in.length > 0;
        }

        /// <summary>
        /// Uses the longest run of assigned clips starting at reel_stop_1: with 1, 2 and 3 set and
        /// 4 missing it picks at random among three, even if reel_stop_5 is set. Only when
        /// reel_stop_1 is missing does the single reel_stop clip play.
        /// </summary>
        public void playReelStop()
        {
            if(reel_stop_1 != null && reel_stop_2 != null && reel_stop_3 != null && reel_stop_4 != null && reel_stop_5 != null)
            {
                reelStop(5);
            }
            else if(reel_stop_1 != null && reel_stop_2 != null && reel_stop_3 != null && reel_stop_4 != null)
            {
                reelStop(4);
            }
            else if(reel_stop_1 != null && reel_stop_2 != null && reel_stop_3 != null)
            {
                reelStop(3);
            }
            else if(reel_stop_1 != null && reel_stop_2 != null)
            {
                reelStop(2);
            }
            else if(reel_stop_1 != null)
            {
                playOneShot(reel_stop_1);
            }
            else if(reel_stop != null)
            {
                playOneShot(reel_stop);
            }
        
        }

        /// <summary>
        /// Random.Range(1, range + 1) excludes its upper bound, so n falls in 1..range.
        /// </summary>
        protected void reelStop(int range)
        {
            int n = UnityEngine.Random.Range(1, range + 1);
            if(n == 1)
            {
                playOneShot(reel_stop_1);
            }
            else if(n == 2)
            {
                playOneShot(reel_stop_2);
            }
            else if(n == 3)
            {
                playOneShot(reel_stop_3);
            }
            else if(n == 4)
            {
                playOneShot(reel_stop_4);
            }
            else if(n == 5)
            {
                playOneShot(reel_stop_5);
            }
        }

        public void playLinePriz()
        {
            playOneShot(line_priz);
        }

        
        public void playLineSelect()
        {
            playOneShot(line_select);
        }

        public void playTimeout()
        {
            playOneShot(timeout);
        }

        /// <summary>
        /// c is 1-based and clamped to the array: 7 with five clips plays the last one, while 0, a
        /// negative value or an empty array plays nothing.
        /// </summary>
        public void playCombination(int c)
        {
            if(c > m_combinations.Length)
            {
                c = m_combinations.Length;
            }

            if(c < 1)
            {
                return;
            }

            playOneShot(m_combinations[c - 1]);
        }

        /// <summary>
        /// bonusId 0 plays bonus_in. A positive id still prefers bonus_in, then searches
        /// bonus_in_array for a clip whose name after '-' parses to the id, so "x-2" matches 2.
        /// Each clip there must contain '-'. A negative id, or no match, plays nothing and returns
        /// 0.
        /// </summary>
        public float playBonusIn(int bonusId = 0)
        {
            if(bonusId == 0)
            {
                playOneShot(bonus_in);
                if(bonus_in != null)
                {
                    return bonus_in.length;
                }
                return 0;
            }
            else if(bonusId > 0)
            {
                if(bonus_in != null)
                {                   
                    playOneShot(bonus_in);
                    
                    return bonus_in.length;
                }

                if(bonus_in_array == null || bonus_in_array.Length == 0)
                {
                    return 0;
                }

                for (int i = 0; i < bonus_in_array.Length; i++)
                {
                    AudioClip clip = bonus_in_array[i];
                    int soundId = LGCommon.stringToInt(clip.name.Split('-')[1]);

                    if(soundId == bonusId)
                    {
                        playOneShot(clip);
                        
                        return clip.length;
                    }
                }

                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Needs bonus_in assigned; there is no null fallback.
        /// </summary>
        public float bonusInLength()
        {
            return bonus_in.length;
        }

        public void playLineBonus()
        {
            if(line_bonus && line_bonus.length > 0)
            {
                playOneShot(line_bonus);
            }
        }

        public void playLineWin()
        {
            playOneShot(line_win);
        }

        /// <summary>
        /// Without fade, win 1–3 is a one-shot on source. With fade, the clip goes to sourceFade
        /// and becomes m_clipFade, so Update fades it out over about two seconds. With fade, a num
        /// outside 1..3 replays the previous m_clipFade.
        /// </summary>
        public void playSizeWin(int num, bool fade = false)
        {
            if(!fade)
            {

                if(num == 1)
                {
                    playOneShot(win_1);
                }
                else if(num == 2)
                {
                    playOneShot(win_2);
                }
                else if(num == 3)
                {
                    playOneShot(win_3);
                }
            }
            else
            {
                if(num == 1)
                {
                    m_clipFade = win_1;
                }
                else if(num == 2)
                {
                    m_clipFade = win_2;
                }
                else if(num == 3)
                {
                    m_clipFade = win_3;
                }

                sourceFade.Stop();
                sourceFade.clip = m_clipFade;

                playFade();
            }
        }

        /// <summary>
        /// Runs each frame: fades sourceFade, follows the toggle on sourceDoubleLoop, then lowers
        /// the loop during spins or raises it back afterwards.
        /// </summary>
        void Update()
        {
            if(sourceFade.isPlaying)
            {
                if(m_clipFade != null)
                {
                    // The volume drops by playback time elapsed over m_fadeLength, so starting at
                    // 0.9 it loses 0.5 per second and stops once below 0.02, about 1.76 s after
                    // starting.
                    float dt = (sourceFade.time - m_fadeTimePrev) / m_fadeLength;
                    sourceFade.volume -= dt;

                    m_fadeTimePrev = sourceFade.time;

                    if(sourceFade.volume < 0.02)
                    {
                        sourceFade.Stop();
                    }
                }
            }

            if(sourceDoubleLoop == null)
            {
                return;
            }

            // While sound is off the loop keeps playing silently, and its volume is saved before
            // zeroing. Because this repeats every frame, later frames save 0, so a restore usually
            // falls back to m_volumeSlotLoop.
            if(!isOn() && sourceDoubleLoop.isPlaying)
            {
                m_volumeLoopBeforeOff = sourceDoubleLoop.volume;
                sourceDoubleLoop.volume = 0;
                return;
            }

            // Any playing loop at 0.1 volume or below is set to the saved volume, or to
            // m_volumeSlotLoop when none was saved. The slot loop's start volume of base × 0.03 is
            // within this range.
            if(isOn() && sourceDoubleLoop.isPlaying && sourceDoubleLoop.volume <= 0.1f)
            {
                if(m_volumeLoopBeforeOff == 0)
                {
                    m_volumeLoopBeforeOff = m_volumeSlotLoop;
                }

                sourceDoubleLoop.volume = m_volumeLoopBeforeOff;
            }
            
            if(m_isSpin)
            {
                if(sourceDoubleLoop.isPlaying)
                {
                    // During a spin, a loop at or above base − 0.05 loses 10% per frame, so from
                    // 0.5 it steps to 0.45 and then about 0.405, where it stays.
                    if(sourceDoubleLoop.volume >= m_volumeSlotLoop - 0.05f)
                    {
                        sourceDoubleLoop.volume *= 0.9f;
                    }
                }
            }
            else
            {
                if(sourceDoubleLoop.isPlaying)
                {
                    if(sourceDoubleLoop.volume < m_volumeSlotLoop)
                    {
                        // After a spin only the slot_loop clip rises 10% per frame until it
                        // reaches the base, and it may overshoot by up to 10%; other loops keep
                        // their lowered volume.
                        if(sourceDoubleLoop.clip == slot_loop)
                        {
                            sourceDoubleLoop.volume *= 1.1f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// num is 1-based and must be within reel_jackpot_stop_array, since the index is not
        /// bounds-checked.
        /// </summary>
        public void playJackpotStop(int num)
        {
            if(reel_jackpot_stop_array[num - 1] != null)
            {
                playOneShot(reel_jackpot_stop_array[num - 1]);
            }
        }

        public void playReelBonusStop(int num)
        {
            if(num == 1)
            {
                playOneShot(reel_bonusstop_1);
            }
            else if(num == 2)
            {
                playOneShot(reel_bonusstop_2);
            }
            else if(num == 3)
            {
                playOneShot(reel_bonusstop_3);
            }
        }

        /// <summary>
        /// Each of the three scatter stops falls back to an ordinary reel stop when its clip is
        /// missing; other nums play nothing.
        /// </summary>
        public void playReelScatterStop(int num = 1)
        {
            if(num == 1)
            {
                if(reel_scatterstop_1 == null)
                {
                    playReelStop();
                }
                else
                {
                    playOneShot(reel_scatterstop_1);
                }
            }
            else if(num == 2)
            {
                if(reel_scatterstop_2 == null)
                {
                    playReelStop();
                }
                else
                {
                    playOneShot(reel_scatterstop_2);
                }
            }
            else if(num == 3)
            {
                if(reel_scatterstop_3 == null)
                {
                    playReelStop();
                }
                else
                {
                    playOneShot(reel_scatterstop_3);
                }
            }
        }

        /// <summary>
        /// num 0 plays the free-spin sound instead. Autoplay plays the reel clip as a one-shot on
        /// source; otherwise it goes on sourceFade at 0.9 without fading, and fadeReelSpin can fade
        /// it later.
        /// </summary>
        public void playReelSpin(int num = 1, bool autoplay = false)
        {
            if(num == 0)
            {
                playFreespin();
                return;
            }

            if(autoplay)
            {
                if(num == 1)
                {
                    playOneShot(reel_spin_1);
                }
                else if(num == 2)
                {
                    playOneShot(reel_spin_2);
                }
                else if(num == 3)
                {
                    playOneShot(reel_spin_3);
                }
                else if(num == 4)
                {
                    playOneShot(reel_spin_4);
                }
                else if(num == 5)
                {
                    playOneShot(reel_spin_5);
                }
            }
            else
            {
                if(num == 1)
                {
                    sourceFade.clip = reel_spin_1;

                }
                else if(num == 2)
                {
                    sourceFade.clip = reel_spin_2;
                }
                else if(num == 3)
                {
                    sourceFade.clip = reel_spin_3;
                }
                else if(num == 4)
                {
                    sourceFade.clip = reel_spin_4;
                }
                else if(num == 5)
                {
                    sourceFade.clip = reel_spin_5;
                }

                // Renaming the clip to "reel_spin" lets fadeReelSpin recognise it later. The
                // rename changes the clip object itself, and a num outside 1..5 keeps whatever
                // clip sourceFade already had.
                sourceFade.clip.name = "reel_spin";

                // With no fade clip set, Update leaves the spin sound at full set volume until
                // fadeReelSpin is called.
                m_clipFade = null;

                playFade();
            }
        }

        /// <summary>
        /// Starts the fade only when sourceFade still holds a clip named "reel_spin", so a win clip
        /// placed there later is left alone.
        /// </summary>
        public void fadeReelSpin()
        {
            if(sourceFade.clip && sourceFade.clip.name == "reel_spin")
            {
                m_clipFade = sourceFade.clip;
            }
        }
    }

}
