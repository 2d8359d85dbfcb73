/*
 * Turns server XML messages for a card table into changes on a VELDETOPref model and its place
 * objects. LGAPref creates the model and game view, and the base class then calls its overrides.
 * Round begin deals a fresh 32-card deck. Turn offers and moves refresh every place from the
 * 'users' children before acting, and round results build a score table. Turn handling branches on
 * the model's m_state, which is set from 'turn.gamestate' before the per-place handlers run and
 * may be replaced from 'newstate' during or after them. Handlers for the local place
 * (VELDETOPrefPlaceMy) show prompts, other places' moves are replayed, and echo handlers only
 * collect finished tricks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

using SELSALIO.Models;
using SELSALIO.Views;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Pref.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Pref.Context;
using SELSALIO.Game.Pref.Convention;
using SELSALIO.Game.Common.Result;

namespace SELSALIO.Game.Pref
{
	/// <summary>
	/// Most base callbacks are overridden with empty bodies or plain base calls; only creation,
	/// round flow, results and turns carry game logic.
	/// </summary>
	public class LGAPref : LGGameCentralizedBase
	{
		/// <summary>
		/// Replaces any model or view left from an earlier creation, logging each leftover. It then
		/// builds a fresh VELDETOPref model and loads the game view before base.onCreate runs, so
		/// the base starts with both already set. Returns false only when base.onCreate fails.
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

			m_model = new VELDETOPref();
			m_view = (window as EVRONIAGameWindow).LoadGameView();

			if (!base.onCreate()) return false;

			return true;
		}

		protected override void onDestroy()
		{
			base.onDestroy();
		}


		/// <summary>
		/// The convention is filled by loadConvention before it is handed back, so the base class
		/// only ever receives a loaded convention.
		/// </summary>
		protected sealed override SELSALIO.Game.Common.Convention.VELDETOGameConvention onConventionReceive(LGData data)
		{
			VELDETOPrefConvention convention = new VELDETOPrefConvention(gameHandle());
			convention.loadConvention(data);
			return convention;
		}

		protected sealed override SELSALIO.Game.Common.Context.VELDETOGameContext onContextReceive(LGData data)
		{
			return new VELDETOPrefContext(null, data);
		}

		protected sealed override void onAnalyseTableData(LGData data)
		{
			base.onAnalyseTableData(data);
		}


		protected override int onIntention(int intention)
		{
			return base.onIntention(intention);
		}

		protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
		{
			base.onEnterAsCreator(error, table, data);
		}

		protected sealed override void onLeaveAsCreator(LGError error)
		{
			base.onLeaveAsCreator(error);
		}

		/// <summary>
		/// Role and membership callbacks take no action in this class; place data for play comes
		/// from the turn and round messages instead.
		/// </summary>
		protected sealed override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data)
		{
		}

		protected sealed override void onLeaveAsWaiter(LGError error)
		{
		}

		protected sealed override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data)
		{
		}

		protected sealed override void onLeaveAsPlayer(LGError error)
		{
		}

		protected sealed override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data)
		{
		}

		protected sealed override void onLeaveAsWatcher(LGError error)
		{
		}


		protected sealed override void onWaiterEnter(LGError error, VELDETOUser user)
		{
		}

		protected sealed override void onWaiterLeave(LGError error, VELDETOUser user)
		{
		}

		protected sealed override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place)
		{
		}

		protected sealed override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place)
		{
		}

		protected sealed override void onWatcherEnter(LGError error, VELDETOUser user)
		{
		}

		protected sealed override void onWatcherLeave(LGError error, VELDETOUser user)
		{
		}


		/// <summary>
		/// Game and round start or end offers, votes and game begin or end take no action here.
		/// </summary>
		protected sealed override void onGameBeginOffer(LGError error)
		{
		}

		protected sealed override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote)
		{
		}

		protected sealed override void onGameBegin(LGError error, LGData data)
		{
		}

		protected sealed override void onGameEnd(LGError error, LGData data)
		{
		}

		protected override VELDETOGameResult onGameResultReceive(LGData data)
		{
			return base.onGameResultReceive(data);
		}


		protected override void onRoundBeginOffer(LGError error)
		{
		}

		protected override void onRoundBeginVote(LGError error, VELDETOPlace place, bool vote)
		{
		}

		/// <summary>
		/// Starts a round and does nothing at all on error. The deck is reset to 32 cards and the
		/// state to LGPrefStateTorgovlya before any place draws, so each place deals from a full
		/// deck.
		/// </summary>
		protected override void onRoundBegin(LGError error, LGData data)
		{
			if (error != null) return;

			VELDETOPref m = m_model as VELDETOPref;
			m.m_deck.clean();
			m.m_deck.fill(32);
			m.m_state = VELDETOPref.LGPrefState.LGPrefStateTorgovlya;

			LGData gameData = data.node("game");
			m.m_countRaspasyRound = gameData.attrInt("board.passround");

			LGData usersData = data.node("users");
			// The place index follows the child position in 'users', not a count of 'user' nodes,
			// so a non-user child still uses up an index. With the children user, other, user, the
			// second user goes to placeAt(2).
			for (int i = 0; i < usersData.nodeCount(); ++i)
			{
				LGData userData = usersData.node(i);
				if (!userData.isName("user")) continue;

				ILGMPrefPlace place = m.placeAt(i) as ILGMPrefPlace;
				place.updatePlaceModelByXmlData(userData);
				// Each place takes its XML data first, then draws its cards after a 0.01 s delay.
				place.getCardsFromDeckWithDelay(0.01f);
			}

			LGApplication.app().sounds().playCardDeal(0.0f, 1.0f);
		}

		/// <summary>
		/// Withdraws any pending self-game request of the local place, skipped when there is none.
		/// It then unschedules every pending event, so nothing scheduled during the round runs
		/// after it ends.
		/// </summary>
		protected override void onRoundEnd(LGError error, LGData data)
		{
			VELDETOPrefPlaceMy my = (m_model as VELDETOPref).placeMy() as VELDETOPrefPlaceMy;
			if (my != null) { my.cancelRequestSelfGame(); }

			eventUnscheduleAll();
		}

		/// <summary>
		/// Builds the round result. It refreshes each place from the 'users' nodes, finds the top
		/// game score, then adds one row for each of place ids 1 to 3 holding user, round score,
		/// label key, game score and winner key.
		/// </summary>
		protected override VELDETOGameRoundResult onRoundResultReceive(LGData data)
		{
			VELDETOPref m = m_model as VELDETOPref;
			VELDETOGameRoundResult result = SELSALIO.Game.Common.Result.VELDETOGameRoundResult.result();

			LGData usersData = data.node("users");
			for (int i = 0; i < usersData.nodeCount(); ++i)
			{
				LGData userData = usersData.node(i);
				if (!userData.isName("user")) continue;

				ILGMPrefPlace place = m.placeAt(i) as ILGMPrefPlace;
				place.updatePlaceModelByXmlData(userData);
			}

			// The strict comparison keeps the first place with the highest m_scoreGame, so scores
			// 5, 12, 12 give winnerIndex 1. Starting at -1 means a score of -1 or lower never
			// wins, and the winner key needs a score above zero anyway.
			int winnerScore = -1;
			int winnerIndex = -1;
			for (int i = 0; i < m.m_places.Count; ++i)
			{
				ILGMPrefPlace place = m.m_places[i] as ILGMPrefPlace;
				if (winnerScore < place.m_scoreGame)
				{
					winnerScore = place.m_scoreGame;
					winnerIndex = i;
				}
			}

			// Ids 1 to 3 are matched to list indices 0 to 2 through winnerIndex + 1. With
			// winnerIndex 1, only the place with id 2 can get 'pref.game.game_vyigryvaet', and
			// only if its game score is positive. A self-game label takes priority over the
			// exit-without-3 label, and other places get an empty label.
			for (int j = 1; j <= 3; ++j)
			{
				ILGMPrefPlace place = m.placeById(j) as ILGMPrefPlace;
				if (place.m_selfGame)
					result.add
					(
						place.m_user.m_user, 
						place.m_scoreRound, 
						"pref.game.round_self_game", place.m_scoreGame, 
						place.m_scoreGame > 0 && j == winnerIndex + 1 ? "pref.game.game_vyigryvaet" : ""
					);
				else if (place.m_order == VELDETOPref.LGPrefOrder.LGPrefOrderExitWithout3)
					result.add
					(
						place.m_user.m_user, 
						place.m_scoreRound, 
						"pref.game.round_exit_without3",
						place.m_scoreGame,
						place.m_scoreGame > 0 && j == winnerIndex + 1 ? "pref.game.game_vyigryvaet" : ""
					);
				else
					result.add
					(
						place.m_user.m_user, 
						place.m_scoreRound, 
						"", 
						place.m_scoreGame, 
						place.m_scoreGame > 0 && j == winnerIndex + 1 ? "pref.game.game_vyigryvaet" : ""
					);
			}

			return result;
		}


		/// <summary>
		/// Surrender and draw callbacks take no action here.
		/// </summary>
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


		/// <summary>
		/// Handles offers in three passes over 'users'. First every place model is refreshed, then
		/// nodes with a 'turn' child get their offer handled, then the rest get echo calls.
		/// Refreshing everything first means each offer handler sees current data for every player.
		/// </summary>
		protected override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
		{
			LGData usersData = data.node("users");
			
			for (int i = 0; i < usersData.nodeCount(); ++i)
			{
				LGData userData = usersData.node(i);
				if (!userData.isName("user")) continue;
				
				// places is indexed by child position in 'users', and the model place is then
				// looked up by id; places unknown to the model are skipped.
				VELDETOPlace place = places[i];
				VELDETOGamePlace localPlace = m_model.placeById(place.m_id);
				if (localPlace == null) { continue; }

				(localPlace as ILGMPrefPlace).updatePlaceModelByXmlData(userData);
			}

			for (int i = 0; i < usersData.nodeCount(); ++i)
			{
				LGData userData = usersData.node(i);
				if (!userData.isName("user")) continue;
				if (userData.node("turn") == null) continue;

				VELDETOPlace place = places[i];
				VELDETOGamePlace localPlace = m_model.placeById(place.m_id);
				if (localPlace == null) { continue; }

				// The game state comes from this node before dispatch, so the offer handler
				// branches on the state the server reports.
				if (userData.isNode("turn"))
				{
					(m_model as VELDETOPref).m_state = (VELDETOPref.LGPrefState)userData.attrInt("turn.gamestate");
				}

				if (localPlace.isMyPlace())
					turnOfferUserMy(userData, localPlace as VELDETOPrefPlaceMy);
				else 
					turnOfferUser(userData, localPlace as VELDETOPrefPlace);
			}

			for (int i = 0; i < usersData.nodeCount(); ++i)
			{ 
				LGData userData = usersData.node(i);
				if (!userData.isName("user")) continue;
				if (userData.node("turn") != null) continue;

				VELDETOPlace place = places[i];
				VELDETOGamePlace localPlace = m_model.placeById(place.m_id);
				if (localPlace == null) { continue; }

				if (localPlace.isMyPlace())
					turnOfferEchoMy(userData, localPlace as VELDETOPrefPlaceMy);
				else
					turnOfferEcho(userData, localPlace as VELDETOPrefPlace);
			}
		}

		/// <summary>
		/// Handles an offer to a single place and returns early when there is no 'user' node or the
		/// place is unknown. The state is set from 'turn.gamestate' before the model update, and
		/// the offer handler runs only when a 'turn' child exists.
		/// </summary>
		protected override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
		{
			LGData playerData = data.node("user");
			if (playerData == null) return;

			VELDETOGamePlace localPlace = m_model.placeById(place.m_id);
			if (localPlace == null) { return; }

			if (playerData.isNode("turn"))
			{
				(m_model as VELDETOPref).m_state = (VELDETOPref.LGPrefState)playerData.attrInt("turn.gamestate");
			}
			
			(localPlace as ILGMPrefPlace).updatePlaceModelByXmlData(playerData);

			if (playerData.isNode("turn"))
			{
				if (localPlace.isMyPlace()) 					
					turnOfferUserMy(playerData, localPlace as VELDETOPrefPlaceMy);
				else 
					turnOfferUser(playerData, localPlace as VELDETOPrefPlace);
			}
		}

		/// <summary>
		/// Offer cancels and the move callback without a place take no action; moves are handled by
		/// the overload that receives the acting place.
		/// </summary>
		protected override void onTurnOfferCancel(LGError error, VELDETOPlace place)
		{
		}

		protected override void onTurnMake(LGError error, LGData data)
		{
		}
		
		/// <summary>
		/// Applies a move made by place, and only logs on error. Pass one refreshes every place by
		/// child index. Pass two runs the move handler only for the child whose index gives place's
		/// id and whose node has a 'turn'. Pass three sends echoes to the other places that have no
		/// 'turn'.
		/// </summary>
		protected override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
		{
			if (error != null)
			{
				logMsg("ERROR in LGAPref::onTurnMake");
				return;
			}


			VELDETOPref m = m_model as VELDETOPref;

			// These capture 'turn.newstate' from the acting node so the new state is applied only
			// at the end, after the move and echo handlers have run under the move's own
			// 'turn.gamestate'.
			bool             newState     = false;
			VELDETOPref.LGPrefState nextState    = VELDETOPref.LGPrefState.LGPrefStateNone;

			for (int i = 0; i < data.nodeCount(); ++i)
			{
				LGData userData = data.node(i);
				if( userData.isName("user")) 
				{
					VELDETOGamePlace localPlace = m_model.placeAt(i);
					if (localPlace==null)continue;
					
					(localPlace as ILGMPrefPlace).updatePlaceModelByXmlData(userData);
				}
			}

			for (int i = 0; i < data.nodeCount(); ++i)
			{
				LGData userData = data.node(i);
				if (!userData.isName("user")||userData.node("turn")==null) { continue; }

				VELDETOGamePlace localPlace = m_model.placeAt(i);
				if (localPlace==null || localPlace.m_id!=place.m_id)continue;


				(m_model as VELDETOPref).m_state = (VELDETOPref.LGPrefState)userData.attrInt("turn.gamestate");

				if (localPlace.isMyPlace())
					turnMakeUserMy(userData, localPlace as VELDETOPrefPlaceMy);
				else 
					turnMakeUser(userData, localPlace as VELDETOPrefPlace);

				// nextState is read even when the attribute is missing; it only takes effect when
				// newState is true.
				newState = userData.isAttr("turn.newstate");
				nextState = (VELDETOPref.LGPrefState)userData.attrInt("turn.newstate");
			}

			for (int i = 0; i < data.nodeCount(); ++i)
			{
				LGData userData = data.node(i);
				if (!userData.isName("user")) continue;
				if (userData.node("turn") != null) continue;

				VELDETOGamePlace localPlace = m_model.placeAt(i);
				// The acting place is excluded even if its node lacks 'turn', so it never gets an
				// echo of its own move.
				if (localPlace == null || localPlace.m_id==place.m_id) { continue; }

				if (localPlace.isMyPlace())
					turnMakeEchoMy(userData, localPlace as VELDETOPrefPlaceMy);
				else 
					turnMakeEcho(userData, localPlace as VELDETOPrefPlace);
			}

			// This replaces any state set inside the handlers; without 'turn.newstate', whatever
			// the handlers left stays.
			if (newState) m.m_state = nextState;
		}

		/// <summary>
		/// Reacts to an offer made to another place, and only in LGPrefStateGame. In a Raspasy game
		/// with a 'widow' attribute, it opens the first listed id from the deck unless m_prikup
		/// already holds it. It then withdraws any self-game request of the local place.
		/// </summary>
		protected void turnOfferUser(LGData data, VELDETOPrefPlace place)
		{
			VELDETOPref          m        = m_model as VELDETOPref;
			LGData           turnData = data.node("turn");

			if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateGame)
			{
				if (m.m_gameType==VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy && turnData.isAttr("widow"))
				{
					// Only the first id of the comma list is used, so a 'widow' value of "14,22"
					// opens card 14.
					int cardInt = LGCommon.stringToInt(turnData.attrStr("widow").Split(',')[0]);
					if (m.m_prikup.cardFind(cardInt) == null)
					{
						VELDETOCard card = m.m_deck.cardUse(cardInt);
						m.openRaspasyPrikupCardWithDelay(card, 0.01f);
					}
				}

				VELDETOPrefPlaceMy my = m.placeMy() as VELDETOPrefPlaceMy;
				if (my != null) my.cancelRequestSelfGame();
			}
		}

		/// <summary>
		/// Shows the local place's prompt for the current state, fed from the 'turn' node. That is
		/// the minimum bid plus 'lockmin' in bidding, taking the widow in LGPrefStateSnos, the
		/// minimum order in LGPrefStateZakaz, and comma-separated 'variant' lists in the selection
		/// states.
		/// </summary>
		protected void turnOfferUserMy(LGData data, VELDETOPrefPlaceMy place)
		{
			VELDETOPref m = m_model as VELDETOPref;
			LGData turnData = data.node("turn");

			if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
			{
				VELDETOPref.LGPrefOrder minBidAllowed = (VELDETOPref.LGPrefOrder)turnData.attrInt("min_order");
				int misereFlag = turnData.attrInt("lockmin");

				place.offerBidFromMinBidWithMisere(minBidAllowed, misereFlag);
			}

			// widow select

			else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos)
			{
				if (turnData.isAttr("pulling"))
				{
					// The widow is taken with a 2 s delay only when the server marks this turn
					// with 'pulling'.
					place.getPrikupCardsWithDelay(2.0f);
				}
			}

			// first bid

			else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateZakaz)
			{
				VELDETOPref.LGPrefOrder minOrderAllowed = (VELDETOPref.LGPrefOrder)turnData.attrInt("min_order");
				// Here lockmin is read only for the log check, and the order offer uses min_order
				// alone.
				int misere = turnData.attrInt("lockmin");
				if (misere==0)logErr("Misere flag should be equal to 1!");

				place.offerOrderFromMinOrder(minOrderAllowed);
			}

			// misere select

			else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
			{
				// Split(',') keeps every token, so an empty 'variant' gives a list holding one
				// empty string.
				List<string> cards = turnData.attrStr("variant").Split(',').ToList();
				place.offerMisereSelect(cards);
			}

			// whist

			else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateWhist)
			{
				List<string> cards = turnData.attrStr("variant").Split(',').ToList();
				place.offerWhistOrPass(cards);
			}

			// pass or open

			else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateOpenOrClose)
			{
				List<string> cards = turnData.attrStr("variant").Split(',').ToList();
				place.offerOpenOrClose(cards);
			}

			// hit and self game

			else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateGame)
			{
				// With 'other', the offered 'set' cards come from the pass place's hand instead of
				// the local one. When getPassPlace returns null, nothing is offered.
				ILGMPrefPlace place_pass = m.getPassPlace();

				if (turnData.isAttr("other"))
				{
					if (place_pass != null)
					{
						VELDETOCardSet cards = place_pass.hand().cardsUse(turnData.attrStr("set"));
						place_pass.offerHitCardsWithDelay(cards, 0.01f);
					}
				}
				else
				{
					VELDETOCardSet cards = place.hand().cardsUse(turnData.attrStr("set"));
					place.offerHitCardsWithDelay(cards, 0.01f);
				}

				// Same widow handling as turnOfferUser; the m_prikup check keeps a card that
				// either path already opened from being opened twice.
				if (m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy && turnData.isAttr("widow"))
				{
					int cardInt = LGCommon.stringToInt(turnData.attrStr("widow").Split(',')[0]);
					if (m.m_prikup.cardFind(cardInt) == null)
					{
						VELDETOCard card = m.m_deck.cardUse(cardInt);
						m.openRaspasyPrikupCardWithDelay(card, 0.01f);
					}
				}

				// The 'button' text and the 'self' order are passed on so the local place can ask
				// for a self game after 0.01 s.
				if (turnData.isAttr("button"))
				{
					VELDETOPref.LGPrefOrder selfOrder = (VELDETOPref.LGPrefOrder)turnData.attrInt("self");
					place.mayRequestSelfGameWithDelay(turnData.attrStr("button"), selfOrder, 0.01f);
				}
			}
			else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateSelfGame)
			{
				// Acts only when 'order' is present, and aims the self-game offer at the place
				// that currently holds the turn.
				if (turnData.isAttr("order"))
				{
					VELDETOPrefPlace player_place = m.getTurnPlace() as VELDETOPrefPlace;

					place.offerSelfGameFromPlaceWithDelay(turnData.attrInt("order"), player_place, 0.01f);
				}
			}
		}

		protected void turnOfferEcho(LGData data, VELDETOPrefPlace place)
		{
		}

		protected void turnOfferEchoMy(LGData data, VELDETOPrefPlaceMy place)
		{
		}

		/// <summary>
		/// Replays another place's move according to m.m_state as read on entry; changing m_state
		/// inside a branch does not switch branches.
		/// </summary>
		protected void turnMakeUser(LGData data, VELDETOPrefPlace place)
		{
			VELDETOPref m = m_model as VELDETOPref;
			LGData turnData = data.node("turn");
			VELDETOPref.LGPrefState gameState = m.m_state;

			// bid

			if (gameState == VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
			{
				place.setBid((VELDETOPref.LGPrefOrder)turnData.attrInt("set"));
				m.m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;

				// Recomputes the table order as the largest m_order over all places by enum value.
				// Places holding None, A and B, with B the highest, leave m.m_order at B.
				foreach (ILGMPrefPlace p in m.m_places)
				{
					m.m_order = m.m_order > p.m_order ? m.m_order : p.m_order;
				}

				if (turnData.isAttr("newstate"))
				{
					m.m_state = (VELDETOPref.LGPrefState)turnData.attrInt("newstate");

					// widow select

					if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos)
					{
						string cards = turnData.attrStr("widow");
						// The widow is only drawn from the deck while the deck still holds cards;
						// a cardCountNoGap of 0 skips opening it.
						if (m.m_deck.cardCountNoGap() != 0)
						{
							VELDETOCardSet widow = m.m_deck.cardsUse(cards);
							m.openPrikupCardsWithDelay(widow, 0.01f);
						}
					}

					// misere or BIG-ONE

					else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateZakaz || m.m_state == VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
					{
						// Entering LGPrefStateZakaz or LGPrefStateMisereSelect empties the deck
						// without opening the widow.
						m.m_deck.clean();
					}
				}
			}

			// widow select

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateSnos)
			{
				if (turnData.isAttr("pulling"))
				{
					place.getPrikupCardsWithDelay(0.01f);
					// A misere order keeps the taken widow cards; every other order sends two hand
					// cards off after a 1 s delay.
					if (place.m_order != VELDETOPref.LGPrefOrder.LGPrefOrderMisere) {
						VELDETOCardSet cards = place.hand().cardsUseCount(2);
						place.snestiTwoCardsWithDelay(cards, 1.0f);
					}
				}
			}

			// first order

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateZakaz)
			{
				VELDETOPref.LGPrefOrder set = (VELDETOPref.LGPrefOrder)turnData.attrInt("set");
				// LGPrefOrderExitWithout3 is recorded on the place only and does not become the
				// table order.
				if (set != VELDETOPref.LGPrefOrder.LGPrefOrderExitWithout3)
				{
					place.setOrder(set);
					m.m_order = set;
				}
				else
				{
					place.setExitWithout3();
				}
			}

			// misere select

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
			{
				int set = turnData.attrInt("set");
				// A set of 1 maps to whist and 2 to pass; any other value changes nothing.
				if (set == 1) { place.whist(); }
				else if (set == 2) { place.pass(); };

				// When the state moves on and the declarer is not first hand, every place opens
				// the cards listed in its own m_cards.
				if (turnData.isAttr("newstate") && m.getDeclarerPlace().m_firstHand==false)
				{
					foreach (ILGMPrefPlace p in m.m_places)
					{
						p.openCards(p.hand().cardsUse(p.m_cards));
					}
				}
			}

			// whist

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateWhist)
			{
				VELDETOPref.LGPrefOrder set = (VELDETOPref.LGPrefOrder)turnData.attrInt("set");
				if (set == VELDETOPref.LGPrefOrder.LGPrefOrderWhist) { place.whist(); }
				else if (set == VELDETOPref.LGPrefOrder.LGPrefOrderHalfWhist) { place.halfWhist(); }
				else if (set == VELDETOPref.LGPrefOrder.LGPrefOrderPass) { place.pass(); }
			}

			// open or close

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateOpenOrClose)
			{
				// The 'set' value becomes the game type, which later decides open-card and widow
				// handling in LGPrefStateGame.
				m.m_gameType = (VELDETOPref.LGPrefGameType)turnData.attrInt("set");

				if (turnData.isAttr("pass"))
				{
					ILGMPrefPlace place_pass = m.getPassPlace();
					if (place_pass != null)
					{
						place_pass.openCards(place_pass.hand().cardsUse(turnData.attrStr("pass")));
					}

					if (turnData.isAttr("vist"))
					{
						ILGMPrefPlace place_whist = m.getWhistPlace();
						place_whist.openCards(place_whist.hand().cardsUse(turnData.attrStr("vist")));
					}
				}
			}

			// hit

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateGame)
			{
				// turnInt stays 0 when 'set' is absent; it is used in the misere append below
				// before 'set' is checked again.
				int turnInt = 0;
				if (turnData.isAttr("set")) { turnInt = turnData.attrInt("set"); }

				ILGMPrefPlace place_pass = m.getPassPlace();

				if (m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen || m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere)
				{

					if (turnData.isAttr("pass"))
					{
						place_pass.openCards(place_pass.hand().cardsUse(turnData.attrStr("pass")));

						if (turnData.isAttr("vist"))
						{
							ILGMPrefPlace place_whist = m.getWhistPlace();
							place_whist.openCards(place_whist.hand().cardsUse(turnData.attrStr("vist")));
						}

						if(m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere)
						{
							// Appends the played id to the comma list before opening, so an
							// m_cards of "5,9" with set 12 becomes "5,9,12".
							place.m_cards = place.m_cards + "," + turnInt.ToString();
							place.openCards(place.hand().cardsUse(place.m_cards));
						}
					}
				}


				if (turnData.isAttr("set"))
				{
					turnInt = turnData.attrInt("set");

					// With 'other', the card is played from the pass place's hand instead of the
					// acting place's.
					if (turnData.isAttr("other")){
						place_pass.hitCardWithDelay(place_pass.cardToHit(turnInt), 0.01f);
					}
					else
					{
						place.hitCardWithDelay(place.cardToHit(turnInt), 0.01f);
					}

					// When the refreshed model flags the place with m_vzyatkaWinner, three cards
					// from m_roundField go to it after 1.2 s. In a Raspasy game the open widow
					// card is cleared as well.
					if (place.m_vzyatkaWinner)
					{
						place.getVzyatkaWithDelay(m.m_roundField.cardsUseCount(3), 1.2f);

						if (m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy)
						{
							m.clearRaspasyPrikup();
						}
					}
				}
			}

			// self game

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateSelfGame)
			{
				if (turnData.isAttr("newstate"))
				{
					m.m_state = (VELDETOPref.LGPrefState)turnData.attrInt("newstate");

					// On a return to LGPrefStateGame with set 2, the local place drops its
					// self-game dialog for this place. It drops the waiting dialog when m_myTurn
					// is set and the offer otherwise.
					if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateGame && turnData.attrInt("set") == 2)
					{
						VELDETOPrefPlaceMy my = m.placeMy() as VELDETOPrefPlaceMy;
						if (my != null)
						{
							if (my.m_myTurn)
								my.cancelWaitForAnswerForSelfGameDueToReluctancePlace(place);
							else
								my.cancelOfferSelfGameDueToReluctancePlace(place);
						}
					}
				}
				else
				{
					// self game was canceled by any player

					int turnInt = turnData.attrInt("set");
				}
			}
		}

		/// <summary>
		/// Counterpart of turnMakeUser for the local place. LGPrefStateSnos does nothing here, and
		/// an own card is taken straight from the hand by id. A 'button' starts waiting for a
		/// self-game answer, and every LGPrefStateGame move withdraws the self-game request.
		/// </summary>
		protected void turnMakeUserMy(LGData data, VELDETOPrefPlaceMy place)
		{
			VELDETOPref m = m_model as VELDETOPref;
			LGData turnData = data.node("turn");
			VELDETOPref.LGPrefState gameState = m.m_state;

			// bid

			if (gameState == VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
			{
				place.setBid((VELDETOPref.LGPrefOrder)turnData.attrInt("set"));
				m.m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;

				foreach (ILGMPrefPlace p in m.m_places)
				{
					m.m_order = m.m_order > p.m_order ? m.m_order : p.m_order;
				}

				if (turnData.isAttr("newstate"))
				{
					m.m_state = (VELDETOPref.LGPrefState)turnData.attrInt("newstate");

					// widow select

					if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos)
					{
						string cards = turnData.attrStr("widow");

						if (m.m_deck.cardCountNoGap() != 0)
						{
							VELDETOCardSet widow = m.m_deck.cardsUse(cards);
							m.openPrikupCardsWithDelay(widow, 0.01f);
						}
					}
					else if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateZakaz || m.m_state == VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
					{
						m.m_deck.clean();
					}
				}
			}

			// widow select

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateSnos)
			{
			}

			// first order

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateZakaz)
			{
				VELDETOPref.LGPrefOrder set = (VELDETOPref.LGPrefOrder)turnData.attrInt("set");
				if (set != VELDETOPref.LGPrefOrder.LGPrefOrderExitWithout3)
				{
					place.setOrder(set);
					m.m_order = set;
				}
				else
				{
					place.setExitWithout3();
				}
			}

			// misere select

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
			{
				int set = turnData.attrInt("set");
				if (set == 1) { place.whist(); }
				else if (set == 2) { place.pass(); };

				if (turnData.isAttr("newstate") && m.getDeclarerPlace().m_firstHand==false)
				{
					foreach (ILGMPrefPlace p in m.m_places)
					{
						p.openCards(p.hand().cardsUse(p.m_cards));
					}
				}
			}

			// whist

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateWhist)
			{
				VELDETOPref.LGPrefOrder set = (VELDETOPref.LGPrefOrder)turnData.attrInt("set");
				if (set == VELDETOPref.LGPrefOrder.LGPrefOrderWhist) { place.whist(); }
				else if (set == VELDETOPref.LGPrefOrder.LGPrefOrderHalfWhist) { place.halfWhist(); }
				else if (set == VELDETOPref.LGPrefOrder.LGPrefOrderPass) { place.pass(); }
			}

			// open or close

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateOpenOrClose)
			{
				m.m_gameType = (VELDETOPref.LGPrefGameType)turnData.attrInt("set");

				if (turnData.isAttr("pass"))
				{
					ILGMPrefPlace place_pass = m.getPassPlace();
					if (place_pass != null)
					{
						place_pass.openCards(place_pass.hand().cardsUse(turnData.attrStr("pass")));
					}

					if (turnData.isAttr("vist"))
					{
						ILGMPrefPlace place_whist = m.getWhistPlace();
						place_whist.openCards(place_whist.hand().cardsUse(turnData.attrStr("vist")));
					}
				}
			}

			// hit

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateGame)
			{
				int turnInt = 0;
				if (turnData.isAttr("set")) { turnInt = turnData.attrInt("set"); }

				ILGMPrefPlace place_pass = m.getPassPlace();

				if (m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen || m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere)
				{

					if (turnData.isAttr("pass"))
					{
						place_pass.openCards(place_pass.hand().cardsUse(turnData.attrStr("pass")));

						if (turnData.isAttr("vist"))
						{
							ILGMPrefPlace place_whist = m.getWhistPlace();
							place_whist.openCards(place_whist.hand().cardsUse(turnData.attrStr("vist")));
						}
					}
				}


				if (turnData.isAttr("set"))
				{
					turnInt = turnData.attrInt("set");
					if (turnData.isAttr("other")){
						place_pass.hitCardWithDelay(place_pass.cardToHit(turnInt), 0.01f);
					}
					else
					{
						// Unlike turnMakeUser, the card is found in the local hand by its id
						// through cardUse.
						place.hitCardWithDelay(place.hand().cardUse(turnInt), 0.01f);
					}

					if (place.m_vzyatkaWinner)
					{
						place.getVzyatkaWithDelay(m.m_roundField.cardsUseCount(3), 1.2f);

						if (m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy)
						{
							m.clearRaspasyPrikup();
						}
					}
				}

				if (turnData.isAttr("button"))
				{
					// The 'button' value is read as an int here, while the offer side passes it on
					// as a string.
					place.waitForAnswerForSelfGame(turnData.attrInt("button"));
				}

				// Runs on every move in this state, after any wait has been set up.
				place.cancelRequestSelfGame();
			}

			// self game

			else if (gameState == VELDETOPref.LGPrefState.LGPrefStateSelfGame)
			{
				if (turnData.isAttr("newstate"))
				{
					m.m_state = (VELDETOPref.LGPrefState)turnData.attrInt("newstate");

					// if other offer me to take self-game and I've rejected it
					// I have to cancel all place-requests window on screen

					if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateGame && turnData.attrInt("set") == 2)
					{
						// With set 2, each other place that does not hold the turn drops its
						// self-game offer.
						foreach (ILGMPrefPlace pp in m.m_places)
						{
							if (!pp.isMyPlace() && !pp.m_myTurn) {
								(pp as VELDETOPrefPlace).cancelOfferSelfGameDueToReluctancePlace();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Echo for a place that did not move. It only collects the trick when the update pass
		/// flagged the place with m_vzyatkaWinner, using the same 1.2 s delay and Raspasy widow
		/// clearing as the move handlers.
		/// </summary>
		protected void turnMakeEcho(LGData data, VELDETOPrefPlace place)
		{
			VELDETOPref m = m_model as VELDETOPref;

			if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateGame)
			{
				if (place.m_vzyatkaWinner)
				{
					place.getVzyatkaWithDelay(m.m_roundField.cardsUseCount(3), 1.2f);

					if (m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy)
					{
						m.clearRaspasyPrikup();
					}
				}
			}
		}

		/// <summary>
		/// Same trick collection as turnMakeEcho, for the local place.
		/// </summary>
		protected void turnMakeEchoMy(LGData data, VELDETOPrefPlaceMy place)
		{
			VELDETOPref m = m_model as VELDETOPref;

			if (m.m_state == VELDETOPref.LGPrefState.LGPrefStateGame)
			{
				if (place.m_vzyatkaWinner)
				{
					place.getVzyatkaWithDelay(m.m_roundField.cardsUseCount(3), 1.2f);

					if (m.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy)
					{
						m.clearRaspasyPrikup();
					}
				}
			}
		}
	}
}
