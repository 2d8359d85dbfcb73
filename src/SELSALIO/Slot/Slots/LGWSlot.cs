/*
 * Runs a slot machine's screen: it loads the slot model for the template's game handle, sets up
 * reels, sounds, big win, pay table, bonus, gamble and match3 views, and turns button presses into
 * "turn" requests sent on m_lgaSlot.eventTurnSend. A spin is a chain of events. spin builds the
 * turn and sends spin/Start. The stopping coroutine, or stop(), sends result/wait. The result
 * starts the bet-minus and win-plus steps. Reel stops from the fifth on send spin/Stop, which
 * resets the buttons, and the passive animation event then lets autoplay or a free round start the
 * next spin. initTemplate must run before onCreate, because onCreate reads the model and template
 * it sets, and onRetire undoes both. The autoplay and bot flags are static, so all instances share
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Bonus;

using SELSALIO.Slot.Gamble;
using SELSALIO.Slot.Match3;

namespace SELSALIO.Slot.Slots
{
    /// <summary>
    /// Game slot UI.
    /// Can inherited from LGWSlotBase for custom front.
    /// </summary>
    public class LGWSlot : LGWSlotBase
    {                

        /// <summary>
        /// Seconds the stopping coroutine waits after a spin starts before it sends
        /// "/event/slot/spin/result/wait"; stop() cancels that wait and sends the event at once.
        /// </summary>
        public float m_spinTime = 2.0f; // value in sec.   
        
        /// <summary>
        /// Static and public, so every instance shares it; together with m_isAutoplay it makes
        /// isBotSpin true, which drops the visual spin events and lets onTurnOfferEnd chain spins
        /// on its own.
        /// </summary>
        public static bool m_isBot = false;        
        /// <summary>
        /// Static, so turning autoplay on or off in one instance changes it for all; set by the
        /// autospin toggle and the long press in Update, and cleared by balanceLessBet, freespin,
        /// gamble, autoStop and the bonus start handlers.
        /// </summary>
        protected static bool m_isAutoplay = false;

        /// <summary>
        /// Assigned by initTemplate; the game handle read from its model's adapter picks the model
        /// resource and the game-specific branches.
        /// </summary>
        [HideInInspector]
        public EVRONIASlotTemplate m_slotTemplate;
        /// <summary>
        /// The template's adapter cast to LGASlotTemplate, or null if it is another type; it
        /// supplies eventTurnSend and eventContext and is handed to every model and view created in
        /// initTemplate.
        /// </summary>
        [HideInInspector]
        public LGASlotTemplate m_lgaSlot;

        /// <summary>
        /// Spin and stop share one spot on screen: the code keeps at most one of them active, and
        /// during autoplay or free rounds the spin button is shown but disabled.
        /// </summary>
        public LGGameButton m_btnSpin;
        public LGGameButton m_btnStop;
        /// <summary>
        /// Optional; made active only by the long press in Update, and its child Animation serves
        /// as the running-autoplay indicator.
        /// </summary>
        public LGGameButton m_btnAuto;        
        /// <summary>
        /// Optional; autoplay() copies its isOn into m_isAutoplay, and several handlers switch it
        /// off to end autoplay.
        /// </summary>
        public LGGameToggle m_toggleAutospin;
        public LGGameButton m_btnBetMinus;
        public LGGameButton m_btnBetPlus;
        public LGGameButton m_btnBetMax;
        public LGGameButton m_btnInfo;                
        public LGGameButton m_btnLinesMinus;
        public LGGameButton m_btnLinesPlus;
        public LGGameButton m_btnGamble;
        public Text m_txtBetLine; // bet x LinesCurrent
        public Text m_txtBet;    // bet for all lines
        public Text m_txtLines;
        public Text m_txtLinesLeft;
        public Text m_txtLinesRight;
        /// <summary>
        /// Optional captions, filled once in initTemplate from the "slots.line_title" and
        /// "slots.bet_title" localization keys.
        /// </summary>
        public Text m_txtVariantBet;
        public Text m_txtLevelBet;
        public List<EVRONIAObject> m_reels;
        /// <summary>
        /// All symbol sprite arrays are indexed by symbol id minus one, so symbol ids start at 1.
        /// </summary>
        public Sprite[] m_symbols;
        public Sprite[] m_symbolsDouble;
        public Sprite[] m_symbolsExpanding;
        public Sprite[] m_symbolsShadow;
        public Sprite[] m_symbolsSmall;
        /// <summary>
        /// These arrays must be assigned, even if empty, because toggleBetEnable and
        /// toggleLinestEnable read Length without a null check; betCheck and lineCheck fill them
        /// only when their length equals the model's coin or group count.
        /// </summary>
        public Toggle[] m_togglesBet;
        public Toggle[] m_togglesLines;
        public Material m_materialSpriteReels;
        public Material m_materialSpriteTint;
        
        [HideInInspector]
        public EVRONIASlotSounds m_sounds;

        /// <summary>
        /// Optional big win view, looked up among children including inactive ones; m_isBigwin
        /// caches whether it was found.
        /// </summary>
        protected EVRONIASlotBigwin m_bigwin;
        protected bool m_isBigwin=false;

        /// <summary>
        /// Gamble and bonus views found through their interfaces in initTemplate; EVRONIAObject
        /// ones are created, hidden and later retired, other MonoBehaviours are only deactivated.
        /// </summary>
        private ILGVSlotGamble[] m_gambles;
        private ILGVSlotBonus[] m_bonuses;
        
        /// <summary>
        /// When only this view is assigned, initTemplate reuses it as both m_match3Bonus and
        /// m_match3Gamble, and onRetire retires it once.
        /// </summary>
        public LGWMatch3 m_match3;

        public LGWMatch3 m_match3Bonus;
        public LGWMatch3 m_match3Gamble;
        /// <summary>
        /// Created only when at least one match3 view is assigned; otherwise it stays null, and
        /// onContext's match3 branches would have no model to write to.
        /// </summary>
        protected VELDETOMatch3Model m_modelMatch3;
        
        /// <summary>
        /// Built only for the "slots_snowqueen" handle and cleared in onRetire when present.
        /// </summary>
        public VELDETOSlotBonusExpandingFreezing m_bonusExpandingFreezing;

        /// <summary>
        /// Reel stop events since the last spin; spin resets it, and onReelStop sends the stop
        /// events once it reaches 5.
        /// </summary>
        int m_reelStopCount = 0;
        /// <summary>
        /// Spins sent since initTemplate; spin logs a warning on every tenth.
        /// </summary>
        int m_spins = 0;

        /// <summary>
        /// 0 before any press, Time.fixedTime while the spin button is held, and -1 after release
        /// or after the long press has fired, so Update acts only once per press.
        /// </summary>
        float m_timeDown = 0; // time for pressed space for auto
        /// <summary>
        /// exit() writes this back before dropping the game.
        /// </summary>
        int m_startTargetFrameRate = 25; // param get on Start. In editor app crashed on frame rate = -1 on exit.

        /// <summary>
        /// Parsed in onContext; stays 0 when the context action is missing or not an integer.
        /// </summary>
        int m_contextBonusId = 0;// action id from context (before start first round)

        EVRONIASlotAnims m_anims;
        EVRONIASlotLines m_lines;
        EVRONIASlotPopup m_popup;
        EVRONIASlotFreegame m_freegames;
        EVRONIAObject m_paytable;
        EVRONIASlotHero m_hero;
        EVRONIASlotBalance m_animBalance;

        /// <summary>
        /// Parent of the first animator that has one; activated in initTemplate.
        /// </summary>
        GameObject m_anim = null; // animation for add log links

        [HideInInspector]
        public LGData m_data;
        [HideInInspector]
        public VELDETOSlotModel m_modelSlot;

        /// <summary>
        /// True only while autoplay runs with the bot flag set; spin then skips the spinning-state
        /// check and the spin/Start events, and onSpinResult skips the bet and win steps.
        /// </summary>
        public static bool isBotSpin()
        {
            return m_isAutoplay && m_isBot;
        }
               
        /// <summary>
        /// Both delegate to the slot model, so they reflect whatever the last turn result set
        /// there.
        /// </summary>
        public override int win()
        {
            return m_modelSlot.win();
        }

        public override int betCurrent()
        {
            return m_modelSlot.betCurrent();
        }

        /// <summary>
        /// Ids are 1-based: id 1 returns element 0, and id 0 or an id past the array length throws.
        /// </summary>
        public Sprite symbol(int id)
        {
            return m_symbols[id-1];
        }

        public Sprite symbolDouble(int id)
        {
            return m_symbolsDouble[id - 1];
        }

        /// <summary>
        /// symbolDouble indexes the array directly, so it only works when this returns true.
        /// </summary>
        public bool isSymbolsDouble()
        {
            return m_symbolsDouble != null && m_symbolsDouble.Length > 0;
        }

        public int symbols()
        {
            return m_symbols.Length;
        }

        public Sprite symbolExpanding(int id)
        {
            return m_symbolsExpanding[id-1];
        }

        public int symbolsExpanding()
        {
            return m_symbolsExpanding.Length;
        }

        public Sprite symbolShadow(int id)
        {
            return m_symbolsShadow[id-1];
        }

        public int symbolsShadow()
        {
            return m_symbolsShadow.Length;
        }

        public Sprite symbolSmall(int id)
        {
            return m_symbolsSmall[id - 1];
        }

        public int symbolsSmall()
        {
            return m_symbolsSmall.Length;
        }

        public Material materialSpriteReels()
        {
            return m_materialSpriteReels;
        }

        public Material materialSpriteTint()
        {
            return m_materialSpriteTint;
        }


        /// <summary>
        /// Builds everything that does not need the UI: the slot model and its data, the optional
        /// match3 model, state, animations, sounds, big win, match3, gamble and bonus views, and
        /// finally every event subscription. Subscribing last means no handler can run before the
        /// views it touches exist.
        /// </summary>
        public override void initTemplate(EVRONIASlotTemplate slotTemplate)
        {
            LGES.Log("################# LGWSlot initTemplate ################# uniqueName=" + uniqueName());

            // A new template therefore never starts in autoplay, even if another instance left the
            // shared flag on.
            m_spins = 0;
            m_isAutoplay = false;
            
            m_slotTemplate = slotTemplate;
            m_lgaSlot = m_slotTemplate.m_adapterHelper as LGASlotTemplate;
            
            m_modelSlot = new VELDETOSlotModel(m_lgaSlot);
            
            // For example, a handle of "slots_pirates" loads the resource
            // "xml/slots/slots_pirates_model".
            string handle = m_slotTemplate.m_model.m_adapterHelper.gameHandle();
            m_data = LGData.lgDataFromResource("xml/slots/" + handle + "_model");

            m_modelSlot.init(m_data);

            // The match3 model is shared by the bonus and gamble match3 views, so one is enough
            // for any of the three fields.
            if (m_match3!=null || m_match3Bonus!=null || m_match3Gamble != null)
            {
                m_modelMatch3 = new VELDETOMatch3Model(m_lgaSlot);
            }

            m_state = GetComponent<EVRONIASlotState>();
            m_state.create();           
            
            m_anims = GetComponent<EVRONIASlotAnims>();

            Transform link = null;
            // The loop breaks at the first non-null animator that has a parent, so later animators
            // are ignored; with none found, m_anim stays null.
            if (m_anims != null && m_anims.m_animators != null && m_anims.m_animators.Length > 0)
            {
                for (int i = 0; i < m_anims.m_animators.Length ; i ++)
                {
                    Animator animator = m_anims.m_animators[i];
                    if (animator != null && animator.transform != null && animator.transform.parent != null)
                    {
                        link = animator.transform.parent;
                        break;
                    }
                }
            }
            if (link != null)
            {                
                 m_anim = link.gameObject;
                 m_anim.SetActive(true);
            }            
               
            m_sounds = GetComponent<EVRONIASlotSounds>();
            // create must come before playSlotLoop because the sounds component is set up there.
            m_sounds.create();
            // A length of -1.0 is passed for the slot loop; what that means is decided by
            // EVRONIASlotSounds.
            m_sounds.playSlotLoop(-1.0f);

            // Passing true includes inactive children, so a big win view disabled in the scene is
            // still found, created and then hidden.
            m_bigwin = GetComponentInChildren<EVRONIASlotBigwin>(true);
            m_isBigwin = m_bigwin != null ;
            if (m_isBigwin)
            {
                m_bigwin.create(this);
                m_bigwin.hide();
            }

            // A lone m_match3 is created once and aliased into both roles; the isCreate checks
            // below then skip it, so it is not created twice.
            if (m_match3 != null && m_match3Bonus == null && m_match3Gamble == null)
            {
                m_match3.create(m_modelMatch3);
                m_match3.hide();
                m_match3Bonus = m_match3;
                m_match3Gamble = m_match3;
            }

            // Separate bonus and gamble match3 views each get the shared match3 model.
            if (m_match3Bonus!=null && !m_match3Bonus.isCreate())
            {
                m_match3Bonus.create(m_modelMatch3);
                m_match3Bonus.hide();
            }            

            if (m_match3Gamble != null && !m_match3Gamble.isCreate())
            {
                m_match3Gamble.create(m_modelMatch3);
                m_match3Gamble.hide();
            }
            
           
            // Views may be EVRONIAObject or plain MonoBehaviour; only the first kind gets create
            // and hide, the rest are just switched off until used.
            m_gambles = GetComponentsInChildren<ILGVSlotGamble>(true);                        
            for (int i = 0; i < m_gambles.Length; i++)
            {
                if (m_gambles[i] is EVRONIAObject)
                {
                    (m_gambles[i] as EVRONIAObject).create(m_lgaSlot);
                    (m_gambles[i] as EVRONIAObject).hide();
                }
                else if (m_gambles[i] is MonoBehaviour)
                {
                    (m_gambles[i] as MonoBehaviour).gameObject.SetActive(false);
                }
            }

            m_bonuses = GetComponentsInChildren<ILGVSlotBonus>(true);
            for (int i = 0; i < m_bonuses.Length; i++)
            {
                if (m_bonuses[i] is EVRONIAObject)
                {
                    (m_bonuses[i] as EVRONIAObject).create(m_lgaSlot);
                    (m_bonuses[i] as EVRONIAObject).hide();
                }
                else if (m_bonuses[i] is MonoBehaviour)
                {
                    (m_bonuses[i] as MonoBehaviour).gameObject.SetActive(false);
                }
            }

            // Handle-specific bonus model; other handles leave m_bonusExpandingFreezing null,
            // which onRetire checks.
            if (handle == "slots_snowqueen")
            {
                m_bonusExpandingFreezing = new VELDETOSlotBonusExpandingFreezing(m_lgaSlot);
            }
            
            // Balance text needs an EVRONIAObject component, so one is added if missing.
            if (m_txtBalance.GetComponent<EVRONIAObject>() == null)
                m_txtBalance.gameObject.AddComponent<EVRONIAObject>();


            // in slot Change "line" to "bet line"
            if (m_txtVariantBet != null )
                m_txtVariantBet.text = localizable("slots.line_title");// Localize lines/bets

            if (m_txtLevelBet != null)
                m_txtLevelBet.text = localizable("slots.bet_title");



            // Event context, bonus start 
            m_contextBonusId = 0;
            // The context event can carry a bonus id or match3 state to resume; m_contextBonusId
            // is reset first so a stale id is never reused.
            eventSign(m_lgaSlot.eventContext, onContext);
                    
            // turn first from bonus context info by m_isFirstTurn field 
            eventSign("/event/slot/turn/offer/end", onFirstTurnOfferEnd);                        
            // Spin flow handlers: start, per-reel spin sound, result, stopping, each reel stop,
            // and full stop.
            eventSign("/event/slot/spin/Start", onSpinStart);                      
            eventSign("/event/slot/play/reel/spin", onPlayReelSpin);
            eventSign("/event/slot/spin/rResult", onSpinResult);
            eventSign("/event/slot/stopping", onStopping);
            eventSign("/event/slot/reel/stop", onReelStop);
            eventSign("/event/slot/spin/Stop", onSpinStop);

            eventSign("/event/slot/anim/passive", onAnimPassive);


            // Bonus end and gamble end share one handler, which restores the buttons and resumes
            // free rounds.
            eventSign("/event/slot/bonus/start", onBonusStart);
            eventSign("/event/slot/match3/bonus/start", onMatch3BonusStart);
            eventSign("/event/slot/bonus/end", onBonusOrGambleEnd);
            eventSign("/event/slot/gamble/end", onBonusOrGambleEnd);
        }

        protected override void onStart()
        {
            LGES.Log("################# LGWSlot Start ################# uniqueName=" + uniqueName());
            
            LGES.LogTest();

            // Logs, then calls create(); onCreate depends on the models built by initTemplate.
            create();
        }

        /// <summary>
        /// Tears down in roughly reverse order of setup: models and state first, then all
        /// subscriptions, then every child view, then the canvas mode, and the base class last.
        /// </summary>
        protected override void onRetire()
        {
            m_modelSlot.clear();
            if (m_modelMatch3!=null)
                m_modelMatch3.clear();
            
            m_state.clear();
                                    
            // Drops every subscription made in initTemplate, including onTurnOfferEnd if
            // onFirstTurnOfferEnd already swapped it in.
            eventUnsignAll();

            for (int i = 0; i < m_bonuses.Length; i++)
            {
                if (m_bonuses[i] is EVRONIAObject)
                {
                    (m_bonuses[i] as EVRONIAObject).retire();
                }
            }

            for (int i = 0; i < m_gambles.Length; i++)
            {
                if (m_gambles[i] is EVRONIAObject)
                {
                    (m_gambles[i] as EVRONIAObject).retire();
                }
            }

            // When m_match3 is assigned it was aliased into the other two fields, so retiring it
            // once covers all three roles.
            if (m_match3!=null)
            {
                m_match3.retire();
            }
            else
            { 
                if (m_match3Bonus != null)
                    m_match3Bonus.retire();

                if (m_match3Gamble != null)
                    m_match3Gamble.retire();
            }

            if (m_bonusExpandingFreezing != null)
                m_bonusExpandingFreezing.clear();

            if (m_hero!=null)
                m_hero.retire();

            if (m_popup != null)
                m_popup.retire();

            if (m_freegames != null)
                m_freegames.retire();

            if (m_lines != null)
                m_lines.retire();

            if (m_sounds != null)
                m_sounds.retire();

            if (m_bigwin != null)
                m_bigwin.retire();
                      
            // Undoes onCreate's switch of the canvas to ScreenSpaceCamera; skipped if no object
            // named "Canvas" exists at this point.
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas!=null)            
               canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;            

            LGES.Log("################# LGWSlot onRetire end ################# uniqueName=" + uniqueName(), true);

            base.onRetire();
        }

        /// <summary>
        /// Fills the UI from the model built in initTemplate: screen scale and frame rate, canvas
        /// camera, bet and line texts, child views, pay table, hero, balance animation, then button
        /// states, and finally starts a free round if the model already holds one.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();
                        
             // Only for "slots_paradise" in the editor, on iOS or on Android, and only when width
             // over height is at most 1.5: 1024x768 gives 1.33, so x and y scale by 1.18, while
             // 1920x1080 gives 1.78 and keeps the scale.
             if (m_slotTemplate.m_model.m_adapterHelper.gameHandle() == "slots_paradise")
             {   // special code fo Paradise abstract 4k, 21:9 and 1,38:1 size
                if (Application.isEditor || Application.platform == RuntimePlatform.IPhonePlayer || 
                     Application.platform == RuntimePlatform.Android)
                    if (Screen.width / (float)Screen.height <= 1.5)
                    {                
                        Vector3 lsc = transform.localScale;
                        lsc.x *= 1.18f;
                        lsc.y *= 1.18f;                        
                        transform.localScale = lsc;
                               }
             }

            // Saved before any change so exit() can put it back.
            m_startTargetFrameRate = Application.targetFrameRate;
            if (Application.platform == RuntimePlatform.WebGLPlayer || Application.isEditor)
            {
                Application.targetFrameRate = 30;
                LGES.Log("Application.targetFrameRate= " + Application.targetFrameRate.ToString());
            }

            if (Application.platform == RuntimePlatform.Android)
            {
               Application.targetFrameRate = 30;
            }

            // Needs a scene object named "Canvas" with a Canvas component; GameObject.Find returns
            // null otherwise and this line throws.
            Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = EVRONIARoot.current.m_camera;
                      
            GameObject cpbG = GameObject.Find("CompositeBG");
            if (cpbG!=null)            
                cpbG.SetActive(false);
                       

            // The gamble button stays off until buttonsSet sees a gamble action with a win.
            if (m_btnGamble != null)
                m_btnGamble.enable(false);

            if (m_txtBetLine!=null)
                m_txtBetLine.text = m_modelSlot.betLineCurrent().ToString();
            // m_txtBet is required, unlike the optional line and bet-line texts checked for null
            // around it.
            m_txtBet.text = VELDETOSlotUtil.points(m_modelSlot.betCurrent());
            balanceFromServerShowIfRise();

            if (m_txtLines != null)
                m_txtLines.text = m_modelSlot.linesCurrent().ToString();

            if (m_txtLinesLeft != null)
                m_txtLinesLeft.text = m_modelSlot.linesCurrent().ToString();

            if (m_txtLinesRight != null)
                m_txtLinesRight.text = m_modelSlot.linesCurrent().ToString();

            // The stop button is only shown by spin() for a manual bet spin.
            m_btnStop.setActive(false);

                    
            // Not including inactive children, so a disabled lines view is not found and lines
            // stay off.
            m_lines = GetComponentInChildren<EVRONIASlotLines>();
            if (m_lines != null)
                m_lines.create();

            if (m_anims != null)
                m_anims.create();

            // Every reel is created here; each later reports its stop through
            // "/event/slot/reel/stop" with its index.
            for (int i = 0; i < m_reels.Count; i++)
            {
                m_reels[i].create();                
            }

            // Popup and free game views are created and then deactivated, so they are found even
            // when disabled in the scene.
            m_popup = GetComponentInChildren<EVRONIASlotPopup>(true);
            if (m_popup != null)
            {
                m_popup.create();
                m_popup.gameObject.SetActive(false);
            }

            m_freegames = GetComponentInChildren<EVRONIASlotFreegame>(true);
            if (m_freegames != null)
            {
                m_freegames.create();
                m_freegames.gameObject.SetActive(false);
            }

            // The first pay table type found wins, in this order; onSpinStart, info, infoShow and
            // infoHide use it without a null check, so the scene must hold one of them.
            m_paytable = GetComponentInChildren<EVRONIASlotPayTable>(true);
            if (m_paytable == null)
            {
                m_paytable = GetComponentInChildren<EVRONIASlotPayTableTwoPages>(true);
            }
            if (m_paytable == null)
            {
                m_paytable = GetComponentInChildren<EVRONIASlotPayTableThreePages>(true);
            }
            if (m_paytable == null)
            {
                m_paytable = GetComponentInChildren<EVRONIASlotPayTablePirates>(true);
            }
            if (m_paytable != null)
            {
                m_paytable.create(m_modelSlot);
                m_paytable.hide();
            }

            // Without the inactive flag, only an active hero view is found.
            m_hero = GetComponentInChildren<EVRONIASlotHero>();
            if (m_hero != null)
            {
                m_hero.create(this);
            }

            // balance animation            
            
            RectTransform anchor = m_txtBalance.transform.parent.Find("balance_placer") as RectTransform;
            // Needs both the shared balance animation prefab and a "balance_placer" child next to
            // the balance text; the copy takes the placer's rectangle and sits right after the
            // balance text in sibling order, so it draws on top of it.
            if (LGSlotCommonModule.animBalance() != null && anchor != null)
            {                                
                GameObject anima = GameObject.Instantiate(LGSlotCommonModule.animBalance().gameObject, m_txtBalance.transform.parent);
                RectTransform rc = anima.transform as RectTransform;
                anima.transform.SetSiblingIndex(m_txtBalance.transform.GetSiblingIndex() + 1);
                rc.localPosition = anchor.localPosition;
                rc.sizeDelta = anchor.sizeDelta;
                rc.anchoredPosition = anchor.anchoredPosition;
                rc.anchorMin = anchor.anchorMin;
                rc.anchorMax = anchor.anchorMax;                
                rc.offsetMin = anchor.offsetMin;
                rc.offsetMax = anchor.offsetMax;                
                // Once this is set, balanceFromServerShowIfRise stops writing the balance text
                // itself.
                m_animBalance = anima.GetComponent<EVRONIASlotBalance>();
                m_animBalance.create(this);
            }                        


            // betCheck and lineCheck fill the toggles and the bound buttons first; buttonsSet then
            // applies the spin and action rules.
            betCheck();
            lineCheck();
            buttonsSet();

            // start free games from context info
            if (m_modelSlot.isActionFirstRound() && m_modelSlot.handle() == "slots_pirates") // "slots_quest" equal to quest first turn
            {
                // Invoke finds the method by its name, so renaming freespin would quietly stop
                // these delayed starts; a first round on "slots_pirates" waits 3.5 s and announces
                // itself, and any other round waits 0.5 s.
                Invoke("freespin", 3.5f);
                eventSend("/event/slot/freespin/first");
            }
            else if (m_modelSlot.isActionRound())
            {
                Invoke("freespin", 0.5f);
            }

            LGES.Log("################# LGWSlot create end #################");
        }

        // context info can be action for start or bonus id
        protected void onContext(LGEvent e)
        {
            // e.m_data must be LGData; otherwise the cast yields null and ct.toString() throws.
            LGData ct = e.m_data as LGData;
            LGES.Log("<context_>" + ct.toString() + "</context_>");

            m_contextBonusId = 0;
            string action = null;
            if (ct.isAttr("data.game.slot.action"))
            {
                action = ct.attrStr("data.game.slot.action");
            }
            else
            {
                Debug.LogWarning("????? context not contains game.slot.action ?????");
            }
            
            // A missing or non-numeric action makes TryParse fail, leaving the id 0 and doing
            // nothing more; an action of "12" gives 12 and takes one of the branches below.
            m_contextBonusId = 0;
            if (int.TryParse(action, out m_contextBonusId))
            {
                // Actions are compared as strings against the match3 type constants. If the target
                // match3 view is already created, it is initialized and the model reads the bonus
                // info now; otherwise the info is kept in m_contextInfo on the model.
                if (action == VELDETOSlotModel.BONUS_TYPE_MATCH3.ToString())
                {
                    m_modelMatch3.m_bonusId = m_contextBonusId;
                    LGData bi = ct.node("data.game.slot.bonus.info");
                    if (bi != null)
                    {
                        if (m_match3Bonus != null && m_match3Bonus.isCreate())
                        {
                            m_match3Bonus.initMatch3(null);
                            m_modelMatch3.initFromInfo(bi);
                        }
                        else
                        {
                            m_modelMatch3.m_contextInfo = bi;
                        }                        
                    }                                                        
                }
                else if (action == VELDETOSlotModel.GAMBLE_TYPE_MATCH3.ToString())
                {
                    m_modelMatch3.m_bonusId = m_contextBonusId;
                    LGData bi = ct.node("data.game.slot.bonus.info");
                    if (bi != null)
                    {
                        if (m_match3Gamble != null && m_match3Gamble.isCreate())
                        {
                            m_match3Gamble.initMatch3(null);
                            m_modelMatch3.initFromInfo(bi);
                        }
                        else
                        {
                            m_modelMatch3.m_contextInfo = bi;
                        }
                    }
                }                
                else
                {
                    // Any other numeric action is forwarded as a bonus or gamble id for the
                    // matching view to set up.
                    eventSend("/event/slot/bonus/gamble/init", m_contextBonusId);
                }
            }
        }

        public bool isBigWin()
        {
            return m_isBigwin;
        }

        /// <summary>
        /// True only while the big win view exists and is animating.
        /// </summary>
        public bool isBigWinAnim()
        {
            return m_bigwin != null && m_bigwin.isAnim();
        }

        /// <summary>
        /// The frame rate must be restored before gameDrop, since this object may be gone
        /// afterwards.
        /// </summary>
        public void exit()
        {           
            Application.targetFrameRate = m_startTargetFrameRate;            
            m_slotTemplate.gameDrop();
        }


        public bool isAutoplay()
        {
            return m_isAutoplay;
        }
        

        /// <summary>
        /// Sets the line buttons from the current group, then labels and wires the line toggles.
        /// With 3 groups: group 1 disables minus, group 2 enables plus, and group 3 disables plus.
        /// </summary>
        public void lineCheck()
        {
            if (m_modelSlot.groupCurrent() == 1)
            {
                if (m_btnLinesMinus != null)
                    m_btnLinesMinus.enable(false);
            }            
            else if (m_modelSlot.groupCurrent() < m_modelSlot.groupCount())
            {
                if (m_btnLinesPlus != null)
                    m_btnLinesPlus.enable(true);                
            }

            if (m_modelSlot.groupCurrent() == m_modelSlot.groupCount())
            {
                if (m_btnLinesPlus != null)
                    m_btnLinesPlus.enable(false);
            }

            // Toggles are used only when there is exactly one per group; a count mismatch leaves
            // them untouched.
            if (m_togglesLines == null || m_togglesLines.Length != m_modelSlot.groupCount())
                return;

            
            // Groups are 1-based, so toggle i-1 stands for group i, and its label is that group's
            // position count. The local tog is declared inside the loop, so each listener captures
            // its own toggle.
            for (int i = 1; i <= m_modelSlot.groupCount(); i++)
            {
                VELDETOSlotGroup group = m_modelSlot.group(i);
                Toggle tog = m_togglesLines[i-1];
                tog.GetComponentInChildren<Text>().text = group.positions().Count.ToString();
                tog.onValueChanged.AddListener(
                    delegate (bool a)
                    {
                        toggleLiensChanged(tog);
                    });

                if (m_modelSlot.groupCurrent() == i)
                    tog.isOn = true;
            }
        }


        /// <summary>
        /// Runs on every value change, on or off; it finds the index of the changed toggle and
        /// makes that group current, then refreshes the line texts and the bet.
        /// </summary>
        void toggleLiensChanged(Toggle toggleLines)
        {
           for (int i = 1; i <= m_modelSlot.groupCount(); i++)
            {
                Toggle tog = m_togglesLines[i-1];
                if (tog == toggleLines)
                {                    
                    m_modelSlot.groupCurrentSet(i);
                    onLinesChange();
                    onBetChange();
                }
            }
        }



        /// <summary>
        /// Same bound rules as lineCheck, but for coins. The bet toggles are labelled with each
        /// coin's price.
        /// </summary>
        protected void betCheck()
        {
            if (m_modelSlot.coinCurrent() == 1)
            {
                if (m_btnBetMinus != null)
                    m_btnBetMinus.enable(false);
            }
            else if (m_modelSlot.coinCurrent() > 1)
            {
                if (m_btnBetMinus != null)
                    m_btnBetMinus.enable(true);
            }


            if (m_modelSlot.coinCurrent() == m_modelSlot.coinCount())
            {
                if (m_btnBetPlus != null)
                    m_btnBetPlus.enable(false);
            }

            if (m_togglesBet == null || m_togglesBet.Length != m_modelSlot.coinCount())
                return;


            for (int i = 1; i <= m_modelSlot.coinCount(); i++)
            {
                VELDETOSlotCoin coin = m_modelSlot.coin(i);
                Toggle tog = m_togglesBet[i-1];
                int value = coin.price();                
                // Prices of 1000 or more are shown in thousands by integer division: 2500 shows
                // "2k", 999 shows "999".
                string vs = (value >= 1000) ? (value / 1000).ToString() + "k" : value.ToString();
                tog.GetComponentInChildren<Text>().text = vs;
                tog.onValueChanged.AddListener(
                    delegate (bool a)
                    {
                        toggleBetChanged(tog);
                    });

                if (m_modelSlot.coinCurrent() == i)
                    tog.isOn = true;
            }
        }


        /// <summary>
        /// Like toggleLiensChanged, it fires for any value change and selects the coin whose toggle
        /// matches.
        /// </summary>
        void toggleBetChanged(Toggle toggleBet)
        {
            for (int i = 1; i <= m_modelSlot.coinCount(); i++)
            {
                Toggle tog = m_togglesBet[i-1];
                if (tog == toggleBet)
                {
                    m_modelSlot.coinCurrentSet(i);
                    onBetChange();
                }
            }
        }



        /// <summary>
        /// Jumps to the highest coin and group, syncs the last toggle of each array and all texts,
        /// then spins after 0.4 s if the balance covers the new bet.
        /// </summary>
        public void onBetMax()
        {   
            m_modelSlot.coinCurrentSet(m_modelSlot.coinCount()); // find last toggle 
            m_modelSlot.groupCurrentSet(m_modelSlot.groupCount()); // find last toggle

            // see resources/xml/test_slot_model.xml
            if (m_togglesBet != null && m_togglesBet.Length == m_modelSlot.coinCount())
                if (m_togglesBet[m_togglesBet.Length-1] != null)
                    m_togglesBet[m_togglesBet.Length - 1].isOn = true;

            if (m_togglesLines != null && m_togglesLines.Length == m_modelSlot.groupCount())
                if (m_togglesLines[m_togglesLines.Length - 1] != null)
                    m_togglesLines[m_togglesLines.Length-1].isOn = true;

            m_txtBet.text = VELDETOSlotUtil.points(m_modelSlot.betCurrent());

            if (m_txtBetLine != null)
                m_txtBetLine.text = m_modelSlot.betLineCurrent().ToString();

            if (m_txtLines != null)
                m_txtLines.text = m_modelSlot.linesCurrent().ToString();

            if (m_txtLinesLeft != null)
                m_txtLinesLeft.text = m_modelSlot.linesCurrent().ToString();

            if (m_txtLinesRight != null)
                m_txtLinesRight.text = m_modelSlot.linesCurrent().ToString();

            if (m_lines != null)
                m_lines.showCaps();

            // When the balance is short, balanceLessBet has already turned off autoplay and sent
            // the less-bet event, so no spin is scheduled.
            if (!balanceLessBet())
            {
                m_sounds.playBetMax();
                Invoke("spin", 0.4f);
            }
        }
              
        
        /// <summary>
        /// Cycles the coin: with 3 coins it goes 1, 2, 3, then back to 1.
        /// </summary>
        public void onBetOne()
        {
            if (m_modelSlot.coinCurrent() == m_modelSlot.coinCount())
                m_modelSlot.coinCurrentSet(1);
            else
                m_modelSlot.coinCurrentPlus();

            Debug.Log(m_modelSlot.coinCurrent().ToString() + "::" + m_modelSlot.coinCount().ToString());

            if (m_modelSlot.coinCurrent() > 1)
            {
                if (m_btnBetMinus != null)
                    m_btnBetMinus.enable(true);
            }

            if (m_modelSlot.coinCurrent() == m_modelSlot.coinCount())
            {
                if (m_btnBetPlus != null)
                    m_btnBetPlus.enable(false);
            }

            // The payload is the model only when there is no bet-line text; otherwise it is null.
            eventSend("/event/slot/bet/line/Change",(m_txtBetLine==null) ? m_modelSlot : null);
            onBetChange();
        }

        /// <summary>
        /// Relies on the model's coinCurrentPlus to stay within range, and only updates the buttons
        /// from the result.
        /// </summary>
        public void onBetPlus()
        {            
            m_modelSlot.coinCurrentPlus();

            Debug.Log(m_modelSlot.coinCurrent().ToString() + "::" + m_modelSlot.coinCount().ToString());

            if (m_modelSlot.coinCurrent() > 1)
                if (m_btnBetMinus!=null)
                    m_btnBetMinus.enable(true);

            if (m_modelSlot.coinCurrent() == m_modelSlot.coinCount())
            {
                Debug.Log(m_modelSlot.coinCurrent().ToString() + "==" + m_modelSlot.coinCount().ToString());
                if (m_btnBetPlus != null)
                    m_btnBetPlus.enable(false);
            }

            eventSend("/event/slot/bet/line/Change", (m_txtBetLine == null) ? m_modelSlot : null);

            onBetChange();
        }

        
        /// <summary>
        /// Mirrors onBetPlus: after stepping down, it disables minus at coin 1 and enables plus
        /// whenever the coin is below the maximum.
        /// </summary>
        public void onBetMinus()
        {            
            m_modelSlot.coinCurrentMinus();

            if (m_modelSlot.coinCurrent() == 1)
                if (m_btnBetMinus != null)
                    m_btnBetMinus.enable(false);

            if (m_modelSlot.coinCurrent() < m_modelSlot.coinCount())
                if (m_btnBetPlus != null)
                m_btnBetPlus.enable(true);                                

            eventSend("/event/slot/bet/line/Change", (m_txtBetLine == null) ? m_modelSlot : null);
            onBetChange();            
        }


        /// <summary>
        /// Common tail of every bet or line change: texts, sound, change event, then popup
        /// handling.
        /// </summary>
        protected void onBetChange()
        {   
            m_txtBet.text = VELDETOSlotUtil.points(m_modelSlot.betCurrent());

            if (m_txtBetLine != null)
                m_txtBetLine.text = m_modelSlot.betLineCurrent().ToString();
            
            m_sounds.playBet();

            eventSend("/event/slot/bet/Change", (m_txtBetLine == null) ? m_modelSlot : null);            
            // balanceLessBet may also stop autoplay; when the new bet is affordable, any open
            // popup is hidden.
            if(!balanceLessBet())
            {                
                if (m_popup != null)
                    m_popup.hidePopup();
            }
        }




        /// <summary>
        /// Cycles the line group like onBetOne cycles coins; a line change also changes the bet, so
        /// onBetChange follows onLinesChange.
        /// </summary>
        public void onLinesOne()
        {
            if (m_modelSlot.groupCurrent() == m_modelSlot.groupCount())
                m_modelSlot.groupCurrentSet(1);
            else
                m_modelSlot.groupCurrentPlus();
                        
            if (m_modelSlot.groupCurrent() == m_modelSlot.groupCount())
            {
                if (m_btnLinesPlus != null)
                    m_btnLinesPlus.enable(false);
            }
            else if (m_modelSlot.groupCurrent() > 1)
            {
                if (m_btnLinesMinus != null)
                    m_btnLinesMinus.enable(true);
            }

            onLinesChange();
            onBetChange();
        }

        /// <summary>
        /// Relies on the model's groupCurrentMinus to stay within range, then sets the buttons from
        /// the new group.
        /// </summary>
        public void onLinesMinus()
        {
            m_modelSlot.groupCurrentMinus();

            if (m_modelSlot.groupCurrent() == 1)
            {
                if (m_btnLinesMinus != null)
                    m_btnLinesMinus.enable(false);
            }            
            if (m_modelSlot.groupCurrent() < m_modelSlot.groupCount())
            {
                if (m_btnLinesPlus != null)
                    m_btnLinesPlus.enable(true);
            }

            onLinesChange();
            onBetChange();
        }

        public void onLinesPlus()
        {
            m_modelSlot.groupCurrentPlus();
            if (m_modelSlot.groupCurrent() == m_modelSlot.groupCount())
            {
                if (m_btnLinesPlus != null)
                    m_btnLinesPlus.enable(false);
            }
            if (m_modelSlot.groupCurrent() > 1)
            { 
                if (m_btnLinesMinus != null)
                    m_btnLinesMinus.enable(true);
            }

            onLinesChange();
            onBetChange();
        }

        /// <summary>
        /// Refreshes every line text and the line caps, then announces the change.
        /// </summary>
        protected void onLinesChange()
        {

            if (m_txtLines != null)
            m_txtLines.text = m_modelSlot.linesCurrent().ToString();

            if (m_txtLinesLeft != null)
                m_txtLinesLeft.text = m_modelSlot.linesCurrent().ToString();

            if (m_txtLinesRight != null)
                m_txtLinesRight.text = m_modelSlot.linesCurrent().ToString();

            if (m_lines != null)
                m_lines.showCaps();

            eventSend("/event/slot/eLinesChange");
        }
        
        /// <summary>
        /// Handler for the autospin toggle; does nothing before creation. Turning it off only
        /// refreshes the buttons, because the spin in progress finishes on its own. Turning it on
        /// spins at once only when idle and the model expects a bet without a bonus.
        /// </summary>
        public void autoplay()
        {
            if ((m_toggleAutospin == null))
                return;

            if (!isCreate())
                return;

            m_isAutoplay = m_toggleAutospin.isOn;


            if (!m_isAutoplay)
            {
                buttonsSet();
                return;
            }
                

            if (m_state.isSpinOrStopping())
                return;

            if (!m_modelSlot.isActionBet())
                return;

            if (m_modelSlot.isActionBonus())
                return;

            spin();
        }


        /// <summary>
        /// Returns false until the model exists and is initialized, so early calls never block.
        /// Otherwise it compares the whole part of balance()/100 with the bet: 4999 gives 49, which
        /// is less than a bet of 50, so autoplay is turned off, the event is sent with 49, and it
        /// returns true.
        /// </summary>
        public bool balanceLessBet()
        {
            if (m_modelSlot==null)
                return false;

            if(!m_modelSlot.isInit())
                return false;

            long balance = LGApplication.app().session().balance()/100;
            if (balance < m_modelSlot.betCurrent())
            {
                m_isAutoplay = false;
                if (m_toggleAutospin != null)
                    m_toggleAutospin.isOn = false;

                eventSend("/event/slot/balance/less/bet", balance);

                return true;
            }
            return false;
        }
                    
        // events from buttons:
        public void onSpinPointerDown()
        {
            // Starts the long-press timer read by Update.
            m_timeDown = Time.fixedTime;
        }

        /// <summary>
        /// Long press: once the spin button has been held more than 0.5 s, it sets the timer to -1
        /// so this fires once, hides spin and stop, turns on autoplay, shows the auto button with
        /// its animation, and spins.
        /// </summary>
        private void Update()
        {
            if (m_timeDown > 0 && Time.fixedTime - m_timeDown > 0.5f)
            {
                m_timeDown = -1;
                m_btnSpin.setActive(false);
                m_btnStop.setActive(false);                
                m_isAutoplay = true;
                if (m_btnAuto != null)
                {
                    m_btnAuto.setActive(true);
                    Animation anim = m_btnAuto.GetComponentInChildren<Animation>(true);
                    if (anim != null)
                    {                        
                        anim.gameObject.SetActive(true);
                        anim.Play();
                    }
                }
                spin();
            }
        }

        public void onSpinPointerUp()
        {
            // Releasing before 0.5 s cancels the long press.
            m_timeDown = -1;
        }

        /// <summary>
        /// While the pointer is over the auto button its animation is hidden; autoPointerExit shows
        /// it again and plays it only if autoplay is still running.
        /// </summary>
        public void autoPointerEnter()
        {
            if (m_btnAuto==null)
                return;

            Animation anim = m_btnAuto.GetComponentInChildren<Animation>();
            if (anim != null)
                anim.gameObject.SetActive(false);
        }

        public void autoPointerExit()
        {
            if (m_btnAuto == null)
                return;

            Animation anim = m_btnAuto.GetComponentInChildren<Animation>(true);
            if (anim != null)
            {
                anim.gameObject.SetActive(true);

                if (m_isAutoplay)
                    anim.Play();
            }
        }

        /// <summary>
        /// Ends autoplay started by a long press: restores the spin button, hides stop and auto,
        /// then lets buttonsSet recompute the rest.
        /// </summary>
        public void autoStop()
        {
            m_btnSpin.setActive(true);
            m_btnStop.setActive(false);
            if (m_btnAuto!=null)
                m_btnAuto.setActive(false);
            m_isAutoplay = false;
            buttonsSet();
        }

        public void spin()
        {
            spin("bet");
        }

        /// <summary>
        /// Free rounds always end autoplay first, so the round cannot be mixed with auto spins.
        /// </summary>
        public void freespin()
        {
            m_isAutoplay = false;
            if (m_btnAuto != null)
                m_btnAuto.setActive(false);
            if (m_toggleAutospin != null)
                m_toggleAutospin.isOn = false;

            spin("round");
        }

        /// <summary>
        /// Sends one turn with the given action. It returns early when the balance cannot cover the
        /// bet or, except for bots, when a spin is already running. In autoplay the spin button
        /// stays visible and disabled instead of showing stop.
        /// </summary>
        public void spin(string action)
        {
            if (balanceLessBet())
                return;

            if(!isBotSpin())
              if (m_state.isSpinOrStopping())
                return;

            m_btnSpin.setActive(false);
            if (m_isAutoplay)
            {
                m_btnSpin.setActive(true);
                m_btnSpin.enable(false);
                m_btnStop.setActive(false);
            }
            else
            {
                m_btnStop.setActive(true);
                m_btnStop.enable(true);
            }

            // A free round cannot be stopped or switched to autoplay: spin shows but is disabled,
            // stop is hidden, and the autospin toggle is off.
            if (action == "round")
            {
                m_btnSpin.setActive(true);
                m_btnStop.setActive(false);

                if (m_toggleAutospin!=null)
                   m_toggleAutospin.enable(false);
                m_btnSpin.enable(false);
                m_btnStop.enable(false);
            }
            else
            {
                if (m_toggleAutospin != null)
                    m_toggleAutospin.enable(true);
            }

           
            m_reelStopCount = 0;
            
            // The turn always has place 1 and the action; only paid spins add coins.
            LGData res = LGData.lgData("turn");
            res.attrAddInt("place", 1);
            res.attrAdd("action", action);
            if (action != "round")
            {
                int coin = m_modelSlot.coinCurrent(); //1,5,10
                int group = m_modelSlot.groupCurrentList().Count; // 10, 25, 50, 75, 100                
                // Coin 3 with 25 positions in the current group gives "3,1:25".
                string coins = coin.ToString() + ",1:" + group.ToString();
                res.attrAdd("coins", coins);
            }
            eventSend(m_lgaSlot.eventTurnSend, res);

            
            m_spins ++;
            if (m_spins % 10 == 0)
            {
                LGES.LogWarning("m_spins=" + m_spins.ToString());
            }

            // Bot spins send only the turn: no spin/Start, so onSpinStart does not run, and no
            // stopping coroutine starts.
            if (isBotSpin())
            {                
                return;
            }

            eventSend("/event/slot/spin/Start",action);
            eventSend("/event/slot/spin/");

            // Started by name so stop() can cancel it by the same name.
            StartCoroutine("stopping");

        }


        /// <summary>
        /// Manual stop: disables the stop button, cancels the timer and asks for the result now,
        /// fading the reel spin sound.
        /// </summary>
        public void stop()
        {
            m_btnStop.enable(false);
            StopCoroutine("stopping");
            eventSend("/event/slot/spin/result/wait");
            m_sounds.fadeReelSpin();
        }

        /// <summary>
        /// Without stop(), this is what ends the free-running spin after m_spinTime seconds.
        /// </summary>
        protected IEnumerator stopping()
        {
            yield return new WaitForSeconds(m_spinTime);

            // event for slot
            eventSend("/event/slot/spin/result/wait");            
        }

        /// <summary>
        /// Bots skip the delayed bet-minus and win-plus steps.
        /// </summary>
        protected void onSpinResult(LGEvent e)
        {
            if (isBotSpin())
            {
                return;
            }
            StartCoroutine("betMinus");
        }

        protected void onStopping(LGEvent e)
        {
        }


        /// <summary>
        /// Counts reel stops and chooses a stop sound for this reel from the spin result.
        /// </summary>
        protected void onReelStop(LGEvent e)
        {
            // e.m_data must be a boxed int holding the reel index; the cast throws otherwise.
            int index = (int)e.m_data;
            m_reelStopCount++;

            // The win or lose event always comes before the plain spin/Stop, which runs onSpinStop
            // and resets the buttons.
            if (m_reelStopCount >= 5)
            {
                if (m_modelSlot.result().win() > 0)
                {
                    eventSend("/event/slot/spin/Stop/win", m_modelSlot.result());
                }
                else
                {
                    eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result());
                }
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
            }




            // Sound priority depends on how many bonus and scatter symbols the model has. With
            // fewer than two bonus symbols: bonus, then scatter, then free round, then a plain
            // stop.
            VELDETOSlotSpinResult result = m_modelSlot.result();
            int bonus = result.stopSoundBonus(index);
            int scatter = result.stopSoundScatter(index);

            int bonus1 = 0;
            int bonus2 = 0;

            if (m_modelSlot.symbolBonusCount() < 2)
            { 
                if (bonus > 0)
                { m_sounds.playReelBonusStop(bonus);}
                else if (scatter > 0)
                { m_sounds.playReelScatterStop(scatter);}
                else if (m_modelSlot.freeround() > 0)
                { m_sounds.playFreespinStop();}
                else             
                { m_sounds.playReelStop();}
            }
            else if ((m_modelSlot.symbolBonusCount() == 2) && (m_modelSlot.symbolScatterCount() == 2))
            {
                // With two bonus and two scatter symbols, whichever of the two counts is larger
                // picks the sound; a tie falls back to the free round or plain stop sound.
                bonus1 = result.stopSoundBonus(index, m_modelSlot.symbolBonus(1));
                bonus2 = result.stopSoundBonus(index, m_modelSlot.symbolBonus(2));
                if (bonus1 > bonus2)
                {
                    m_sounds.playReelBonusStop(bonus1);
                }
                else if (bonus2 > bonus1)
                {
                    m_sounds.playReelScatterStop(bonus2);
                }
                else if (m_modelSlot.freeround() > 0)
                { m_sounds.playFreespinStop();}
                else
                {
                    m_sounds.playReelStop();
                }
            }
            else
            {
                // Otherwise a running free round takes priority; with exactly two bonus symbols,
                // the first bonus symbol is checked before the second.
                if (m_modelSlot.freeround() > 0)
                { m_sounds.playFreespinStop();}
                else
                if (m_modelSlot.symbolBonusCount() == 2)
                {
                    bonus1 = result.stopSoundBonus(index, m_modelSlot.symbolBonus(1));
                    bonus2 = result.stopSoundBonus(index, m_modelSlot.symbolBonus(2));
                    if (bonus1 > 0)
                    {
                        m_sounds.playReelBonusStop(bonus1);
                    }
                    else if (bonus2 > 0)
                    {
                        m_sounds.playReelBonusStop(bonus2);
                    }
                    else if (m_modelSlot.freeround() > 0)
                    { m_sounds.playFreespinStop(); }
                    else
                    {
                        m_sounds.playReelStop();
                    }
                }
            }
        }




        // events from slot
        protected void onFirstTurnOfferEnd(LGEvent e)
        {
            // Runs only for the first offer after loading. It swaps itself for onTurnOfferEnd so
            // later offers take the bot path, then resumes whatever the context left pending: a
            // match3 bonus, another bonus, or free rounds.
            LGES.Log("@@@ onFirstTurnOfferEnd m_modelSlot.actions=" + m_modelSlot.actions());
            eventUnsign("/event/slot/turn/offer/end", onFirstTurnOfferEnd);
            eventSign("/event/slot/turn/offer/end", onTurnOfferEnd);

            buttonsSet();

            // The match3 bonus is checked before the general bonus test; the order decides which
            // start event is sent.
            if (m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_TYPE_MATCH3))
            {
                eventSend("/event/slot/match3/bonus/start");
                return;
            }
            if (m_modelSlot.isActionBonus())
            {
                eventSend("/event/slot/bonus/start");
                return;
            }

            // start free games from context info
            if (m_modelSlot.isActionRound() && isCreate())
            {
                // Skipped until the object reports it is created, and onCreate repeats the same
                // free round start with the same delays.
                if (m_modelSlot.isActionFirstRound() && m_modelSlot.handle() == "slots_pirates") // "slots_quest" equal to quest first turn
                {
                    Invoke("freespin", 3.5f);
                    eventSend("/event/slot/freespin/first");
                }
                else if (m_modelSlot.isActionRound())
                {
                    Invoke("freespin", 0.5f);
                }
            }
        }

        // for bot test
        protected void onTurnOfferEnd(LGEvent e)
        {
            // Drives bots only. For each listed bonus type, it sends the stop events straight away
            // so the round closes without its bonus view. The match3 and expanding types send only
            // spin/Stop; the others also send win or lose first.
            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_TYPE_MATCH3))
            {
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }

            // auto for bonus games
            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_TYPE_EXPANDING))
            {                
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }

            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_TYPE_RACEGAME))
            {
                if (m_modelSlot.result().win() > 0)
                {
                    eventSend("/event/slot/spin/Stop/win", m_modelSlot.result());
                }
                else
                {
                    eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result());
                }
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }


            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_TYPE_TREASURYFIND))
            {
                if (m_modelSlot.result().win() > 0)
                {
                    eventSend("/event/slot/spin/Stop/win", m_modelSlot.result());
                }
                else
                {
                    eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result());
                }
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }

            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_TYPE_TREASURE))
            {
                if (m_modelSlot.result().win() > 0)
                {
                    eventSend("/event/slot/spin/Stop/win", m_modelSlot.result());
                }
                else
                {
                    eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result());
                }
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }

            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_MULTI_ROULETTE))
            {
                if (m_modelSlot.result().win() > 0)
                {
                    eventSend("/event/slot/spin/Stop/win", m_modelSlot.result());
                }
                else
                {
                    eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result());
                }
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }

            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_FREESPIN_QUEST))
            {
                if (m_modelSlot.result().win() > 0)
                {
                    eventSend("/event/slot/spin/Stop/win", m_modelSlot.result());
                }
                else
                {
                    eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result());
                }
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }


            if (isBotSpin() && m_modelSlot.isActionBonus(VELDETOSlotModel.BONUS_TREASURY_QUEST))
            {
                if (m_modelSlot.result().win() > 0)
                {
                    eventSend("/event/slot/spin/Stop/win", m_modelSlot.result());
                }
                else
                {
                    eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result());
                }
                eventSend("/event/slot/spin/Stop", m_modelSlot.result());
                return;
            }
            // Any other offer lets a bot spin again at once, which makes bot spins continuous.
            if (isBotSpin())
            {
                spin();
            }
        }


        protected void onSpinStart(LGEvent e)
        {            
            // e.m_data carries the spin action string. Bet and line controls are locked for the
            // spin. For paid spins, the balance text shows the bet taken after 0.2 s, and an open
            // pay table is closed.
            string action = e.m_data as string;

            if (m_btnGamble != null)
                m_btnGamble.enable(false);

            if (m_btnBetPlus != null)
                m_btnBetPlus.enable(false);
            if (m_btnBetMinus != null)
            m_btnBetMinus.enable(false);

            if (m_btnLinesMinus != null)
                m_btnLinesMinus.enable(false);
            if (m_btnLinesPlus != null)
            m_btnLinesPlus.enable(false);

            if (m_btnLinesMinus != null)
                m_btnLinesMinus.enable(false);

            toggleBetAndLinesEnable(false);

            // balance minus bet
            if (action == "bet")
                Invoke("balanceMinusBetSet",0.2f);

            // m_paytable must exist here; onCreate looks it up.
            if (m_paytable.isShow())
                infoHide();
        }

        /// <summary>
        /// balance() is 100 times the model's bet scale. With balance 12345 and bet 50, the text
        /// shows 123 - 50 = 73, and the event carries 12345 - 5000 = 7345.
        /// </summary>
        protected void balanceMinusBetSet()
        {
            m_txtBalance.text = VELDETOSlotUtil.points(LGApplication.app().session().balance() / 100 - m_modelSlot.betCurrent());
            long after = LGApplication.app().session().balance() - m_modelSlot.betCurrent() * 100;
            eventSend("/event/balance/minus/bet", after);
        }

        /// <summary>
        /// Only toggles that also carry an LGGameToggle get enabled or disabled; plain toggles are
        /// left alone.
        /// </summary>
        protected void toggleBetEnable(bool b)
        {            
            for (int i = 0; i < m_togglesBet.Length;i++)
            { 
                if (m_togglesBet[i] != null)
                    if (m_togglesBet[i].GetComponent<LGGameToggle>() != null)
                        m_togglesBet[i].GetComponent<LGGameToggle>().enable(b);
            }
        }

        protected void toggleLinestEnable(bool b)
        {
            for (int i = 0; i < m_togglesLines.Length; i++)
            {
                if (m_togglesLines[i] != null)
                    if (m_togglesLines[i].GetComponent<LGGameToggle>() != null)
                        m_togglesLines[i].GetComponent<LGGameToggle>().enable(b);
            }
        }

        /// <summary>
        /// Also covers the bet max button, so bet max follows the same lock as the toggles.
        /// </summary>
        protected void toggleBetAndLinesEnable(bool b)
        {
            toggleBetEnable(b);
            toggleLinestEnable(b);
            if (m_btnBetMax!=null)
            m_btnBetMax.enable(b);
        }

        /// <summary>
        /// e.m_data must be a boxed int reel index; each reel's spin sound is started separately.
        /// </summary>
        protected void onPlayReelSpin(LGEvent e)
        {
            int index = (int)e.m_data;
            m_sounds.playReelSpin(index);            
        }

        protected void onSpinStop(LGEvent e)
        {
            buttonsSet();
        }

        /// <summary>
        /// Treats a missing state component as idle.
        /// </summary>
        protected bool isSpinOrStopping()
        {
            if (m_state == null)            
                return false;
            
            return m_state.isSpinOrStopping();
        }

        /// <summary>
        /// Unlocks spin, bet and line controls only when the model expects a bet, autoplay is off,
        /// no bonus is pending and the reels are idle; otherwise everything is locked, with spin
        /// shown disabled. Gamble is allowed only for a gamble action with a win, under the same
        /// idle and no-autoplay conditions.
        /// </summary>
        protected void buttonsSet()
        {
            if (m_modelSlot.isActionBet() && !m_isAutoplay && !m_modelSlot.isActionBonus() && !isSpinOrStopping())
            {
                if (m_toggleAutospin != null)
                m_toggleAutospin.enable(true);

                m_btnSpin.enable(true);
                m_btnSpin.setActive(true);
                m_btnStop.setActive(false);

               
                if (m_btnBetPlus != null)
                    m_btnBetPlus.enable(true);
                if (m_btnBetMinus != null)
                    m_btnBetMinus.enable(true);

                if (m_btnLinesPlus != null)
                    m_btnLinesPlus.enable(true);
                if (m_btnLinesMinus != null)
                    m_btnLinesMinus.enable(true);

                        
                toggleBetAndLinesEnable(true);
            }
            else
            {
                m_btnSpin.enable(false);
                m_btnSpin.setActive(true);
                m_btnStop.setActive(false);

               
                if (m_btnBetPlus != null)
                    m_btnBetPlus.enable(false);
                if (m_btnBetMinus != null)
                    m_btnBetMinus.enable(false);

                if (m_btnLinesPlus != null)
                    m_btnLinesPlus.enable(false);
                if (m_btnLinesMinus != null)
                    m_btnLinesMinus.enable(false);

                        
                toggleBetAndLinesEnable(false);
            }

            if (m_btnGamble != null)
                m_btnGamble.enable(m_modelSlot.isActionGamble() && !m_modelSlot.isActionBonus() && !m_isAutoplay && !isSpinOrStopping() && m_modelSlot.win() > 0);
        }

        public void linesHide()
        {
            linesShow(false);
        }

        /// <summary>
        /// Particles from the animation component are switched with the lines, so both stay hidden
        /// behind the pay table.
        /// </summary>
        public void linesShow(bool b)
        {
            if (m_lines != null)
            {
                if (b)
                    m_lines.show();
                else
                    m_lines.hide();
            }

            if (m_anims!=null && m_anims.m_particles!=null)           
            {
                foreach (GameObject o in m_anims.m_particles)                
                    o.SetActive(b);               
            }
        }

        /// <summary>
        /// Toggles the pay table; lines and particles hide while it is shown.
        /// </summary>
        public void info()
        {
            if (m_paytable.isShow())
                infoHide();
            else
                infoShow();
        }

        public void infoShow()
        {
            linesShow(false);
            m_paytable.show();
            eventSend("/event/slot/paytable/show");
        }

        public void infoHide()
        {
            linesShow(true);
            m_paytable.hide();
            eventSend("/event/slot/paytable/hide");
        }

        /// <summary>
        /// Starts a gamble: locks gamble, info and autoplay, resets the model's first gamble bet to
        /// 0, and announces the gamble start. A match3 gamble sends its own turn and opens the
        /// gamble match3 view; any other gamble sends its index to the gamble views and then a turn
        /// with that index.
        /// </summary>
        public void gamble()
        {
            if (m_btnGamble!=null)
              m_btnGamble.enable(false);
            m_modelSlot.gambleBetFirstSet(0);
            if (m_btnInfo != null)
                m_btnInfo.enable(false);
            if (m_toggleAutospin!=null)
            { 
              m_toggleAutospin.isOn = false;
              m_toggleAutospin.enable(false);
            }
            if (m_btnAuto!=null)
               m_btnAuto.setActive(false);
            m_isAutoplay = false;
            eventSend("/event/slot/gamble/start");
            // Read before the match3 check, but only the non-match3 path uses it.
            int gambleIndex = m_modelSlot.getActionGamble();            
            if (m_modelSlot.isActionGamble(VELDETOSlotModel.GAMBLE_TYPE_MATCH3))
            {
                int[] param = null;
                // In local mode the match3 parameters are built here; otherwise param stays null
                // and initMatch3 gets null.
                if (m_modelSlot.isLocal())
                {
                    int lines = m_modelSlot.betLineCurrent();
                    // Defaults are used unless bonus info exists; slot 3 always holds the current
                    // bet line.
                    int[] p = {7,7,4, lines , 5,5 };
                    VELDETOSlotBonusParam info = m_modelSlot.bonusParamFromId(VELDETOSlotModel.GAMBLE_TYPE_MATCH3);
                    if (info!=null)
                    {
                        string[] v = info.info().Split(',');
                        int.TryParse(v[0], out p[0]);
                        int.TryParse(v[1], out p[1]);
                        int.TryParse(v[2], out p[2]);
                        int.TryParse(v[3], out p[4]);
                        int.TryParse(v[3], out p[5]);
                    }
                    param = p;
                }
                LGData d = LGData.lgData("turn");
                d.attrAddInt("place", 1);
                d.attrAdd("action", VELDETOSlotModel.GAMBLE_TYPE_MATCH3.ToString());
                eventSend(m_lgaSlot.eventTurnSend, d);
            
                m_match3Gamble.initMatch3(param);
                return;
            }

                      
            // The gamble views get the index before the turn is sent.
            eventSend("/event/slot/bonus/gamble/init", gambleIndex);
            LGData res = LGData.lgData("turn");
            res.attrAddInt("place", 1);
            res.attrAdd("action", gambleIndex.ToString());
            eventSend(m_lgaSlot.eventTurnSend, res);
        }

        /// <summary>
        /// Sends the match3 bonus turn, then opens the bonus match3 view with the given parameters,
        /// which may be null.
        /// </summary>
        public void bonusMatch3(int[] param = null)
        {
            LGData res = LGData.lgData("turn");
            res.attrAddInt("place", 1);
            res.attrAdd("action", VELDETOSlotModel.BONUS_TYPE_MATCH3.ToString());
            eventSend(m_lgaSlot.eventTurnSend, res);
            m_match3Bonus.initMatch3(param);
        }

        /// <summary>
        /// Runs after a result: 0.5 s later it announces the bet deduction, then winPlus announces
        /// the win 0.2 s after that.
        /// </summary>
        protected IEnumerator betMinus()
        {
            yield return new WaitForSeconds(0.5f);
            eventSend("/event/slot/spin/bet/minus");
            StartCoroutine("winPlus");
        }

        protected IEnumerator winPlus()
        {
            yield return new WaitForSeconds(0.2f);
            eventSend("/event/slot/spin/win/plus");
        }

        /// <summary>
        /// Called when the reels settle into their passive animation. It refreshes the balance,
        /// then continues a free round if one is pending, or the autoplay chain otherwise.
        /// </summary>
        protected void onAnimPassive(LGEvent e)
        {
            balanceFromServerShowIfRise();

            // A first free round is announced. It starts after 3.0 s when a popup exists, after
            // 3.5 s on "slots_pirates" without one, and any other round starts at once; the return
            // keeps autoplay from also spinning.
            if (m_modelSlot.isActionRound())
            {
                if (m_modelSlot.isActionFirstRound())
                {
                    eventSend("/event/slot/freespin/first");
                }
                if (m_modelSlot.isActionFirstRound() && m_popup != null)
                {
                    Invoke("freespin", 3.0f);                    
                }
                else if (m_modelSlot.isActionFirstRound() && m_modelSlot.handle() == "slots_pirates")
                {
                    Invoke("freespin", 3.5f);
                }
                else if (m_modelSlot.isActionRound())
                {
                    freespin();
                }
                return;
            }

            // Autoplay waits 1.5 s after a win before the next spin, and spins at once after a
            // loss.
            if (m_isAutoplay)
            {
                if (m_modelSlot.win() > 0)
                {
                    Invoke("spin", 1.5f);
                }
                else
                {
                    spin();
                }                
            }
        }

        
        /// <summary>
        /// Always asks listeners to show the server balance; the text is written here only when no
        /// balance animation was created in onCreate.
        /// </summary>
        protected void balanceFromServerShowIfRise()
        {
            eventSend("/event/balance/server/show");

            if(m_animBalance==null)
              m_txtBalance.text = VELDETOSlotUtil.points(LGApplication.app().session().balance() / 100, true);
        }

        /// <summary>
        /// Ends autoplay and locks info, then asks for the first bonus among the model's actions.
        /// With none found, it warns and sends nothing; otherwise it tells the bonus views the id
        /// and sends a turn whose action is that id.
        /// </summary>
        protected void onBonusStart(LGEvent e)
        {            
            if (m_toggleAutospin != null)
            { 
                m_toggleAutospin.isOn = false;
                m_toggleAutospin.enable(false);
            }

            if (m_btnAuto != null)
                m_btnAuto.setActive(false);
            m_isAutoplay = false;

            if (m_btnInfo != null)
                m_btnInfo.enable(false);            
            
            LGData res = LGData.lgData("turn");
            res.attrAddInt("place", 1);

            int bonusIndex = m_modelSlot.getFirstBonusInActions();
            if (bonusIndex == 0)
            {
                Debug.LogWarning("LGWSlot::onBonusStart bonusId = 0");
                return;
            }
            eventSend("/event/slot/bonus/gamble/init", bonusIndex); // action start free spin for bonusIndex                                   
                        
            res.attrAdd("action", bonusIndex);
            eventSend(m_lgaSlot.eventTurnSend, res);
        }

        protected void onMatch3BonusStart(LGEvent e)
        {
            // e.m_data may be an int[] of match3 parameters; any other type gives null, which
            // bonusMatch3 passes on as is.
            int[] param = e.m_data as int[];

            bonusMatch3(param);
            if (m_toggleAutospin != null)
                m_toggleAutospin.isOn = false;
            if (m_btnAuto != null)
                m_btnAuto.setActive(false);
            m_isAutoplay = false;
        }

        /// <summary>
        /// Shared end of bonus and gamble: refreshes the balance and buttons, re-enables info and
        /// autospin, shows the lines again, and resumes free rounds if the model holds one.
        /// </summary>
        protected void onBonusOrGambleEnd(LGEvent e)
        {
            balanceFromServerShowIfRise();
            buttonsSet();

             if (m_btnInfo != null)
                m_btnInfo.enable(true);
             if (m_toggleAutospin != null)
                m_toggleAutospin.enable(true);

            // Null when the event data is not a VELDETOSlotBonusOrGambleResult; it is passed on as
            // is to the win popup event.
            VELDETOSlotBonusOrGambleResult or = e.m_data as VELDETOSlotBonusOrGambleResult;            
            linesShow(true);

            // Unlike onAnimPassive, a non-pirates first round starts here at once, with no delay.
            if (m_modelSlot.isActionRound())
            {
                // start free games from context info
                if (m_modelSlot.isActionFirstRound() && m_modelSlot.handle() == "slots_pirates") // "slots_quest" equal to quest first turn
                {
                    Invoke("freespin", 3.5f);
                    eventSend("/event/slot/freespin/first");
                }
                else if (m_modelSlot.isActionRound())
                {
                    freespin();
                }
            }

            // Sent last, after any free round has been started or scheduled.
            eventSend("/event/slot/popup/bonus/win", or);            
        }
    }
}
