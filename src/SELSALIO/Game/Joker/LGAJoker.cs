/*
 * Client-side controller for a Joker card game table that turns server messages into model and
 * view updates. On create it builds a VELDETOJoker model and a view, then handles round begin (ace
 * search or dealing), turn offers and moves, and round results by reading LGData nodes and
 * updating the model's places. The model's m_state tells the handlers apart: ace search, trump
 * choice, bidding and play. It is set from "joker.state" at round start and from "state.on" in
 * each turn offer. Handlers for the local place and for other places come in pairs and follow the
 * same steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Joker.Context;
using SELSALIO.Game.Joker.Convention;
using SELSALIO.Game.Joker.Place;

namespace SELSALIO.Game.Joker
{
	public class LGAJoker : LGGameCentralizedBase
	{
		/// <summary>
		/// Set once a trick winner has been handled in the current onTurnMake message. While true,
		/// the places handled later in that message also resolve their trick result, even if the
		/// field no longer holds one card per place. It is reset to false at both the start and the
		/// end of onTurnMake.
		/// </summary>
		public bool m_vzatka;
		/// <summary>
		/// Any leftover view or model from an earlier run is logged and destroyed first, so only
		/// one of each exists. Both are assigned before base.onCreate runs, and a false result from
		/// the base is passed on.
		/// </summary>
		protected override bool onCreate()
		{
			if (m_view != null)
			{
				logErr("onCreate% view is not null", "red");
				window.destroyGameView();
				m_view = null;
			}
			
			if (m_model != null)
			{
				logErr("onCreate% model is not null", "red");
				m_model.destroy();
				m_model = null;
			}
			
			m_model = new VELDETOJoker();
			m_view = (window as EVRONIAGameWindow).LoadGameView();
			
			if (!base.onCreate())
				return false;
			
			return true;
		}
		
		protected override void onDestroy()
		{
			base.onDestroy();
		}
		
		#region Convention
		
		/// <summary>
		/// Builds a Joker convention bound to this game's handle and fills it from the received
		/// data.
		/// </summary>
		protected override VELDETOGameConvention onConventionReceive(LGData data)
		{
			VELDETOJokerConvention convention = new VELDETOJokerConvention(gameHandle());
			convention.loadConvention(data);
			return convention;
		}
		
		#endregion
		
		#region Context
		
		/// <summary>
		/// The context is built from the data alone, with no table.
		/// </summary>
		protected override VELDETOGameContext onContextReceive(LGData data)
		{
			return new VELDETOJokerContext(null, data);
		}
		
		#endregion
		
		#region Intention
		
		protected override void onAnalyseTableData(LGData data)
		{
			base.onAnalyseTableData(data);
		}
		
		protected override int onIntention(int intention)
		{
			return base.onIntention(intention);
		}
		
		#endregion
		
		#region Event Response
		
		protected override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
		{
			base.onEnterAsCreator(error, table, data);
		}
	
		protected override void onLeaveAsCreator(LGError error)
		{
			base.onLeaveAsCreator(error);
		}
	
		protected override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data)
		{
		}
	
		protected override void onLeaveAsWaiter(LGError error)
		{
		}
		
		protected override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data)
		{
		}
	
		protected override void onLeaveAsPlayer(LGError error)
		{
		}
		
		protected override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data)
		{
		}
	
		protected override void onLeaveAsWatcher(LGError error)
		{
		}
	
		protected override void onWaiterEnter(LGError error, VELDETOUser user)
		{
		}
	
		protected override void onWaiterLeave(LGError error, VELDETOUser user)
		{
		}
						
		protected override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place)
		{
		}
	
		protected override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place)
		{
		}
		
		protected override void onWatcherEnter(LGError error, VELDETOUser user)
		{
		}
	
		protected override void onWatcherLeave(LGError error, VELDETOUser user)
		{
		}
		
		protected override void onGameBeginOffer(LGError error)
		{
		}
		
		protected override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote)
		{
		}
		
		/// <summary>
		/// A new game always starts in the ace stage, before any round has dealt cards.
		/// </summary>
		protected override void onGameBegin(LGError error, LGData data)
		{
			(m_model as VELDETOJoker).m_state = VELDETOJoker.stateAce;
		}
		
		protected override void onGameEnd(LGError error, LGData data)
		{
		}
		
		protected override VELDETOGameResult onGameResultReceive(LGData data)
		{
			return base.onGameResultReceive(data);
		}

		/// <summary>
		/// During the ace stage the round is accepted automatically, with no player input.
		/// </summary>
		protected override void onRoundBeginOffer(LGError error)
		{
			VELDETOJoker model = m_model as VELDETOJoker;
			if (model.m_state == VELDETOJoker.stateAce)
			{
				newRound();
			}
		}
		
		protected override void onRoundBeginVote(LGError error, VELDETOPlace place, bool vote)
		{
		}
		
		/// <summary>
		/// Any error skips the whole update. Each round the deck is emptied and refilled with 36
		/// cards. Each "user" node is matched to a place by its node index and either gets cards
		/// dealt or, in the ace stage, adds its ace cards. Afterwards the trump is set and the
		/// state moves to stateTrump.
		/// </summary>
		protected override void onRoundBegin(LGError error, LGData data)
		{
			if (error != null)
				return;

			VELDETOJoker model = m_model as VELDETOJoker;
			LGData gameData = data.node("game");

			model.m_deck.clean();
			model.m_deck.fill(36);
			List<string> acesStr = new List<string>();
			model.m_state = gameData.attrInt("joker.state");
			model.m_needTrump = (gameData.attrInt("joker.need_trump") == 1);
			LGData usersData = data.node("users");
			for (int i = 0; i < usersData.nodeCount(); i++)
			{
				LGData userData = usersData.node(i);
				if (!userData.isName("user"))
					continue;
					
				VELDETOGamePlace place = model.placeAt(i);
				int placeUserId = place.m_user.m_id;
				
				int userId = userData.attrInt("id");

				if (model.m_state != VELDETOJoker.stateAce)
				{
					ArrayList cardStrs = new ArrayList();
					string cardStrsOut = null;

					// When only a count is sent, the cards are unknown and are dealt as "0"
					// placeholders: a count of 3 gives "0,0,0".
					if (userData.attrInt("cards.count") > 0)
					{
						cardStrsOut = "0";
						for (int nn = 1; nn < userData.attrInt("cards.count"); nn++)
						{
							cardStrsOut += ",0";
						}
					}
					else if (userData.isAttr("cards.items"))
					{
						string[] extraCards = userData.attrStr("cards.items").Split(',');
						// When a trump must still be chosen, only the first three cards are dealt
						// now. The rest are kept in m_cardSet as standard ids and handed over once
						// the trump is known, in turnMakeUser or turnMakeUserMy. With nine items,
						// three are dealt and six are stored.
						if (model.m_needTrump)
						{
							for (int n = 0; n < 3; n++)
							{
								int cardId = model.cardLocalToStandard(LGCommon.stringToInt(extraCards[n]));
								string cardStr = cardId.ToString();
								cardStrs.Add(cardStr);
							}
							
							ArrayList cardStrsRest = new ArrayList();
							for (int n = 3; n < extraCards.Length; n++)
							{
								int cardId = model.cardLocalToStandard(LGCommon.stringToInt(extraCards[n]));
								string cardStr = cardId.ToString();
								cardStrsRest.Add(cardStr);
							}
							
							model.m_cardSet = LGCommon.arrayToString(cardStrsRest, ",");
						}
						else
						{
							foreach (string extraCardStr in extraCards)
							{
								string cardStr = model.cardLocalToStandard(LGCommon.stringToInt(extraCardStr)).ToString();
								cardStrs.Add(cardStr);
							}
						}

						cardStrsOut = LGCommon.arrayToString(cardStrs, ",");
					}

					// Cards are taken from the round's deck by id. Each place's trick count is
					// reset to 0 and its bid to -1, the same value a bidding stage starts with.
					VELDETOCardSet cards = model.m_deck.cardsUse(cardStrsOut);
					if (place.isMyPlace())
					{
						(place as VELDETOJokerPlaceMy).getCards(0.01f, cards);
						(place as VELDETOJokerPlaceMy).m_scoreRound = 0;
						(place as VELDETOJokerPlaceMy).m_scoreOrder = -1;
					}
					else
					{
						(place as VELDETOJokerPlace).getCards(0.01f, cards);
						(place as VELDETOJokerPlace).m_scoreRound = 0;
						(place as VELDETOJokerPlace).m_scoreOrder = -1;
					}
				}
				else
				{
					// In the ace stage each user node lists the cards drawn while searching for an
					// ace. The cards of all places are collected in node order and passed together
					// to model.ace.
					string[] aces = userData.attrStr("searching_ace.items").Split(',');
					foreach (string extraCardStr in aces)
					{
						string cardStr = model.cardLocalToStandard(LGCommon.stringToInt(extraCardStr)).ToString();
						acesStr.Add(cardStr);
					}
				}
			}
			
			if (model.m_state == VELDETOJoker.stateAce)
			{
				model.ace(acesStr);
			}
			else
			{
				// Trump id 0 marks a trump not yet chosen; otherwise the trump comes from
				// "joker.trump", converted to a standard id. The trump view is refreshed only if
				// one is attached.
				if (model.m_needTrump)
				{
					model.m_trump.m_id = 0;
					if (model.m_trump.m_view != null)
					{
						(model.m_trump.m_view as ILGVCardTrump).update();
					}
				}
				else
				{
					model.m_trump.m_id = model.cardLocalToStandard(gameData.attrInt("joker.trump"));
					if (model.m_trump.m_view != null)
					{
						(model.m_trump.m_view as ILGVCardTrump).update();
					}
				}

				model.m_state = VELDETOJoker.stateTrump;
			}

			LGApplication.app().sounds().playCardDeal(0f, 1f);
		}
		
		/// <summary>
		/// All scheduled events are cancelled first. In the ace stage, when m_joinType is 1, the
		/// next round is requested straight away.
		/// </summary>
		protected override void onRoundEnd(LGError error, LGData data)
		{
			eventUnscheduleAll();
			VELDETOJoker model = m_model as VELDETOJoker;
			if (model.m_state == VELDETOJoker.stateAce)
			{
				if (m_joinType == 1)
				{
					newRound();
				}
			}
		}
		
		/// <summary>
		/// The arrays are indexed by place id, which runs from 1 to 4, so slot 0 is unused. For
		/// each user node the game total is the sum of every second entry of "scores.items",
		/// starting at index 1: "2,50,3,-10" gives 50 + -10 = 40.
		/// </summary>
		protected override VELDETOGameRoundResult onRoundResultReceive(LGData data)
		{
			VELDETOJoker model = m_model as VELDETOJoker;
			VELDETOGameRoundResult result = VELDETOGameRoundResult.result();
			LGData usersData = data.node("users");
			int[] prevScoreRound = new int[5];
			int[] prevScoreGame = new int[5];
			int[] scoreGame = new int[5];
			bool[] showScore = new bool[5];
			bool[] showHand = new bool[5];

			int max = 0;
			for (int i = 0; i < usersData.nodeCount(); i++)
			{
				LGData userData = usersData.node(i);
				if (!userData.isName("user"))
					continue;

				ILGMJokerPlace place = model.placeAt(i) as ILGMJokerPlace;
				int placeUserId = place.m_user.m_id;

				int userId = userData.attrInt("id");

				prevScoreGame[place.m_id] = place.m_scoreGame;
				prevScoreRound[place.m_id] = place.m_scoreRound;

				int gameScore = 0;
				string[] scores = userData.attrStr("scores.items").Split(',');
				for (int n = 1; n < scores.Length; n += 2)
				{
					gameScore += LGCommon.stringToInt(scores[n]);
				}

				// When the second-to-last score entry is "0" and this is the local place, the next
				// round is requested.
				if (scores.Length > 1 && scores[scores.Length - 2] == "0")
				{
					if (place.m_id == m_myPlace)
					{
						newRound();
					}
				}

				place.m_scoreGame = gameScore;
				place.m_scoreRound = userData.attrInt("place.trick");
				place.m_lastVzatka = false;
				scoreGame[place.m_id] = place.m_scoreGame;
				
				if (max < scoreGame[place.m_id]) 
					max = scoreGame[place.m_id];
			}
			// A score is shown for each place whose total rose this round. The hand mark goes to
			// every place tied for the highest total, and only when that total is above 0.
			for (int i = 1; i <= 4; i++)
			{
				if (scoreGame[i] - prevScoreGame[i] > 0)
				{
					showScore[i] = true;
				}
				if (max > 0)
				{
					if (scoreGame[i] >= max)
					{
						showHand[i] = true;
					}
				}
			}

			// A place that took tricks or bid 0 gets the prize label when its tricks equal its
			// bid, and no label otherwise. Any other place gets "joker.game.round_hist". Bid 2 and
			// took 2 gives prize; bid 3 and took 0 gives round_hist; bid 0 and took 0 gives prize.
			for (int i = 1; i <= model.placeCount(); i++)
			{
				ILGMJokerPlace place = model.placeById(i) as ILGMJokerPlace;

				result.add(place.m_user.m_user, scoreGame[place.m_id] - prevScoreGame[place.m_id],
					(place.m_scoreRound > 0 || place.m_scoreOrder == 0) ? ((place.m_scoreRound == place.m_scoreOrder) ? "joker.game.round_prize" : "") : "joker.game.round_hist",
					scoreGame[place.m_id],
					showHand[place.m_id] ? "joker.game.game_vyigryvaet" : "");
			}

			return result;
		}
		
		#endregion

		#region Round

		/// <summary>
		/// Accepts the next round unless one is already running, so several requests during one
		/// round lead to a single accept.
		/// </summary>
		public void newRound()
		{
			if (isRoundRun())
				return;
			
			gameRoundAccept();
		}
		
		#endregion

		#region End Game By Vote
		
		protected override void onSurrenderOffer(LGError error)
		{
		}
		
		protected override void onSurrenderVote(LGError error, VELDETOPlace place, bool vote)
		{
		}
		
		protected override void onSurrender(LGError error)
		{
		}
		
		protected override void onDrawOffer(LGError error, VELDETOPlace place)
		{
		}
		
		protected override void onDrawVote(LGError error, VELDETOPlace place, bool vote)
		{
		}
		
		protected override void onDraw(LGError error)
		{
		}
		
		#endregion
		
		#region Turn

		protected override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
		{
		}
		
		/// <summary>
		/// Passes the offer to the local-place or the other-place handler; an unknown place id is
		/// ignored.
		/// </summary>
		protected override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
		{
			LGData userData = data.node("user");
			VELDETOGamePlace gamePlace = m_model.placeById(place.m_id);
			if (gamePlace == null)
				return;

			if (gamePlace.isMyPlace())
			{
				turnOfferUserMy(userData, gamePlace as VELDETOJokerPlaceMy);
				return;
			}

			turnOfferUser(userData, gamePlace as VELDETOJokerPlace);
		}
		
		protected override void onTurnOfferCancel(LGError error, VELDETOPlace place)
		{
		}
		
		protected override void onTurnMake(LGError error, LGData data)
		{
		}
		
		/// <summary>
		/// Makes two passes over the user nodes, each matched to a place by node index. The first
		/// handles the place that moved: its node has a "turn" child and its place id equals
		/// place.m_id. The second echoes the result to the other places, whose nodes have no "turn"
		/// child. The order matters because the mover's handler can set m_vzatka, which lets the
		/// echoes resolve the trick. A node whose user id differs from its place's user stops the
		/// whole method.
		/// </summary>
		protected override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
		{
			m_vzatka = false;
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData userData = data.node(i);
				if (!userData.isName("user"))
					continue;
					
				if (userData.node("turn") == null)
					continue;

				VELDETOGamePlace gamePlace = m_model.placeAt(i);
				if (gamePlace == null)
					continue;
					
				if (gamePlace.m_id != place.m_id)
					continue;
					
				if (gamePlace.m_user.m_id != userData.attrInt("id"))
					return;

				if (gamePlace.isMyPlace())
				{
					turnMakeUserMy(userData, gamePlace as VELDETOJokerPlaceMy);
				}
				else
				{
					turnMakeUser(userData, gamePlace as VELDETOJokerPlace);
				}
			}

			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData userData = data.node(i);
				if (!userData.isName("user"))
					continue;
					
				if (userData.node("turn") != null)
					continue;

				VELDETOGamePlace gamePlace = m_model.placeAt(i);
				if (gamePlace == null)
					continue;
					
				if (gamePlace.m_id == place.m_id)
					continue;
					
				if (gamePlace.m_user.m_id != userData.attrInt("id"))
					return;

				if (gamePlace.isMyPlace())
				{
					turnMakeEchoMy(userData, gamePlace as VELDETOJokerPlaceMy);
				}
				else
				{
					turnMakeEcho(userData, gamePlace as VELDETOJokerPlace);
				}
			}
			
			m_vzatka = false;
		}
		#endregion
		#region JokerPlace
		
		/// <summary>
		/// Handles another player's place. A switch from bidding to play marks this place with
		/// m_lastVzatka, and the state is then taken from "state.on". Entering bidding resets this
		/// place's bid to -1.
		/// </summary>
		protected void turnOfferUser(LGData data, VELDETOJokerPlace placePlayer)
		{
			VELDETOJoker model = m_model as VELDETOJoker;

			if ((model.m_state == VELDETOJoker.stateBid) && (data.attrInt("state.on") == VELDETOJoker.stateGame))
			{
				placePlayer.m_lastVzatka = true;
			}

			model.m_state = data.attrInt("state.on");

			if (model.m_state == VELDETOJoker.stateBid)
			{
				placePlayer.m_scoreOrder = -1;
			}
		}
		
		/// <summary>
		/// Tracks the state as turnOfferUser does, then acts on the new state. In the ace stage it
		/// sends a turn carrying the state at once. In the trump stage it calls trump(0, -1) when
		/// there is no "turn" node and no trump is needed, offers the trump choice otherwise, and
		/// then clears m_needTrump.
		/// </summary>
		protected void turnOfferUserMy(LGData data, VELDETOJokerPlaceMy place)

		{
			VELDETOJoker model = m_model as VELDETOJoker;

			if ((model.m_state == VELDETOJoker.stateBid) && (data.attrInt("state.on") == VELDETOJoker.stateGame))
			{
				place.m_lastVzatka = true;
			}

			model.m_state = data.attrInt("state.on");
			if (model.m_state == VELDETOJoker.stateAce)
			{
				LGData turnData = LGData.lgData("turn");
				turnData.attrAddInt("state", model.m_state);
				gameTurnMake(turnData);
			}
			else
				if (model.m_state == VELDETOJoker.stateTrump)
			{
				if (!data.isNode("turn") && !model.m_needTrump)
				{
					place.trump(0, -1);
				}
				else
				{
					place.offerTrump(0);
				}
				model.m_needTrump = false;
				return;
			}
			else
				if (model.m_state == VELDETOJoker.stateBid)
			{
				place.m_scoreOrder = -1;
				if (!data.isNode("turn"))
				{
					return;
				}

				if (data.isAttr("turn.bids"))
				{
					int score = -1;
					// turn.bids lists the bids allowed; the one from 0 to hand size it leaves out
					// (the last seat's) is the forbidden bid, or -1 if none.
					List<string> strings = new List<string>(data.attrStr("turn.bids").Split(','));
					// Example: with a hand of 3 and "turn.bids" = "0,1,3", 2 is left out, so score
					// is 2. If every number is listed, score stays -1. When several numbers are
					// missing, the highest one is kept.
					for (int n = 0; n <= place.hand().cardCount(); n++)
					{
						if (!strings.Contains("" + n))
						{
							score = n;
						}
					}
					place.offerBet(0, 0, place.hand().cardCount(), score);
					return;
				}
			}
			else
				if (model.m_state == VELDETOJoker.stateGame)
			{
				if (!data.isNode("turn"))
				{
					return;
				}

				// Allowed cards arrive as local ids. They are converted to standard ids and looked
				// up in the local hand before being offered.
				if (data.isAttr("turn.cards"))
				{
					ArrayList cardStrs = new ArrayList();
					foreach (string cardStr in data.attrStr("turn.cards").Split(','))
					{
						string cardStrOut = model.cardLocalToStandard(LGCommon.stringToInt(cardStr)).ToString();
						cardStrs.Add(cardStrOut);
					}
					string cardStrsOut = LGCommon.arrayToString(cardStrs, ",");
					VELDETOCardSet cards = place.hand().cardsUse(cardStrsOut);
					place.offerCards(0, cards);
				}
			}
		}

		/// <summary>
		/// Applies another place's move according to the state. In the trump stage, a trump above 0
		/// sets the model trump and gives the local place its held-back cards from m_cardSet. In
		/// bidding, a bid sets this place's order. In play, a card above 0 is played from the hand,
		/// and a "turn.bid" above 0 with it shows the joker tip.
		/// </summary>
		protected void turnMakeUser(LGData data, VELDETOJokerPlace placePlayer)
		{
			VELDETOJoker model = m_model as VELDETOJoker;
			if (model.m_state == VELDETOJoker.stateTrump)
			{
				if (data.attrInt("turn.trump") > 0)
				{
					model.m_trump.m_id = model.cardLocalToStandard(data.attrInt("turn.trump"));
					if (model.m_trump.m_view != null)
					{
						(model.m_trump.m_view as ILGVCardTrump).update();
					}
					model.m_needTrump = false;

					if (model.m_cardSet != null && model.m_cardSet.Length > 0 && model.placeMy() != null)
					{
						VELDETOCardSet cards = model.m_deck.cardsUse(model.m_cardSet);

						(model.placeMy() as VELDETOJokerPlaceMy).getCards(0.01f, cards);
						model.m_cardSet = null;
					}
				}
			}
			else
				if (model.m_state == VELDETOJoker.stateBid)
			{
				if (data.isAttr("turn.bid"))
				{
					placePlayer.m_scoreOrder = data.attrInt("turn.bid");
				}
			}
			else
				if (model.m_state == VELDETOJoker.stateGame)
			{
				if (data.attrInt("turn.card") > 0)
				{
					VELDETOCard card = placePlayer.hand().cardUse(model.cardLocalToStandard(data.attrInt("turn.card")));
					placePlayer.turnCard(0, card);
					if (data.attrInt("turn.bid") > 0)
					{
						model.m_joker.showJokerTip(data.attrInt("turn.bid"));
					}
				}
			}

			// A trick is resolved when the field holds one card per place or m_vzatka is already
			// set. The place's trick count is updated and the joker tip hidden, and the winner
			// takes placeCount cards from the field. A "turn.bullet_end" of 1 is stored on the
			// model.
			if (model.m_state == VELDETOJoker.stateGame)
			{
				if (m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
				{
					placePlayer.m_scoreRound = data.attrInt("place.trick");
					model.m_joker.hideJokerTip();
					if (data.attrInt("place.is_loop_winner") == 1)
					{
						m_vzatka = true;
						placePlayer.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
					}
					else
					{
						placePlayer.loseTrick();
					}
					model.m_bulletEnd = data.attrInt("turn.bullet_end") == 1;
				}
			}
		}

		/// <summary>
		/// Local-place counterpart of turnMakeUser with the same steps. Here the held-back cards
		/// are dealt to this place once a trump is chosen.
		/// </summary>
		protected void turnMakeUserMy(LGData data, VELDETOJokerPlaceMy place)
		{
			VELDETOJoker model = m_model as VELDETOJoker;
			if (model.m_state == VELDETOJoker.stateTrump)
			{
				if (data.attrInt("turn.trump") > 0)
				{
					model.m_trump.m_id = model.cardLocalToStandard(data.attrInt("turn.trump"));
					if (model.m_trump.m_view != null)
					{
						(model.m_trump.m_view as ILGVCardTrump).update();
					}
					model.m_needTrump = false;
					VELDETOCardSet cards = model.m_deck.cardsUse(model.m_cardSet);
					place.getCards(0.01f, cards);
					model.m_cardSet = null;
				}
			}
			else
				if (model.m_state == VELDETOJoker.stateBid)
			{
				if (data.isAttr("turn.bid"))
				{
					place.m_scoreOrder = data.attrInt("turn.bid");
				}
			}
			else
				if (model.m_state == VELDETOJoker.stateGame)
			{
				if (data.attrInt("turn.card") > 0)
				{
					VELDETOCard card = place.hand().cardUse(model.cardLocalToStandard(data.attrInt("turn.card")));
					place.turnCard(0, card);
					if (data.attrInt("turn.bid") > 0)
					{
						model.m_joker.showJokerTip(data.attrInt("turn.bid"));
					}
				}
			}
			if (model.m_state == VELDETOJoker.stateGame)
			{
				if (m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
				{
					place.m_scoreRound = data.attrInt("place.trick");
					model.m_joker.hideJokerTip();
					if (data.attrInt("place.is_loop_winner") == 1)
					{
						m_vzatka = true;
						place.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
					}
					else
					{
						place.loseTrick();
					}
					model.m_bulletEnd = data.attrInt("turn.bullet_end") == 1;
				}
			}
		}

		/// <summary>
		/// Runs for places that did not move in this message. Only during play, and only when the
		/// trick is complete, it records the trick count and either gives the cards to the winner
		/// or marks a lost trick. It leaves the joker tip and m_bulletEnd alone.
		/// </summary>
		protected void turnMakeEcho(LGData data, VELDETOJokerPlace placePlayer)
		{
			VELDETOJoker model = m_model as VELDETOJoker;
			if (model.m_state == VELDETOJoker.stateGame)
			{
				if (m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
				{
					placePlayer.m_scoreRound = data.attrInt("place.trick");
					if (data.attrInt("place.is_loop_winner") == 1)
					{
						m_vzatka = true;
						placePlayer.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
					}
					else
					{
						placePlayer.loseTrick();
					}
				}
			}
		}

		/// <summary>
		/// Local-place counterpart of turnMakeEcho with the same steps.
		/// </summary>
		protected void turnMakeEchoMy(LGData data, VELDETOJokerPlaceMy place)
		{
			VELDETOJoker model = m_model as VELDETOJoker;
			if (model.m_state == VELDETOJoker.stateGame)
			{
				if (m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
				{
					place.m_scoreRound = data.attrInt("place.trick");
					if (data.attrInt("place.is_loop_winner") == 1)
					{
						m_vzatka = true;
						place.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
					}
					else
					{
						place.loseTrick();
					}
				}
			}
		}
		#endregion
	}
}
