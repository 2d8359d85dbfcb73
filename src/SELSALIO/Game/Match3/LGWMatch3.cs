/*
 * Runs one match-3 game window in Unity. It builds the board model for the adapter's game handle,
 * finds its child UI parts, and then moves a game forward through a chain of "/event/m3/..."
 * events. initTemplate subscribes the handlers and onCreate sets up the UI. onScriptInit fills the
 * bet toggles, and firstTurnOfferStart or onScriptReplace brings up the first board. gameStart
 * sends a start request and onScriptStartEnd loads the board the server returns. When the step
 * count reaches zero, animBeforeStart leads to beforeStart, and serverFinishEnd or roundEnd set up
 * the next game. In one-step mode the flags m_isBeforeStart, m_isRoundEnd and m_isFinishEnd let
 * the local animation and the server reply arrive in either order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Match3
{
	using SELSALIO.Common;
    using SELSALIO.Common.Events;
	
	public class LGWMatch3 : EVRONIAObject
	{
		/// <summary>
		/// Overwritten in onCreate with the current Application.targetFrameRate and restored in
		/// onRetire, so the initial 25 only matters if onRetire runs without onCreate.
		/// </summary>
		private int    m_startTargetFrameRate = 25;
		/// <summary>
		/// Static, so every instance shares it; in this class it is only read by isAutoplay.
		/// </summary>
		protected static bool m_isAutoplay;
    
		private EVRONIAMatch3Template m_match3Template;
		private LGAMatch3 m_lgaMatch3;
		[SerializeField] protected LGGameButton m_buttonStart;
		[SerializeField] protected LGGameToggle m_checkAuto;
		public Text m_tfSteps;
		public Text m_tfPoints;
		public Toggle[] m_togglesBet;
		public Button[] m_buttonsBet;
		[SerializeField] protected Text m_tfRating;
		[SerializeField] protected Text m_tfPointWin;
		[SerializeField] protected Text m_tfPointDoubleBet;
        public Text m_tfBalance;
        private EVRONIAMatch3Balance m_animBalance;
        [HideInInspector] public EVRONIAMatch3Sounds m_sounds;

        private VELDETOMatch3Model m_model;

		/// <summary>
		/// Board parsed from the last start reply, kept here so boardInitAfterBetChange can apply
		/// it after a delay.
		/// </summary>
		private int[,]  m_boardStart;
		private ILGVMatch3Field      m_field;
		private ILGVMatch3Progress   m_progress;
		private EVRONIAMatch3Score       m_score;
		private EVRONIAMatch3Title     	 m_animTitle;
		private EVRONIAMatch3ProgressWin m_progressWin;
		private EVRONIAMatch3PayTable    m_payTable;
		private EVRONIAMatch3ProgressBet m_progressBet;
        private EVRONIAMatch3Popup       m_popup;
		private EVRONIAMatch3Rules		 m_rules;
    
		/// <summary>
		/// Raw combination score of the current game; displayed points are this times the price,
		/// and it is compared against m_pointWin to decide a win.
		/// </summary>
		private int     m_scores;
		private LGData  m_infoReplace;
		/// <summary>
		/// Set when the server's finish reply arrives; in one-step mode serverFinishEnd waits until
		/// m_isBeforeStart is also true.
		/// </summary>
		private bool    m_isFinishEnd;
		/// <summary>
		/// Set when the server's round-end reply arrives; beforeStart calls roundEnd if this is
		/// already set.
		/// </summary>
		private bool    m_isRoundEnd;
		private LGData 	m_roundInfo;
		/// <summary>
		/// True once the local side is ready for the result (gameStart or beforeStart);
		/// onModelTurnEnd clears it in one-step mode.
		/// </summary>
		private bool    m_isBeforeStart;
		/// <summary>
		/// True from gameStart until onScriptStartEnd; toggleBetChanged checks it so a bet click
		/// cannot send a second start request.
		/// </summary>
		private bool    m_isSendStart;
		private LGData  startData;
    
        //---------------------------------------------------------------------s
        public void initTemplate(EVRONIAMatch3Template match3Template)
		{
            DebugM.Log("################# LGWMatch3 initTemplate ################ uniqueName=" + uniqueName());
			
            // Must run before onCreate, which uses m_lgaMatch3 and the template's model without
            // null checks.
            m_match3Template = match3Template;
            
			// temp solution
			m_lgaMatch3 = m_match3Template.m_adapterHelper as LGAMatch3;
            m_model = new VELDETOMatch3Model(m_lgaMatch3);
            // Only these three handles get initBaseParam here; any other handle leaves the model
            // without base parameters.
            if(m_lgaMatch3.gameHandle() == "slots_m3goldbag")
			{
                m_model.initBaseParam(7, 7, 4, 5);
            }
			else if(m_lgaMatch3.gameHandle() == "slots_m3goldbag2")
			{
                m_model.initBaseParam(7, 7, 4, 5);
            }
			else if(m_lgaMatch3.gameHandle() == "slots_m3dragon")
			{
                m_model.initBaseParam(7, 7, 4, 1);
            }
            m_lgaMatch3.modelMatch3Set(m_model);
            
			// Puts the state in no-game so toggleBetChanged applies bet changes straight away
			// until a game starts.
			MState.nogameSet();
            
			// The start button and auto toggle stay disabled until firstTurnOfferStart or
			// onScriptReplace enables them.
			if(m_buttonStart != null)
				m_buttonStart.enable(false, false);
			
			if(m_checkAuto != null)
				m_checkAuto.enable(false);
			
			m_isFinishEnd    = false;
			m_isRoundEnd     = false;
			m_isBeforeStart  = false;
			m_isSendStart    = false;
            
            // Each subscription here is paired with an eventUnsign in onRetire, and any new one
            // must be added there too. The turn-offer event is subscribed later and only in
            // serverFinishEnd.
            eventSign("/event/m3/script/message", onScriptMessage);
            eventSign("/event/m3/eGameExitDelay", onGameExitDelay);
            eventSign("/event/m3/script/init", onScriptInit);
            eventSign("/event/m3/moneyLessBet", onMoneyLessBet);
            eventSign("/event/m3/first/turnOffer/start", onFirstTurnOfferStart);
            
            eventSign("/event/m3/script/replace", onScriptReplace);
            eventSign("/event/m3/script/start/end", onScriptStartEnd);
            eventSign("/event/m3/script/bet/add", onScriptBetAdd);

            eventSign("/event/m3/eModelSwap", onModelSwap);
            eventSign("/event/m3/eModelTurnEnd", onModelTurnEnd);
            
            eventSign("/event/m3/eAnimCombStart", onAnimCombStart);
            eventSign("/event/m3/eAnimTotalClear", onAnimTotalClear);
            eventSign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
            
            eventSign("/event/m3/script/round/end", onScriptRoundEnd);
            eventSign("/event/m3/server/finish/end", onServerFinishEnd);
		}
		
		//---------------------------------------------------------------------
		protected override void onStart()
        {
            DebugM.Log("################# LGWMatch3 Start ################# uniqueName=" + uniqueName());
            create();
        }
		
		//---------------------------------------------------------------------
		protected override void onRetire()
        {
            // The field and sounds are used without null checks, so this relies on onCreate having
            // found them.
            m_field.clear();
			
            m_infoReplace = null;
			
            if(m_popup != null)
				m_popup.retire(true);
			if(m_score != null)
				m_score.retire(true);
			if(m_animTitle != null)
				m_animTitle.retire(true);
            if (m_animBalance != null)
	            m_animBalance.retire(true);
			if(m_progress != null)
				m_progress.retire(true);
			if(m_progressBet != null)
				m_progressBet.retire(true);
			m_sounds.retire(true);
			if(m_payTable != null)
				m_payTable.retire(true);

            eventUnsign("/event/m3/script/message", onScriptMessage);
            eventUnsign("/event/m3/eGameExitDelay", onGameExitDelay);
            eventUnsign("/event/m3/script/init", onScriptInit);
            eventUnsign("/event/m3/moneyLessBet", onMoneyLessBet);
            eventUnsign("/event/m3/first/turnOffer/start", onFirstTurnOfferStart);
            
            eventUnsign("/event/m3/script/replace", onScriptReplace);
            eventUnsign("/event/m3/script/start/end", onScriptStartEnd);
            eventUnsign("/event/m3/script/bet/add", onScriptBetAdd);
            
            eventUnsign("/event/m3/eModelSwap", onModelSwap);
            eventUnsign("/event/m3/eModelTurnEnd", onModelTurnEnd);
            
            eventUnsign("/event/m3/eAnimCombStart", onAnimCombStart);
            eventUnsign("/event/m3/eAnimTotalClear", onAnimTotalClear);
            eventUnsign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
            
            eventUnsign("/event/m3/script/round/end", onScriptRoundEnd);
            eventUnsign("/event/m3/server/finish/end", onServerFinishEnd);
            // Removes the one-shot turn-offer handler in case serverFinishEnd left it waiting.
            eventUnsign("/event/m3/server/turn/offer", onServerTurnOfferOnce);
			
            // Stops the self-rescheduling keep-alive started in onCreate.
            CancelInvoke("ping");
            
            Application.targetFrameRate = m_startTargetFrameRate;   // reset fps

			DebugM.Log("################# LGWMatch3 onRetire end ################# uniqueName=" + uniqueName());
			
			base.onRetire();
		}
  
		//---------------------------------------------------------------------
		public ILGVMatch3Field field()
		{
			return m_field;
		}
		
		//---------------------------------------------------------------------
		public VELDETOMatch3Model model()
		{
			return m_model;
		}


		//---------------------------------------------------------------------
		public LGAMatch3 lgaMatch3()
		{
			return m_lgaMatch3;
		}

		//---------------------------------------------------------------------
		public float win()
		{
			return m_model.win();
		}
        
		//---------------------------------------------------------------------
		public bool isAuto()
		{
			// With no auto toggle assigned, auto mode counts as on, so finished games restart
			// without a button press.
			return (m_checkAuto != null) ? m_checkAuto.isOn : true;
		}

		//---------------------------------------------------------------------
		protected override void onCreate()
		{
			base.onCreate();
            
            m_match3Template.m_model.m_adapterHelper.gameHandle();
   
			// Saved so onRetire can put the frame rate back.
			m_startTargetFrameRate = Application.targetFrameRate;
			if(Application.platform == RuntimePlatform.WebGLPlayer || Application.isEditor)
			{
				Application.targetFrameRate = 30;
				DebugM.Log("Application.targetFrameRate= " + Application.targetFrameRate);
			}

			if(Application.platform == RuntimePlatform.Android)
			{
				DebugM.Log("Application.targetFrameRate= " + Application.targetFrameRate);
			}

			// hide background
			GameObject background = GameObject.Find("CompositeBG");
			if(background != null)
			{
				background.SetActive(false);
			}
			
			// The pay table, popup and rules are searched with includeInactive true, so they are
			// found even while hidden. The other parts must be active to be found.
			m_payTable = GetComponentInChildren<EVRONIAMatch3PayTable>(true);
			if(m_payTable != null)
			{
				m_payTable.create();
				m_payTable.initScores(m_lgaMatch3.m_price);
			}
			
            // Taken from this same GameObject and used without a check, so the component must be
            // present.
            m_sounds = GetComponent<EVRONIAMatch3Sounds>();
            m_sounds.create();
    
			m_field = GetComponentInChildren<ILGVMatch3Field>();
            m_field.initField();

            // score
            m_score = GetComponentInChildren<EVRONIAMatch3Score>();
            m_score.create(this);

			// title
            m_animTitle = GetComponentInChildren<EVRONIAMatch3Title>();
            m_animTitle.create(this);

            // progress
            m_progress = GetComponentInChildren<ILGVMatch3Progress>();
            m_progress.create();

			// progressWind
			m_progressWin = GetComponentInChildren<EVRONIAMatch3ProgressWin>();
			if(m_progressWin != null)
				m_progressWin.create(this);

			// progressBet
			m_progressBet = GetComponentInChildren<EVRONIAMatch3ProgressBet>();
            m_progressBet.create(this);
			m_progressBet.scaleTo(m_lgaMatch3.ratingMax(), false);
			m_tfRating.text = ratingString();
			
			// Balance
            m_animBalance = GetComponentInChildren<EVRONIAMatch3Balance>();
            m_animBalance.create(this);
            m_tfBalance.text = "";
			
			// popup
            m_popup = GetComponentInChildren<EVRONIAMatch3Popup>(true);
			m_popup.create();
			m_popup.hidePopup();
			
			// rules
			m_rules = GetComponentInChildren<EVRONIAMatch3Rules>(true);
			if(m_rules != null)
				m_rules.create(m_lgaMatch3);
			
			// WIN/DOUBLE BET point
			m_tfPointWin.text = points(m_lgaMatch3.bet());
			if(m_lgaMatch3.isSupportSuperGame())
			{
				// With super game support the start sends the double request, so the doubled bet
				// is shown.
				m_tfPointDoubleBet.text = points(m_lgaMatch3.bet() * 2);			
			}

			eventSend("/event/m3/script/eWindowCreate", this);
			
            // ping reschedules itself with Invoke every 45 seconds instead of using
            // InvokeRepeating, so the single CancelInvoke("ping") in onRetire ends the chain.
            Invoke("ping", 45);
		}

		//---------------------------------------------------------------------
        protected void ping()
        {
			m_lgaMatch3.ping();
			Invoke("ping", 45);
        }
		
		//---------------------------------------------------------------------
		public void showRules()
		{
			if(m_rules != null)
				m_rules.show();
		}
    
		//---------------------------------------------------------------------
		public void showPayTable()
		{
			if(m_payTable != null)
				m_payTable.show();
		}

		//---------------------------------------------------------------------
		protected void toggleBetChanged(int i)
		{
			// onValueChanged fires for both the toggle switching off and the one switching on;
			// only the newly selected toggle continues.
			if(!m_togglesBet[i].isOn)
				return;
				
			// Outside a game the bet applies at once, and in one-step mode a game starts if money
			// allows and no start is pending. During a game only a notice is shown, and the bet is
			// applied by serverFinishEnd once the game ends.
			if(MState.isNoGame())
			{
                betSet(i);
				
                if(m_lgaMatch3.isMoneyLessBet())
				{
                    m_popup.notMoney();
                    m_field.shadowField();

				} else if(m_lgaMatch3.isOneStep() && !m_lgaMatch3.isMoneyLessBet() && !m_isSendStart)
				{
                    gameStart();
                }
			}
			else
			{
                if(m_lgaMatch3.isSupportSuperGame())
				{
                    m_tfPoints.text = "The next bet will be " + points(m_lgaMatch3.bets(i) * 2);                
                }
				else
				{
					m_tfPoints.text = "The next bet will be " + points(m_lgaMatch3.bets(i));
				}
				// Restores the normal points text two seconds after the next-bet notice.
				Invoke("afterBetChange", 2);

                if(m_lgaMatch3.isMoneyLessBet())
				{
                    m_popup.notMoney();
                }
			}
		}
    
		//---------------------------------------------------------------------
		protected void betSet(int i)
		{
            // The adapter stores the new bet first, and every label below reads it back. For
            // example, a bet of 1500 shows as "1,500", and as "3,000" on the double-bet label.
            m_lgaMatch3.betSet(i);
			if(!m_lgaMatch3.isOneStep())
				m_tfPoints.text = "Win " + points(m_lgaMatch3.bet()) + " or more points";
			m_tfPointWin.text = points(m_lgaMatch3.bet());
			if(m_lgaMatch3.isSupportSuperGame())
			{
                m_tfPointDoubleBet.text = points(m_lgaMatch3.bet() * 2);			
            }
     		if(m_payTable != null)
				m_payTable.initScores(m_lgaMatch3.m_price);	// define bet
		}
    
		//---------------------------------------------------------------------
		private void afterBetChange()
		{
			// Only rewrites the text while still waiting; if the game state has moved on, the
			// notice is left alone.
			if(MState.isWait())
			{
				if(m_lgaMatch3.isOneStep())
				{
					// Finds the index of the selected toggle; if none is on, i ends equal to the
					// array length.
					int i = 0;
					for(i=0; i<m_togglesBet.Length; i++)
					{
						if(m_togglesBet[i].isOn)
							break;
					}
					
					m_tfPoints.text = "Bet: " + points(m_lgaMatch3.bet()) + " Next bet: " + points(m_lgaMatch3.bets(i));
				}
				else
				{
					// Example: with m_pointWin 50 and m_scores 40 the target text stays; with
					// m_scores 60 and price 10 it shows "600 points won".
					m_tfPoints.text = (m_scores < m_lgaMatch3.m_pointWin) ? "Win " + points(m_lgaMatch3.bet()) + " or more points" : points(m_scores*m_lgaMatch3.m_price) + " points won";
				}
			}
		}
    
		//---------------------------------------------------------------------
		private int betEnabled()
		{
			// Enables each toggle whose required rating ratingBet(i+1), which is 1-based, is at
			// most ratingMax, and shows the lock button otherwise. It returns the highest unlocked
			// index, or 0 if none is unlocked. Example: requirements 0, 100, 500 with ratingMax
			// 200 enable toggles 0 and 1 and return 1. m_buttonsBet must be at least as long as
			// m_togglesBet.
			int maxBetNum = 0;
			for(int i=0; i<m_togglesBet.Length; i++)
			{
				bool enabled = (m_lgaMatch3.ratingMax() >= m_lgaMatch3.ratingBet(i+1));
				m_togglesBet[i].GetComponent<LGGameToggle>().enable(enabled);
                if(m_buttonsBet[i] != null)
                    m_buttonsBet[i].gameObject.SetActive(!enabled);

				if(m_lgaMatch3.ratingMax() >= m_lgaMatch3.ratingBet(i+1))
					maxBetNum = i;
			}
			return maxBetNum;
		}
		//---------------------------------------------------------------------
		private void betNextAnim()
		{
			// Animates only the toggles unlocked by the latest rating change: the requirement is
			// above the previous max and at most the current max. This happens only when the
			// current rating, truncated to int, equals the max.
			for(int i=0; i<m_togglesBet.Length;i++)
			{
                if(m_lgaMatch3.ratingBet(i+1) <= m_lgaMatch3.ratingMax() && 
					m_lgaMatch3.ratingBet(i+1) > m_lgaMatch3.ratingMaxPrev() && 
					(int)m_lgaMatch3.ratingMax() == (int)m_lgaMatch3.rating())
				{
					betAnim(m_togglesBet[i]);
				}
			}
		}
		//---------------------------------------------------------------------
		private void betAnim(Toggle toggleBet)
		{
			EVRONIAObject vo = toggleBet.GetComponent<EVRONIAObject>();
			if(vo != null)
			{
				// Starts a bounce chain via onScaleEnd: scale 1.7, then 0.8, 1.6, 1.0, 1.3 and
				// finally 1.0, each step lasting 0.4 seconds.
				vo.scaleTo(1.7f, 1.7f, 0.4f, 0, EVRONIATweenBase.Method.BounceOut);
				vo.onScaleEnd = onBetScaleEnd1;
				m_sounds.playBetAdd();
			}
		}

        //----------------------------------
        protected void onBetScaleEnd1(MonoBehaviour obj)
        {
            (obj as EVRONIAObject).scaleTo(0.8f, 0.8f, 0.4f, 0, EVRONIATweenBase.Method.BounceOut);
            (obj as EVRONIAObject).onScaleEnd = onBetScaleEnd2;
        }
        //----------------------------------
        protected void onBetScaleEnd2(MonoBehaviour obj)
        {
            (obj as EVRONIAObject).scaleTo(1.6f, 1.6f, 0.4f, 0, EVRONIATweenBase.Method.BounceOut);
            (obj as EVRONIAObject).onScaleEnd = onBetScaleEnd3;
        }
        //----------------------------------
        protected void onBetScaleEnd3(MonoBehaviour obj)
        {
            (obj as EVRONIAObject).scaleTo(1.0f, 1.0f, 0.4f, 0, EVRONIATweenBase.Method.BounceOut);
            (obj as EVRONIAObject).onScaleEnd = onBetScaleEnd4;
        }
        //----------------------------------
        protected void onBetScaleEnd4(MonoBehaviour obj)
        {
            (obj as EVRONIAObject).scaleTo(1.3f, 1.3f, 0.4f, 0, EVRONIATweenBase.Method.BounceOut);
            (obj as EVRONIAObject).onScaleEnd = onBetScaleEnd5;
        }
        //----------------------------------
        protected void onBetScaleEnd5(MonoBehaviour obj)
        {
            (obj as EVRONIAObject).scaleTo(1.0f, 1.0f, 0.4f, 0, EVRONIATweenBase.Method.BounceOut);
        }

		//---------------------------------------------------------------------
		public void onBtnBet(int id)
		{
			// id is 1-based. A click on a locked toggle's button shows the rating that toggle
			// requires.
			if(!m_togglesBet[id-1].GetComponent<LGGameToggle>().isEnable())
				m_popup.betRating(m_lgaMatch3.ratingBet(id));
		}
    
		//---------------------------------------------------------------------
		private void onAnimCombStart(LGEvent e)
		{
			VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;

			if(comb.score() == 0)  // не считаем совпадения внутри группы ячеек
				return;
			
			m_scores += comb.score();
			// One-step games always show points won. Multi-step games keep the target text until
			// m_scores reaches m_pointWin; for example, 55 with price 2 gives "110 points won".
			m_tfPoints.text = (m_scores < m_lgaMatch3.m_pointWin && !m_lgaMatch3.isOneStep()) ? "Win " + points(m_lgaMatch3.bet()) + " or more points" : points(m_scores*m_model.price()) + " points won";
		}

		//---------------------------------------------------------------------
		protected void onAnimTotalClear(LGEvent e)
		{
			// The event data must be a boxed int, or this cast throws.
			int s = (int)e.m_data;
			
			m_scores += s;
			// Example: s = 20 with price 5 adds 20 to m_scores and shows "100 points for
			// TotalClear!".
			float totalPoints = s*m_lgaMatch3.m_price;
			
			m_tfPoints.text = points(totalPoints) + " points for TotalClear!";
		}

		//---------------------------------------------------------------------
		protected void onContext(LGEvent e)
		{
			LGData data = e.m_data as LGData;
			DebugM.Log("<context_>" + data.toString() + "</context_>");
		}

		//---------------------------------------------------------------------
		public void exit()
		{
			m_lgaMatch3.gameExit();
		}

		//---------------------------------------------------------------------
		public bool isAutoplay()
		{
			return m_isAutoplay;
		}
		
		//=========================================================
        // Events
        //---------------------------------------------------------------------
        protected void onScriptInit(LGEvent e)
		{
            LGData InitData = e.m_data as LGData;

			// bet
			for(int i=0; i<m_lgaMatch3.m_prices.Count; i++)
			{
				// m_togglesBet must have at least as many entries as m_prices.
				float bet = m_lgaMatch3.bets(i);
				if(m_lgaMatch3.isSupportSuperGame())
					bet *= 2;
				
				// Example: a bet of 2500 shows "2.5k" and 500 shows "500"; with super game, 600 is
				// doubled to 1200 first and shows "1.2k".
				string betStr = (bet >= 1000) ? (bet/1000).ToString() + "k" : bet.ToString();
				m_togglesBet[i].GetComponentInChildren<Text>().text = betStr;
	
				if(m_lgaMatch3.coinId == i+1)
					m_togglesBet[i].isOn = true;

				// Copies the loop index so each lambda captures its own value rather than the
				// shared loop variable.
				int id = i;
				m_togglesBet[i].onValueChanged.AddListener((bool isOn) => { toggleBetChanged(id); });
			}
			
			// The default bet is the highest unlocked one, stepped down while bet * 100 exceeds
			// 15% of the session balance, which is kept in hundredths. Example: balance 100000
			// gives a limit of 15000, so a bet of 200 (20000) steps down and a bet of 100 (10000)
			// is kept.
			int maxBetNum = betEnabled();
			// check bets
			while(m_lgaMatch3.bets(maxBetNum)*100 > LGApplication.app().session().balance()*0.15f)
			{
				maxBetNum--;
				if(maxBetNum < 0)
					break;
			}
            if(maxBetNum < 0)
                maxBetNum = 0;

            // A positive coin_id from the server overrides that choice; it is 1-based, so it is
            // reduced by one.
            if (InitData != null && InitData.isAttr("coin_id") && InitData.attrInt("coin_id") > 0)
            {
                maxBetNum = InitData.attrInt("coin_id") - 1;
            }
				
            // If the value changes, this fires the listener added above, so toggleBetChanged runs
            // too. In no-game state that already calls betSet and, in one-step mode, can start a
            // game.
            m_togglesBet[maxBetNum].isOn = true;

			m_popup.hidePopup();
			
            betSet(maxBetNum);
		}
    
		//---------------------------------------------------------------------
		protected void onScriptMessage(LGEvent e)
		{
			string message = (string)e.m_data;
			m_popup.showMessage(message, 3.5f);
		}

        //---------------------------------------------------------------------
        protected void onMoneyLessBet(LGEvent e)
		{
            m_popup.notMoney();
		}

		//---------------------------------------------------------------------
		protected void onGameExitDelay(LGEvent e)
		{
			// The event data must be a boxed float number of seconds.
			float secs = (float)e.m_data;
			Invoke("exit", secs);
		}
		
		//---------------------------------------------------------------------
		protected void onFirstTurnOfferStart(LGEvent e)
        {
			// If the window is not created yet, it retries once after one second;
			// firstTurnOfferStart does not check again.
			if(isCreate())
				firstTurnOfferStart();
			else
				Invoke("firstTurnOfferStart", 1);
		}
		
		//---------------------------------------------------------------------
		protected void firstTurnOfferStart()
		{
			// When the balance cannot cover the selected bet, it falls back to the lowest bet.
			if(m_lgaMatch3.isMoneyLessBet())
			{
                betSet(0);
                m_togglesBet[0].isOn = true;
			}

			if(m_checkAuto != null)
				m_checkAuto.enable(true);
			if(m_tfSteps != null)
				m_tfSteps.text = m_model.steps().ToString();

			if(m_lgaMatch3.gameHandle() == "slots_m3dragon")
			{
				m_tfPoints.text = "Welcome to Dragon's Gold";
			}
			else
			{
				m_tfPoints.text = "Win " + points(m_lgaMatch3.bet()) + " or more points";
			}

			m_tfRating.text = ratingString();
			
			// Auto mode starts the first game immediately; otherwise the player must press the
			// start button.
			if(isAuto())
				gameStart();
			else if(m_buttonStart != null)
				m_buttonStart.enable(true, false);
	
            balanceNoAnim();
		}

		//---------------------------------------------------------------------
		protected void onScriptReplace(LGEvent e)
		{
			// Restores a game in progress from the server's replace data; null data leaves
			// everything unchanged.
			m_infoReplace = e.m_data as LGData;
			
			if(m_infoReplace == null)
				return;

			// coinId is 1-based.
			m_togglesBet[m_lgaMatch3.coinId-1].isOn = true;
			betSet(m_lgaMatch3.coinId-1);
			
			m_popup.hidePopup();
		
			List<int> cachedColors  = null;
			List<int> cachedVariant = null;
			
			int[,] board = new int[m_model.height(),m_model.width()];
			
			// Each character of cached_colors becomes one digit before decoding.
			char[] colorsStr = m_infoReplace.attrStr("cached_colors").ToCharArray();
			int[] colors = new int[colorsStr.Length];
			for(int i=0;i<colorsStr.Length;i++)
            {
                colors[i] = LGCommon.stringToInt(colorsStr[i].ToString());
            }
			cachedColors = VELDETOCachedColors.decryptFromArray(colors);

			// Rows are separated by ';'. A row containing a comma after its first character is
			// read as comma-separated numbers, and any other row as one digit per character.
			// Example: "12;34" fills [0,0]=1, [0,1]=2, [1,0]=3, [1,1]=4, while "10,2" gives
			// [0,0]=10. More rows or columns than the model's height or width throws.
			string[] rowsBoard = m_infoReplace.attrStr("board").Split(';');
			for(int j=0;j<rowsBoard.Length;j++)
			{
				string rowBoard = rowsBoard[j];
				if(rowBoard.IndexOf(",") > 0)
				{
					string[] rowBoards = rowBoard.Split(',');
					for(int i=0;i<rowBoards.Length;i++)
						board[j, i] = LGCommon.stringToInt(rowBoards[i]);
				}
				else
				{
					char[] rowBoards = rowBoard.ToCharArray();
					for(int i=0;i<rowBoards.Length;i++)
						board[j, i] =LGCommon.stringToInt(rowBoards[i].ToString());
				}
			}

			cachedVariant = VELDETOCachedColors.decryptFromString(m_infoReplace.attrStr("variants"));
			
			// One-step games discard the saved score.
			m_scores = m_infoReplace.attrInt("score");
			if(m_lgaMatch3.isOneStep())
				m_scores = 0;

			// Example: steps() 10 with a saved step of 3 passes 7 to initParam.
			int steps = m_model.steps() - m_infoReplace.attrInt("step");
			m_model.initParam(m_lgaMatch3.m_price, steps, m_scores, board, cachedColors, cachedVariant);

			if(m_tfSteps != null)
				m_tfSteps.text = m_model.step().ToString();

			if(m_lgaMatch3.gameHandle() == "slots_m3dragon")
			{
				m_tfPoints.text = "Welcome to Dragon's Gold";
			}
			else
			{
				m_tfPoints.text = (m_scores < m_lgaMatch3.m_pointWin) ? "Win " + points(m_lgaMatch3.bet()) + " or more points" : points(m_scores*m_lgaMatch3.m_price) + " points won";
			}

			// The balance is kept in hundredths; integer division drops the remainder, so 12345 is
			// sent as 123.
			long balance = LGApplication.app().session().balance();
			eventSend("/event/m3/eBalanceMinus", (balance/100));
            
            m_tfRating.text = ratingString();
            MState.waitSet();

			if(m_checkAuto != null)
				m_checkAuto.enable(true);

            if(m_progressWin != null)
                m_progressWin.pointsSet();
            
            // With no steps left it returns to no-game and runs beforeStart after 1.3 seconds, the
            // same delay animBeforeStart uses for multi-step games.
            if(m_model.step() == 0)
			{
				MState.nogameSet();
				Invoke("beforeStart", 1.3f);
			}
		}
		
		//---------------------------------------------------------------------
		protected string ratingString()
		{
			// "{0:## ###}" prints digits with a literal space, so 12345 becomes "12 345" and extra
			// digits go to the left, as in 1234567 to "1234 567". Zero would print no digits, so
			// it is returned as "0" explicitly.
			if(m_lgaMatch3.rating() == 0f)
			{
				return "0";
			}
			else
			{
				return string.Format("{0:## ###}", m_lgaMatch3.rating());
			}
		}

		//---------------------------------------------------------------------
		public void autoStart()
		{
			if(isAuto() && MState.isNoGame())
				gameStart();
		}
		
		//---------------------------------------------------------------------
		public void gameStart()
		{
			DebugM.Log("gameStart");
			
            // Stops the start-button blinking that serverFinishEnd may have scheduled.
            CancelInvoke("animButtonStart");
            CancelInvoke("animButtonStartStep");
            
            if(m_progressWin != null)
                m_progressWin.reset();
			
            // With too little money, auto mode is switched off so it cannot keep retrying, the
            // button is re-enabled and no request is sent.
            if(m_lgaMatch3.isMoneyLessBet())
			{
                if(m_checkAuto != null)
                    m_checkAuto.isOn = false;
                if(MState.isNoGame() && m_buttonStart != null)
                    m_buttonStart.enable(true, false);
				m_popup.notMoney();
				return;
			}

			if(m_buttonStart != null)
			{
				m_buttonStart.GetComponent<Outline>().enabled = false;
				m_buttonStart.enable(false, false);
			}
			
			if(!m_lgaMatch3.isOneStep())
                m_field.fallDownAll();
			
			// m_isSendStart stays true until onScriptStartEnd clears it.
			m_isBeforeStart = true;
			m_isSendStart = true;
			if(m_lgaMatch3.isSupportSuperGame())
				eventSend("/event/m3/eGameDoubleSend");
			else
				eventSend("/event/m3/eGameStartSend");
		}

		//---------------------------------------------------------------------
		protected void animButtonStart()
		{
			// Toggles the outline every 0.4 seconds after 0.1 seconds; only gameStart's
			// CancelInvoke stops it.
			InvokeRepeating("animButtonStartStep", 0.1f, 0.4f);
		}
    
		//---------------------------------------------------------------------
		protected void animButtonStartStep()
		{
			if(m_buttonStart != null)
				m_buttonStart.GetComponent<Outline>().enabled = !m_buttonStart.GetComponent<Outline>().enabled;
		}
		
		//---------------------------------------------------------------------
		protected void onScriptStartEnd(LGEvent e)
		{
			DebugM.Log("onScriptStartEnd");
			
			// startData is used below without a null check, so the event must carry LGData.
			startData = e.m_data as LGData;
			
			m_isSendStart = false;
		
			List<int> cachedColors = null;
			List<int> cachedVariant = null;
  
			m_boardStart = new int[m_model.height(),m_model.width()];
			
			// The super game state follows the reply's supergame attribute; if it is missing or
			// not 1, super game is off.
			if(startData.isAttr("supergame") && startData.attrInt("supergame") == 1)
				MState.superGameSet(true);
			else
				MState.superGameSet(false);

			char[] colorsStr = startData.attrStr("cached_colors").ToCharArray();
			int[] colors = new int[colorsStr.Length];
			for(int i=0;i<colorsStr.Length;i++)
            {
                colors[i] = LGCommon.stringToInt(colorsStr[i].ToString());
            }
			cachedColors = VELDETOCachedColors.decryptFromArray(colors);

			string[] rowsBoard = startData.attrStr("board").Split(';');
			for(int j=0;j<rowsBoard.Length;j++)
			{
				string rowBoard = rowsBoard[j];
				if(rowBoard.IndexOf(",") > 0)
				{
					string[] rowBoards = rowBoard.Split(',');
					for(int i=0;i<rowBoards.Length;i++)
						m_boardStart[j, i] = LGCommon.stringToInt(rowBoards[i]);
				}
				else
				{
					char[] rowBoards = rowBoard.ToCharArray();
					for(int i=0;i<rowBoards.Length;i++)
						m_boardStart[j, i] = LGCommon.stringToInt(rowBoards[i].ToString());
				}
			}

			cachedVariant = VELDETOCachedColors.decryptFromString(startData.attrStr("variants"));

			// Resets the model to full steps and zero score with a null board; the parsed board is
			// applied below only when it differs.
			m_model.initParam(m_lgaMatch3.m_price, m_model.steps(), 0, null, cachedColors, cachedVariant);

			// check board after Bet change. {
			string boardStr = startData.attrStr("board");
			// The model's current board is compared as a string with the server's board. In
			// one-step mode with an initial outer board, a mismatch clears the field at 0.4
			// seconds and applies the new board at 2.5 seconds. Otherwise a mismatch is applied at
			// once, and an equal board is kept as it is.
			bool isBoardEquals = (m_model.board().toString(false) == boardStr);
			if(!isBoardEquals && m_lgaMatch3.isOneStep() && m_model.isInitOutBoard())
			{
				// for machine of initial state.
				Invoke("boardClearAfterBetChange", 0.4f);
                m_popup.showMessage("Bet is changed. Field is cleared.", 3.0f);
				Invoke("boardInitAfterBetChange", 2.5f);
			}
			else if(!isBoardEquals)
			{
				m_model.initBoard(m_boardStart);
			}
			
			// }/
			
			m_scores = 0;
			
			if(m_tfSteps != null)
				m_tfSteps.text = m_model.step().ToString();

			m_tfPointWin.text = points(m_lgaMatch3.bet());
			
			if(!m_lgaMatch3.isOneStep())
				m_tfPoints.text = "Win " + points(m_lgaMatch3.bet()) + " or more points";
			
			m_tfRating.text = ratingString();
			
			if(!m_lgaMatch3.isOneStep())
                m_sounds.playGameStart();

            if(!m_lgaMatch3.isOneStep())
                Invoke("balanceNoAnim", 0.5f);

            MState.waitSet();
			
			// Announces that the start reply has been fully handled.
			eventSend("/event/m3/start/End");
		}

		//---------------------------------------------------------------------
		protected void balancePlus()
		{
			// Sends the session balance in hundredths divided by 100; it differs from
			// balanceNoAnim only by its event path.
			eventSend("/event/m3/eBalancePlus", LGApplication.app().session().balance()/100);
		}
		
		//---------------------------------------------------------------------
		protected void balanceNoAnim()
		{
			eventSend("/event/m3/eBalanceMinus", LGApplication.app().session().balance()/100);
		}

		//---------------------------------------------------------------------
		protected void boardClearAfterBetChange()
		{
			m_field.fallDownAll();
		}

		//---------------------------------------------------------------------
		protected void boardInitAfterBetChange()
		{
			m_model.initBoard(m_boardStart);
		}

		//---------------------------------------------------------------------
		protected void onScriptBetAdd(LGEvent e)
        {
            balanceNoAnim();
		}
		
		//---------------------------------------------------------------------
		protected void onModelTurnEnd(LGEvent e)
		{
			if(m_tfSteps != null)
				m_tfSteps.text = m_model.step().ToString();

			// In one-step mode each turn ends the round: the flags are cleared and the round
			// request is sent immediately. The server reply and the end of the animation then meet
			// in beforeStart or in onScriptRoundEnd and onServerFinishEnd.
			if(m_lgaMatch3.isOneStep())
			{
				m_isRoundEnd = false;
				m_isFinishEnd = false;
				m_isBeforeStart = false;
				roundSendOneStep();
			}
		}

		//---------------------------------------------------------------------
		protected void roundSendOneStep()
		{
			// Shows the balance already reduced by the bet. Example: balance 50000 with bet 20
			// gives 50000 - 2000 = 48000, sent as 480.
			long balance = LGApplication.app().session().balance() - (long)m_lgaMatch3.bet() * 100L; 

			eventSend("/event/m3/eBalanceMinus", balance/100);

			int i = 0;
			for(i=0; i<m_togglesBet.Length; i++)
			{
				if(m_togglesBet[i].isOn)
					break;
			}
			
			// info is true when the selected toggle differs from the adapter's coinId, meaning the
			// bet was changed during the turn; with no toggle on, i equals the array length and
			// info is also true.
			bool info = false;
			if(i != m_lgaMatch3.coinId-1)
			{
				info = true;
			}
            
            eventSend("/event/m3/eGameRoundSend", info);
		}

        //---------------------------------------------------------------------
        protected void onAnimTurnEnd(LGEvent e)
		{
			// Step zero means no steps are left, so the game moves to its end sequence.
			if(m_model.step() == 0)
			{
				animBeforeStart();
			}
		}
		
		//---------------------------------------------------------------------
		protected void animBeforeStart()
		{
			DebugM.Log("animBeforeStart");
			
			MState.nogameSet();

			if(m_lgaMatch3.isOneStep())
			{
				// In one-step mode a big win, at least twice m_pointWin, gets a 1.2 second pause
				// before continuing.
				if(m_scores >= m_lgaMatch3.m_pointWin*2)
					Invoke("beforeStart", 1.2f);
				else
					beforeStart();
			}
			else
			{
                Invoke("beforeStart", 1.3f);
            }
		}
		
		//---------------------------------------------------------------------
		protected void beforeStart()
        {
			DebugM.Log("beforeStart");
			
			// Marks the local side as ready. In one-step mode it handles a server reply that has
			// already arrived; otherwise the reply's handler will do it. In multi-step mode it
			// sends finish with the model score only if m_scores reached m_pointWin, and 0
			// otherwise.
			m_isBeforeStart = true;
			if(m_lgaMatch3.isOneStep())
			{
                if(m_isRoundEnd)
                {
                    roundEnd();
                }
                else if(m_isFinishEnd)
                {
                    serverFinishEnd();
                }
            }
			else
			{
                if(m_scores >= m_lgaMatch3.m_pointWin)
					eventSend("/event/m3/eGameFinish", m_model.score());
				else
					eventSend("/event/m3/eGameFinish", 0);
			}
		}
		
        //---------------------------------------------------------------------
        protected void onScriptRoundEnd(LGEvent e)
		{
			// Stores the round data; roundEnd runs now if the local side is ready, and otherwise
			// from beforeStart.
			m_roundInfo = e.m_data as LGData;
			m_isRoundEnd = true;
			if(m_isBeforeStart)
				roundEnd();
		}
  
		//---------------------------------------------------------------------
		protected void roundEnd()
		{
			// Reseeds the model with the new cached colors and variants, full steps and zero
			// score, without changing the board. Null round data only skips this reseed.
			if(m_roundInfo != null)
			{
                List<int> cachedColors = null;
                List<int> cachedVariant = null;
                int[,] _boardStart = new int[m_model.height(), m_model.width()];

                char[] colorsStr = m_roundInfo.attrStr("cached_colors").ToCharArray();
                int[] colors = new int[colorsStr.Length];
                for (int i = 0; i < colorsStr.Length; i++)
                {
                    colors[i] = LGCommon.stringToInt(colorsStr[i].ToString());
                }
                cachedColors = VELDETOCachedColors.decryptFromArray(colors);

                cachedVariant = VELDETOCachedColors.decryptFromString(m_roundInfo.attrStr("variants"));

                m_model.initParam(m_lgaMatch3.m_price, m_model.steps(), 0, null, cachedColors, cachedVariant);
            }
			else
			{
				DebugM.Log("m_roundInfo = null !!!");
			}
			
            if(m_tfSteps != null)
                m_tfSteps.text = m_model.step().ToString();

            m_tfPointWin.text = points(m_lgaMatch3.bet());
			// The win text must be built before m_scores is reset below.
			m_tfPoints.text = "You won " + points(m_scores*m_model.price()) + " points";
			
			m_tfRating.text = ratingString();
				
            if(m_progressWin != null)
                m_progressWin.reset();

			m_scores = 0;
			
			Invoke("balancePlus", 0.5f);
			
			// Refreshes the bet locks first, so betNextAnim sees the new state.
			betEnabled();
			betNextAnim();
			
            MState.waitSet();
		}
		
		//---------------------------------------------------------------------
		protected void onServerFinishEnd(LGEvent e)
		{
			DebugM.Log("onServerFinishEnd");
			
			m_isFinishEnd = true;
			// In one-step mode the flag is only recorded until beforeStart runs; in multi-step
			// mode finishing proceeds at once.
			if(!m_isBeforeStart && m_lgaMatch3.isOneStep())
				return;
			serverFinishEnd();
		}

		//---------------------------------------------------------------------
		protected void serverFinishEnd()
		{
			DebugM.Log("serverFinishEnd");
			
			betEnabled();
			betNextAnim();
			m_tfRating.text = ratingString();
            
			// for Anim start {
			for(int i=0; i<m_togglesBet.Length; i++)
            {
                if(m_togglesBet[i].isOn)
					betSet(i);
            }
            // }/

			if(m_lgaMatch3.isMoneyLessBet())
			{
                m_popup.notMoney();
                m_field.shadowField();
			}
			
			if(m_lgaMatch3.isOneStep())
			{
				m_tfPoints.text = "You won " + points(m_scores*m_model.price()) + " points";
			}
			else
			{
                if(m_scores >= m_lgaMatch3.m_pointWin)
					m_tfPoints.text = "You won " + points(m_scores*m_model.price()) + " points!";
				else
                    m_tfPoints.text = "";
            }
            Invoke("balanceFromServerShow", 0.5f);

			// For the next game, one-step mode starts at once if the adapter allows it, and
			// otherwise waits once for a turn offer. Multi-step auto restarts after 2 seconds;
			// manual play re-enables the button and starts blinking after 4 seconds.
			if(m_lgaMatch3.isOneStep())
			{
				if(m_lgaMatch3.isActionStart())
				{
					gameStart();
				}
				else
				{
					eventSign("/event/m3/server/turn/offer", onServerTurnOfferOnce);
				}
			}
			else if(isAuto())
			{
				Invoke("gameStart", 2);
			}
			else
			{
				if(m_buttonStart != null)
					m_buttonStart.enable(true, false);
				Invoke("animButtonStart", 4);
			}
        }
     
		//---------------------------------------------------------------------
		protected void onServerTurnOfferOnce(LGEvent e)
		{
			Debug.Log("onServerTurnOfferOnce");
			// Unsubscribes itself only on the first offer that allows a start; other offers keep
			// it waiting.
			if(m_lgaMatch3.isActionStart())
			{
				eventUnsign("/event/m3/server/turn/offer", onServerTurnOfferOnce);
				gameStart();
			}
		}
        
		//---------------------------------------------------------------------
		protected void balanceFromServerShow()
		{
            eventSend("/event/m3/eBalancePlus", LGApplication.app().session().balance()/100);
		}

		//---------------------------------------------------------------------
		protected void onModelSwap(LGEvent e)
        {
        }
		
		//=========================================================
		//---------------------------------------------------------------------
		public string points(object pnt, bool showNull = false)
		{
            // "{0:#,#}" adds group separators using the current culture, so 1234567 becomes
            // "1,234,567", but zero formats as an empty string. showNull returns "0" for a zero
            // instead.
            if(showNull && pnt.ToString() == "0")
                return "0";
                
			return string.Format("{0:#,#}", pnt);
		}

		//---------------------------------------------------------------------
        public string moneyShort(int num)
        {
            // Integer division truncates, so 1999999 gives "1M" and 2500 gives "2K".
            if(num >= 1000000)
                return (num/1000000).ToString() + "M";
            if(num >= 1000)
                return (num/1000).ToString() + "K";
            return num.ToString();
        }

		//---------------------------------------------------------------------
        public string moneyShort(long num)
        {
            if(num >= 1000000)
                return (num/1000000).ToString() + "M";
            if(num >= 1000)
                return (num/1000).ToString() + "K";
            return num.ToString();
        }

		//---------------------------------------------------------------------
        public string moneyShort(float num)
        {
            // Float division keeps the fraction, so 2500 gives "2.5K" here.
            if(num >= 1000000)
                return (num/1000000).ToString() + "M";
            if(num >= 1000)
                return (num/1000).ToString() + "K";
            return num.ToString();
        }
	}
}
