/*
 * Runs the roulette table for the local user. On entry it swaps the lobby's camera, cutouts and
 * timing for the game's own, creates the child panels (info, timer, limits, buttons, balance,
 * coins, bet spaces) with the shared model, adds lights and subscribes to stake, state and wheel
 * events. The lobby's time scale, fixed step and frame rate are saved before being overwritten,
 * and onHideGame and onDestroy put them back, so the save must come before the game values are
 * written. The role callbacks at the bottom send player and watcher entry into onEnter. Waiter,
 * player and watcher leaving all go through onDestroy, which unsubscribes, retires the timer,
 * info, buttons and balance panels and restores the lobby.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Common.Sound;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Game.Roulette.Content;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Color = UnityEngine.Color;
using Mathf = UnityEngine.Mathf;
using Networking = UnityEngine.Networking;
using Object = System.Object;
using Random = System.Random;

namespace SELSALIO.Game.Roulette
{
    /// <summary>
    /// Game view for roulette: m_model is handed to every child panel's create, and m_roulette
    /// holds the same model cast to VELDETORoulette for the bet spaces and the wheel handler.
    /// </summary>
    public class EVRONIARoulette : EVRONIAGame, ILGVRoulette
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================
        protected VELDETORoulette m_roulette = null;

        protected EVRONIARouletteInfo m_info = null;
        protected EVRONIARouletteTimer m_timer = null;
        protected EVRONIARouletteMinMax m_minMax = null;
        protected EVRONIARouletteMinMaxTable m_minMaxTable = null;
        protected EVRONIARouletteButtons m_buttons = null;
        protected EVRONIARouletteBalance m_balance = null;
        protected Toggle m_toggleSound = null;
        /// <summary>
        /// Lobby values are captured on entry and written back on hide and destroy; if onDestroy
        /// runs before any entry saved them, these initializers are what gets restored.
        /// </summary>
        protected float m_lobbyTimeScale = 1.0f;
        protected float m_lobbyFixedDeltaTime = 0.02F;
        protected int m_lobbyTargetFrameRate = 30;

        /// <summary>
        /// Cloned from the LGRouletteCommonModule templates on each onEnter and parented under this
        /// object, so destroying the game object destroys them too.
        /// </summary>
        protected Light m_directionLight = null;
        protected Light m_wheelLight = null;
        protected Light m_chipSelectorLight = null;


        // =================================================================================================================
        // =================================================================================================================
        // ================    Methods          ============================================================================
        // =================================================================================================================
        // =================================================================================================================


        protected override void onStart()
        {
            base.onStart();
            Debug.LogWarning("EVRONIARoulette.onStart time=" + Time.time.ToString());
        }

        // https://docs.unity3d.com/ScriptReference/TimeScale.html

        protected sealed override void onHideGame()
        {
            // Restores the values captured in onShowGame or onEnter; onShowGame switches the root
            // camera off, and this reverses it.
            Time.timeScale = m_lobbyTimeScale;
            Time.fixedDeltaTime = m_lobbyFixedDeltaTime;
            Application.targetFrameRate = m_lobbyTargetFrameRate;

            EVRONIARoot.current.m_camera.gameObject.SetActive(true);

            EVRONIARoot.showCutouts();
        }

        protected sealed override void onShowGame()
        {
            // The root camera stays off and the cutouts stay hidden for as long as the game is
            // shown; onHideGame turns both back on.
            EVRONIARoot.current.m_camera.gameObject.SetActive(false);

            EVRONIARoot.hideCutouts();
            // saved current speed
            m_lobbyTimeScale = Time.timeScale;
            m_lobbyFixedDeltaTime = Time.fixedDeltaTime;
            m_lobbyTargetFrameRate = Application.targetFrameRate;

            // Game time runs at three times real speed, so scaled timers and Invoke delays in the
            // roulette panels pass three times faster in real time.
            Time.timeScale = 3.0f;
            Time.fixedDeltaTime = 0.02f;
            Application.targetFrameRate = 30;

            // GameObject.Find returns only active objects, so once CompositeBG has been hidden a
            // later call finds nothing and the null check skips this step.
            GameObject compositBG = GameObject.Find("CompositeBG");
            if (compositBG != null)
            {
                compositBG.SetActive(false);
            }
        }

        /// <summary>
        /// Shared entry for the player and watcher roles. It repeats the onShowGame camera and
        /// timing switch, then builds the scene. Each panel field is looked up and created only
        /// while still null, so a second entry reuses those panels, while the coins, bet spaces and
        /// lights are set up again on every call.
        /// </summary>
        private void onEnter()
        {
            Debug.LogWarning("EVRONIARoulette.onEnter time=" + Time.time.ToString() + " m_model=" +
                             m_model?.ToString());
            EVRONIARoot.current.m_camera.gameObject.SetActive(false);

            EVRONIARoot.hideCutouts();
            // saved current speed
            m_lobbyTimeScale = Time.timeScale;
            m_lobbyFixedDeltaTime = Time.fixedDeltaTime;
            m_lobbyTargetFrameRate = Application.targetFrameRate;

            Time.timeScale = 3.0f;
            Time.fixedDeltaTime = 0.02f;
            Application.targetFrameRate = 30;

            GameObject compositBG = GameObject.Find("CompositeBG");
            if (compositBG != null)
            {
                compositBG.SetActive(false);
            }

            // An object named Canvas with a Canvas component must exist, since the result of the
            // lookup is used without a check.
            GameObject.Find("Canvas").GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

            var toggleSound = GameObject.Find("toggle_sound");
            if (toggleSound != null)
            {
                m_toggleSound = toggleSound.GetComponent<Toggle>();
                if (m_toggleSound != null)
                {
                    var fileSoundOn = new LGFileString();
                    // The flag is stored as a string file: "1" turns sound on, any other content
                    // turns it off, and a failed load leaves the toggle as the scene set it.
                    if (fileSoundOn.load("roulette_sound_on"))
                    {
                        var value = fileSoundOn.contentString() == "1";
                        m_toggleSound.isOn = value;
                    }
                }
            }


            // Null when the model is not an VELDETORoulette. The bet-space setup and onWheelStop both
            // rely on it.
            m_roulette = m_model as VELDETORoulette;


            if (m_info == null)
            {
                m_info = GetComponentInChildren<EVRONIARouletteInfo>();
                if (m_info != null)
                {
                    m_info.create(m_model);
                }
            }

            // Unlike info, buttons and balance, the timer, limits and limits-table lookups are
            // used without a null check, so those children must be present under this object.
            if (m_timer == null)
            {
                m_timer = GetComponentInChildren<EVRONIARouletteTimer>();
                m_timer.create(m_model);
            }

            if (m_minMax == null)
            {
                m_minMax = GetComponentInChildren<EVRONIARouletteMinMax>();
                m_minMax.create(m_model);
            }

            if (m_minMaxTable == null)
            {
                m_minMaxTable = GetComponentInChildren<EVRONIARouletteMinMaxTable>();
                m_minMaxTable.create(m_model);

                // The limits table starts hidden; EVRONIARouletteMinMax.onClick toggles it.
                m_minMaxTable.hide();
            }

            if (m_buttons == null)
            {
                m_buttons = GetComponentInChildren<EVRONIARouletteButtons>();
                if (m_buttons != null)
                {
                    m_buttons.create(m_model);
                }
            }

            if (m_balance == null)
            {
                m_balance = GetComponentInChildren<EVRONIARouletteBalance>();
                if (m_balance != null)
                {
                    m_balance.create();
                }
            }

            // Every coin gets the model, and the coin whose m_id is 3 is switched on as the
            // starting selection.
            EVRONIARouletteCoin[] coins = GetComponentsInChildren<EVRONIARouletteCoin>();

            for (int i = 0; i < coins.Length; i++)
            {
                coins[i].create(m_model);
                Toggle tog = coins[i].GetComponent<Toggle>();
                if (coins[i].m_id == 3)
                {
                    tog.isOn = true;
                }
            }

            Roulette.Content.EVRONIARouletteBetSpace[] roulSpaceArray =
                GetComponentsInChildren<Roulette.Content.EVRONIARouletteBetSpace>();
            Dictionary<Int32, Roulette.Content.EVRONIARouletteBetSpace> roulDict =
                new Dictionary<Int32, Roulette.Content.EVRONIARouletteBetSpace>();

            List<Int32> idList = new List<Int32>();
            List<Roulette.Content.EVRONIARouletteBetSpace> roulList =
                new List<Roulette.Content.EVRONIARouletteBetSpace>();
            // Each bet space gets a sort key of its floored screen y times 1000 plus its m_id. For
            // example, y 412.8 and m_id 7 give 412007. Keys order by row first and by m_id within
            // a row only while m_id stays below 1000. Camera.main must exist.
            for (int i = 0; i < roulSpaceArray.Length; i++)
            {
                var y = (Int32)Mathf.Floor(Camera.main.WorldToScreenPoint(roulSpaceArray[i].transform.position).y);
                int t = y * 1000 + roulSpaceArray[i].m_id;
                idList.Add(t);
                roulList.Add(roulSpaceArray[i]);
            }

            for (int i = 0; i < idList.Count; i++)
            {
                // Dictionary.Add throws on a repeated key, so two spaces with the same floored y
                // and the same m_id stop the setup here.
                roulDict.Add(idList[i], roulList[i]);
            }

            // The keys are sorted ascending and walked from the end, so create runs from the
            // largest screen y down to the smallest. Unity screen y grows upward, so this starts
            // at the top of the screen. Within a row it runs from the largest m_id down.
            idList.Sort();
            for (int i = idList.Count - 1; i >= 0; i--)
            {
                roulDict[idList[i]].create(this, m_roulette);
            }

            // LIGHT
            m_directionLight = Instantiate(LGRouletteCommonModule.directionLight);
            m_wheelLight = Instantiate(LGRouletteCommonModule.wheelLight);
            m_chipSelectorLight = Instantiate(LGRouletteCommonModule.chipSelectorLight);

            m_directionLight.transform.SetParent(transform);
            m_wheelLight.transform.SetParent(transform);
            m_chipSelectorLight.transform.SetParent(transform);

            // On PC the directional light is dimmer and the chip-selector light is lower than on
            // other platforms; the wheel light is 0.6 either way.
            if (LGApplication.app().isPc())
            {
                m_directionLight.intensity = 0.4f;
                m_wheelLight.intensity = 0.6f;
                m_chipSelectorLight.intensity = 0.6f;
            }
            else
            {
                m_directionLight.intensity = 0.7f;
                m_wheelLight.intensity = 0.6f;
                m_chipSelectorLight.intensity = 0.8f;
            }

            Debug.LogWarning("########## m_directionLight=" + m_directionLight.name);
            // Announces the game start to balance listeners, shows them the balance, then subscribes
            // to the stake, state and wheel events below.
            eventSend("LG_EVENT_BALANCE_GAME_START");
            eventSend("LG_EVENT_BALANCE_GAME", -1L);


            eventSign("/event/roulette/stake/add/my", onStakeAddMy);
            eventSign("/event/roulette/stake/add/other", onStakeAddOther);
            eventSign("/event/roulette/change/state", onChangeState);
            eventSign("/event/roulette/wheel/stop", onWheelStop);
        }

        /// <summary>
        /// Teardown shared by every leaving role. It retires the shared prefab holder, ends the
        /// balance session and drops the four subscriptions made in onEnter. It then retires the
        /// child panels that exist, restores the lobby timing, camera and cutouts, and finally
        /// calls the base retire.
        /// </summary>
        protected sealed override void onDestroy()
        {
            if (EVRONIARoulettePrefabs.self != null)
            {
                EVRONIARoulettePrefabs.self.retire(true);
            }

            eventSend("LG_EVENT_BALANCE_GAME_END");

            eventUnsign("/event/roulette/stake/add/my", onStakeAddMy);
            eventUnsign("/event/roulette/stake/add/other", onStakeAddOther);
            eventUnsign("/event/roulette/change/state", onChangeState);
            eventUnsign("/event/roulette/wheel/stop", onWheelStop);

            if (m_timer != null)
            {
                m_timer.retire(true);
            }

            if (m_info != null)
            {
                m_info.retire(true);
            }

            if (m_buttons != null)
            {
                m_buttons.retire(true);
            }

            if (m_balance != null)
            {
                m_balance.retire(true);
            }

            Time.timeScale = m_lobbyTimeScale;
            Time.fixedDeltaTime = m_lobbyFixedDeltaTime;
            Application.targetFrameRate = m_lobbyTargetFrameRate;

            EVRONIARoot.current.m_camera.gameObject.SetActive(true);

            EVRONIARoot.showCutouts();
            base.onRetire();
        }


        /// <summary>
        /// e.m_data must be an int index into EVRONIARoulettePrefabs.spaces. Any other type throws on
        /// the cast, and an index out of range throws on the lookup.
        /// </summary>
        protected void onStakeAddMy(LGEvent e)
        {
            int idSpace = (int)e.m_data;
            EVRONIARoulettePrefabs.spaces[idSpace].addStakeForMyPlace();
            eventSend("LG_EVENT_BALANCE_GAME", -1L);
        }

        protected void onStakeAddOther(LGEvent e)
        {
            // Same int index contract as onStakeAddMy, but another player's stake does not refresh
            // this user's balance.
            int idSpace = (int)e.m_data;
            EVRONIARoulettePrefabs.spaces[idSpace].addStakeForOtherPlace();
        }

        /// <summary>
        /// A spin's payout (spin_stop) reaches the balance before its state, so each state shows the balance.
        /// </summary>
        protected void onChangeState(LGEvent e)
        {
            eventSend("LG_EVENT_BALANCE_GAME", -1L);
        }

        protected void onWheelStop(LGEvent e)
        {
            // m_numberLastOnRoulette is the wheel's result number. The description maps it to a
            // bet-space position id, and placeMaker is called on that space's chip stack.
            int win_number = m_roulette.m_numberLastOnRoulette;
            int win_id = m_roulette.m_desc.positionIdForNumber(win_number);
            EVRONIARoulettePrefabs.spaces[win_id].m_chipStack.placeMaker();
        }

        // =================================================================================================================
        // =================================================================================================================
        // ================    EVRONIAObject methods    ========================================================================
        // =================================================================================================================
        // =================================================================================================================

        protected sealed override void onEnterAsCreator()
        {
        }

        protected sealed override void onLeaveAsCreator()
        {
        }

        protected sealed override void onEnterAsWaiter()
        {
        }

        protected sealed override void onLeaveAsWaiter()
        {
            onDestroy();
        }

        protected sealed override void onEnterAsPlayer()
        {
            // Players get the full setup with the info panel left running.
            onEnter();
        }

        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected sealed override void onEnterAsWatcher()
        {
            onEnter();
            // Watchers get the same setup as players, then the info panel is cleared, hidden and
            // unsubscribed, since it reports only on this user's place.
            if (m_info != null)
            {
                m_info.clearAndHide();
            }
        }

        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }
    }
}
