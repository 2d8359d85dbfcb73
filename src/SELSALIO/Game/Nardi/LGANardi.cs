/*
 * Client-side controller for a Nardi table that turns server events into model changes and queued
 * view actions. onCreate replaces any leftover model and view with a fresh VELDETONardi model and
 * a view loaded from the game window, then calls the base. Server data arrives as LGData trees:
 * onRoundBegin fills every place and the board from the round context, while onTurnOffer and
 * onTurnMake find the place concerned and hand its data to turnOffer or turnMake. Those two read
 * the "turn" node's attributes in a fixed order, and the first match wins. A match either updates
 * model fields directly or wraps a view or model action in an LGCallback on the model's offer or
 * turn queue, usually also setting m_state. Each of them branches on whether the place is the
 * local player's (VELDETONardiPlaceMy) or another player's (VELDETONardiPlace).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Common.Place;
using SELSALIO.Common.Events;

using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Nardi.Data;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// m_model and m_view come from the base class; the methods below cast them to VELDETONardi and
	/// ILGVNardi before using game-specific members.
	/// </summary>
	public class LGANardi : LGGameCentralizedBase
	{
		/// <summary>
		/// The model and view are assigned before base.onCreate is called, and the result is false
		/// only when the base reports failure.
		/// </summary>
		protected override bool onCreate()
		{
			// A view left from an earlier create is logged and destroyed through the window before
			// a new one is loaded, and a leftover model gets the same treatment.
			if( m_view != null )
			{
				logErr( "onCreate% view is not null", "red" );
				window.destroyGameView();
				m_view = null;
			}
			if( m_model != null )
			{
				logErr( "onCreate% model is not null", "red" );
				m_model.destroy();
				m_model = null;
			}

			m_model = new VELDETONardi();
			m_view = (window as EVRONIAGameWindow).LoadGameView();

			if( !base.onCreate() )
				return false;
			
			return true;
		}

		protected override void onDestroy()
		{
			base.onDestroy();
		}

		protected sealed override void onEnterAsCreator( LGError error, VELDETOTable table, LGData data )
		{
			base.onEnterAsCreator( error, table, data );
		}

		/// <summary>
		/// On error the convention view is shown again. On success it is hidden, destroyed and the
		/// field set to null, so it is released only once.
		/// </summary>
		protected sealed override void onLeaveAsCreator( LGError error )
		{
			if( error != null )
			{
				m_conventionView.showConvention();
			}
			else
			{
				m_conventionView.hide();
				m_conventionView.destroy();
				m_conventionView = null;
			}
		}

		/// <summary>
		/// The Nardi convention is bound to this game's handle and filled from the received data
		/// before the base gets it.
		/// </summary>
		protected sealed override VELDETOGameConvention onConventionReceive( LGData data )
		{
			VELDETOGameConvention convention = new SELSALIO.Game.Nardi.Convention.VELDETONardiConvention( gameHandle() );
			convention.loadConvention( data );
			return convention;
		}

		protected sealed override VELDETOGameContext onContextReceive( LGData data )
		{
			return new VELDETONardiContext( null, data );
		}

		protected sealed override void onEnterAsWaiter( LGError error, VELDETOTable table, LGData data )
		{

		}

		protected sealed override void onLeaveAsWaiter( LGError error )
		{

		}

		protected sealed override void onEnterAsPlayer( LGError error, VELDETOTable table, LGData data )
		{

		}

		protected sealed override void onLeaveAsPlayer( LGError error )
		{

		}

		protected sealed override void onEnterAsWatcher( LGError error, VELDETOTable table, LGData data )
		{

		}

		protected sealed override void onLeaveAsWatcher( LGError error )
		{

		}

		protected sealed override void onWaiterEnter( LGError error, VELDETOUser user )
		{
		
		}

		protected sealed override void onWaiterLeave( LGError error, VELDETOUser user )
		{

		}

		protected sealed override void onPlayerEnter( LGError error, VELDETOUser user, VELDETOPlace place )
		{
		}

		protected sealed override void onPlayerLeave( LGError error, VELDETOUser user, VELDETOPlace place )
		{
		}

		protected sealed override void onWatcherEnter( LGError error, VELDETOUser user )
		{
		}

		protected sealed override void onWatcherLeave( LGError error, VELDETOUser user )
		{
		}

		protected sealed override void onGameBeginOffer( LGError error )
		{
		}

		protected sealed override void onGameBeginVote( LGError error, VELDETOPlace place, bool vote )
		{
		}

		protected sealed override void onGameBegin( LGError error, LGData data )
		{
		}

		protected sealed override void onGameEnd( LGError error, LGData data )
		{
		}

		/// <summary>
		/// The same begin sound also plays at the end of onRoundBegin.
		/// </summary>
		protected sealed override void onRoundBeginOffer( LGError error )
		{
			LGApplication.app().sounds().playGameBegin( 0F, 1F );
		}

		protected sealed override void onRoundBeginVote( LGError error, VELDETOPlace place, bool vote )
		{
		}

		/// LGData data --- <context>
		protected sealed override void onRoundBegin( LGError error, LGData data )
		{
			// A round start that carries an error changes nothing.
			if( error != null )
				return;

			// Each child's position in "users" is used as the place index. A non-"user" child is
			// skipped but still uses up an index. An id mismatch is only logged, and that node is
			// still parsed into the place.
			LGData place_context = data.node( "users" );
			for( int i = 0; i < place_context.nodeCount(); i++ )
			{
				LGData place_data = place_context.node( i );
				if( place_data.isName( "user" ) == false )
					continue;

				VELDETOGamePlace p = m_model.placeAt( i );

				if( p.m_user.m_id != place_data.attrInt( "id" ) )
				{
					logMsg("<color=red><b>onRoundBegin</b></color> invalid place order in context");
				}

				// The local place and the other places are parsed by their own types.
				if( p.isMyPlace() == true )
				{
					(p as VELDETONardiPlaceMy).parseData( place_data );
				}
				else
				{
					(p as VELDETONardiPlace).parseData( place_data );
				}
			}

			VELDETONardi nardi = m_model as VELDETONardi;

			// The board takes the local player's colour. With no local place, for example when
			// only watching, it falls back to colour 1.
			VELDETONardiPlaceMy p_my = nardi.placeMy() as VELDETONardiPlaceMy;
			if( p_my != null )
			{
				nardi.m_board.m_color = p_my.m_color;
			}
			else
			{
				nardi.m_board.m_color = 1;
			}

			// The board node is optional; without it the board keeps its current layout.
			LGData board_context = data.node( "game.board" );
			if( board_context != null )
			{
				nardi.parseBoard( board_context );
			}

			LGApplication.app().sounds().playGameBegin( 0F, 1F );
		}

		protected sealed override void onRoundEnd( LGError error, LGData data )
		{
		}

		protected sealed override VELDETOGameRoundResult onRoundResultReceive( LGData data ) { return null; }

		protected sealed override void onSurrenderOffer( LGError error )
		{
		}

		protected sealed override void onSurrenderVote( LGError error, VELDETOPlace place, bool vote )
		{
		}

		protected sealed override void onSurrender( LGError error )
		{
		}

		protected sealed override void onDrawOffer( LGError error, VELDETOPlace place )
		{
		}

		protected sealed override void onDrawVote( LGError error, VELDETOPlace place, bool vote )
		{
		}

		protected sealed override void onDraw( LGError error )
		{
		}

		/// <summary>
		/// The place is looked up by id, and an unknown id is ignored. Only the data's "user" node
		/// is passed on, and the error argument is not checked.
		/// </summary>
		protected sealed override void onTurnOffer( LGError error, LGData data, VELDETOPlace place )
		{
			LGData turn_context = data.node( "user" );

			VELDETOGamePlace p = m_model.placeById( place.m_id );
			if( p == null )
				return;

			turnOffer( turn_context, p );
		}

		protected sealed override void onTurnOffers( LGError error, LGData data, List< VELDETOPlace > places )
		{

		}

		protected sealed override void onTurnMake( LGError error, LGData data )
		{
		}

		/// <summary>
		/// Only the child at the index of the given place is processed, and only when it is a
		/// "user" node with a "turn" child. An id mismatch there stops the whole method without
		/// applying the turn.
		/// </summary>
		protected sealed override void onTurnMake( LGError error, LGData data, VELDETOPlace place )
		{
			if( data == null )
				return;
			for( int i = 0; i < data.nodeCount(); i++ )
			{
				LGData data_place = data.node( i );
				if( data_place.isName( "user" ) == false )
					continue;

				if( data_place.isNode( "turn" ) == false )
					continue;

				VELDETOGamePlace p = m_model.placeAt( i );
				if( p == null )
					continue;

				if( p.m_id != place.m_id )
					continue;

				if( p.m_user.m_id != data_place.attrInt( "id" ) )
				{
					logMsg("<color=red><b>onTurnMake</b></color> invalid place order in turn!");
					return;
				}

				turnMake( data_place, p );
			}
		}

		/// <summary>
		/// Before the turn is read, the round score is updated from the "game" node's "scoreraund"
		/// attribute when it is present.
		/// </summary>
		private void turnOffer( LGData data, VELDETOGamePlace p )
		{
			VELDETONardi nardi = m_model as VELDETONardi;
			ILGVNardi nardi_view = m_view as ILGVNardi;

			LGData game_data = data.node( "game" );

			if( game_data.isAttr( "scoreraund" ) == true )
			{
				p.m_scoreRound = game_data.attrInt( "scoreraund" );
			}

			LGData turn_data = data.node( "turn" );
			
			// For another player's place, a first-dice offer switches the model to the FirstDice
			// state and opens that place's first-dice window.
			if( p.isMyPlace() == false )
			{
				VELDETONardiPlace place = p as VELDETONardiPlace;

				if( turn_data.isAttr( "firstbrick" ) == true )
				{
					nardi.m_state = VELDETONardi.LGNardiState.LGNardiStateFirstDice;
					nardi_view.firstDiceWindowOfferToThePlace( place );
						
					return;
				}

				// A doubling offer from another player is handled only in a non-long game and only
				// when there is no local place.
				if( turn_data.isAttr( "upstake" ) == true )
				{
					if( nardi.isLong() == true )
						return;

					if( nardi.placeMy() != null )
						return;

					int upstake_seat = turn_data.attrInt( "upstake" );
					VELDETONardiPlace place_my = null;
					// The first place that differs from the offering one becomes the receiver. The
					// offerer then holds the cube and the receiver is marked as offered.
					foreach( VELDETONardiPlace pl in  nardi.m_places )
					{
						if( pl == place )
							continue;

						place_my = pl;
						break;
					}

					if( place_my != null )
					{
						place.m_doublingCube = true;
						place_my.m_doublingCube = false;
						place.m_doublingOffered = false;
						place_my.m_doublingOffered = true;
						
						// The view receives a list of the receiving place and the "upstake" seat
						// value, in that order.
						List<object> doubled_stakes_data = new List<object>{ place_my, upstake_seat };
						System.Action<object> action = o =>
						{
							nardi_view.showMessageWindowWithDoubledStakesData( o as List<object> ); 
						};

						LGCallback callback = LGCallback.lgCallback( nardi_view, action, doubled_stakes_data );

						nardi.addOfferToTheQueue( callback );
					}
				}
			}
			else
			{
				VELDETONardiPlaceMy place = p as VELDETONardiPlaceMy;

				// For the local place the checks run in this order: firstbrick, brick, upstake,
				// step, nostep.
				if( turn_data.isAttr( "firstbrick" ) == true )
				{
					nardi.m_state = VELDETONardi.LGNardiState.LGNardiStateFirstDice;
					nardi_view.firstDiceWindowOfferToTheMyPlace( place );
						
					return;
				}

				if( turn_data.isAttr( "brick" ) == true )
				{
					// In a long game, or when "stake" is absent, the player is simply offered a
					// roll. Otherwise a vote window asks whether to double the stake or roll.
					if( nardi.isLong() == true || turn_data.isAttr( "stake" ) == false )
					{
						System.Action<object> action = o =>
						{
							place.offerDice(); 
						};

						LGCallback callback = LGCallback.lgCallback( place, action );
						nardi.m_state = VELDETONardi.LGNardiState.LGNardiStateDice;
						nardi.addOfferToTheQueue( callback );

						return;
					}

					// While that vote is open the local place holds the cube and neither side is
					// marked as offered.
					place.m_doublingCube = true;
					nardi.opponent().m_doublingCube = false;
					place.m_doublingOffered = false;
					nardi.opponent().m_doublingOffered = false;
					
					System.Action<object> action_1 = o =>
					{
						nardi_view.showVoteWindowWithRequestDoubledStakesOrRollForPlace( o as VELDETONardiPlaceMy ); 
					};

					LGCallback callback_1 = LGCallback.lgCallback( nardi_view, action_1, place );
					nardi.m_state = VELDETONardi.LGNardiState.LGNardiStateVote;
					nardi.addOfferToTheQueue( callback_1 );

					return;
				}

				// offer doubled brick

				if( turn_data.isAttr( "upstake" ) == true )
				{
					if( nardi.isLong() == true )
						return;

					// A doubling offer to the local player gives the local place the cube and
					// marks the opponent as the one that offered.
					int upstake_seat = turn_data.attrInt( "upstake" );
					
					place.m_doublingCube = true;
					nardi.opponent().m_doublingCube = false;
					place.m_doublingOffered = false;
					nardi.opponent().m_doublingOffered = true;
					
					List<object> doubled_stakes_data = new List<object>{ place, upstake_seat };					
					
					System.Action<object> action = o =>
					{
						nardi_view.showVoteWindowWithOfferDoubledStakesForPlace( o as List<object> ); 
					};

					LGCallback callback = LGCallback.lgCallback( nardi_view, action, doubled_stakes_data );
					nardi.m_state = VELDETONardi.LGNardiState.LGNardiStateVote;
					nardi.addOfferToTheQueue( callback );

					return;
				}

				// "step" lists groups split by ';'. Each group starts with a checker position,
				// followed by the targets for that checker.
				if( turn_data.isAttr( "step" ) == true )
				{
					foreach( string s in turn_data.attr( "step" ).Split( ';' ) )
					{
						string[] steps = s.Split( ',' );
						int shashka_pos_index = LGCommon.stringToInt( steps[0] );
						// In a long game every target is a point. For colour 2, target 0 becomes
						// 25. For example, colour 2 with "24,20,0" gives pathAdd("24",20) and
						// pathAdd("24",25). The raw position string is passed unchanged.
						if( nardi.isLong() == true )
						{
							for( int i = 1; i < steps.Length; i++ )
							{
								int shashka_step_index = LGCommon.stringToInt( steps[i] );
								if( (place.m_color == 2) && (shashka_step_index == 0) )
								{
									shashka_step_index = 25;
								}
								nardi.m_board.pathAdd( steps[0], shashka_step_index );
							}
						}
						else
						{
							for( int i = 1; i < steps.Length; i++ )
							{
								// In a short game each target is "src:dst". Position and src 25
								// become 26 for colour 1 and 27 for colour 2, and src 0 for colour
								// 2 becomes 25.
								string[] doAndStepIndexes = steps[i].Split( ':' );

								int shashka_step_src_index = LGCommon.stringToInt( doAndStepIndexes[0] );
								int shashka_step_dst_index = LGCommon.stringToInt( doAndStepIndexes[1] );

								// correct generic index shashka pos index
								if( (place.m_color == 1) && (shashka_pos_index == 25) )
								{
									shashka_pos_index = 26;
								}
								if( (place.m_color == 2) && (shashka_pos_index == 25) )
								{
									shashka_pos_index = 27;
								}

								if( (place.m_color == 1) && (shashka_step_src_index == 25) )
								{
									shashka_step_src_index = 26;
								}
								if( (place.m_color == 2) && (shashka_step_src_index == 25) )
								{
									shashka_step_src_index = 27;
								}

								if( (place.m_color == 2) && (shashka_step_src_index == 0) )
								{
									shashka_step_src_index = 25;
								}

								// A non-zero dst adds a path that also removes, with -1; dst 0
								// adds a plain path. For example, colour 2 with "25,0:3" gives
								// pathWithDelAdd("27",25,-1).
								if( shashka_step_dst_index != 0 )
								{
									nardi.m_board.pathWithDelAdd( shashka_pos_index.ToString(), shashka_step_src_index, -1 );
								}
								else
								{
									nardi.m_board.pathAdd( shashka_pos_index.ToString(), shashka_step_src_index );
								}
							}
						}
					}
					
					// Checkers are activated only from the queue, after every path for this turn
					// has been added, and the state becomes Turn.
					System.Action<object> action = o =>
					{
						nardi.m_board.activateShashkas();
					};

					LGCallback callback = LGCallback.lgCallback( nardi.m_board, action );
					nardi.m_state = VELDETONardi.LGNardiState.LGNardiStateTurn;
					nardi.addOfferToTheQueue( callback );
					
					return;
				}

				// With no legal move, a no-step offer is queued and the state moves to Commit.
				if( turn_data.isAttr( "nostep" ) == true )
				{
					System.Action<object> action = o =>
					{
						place.offerNoStep(); 
					};

					LGCallback callback = LGCallback.lgCallback( place, action );
					nardi.m_state = VELDETONardi.LGNardiState.LGNardiStateCommit;
					nardi.addOfferToTheQueue( callback );

					return;
				}
			}
		}

		/// <summary>
		/// Applies the result of a turn: the round score first, then the first matching "turn"
		/// attribute, split by local or other place.
		/// </summary>
		private void turnMake( LGData data, VELDETOGamePlace p )
		{
			VELDETONardi nardi = m_model as VELDETONardi;
			ILGVNardi nardi_view = m_view as ILGVNardi;

			LGData game = data.node("game");

			if( game.isAttr( "scoreraund" ) == true )
			{
				p.m_scoreRound = game.attrInt( "scoreraund" );
			}

			LGData turn_data = data.node( "turn" );

			if( p.isMyPlace() == false )
			{
				VELDETONardiPlace place = p as VELDETONardiPlace;

				// The first-die value is stored on the place before the window shows it, and the
				// "retry" flag is passed along to that window.
				if( turn_data.isAttr( "firstbrick" ) == true )
				{
					int first_dice_value = turn_data.attrInt( "firstbrick" );
					bool retry = turn_data.isAttr( "retry" );
					place.m_firstDice = first_dice_value;
					nardi_view.firstDiceWindowTurnToThePlaceWithRetry( first_dice_value, place, retry );

					return;
				}

				// When an answer is present, the stake takes the "value" attribute whatever the
				// answer is. The cube view is refreshed only for a non-zero answer.
				if( turn_data.isAttr( "upstake" ) == true )
				{
					if( turn_data.isAttr( "upstakeanswer" ) == true )
					{
						int upstake_answer = turn_data.attrInt( "upstakeanswer" );
						nardi.m_stake = turn_data.attrInt( "value" );
						if( upstake_answer != 0 )
						{
							nardi_view.updateDoublingCube();
							return;
						}
					}

					return;
				}

				if( turn_data.isAttr( "brick" ) == true )
				{
					// The two dice come packed as one number: 35 gives m_dice1 = 3 and m_dice2 =
					// 5. The packed value is what the queued roll animation receives.
					int dices = turn_data.attrInt( "brick" );
					place.m_dice1 = dices / 10;
					place.m_dice2 = dices % 10;

					System.Action<object> action = o =>
					{
						nardi_view.rollDices( (int)o ); 
					};

					LGCallback callback = LGCallback.lgCallback( nardi_view, action, dices );
					nardi.addTurnToTheQueue( callback );

					return;
				}

				if( turn_data.isAttr( "step" ) == true )
				{
					// do not process
					// process it after confirm 

					return;
				}

				if( turn_data.isAttr( "set" ) == true )
				{
					// The set is applied from the turn queue, with a list of the turn node and the
					// place.
					List<object> data_with_set = new List<object>{ turn_data, place };

					System.Action<object> action = o =>
					{
						nardi.doTurnWithSet( o as List<object> ); 
					};

					LGCallback callback = LGCallback.lgCallback( nardi, action, data_with_set );
					nardi.addTurnToTheQueue( callback );

					return;
				}
			}
			else
			{
				VELDETONardiPlaceMy place = p as VELDETONardiPlaceMy;

				if( turn_data.isAttr( "firstbrick" ) == true )
				{
					int first_dice_value = turn_data.attrInt( "firstbrick" );
					bool retry = turn_data.isAttr( "retry" );
					place.m_firstDice = first_dice_value;
					nardi_view.firstDiceWindowTurnToTheMyPlaceWithRetry( first_dice_value, place, retry );

					return;
				}

				// A doubling result without an answer passes the cube to the opponent, but only if
				// the local place was the one marked as offered.
				if( turn_data.isAttr( "upstake" ) == true )
				{
					if( turn_data.isAttr( "upstakeanswer" ) == true )
					{
						int upstake_answer = turn_data.attrInt( "upstakeanswer" );
						nardi.m_stake = turn_data.attrInt( "value" );
						if( upstake_answer != 0 )
						{
							nardi_view.updateDoublingCube();
							return;
						}
					}
					else
					{
						if( place.m_doublingOffered == true )
						{
							place.m_doublingCube = false;
							nardi.opponent().m_doublingCube = true;

							return;
						}
						
					}

					return;
				}

				if( turn_data.isAttr( "brick" ) == true )
				{
					int dices = turn_data.attrInt( "brick" );
					place.m_dice1 = dices / 10;
					place.m_dice2 = dices % 10;

					System.Action<object> action = o =>
					{
						nardi_view.rollDices( (int)o ); 
					};

					LGCallback callback = LGCallback.lgCallback( nardi_view, action, dices );
					nardi.addTurnToTheQueue( callback );

					return;
				}

				// The local player's step is applied at once rather than through the turn queue.
				if( turn_data.isAttr( "step" ) == true )
				{
					nardi.doTurnWithStep();

					return;
				}

				if( turn_data.isAttr( "set" ) == true )
				{
					// don't process. wait user's action

					return;
				}

				// Rollback and back turns are queued with a list of the turn node and the local
				// place for the model to apply.
				if( turn_data.isAttr( "rollback" ) == true )
				{
					List<object> data_with_rollback = new List<object>{ turn_data, place };

					System.Action<object> action = o =>
					{
						nardi.doTurnWithRollBack( o as List<object> ); 
					};

					LGCallback callback = LGCallback.lgCallback( nardi, action, data_with_rollback );
					nardi.addTurnToTheQueue( callback );

					return;
				}

				if( turn_data.isAttr( "back" ) == true )
				{
					List<object> data_with_back = new List<object>{ turn_data, place };

					System.Action<object> action = o =>
					{
						nardi.doTurnWithBack( o as List<object> ); 
					};

					LGCallback callback = LGCallback.lgCallback( nardi, action, data_with_back );
					nardi.addTurnToTheQueue( callback );

					return;
				}
			}
		}
	};
};
