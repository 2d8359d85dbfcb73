/*
 * Runs one slot machine screen in Unity: it ties the spin, stop, autoplay, bet and line controls
 * to a slot model loaded from an XML resource, and reacts to slot events on a shared event bus.
 * initTemplate must run first, because it builds m_modelSlot, loads its data, finds the child
 * components and subscribes the handlers; onCreate then creates the visual parts and sets the
 * first button state. A spin sends start events and starts a timed coroutine that asks for the
 * result; onReelStop then counts reel stops to announce the end of the spin and to pick a stop
 * sound. Autoplay is kept in a static flag that every instance shares, and bonuses, gambles,
 * freespins and a balance below the bet all clear it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Solreria.Bonus;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Solreria.Slots
{
	public class LGWSlot : LGWSlotBase
	{
		/// <summary>
		/// Seconds the stopping coroutine waits before it sends the result-wait event; stop()
		/// cancels that wait and sends the event at once.
		/// </summary>
		public float m_spinTime = 2f;

		/// <summary>
		/// Static, so every slot instance shares it; together with m_isAutoplay it makes isBotSpin
		/// true, and then spin() and onSpinResult skip their events and coroutines.
		/// </summary>
		public static bool m_isBot;

		/// <summary>
		/// Shared autoplay flag. The autospin toggle and a long press on spin (see Update) set it;
		/// autoStop, freespin, gamble, onBonusStart and balanceLessBet clear it.
		/// </summary>
		protected static bool m_isAutoplay;

		[HideInInspector]
		public EVRONIASlotTemplate m_slotTemplate;

		[HideInInspector]
		public LGASlotTemplate m_lgaSlot;

		public LGGameButton m_btnSpin;

		public LGGameButton m_btnStop;

		public LGGameButton m_btnAuto;

		public LGGameToggle m_toggleAutospin;

		public LGGameButton m_btnBetMinus;

		public LGGameButton m_btnBetPlus;

		public LGGameButton m_btnBetMax;

		public LGGameButton m_btnInfo;

		public LGGameButton m_btnLinesMinus;

		public LGGameButton m_btnLinesPlus;

		public LGGameButton m_btnGamble;

		public Text m_txtBetLine;

		public Text m_txtBet;

		public Text m_txtLines;

		public Text m_txtLinesLeft;

		public Text m_txtLinesRight;

		public Text m_txtVariantBet;

		public Text m_txtLevelBet;

		public List<EVRONIAObject> m_reels;

		public Sprite[] m_symbols;

		public Sprite[] m_symbolsDouble;

		public Sprite[] m_symbolsExpanding;

		public Sprite[] m_symbolsShadow;

		public Sprite[] m_symbolsSmall;

		public Toggle[] m_togglesBet;

		public Toggle[] m_togglesLines;

		public Material m_materialSpriteReels;

		public Material m_materialSpriteTint;

		[HideInInspector]
		public EVRONIASlotSounds m_sounds;

		/// <summary>
		/// Found among the children, inactive ones included, in initTemplate; it stays null when
		/// the prefab has none, and m_isBigwin records that.
		/// </summary>
		protected EVRONIASlotBigwin m_bigwin;

		protected bool m_isBigwin;

		/// <summary>
		/// Collected in initTemplate. Entries that are EVRONIAObject are created with m_lgaSlot and
		/// hidden, other MonoBehaviours only have their GameObject switched off; onRetire retires
		/// only the EVRONIAObject entries.
		/// </summary>
		private ILGVSlotGamble[] m_gambles;

		private ILGVSlotBonus[] m_bonuses;

		/// <summary>
		/// Each spin resets it to 0 and each reel-stop event adds one; the fifth stop of a spin
		/// fires the spin-stop events.
		/// </summary>
		private int m_reelStopCount;

		/// <summary>
		/// Spins counted since initTemplate; every tenth one is logged as a warning, e.g. at 10,
		/// 20, 30.
		/// </summary>
		private int m_spins;

		private EVRONIASlotAnims m_anims;

		private EVRONIASlotLines m_lines;

		private EVRONIASlotPopup m_popup;

		private EVRONIASlotFreegame m_freegames;

		private EVRONIAObject m_paytable;

		private EVRONIASlotHero m_hero;

		private EVRONIASlotBalance m_animBalance;

		/// <summary>
		/// Parent GameObject of the first animator that has a parent; initTemplate activates it.
		/// </summary>
		private GameObject m_anim;

		/// <summary>
		/// Frame rate saved in onCreate before it may be forced to 30, so that exit() can put it
		/// back.
		/// </summary>
		private int m_startTargetFrameRate = 25;

		/// <summary>
		/// Time of the spin button press in Time.fixedTime seconds; any value of 0 or below means
		/// no press is pending. initTemplate sets -10, so Update cannot fire before a real press.
		/// </summary>
		private float m_timeDown;

		[HideInInspector]
		public LGData m_data;

		[HideInInspector]
		public VELDETOSlotModel m_modelSlot;

		/// <summary>
		/// True only when autoplay and bot mode are both on.
		/// </summary>
		public static bool isBotSpin()
		{
			return LGWSlot.m_isAutoplay && LGWSlot.m_isBot;
		}

		public override int win()
		{
			return this.m_modelSlot.win();
		}

		public override int betCurrent()
		{
			return this.m_modelSlot.betCurrent();
		}

		/// <summary>
		/// Symbol ids start at 1: id 1 maps to m_symbols[0], so an id of 0 or one above the array
		/// length is out of range. The double, expanding, shadow and small lookups below follow the
		/// same rule.
		/// </summary>
		public Sprite symbol(int id)
		{
			return this.m_symbols[id - 1];
		}

		public Sprite symbolDouble(int id)
		{
			return this.m_symbolsDouble[id - 1];
		}

		/// <summary>
		/// Double sprites are optional; an unassigned or empty array means the slot has none.
		/// </summary>
		public bool isSymbolsDouble()
		{
			return this.m_symbolsDouble != null && this.m_symbolsDouble.Length != 0;
		}

		public int symbols()
		{
			return this.m_symbols.Length;
		}

		public Sprite symbolExpanding(int id)
		{
			return this.m_symbolsExpanding[id - 1];
		}

		public int symbolsExpanding()
		{
			return this.m_symbolsExpanding.Length;
		}

		public Sprite symbolShadow(int id)
		{
			return this.m_symbolsShadow[id - 1];
		}

		public int symbolsShadow()
		{
			return this.m_symbolsShadow.Length;
		}

		public Sprite symbolSmall(int id)
		{
			return this.m_symbolsSmall[id - 1];
		}

		public int symbolsSmall()
		{
			return this.m_symbolsSmall.Length;
		}

		public Material materialSpriteReels()
		{
			return this.m_materialSpriteReels;
		}

		public Material materialSpriteTint()
		{
			return this.m_materialSpriteTint;
		}

		/// <summary>
		/// Sets up the model, components and event subscriptions, and must come before onCreate,
		/// which reads m_modelSlot, m_sounds and m_state. It also resets the spin counter, the
		/// press time and the shared autoplay flag.
		/// </summary>
		public override void initTemplate(EVRONIASlotTemplate slotTemplate)
		{
			this.logMsg("################# LGWSlot initTemplate ################# uniqueName=" + this.uniqueName());
			this.m_spins = 0;
			this.m_timeDown = -10f;
			LGWSlot.m_isAutoplay = false;
			this.m_slotTemplate = slotTemplate;
			// The as cast leaves m_lgaSlot null when the adapter helper is of another type.
			this.m_lgaSlot = (this.m_slotTemplate.m_adapterHelper as LGASlotTemplate);
			this.m_modelSlot = new VELDETOSlotModel(this.m_lgaSlot);

			string gameHandle = this.m_slotTemplate.m_model.m_adapterHelper.gameHandle();

			// The resource path is built from the game handle, e.g. the handle "slots_pirates"
			// loads "xml/slots/slots_pirates_model".
			this.m_data = LGData.lgDataFromResource("xml/slots/" + gameHandle + "_model");
			this.m_modelSlot.init(this.m_data);
			this.m_state = this.GetComponent<EVRONIASlotState>();
			this.m_state.create();
			this.m_anims = this.GetComponent<EVRONIASlotAnims>();
			Transform animTransform = null;
			// Takes the parent of the first animator that has one as the root of the animations
			// and activates it; if no animator qualifies, m_anim stays null and nothing is
			// activated.
			if (m_anims != null && m_anims.m_animators != null && m_anims.m_animators.Length > 0)
			{
				for(int i=0; i<m_anims.m_animators.Length; i++)
				{
					Animator animator = m_anims.m_animators[i];
					if( animator != null && animator.transform != null && animator.transform.parent != null)
					{
						animTransform = animator.transform.parent;
						break;
					}
				}
			}
			if(animTransform != null)
			{
				m_anim = animTransform.gameObject;
				m_anim.SetActive(true);
			}
			this.m_sounds = this.GetComponent<EVRONIASlotSounds>();
			this.m_sounds.create();
			this.m_sounds.playSlotLoop(-1f);


			//Bigwin
			this.m_bigwin = this.GetComponentInChildren<EVRONIASlotBigwin>(true);
			// Bigwin is optional; isBigWin and isBigWinAnim rely on this flag or on the null
			// check.
			this.m_isBigwin = (this.m_bigwin != null);
			if (this.m_isBigwin)
			{
				this.m_bigwin.create(this);
				this.m_bigwin.hide();
			}
			//Gamble
			this.m_gambles = GetComponentsInChildren<ILGVSlotGamble>(true);
			// The search includes inactive children, so gambles that start hidden are still found
			// and prepared.
			for (int i2 = 0; i2 < this.m_gambles.Length; i2++)
			{
				ILGVSlotGamble gamble = m_gambles[i2];
				if (gamble is EVRONIAObject)
				{
					(gamble as EVRONIAObject).create(this.m_lgaSlot);
					(gamble as EVRONIAObject).hide();
				}
				else if (gamble is MonoBehaviour)
				{
					((MonoBehaviour)gamble).gameObject.SetActive(false);
				}
			}
			//Bonus
			this.m_bonuses = GetComponentsInChildren<ILGVSlotBonus>(true);
			for (int i3 = 0; i3 < this.m_bonuses.Length; i3++)
			{
				ILGVSlotBonus bonus = m_bonuses[i3];
				if (bonus is EVRONIAObject)
				{
					(bonus as EVRONIAObject).create(this.m_lgaSlot);
					(bonus as EVRONIAObject).hide();
				}
				else if (bonus is MonoBehaviour)
				{
					((MonoBehaviour)bonus).gameObject.SetActive(false);
				}
			}
			//Balance
			if (this.m_txtBalance.GetComponent<EVRONIAObject>() == null)
			{
				// Gives the balance text an EVRONIAObject component when it has none, so code that
				// looks for one on it finds it.
				this.m_txtBalance.gameObject.AddComponent<EVRONIAObject>();
			}
			if (this.m_txtVariantBet != null)
			{
				this.m_txtVariantBet.text = this.localizable("slots.line_title", "");
			}
			if (this.m_txtLevelBet != null)
			{
				this.m_txtLevelBet.text = this.localizable("slots.bet_title", "");
			}
			// Topic strings must match the senders exactly. eventUnsignAll in onRetire removes all
			// of these; onScriptInitEnd also unsubscribes itself after its first call.
			eventSign(this.m_lgaSlot.eventContext, new Action<LGEvent>(this.onContext));
			eventSign("/event/slot/script/init/end", new Action<LGEvent>(this.onScriptInitEnd));
			eventSign("/event/slot/bet/set/server", new Action<LGEvent>(this.onBetSetFromServer));
			eventSign("/event/slot/spin/Start", new Action<LGEvent>(this.onSpinStart));
			eventSign("/event/slot/play/reel/spin", new Action<LGEvent>(this.onPlayReelSpin));
			eventSign("/event/slot/spin/rResult", new Action<LGEvent>(this.onSpinResult));
			eventSign("/event/slot/stopping", new Action<LGEvent>(this.onStopping));
			eventSign("/event/slot/reel/stop", new Action<LGEvent>(this.onReelStop));
			eventSign("/event/slot/spin/Stop", new Action<LGEvent>(this.onSpinStop));
			eventSign("/event/slot/anim/passive", new Action<LGEvent>(this.onAnimPassive));
			eventSign("/event/slot/bonus/start", new Action<LGEvent>(this.onBonusStart));
			eventSign("/event/slot/bonus/end", new Action<LGEvent>(this.onBonusOrGambleEnd));
			eventSign("/event/slot/gamble/end", new Action<LGEvent>(this.onBonusOrGambleEnd));
		}

		/// <summary>
		/// Reads m_bonuses[0] first, so at least one bonus must exist. It calls initBonus on the
		/// first jackpot wheel found among the first two bonuses and does nothing if neither is
		/// one.
		/// </summary>
		protected void testBonus()
		{
			if (this.m_bonuses[0] is EVRONIASlotBonusWheelJackpot)
			{
				(this.m_bonuses[0] as EVRONIASlotBonusWheelJackpot).initBonus();
			}
			else if (this.m_bonuses.Length > 1 && this.m_bonuses[1] is EVRONIASlotBonusWheelJackpot)
			{
				(this.m_bonuses[1] as EVRONIASlotBonusWheelJackpot).initBonus();
			}
		}

		protected override void onStart()
		{
			this.logMsg("################# LGWSlot Start ################# uniqueName=" + this.uniqueName());
			this.create();
		}

		/// <summary>
		/// Clears the model and state, drops every subscription and cancels pending Invoke calls
		/// (freespin, spin, the repeating jackpotInfo), so none of them run on a retired slot. Then
		/// it retires the children and puts the canvas back into overlay mode.
		/// </summary>
		protected override void onRetire()
		{
			this.m_modelSlot.clear();
			this.m_state.clear();
			eventUnsignAll();
			CancelInvoke();
			for (int i = 0; i < this.m_bonuses.Length; i++)
			{
				ILGVSlotBonus bonus = m_bonuses[i];
				if (bonus is EVRONIAObject)
				{
					(bonus as EVRONIAObject).retire(true);
				}
			}
			for (int i2 = 0; i2 < this.m_gambles.Length; i2++)
			{
				ILGVSlotGamble gamble = m_gambles[i2];
				if (gamble is EVRONIAObject)
				{
					(gamble as EVRONIAObject).retire(true);
				}
			}
			EVRONIASlotJackpotField[] fields = GetComponentsInChildren<EVRONIASlotJackpotField>(true);
			foreach (EVRONIASlotJackpotField field in fields) field.retire(true);
			if (this.m_hero != null)
			{
				this.m_hero.retire(true);
			}
			if (this.m_popup != null)
			{
				this.m_popup.retire(true);
			}
			if (this.m_freegames != null)
			{
				this.m_freegames.retire(true);
			}
			if (this.m_lines != null)
			{
				this.m_lines.retire(true);
			}
			if (this.m_sounds != null)
			{
				this.m_sounds.retire(true);
			}
			if (this.m_bigwin != null)
			{
				this.m_bigwin.retire(true);
			}

			// Undoes the switch to ScreenSpaceCamera made in onCreate; skipped when no object
			// named Canvas exists.
			GameObject canvas = GameObject.Find("Canvas");
			if(canvas != null)
			{
				canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			}

			logMsg("################# LGWSlot onRetire end ################# uniqueName=" + this.uniqueName());			

			base.onRetire();
		}

		protected override void onCreate()
		{
			base.onCreate();
			// Enlarges the slot 1.18 times only for slots_paradise in the editor, on Android or on
			// iOS, when width/height is at most 1.5: 1024x768 gives 1.333 and is scaled, 1920x1080
			// gives 1.778 and is not.
			if (this.m_slotTemplate.m_model.m_adapterHelper.gameHandle() == "slots_paradise" && (Application.isEditor || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) && Screen.width / (float)Screen.height <= 1.5f)
			{
				Vector3 localScale = base.transform.localScale;
				localScale.x *= 1.18f;
				localScale.y *= 1.18f;
				base.transform.localScale = localScale;
			}
			// Saved before either override below so that exit() can restore it.
			m_startTargetFrameRate = Application.targetFrameRate;
			if(Application.platform == RuntimePlatform.WebGLPlayer || Application.isEditor)
			{
				Application.targetFrameRate = 30;
				logMsg("Application.targetFrameRate= " + Application.targetFrameRate.ToString());
			}

			if(Application.platform == RuntimePlatform.Android)
			{
				Application.targetFrameRate = 30;
			}

			// A GameObject named Canvas with a Canvas component must exist here. The canvas
			// renders through the root camera until onRetire switches it back to overlay.
			Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = EVRONIARoot.current.m_camera;

			// Switches off a scene object named CompositeBG when one is present.
			GameObject obj = GameObject.Find("CompositeBG");
			if(obj != null)
			{
				obj.SetActive(false);
			}

			if (this.m_btnGamble != null)
			{
				this.m_btnGamble.enable(false);
			}
			if (this.m_txtBetLine != null)
			{
				this.m_txtBetLine.text = this.m_modelSlot.betLineCurrent().ToString();
			}
			this.m_txtBet.text = VELDETOSlotUtil.points(this.m_modelSlot.betCurrent(), false);
			// Shows the server balance right away, through the event and, without the animated
			// balance, directly in the text.
			this.balanceFromServerShowIfRise("");
			if (this.m_txtLines != null)
			{
				this.m_txtLines.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_txtLinesLeft != null)
			{
				this.m_txtLinesLeft.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_txtLinesRight != null)
			{
				this.m_txtLinesRight.text = this.m_modelSlot.linesCurrent().ToString();
			}
			// The stop button stays hidden until spin() shows it for a manual spin.
			this.m_btnStop.setActive(false);
			this.m_lines = base.GetComponentInChildren<EVRONIASlotLines>();
			if (this.m_lines != null)
			{
				this.m_lines.create();
			}
			if (this.m_anims != null)
			{
				this.m_anims.create();
			}
			// Every entry of m_reels is created here, so none may be null.
			for (int j = 0; j < this.m_reels.Count; j++)
			{
				this.m_reels[j].create();
			}
			this.m_popup = base.GetComponentInChildren<EVRONIASlotPopup>(true);
			if (this.m_popup != null)
			{
				this.m_popup.create();
				this.m_popup.gameObject.SetActive(false);
			}
			this.m_freegames = base.GetComponentInChildren<EVRONIASlotFreegame>(true);
			if (this.m_freegames != null)
			{
				this.m_freegames.create();
				this.m_freegames.gameObject.SetActive(false);
			}
			//PayTable
			this.m_paytable = base.GetComponentInChildren<EVRONIASlotPayTable>(true);
			// Tries each pay table variant in a fixed order and keeps the first one found. One of
			// them must exist as a child, since info, infoShow, infoHide and onSpinStart call
			// m_paytable directly.
			if (this.m_paytable == null)
			{
				this.m_paytable = base.GetComponentInChildren<EVRONIASlotPayTableTwoPages>(true);
			}
			if (this.m_paytable == null)
			{
				this.m_paytable = base.GetComponentInChildren<EVRONIASlotPayTableThreePages>(true);
			}
			if (this.m_paytable == null)
			{
				this.m_paytable = base.GetComponentInChildren<EVRONIASlotPayTablePirates>(true);
			}
			if (this.m_paytable == null)
			{
				this.m_paytable = base.GetComponentInChildren<EVRONIASlotPayTableModern>(true);
			}
			if (this.m_paytable == null)
			{
				this.m_paytable = base.GetComponentInChildren<EVRONIASlotPayTableElixir>(true);
			}

			if (this.m_paytable != null)
			{
				this.m_paytable.create(m_modelSlot);
				this.m_paytable.hide();
			}
			this.m_hero = base.GetComponentInChildren<EVRONIASlotHero>();
			if (this.m_hero != null)
			{
				this.m_hero.create();
			}
			// Animated balance: clones the common balance prefab as the sibling right after the
			// balance text and copies the layout of a child named balance_placer. From then on
			// balanceFromServerShowIfRise stops writing the text itself.
			RectTransform placer = this.m_txtBalance.transform.parent.Find("balance_placer") as RectTransform;
			if (LGSlotCommonModule.animBalance() != null && placer != null)
			{
				GameObject animBalanceGameObject = UnityEngine.Object.Instantiate(LGSlotCommonModule.animBalance().gameObject, this.m_txtBalance.transform.parent, false);
				RectTransform animBalanceRectTransform = animBalanceGameObject.transform as RectTransform;
				animBalanceGameObject.transform.SetSiblingIndex(this.m_txtBalance.transform.GetSiblingIndex() + 1);
				animBalanceRectTransform.localPosition = placer.localPosition;
				animBalanceRectTransform.sizeDelta = placer.sizeDelta;
				animBalanceRectTransform.anchoredPosition = placer.anchoredPosition;
				animBalanceRectTransform.anchorMin = placer.anchorMin;
				animBalanceRectTransform.anchorMax = placer.anchorMax;
				animBalanceRectTransform.offsetMin = placer.offsetMin;
				animBalanceRectTransform.offsetMax = placer.offsetMax;
				m_animBalance = animBalanceGameObject.GetComponent<EVRONIASlotBalance>();
				m_animBalance.create(this);
			}
			//Производим проверку на доступность ставок со счёта
			this.betCheck();
			// betCheck and lineCheck set the plus and minus buttons and fill the toggles from the
			// model; buttonsSet then decides the final enabled state from the script state.
			this.lineCheck();
			this.buttonsSet();
			//Запускаем игру с первого фриспина, если игра начинается со старта превой фриспинной игры
			if (this.m_modelSlot.isActionFirstFreespin() && this.m_modelSlot.handle() == "slots_pirates")
			{
				// A pirates game that opens on its first freespin waits 3.5 s and announces it;
				// any other freespin state resumes after 0.5 s. Invoke calls by name, so freespin
				// must stay parameterless.
				base.Invoke("freespin", 3.5f);
				eventSend("/event/slot/freespin/first", null, 0L);
			}
			else if (this.m_modelSlot.isStateScriptFreespin())
			{
				base.Invoke("freespin", 0.5f);
			}

			logMsg("################# LGWSlot create end #################");
		}

		protected void onContext(LGEvent e)
		{
			// Expects LGData in the event; only logs it.
			LGData contextXml = e.m_data as LGData;
			this.logMsg("<context_>" + contextXml.toString() + "</context_>");
		}

		public bool isBigWin()
		{
			return this.m_isBigwin;
		}

		public bool isBigWinAnim()
		{
			return this.m_bigwin != null && this.m_bigwin.isAnim();
		}

		public void exit()
		{
			// Puts back the frame rate saved in onCreate before the game is dropped through the
			// template.
			Application.targetFrameRate = m_startTargetFrameRate;
			Debug.LogWarning("exit m_slotTemplate=" + m_slotTemplate);
			m_slotTemplate.gameDrop();
		}

		public bool isAutoplay()
		{
			return LGWSlot.m_isAutoplay;
		}

		/// <summary>
		/// Groups count from 1 to groupCount. With 3 groups, group 1 disables minus, group 2
		/// enables plus and group 3 disables plus; this method never enables minus. Toggles are
		/// filled only when there is exactly one per group.
		/// </summary>
		public void lineCheck()
		{
			if (this.m_modelSlot.groupCurrent() == 1)
			{
				if (this.m_btnLinesMinus != null)
				{
					this.m_btnLinesMinus.enable(false);
				}
			}
			else if (this.m_modelSlot.groupCurrent() < this.m_modelSlot.groupCount() && this.m_btnLinesPlus != null)
			{
				this.m_btnLinesPlus.enable(true);
			}
			if (this.m_modelSlot.groupCurrent() == this.m_modelSlot.groupCount() && this.m_btnLinesPlus != null)
			{
				this.m_btnLinesPlus.enable(false);
			}
			//Если нет разделения на линии, выходим
			if (this.m_togglesLines == null || this.m_togglesLines.Length != this.m_modelSlot.groupCount())
			{
				return;
			}
			for (int linesIterator = 1; linesIterator <= this.m_modelSlot.groupCount(); linesIterator++)
			{
				VELDETOSlotGroup group = this.m_modelSlot.group(linesIterator);
				Toggle coinToggle = this.m_togglesLines[linesIterator - 1];
				// Each toggle's label shows the number of positions in its group.
				coinToggle.GetComponentInChildren<Text>().text = group.positions().Count.ToString();
				// The lambda captures coinToggle, which is a new variable in each iteration, so
				// each listener gets its own toggle. These listeners are added on every call.
				coinToggle.onValueChanged.AddListener(delegate(bool a)
				{
					this.toggleLiensChanged(coinToggle);
				});
				if ( this.m_modelSlot.groupCurrent() == linesIterator)
				{
					// Unity's isOn setter notifies listeners when the value changes, so this can
					// run toggleLiensChanged and its bet and line events.
					coinToggle.isOn = true;
				}
			}
		}

		/// <summary>
		/// Finds the 1-based index of the toggle and selects that group. The bool is ignored, so
		/// switching a toggle off also selects its group.
		/// </summary>
		private void toggleLiensChanged(Toggle toggleLines)
		{
			for (int linesIterator = 1; linesIterator <= this.m_modelSlot.groupCount(); linesIterator++)
			{
				if (this.m_togglesLines[linesIterator - 1] == toggleLines)
				{
					this.m_modelSlot.groupCurrentSet(linesIterator);
					this.onLinesChange();
					this.onBetChange();
				}
			}
		}

		/// <summary>
		/// Same pattern as lineCheck for coins, except that minus is enabled here whenever the coin
		/// is above 1. Toggles are filled only when there is exactly one per coin.
		/// </summary>
		protected void betCheck()
		{
			if (this.m_modelSlot.coinCurrent() == 1)
			{
				if (this.m_btnBetMinus != null)
				{
					this.m_btnBetMinus.enable(false);
				}
			}
			else if (this.m_modelSlot.coinCurrent() > 1 && this.m_btnBetMinus != null)
			{
				this.m_btnBetMinus.enable(true);
			}
			if (this.m_modelSlot.coinCurrent() == this.m_modelSlot.coinCount() && this.m_btnBetPlus != null)
			{
				this.m_btnBetPlus.enable(false);
			}
			//Если нет разделения на монеты, выходим
			if (this.m_togglesBet == null || this.m_togglesBet.Length != this.m_modelSlot.coinCount())
			{
				return;
			}
			for (int betIterator = 1; betIterator <= this.m_modelSlot.coinCount(); betIterator++)
			{
				VELDETOSlotCoin coin = this.m_modelSlot.coin(betIterator);
				Toggle coinToggle = this.m_togglesBet[betIterator - 1];

				int price = coin.price();
				// Prices of 1000 or more show whole thousands by integer division: 2500 gives "2k"
				// and 999 gives "999".
				string priceText = (price >= 1000 ? (price / 1000).ToString() + "k" : price.ToString());

				coinToggle.GetComponentInChildren<Text>().text = priceText;
				coinToggle.onValueChanged.AddListener(delegate(bool a)
				{
					this.toggleBetChanged(coinToggle);
				});
				if (this.m_modelSlot.coinCurrent() == betIterator)
				{
					coinToggle.isOn = true;
				}
			}
		}

		private void toggleBetChanged(Toggle toggleBet)
		{
			for (int betIterator = 1; betIterator <= this.m_modelSlot.coinCount(); betIterator++)
			{
				if (this.m_togglesBet[betIterator - 1] == toggleBet)
				{
					this.m_modelSlot.coinCurrentSet(betIterator);
					this.onBetChange();
				}
			}
		}

		/// <summary>
		/// Sets coin and group to their highest values, switches on the last toggle of each when
		/// the toggles match the counts, refreshes every label and shows the line caps. Then it
		/// spins after 0.4 s, but only if the balance covers the bet.
		/// </summary>
		public void onBetMax()
		{
			this.m_modelSlot.coinCurrentSet(this.m_modelSlot.coinCount());
			this.m_modelSlot.groupCurrentSet(this.m_modelSlot.groupCount());
			if (this.m_togglesBet != null && this.m_togglesBet.Length == this.m_modelSlot.coinCount() && this.m_togglesBet[this.m_togglesBet.Length - 1] != null)
			{
				this.m_togglesBet[this.m_togglesBet.Length - 1].isOn = true;
			}
			if (this.m_togglesLines != null && this.m_togglesLines.Length == this.m_modelSlot.groupCount() && this.m_togglesLines[this.m_togglesLines.Length - 1] != null)
			{
				this.m_togglesLines[this.m_togglesLines.Length - 1].isOn = true;
			}
			this.m_txtBet.text = VELDETOSlotUtil.points(this.m_modelSlot.betCurrent(), false);
			if (this.m_txtBetLine != null)
			{
				this.m_txtBetLine.text = this.m_modelSlot.betLineCurrent().ToString();
			}
			if (this.m_txtLines != null)
			{
				this.m_txtLines.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_txtLinesLeft != null)
			{
				this.m_txtLinesLeft.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_txtLinesRight != null)
			{
				this.m_txtLinesRight.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_lines != null)
			{
				m_lines.showCaps();
			}
			// The session balance is divided by 100 before the comparison: 150000 compares as 1500
			// against betCurrent.
			if (LGApplication.app().session().balance() / 100L >= this.m_modelSlot.betCurrent())
			{
				this.m_sounds.playBetMax();
				base.Invoke("spin", 0.4f);
			}
		}

		public void onBetPlus()
		{
			// After the increase, minus is enabled above coin 1 and plus is disabled at the last
			// coin.
			this.m_modelSlot.coinCurrentPlus();
			Debug.Log(m_modelSlot.coinCurrent().ToString() + "::" + m_modelSlot.coinCount().ToString());
			//Производим проверку на доступность ставок со счёта
			if (this.m_modelSlot.coinCurrent() > 1 &&  this.m_btnBetMinus != null)
			{
				this.m_btnBetMinus.enable(true);
			}
			if (this.m_modelSlot.coinCurrent() == this.m_modelSlot.coinCount())
			{
				Debug.Log(m_modelSlot.coinCurrent().ToString() + "==" + m_modelSlot.coinCount().ToString());
				if (this.m_btnBetPlus != null)
				{
					this.m_btnBetPlus.enable(false);
				}
			}
			this.onBetChange();
		}

		public void onBetMinus()
		{
			// After the decrease, minus is disabled at coin 1 and plus is enabled below the last
			// coin.
			this.m_modelSlot.coinCurrentMinus();
			//Производим проверку на доступность ставок со счёта
			if (this.m_modelSlot.coinCurrent() == 1 && this.m_btnBetMinus != null)
			{
				this.m_btnBetMinus.enable(false);
			}
			if (this.m_modelSlot.coinCurrent() < this.m_modelSlot.coinCount() && this.m_btnBetPlus != null)
			{
				this.m_btnBetPlus.enable(true);
			}
			this.onBetChange();
		}

		protected void onBetSetFromServer(LGEvent e)
		{
			this.onBetChange();
			this.onLinesChange();
		}

		/// <summary>
		/// Refreshes the bet labels, plays the bet sound and announces the change. balanceLessBet
		/// has side effects: when the balance is short it ends autoplay and sends the balance-less
		/// event; otherwise the popup is hidden.
		/// </summary>
		protected void onBetChange()
		{
			this.m_txtBet.text = VELDETOSlotUtil.points(this.m_modelSlot.betCurrent(), false);
			if (this.m_txtBetLine != null)
			{
				this.m_txtBetLine.text = this.m_modelSlot.betLineCurrent().ToString();
			}
			this.m_sounds.playBet();
			eventSend("/event/slot/bet/Change", null, 0L);
			if (!this.balanceLessBet() && this.m_popup != null)
			{
				this.m_popup.hidePopup();
			}
		}

		public void onLinesMinus()
		{
			// Disables minus at group 1 and enables plus below the last group; the line count and
			// the bet both change.
			this.m_modelSlot.groupCurrentMinus();
			//Производим проверку на доступность ставок со счёта
			if (this.m_modelSlot.groupCurrent() == 1)
			{
				if (this.m_btnLinesMinus != null)
				{
					this.m_btnLinesMinus.enable(false);
				}
			}
			if (this.m_modelSlot.groupCurrent() < this.m_modelSlot.groupCount() && this.m_btnLinesPlus != null)
			{
				this.m_btnLinesPlus.enable(true);
			}
			this.onLinesChange();
			this.onBetChange();
		}

		public void onLinesPlus()
		{
			// Disables plus at the last group and enables minus above group 1.
			this.m_modelSlot.groupCurrentPlus();
			//Производим проверку на доступность ставок со счёта
			if (this.m_modelSlot.groupCurrent() == this.m_modelSlot.groupCount())
			{
				if (this.m_btnLinesPlus != null)
				{
					this.m_btnLinesPlus.enable(false);
				}
			}
			if (this.m_modelSlot.groupCurrent() > 1 && this.m_btnLinesMinus != null)
			{
				this.m_btnLinesMinus.enable(true);
			}
			this.onLinesChange();
			this.onBetChange();
		}

		/// <summary>
		/// All three line labels show the same count; showCaps refreshes the line markers.
		/// </summary>
		protected void onLinesChange()
		{
			if (this.m_txtLines != null)
			{
				this.m_txtLines.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_txtLinesLeft != null)
			{
				this.m_txtLinesLeft.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_txtLinesRight != null)
			{
				this.m_txtLinesRight.text = this.m_modelSlot.linesCurrent().ToString();
			}
			if (this.m_lines != null)
			{
				m_lines.showCaps();
			}
			eventSend("/event/slot/eLinesChange", null, 0L);
		}

		/// <summary>
		/// Copies the autospin toggle into the shared flag. Switching it off only refreshes the
		/// buttons. Switching it on starts a spin at once only after create, while the reels are
		/// idle, with the script in spin state and no bonus of type 0 pending.
		/// </summary>
		public void autoplay()
		{
			if (this.m_toggleAutospin == null)
			{
				return;
			}
			if (!base.isCreate())
			{
				return;
			}
			LGWSlot.m_isAutoplay = this.m_toggleAutospin.isOn;
			if (!LGWSlot.m_isAutoplay)
			{
				this.buttonsSet();
				return;
			}
			if (this.m_state.isSpinOrStopping())
			{
				return;
			}
			if (!this.m_modelSlot.isStateScriptSpin())
			{
				return;
			}
			if (this.m_modelSlot.isStateScriptBonus(0))
			{
				return;
			}
			this.spin();
		}

		/// <summary>
		/// Returns false while the model is missing or not yet initialised, so it never blocks
		/// early calls. Example: balance 4999 becomes 49, and against a bet of 50 it is short.
		/// </summary>
		public bool balanceLessBet()
		{
			if (this.m_modelSlot == null)
			{
				return false;
			}
			if (!this.m_modelSlot.isInit())
			{
				return false;
			}
			long balance = LGApplication.app().session().balance() / 100L;
			// When short, autoplay is switched off everywhere, the auto button is hidden, the
			// toggle is cleared, and listeners get the scaled balance.
			if (balance < this.m_modelSlot.betCurrent())
			{
				LGWSlot.m_isAutoplay = false;
				if (this.m_btnAuto != null)
				{
					this.m_btnAuto.setActive(false);
				}
				if (this.m_toggleAutospin != null)
				{
					this.m_toggleAutospin.isOn = false;
				}
				eventSend("/event/slot/balance/less/bet", balance, 0L);
				return true;
			}
			return false;
		}

		public void onSpinPointerDown()
		{
			m_timeDown = Time.fixedTime;
		}

		/// <summary>
		/// A press held longer than 0.5 s turns into autoplay: pressed at 10.0, it fires on the
		/// first frame after 10.5. m_timeDown becomes -1 first, so one press fires only once, and
		/// spin() then runs with autoplay on.
		/// </summary>
		private void Update()
		{
			if (m_timeDown > 0 && Time.fixedTime - m_timeDown > 0.5f)
			{
				m_timeDown = -1;
				m_btnSpin.setActive(false);
				m_btnStop.setActive(false);
				LGWSlot.m_isAutoplay = true;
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
			// Releasing before 0.5 s cancels the pending long press.
			m_timeDown = -1;
		}

		/// <summary>
		/// Hides the auto button animation while the pointer is over it; autoPointerExit shows it
		/// again and plays it only during autoplay.
		/// </summary>
		public void autoPointerEnter()
		{
			if (this.m_btnAuto == null)
			{
				return;
			}
			Animation anim = this.m_btnAuto.GetComponentInChildren<Animation>();
			if (anim != null)
			{
				anim.gameObject.SetActive(false);
			}
		}

		public void autoPointerExit()
		{
			if (this.m_btnAuto == null)
			{
				return;
			}
			Animation anim = this.m_btnAuto.GetComponentInChildren<Animation>(true);
			if (anim != null)
			{
				anim.gameObject.SetActive(true);
				if (LGWSlot.m_isAutoplay)
				{
					anim.Play();
				}
			}
		}

		/// <summary>
		/// Leaves autoplay with the manual layout: spin visible, stop and auto hidden. buttonsSet
		/// then decides whether spin is enabled.
		/// </summary>
		public void autoStop()
		{
			this.m_btnSpin.setActive(true);
			this.m_btnStop.setActive(false);
			if (this.m_btnAuto != null)
			{
				this.m_btnAuto.setActive(false);
			}
			LGWSlot.m_isAutoplay = false;
			this.buttonsSet();
		}

		public void spin()
		{
			this.spin("spin");
		}

		/// <summary>
		/// Freespins always end autoplay first; the "freespin" action then keeps spin, stop and
		/// autospin disabled for the round.
		/// </summary>
		public void freespin()
		{
			LGWSlot.m_isAutoplay = false;
			if (this.m_btnAuto != null)
			{
				this.m_btnAuto.setActive(false);
			}
			if (this.m_toggleAutospin != null)
			{
				this.m_toggleAutospin.isOn = false;
			}
			this.spin("freespin");
		}

		/// <summary>
		/// Order matters: the balance check comes first, then the in-progress guard, which bot
		/// spins skip, then the button layout, the counters and the events. Autoplay shows a
		/// disabled spin button, a manual spin shows an enabled stop button, and a freespin
		/// overrides both with a disabled spin button and a locked autospin toggle.
		/// </summary>
		public void spin(string action)
		{
			if (this.balanceLessBet())
			{
				return;
			}
			if (!isBotSpin() && m_state.isSpinOrStopping())
			{
				return;
			}

			this.m_btnSpin.setActive(false);
			if (LGWSlot.m_isAutoplay)
			{
				this.m_btnSpin.setActive(true);
				this.m_btnSpin.enable(false);
				this.m_btnStop.setActive(false);
			}
			else
			{
				this.m_btnStop.setActive(true);
				this.m_btnStop.enable(true);
			}
			if (action == "freespin")
			{
				this.m_btnSpin.setActive(true);
				this.m_btnStop.setActive(false);
				if (this.m_toggleAutospin != null)
				{
					this.m_toggleAutospin.enable(false);
				}
				this.m_btnSpin.enable(false);
				this.m_btnStop.enable(false);
			}
			else if (this.m_toggleAutospin != null)
			{
				this.m_toggleAutospin.enable(true);
			}
			// Reset here so that onReelStop counts only the stops of this spin.
			this.m_reelStopCount = 0;
			this.m_spins++;
			if (this.m_spins % 10 == 0)
			{
				LGES.LogWarning("m_spins=" + m_spins.ToString());
			}


			// Bot spins return here, after the counters, without sending spin events or starting
			// the coroutine.
			if (isBotSpin())
			{
				return;
			}

			// onSpinStart receives this and locks the bet controls; the action string tells plain
			// spins from freespins.
			eventSend("/event/slot/spin/Start", action, 0L);
			eventSend("/event/slot/spin/", action, 0L);
			// Started by name so that stop() can cancel it with StopCoroutine under the same name.
			StartCoroutine("stopping");
		}

		/// <summary>
		/// Sends the result-wait request now instead of after m_spinTime and fades the reel spin
		/// sound; the stop button is disabled so it cannot be pressed twice.
		/// </summary>
		public void stop()
		{
			this.m_btnStop.enable(false);
			StopCoroutine("stopping");
			eventSend("/event/slot/spin/result/wait", null, 0L);
			m_sounds.fadeReelSpin();
		}

		protected IEnumerator stopping()
		{
			yield return new WaitForSeconds(m_spinTime);
			eventSend("/event/slot/spin/result/wait", null, 0L);
			yield break;
		}

		/// <summary>
		/// For non-bot spins, betMinus waits 0.5 s and sends bet minus, then winPlus waits 0.2 s
		/// more and sends win plus, so they arrive 0.5 s and 0.7 s after the result.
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
		/// The event data must be the reel number as a boxed int. After the fifth stop of a spin,
		/// it sends win or lose and then the general Stop event with the model result; onSpinStop
		/// answers that with buttonsSet. Each stop then plays a stop sound.
		/// </summary>
		protected void onReelStop(LGEvent e)
		{
			int reelNum = (int)e.m_data;
			this.m_reelStopCount++;
			if (this.m_reelStopCount >= 5)
			{
				if (m_modelSlot.result().win() > 0)
				{
					eventSend("/event/slot/spin/Stop/win", m_modelSlot.result(), 0L);
				}
				else
				{
					eventSend("/event/slot/spin/Stop/lose", m_modelSlot.result(), 0L);
				}
				eventSend("/event/slot/spin/Stop", m_modelSlot.result(), 0L);
			}
			VELDETOSlotSpinResult spinResult = m_modelSlot.result();

			int soundBonus = spinResult.stopSoundBonus(reelNum);
			int soundScatter = spinResult.stopSoundScatter(reelNum);
			int soundJackpot = spinResult.stopSoundJackpot(reelNum);
			int soundBonusFirst;
			int soundBonusSecond;
			// For slots_m3modern any jackpot value above 0 plays the jackpot sound and skips the
			// rest; elsewhere only a jackpot value equal to this reel number does.
			if(m_modelSlot.handle() == "slots_m3modern" && soundJackpot > 0)
			{
				m_sounds.playJackpotStop(soundJackpot);
				return;
			}
			if (soundJackpot == reelNum)
			{
				m_sounds.playJackpotStop(soundJackpot);
				return;
			}
			// Fewer than two bonus symbols: the bonus sound wins over scatter, then comes the
			// freespin stop, then the plain stop.
			if (m_modelSlot.symbolBonusCount() < 2)
			{
				if (soundBonus > 0)
				{
					m_sounds.playReelBonusStop(soundBonus);
				}
				else if (soundScatter > 0)
				{
					m_sounds.playReelScatterStop(soundScatter);
				}
				else if (this.m_modelSlot.freeround() > 0)
				{
					this.m_sounds.playFreespinStop();
				}
				else
				{
					this.m_sounds.playReelStop();
				}
			}
			else if(m_modelSlot.symbolBonusCount() == 2 && m_modelSlot.symbolScatterCount() == 2)
			{
				// Two bonus and two scatter symbols: the larger per-symbol value decides; a larger
				// first value plays the bonus sound, a larger second value plays the scatter sound
				// with that value, and equal values fall through.
				soundBonusFirst = spinResult.stopSoundBonus(reelNum, m_modelSlot.symbolBonus(1));
				soundBonusSecond = spinResult.stopSoundBonus(reelNum, m_modelSlot.symbolBonus(2));
				if (soundBonusFirst > soundBonusSecond)
				{
					m_sounds.playReelBonusStop(soundBonusFirst);
				}
				else if (soundBonusFirst < soundBonusSecond)
				{
					m_sounds.playReelScatterStop(soundBonusSecond);
				}
				else if (this.m_modelSlot.freeround() > 0)
				{
					this.m_sounds.playFreespinStop();
				}
				else
				{
					this.m_sounds.playReelStop();
				}
			}
			else if (m_modelSlot.symbolBonusCount() == 2)
			{
				// Two bonus symbols otherwise: the first symbol is checked, then the second, then
				// scatter, then the freespin or plain stop.
				soundBonusFirst = spinResult.stopSoundBonus(reelNum, m_modelSlot.symbolBonus(1));
				soundBonusSecond = spinResult.stopSoundBonus(reelNum, m_modelSlot.symbolBonus(2));
				if (soundBonusFirst > 0)
				{
					m_sounds.playReelBonusStop(soundBonusFirst);
				}
				else if (soundBonusSecond > 0)
				{
					m_sounds.playReelBonusStop(soundBonusSecond);
				}
				else if (soundScatter > 0)
				{
					m_sounds.playReelScatterStop(soundScatter);
				}
				else if (this.m_modelSlot.freeround() > 0)
				{
					this.m_sounds.playFreespinStop();
				}
				else
				{
					this.m_sounds.playReelStop();
				}
			}
			else if (m_modelSlot.handle() == "slots_m3elixir")
			{
				// For slots_m3elixir, bonus ids 3 to 5 or scatter ids 6 to 8 on this reel pick the
				// sound, and the freespin or plain stop also plays afterwards. Example on reel 4
				// with a scatter: playReelScatterStop(2), then playReelStop.
				bool bonusIsIn = spinResult.isBonus(reelNum, 3) || spinResult.isBonus(reelNum, 4) || spinResult.isBonus(reelNum, 5);
				bool scatterIsIn = spinResult.isBonus(reelNum, 6) || spinResult.isBonus(reelNum, 7) || spinResult.isBonus(reelNum, 8);
				if (bonusIsIn)
				{
					m_sounds.playReelBonusStop(reelNum);
				}
				else if(scatterIsIn)
				{
					m_sounds.playReelScatterStop(reelNum - 2);
				}

				if (this.m_modelSlot.freeround() > 0)
				{
					this.m_sounds.playFreespinStop();
				}
				else
				{
					this.m_sounds.playReelStop();
				}
			}
			else if (this.m_modelSlot.freeround() > 0)
			{
				this.m_sounds.playFreespinStop();
			}
			else
			{
				this.m_sounds.playReelStop();
			}
		}

		/// <summary>
		/// Handles only the first script init, since it unsubscribes itself. It resumes whatever
		/// state the server script is in: a freespin after 0.5 s, a match-3 bonus, a regular bonus,
		/// or a balance display after 1 s.
		/// </summary>
		protected void onScriptInitEnd(LGEvent e)
		{
			LGES.Log("@@@ onScriptInitEnd m_modelSlot.actions=" + m_modelSlot.actionsFromServer());
			eventUnsign("/event/slot/script/init/end", new Action<LGEvent>(this.onScriptInitEnd));
			this.buttonsSet();
			if (this.m_modelSlot.isStateScriptFreespin())
			{
				//Запускаем игру с первого фриспина, если игра начинается со старта превой фриспинной игры
				if (isCreate() && this.m_modelSlot.isStateScriptFreespin())
				{
					base.Invoke("freespin", 0.5f);
				}
			}
			else if (this.m_modelSlot.isStateScriptBonus(VELDETOSlotModel.BONUS_TYPE_MATCH3))
			{
				eventSend("/event/slot/match3/bonus/start", m_modelSlot.bonusId(), 0L);
			}
			else if (this.m_modelSlot.isStateScriptBonus(0))
			{
				eventSend("/event/slot/bonus/start", m_modelSlot.bonusId(), 0L);
			}
			else if (this.m_modelSlot.isStateScriptSpin())
			{
				base.Invoke("balanceFromServerShowIfRise", 1f);
			}

			EVRONIASlotJackpotField[] fields = GetComponentsInChildren<EVRONIASlotJackpotField>(true);
			// Jackpot fields are created with the model only here, after the script init, and are
			// retired in onRetire.
			foreach (EVRONIASlotJackpotField field in fields) field.create(m_modelSlot);

			if (this.m_modelSlot.isJackpot())
			{
				// Polls jackpotScript every 5 s, first after 5 s, until CancelInvoke in onRetire.
				base.InvokeRepeating("jackpotInfo", 5f, 5f);
			}
		}

		protected void jackpotInfo()
		{
			m_modelSlot.jackpotScript();
		}

		/// <summary>
		/// With bot spins active, the next spin starts straight away.
		/// </summary>
		protected void onTurnOfferEnd(LGEvent e)
		{
			if (isBotSpin())
			{
				spin();
			}
		}

		/// <summary>
		/// Locks gamble, the bet and line buttons, the toggles and bet max for the spin. Only a
		/// plain "spin" shows the balance minus the bet after 0.2 s, and an open pay table is
		/// closed.
		/// </summary>
		protected virtual void onSpinStart(LGEvent e)
		{
			string action = e.m_data as string;


			if (this.m_btnGamble != null)
			{
				this.m_btnGamble.enable(false);
			}
			if (this.m_btnBetPlus != null)
			{
				this.m_btnBetPlus.enable(false);
			}
			if (this.m_btnBetMinus != null)
			{
				this.m_btnBetMinus.enable(false);
			}
			if (this.m_btnLinesPlus != null)
			{
				this.m_btnLinesPlus.enable(false);
			}
			if (this.m_btnLinesMinus != null)
			{
				this.m_btnLinesMinus.enable(false);
			}
			toggleBetAndLinesEnable(false);
			if (action == "spin")
			{
				base.Invoke("balanceMinusBetSet", 0.2f);
			}
			if (this.m_paytable.isShow())
			{
				infoHide();
			}
		}

		protected void balanceMinusBetSet()
		{
			// The text uses the scaled balance minus the bet, while the event carries the unscaled
			// value: balance 150000 with bet 20 shows 1480 and sends 148000. The bet is cast to
			// long before multiplying by 100.
			this.m_txtBalance.text = VELDETOSlotUtil.points(LGApplication.app().session().balance() / 100L - this.m_modelSlot.betCurrent(), false);
			long moneyTemp = LGApplication.app().session().balance() - ((long)this.m_modelSlot.betCurrent() * 100);
			eventSend("/event/balance/minus/bet", moneyTemp, 0L);
		}

		/// <summary>
		/// Reads Length, so m_togglesBet must be assigned; only toggles that carry an LGGameToggle
		/// change. The lines version below follows the same rule.
		/// </summary>
		protected void toggleBetEnable(bool b)
		{
			for (int index = 0; index < this.m_togglesBet.Length; index++)
			{
				if (this.m_togglesBet[index] != null && this.m_togglesBet[index].GetComponent<LGGameToggle>() != null)
				{
					this.m_togglesBet[index].GetComponent<LGGameToggle>().enable(b);
				}
			}
		}

		protected void toggleLinestEnable(bool b)
		{
			for (int index = 0; index < this.m_togglesLines.Length; index++)
			{
				if (this.m_togglesLines[index] != null && this.m_togglesLines[index].GetComponent<LGGameToggle>() != null)
				{
					this.m_togglesLines[index].GetComponent<LGGameToggle>().enable(b);
				}
			}
		}

		/// <summary>
		/// Bet max is locked and unlocked together with the toggles.
		/// </summary>
		protected void toggleBetAndLinesEnable(bool b)
		{
			this.toggleBetEnable(b);
			this.toggleLinestEnable(b);
			if (this.m_btnBetMax != null)
			{
				this.m_btnBetMax.enable(b);
			}
		}

		protected void onPlayReelSpin(LGEvent e)
		{
			// The event data must be a boxed int, which is passed on to the reel spin sound.
			this.m_sounds.playReelSpin((int)e.m_data);
		}

		protected void onSpinStop(LGEvent e)
		{
			buttonsSet();
		}

		protected bool isSpinOrStopping()
		{
			return this.m_state != null && this.m_state.isSpinOrStopping();
		}

		/// <summary>
		/// Controls are enabled only when the script is in spin state, autoplay is off, no bonus of
		/// type 0 is pending and the reels are idle. Gamble is enabled only when the model allows
		/// it. In every other case spin stays visible but disabled, stop is hidden and all bet
		/// controls are locked.
		/// </summary>
		protected void buttonsSet()
		{
			if (this.m_modelSlot.isStateScriptSpin() && !isAutoplay() && !m_modelSlot.isStateScriptBonus(0) && !isSpinOrStopping())
			{
				//Производим проверку на доступность ставок со счёта
				if (this.m_toggleAutospin != null)
				{
					this.m_toggleAutospin.enable(true);
				}
				this.m_btnSpin.enable(true);
				this.m_btnSpin.setActive(true);
				this.m_btnStop.setActive(false);
				if (this.m_btnBetPlus != null)
				{
					this.m_btnBetPlus.enable(true);
				}
				if (this.m_btnBetMinus != null)
				{
					this.m_btnBetMinus.enable(true);
				}
				if (this.m_btnLinesPlus != null)
				{
					this.m_btnLinesPlus.enable(true);
				}
				if (this.m_btnLinesMinus != null)
				{
					this.m_btnLinesMinus.enable(true);
				}
				toggleBetAndLinesEnable(true);
				if (this.m_btnGamble != null)
				{
					this.m_btnGamble.enable(this.m_modelSlot.isStatePossibleGamble());
				}
			}
			else
			{
				this.m_btnSpin.enable(false);
				this.m_btnSpin.setActive(true);
				this.m_btnStop.setActive(false);
				if (this.m_btnBetPlus != null)
				{
					this.m_btnBetPlus.enable(false);
				}
				if (this.m_btnBetMinus != null)
				{
					this.m_btnBetMinus.enable(false);
				}
				if (this.m_btnLinesPlus != null)
				{
					this.m_btnLinesPlus.enable(false);
				}
				if (this.m_btnLinesMinus != null)
				{
					this.m_btnLinesMinus.enable(false);
				}
				toggleBetAndLinesEnable(false);
				if (this.m_btnGamble != null)
				{
					this.m_btnGamble.enable(false);
				}
			}
		}
		
		public void linesHide()
		{
			linesShow(false);
		}
		
		/// <summary>
		/// Does nothing when the slot has no line display.
		/// </summary>
		public void linesShow(bool b)
		{
			if (this.m_lines != null)
			{
				if (b)
				{
					this.m_lines.show();
				}
				else
				{
					this.m_lines.hide();
				}
			}
		}
		
		/// <summary>
		/// Toggles the pay table. Lines are hidden while it is open and shown again when it closes.
		/// </summary>
		public void info()
		{
			if (this.m_paytable.isShow())
			{
				infoHide();
			}
			else
			{
				infoShow();
			}
		}
		
		public void infoShow()
		{
			this.linesShow(false);
			this.m_paytable.show();
			eventSend("/event/slot/paytable/show", null, 0L);
		}
		
		public void infoHide()
		{
			this.linesShow(true);
			this.m_paytable.hide();
			eventSend("/event/slot/paytable/hide", null, 0L);
		}
		
		/// <summary>
		/// Ends autoplay, locks autospin, gamble and info, sets the model's first gamble bet to 0
		/// and announces the start; onBonusOrGambleEnd undoes the locks.
		/// </summary>
		public void gamble()
		{
			if (this.m_toggleAutospin != null)
			{
				this.m_toggleAutospin.isOn = false;
				this.m_toggleAutospin.enable(false);
			}
			if (this.m_btnAuto != null)
			{
				this.m_btnAuto.setActive(false);
			}
			LGWSlot.m_isAutoplay = false;
			if (this.m_btnGamble != null)
			{
				this.m_btnGamble.enable(false);
			}
			this.m_modelSlot.gambleBetFirstSet(0);
			if (this.m_btnInfo != null)
			{
				this.m_btnInfo.enable(false);
			}
			eventSend("/event/slot/gamble/start", null, 0L);
		}

		protected IEnumerator betMinus()
		{
			yield return new WaitForSeconds(0.5f);
			eventSend("/event/slot/spin/bet/minus", null, 0L);
			StartCoroutine("winPlus");
			yield break;
		}

		protected IEnumerator winPlus()
		{
			yield return new WaitForSeconds(0.2f);
			eventSend("/event/slot/spin/win/plus", null, 0L);
			yield break;
		}

		/// <summary>
		/// Runs when the win animations settle. It refreshes the balance and then moves on: pending
		/// freespins continue, with 3.5 s for the pirates first freespin. Otherwise, in autoplay,
		/// the next spin waits 1.5 s after a win and starts at once after a loss.
		/// </summary>
		protected virtual void onAnimPassive(LGEvent e)
		{
			this.balanceFromServerShowIfRise("");
			if (this.m_modelSlot.isStateScriptFreespin())
			{
				//Запускаем игру с первого фриспина, если игра начинается со старта превой фриспинной игры
				if (this.m_modelSlot.isActionFirstFreespin() && this.m_modelSlot.handle() == "slots_pirates")
				{
					base.Invoke("freespin", 3.5f);
					eventSend("/event/slot/freespin/first", null, 0L);
				}
				else if (this.m_modelSlot.isStateScriptFreespin())
				{
					this.freespin();
				}
			}
			else if (LGWSlot.m_isAutoplay)
			{
				if (this.m_modelSlot.win() > 0)
				{
					base.Invoke("spin", 1.5f);
				}
				else
				{
					this.spin();
				}
			}
		}

		/// <summary>
		/// Announces the balance display with the given size; without the animated balance it
		/// writes the scaled balance into the text itself.
		/// </summary>
		public void balanceFromServerShowIfRise(string size = "")
		{
			Debug.LogWarning("balanceFromServerShowIfRise balance=" + VELDETOSlotUtil.points(LGApplication.app().session().balance() / 100L, true));
			eventSend("/event/balance/server/show", size, 0L);
			if (m_animBalance == null)
			{
				m_txtBalance.text = VELDETOSlotUtil.points(LGApplication.app().session().balance() / 100L, true);
			}
		}

		// The form Invoke calls, 1 s after a plain spin (Invoke takes no arguments).
		public void balanceFromServerShowIfRise()
		{
			balanceFromServerShowIfRise("");
		}

		/// <summary>
		/// A bonus id of 0 is logged and ignored. Otherwise it ends autoplay, locks autospin and
		/// info, and sends the bonus id so the bonus can be initialised.
		/// </summary>
		protected void onBonusStart(LGEvent e)
		{
			int bonusId = m_modelSlot.bonusId();

			if (bonusId == 0)
			{
				Debug.LogWarning("LGWSlot::onBonusStart bonusId = 0");
				return;
			}
			if (this.m_toggleAutospin != null)
			{
				this.m_toggleAutospin.isOn = false;
				this.m_toggleAutospin.enable(false);
			}
			if (this.m_btnAuto != null)
			{
				this.m_btnAuto.setActive(false);
			}
			LGWSlot.m_isAutoplay = false;
			if (this.m_btnInfo != null)
			{
				this.m_btnInfo.enable(false);
			}
			eventSend("/event/slot/bonus/gamble/init", bonusId, 0L);
		}

		protected void onBonusOrGambleEnd(LGEvent e)
		{
			// autoStop clears autoplay before buttonsSet runs again, so the controls unlock if the
			// script is back in spin state.
			autoStop();
			balanceFromServerShowIfRise("");
			buttonsSet();
			if (this.m_btnInfo != null)
			{
				this.m_btnInfo.enable(true);
			}
			if (this.m_toggleAutospin != null)
			{
				this.m_toggleAutospin.enable(true);
			}
			// Data that is not VELDETOSlotBonusOrGambleResult counts as no win, so the info text
			// event goes out only for a positive win.
			VELDETOSlotBonusOrGambleResult result = e.m_data as VELDETOSlotBonusOrGambleResult;
			linesShow(true);
			if (result != null && result.win() > 0L)
			{
				eventSend("/event/slot/show/text/info", "", 0L);
			}

			// Pending freespins resume in the same way as in onAnimPassive.
			if (this.m_modelSlot.isStateScriptFreespin())
			{
				//Запускаем игру с первого фриспина, если игра начинается со старта превой фриспинной игры
				if (this.m_modelSlot.isActionFirstFreespin() && this.m_modelSlot.handle() == "slots_pirates")
				{
					base.Invoke("freespin", 3.5f);
					eventSend("/event/slot/freespin/first", null, 0L);
				}
				else if (this.m_modelSlot.isStateScriptFreespin())
				{
					this.freespin();
				}
			}
		}
	}
}
