/*
 * Client-side model of one slot game. init turns a server-supplied data tree into lines,
 * positions, line groups, reels, symbols with cumulative draw probabilities, coins, combinations
 * and bonus parameters, and restores the chosen coin and group from per-game files. The
 * constructor subscribes handlers to turn and spin events, and clear removes them. A spin starts
 * in onSpin, which posts a request to the game script URL; onTurnMake then reads the finished
 * turn's context into script state, reel window, win, free rounds, jackpots and level, and raises
 * a result event. onTurnOffer answers offers and requests the info that onScriptInit uses to
 * restore state, bonuses and bet, while newest-first win histories pick the reel-spin code sent in
 * onSpinStart.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Modules.Session;


namespace SELSALIO.Solreria.Slots
{
	/// <summary>
	/// Holds both the static configuration built by init and the live round state (script state,
	/// win, free rounds, jackpots, level) that server replies update; all messaging goes through
	/// eventSign, eventUnsign and eventSend.
	/// </summary>
	public class VELDETOSlotModel : LGObject
	{
		/// <summary>
		/// Supplies the game handle and the names of the turn events; clear skips those three
		/// unsubscriptions when this is null.
		/// </summary>
		protected LGASlotTemplate m_lgaSlot;
		protected LGData m_data;
		/// <summary>
		/// Set false in the constructor; when true, onSpin also computes a result on the client
		/// through spinResultCalc before posting the request.
		/// </summary>
		protected bool m_local;

		/// <summary>
		/// Round log id taken from a finish offer and echoed in every script request and finish
		/// turn.
		/// </summary>
		protected string m_logId;
		protected int m_replaceBet;
		/// <summary>
		/// Becomes true only when the info reply reaches onScriptInit, so every finish offer before
		/// that calls infoFromScript again.
		/// </summary>
		protected bool m_infoSend;

		protected int m_bonusId;
		/// <summary>
		/// Stored as received from the server; bonusWin returns it divided by 100.
		/// </summary>
		protected long m_bonusWin;

		// настройки игры
		// линии, комбинации, позиции
		protected VELDETOSlotLines m_lines;
		// данные о позициях. Позиции нумеруются с левого нижнего угла.
		// список чисел, которые указывают на номера барабанов.
		// например 1,2,3,4,5 - означает на каждом барабане соответствующая строка 
		protected List<VELDETOSlotPosition> m_positions;
		// данные о монетках
		protected List<VELDETOSlotCoin> m_coins;
		// позиция где Scatter попадается 3 и более раз
		protected VELDETOSlotPosition m_positionScatter;
		// группы позиций
		protected List<VELDETOSlotGroup> m_groups;

		// данные о барабанах
		protected Dictionary<int, VELDETOSlotReel> m_reels;
		// данные о символах
		protected bool m_isProb;
		/// <summary>
		/// Symbols in data order, each carrying running probability sums; probSymbol walks this
		/// list, so its order defines the draw intervals.
		/// </summary>
		protected List<VELDETOSlotSymbol> m_probs;
		/// <summary>
		/// Keyed by symbol id; symbolObject indexes it directly, so an unknown id throws
		/// KeyNotFoundException.
		/// </summary>
		protected Dictionary<int, VELDETOSlotSymbol> m_symbols;
		// данные о комбинациях
		protected Dictionary<int, VELDETOSlotCombination> m_combinations;
		/// <summary>
		/// Same objects as m_combinations, ordered by pay descending and then by id ascending
		/// through compareComb.
		/// </summary>
		protected List<VELDETOSlotCombination> m_combinationSort;
		// окно трансформаций из двухмерного в одномерный массив
		protected Dictionary<int, VELDETOSlotSymbolCoord> m_window;

		/// <summary>
		/// Free rounds left; each spinResult, spinResultDefault or spinResultCalc call takes one
		/// off and clears m_allround when it reaches zero.
		/// </summary>
		protected int m_freeround;
		protected int m_allround;
		/// <summary>
		/// Free-round win total in server units; freeroundWin divides it by 100.
		/// </summary>
		protected int m_winround;
		/// <summary>
		/// Never below 1, because freeroundSet replaces any smaller value with 1.
		/// </summary>
		protected int m_multiplicator;
		protected int m_winBonus;

		protected int m_symbolExpanding;

		/// <summary>
		/// m_result is cleared at each spin start after being copied to m_resultPrev, so while a
		/// spin is pending m_resultPrev holds the last finished result.
		/// </summary>
		protected VELDETOSlotSpinResult m_result;
		protected VELDETOSlotSpinResult m_resultPrev;

		// количество "бонусных" и scatter символов в игре
		// используется для генерации тех или иных шансов
		// попадания символов
		protected int m_bonusSymbolCount;
		/// <summary>
		/// Both counts leave out jackpot symbols, as computed at the end of init.
		/// </summary>
		protected int m_scatterSymbolCount;

		/// <summary>
		/// Win of the last finished turn, already divided by 100 by onTurnMake.
		/// </summary>
		protected int m_win;
		protected int m_bet;

		/// <summary>
		/// Raw server values; jackpotMega and jackpotLite return them divided by 100.
		/// </summary>
		protected long m_jackpotMega;
		protected long m_jackpotLite;

		/// <summary>
		/// Compared with "spin", "freespin", "bonus" and "gamble" by the isStateScript methods;
		/// stateScriptSet moves the old value into m_stateScriptPrev.
		/// </summary>
		protected string m_stateScript;
		protected string m_stateScriptPrev;

		/// <summary>
		/// Actions string from the latest turn offer; sendTurnMakeAfterGame and onScriptSpin send a
		/// finish turn only while it equals "finish".
		/// </summary>
		protected string m_actionsFromServer;
		protected string m_actionsPrev = "";

		/// <summary>
		/// Client-side point count: onSpinBetMinus sets it to balance minus bet, and wins from
		/// spins and match-three games are added to it.
		/// </summary>
		protected long m_localPoints = 10000;

		protected int m_gambleBetFirst = 0;

		//ДЛЯ УРОВНЕЙ*******START*******************************

		private List<bool> m_isLossList = new List<bool>() {false, true, false, true, false, true, false, true, false, true};
		/// <summary>
		/// Outcome history lists, newest first, so index 0 is the latest spin. The ten seed entries
		/// let onSpinStart read indices up to 5 before any spin has been recorded.
		/// </summary>
		private List<bool> m_isBigWinList = new List<bool>() {false, false, false, false, false, false, false, false, false, false};
		private List<bool> m_isNormalWinList = new List<bool>() {true, false, false, false, false, false, false, false, false, false};
		private List<bool> m_isUniqueWinList = new List<bool>() {false, false, false, false, false, false, false, false, false, false};	

		/// <summary>
		/// Win and bet history, newest first; the single seeds give onBonusOrGambleEnd an index 0
		/// to overwrite and a bet of 1 to compare with before any spin.
		/// </summary>
		private List<int> m_wins = new List<int>() {0};
		private List<int> m_bets = new List<int>() {1};		

		//ДЛЯ УРОВНЕЙ*******END**************************** 	

		private bool m_isInit = false;
		/// <summary>
		/// Filled by init from the games section, one entry per game whose combination list has no
		/// "except"; looked up by id in bonusParamFromId.
		/// </summary>
		private List<VELDETOSlotBonusParam> m_bonusParams;

		/// <summary>
		/// True only for ids listed in GAMBLE_ID, e.g. 20 gives true and 3 gives false.
		/// </summary>
		public static bool isGambleID(int id)
		{
			return VELDETOSlotModel.GAMBLE_ID.Contains(id);
		}

		/// <summary>
		/// A bonus id is any positive id outside GAMBLE_ID: 3 gives true, 20 gives false, and 0 or
		/// a negative id gives false.
		/// </summary>
		public static bool isBonusID(int id)
		{
			if (VELDETOSlotModel.GAMBLE_ID.Contains(id))
				return false;
			return id > 0;
		}

       
        // --- игровые параметры
        public static readonly int GAMBLE_TYPE_HIGH_CARD = 1;                        // Гамбл I  - Рандом - Может ли игрок угадать - будет ли следующая карта больше чем, текущая карта.
        public static readonly int GAMBLE_TYPE_COLOR_SUIT = 2;                        // Гамбл II - Рандом - Может ли игрок угадать - будет ли карта черная или красная основываясь на текущей карте
        public static readonly int GAMBLE_TYPE_COLOR_UP = 4;                        // Гамбл III - 5 карт цвета

        public static readonly int GAMBLE_TYPE_MATCH3 = 20;                        // Гамбл IV - Матч три

        public static readonly int GAMBLE_TYPE_DICE = 22;                        //бонус кости

        // по id комбинации - определяет, может ли она быть гамбленой игрой
        public static readonly List<int> GAMBLE_ID = new List<int> {
                                                                    GAMBLE_TYPE_HIGH_CARD, GAMBLE_TYPE_COLOR_SUIT,
                                                                    GAMBLE_TYPE_COLOR_UP, GAMBLE_TYPE_MATCH3, GAMBLE_TYPE_DICE
                                                                   };
        
        
        /// <summary>
        /// Bonus type ids; none of them appears in GAMBLE_ID, so isBonusID returns true for each of
        /// them.
        /// </summary>
        public static readonly int BONUS_TYPE_TREASURE = 3;
        public static readonly int BONUS_TYPE_RACEGAME = 7;//бонус гонки
        public static readonly int BONUS_TYPE_TREASURYFIND = 8;//бонус пираты
        public static readonly int BONUS_TYPE_FREESPIN_MULTI = 9;//жар птица
        public static readonly int BONUS_TYPE_EXPANDING = 12;//бонус разлитие слотс аут 1
        public static readonly int BONUS_TREASURY_QUEST = 13;//бонус обнимашки слотс аут 2
        public static readonly int BONUS_FREESPIN_QUEST = 14;//бонус козлик слотс аут 2
        public static readonly int BONUS_MULTI_ROULETTE = 15;//бонус рулетка метавселенная	
        public static readonly int BONUS_RGB = 17;//бонус цвета
        public static readonly int BONUS_TYPE_MATCH3 = 19;//бонус три в ряд
        public static readonly int BONUS_TYPE_TRIPLETS = 21;//бонус j 1 три одинаковых флага
        public static readonly int BONUS_TYPE_WHEEL = 23;//колесо (два вида)
        public static readonly int BONUS_TYPE_WHEEL_JACKPOT = 24;//колесо джек-пота
        public static readonly int BONUS_TYPE_BOX_SELECT = 25;//бонус три коробки с булыжниками
        public static readonly int BONUS_TYPE_COLOR_SELECT = 26;//бонус выбор цвета (семена жизни)
        public static readonly int BONUS_TYPE_JACKPOT_WHEEL_THREE = 27;//три колеса джек-пота
		public static readonly int BONUS_TYPE_BOX_MINE = 28;//бонус-минёр
		public static readonly int BONUS_TYPE_JACKPOT_REELS = 29;//барабаны джек-пота

		
        /// <summary>
        /// 1-based index into m_coins, since coin(id) reads m_coins[id-1]; it is saved under the
        /// handle's coin_current key.
        /// </summary>
        protected int m_coinCurrent = 1;

        /// <summary>
        /// 1-based group id, kept within 1..groupCount by groupCurrentSet and saved under the
        /// handle's group_current key.
        /// </summary>
        protected int m_groupCurrent = 1;

        /// <summary>
        /// Replaced in the constructor by an address built from the session's node host and the
        /// game handle.
        /// </summary>
        private string m_scriptUrl = "https://single.spinhost.example/single.php";

        private string m_handle;
        private string m_name;
        
        private int m_level;
        /// <summary>
        /// Shared by all instances and filled lazily by namesSet on first read of names.
        /// </summary>
        public static Dictionary<string, string> m_names;

		/// <summary>
		/// Builds the handle-to-title map on first read, so the constructor's lookup always sees a
		/// filled map.
		/// </summary>
		public static Dictionary<string, string> names
		{
			get
			{
				if (m_names == null)
					namesSet();
				return m_names;
			}
		}

		private static void namesSet()
		{
			m_names = new Dictionary<string, string>();
			m_names.Add("slots_paradise", "Paradise Island");
			m_names.Add("slots_kingocean", "King of the Ocean");
			m_names.Add("slots_sphinx", "Gold Sphinx");
			m_names.Add("slots_aztecs", "The Secrets Of Aztecs");
			m_names.Add("slots_treasuryfind", "Pirate Island");
			m_names.Add("slots_snowqueen", "Snow Queen");
			m_names.Add("slots_gnomes", "Emerald Hills");
			m_names.Add("slots_gusar", "Hussar Rzhevsky");
			m_names.Add("slots_mystery", "Myseum of Mystery");
			m_names.Add("slots_piracyattack", "Piracy Attack");
			m_names.Add("slots_m3aladdin", "Aladdin");
			m_names.Add("slots_m3modern", "Modern Suits");
			m_names.Add("slots_m3xmas", "Xmas Luck");
			m_names.Add("slots_m3elixir", "Magic Elixir");
			m_names.Add("slots_m3forest", "Magic Forest");
		}

		public string handle()
		{
			return m_handle;
		}

		public string name()//название игры
		{
			return m_name;
		}

		/// <summary>
		/// Takes the handle, the display name (falling back to "Slot Game" for an unknown handle)
		/// and the script URL from the template, subscribes every handler, and resets history,
		/// free-round and jackpot state. init must still run before any bet, reel or symbol
		/// accessor, since those collections are created there.
		/// </summary>
		public VELDETOSlotModel(LGASlotTemplate lgaSlot)
		{
			m_lgaSlot = lgaSlot;
			m_scriptUrl = "https://" + LGSession.getUrlNodejs() + lgaSlot.gameHandle() + "/";
			m_local = false;
			m_isInit = false;
			m_symbolExpanding = 0;
			m_infoSend = false;
			m_level = 0;
	        
			m_handle = lgaSlot.gameHandle();
			if (names.ContainsKey(m_handle))
				m_name = names[m_handle];
			else
				m_name = "Slot Game";
	        
			// Every subscription here has a matching unsubscribe in clear; both the gamble-end and
			// the bonus-end event go to onBonusOrGambleEnd.
			eventSign(m_lgaSlot.eventContext,            onContext);
			eventSign(m_lgaSlot.eventTurnRecv,           onTurnMake);
			eventSign(m_lgaSlot.eventTurnOffer,          onTurnOffer);
			eventSign("/event/slot/spin/Start", 	     onSpinStart);
			eventSign("/event/slot/spin/",               onSpin);
			eventSign("/event/slot/spin/bet/minus",      onSpinBetMinus);
			eventSign("/event/slot/spin/win/plus",       onSpinWinPlus);
			eventSign("/event/slot/match3/gamble/result",  onMatch3GambleResult);
			eventSign("/event/slot/match3/bonus/result",   onMatch3BonusResult);
			eventSign("/event/slot/gamble/end",            onBonusOrGambleEnd);
			eventSign("/event/slot/bonus/end",            onBonusOrGambleEnd);

			m_isLossList = new List<bool> { false, true, false, true, false, true, false, true, false, true };
			m_isBigWinList = new List<bool> { false, false, false, false, false, false, false, false, false, false };
			m_isNormalWinList = new List<bool> { true, false, false, false, false, false, false, false, false, false };
			m_isUniqueWinList = new List<bool> { false, false, false, false, false, false, false, false, false, false };

			m_wins = new List<int> { 0 };
			m_bets = new List<int> { 1 };

			m_bonusParams = new List<VELDETOSlotBonusParam>();

			m_localPoints = 10000;

			m_freeround = 0;
			m_allround  = 0;
			m_winround  = 0;
			m_multiplicator = 1;
			m_winBonus  = 0;

			m_actionsFromServer = "";
			m_actionsPrev = "";

			m_jackpotLite = 0;
			m_jackpotMega = 0;
		}

		/// <summary>
		/// Removes the handlers the constructor added; the model receives no more turn or spin
		/// events after this.
		/// </summary>
		public void clear()
		{
			if (m_lgaSlot != null)
			{
				eventUnsign(m_lgaSlot.eventContext, onContext);
				eventUnsign(m_lgaSlot.eventTurnRecv, onTurnMake);
				eventUnsign(m_lgaSlot.eventTurnOffer, onTurnOffer);
			}

			eventUnsign("/event/slot/spin/Start",	     onSpinStart);
			eventUnsign("/event/slot/spin/",             onSpin);
			eventUnsign("/event/slot/spin/bet/minus",    onSpinBetMinus);
			eventUnsign("/event/slot/spin/win/plus",     onSpinWinPlus);
			eventUnsign("/event/slot/match3/gamble/result", onMatch3GambleResult);
			eventUnsign("/event/slot/match3/bonus/result",  onMatch3BonusResult);
			eventUnsign("/event/slot/gamble/end",           onBonusOrGambleEnd);
			eventUnsign("/event/slot/bonus/end",			onBonusOrGambleEnd);
		}

		public bool isLocal()
		{
			return m_local;
		}

	    /// <summary>
	    /// Must run once with the game's data tree before use. The sections depend on their order:
	    /// reels before the scatter position (windowCount), symbols before combinations (paySet),
	    /// combinations before games (bonusSet), and reels before createWindowTransform.
	    /// </summary>
	    public void init(LGData data)
	    {
	        m_data = data;
	        #region LINES
	        {
	            // инициализация линий
	            LGData poss = m_data.node("lines");
	            m_lines = new VELDETOSlotLines(poss);
	        }
	        #endregion


	        #region POSITIONS
	        {
	            // инициализация позиций
	            LGData poss = m_data.node("positions");
	            m_positions = new List<VELDETOSlotPosition>();
	            // Positions keep their data order; position(id) searches them by id rather than by
	            // index.
	            for (int i = 0; i < poss.nodeCount(); i++)
				{
	                VELDETOSlotPosition obj = new VELDETOSlotPosition(poss.node(i));
	                m_positions.Add(obj);
	            }    
	        }
	        #endregion


	        #region GROUPS
	        {
	            // инициализация групп позиций
	            LGData groups = m_data.node("groups");
	            m_groups = new List<VELDETOSlotGroup>();
	            for (int i = 0; i < groups.nodeCount(); i++)
				{
	                VELDETOSlotGroup obj = new VELDETOSlotGroup(groups.node(i));
	                m_groups.Add(obj);
	            }    
	            LGFileString loadFile = new LGFileString();
	            // Restores the saved group: a saved 0 becomes 1 and a value above groupCount is
	            // lowered to it. With no saved file the last group in the list is chosen.
	            if (loadFile.load(prefGroupCurrent()) == true)
	            {
	                m_groupCurrent = LGCommon.stringToInt(loadFile.contentString());
	                if (m_groupCurrent == 0) m_groupCurrent = 1;
	                if (m_groupCurrent > groupCount())
	                    m_groupCurrent = groupCount();
	            }
	            else
	            {
	                m_groupCurrent = groupCount();
	            }
	        }
	        #endregion



	        #region REELS
	        {
	            // инициализация барабанов
	            LGData reels = m_data.node("drums");
	            m_reels = new Dictionary<int, VELDETOSlotReel>();
	            for (int i = 0; i < reels.nodeCount(); i++)
				{
	                VELDETOSlotReel objReel = new VELDETOSlotReel(reels.node(i));
	                // Reels are keyed by id-1, which reel(id) relies on; a duplicate id makes
	                // Dictionary.Add throw.
	                m_reels.Add(objReel.id()-1, objReel);
	            } 

	            // The scatter position is one whose coordinate count equals all window cells; if
	            // several match, the last one in the list wins, and if none does it stays null.
	            for(int i = 0; i < m_positions.Count; i++)
	            {
	                VELDETOSlotPosition objPos = m_positions[i];
	                if (objPos.coordCount() == windowCount())
	                    m_positionScatter = objPos;
	            }
	        }
	        #endregion


	        #region SYMBOLS
	        {
				// инициализация символов
				LGData symbols = m_data.node("symbols");
				// The prob attribute switches spinResultCalc between drawing from these
				// probabilities and reading consecutive reel strip symbols.
				if (symbols.isAttr("prob") == true)
					m_isProb = symbols.attrBool("prob");
				else
					m_isProb = false;

				m_symbols = new Dictionary<int, VELDETOSlotSymbol>();
	            
				List<double> lstr = new List<double>();

				m_probs = new List<VELDETOSlotSymbol>();
				for (int i = 0; i < symbols.nodeCount(); i++)
				{
					VELDETOSlotSymbol objSymbol = new VELDETOSlotSymbol(symbols.node(i));
					m_symbols.Add(objSymbol.id(), objSymbol);

					// Each symbol's sums are running totals over all symbols before it, one per
					// probability column j+1. With column weights 30, 50 and 20 for three symbols
					// the sums become 30, 80 and 100, which probSymbol compares with a draw in
					// 0..100. The previous symbol needs at least as many columns as this one.
					VELDETOSlotSymbol pprev = i > 0 ? m_probs[i-1] : null;
	                
					lstr.Clear();
					for (int j = 0; j < objSymbol.probCount(); j++)
					{
						double s = i > 0 ? pprev.sum(j+1) : 0;
						lstr.Add(s + objSymbol.prob(j+1));
					}
					objSymbol.sumSet(lstr);
					m_probs.Add(objSymbol);
				}
			}
	        #endregion

            #region COINS
            {
                // инициализация монет
                LGData coins = m_data.node("coins");
                m_coins = new List<VELDETOSlotCoin>();
                for (int i = 0; i < coins.nodeCount(); i++)
				{
                    VELDETOSlotCoin obj = new VELDETOSlotCoin(coins.node(i));
                    m_coins.Add(obj);
                }

                LGFileString loadFile = new LGFileString();
                if ( loadFile.load(prefCoinCurrent()) == true)
                {
                    m_coinCurrent = LGCommon.stringToInt(loadFile.contentString());
                    if (m_coinCurrent == 0) m_coinCurrent = 1;
                }
                else
	            {
	                m_coinCurrent = 1;
	            }

	            m_coinCurrent = 1;
                // The balance is divided by 100 twice and truncated; the coin index then rises
                // from 1 until the bet reaches that value or the coin list ends, and it is saved
                // only when capped at the last coin. Example: a balance of 250000 gives 25; with
                // coin prices 1, 2, 5 on 10 lines the bets are 10, 20, 50, so coin 3 is reached
                // and saved.
                int balance = (int)(LGApplication.app().session().balance() / 100 / 100);
				while (betCurrent() < balance)
				{
                    m_coinCurrent++;
                    if (m_coinCurrent >= coinCount()) {
                        m_coinCurrent = coinCount();

                        saveCoinCurrent();
                        break;
                    }
                }
            }
            #endregion

			#region COMBINATION
			{
				m_combinations = new Dictionary<int, VELDETOSlotCombination>();
	            
	            m_combinationSort = new List<VELDETOSlotCombination> (); 
	            
				// инициализация комбинация линий
				LGData comb = m_data.node("combinations");
				for (int i = 0; i < comb.nodeCount(); i++)
				{
					VELDETOSlotCombination objComb = new VELDETOSlotCombination(comb.node(i),this);
					// Keyed by id-1 for comb(id); a duplicate id makes Add throw.
					m_combinations.Add(objComb.id() - 1, objComb);
	                
	                m_combinationSort.Add(objComb);

					// для символов проставляем выйгрыш
					int cs = objComb.symbol(0);
					int cc = objComb.symbolCount();
					int cs2 = objComb.symbol(cc-1);
					if (cs == cs2)
					{
						VELDETOSlotSymbol csobj = symbolObject(cs);
						csobj.paySet(cc, objComb.pay());
					}
				}
	            
	            // Sorting after all adds gives combSort and isAccumResultCombFirst the full
	            // ordered list.
	            m_combinationSort.Sort(compareComb);
	        }
	        #endregion

	        #region GAMES & BONUSES & GAMBLES
	        // новая инициализация бонусов
	        {
				// Each game node links one bonus or gamble parameter to the combinations that
				// trigger it.
				LGData games = m_data.node("games");
				for (int k = 0; k < games.nodeCount(); k++)
				{
					LGData node = games.node(k);
					int bonusId = node.attrInt("id");
					string info = node.attrStr("info");
	                
					// The combinations attribute is a comma list of combination ids; int.Parse
					// throws on any non-numeric token.
					string scom = node.attrStr("combinations");
					string[] toks = scom.Split(',');
					bool isAccum = false;
	                if (node.isAttr("accum"))
	                {
	                    isAccum =  node.attrInt("accum") == 1;
	                }

	                List<int> except = new List<int>();
	                // A list that contains the word "except" is skipped as a whole, so that game
	                // gets no parameter and no combination is linked to it.
	                if (scom.LastIndexOf("except") < 0)
		            {
						for(int i = 0; i < toks.Length; i++)
						{
							except.Add(int.Parse(toks[i]));
						}
		                
						// One parameter object is shared by every listed combination and also kept
						// in m_bonusParams for lookup by id.
						VELDETOSlotBonusParam param = new VELDETOSlotBonusParam(bonusId, node, except, isAccum);
		                
						for(int i = 0; i < toks.Length; i++)
						{
							VELDETOSlotCombination c = comb(int.Parse(toks[i]));
							c.bonusSet(param);
							LGES.Log("c.bonusSet " + c.id() + "::" + param.id() + " " + c.isBonus() + " accum=" + c.accum());
						}
						m_bonusParams.Add(param);
					}
		        }    
			}
			#endregion

	        {
	            // Counted once here from the symbol flags; jackpot symbols are left out of both
	            // counts.
	            m_bonusSymbolCount = 0;
	            m_scatterSymbolCount = 0;
	            foreach(int id in m_symbols.Keys)
	            {
	                if (m_symbols[id].isBonus() && !m_symbols[id].isJackpot())
	                    m_bonusSymbolCount++;

	                if (m_symbols[id].isScatter() && !m_symbols[id].isJackpot())
	                    m_scatterSymbolCount++;
	            }
	        }

			// Needs the reels, so it runs after the reel section; isInit turns true only after
			// this.
			createWindowTransform();

			m_isInit = true;
		}

		public bool isInit()
		{
			return m_isInit;
		}

        public int symbolBonusCount()
        {
            return m_bonusSymbolCount;
        }

        public int symbolScatterCount()
        {
            return m_scatterSymbolCount;
        }

        /// <summary>
        /// Scans ids 1..symbolCount in order and returns the id of the num-th bonus symbol that is
        /// not a jackpot, or 0 if there are fewer; ids are expected to run from 1 without gaps,
        /// since symbolObject indexes the dictionary directly.
        /// </summary>
        public int symbolBonus(int num = 1)
        {
            int cnt = 0;
            for(int i = 0; i < symbolCount(); i++)
            {
                VELDETOSlotSymbol smb = symbolObject(i + 1);
                if (smb.isBonus() && !smb.isJackpot())
                    cnt++;
                if (cnt == num)
                    return smb.id();
            }
            return 0;
        }

        /// <summary>
        /// Linear search by id; returns null when no game parameter has that id.
        /// </summary>
        public VELDETOSlotBonusParam bonusParamFromId(int id)
        {
            for(int i = 0; i < m_bonusParams.Count; i++)
            {
                VELDETOSlotBonusParam bonusParam = m_bonusParams[i];
                if (bonusParam.id() == id)
                    return bonusParam;
            }
            return null;
        }

        public List<VELDETOSlotBonusParam> bonusParams()
        {
            return m_bonusParams;
        }
        
        /// <summary>
        /// Reclassifies the latest history entry with the bonus or gamble win, converted to int and
        /// compared with m_bets[0]. With a bet of 100: 250 or more inserts a new true at the front
        /// of the unique list and marks big; 200..249 marks big and clears unique; 100..199 marks
        /// normal; below 100 only the win is replaced.
        /// </summary>
        protected void onBonusOrGambleEnd(LGEvent e)
		{
			int winInt =  Convert.ToInt32((e.m_data as VELDETOSlotBonusOrGambleResult).win());
			m_wins[0] = winInt;
            Debug.LogWarning("onBonusOrGambleEnd m_wins[0]=" + m_wins[0]);
			if (m_wins[0]>= m_bets[0]*2.5f)
			{
				m_isUniqueWinList.Insert(0,true);
				m_isBigWinList[0] = true;
				m_isNormalWinList[0] = false;
				m_isLossList[0] = false;
				return;
			} 
			else  if (m_wins[0]>= m_bets[0]*2)
			{
				m_isUniqueWinList[0] = false;
				m_isBigWinList[0] = true;
				m_isNormalWinList[0] = false;
				m_isLossList[0] = false;
				return;
			} 
			else if (m_wins[0]>= m_bets[0])
			{   
				m_isBigWinList[0] = false;
				m_isNormalWinList[0] = true; 
				m_isLossList[0] = false;
			}    
		}
		private void levelSet(int num)
		{
			m_level = num;
		}
		public int level()
		{
			return m_level;
		}

        public long points()
        {
            return m_localPoints;
        }



        /// <summary>
        /// Per-game file keys, so each handle keeps its own saved group and coin.
        /// </summary>
        private string prefGroupCurrent()
		{
			return m_handle + "/group_current";
		}
        private string prefCoinCurrent()
		{
			return m_handle + "/coin_current";
		}
        
        /// <summary>
        /// Orders by pay descending and, on equal pay, by id ascending: pays 50, 100, 50 with ids
        /// 4, 2, 1 sort to ids 2, 1, 4.
        /// </summary>
        private int compareComb(VELDETOSlotCombination c1, VELDETOSlotCombination c2)//сортировка комбинаций по выигрышу, если совпали, то по id комбинации
		{
	        if (c2.pay() == c1.pay())
			{
	            return c1.id().CompareTo(c2.id());
	        }
			else
			{
	            return c2.pay().CompareTo(c1.pay());
			}
    	}

		public VELDETOSlotSpinResult result()
		{
			return m_result;
		}
        public VELDETOSlotSpinResult resultPrev()
		{
			return m_resultPrev;
		}

		public List<VELDETOSlotGroup> groupList()
		{
			return m_groups;
		}

		/// <summary>
		/// Returns null before init has built the groups, and also when no group has that id.
		/// </summary>
		public VELDETOSlotGroup group(int id)
		{
			if (m_groups == null)
				return null;

			for (int i = 0; i < m_groups.Count; i++)
			{
	            VELDETOSlotGroup group = m_groups[i];
				if (group.id() == id)
	                return group;
	        }
			return null;
		}

	    public List<VELDETOSlotGroup> groups()
	    {
	        return m_groups;
	    }

	    public VELDETOSlotPosition position(int id)
		{
			for (int i = 0; i < m_positions.Count; i++)
			{
	            VELDETOSlotPosition pos = m_positions[i];
				if (pos.id() == id)
	                return pos;
	        }
			return null;
		}

	    public List<VELDETOSlotPosition> positions()
	    {
	        return m_positions;
	    }

	    public VELDETOSlotLines lines()
	    {
	        return m_lines;
	    }

	    /// <summary>
	    /// True when the game has 243 or more positions.
	    /// </summary>
	    public bool isLinesAll()
	    {
	        return m_positions.Count >= 243;
	    }

	    /// <summary>
	    /// Null when no position covers every window cell.
	    /// </summary>
	    public VELDETOSlotPosition positionScatter()
	    {
	        return m_positionScatter;
	    }

	    public VELDETOSlotSymbol symbolObject(int id)
		{
	        return m_symbols[id];
	    }

	    public Dictionary<int,VELDETOSlotSymbol> symbols()
	    {
	        return m_symbols;
	    }

	    public int symbolCount()
		{
	        return m_symbols.Count;
	    }

	    public int reelCount()
	    {
	        return m_reels.Count;
	    }

	    /// <summary>
	    /// Takes a 1-based reel id and matches the id-1 keys written by init.
	    /// </summary>
	    public VELDETOSlotReel reel(int id)
	    {
	        return m_reels[id-1];
	    }
	    
	    /// <summary>
	    /// Position ids of the current group; linesCurrent counts them and isLine checks
	    /// membership.
	    /// </summary>
	    public List<int> groupCurrentList()
	    {
	        return group(m_groupCurrent).positions();
	    }

	    public int groupCurrent()
	    {
	        return m_groupCurrent;
	    }

	    public void groupCurrentPlus()
	    {
	        groupCurrentSet(m_groupCurrent+1);
	    }

	    public void groupCurrentMinus()
	    {
	        groupCurrentSet(m_groupCurrent - 1);
	    }

	    /// <summary>
	    /// Clamps the id to 1..groupCount, stores it and saves it to the group_current file; an
	    /// unchanged id returns before anything is written.
	    /// </summary>
	    public void groupCurrentSet(int id)
	    {
	        if (id == m_groupCurrent)
	            return;

	        int max = groupCount();
	        if (id >= max)
	            id = max;
	        else if (id < 1)
	            id = 1;

	        m_groupCurrent = id;
            LGFileString saveFile = new LGFileString();
            saveFile.contentStringSet(m_groupCurrent.ToString());
            saveFile.save(prefGroupCurrent());
        }

	    public int groupCount()
	    {
	        return m_groups.Count;
	    }

	    public int linesCurrent()
	    {
	        return groupCurrentList().Count;
	    }

	    public bool isLine(int id)
	    {
	        return groupCurrentList().LastIndexOf(id) >= 0;
	    }

	    /// <summary>
	    /// Indexes the list by id-1, so coin ids are treated as their 1-based list positions.
	    /// </summary>
	    public VELDETOSlotCoin coin(int id)
	    {
	        return m_coins[id-1];
	    }

		public int coinCount()
		{
	        return m_coins.Count;
	    }

	    public List<VELDETOSlotCoin> coinList()
	    {
	        return m_coins;
	    }

	    protected void saveCoinCurrent()
	    {
            LGFileString saveFile = new LGFileString();
            saveFile.contentStringSet(m_coinCurrent.ToString());
            saveFile.save(prefCoinCurrent());
        }

	    /// <summary>
	    /// Increment and decrement stay within 1..coinCount and save the result each time.
	    /// </summary>
	    public void coinCurrentPlus()
	    {
	        m_coinCurrent++;
	        if (m_coinCurrent > coinCount())
	            m_coinCurrent = coinCount();

	        saveCoinCurrent();
	    }

	    public void coinCurrentMinus()
	    {
	        m_coinCurrent--;
	        if (m_coinCurrent < 1)
	            m_coinCurrent = 1;

	        saveCoinCurrent();
	    }

	    public int coinCurrent()
	    {
	        return m_coinCurrent;
	    }

	    /// <summary>
	    /// Stores the id as given, without the clamping that Plus and Minus apply, and saves it.
	    /// </summary>
	    public void coinCurrentSet(int id)
	    {
			m_coinCurrent = id;
			saveCoinCurrent();
	    }


	    public int betLineCurrent()
	    {
	        return coin(m_coinCurrent).price();
	    }

		/// <summary>
		/// A group with its own bet uses that multiplier times the coin price; otherwise coin price
		/// times line count, e.g. price 2 on 20 lines gives 40.
		/// </summary>
		public int betCurrent()
		{
			if (group(m_groupCurrent).isBet())
				return group(m_groupCurrent).bet() * betLineCurrent();
			else 
	        	return betLineCurrent() * linesCurrent();
	    }

	    /// <summary>
	    /// The incoming value is in hundredths: 500 selects the coin priced 5. With no coin at that
	    /// price the current coin stays.
	    /// </summary>
	    public void betLineSet(int betline)
	    {
	        betline = betline / 100;

	        for(int i = 0; i < m_coins.Count; i++)
	        {
                if (m_coins[i].price() == betline)
                {
                    coinCurrentSet(m_coins[i].id());
                    return;
                }
            }
    	}

	    /// <summary>
	    /// Picks the first group whose position count equals the requested line count; with no
	    /// match the group is unchanged.
	    /// </summary>
	    public void linesSet(int lines)
	    {
	        for (int i = 0; i < m_groups.Count; i++)
	        {
	            if (m_groups[i].positions().Count == lines)
	            {
                    groupCurrentSet(m_groups[i].id());
                    return;
                }
	        }
	    }

	    public VELDETOSlotCombination comb(int id)
		{
	        return m_combinations[id-1];
	    }

		public int combCount()
		{
	        return m_combinations.Count;
	    }


	    /// <summary>
	    /// Index into the pay-sorted list, so 0 is the highest-paying combination.
	    /// </summary>
	    public VELDETOSlotCombination combSort(int i)
	    {
	        return m_combinationSort[i];
	    }
	    
	    /// <summary>
	    /// Total window cells over all reels, e.g. five reels showing three symbols each give 15.
	    /// </summary>
	    public int windowCount()
		{
	        int res = 0;

	        for (int i = 0; i < reelCount(); i++)
	        {
	            VELDETOSlotReel r =  reel(i+1);
	            res += r.window();
	        }

	        return res;
	    }

	    /// <summary>
	    /// Takes a 1-based cell number and returns its reel and row coordinates.
	    /// </summary>
	    public VELDETOSlotSymbolCoord windowToPair(int pos)
		{
	        return  m_window[pos-1];
	    }

	    /// <summary>
	    /// Reverse lookup of createWindowTransform's map; returns the 1-based cell number, or 0
	    /// when no cell has that reel and row.
	    /// </summary>
	    public int pairToPos(int reel, int stroka)
		{

	        for(int i = 0; i < m_window.Count; i++)
	        {
	            VELDETOSlotSymbolCoord l = m_window[i];
	            if (l.x == reel && l.y == stroka)
	            {
	                return i+1;
	            }
	        }
	        return 0;
	    }


		/// <summary>
		/// Numbers cells row by row from the top row. With 5 reels of 3 rows, reel 1 gives cell 1
		/// at row 3, cell 6 at row 2 and cell 11 at row 1, and reel 2 gives cells 2, 7 and 12; each
		/// cell is stored at key number-1.
		/// </summary>
		protected void createWindowTransform()
		{
	        m_window = new Dictionary<int, VELDETOSlotSymbolCoord>();

	        for (int r = 1; r <= reelCount(); r ++)
			{
				VELDETOSlotReel rr = reel(r);

				int num = 0;
				for (int w = rr.window(); w > 0; w--)
				{
	                int pos = r + num * reelCount();
	                num++;
					m_window[pos-1] = new VELDETOSlotSymbolCoord(r, w, pos);
				}
			}
	       
	    }
        
	    /// <summary>
	    /// Server units divided by 100 and truncated, e.g. 12345 returns 123.
	    /// </summary>
	    public long jackpotMega()
	    {
	        return m_jackpotMega/100;
	    }
		public long jackpotLite()
		{
	        return m_jackpotLite/100;
	    }

	    public bool isJackpot()
	    {
	        return m_jackpotLite > 0 || m_jackpotMega > 0;
	    }
	    

	    /// <summary>
	    /// Stores the new value and announces only the nonzero difference, e.g. 500 to 800 sends
	    /// 300.
	    /// </summary>
	    public void jackpotLiteSet(long jackpot)
	    {
	        long delta = jackpot - m_jackpotLite;
	        m_jackpotLite = jackpot;
	        if (delta != 0)
				eventSend("/event/slot/jackpot/lite/change", delta);
	    }

		public void jackpotMegaSet(long jackpot)
	    {
	        long delta = jackpot - m_jackpotMega;
			m_jackpotMega = jackpot;
			if (delta != 0)
				eventSend("/event/slot/jackpot/mega/change", delta);
	    }

	    /// <summary>
	    /// Replaces the free-round counters with server values; a multiplier below 2 is stored as
	    /// 1.
	    /// </summary>
	    public void freeroundSet(int count, int countAll, int winAll, int mult)
	    {
	        m_freeround = count;
	        m_allround = countAll;
	        m_winround = winAll;
	        m_multiplicator = mult > 1 ? mult : 1;
	    }

		/// <summary>
		/// Adds to both the remaining and the total count, leaving the win and the multiplier
		/// alone.
		/// </summary>
		public void freeroundAdd(int count)
		{
			m_freeround += count;
	        m_allround += count;
		}

	    public int freeround()
	    {
	        return m_freeround;
	    }

	    public int freeroundAll()
	    {
	        return m_allround;
	    }

	    public int multiplicator()
	    {
	        return m_multiplicator;
	    }

	    /// <summary>
	    /// Free-round win in server units divided by 100.
	    /// </summary>
	    public int freeroundWin()
	    {
	        return m_winround/100;
	    }


	    public void symbolExpandingSet(int id)
	    {
	        m_symbolExpanding = id;
	    }

	    public int symbolExpanding()
	    {
	        return m_symbolExpanding;
	    }


		public bool isStateScriptSpin()
		{
			return m_stateScript == "spin";
		}
		public bool isStateScriptPrevSpin()
		{
			return m_stateScriptPrev == "spin";
		}
		
		public bool isStateScriptFreespin()
		{
			return m_stateScript == "freespin";
		}

		public bool isStateScriptPrevFreespin()
		{
			return m_stateScriptPrev == "freespin";
		}

		/// <summary>
		/// An id of 0 matches any bonus state; any other id must also equal the stored bonus id.
		/// </summary>
		public bool isStateScriptBonus(int id = 0)
		{
			if (id == 0)
				return m_stateScript == "bonus";
			else
				return m_stateScript == "bonus" && id == m_bonusId;
		}
        public bool isStateScriptGamble()
        {
            return m_stateScript == "gamble";
        }

		/// <summary>
		/// A gamble is offered only after a spin that followed another spin, won something, and
		/// carries no free-round win.
		/// </summary>
		public bool isStatePossibleGamble()
		{
			return freeroundWin() == 0 && win() > 0 && isStateScriptSpin() && m_stateScriptPrev == "spin";
		}

		public string stateScript()
		{
			return m_stateScript;
		}
		/// <summary>
		/// Setting the same state twice makes the previous state equal the current one, which is
		/// how two spins in a row satisfy isStatePossibleGamble.
		/// </summary>
		public void stateScriptSet(string state)
		{
			m_stateScriptPrev = m_stateScript;
			m_stateScript = state;
		}

		/// <summary>
		/// The &amp;&amp; tests bind before ||, so each line pairs a multiplier with a minimum line
		/// count: on 10 lines with a bet of 50 the win must reach 500 (the 10x rule), because the
		/// 8x rule needs 20 lines.
		/// </summary>
		public bool isBigwin()
	    {
	        int lines = linesCurrent();
	        if ( result().win() >= betCurrent() * 8 && lines >= 20 ||
	             result().win() >= betCurrent() * 10 && lines >= 9 ||
	             result().win() >= betCurrent() * 20 && lines >= 5 ||
	             result().win() >= betCurrent() * 50 && lines >= 1)
	            return true;
	        return false;
	    }

		/// <summary>
		/// True only for the last coin together with a group that covers every configured line.
		/// </summary>
		public bool isBetMax()
		{
			Debug.LogWarning("m_coinCurrent=" + m_coinCurrent);
	        Debug.LogWarning("m_coins.length=" + m_coins.Count);
	        Debug.LogWarning("m_groupCurrent=" + m_groupCurrent);
	        Debug.LogWarning(" m_lines.count="+m_lines.count());
	        Debug.LogWarning("group(m_groupCurrent).positions().length=" + group(m_groupCurrent).positions().Count);

	        return m_coinCurrent == m_coins.Count &&
	            group(m_groupCurrent).positions().Count == m_lines.count();
	    }

	    public void bonusIdSet(int id)
	    {
	        m_bonusId = id;
	    }

		public int bonusId()
		{
			return m_bonusId;
		}
	    
		public void bonusWinSet(long win)
		{
			m_bonusWin = win;
		}

		/// <summary>
		/// Server units divided by 100.
		/// </summary>
		public long bonusWin()
		{
			return m_bonusWin/100;
		}



		public string actionsFromServer()
		{
			return m_actionsFromServer;
		}
		/// <summary>
		/// Keeps the previous actions string before replacing it.
		/// </summary>
		public void actionsFromServerSet(string actions)
		{
			m_actionsPrev = m_actionsFromServer;
			m_actionsFromServer = actions;
		}

		/// <summary>
		/// True on the first normal spin after free spins end.
		/// </summary>
		public bool isActionBetAfterRound()
		{
			return isStateScriptPrevFreespin() && isStateScriptSpin();
		}

		/// <summary>
		/// True on the first free spin after a normal spin.
		/// </summary>
		public bool isActionFirstFreespin()
		{
			return isStateScriptFreespin() && isStateScriptPrevSpin();
		}

		public int win()
		{
			return m_win;
		}

		public int bet()
		{
			return m_bet;
		}

		public string logId()
		{
			return m_logId;
		}

		public string scriptUrl()
		{
			return m_scriptUrl;
		}

		/// <summary>
		/// A bet of 0 means the current turn win is used.
		/// </summary>
		public void gambleBetFirstSet(int bet = 0)
		{
			if (bet == 0)
				bet = m_win;
			m_gambleBetFirst = bet;
		}
		public int gambleBetFirst() //first bet gambling game
		{
			return m_gambleBetFirst;
		}

		protected void onContext(LGEvent e)
		{
	        LGData data = e.m_data as LGData;
		}

		/// <summary>
		/// Handles a received turn: only "finish" turns with a context change state, and a missing
		/// context still yields a result event.
		/// </summary>
		protected void onTurnMake(LGEvent e)
		{
			LGData data = e.m_data as LGData;
			Debug.LogWarning("VELDETOSlotModel::onTurnMake data=" + data.toString());

			LGData turn = data.node("turn");
			if (turn == null)
				return;

			string action = turn.attrStr("action");
			// The server sends the win in hundredths; 1500 becomes 15.
			int win = turn.attrInt("win") / 100;
	        
			if (action != "finish")
				return;

			string context = turn.attrStr("context");
			if (context != null && context.Length > 0)
			{
				// The context is URL-encoded text that is parsed into its own data tree before its
				// action node is read.
				context = LGCommon.urlDecode(context);
				Debug.LogWarning("VELDETOSlotModel::onTurnMake context" + context);

				LGData lstData = new LGData("data");
	            
				lstData.fromString(context);
	            
				LGData act = lstData.node("action");
				// An action without a state counts as "spin"; either way the previous state shifts
				// into m_stateScriptPrev.
				if (act.isAttr("state"))
				{
					stateScriptSet(act.attrStr("state"));
				}
				else
				{
					stateScriptSet("spin");
				}
	            
				string actname = act.attrStr("name");
				if (actname == "spin" || actname == "freespin")
				{
	                int betline = act.attrInt("betline");
	                int linec = act.attrInt("lines");
	                // During free spins the server's bet wins: a differing betline or line count
	                // selects the matching coin or group, and one event tells listeners the bet
	                // was set by the server.
	                if (isStateScriptFreespin())
	                {
	                    bool setbet = false;
	                    // betline is in hundredths, so it is compared with the coin price times
	                    // 100; e.g. 500 against a price-3 coin (300) selects the coin priced 5.
	                    if (betline != betLineCurrent()*100 && betline > 0)
	                    {
	                        betline = betline/100;
	                        setbet = true;
	                        for(int i = 0; i < m_coins.Count; i++)
	                        {
	                            if (m_coins[i].price() == betline)
	                            {
									coinCurrentSet(m_coins[i].id());
									break;
	                            }
	                        }
	                    }
	                    if (linec != linesCurrent() && linec > 0)
	                    {
	                        setbet = true;
	                        for(int i = 0; i < m_groups.Count; i++)
	                        {
	                            if (m_groups[i].positions().Count == linec)
	                            {
	                                groupCurrentSet(m_groups[i].id());
									break;
	                            }
	                        }
	                    }
	                    if (setbet)
	                    {
	                        eventSend("/event/slot/bet/set/server", null);
	                    }
	                }
	                
				    // The window string lists symbol ids row by row; spinResult returns null when
				    // its length does not match the reels.
				    string windowString = act.attrStr("window");
				    string[] windowTok = windowString.Split(',');
				    spinResult(windowTok);

			        m_win = win;

					int freeround = act.attrInt("freeround");
					int allround = act.attrInt("allround");
					int winround = act.attrInt("winround");
			        int mult = act.attrInt("multiplicator");
			        if (mult < 1)
			            mult = 1;

			        // The server counters overwrite the free-round count that spinResult has just
			        // decremented.
			        freeroundSet(freeround, allround, winround, mult);

			        // Level entries for accumulating bonuses are forwarded one by one as update
			        // events.
			        LGData lvl = lstData.node("lvl");
			        if (lvl != null)
			        {
			            for(int i = 0; i < lvl.nodeCount(); i++)
			            {
			                LGData n = lvl.node(i);
			                int n_id = n.attrInt("id");
			                VELDETOSlotBonusParam p = bonusParamFromId(n_id);
			                if (p != null && p.isAccum())
			                {
			                    eventSend("/event/slot/bonus/accum/update", n);
			                }
			            }

                        int num = lvl.attrInt("num");
                        // The level only ever rises here; onScriptInit may set it lower.
                        if (num > m_level)
                        {
                            levelSet(num);
                        }

                    }

					// A null result means the window did not fit, so spinResultDefault builds a
					// result and an info message is shown.
					if (m_result != null)
					{							
						statisticsUpdate();

                        eventSend("/event/slot/spin/rResult", m_result);
					}
					else
					{
						spinResultDefault();                        
						eventSend("/event/slot/spin/rResult", m_result);

						eventSend("/event/slot/show/text/info","spin result is null");
					}
				}

				{
					// Jackpots come only with spin actions, and zero or negative values are
					// ignored, so the last known value stays.
					if (actname == "spin")
					{
						long jpmega = act.attrLong("jackpot_mega");
						long jplite = act.attrLong("jackpot_lite");

						if (jpmega > 0)
							jackpotMegaSet(jpmega);
						if (jplite > 0)
							jackpotLiteSet(jplite);
					}
				}

				// уточняем индекс бонусной игры
				if (isStateScriptBonus())
				{
					// The bonus id is read only when the new state is a bonus state.
					int bonus_id = act.attrInt("bonus_id");
					bonusIdSet(bonus_id);
				}
	            
				//--- обработка гамбла и бонуса ---
				if (actname == "bonus" && isStateScriptSpin())
				{
					m_win = win;
					eventSend("/event/slot/turn_make/after/bonus/game", null);
				}
				else if (actname == "gamble" && isStateScriptSpin())
				{
					m_win = win;
					eventSend("/event/slot/turn_make/after/bonus/game", null);
				}
			}
			else
			{
				// Without a context a result is still built and announced, so the reels can stop.
				spinResultDefault();
				eventSend("/event/slot/spin/rResult", m_result);

				eventSend("/event/slot/show/text/info","context not received");
			}
		}
		
	    //РАЗОЛГОВАНИЕ ТЕСТОВОГО ЭЛЕМЕНТА
	    public VELDETOSlotSpinResult spinResultDefault()
	    {   
	        // Takes one free round off, like spinResult, then fills each reel without server data:
	        // reel 1 with ids 4, 5, 6, reel 2 with 7, 8, 9, reel 3 counting down from
	        // symbolCount-1, and later reels with random ids in 4..symbolCount-2.
	        if (m_freeround > 0)
            {
                m_freeround--;
                if (m_freeround == 0)
                    m_allround = 0;
            }
            
	        m_result = new VELDETOSlotSpinResult(this);
			
	        for(int i = 0; i < reelCount(); i++)
	        {
	            VELDETOSlotReel reel = this.reel(i+1);
                
	            int start = UnityEngine.Random.Range(0, reel.symbolCount() - reel.window());
	            
	            List<int> vals = new List<int>();
	            for(int i1 = 0; i1 < reel.window(); i1 ++)
	            {
	                if (i == 0) {
						vals.Add(i1 + 4);
	                }
	                else if (i == 1) {
						vals.Add(i1 + 7);
	                }
	                else if (i == 2) {
						vals.Add(symbolCount() - i1 - 1);
	                }
	                else
	                {
						vals.Add(UnityEngine.Random.Range(4,symbolCount()-1));
	                }
	            }
	            
	            m_result.reelAdd(i+1, vals);
	        }
	        m_result.combinationCalculation();
	        
	        // The script state then follows the result: a bonus if any combination triggered one,
	        // free spin while rounds remain, spin otherwise.
	        if (m_result.bonus().Count > 0)
	            stateScriptSet("bonus");
	        else if (this.freeround() > 0)
	            stateScriptSet("freespin");
	        else
	            stateScriptSet("spin");
	        return m_result;
	    }

	    /// <summary>
	    /// Builds the result from server window tokens. With 5 reels of 3 rows, reel 1 takes tokens
	    /// 0, 5 and 10, and reversing them puts token 10 first, so each reel's list starts at its
	    /// bottom row, matching createWindowTransform's numbering.
	    /// </summary>
	    public VELDETOSlotSpinResult spinResult(string[] w)
	    {
	        if (m_freeround > 0)
	        {
	            m_freeround--;
	            if (m_freeround == 0)
	                m_allround = 0;
	        }
	        
	        m_result = new VELDETOSlotSpinResult(this);
	        if (w != null && w.Length > 0)
	        {
	            int n = 0;
	            for(int i = 0; i < reelCount(); i++)
	            {
	                VELDETOSlotReel m_reel = reel(i+1);
	                n += m_reel.window();
	            }

	            // A token count that differs from the total window cells, or an empty window,
	            // leaves m_result null and returns null.
	            if (w.Length == n)
	            {
		            for(int i = 0; i < reelCount(); i++)
		            {
		                VELDETOSlotReel m_reel = reel(i+1);

		                List<int> li = new List<int>();
		                for (int j = 0; j < m_reel.window(); j++)
		                {
		                    li.Add(int.Parse(w[i+reelCount()*j]));
		                }
		                li.Reverse();
		                
		                m_result.reelAdd(i+1, li);
		            }
		        }
		        else
		        {
		            m_result = null;
		            return null;
		        }
	        }
	        else
	        {
	            m_result = null;
	            return null;
	        }

	        m_result.combinationCalculation();
	        
	        return m_result;
	    }

		/// <summary>
		/// Falls back to the previous result while a spin is pending, since onSpinStart clears
		/// m_result; returns 0 when neither exists.
		/// </summary>
		public int accumResultCombCount(string accum)
		{
			VELDETOSlotSpinResult result = m_result;
	        if (result == null)
	            result = m_resultPrev;
	        
			if (result == null)
				return 0;

			int res = 0;
			for(int i = 0; i < result.combinationCount(); i++)
			{
				VELDETOSlotSpinResultComb resultComb = result.combination(i);
				VELDETOSlotCombination comb = this.comb(resultComb.id());
				if (comb.accum() == accum)
					res++;
			}

			return res;
		}

		/// <summary>
		/// Finds the lowest-id combination carrying this accum tag and reports whether the current
		/// result contains it; false when there is no result.
		/// </summary>
		public bool isAccumResultCombFirst(string accum)
		{
			if (m_result == null)
				return false;
	        
	        VELDETOSlotCombination minC = null;

	        for(int i = 0; i < m_combinationSort.Count; i++)
	        {
	            VELDETOSlotCombination c = m_combinationSort[i];
	            if (minC == null && c.accum() == accum)
	            {
	                minC = c;
	            }
	            else if (c.accum() == accum && c.id() < minC.id())
	            {
	                minC = c;
	            }
	        }

			for(int i = 0; i < m_result.combinationCount(); i++)
			{
				VELDETOSlotSpinResultComb resultComb = m_result.combination(i);
				VELDETOSlotCombination comb = this.comb(resultComb.id());
				if (comb.accum() == accum && comb.id() == minC.id())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Counts all configured combinations with this accum tag, not only winning ones, but
		/// returns 0 while no result exists.
		/// </summary>
		public int accumCombCount(string accum)
		{
			if (m_result == null)
				return 0;

			int res = 0;
			for(int i = 0; i < m_combinationSort.Count; i++)
			{
				if (m_combinationSort[i].accum() == accum)
					res++;
			}

			return res;
		}


		/// <summary>
		/// Adds the finished spin to the front of each history, with a big-win threshold that
		/// depends on lines: 2.5 times the bet from 15 lines, 4 times from 5 lines, else 15 times.
		/// The unique list gains an entry only when the win is below the bet.
		/// </summary>
		protected void statisticsUpdate()
		{
			m_isLossList.Insert(0,win()==0);
			if (linesCurrent()>=15)
			{
				m_isBigWinList.Insert(0,win()>= betCurrent()*2.5f); 
			}
			else if (linesCurrent()>=5)
			{
				m_isBigWinList.Insert(0,win()>=betCurrent()*4f);
			}
			else
			{
				m_isBigWinList.Insert(0,win()>= betCurrent()*15);
			}
			m_isNormalWinList.Insert(0,win()>=betCurrent()*0.7f);
			if (win()<betCurrent())
			{
				m_isUniqueWinList.Insert(0,false);
			}

			m_wins.Insert(0,win());
			m_bets.Insert(0,betCurrent());
		}

        // сразу выполняются обработки поступающих данных с сервера
		protected void onTurnOffer(LGEvent e)
		{
	        LGData data = e.m_data as LGData;

			Debug.LogWarning("!!! onTurnOffer in VELDETOSlotModel ");

			Debug.LogWarning("<turn_offer>"+data.toString()+"</turn_offer>");

	        LGData turn = data.node("turn");
	        if (turn == null)
	            return;

			// The offer's actions decide the reply: "start" is answered at once, and anything
			// containing "finish" stores the log id and bet.
			actionsFromServerSet(turn.attrStr("actions"));
			if (actionsFromServer() == "start")
			{
	            //re-init
				LGData d = LGData.lgData("turn");
				// Answers a start offer with a start turn at place 1 through the template's send
				// event.
				d.attrAddInt("place", 1);
				d.attrAddStr("action", "start");
	            
				eventSend(m_lgaSlot.eventTurnSend, d);
			}
			else if (actionsFromServer().IndexOf("finish") >= 0)
		   {
				// Info is requested only until its reply has arrived, since m_infoSend is set in
				// onScriptInit.
				m_logId = turn.attrStr("log_id");
				m_replaceBet = turn.attrInt("bet");
				if (!m_infoSend)
					infoFromScript();
			}

		}

		/// <summary>
		/// Posts an info request with the user id, session key, handle and log id; onScriptInit
		/// handles the reply.
		/// </summary>
		protected void infoFromScript()
		{
			LGData d = new LGData("data");
			d.nodeAdd("user");
			d.attrAdd("user.user_id",VELDETOUser.lgMe().m_id);
			d.attrAdd("user.act", "info");
			d.attrAdd("user.key",LGApplication.app().session().key());
			d.attrAdd("user.handle", m_handle);
			d.attrAdd("user.log_id", m_logId); 
			
			LGApplication.app().session().httpSend(m_scriptUrl, d, onScriptInit);

			Debug.LogWarning("initFromScript sendData handle=" + m_handle + " log_id=" + m_logId);
		}

		protected void onScriptInit(LGEvent e)
		{
	        // Set before the reply is checked, so a null or HTML reply also stops further info
	        // requests.
	        m_infoSend = true;
	        
			LGData data = (e.m_data as LGHttpData).responseData();
			Debug.LogWarning("onScriptInit=" + (data != null ? data.toString() : ""));
	        
	        if (data == null)
	        {
	            eventSend("/event/slot/show/text/info", "info is null");
	            return;
	        }
	        
	        if (data.name() == "html")
	        {
	            eventSend("/event/slot/show/text/info", "info is html, error");
	            return;
	        }


			{
				LGData user = data.node("info");
				int replaceBet = user.attrInt("bet") / 100;

				string state = user.attrStr("state");

				// стартовые ДЖЕКПОТ
				if (user.isAttr("jackpot_mega"))
					m_jackpotMega = user.attrLong("jackpot_mega");
				// Both jackpots are stored directly here, without the change events the setters
				// send.
				if (user.isAttr("jackpot_lite"))
					m_jackpotLite = user.attrLong("jackpot_lite");

				// состояния, в котором мы сейчас находимся
				// является ли текущий спин бонусным
				int freeround = 	user.attrInt("freeround");
				int allround = 		user.attrInt("allround");
				int winround = 		user.attrInt("winround");
		        int mult = 			user.attrInt("multiplicator");
		        if (mult < 1)
		            mult = 1;

		        // Free-round counters come from the info node exactly as in onTurnMake, with the
		        // same multiplier floor of 1.
		        freeroundSet(freeround, allround, winround, mult);
                
				// Only the four known states are accepted; any other value keeps the current
				// state.
				if ((new List<string> { "spin", "freespin", "bonus", "gamble"}).IndexOf(state) >= 0)
					stateScriptSet(state);

				LGData games = data.node("games");
				if (games != null)
				{
					bool globalIsUpdate = false;
					for(int i = 0; i < games.nodeCount(); i++)
					{
						LGData node = games.node(i);
						int id = node.attrInt("id");

						VELDETOSlotBonusParam param = bonusParamFromId(id);
						// The type test succeeds only for a non-null parameter, so unknown ids are
						// skipped.
						if (param is VELDETOSlotBonusParam)
						{
							param.dataSet(node);
							globalIsUpdate = true;
						}
					}

					if (globalIsUpdate)
					{
						eventSend("/event/slot/bonus/data/update", this);
						
					}
				}
                
	            {
	                LGData lvl = data.node("lvl");
	                if (lvl != null)
	                {
	                    bool globalIsUpdate = false;
	                    for(int i = 0; i < lvl.nodeCount(); i++)
	                    {
	                        LGData node = lvl.node(i);
	                        int id = node.attrInt("id");
	                        
	                        VELDETOSlotBonusParam param = bonusParamFromId(id);
	                        if (param is VELDETOSlotBonusParam)
	                        {
	                            param.dataSet(node);
	                            globalIsUpdate = true;
	                        }

                            if (param != null && param.isAccum())
                            {
                                eventSend("/event/slot/bonus/accum/show", node);
                            }
	                    }

	                    if (globalIsUpdate)
	                    {
	                        eventSend("/event/slot/bonus/data/update", this);
							
	                    }
						// The level is set from the reply even when it is lower, and always
						// announced.
						int num = lvl.attrInt("num");
						
						levelSet(num);
						eventSend("/event/slot/level/set",m_level); 
	                }
	            }
			}
	        
			{
				LGData user = data.node("info");
				// Restoring a bonus also restores the bet it was played with: the server's betline
				// (in hundredths) and line count select the coin and group before the bonus
				// replace event.
				if (isStateScriptBonus())
				{
					int bonusId = user.attrInt("bonus_id");
					bonusIdSet(bonusId);

					int http_vars_betline = user.attrInt("http_vars_betline");
					int http_vars_lines = user.attrInt("http_vars_lines");
					if (http_vars_betline >= 1)
						betLineSet(http_vars_betline);
	                
					if (http_vars_lines >= 1)
						linesSet(http_vars_lines);

					eventSend("/event/slot/bet/set/server", null);
					eventSend("/event/slot/bonus/replace", user);
				}
	            else if (isStateScriptGamble())
                {
                    eventSend("/event/slot/gamble/replace", user);
                }
			}

			// Sent after every reply that passed the null and HTML checks.
			eventSend("/event/slot/script/init/end", data);
		}

		/// <summary>
		/// Requests current jackpots; the reply passes through the setters, so changes raise delta
		/// events.
		/// </summary>
		public void jackpotScript()
		{
	        LGData d = new LGData("data");
			d.nodeAdd("user");
			d.attrAdd("user.act", "jackpot");
			
			LGApplication.app().session().httpSend(m_scriptUrl, d, onScriptJackpot);    
	    }
	    /// <summary>
	    /// Only positive values are applied; zero or negative leaves the jackpot unchanged.
	    /// </summary>
	    protected void onScriptJackpot(LGEvent e)
		{
			LGData data = (e.m_data as LGHttpData).responseData();
	        if (data.attrLong("info.jackpot_lite") > 0)
	            jackpotLiteSet(data.attrLong("info.jackpot_lite"));
	        if (data.attrLong("info.jackpot_mega") > 0)
	            jackpotMegaSet(data.attrLong("info.jackpot_mega"));
		}

		/// <summary>
		/// Sends a bet turn at place 1 carrying the gamble stake.
		/// </summary>
		public void sendTurnMakeBeforeGamble(int gambleBet)
		{
			LGData d = LGData.lgData("turn");
			d.attrAddInt("place", 1);
			d.attrAddStr("action", "bet");
			d.attrAddInt("bet", gambleBet);
			eventSend(m_lgaSlot.eventTurnSend, d);
        }

		/// <summary>
		/// Sends the finish turn with next set to 1 only while the latest actions are exactly
		/// "finish"; otherwise it just logs the state.
		/// </summary>
		public void sendTurnMakeAfterGame()
		{
			if (actionsFromServer() == "finish")
			{
				LGData d = LGData.lgData("turn");
				d.attrAddInt("place", 1);
				d.attrAddStr("action", "finish");
				d.attrAddStr("log_id", m_logId);
				d.attrAddInt("next", 1);
				eventSend(m_lgaSlot.eventTurnSend, d);
			}
			else
			{
				Debug.LogWarning("Incorrect state. actions = " + actionsFromServer());
			}
		}

		/// <summary>
		/// Posts the action named by the event data, adding bet and lines only for "spin", so free
		/// spins and other actions keep the server-side bet.
		/// </summary>
		protected void onSpin(LGEvent e)
		{
			if (m_local)
			{
				spinResultCalc();
			}

			string action = (e.m_data as string);
			LGData d = new LGData("data");
			d.nodeAdd("user");
			d.attrAdd("user.user_id",VELDETOUser.lgMe().m_id);
			d.attrAdd("user.act", action);
			d.attrAdd("user.key",LGApplication.app().session().key());
			d.attrAdd("user.handle", m_handle);
			d.attrAdd("user.log_id", m_logId);
			if (action == "spin")
			{
				// The coin price goes out in hundredths, e.g. price 5 is sent as 500.
				int bet = betLineCurrent() * 100;
				d.attrAdd("user.betline", bet.ToString());
				d.attrAdd("user.lines", linesCurrent().ToString());
			}

			LGApplication.app().session().httpSend(m_scriptUrl, d, onScriptSpin);
			
			Debug.LogWarning("VELDETOModel::onSpin end act=" + action + " handle=" + m_handle + " log_id=" + m_logId);
	    }	    
		
		/// <summary>
		/// Only the actions string is checked; when it is "finish" the same finish turn as
		/// sendTurnMakeAfterGame is sent, and the reply body is just logged.
		/// </summary>
		protected void onScriptSpin(LGEvent e)
		{
			LGData data = (e.m_data as LGHttpData).responseData();

			Debug.LogWarning("VELDETOModel::onScriptSpin  data=" + (data != null ? data.toString() : "") + " actionsFromServer()="+actionsFromServer());

			if (actionsFromServer() == "finish")
			{
				LGData d = LGData.lgData("turn");
				d.attrAddInt("place", 1);
				d.attrAddStr("action", "finish");
				d.attrAddStr("log_id", m_logId);
				d.attrAddInt("next", 1);
				eventSend(m_lgaSlot.eventTurnSend, d);
			}
		}

		/// <summary>
		/// Local points become the session balance minus the current bet.
		/// </summary>
		protected void onSpinBetMinus(LGEvent e)
		{
	        m_localPoints = LGApplication.app().session().balance() - betCurrent();
		}

		/// <summary>
		/// Adds the finished spin's win when a result exists.
		/// </summary>
		protected void onSpinWinPlus(LGEvent e)
		{
			if (m_result != null)
			{
				m_localPoints += m_result.win();
			}
	    }

	    /// <summary>
	    /// Computes a spin on the client: in probability mode each cell is drawn by probSymbol,
	    /// otherwise each reel shows consecutive strip symbols from a random start.
	    /// </summary>
	    public void spinResultCalc()
	    {
	        if (freeround() > 0)
	        {
	            m_freeround--;
	            if (m_freeround == 0)
	                m_allround = 0;
	        }
	        
	        m_result = new VELDETOSlotSpinResult(this);
	        
	        bool mustBonus = false;
	        bool sameReel = false;
	        bool mustMinus = false;
	        VELDETOSlotSymbol smb = null;
	        
	        // Picks the first bonus symbol with a positive probability for the current coin, or
	        // none.
	        foreach(int smbId in m_symbols.Keys)
	        {
	            if (m_symbols[smbId].isBonus())
	            {
	                smb = m_symbols[smbId];
	                if (smb.prob(m_coinCurrent) > 0)
	                    break;
	                smb = null;
	            }
	        }
	        for(int i = 0; i < reelCount(); i++)
	        {
	            VELDETOSlotReel reel = this.reel(i+1);
                
	            int start = UnityEngine.Random.Range(0, reel.symbolCount() - 1);
	            
	            List<int> vals = new List<int>();
	            for(int i1 = 0; i1 < reel.window(); i1 ++)
	            {
	                if (m_isProb)
	                {   
	                    if (i1 == 0)
	                    {
	                        vals.Add(probSymbolNotRepeat());
	                    }
	                    else if (i1 == 1)
	                    {
	                        if (mustBonus && smb != null && i < 3)
	                        {
	                            vals.Add(smb.id());
	                            if (smb.id() == vals[0])
	                                vals[0] = probSymbolNotRepeat(smb.id());
	                        }    
	                        else
	                            vals.Add(probSymbolNotRepeat(vals[0]));
	                    }
	                    else
	                    {
	                        // Rows after the second avoid the two symbols directly below them on
	                        // the same reel, so no reel shows the same symbol in three adjacent
	                        // rows.
	                        vals.Add(probSymbolNotRepeat(vals[i1-1], vals[i1-2]));
	                    }

	                    if (i1 == 2 && mustBonus && smb != null && i < 3 && smb.isScatter())
	                    {
	                        if (UnityEngine.Random.Range(0.0f,1f) < 0.5)
	                        {
								var tmp = vals[0]; 
								vals[0] = vals[1];
								vals[1] = tmp;
	                        }
	                        if (UnityEngine.Random.Range(0.0f,1f) < 0.5)
	                        {
								var tmp = vals[1]; 
								vals[1] = vals[2];
								vals[2] = tmp;
	                        }
	                    }
	                }
	                else
	                {
	                    vals.Add(reel.symbol(start+i1));
	                }
	            }  
	            
	            if (sameReel && i > 0)
	            {
	                for (int jj = 0; jj < vals.Count; jj++)
				    {
						VELDETOSlotSymbol symb = symbols()[vals[jj]];
	                    if (symb.isBonus())
	                    {
	                        if (jj == 0)
	                        {
	                            vals[0] = probSymbolNotRepeat(symb.id());
	                        } 
	                        else if (jj == 1)
	                        {
	                            vals[1] = probSymbolNotRepeat(vals[0], symb.id());
	                        }   
	                        else
	                        {
	                            vals[jj] = probSymbolNotRepeat(vals[jj-2], vals[jj-1], symb.id());
	                        }   
	                    }
	                }
	            }
	            
	            
	            m_result.reelAdd(i+1, vals);
	        }
	        m_result.combinationCalculation();

	        if (mustMinus && m_result.win() <= betCurrent())
	        {
	            
	            spinResultCalc();
	        }
	        else
	        {
				// The finished result goes out on the same event that onTurnMake uses for server
				// results.
				eventSend("/event/slot/spin/rResult", m_result); 
	        }
	    }

	    /// <summary>
	    /// Draws until the symbol differs from up to three excluded ids; at least one drawable
	    /// symbol must lie outside them or the loop does not end.
	    /// </summary>
	    protected int probSymbolNotRepeat(int prev1 = 0, int prev2 = 0, int prev3 = 0)
		{
	        
	        int p = 1;
	        do
	        {
	            p = probSymbol();
	        }
	        while(p == prev1 || p == prev2 || p == prev3);
	        return p;
	    }

	    /// <summary>
	    /// Draws a number in 0..100 and returns the first symbol whose running sum for the current
	    /// coin reaches it. With sums 30, 80 and 100 a draw of 45 picks the second symbol; if no
	    /// sum reaches the draw, an error is logged and id 1 is returned.
	    /// </summary>
	    protected int probSymbol()
		{
			float rr = UnityEngine.Random.Range(0.0f,100);
	        for (int i = 0; i < m_probs.Count; i++)
			{
	            VELDETOSlotSymbol smb = m_probs[i];
	            if (rr <= smb.sum(m_coinCurrent))
				{
	                return smb.id();
	            }
	        }
	        Debug.LogError("probSymbol not found");
	        return 1;
	    }

		/// <summary>
		/// Adds the match-three win to local points and reports it on the gamble-end event, which
		/// onBonusOrGambleEnd also receives.
		/// </summary>
		protected void onMatch3GambleResult(LGEvent e)
		{
			long win = (long)e.m_data;
			m_localPoints += win;
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(GAMBLE_TYPE_MATCH3, win, null);
			eventSend("/event/slot/gamble/end", result);
		}

		/// <summary>
		/// Same as the gamble handler, but tagged as the match-three bonus and sent on the
		/// bonus-end event.
		/// </summary>
		protected void onMatch3BonusResult(LGEvent e)
		{
			long win = (long)e.m_data;
			m_localPoints += win;
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(BONUS_TYPE_MATCH3, win, null);
			eventSend("/event/slot/bonus/end", result);
		}


	    #region Барабанный старт
		
	    /// <summary>
	    /// Chooses the reel-spin code from the newest-first histories, checking the branches top to
	    /// bottom so earlier ones take precedence; free rounds always send 0.
	    /// </summary>
	    protected void onSpinStart(LGEvent e)
		{
			// Moves the finished result aside, so accumResultCombCount can still read it while the
			// new spin is pending.
			m_resultPrev = m_result;
			m_result = null;
	        
	        if (freeround() > 0)
			{
	            eventSend("/event/slot/play/reel/spin",0);
			}
			else if (linesCurrent() >= 15 && (m_isUniqueWinList[0]||m_isUniqueWinList[1]||m_isUniqueWinList[2] || m_isUniqueWinList[3]))
			{
				eventSend("/event/slot/play/reel/spin",4);
			}
			else if (m_isUniqueWinList[0]||m_isUniqueWinList[1]||m_isUniqueWinList[2] || m_isUniqueWinList[3] || m_isUniqueWinList[4])
			{
				eventSend("/event/slot/play/reel/spin",4);
			}
			else if (m_isBigWinList[0] || m_isBigWinList[1]||(m_isBigWinList[2] && (m_isNormalWinList[0] || m_isNormalWinList[1] || m_isNormalWinList[2])) ||
					 (m_isBigWinList[3] && (m_isNormalWinList[0] || m_isNormalWinList[1])))
			{
				eventSend("/event/slot/play/reel/spin",3);
			}
			else if (linesCurrent()>=20 && m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3])
			{
				eventSend("/event/slot/play/reel/spin",5);
			}
			else if (linesCurrent()>=15 && m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3] && m_isLossList[4])
			{
				eventSend("/event/slot/play/reel/spin",5);
			}
			else if (linesCurrent()<15 && m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3] && m_isLossList[4] && m_isLossList[5])	
			{
				eventSend("/event/slot/play/reel/spin",5);
			}
			else if (linesCurrent()>=15 && m_isLossList[0] && m_isLossList[1] && (m_isLossList[2] ||m_isLossList[3]))
			{
				eventSend("/event/slot/play/reel/spin",1);
			}
			else if (linesCurrent()>=5 && m_isLossList[0] && m_isLossList[1] && m_isLossList[2])
			{
				eventSend("/event/slot/play/reel/spin",1);
			}
			else if (m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3])
			{
				eventSend("/event/slot/play/reel/spin",1);
			}
			else if (m_isUniqueWinList[0] || m_isUniqueWinList[1] ||m_isUniqueWinList[2] || m_isUniqueWinList[3] || m_isUniqueWinList[4])
			{
				eventSend("/event/slot/play/reel/spin",4);
			}
			else if (m_isNormalWinList[0] || m_isNormalWinList[1] ||m_isNormalWinList[2] || m_isNormalWinList[3])
			{
				eventSend("/event/slot/play/reel/spin",2);
			}	
			else
			{
				// Return ratio over the last 20 bets and wins, used only when both histories hold
				// at least 20 entries; otherwise the ratio is 1.
				int bets = 0;
				int prize = 0;
				if (m_bets.Count>=20) 
				{
					for(int j = 0;j<20;j++)
						bets += m_bets[j];
				}	
				if (m_wins.Count>=20)
				{
					for(int j = 0;j<20;j++)
						prize += m_wins[j];
				}
				float w;
				if (bets>0)
				 w = (float)prize / bets;
				else 
				 w	= 1;
				// Below 0.7 the code is drawn with two independent draws: 5 with probability 0.6,
				// then 1 or 2 with 0.2 each. E.g. 1000 won on 2000 bet gives 0.5 and takes this
				// branch.
				if (w<0.7)
				{
					if (UnityEngine.Random.Range(0.0f,1f)>=0.4)
					{
						eventSend("/event/slot/play/reel/spin",5);
					}	
					else if (UnityEngine.Random.Range(0.0f,1f)>=0.5)
					{
						eventSend("/event/slot/play/reel/spin",1);
					}
					else
					{
						eventSend("/event/slot/play/reel/spin",2);
					}
				}
				else
				eventSend("/event/slot/play/reel/spin",UnityEngine.Random.Range(1,2));
			}		
		}

		#endregion

		/// <summary>
		/// Posts a test_elixir request with the given level, current value and percent, a color
		/// count of level plus 2, and bonus id 26, the value of BONUS_TYPE_COLOR_SELECT.
		/// </summary>
		public void testElixir(int lvl, int current, int percent)
		{
			LGData d = new LGData("data");
			d.nodeAdd("user");
			d.attrAdd("user.user_id",VELDETOUser.lgMe().m_id);
			d.attrAdd("user.act", "test_elixir");
			d.attrAdd("user.key",LGApplication.app().session().key());
			d.attrAdd("user.handle", m_handle);
			d.attrAdd("user.log_id", m_logId); 
			d.attrAdd("user.level", lvl);
			d.attrAdd("user.current", current);
			d.attrAdd("user.percent", percent);
			d.attrAdd("user.colors", (lvl + 2));
			d.attrAdd("user.bonus_id", 26);
			LGApplication.app().session().httpSend(m_scriptUrl, d, onScriptTestEleixir); 
			Debug.LogWarning("testElixir sendData level=" + lvl + " current=" + current + " percent=" + percent);
		}

		/// <summary>
		/// The reply is only logged.
		/// </summary>
		protected void onScriptTestEleixir(LGEvent e)
		{
			LGData data = (e.m_data as LGHttpData).responseData();
			Debug.LogWarning("onScriptTestEleixir="+data.toString());
		}
    }
}
