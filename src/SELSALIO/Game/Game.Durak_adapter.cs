/*
 * Runs the client-side table of a Durak card game for up to six seats. It deals cards, checks and
 * applies the turn, take, pass and phase messages that every client receives, and works out which
 * cards each seat may play next. Local actions are only broadcast. Shared state changes when the
 * echo reaches onReceive, which calls the matching *Make method, then setAvail or a round-end
 * helper, then saveRecoverData. Actions that arrive before the deal are packed into m_queue and
 * replayed by onLoadRecoverData. Seats are 0-based internally and 1-based in the public accessors
 * and *Make arguments.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Game.Durak.Convention;
using System.Collections.Generic;

namespace SELSALIO.Game
{
	namespace Durak
	{
		/// <summary>
		/// Game subclass that holds the Durak table state. Seats are addressed by index 0..5
		/// through placeAt. m_current is the seat leading the round, and m_next is the seat that
		/// must cover cards or take them.
		/// </summary>
		public class VELDETODurak : VELDETOGame
		{
            /// <summary>
            /// Set by beginGame. Until then every *Make call queues its action instead of applying
            /// it, and the saveRecoverData overload writes only the team flag.
            /// </summary>
            private bool m_gameInfo = false;

			/// <summary>
			/// Maps a card id to the field slots it may be played into at this step. It is rebuilt
			/// by setAvail, setAvailFirst, setAvailTake and the round-end helpers. Each list is
			/// created with at least one slot.
			/// </summary>
			private Dictionary<int, List<int>> m_avail;
			/// <summary>
			/// Seat indices barred from throwing in under the near-only or team rules. Cleared on
			/// every setAvail and setAvailTake rebuild.
			/// </summary>
			private List<int> m_skip;
			/// <summary>
			/// Flat list of (seat index, finishing rank) pairs, appended in the order seats empty
			/// their hands, so its count is twice the number of ranked seats.
			/// </summary>
			private List<int> m_winners;
			/// <summary>
			/// Actions received before the deal, each packed into one int. The encodings are chosen
			/// in turnMake, takeMake, passMake and phaseMake and decoded in onLoadRecoverData.
			/// </summary>
			private List<int> m_queue;
			/// <summary>
			/// Next finishing rank to hand out. It starts at 1 and grows by the number of seats
			/// ranked together, so seats that empty on the same refill share one rank.
			/// </summary>
			private int m_ctr;
			/// <summary>
			/// Snapshot of m_ctr and m_winners taken by onSendSurrenderBefore or draw, so that
			/// onSendSurrenderAfter can undo the provisional ranking.
			/// </summary>
			private int m_ctrBackup;
			private List<int> m_backup;
            /// <summary>
            /// True once the deck, including the trump card, has been drawn out. While true the
            /// trump view hides its card.
            /// </summary>
            private bool m_empty;
			/// <summary>
			/// Lowest trump id that chose the opening seat, passed to the view. The first card
			/// played resets it to -1.
			/// </summary>
			private int m_showstart;
			/// <summary>
			/// 1 while the defending seat is taking, 0 otherwise. fillHands and the initial deal
			/// clear it.
			/// </summary>
			private int m_takes;
			/// <summary>
			/// Id of the trump card. The card is kept out of the deck list and is only put back
			/// when fillHands finds the deck empty.
			/// </summary>
			private int m_kozyrpiece;
			private SELSALIO.Game.Common.Card.LGCardSuit m_kozyrsuite;
			/// <summary>
			/// Cards left to draw as last computed. The round-end helpers add one while the trump
			/// card has not yet been drawn.
			/// </summary>
			private int m_deckcount;
			/// <summary>
			/// Seat index of the attacker. current() adds 1.
			/// </summary>
			private int m_current;
			/// <summary>
			/// Seat index of the defender, the only seat whose cards can cover field cards and the
			/// only one allowed to take.
			/// </summary>
			private int m_next;
			/// <summary>
			/// Seat allowed to act under priority-pass rules. m_prepriority keeps the attacker, so
			/// priority can be handed back after a cover or a take.
			/// </summary>
			private int m_priority;
			private int m_prepriority;
			/// <summary>
			/// Team mode: seats whose indices have the same parity are treated as partners in every
			/// team check.
			/// </summary>
			private bool m_team;
			/// <summary>
			/// Enables throw-ins through isInAdd. gameTypeSet sets it to true for every type.
			/// </summary>
			private bool m_isPodkidnoy;
			/// <summary>
			/// When set, the defender may pass the attack on with a card of matching rank; isInMove
			/// decides whether that is possible.
			/// </summary>
			private bool m_isPerevodnoy;
			/// <summary>
			/// Priority-pass mode: one seat at a time may act, tracked by m_priority. Turning it on
			/// also turns m_autoend off.
			/// </summary>
			private bool m_priorityPass;
			/// <summary>
			/// Restricts throw-ins to the attacker and the seat after the defender.
			/// </summary>
			private bool m_addnearonly;
			/// <summary>
			/// Quick mode: the game ends as soon as any seat is ranked, and the winnings are split
			/// evenly among the tied seats.
			/// </summary>
			private bool m_quick;
			/// <summary>
			/// Piece limits in cards. The field holds cards in pairs, so isInAdd compares twice
			/// these values against the field count.
			/// </summary>
			private int m_maxPiecesInFirstTurn;
			private int m_maxPiecesInTurn;
			private int m_maxPiecesInThrowin;
			/// <summary>
			/// Round phase. The deal sets 2, or 3 with priority pass. endTake and endTurn set 0.
			/// phaseMake moves 0 to 1 and 3 to 2. turnMake moves 0 to 1, 3 to 2 and 1 to 2 when the
			/// plays call for it.
			/// </summary>
			private int m_phase;
			/// <summary>
			/// Pass votes counted in the current step. m_passedPlayers is a bitmask over seat
			/// indices. Both reset when a new card lands or a take starts.
			/// </summary>
			private int m_passes;
			private int m_passedPlayers;
			/// <summary>
			/// Set by pass() when the local seat passes by hand. hasAvailableMoves then reports
			/// nothing to do for a non-defender.
			/// </summary>
			public bool m_passed;
			/// <summary>
			/// Lets the client send pass or take on its own when the local seat has no card to
			/// play.
			/// </summary>
			public bool m_autoend;

			/// <summary>
			/// Cards are drawn from the end of the deck list. The field stores pairs: an attack
			/// card at an even slot and its cover at the next odd slot, with null for a slot not
			/// yet covered.
			/// </summary>
			public VELDETOCardDeck m_deck;
			public VELDETOCardTrash m_trash;
			public VELDETOCardField m_field;
			public VELDETOCardTrump m_trump;

			/// <summary>
			/// Returns the live dictionary itself. Callers see every later rebuild and must not
			/// keep it across steps expecting a snapshot.
			/// </summary>
			public Dictionary<int, List<int>> getAvail()
			{
				return (m_avail);
			}

			/// <summary>
			/// Wraps a model seat in a Durak place bound to this game. A null model gives a seat
			/// with id 0 and no user. The two non-null branches build the same object.
			/// </summary>
			public sealed override VELDETOGamePlace placeNew(SELSALIO.Models.VELDETOPlace place)
			{
				VELDETOGamePlace makedPlace;

				if (null == place)
				{
					makedPlace = new VELDETODurakPlace(0, place, null);
				}
				else if (place.isMyPlace())
				{
					makedPlace = new VELDETODurakPlace(place.m_id, place, place.m_user);
				}
				else
				{
					makedPlace = new VELDETODurakPlace(place.m_id, place, place.m_user);
				}

				makedPlace.m_game = this;

				return (makedPlace);
			}

			/// <summary>
			/// Returns false when the convention is not a Durak one, before any card container is
			/// created. The queue and skip lists are allocated first because messages can be queued
			/// before the deal.
			/// </summary>
			protected override sealed bool onCreate()
			{
				m_queue = new List<int> ();
				m_skip = new List<int> ();

				VELDETODurakConvention convention = m_convention as VELDETODurakConvention;

				if (null == convention)
				{
					return (false);
				}

				// Deck size follows the convention value: 2 gives 24 cards, 3 gives 52, and
				// anything else gives 36.
				m_deck = VELDETOCardDeck.deck(2 == convention.m_deck ? 24 : (3 == convention.m_deck ? 52 : 36));
				m_trash =  VELDETOCardTrash.trash();
				m_field = VELDETOCardField.field();
				// Two rows match the attack/cover pair layout that every slot calculation in this
				// class assumes.
				m_field.m_rows = 2;
				m_trump = VELDETOCardTrump.trump(0);
				m_autoend = true;

				return (true);
			}

			/// <summary>
			/// Does nothing for seat id 1. Otherwise it moves one deck card onto the field. If the
			/// deck is empty, it refills the deck and clears the trash instead of moving a card.
			/// </summary>
			protected override sealed void onTurnMake(bool make, VELDETOGamePlace place)
			{
				if(1 == place.m_id)
				{
					return;
				}

				if (0 == m_deck.cardCount())
				{
					m_deck.fill(3);
					m_trash.clean ();
					return;
				}

				VELDETOCard card = m_deck.cardUse (4);
				card.move (m_field);
			}

			/// <summary>
			/// Returns the adapter to idle and empties every card container, so the next
			/// ShuffleDeck starts from an empty table.
			/// </summary>
			protected override sealed void onGameEnd(VELDETOGameResult result)
			{
				(m_adapterHelper as LGADurak).m_state = LGADurak.LGADurakState.LGADurakStateIdle;

				m_field.clean ();
				m_trash.clean ();
				m_deck.clean ();
				m_trump.clean ();
			}

			/// <summary>
			/// Turns auto-end on, then acts only if the client joined as a player, has no legal
			/// move and is not yet ranked. In that case the defender takes and any other seat
			/// passes.
			/// </summary>
			public void onOptions()
			{
				m_autoend = true;

				if ((m_autoend) && (LGAHelper.LGAJoinType.LGAJoinTypeGame == m_adapterHelper.m_joinType))
				{
					if (!hasAvailableMoves() && (0 == placeMy().m_scoreGame))
					{
						// next() is 1-based, the same numbering as m_myPlace, so the two can be
						// compared directly.
						if (m_adapterHelper.m_myPlace != next())
						{
							pass2();
							return;
						}

						take();
					}
				}
			}

            /// <summary>
            /// Broadcasts a card play. Nothing changes locally until the message comes back through
            /// onReceive. The player is sent 0-based.
            /// </summary>
            public void turn(int card, int place)
            {
								LGData data = LGData.lgData ("Turn");
								data.attrAddInt ("card", card);
								data.attrAddInt ("place", place);
								data.attrAddInt ("player", m_adapterHelper.m_myPlace - 1);
								// Even slots below 11 are attack slots, so such a play is marked
								// adding. If the slot is filled by the time the message is
								// applied, onReceive tries later even slots. For example, if slot
								// 4 is taken it tries 6, 8 and 10.
								if ((place < 11) && (0 == place % 2))
								{
									data.attrAdd ("adding", "yes");
								}
								(m_adapterHelper as LGADurak).gameSendAll (data);
            }

            /// <summary>
            /// Broadcasts the local seat's take and blocks the action button on the local view.
            /// </summary>
            public void take()
            {
                LGData data = LGData.lgData("Take");
                data.attrAddInt("player", m_adapterHelper.m_myPlace - 1);
                (m_adapterHelper as LGADurak).gameSendAll(data);

                (placeMy().m_view as ILGVDurakPlaceMy).blockButton();
            }

            /// <summary>
            /// Broadcasts a pass vote without setting m_passed. The automatic paths use this, so
            /// the seat can still be offered later throw-ins.
            /// </summary>
            public void pass2()
            {
                LGData data = LGData.lgData("Pass");
                data.attrAddInt("player", m_adapterHelper.m_myPlace - 1);
                (m_adapterHelper as LGADurak).gameSendAll(data);

                (placeMy().m_view as ILGVDurakPlaceMy).blockButton();
            }

            /// <summary>
            /// Pass by hand: sends the same message and also sets m_passed, so hasAvailableMoves
            /// stops offering moves to this seat.
            /// </summary>
            public void pass()
            {
							pass2();
							m_passed = true;
            }

            /// <summary>
            /// Broadcasts a phase request. phaseMake accepts it only from the attacker in phase 0
            /// or 3.
            /// </summary>
            public void phase()
            {
                LGData data = LGData.lgData("Phase");
                data.attrAddInt("player", m_adapterHelper.m_myPlace - 1);
                (m_adapterHelper as LGADurak).gameSendAll(data);

                (placeMy().m_view as ILGVDurakPlaceMy).blockButton();
            }

            /// <summary>
            /// These accessors turn 0-based seat indices into the 1-based numbering used by
            /// m_myPlace and the *Make methods.
            /// </summary>
            public int current()
            {
                return (m_current + 1);
            }

            public int next()
            {
                return (m_next + 1);
            }

            public int priority()
            {
                return (m_priority + 1);
            }

            public int prepriority()
            {
                return (m_prepriority + 1);
            }

            public int getphase()
            {
                return (m_phase);
            }

            public int takes()
            {
                return (m_takes);
            }

            /// <summary>
            /// In quick mode the game ends once any seat has a rank. Otherwise it ends when
            /// attacker and defender are the same seat, which getNext produces when no other
            /// occupied seat still holds cards.
            /// </summary>
            public bool isGameEnd()
            {
                if (m_quick)
                {
                    foreach (VELDETODurakPlace place in m_places)
                    {
                        if (0 < place.m_scoreGame)
                        {
                            return true;
                        }
                    }

                    return false;
                }
                else
                {
                    return (m_current == m_next);
                }
            }

            public bool isEmpty()
            {
                return (m_empty);
            }

            public void teamsSet(bool team)
            {
                m_team = team;
            }

            /// <summary>
            /// Turning priority pass on also turns auto-end off. Turning it off leaves m_autoend
            /// unchanged.
            /// </summary>
            public void prioritySet(bool f)
            {
                m_priorityPass = f;

                if (f)
                {
                    m_autoend = false;
                }
            }

            public void addnearonlySet(bool f)
            {
                m_addnearonly = f;
            }

            public void quickSet(bool f)
            {
                m_quick = f;
            }

            /// <summary>
            /// Sets the throw-in limits: 5 cards in the first round, 6 afterwards and 6 while the
            /// defender takes. Type 2 enables transfers. Type 3 enables transfers and raises the
            /// limit during a take to 36. Any other type disables transfers.
            /// </summary>
            public void gameTypeSet(int type)
            {
                m_isPodkidnoy = true;
                m_maxPiecesInFirstTurn = 5;
                m_maxPiecesInTurn = 6;
                m_maxPiecesInThrowin = 6;

                if (2 == type)
                {
					m_isPerevodnoy = true;
                }
                else if (3 == type)
                {
                    m_maxPiecesInThrowin = 36;
                    m_isPerevodnoy = true;
                }
                else
                {
					m_isPerevodnoy = false;
                }
            }

			/// <summary>
			/// If shuffleTry returns data, that data is broadcast to every client. A null result
			/// makes the adapter shuffle again instead.
			/// </summary>
			protected override sealed void onShuffle(LGError error, string data)
			{
				LGData recover = m_deck.shuffleTry(data);

				if (recover != null)
				{
					(m_adapterHelper as LGADurak).gameSendAll(recover);
					return;
				}

				(m_adapterHelper as LGADurak).doShuffle();
			}

			/// <summary>
			/// Handles every broadcast game message by name. Each branch applies the action with a
			/// *Make method and saves recovery data on success. For the local seat it may then
			/// answer on its own with phase, pass or take when nothing is left to play.
			/// </summary>
			protected override sealed void onReceive(LGError error, LGData data)
			{
				if (data.name().Equals("ShuffleDeck"))
				{
					// A second ShuffleDeck during play is ignored, so hands are not dealt twice.
					if (LGADurak.LGADurakState.LGADurakStatePlay == (m_adapterHelper as LGADurak).m_state)
					{
						return;
					}

					(m_adapterHelper as LGADurak).m_state = LGADurak.LGADurakState.LGADurakStatePlay;
					if (beginGame(data))
					{
						saveRecoverData ();
					}
				}
				else if (data.name().Equals("Turn"))
				{
					int card = data.attrInt("card");
					int place = data.attrInt("place");
					// Player numbers on the wire are 0-based, and the *Make methods take 1-based
					// numbers.
					int player = data.attrInt("player") + 1;

					bool f = turnMake(card, place, player);
					if (f)
					{
						saveRecoverData ();
					}
					else if (data.isAttr("adding"))
					{
						// An adding play whose slot was already filled is retried on each later
						// even slot below 11 until one accepts it.
						place = place + 2;

						while (11 > place)
						{
							f = turnMake (card, place, player);

							if (f)
							{
								break;
							}

							place = place + 2;
						}

						if (f)
						{
							saveRecoverData ();
						}
						else
						{
							// No slot accepted the card, so the sender's hand view is restored.
							restoreHand (player - 1);
						}
					}
					else
					{
						restoreHand (player - 1);
					}

					if (null != placeMy())
					{
						// In phases 0 and 3, the attacker who holds priority and has nothing left
						// to play moves the round on by sending phase.
						if ((0 == m_phase) || (3 == m_phase))
						{
							if ((m_priorityPass) && (m_gameInfo) && (0 == m_avail.Count) && (m_priority == (m_adapterHelper.m_myPlace - 1)))
							{
								phase();
								return;
							}
						}

						// The automatic answer applies when auto-end is on, or the local seat is
						// barred from throwing in, or its hand is empty, or in team play it is the
						// defender's partner.
						if ((m_autoend) ||
							(m_skip.Contains(m_adapterHelper.m_myPlace - 1)) ||
							(0 == (placeMy() as VELDETODurakPlace).m_hand.cardCount()) ||
							((((m_convention as VELDETODurakConvention).m_teamplay) && ((m_adapterHelper.m_myPlace % 2) == (next() % 2)) && (m_adapterHelper.m_myPlace != next()))))
						{
							// With nothing to play and no rank yet, the defender takes and any
							// other seat passes.
							if (!hasAvailableMoves() && (0 == placeMy().m_scoreGame))
							{
								if (next() == m_adapterHelper.m_myPlace)
								{
									take();
									return;
								}

								pass2();
							}
						}
					}
				}
				else if (data.name().Equals("Take"))
				{
					int player = data.attrInt("player") + 1;

					// takeStart and the save run only when takeMake accepted the take.
					if (takeMake(player))
					{
						(m_view as ILGVDurak).takeStart();
						saveRecoverData();
					}

					// After a take, a seat that cannot throw in passes on its own, so the vote
					// count in passMake can complete and end the take.
					if ((null != placeMy()) &&
						((m_autoend) ||
						(m_skip.Contains(m_adapterHelper.m_myPlace - 1)) ||
						(0 == (placeMy() as VELDETODurakPlace).m_hand.cardCount()) ||
						((((m_convention as VELDETODurakConvention).m_teamplay) && ((m_adapterHelper.m_myPlace % 2) == (next() % 2)) && (m_adapterHelper.m_myPlace != next())))))
					{
						if (!hasAvailableMoves() && (0 == placeMy().m_scoreGame))
						{
							pass2();
						}
					}
				}
				else if (data.name().Equals("Phase"))
				{
					int player = data.attrInt("player") + 1;

					if (phaseMake(player))
					{
						saveRecoverData();
					}

					// After a phase change the same automatic pass check runs, this time without
					// the take option.
					if ((null != placeMy()) &&
						((m_autoend) ||
						(m_skip.Contains(m_adapterHelper.m_myPlace - 1)) ||
						(0 == (placeMy() as VELDETODurakPlace).m_hand.cardCount()) ||
						((((m_convention as VELDETODurakConvention).m_teamplay) && ((m_adapterHelper.m_myPlace % 2) == (next() % 2)) && (m_adapterHelper.m_myPlace != next())))))
					{
						if (!hasAvailableMoves() && (0 == placeMy().m_scoreGame))
						{
							pass2();
						}
					}
				}
				else if (data.name().Equals("Pass"))
				{
					int player = data.attrInt("player") + 1;
					// passMake returns true when the vote ended the round or moved priority on.
					bool f = passMake(player);

					// The state is switched before the save, so the recovery record already shows
					// the game as finished.
					if (f && isGameEnd())
					{
						(m_adapterHelper as LGADurak).m_state = LGADurak.LGADurakState.LGADurakStateAfterEnd;
					}

					// In a running non-team game, a local seat that already has a rank reports
					// itself missing once. gameIsMiss prevents a repeat.
					if (f && (null != placeMy()) && (!isGameEnd()) && (!m_team) && (0 < placeMy().m_scoreGame) && (!(m_adapterHelper as LGADurak).gameIsMiss()))
					{
						(m_adapterHelper as LGADurak).gameSendMiss(placeMy().m_id);
					}

					// Saved even when the vote was refused.
					saveRecoverData ();

					// Game end is announced only after the save.
					if (f && isGameEnd())
					{
						(m_adapterHelper as LGADurak).gameSendGameEnd();
					}
				}
			}

			/// <summary>
			/// Builds the full recovery record: the adapter state, the table state from the
			/// overload, and, once the adapter is past the connected state, one player node for
			/// each seated user with its miss flag.
			/// </summary>
			public void saveRecoverData ()
			{
				LGData data = LGData.lgData("RecoverData");

				data.attrAddInt("state", (int)(m_adapterHelper as LGADurak).m_state);
				data = saveRecoverData(data);

				if ((m_adapterHelper as LGADurak).m_state > LGADurak.LGADurakState.LGADurakStateConnected)
				{
					foreach (VELDETODurakPlace place in m_places)
					{
						if (place.m_user != null)
						{
							LGData place_data = LGData.lgData("player");

							place_data.attrAddInt("id", place.m_user.m_id);
							place_data.attrAddInt("place", place.m_id);
							place_data.attrAddInt("misser", (VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss == place.m_state) ? 1 : 0);

							data.nodeAdd(place_data);
						}
					}
				}

				(m_adapterHelper as LGADurak).gameSaveRecoverData (data);
			}

			/// <summary>
			/// Appends the table state to d. Card lists become numbered attributes c0, c1 and so
			/// on, and field gaps are written as 0. m_avail is flattened into alternating
			/// attributes: card 12 allowed on slots 1 and 3 gives c0=12 and c1="1,3". Before the
			/// deal only the team flag is written.
			/// </summary>
			public LGData saveRecoverData (LGData d)
			{
				d.attrAdd("team", m_team ? "1" : "0");

				if (!m_gameInfo)
				{
					return (d);
				}

				d.attrAddInt("phase", m_phase);
				d.attrAddInt("passes", m_passes);
				d.attrAddInt("throwin", m_maxPiecesInTurn);
				d.attrAddInt("passedPlayers", m_passedPlayers);

				d.attrAddInt("takes", m_takes);
				d.attrAddInt("empty", m_empty ? 1 : 0);
				d.attrAddInt("ctr", m_ctr);
				d.attrAddInt("showstart", m_showstart);

				LGData deckCards = new LGData("deck");
				for (int i = 0; i < m_deck.cardCount () ; ++i)
				{
					deckCards.attrAddInt("c" + i.ToString(), m_deck.cardAt(i).m_id);
				}
				d.nodeAdd(deckCards);

				LGData winningdata = new LGData("winners");
				for (int i = 0; i < m_winners.Count; ++i)
				{
					winningdata.attrAddInt("w" + i.ToString(), m_winners[i]);
				}
				d.nodeAdd(winningdata);

				LGData datanode = new LGData("gameInfo");

				datanode.attrAddInt("current", m_current);
				datanode.attrAddInt("next", m_next);
				datanode.attrAddInt("priority", m_priority);
				datanode.attrAddInt("prepriority", m_prepriority);

				// Each existing seat's hand goes into a node named user plus the seat index.
				for (int j = 0; j < 6; ++j)
				{
					if (placeAt(j) != null)
					{
						LGData usernode = new LGData("user" + j.ToString());

						for (int i = 0; i < (placeAt(j) as VELDETODurakPlace).m_hand.cardCount () ; ++i)
						{
							usernode.attrAddInt("c" + i.ToString(), (placeAt(j) as VELDETODurakPlace).m_hand.cardAt(i).m_id);
						}

						datanode.nodeAdd(usernode);
					}
				}

				LGData tabledata = new LGData("table");
				for (int i = 0; i < m_field.cardCount () ; ++i)
				{
					// Gap slots are saved as 0, and onLoadRecoverData turns 0 back into a gap
					// card.
					tabledata.attrAddInt("c" + i.ToString(), m_field.cardAt(i) == null ? 0 : m_field.cardAt(i).m_id);
				}
				datanode.nodeAdd(tabledata);

				//Kozyr
				LGData deckdata = new LGData("deckInfo");

				deckdata.attrAddInt("kozyr", m_kozyrpiece);
				// length stores m_deckcount, which may include the undrawn trump card, not the
				// live deck count.
				deckdata.attrAddInt("length", m_deckcount);

				datanode.nodeAdd(deckdata);

				LGData availNode = new LGData("avail");

				int cnt = 0;
				foreach (int id in m_avail.Keys)
				{
					availNode.attrAddInt("c" + cnt.ToString(), id);
					cnt++;
					// Every m_avail list is created with at least one slot, so element 0 always
					// exists.
					string ds = m_avail[id][0].ToString();
					for (int i = 1; i < m_avail[id].Count; i++)
					{
						ds = ds + "," + m_avail[id][i].ToString();
					}
					availNode.attrAdd("c" + cnt.ToString(), ds);
					cnt++;
				}

				datanode.nodeAdd(availNode);

				d.nodeAdd(datanode);

				return (d);
			}

			/// <summary>
			/// Rebuilds the table from a saved RecoverData node. It resets through beginGame,
			/// restores the counters, deck, field, trump, m_avail and ranks, replays queued
			/// actions, passes for a stuck local seat and sends a TimerAsk. It logs and returns
			/// early if gameInfo or ctr is missing.
			/// </summary>
			protected override sealed void onLoadRecoverData(LGError error, LGData data, bool immediate)
			{
				logMsg("VELDETODurak apply actual recover data");

				if (!(data != null && data.node("RecoverData") != null && data.node("RecoverData").node("gameInfo") != null))
				{
					logMsg("VELDETODurak fail recover data 1" + (null == data ? "" : data.toString()));
					return;
				}
				else
				{
					data = data.node("RecoverData");
				}

				// beginGame must run first. It sets m_gameInfo, so the replayed actions below are
				// applied instead of being queued again, and it allocates m_avail and m_winners.
				beginGame();

				m_team = (0 == data.attrInt("team") ? false : true);

				if (!data.isAttr("ctr"))
				{
					logMsg("VELDETODurak fail recover data 2" + data.toString());
					return;
				}

				m_phase = data.attrInt("phase");
				m_passes = data.attrInt("passes");
				// throwin is optional. Without it m_maxPiecesInTurn keeps its current value.
				if (data.isAttr("throwin"))
				{
					m_maxPiecesInTurn = data.attrInt("throwin");
				}
				m_passedPlayers = data.attrInt("passedPlayers");
				m_takes = data.attrInt("takes");
				m_ctr = data.attrInt("ctr");
				m_empty = (0 == data.attrInt("empty")) ? false : true;
				m_showstart = data.attrInt("showstart");

				LGData dnode = data.node("gameInfo");
				m_current = dnode.attrInt("current");
				m_next = dnode.attrInt("next");
				m_priority = dnode.attrInt("priority");
				m_prepriority = dnode.attrInt("prepriority");

				m_deck.fill(0);

				// Saved deck cards are moved back in index order until the first missing cN
				// attribute.
				for (int i = 0; data.node("deck").isAttr("c" + i.ToString()) ; ++i)
				{
					VELDETOCard card = VELDETOCard.card (data.node("deck").attrInt("c" + i.ToString()));
					card.move(m_deck);
				}

				LGData fieldNode = data.node("gameInfo").node("table");

				for (int i = 0; fieldNode.isAttr("c" + i.ToString()) ; ++i)
				{
					// A saved 0 becomes a gap card, so slot positions stay in line with the slot
					// numbers stored in m_avail.
					VELDETOCard card = (0 == fieldNode.attrInt("c" + i.ToString())) ? VELDETOCard.gap() : VELDETOCard.card (fieldNode.attrInt("c" + i.ToString()));
					card.move(m_field, i);
				}

				logMsg("FIELD SET" + m_field.cardCount().ToString());

				m_kozyrpiece = dnode.node ("deckInfo").attrInt ("kozyr");
				m_kozyrsuite = VELDETOCard.card (m_kozyrpiece).m_suit;
				m_deckcount = m_deck.cardCount();

				m_trump.m_id = m_kozyrpiece;
				if (null != m_trump.m_view)
				{
					(m_trump.m_view as ILGVCardTrump).m_showCard = !m_empty;
					(m_trump.m_view as ILGVCardTrump).update();
				}

				m_avail.Clear ();
				LGData availNode = data.node("gameInfo").node("avail");
				// Attributes come in id/list pairs, so the index steps by 2 and the list is split
				// on commas.
				for (int i = 0; availNode.isAttr("c" + i.ToString()) ; i += 2)
				{
					int id = availNode.attrInt("c" + i.ToString()); 
					string[] aid = availNode.attrStr("c" + (i + 1).ToString()).Split(',');
					List<int> l = new List<int>();
					for (int j = 0; j < aid.Length; j++)
					{
						l.Add(LGCommon.stringToInt(aid[j]));
					}
					m_avail.Add(id, l);
				}

				// Winner pairs are read two attributes at a time. Each ranked seat gets its score
				// back and, if occupied, the miss state.
				for (int i = 0; data.node("winners").isAttr("w" + i.ToString()) ; i += 2)
				{
					m_winners.Add(data.node("winners").attrInt("w" + i.ToString()));
					m_winners.Add(data.node("winners").attrInt("w" + (i + 1).ToString()));

					placeAt(data.node("winners").attrInt("w" + i.ToString())).m_scoreGame = data.node("winners").attrInt("w" + (i + 1).ToString());

					if(placeAt(data.node("winners").attrInt("w" + i.ToString())).isOccupy())
					{
						placeAt(data.node("winners").attrInt("w" + i.ToString())).m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
					}
				}

				// Queued actions are replayed oldest first and decoded by range. -1000 or lower is
				// a phase (-3000 is player 3). Other negatives are a pass. Values above 1000 are a
				// turn packed as card*1000 + slot*10 + seat index (17032 is card 17, slot 3,
				// player 3). The rest is a take by 1-based player.
				while (0 < m_queue.Count)
				{
					if (m_queue[0] <= -1000)
					{
						phaseMake(-m_queue[0] / 1000);
					}
					else if (m_queue[0] < 0)
					{
						passMake(-m_queue[0]);
					}
					else if (m_queue[0] > 1000)
					{
						turnMake(m_queue[0] / 1000, (m_queue[0] % 1000) / 10, m_queue[0] % 10 + 1);
					}
					else
					{
						takeMake(m_queue[0]);
					}

					m_queue.RemoveAt (0);
				}

				if (null != placeMy ())
				{
					if (null != placeMy ().m_view)
					{
						(placeMy ().m_view as ILGVDurakPlaceMy).updateDurak ();
					}

					// A restored local seat with nothing to play and no rank passes at once, so
					// the round does not wait on it.
					if ((!hasAvailableMoves()) && (0 == placeMy().m_scoreGame))
					{
						pass2();
					}
				}

				foreach (VELDETODurakPlace place in m_places)
				{
					// Round scores mirror the current hand sizes; the *Make paths keep this up to
					// date as well.
					place.m_scoreRound = place.m_hand.cardCount();
				}

				LGData game_data = LGData.lgData("TimerAsk");

				game_data.attrAddInt("id", m_adapterHelper.m_myId);

				(m_adapterHelper as LGADurak).gameSendAll (game_data);
			}

			/// <summary>
			/// Computes a seat's payout from its rank, and unranked seats get 0. In team games it
			/// finds the last seat with no rank. If there is none it pays the bet. Partners of that
			/// seat (same index parity) get 0 and the others get twice the bet. Otherwise n counts
			/// the seats that share this rank.
			/// </summary>
			protected override int onGetWinForPlace(VELDETOGamePlace place)
			{
				if (null == place)
				{
					logMsg("ERROR - Place does not exist !!!!!!");
					return (0);
				}

				if (0 == place.m_scoreGame)
				{
					logMsg("Player " + place.m_id + " did not win in this game");
					return (0);
				}
				else
				{
					logMsg("Player " + place.m_id + " is the " + place.m_scoreGame + "-th");
				}

				int n = 0;
				int plc = m_convention.m_placeCount;
				int bet = m_convention.m_bet;

				if (m_team)
				{
					logMsg("It's a team victory!");
					n = -1;

					for (int i = 0; i < plc; i++)
					{
						if (placeAt(i).m_scoreGame == 0)
						{
							n = i;
						}
					}

					if (n == -1)
					{
						return (bet);
					}

					// place.m_id is 1-based, so 1 is subtracted before its parity is compared with
					// seat index n.
					if ((n % 2) == ((place.m_id - 1) % 2))
					{
						return (0);
					}

					return (bet * 2);
				}

				for (int i = 0; i < plc; i++)
				{
					if (placeAt(i).m_scoreGame == place.m_scoreGame)
					{
						if (placeAt(i) == place)
						{
							logMsg("Player " + placeAt(i).m_id + " is our subject ");
						}
						else
						{
							logMsg("Player " + placeAt(i).m_id + " Also has the same result " + placeAt(i).m_scoreGame);
						}

						n++;
					}
				}

				logMsg("Player " + place.m_id + " gains the result " + (plc + place.m_scoreGame * 10 + n * 100));

				// Quick mode splits seat count times bet among tied seats. For example, 4 seats,
				// bet 100 and two tied seats give 200 each.
				if (m_quick)
				{
					return (plc * bet / n);
				}
				else
				{
					// The key packs tie count, rank and seat count as n*100 + rank*10 + plc. A
					// sole first place at a 2-seat table gives 112 and wins plc * bet. Unknown
					// keys pay 0.
					switch (plc + place.m_scoreGame * 10 + n * 100)
					{
						case 112:
							return plc * bet;
						case 212:
							return (int)(plc * bet * 0.5);
						case 113:
							return (int)(plc * bet * 0.8);
						case 123:
							return (int)(plc * bet * 0.2);
						case 213:
							return (int)(plc * bet * 0.5);
						case 223:
							return (int)(plc * bet * 0.1);
						case 313:
							return (plc * bet / 3);
						case 114:
							return (int)(plc * bet * 0.6);
						case 214:
							return (int)(plc * bet * 0.45);
						case 314:
							return (plc * bet / 3);
						case 414:
							return (int)(plc * bet * 0.25);
						case 124:
							return (int)(plc * bet * 0.3);
						case 224:
							return (int)(plc * bet * 0.2);
						case 324:
							return (int)(plc * bet * 0.4 / 3);
						case 134:
							return (int)(plc * bet * 0.1);
						case 234:
							return (int)(plc * bet * 0.05);
						case 115:
							return (int)(plc * bet * 0.5);
						case 215:
							return (int)(plc * bet * 0.4);
						case 315:
							return (int)(plc * bet * 0.95 / 3);
						case 415:
							return (int)(plc * bet * 0.25);
						case 515:
							return (int)(plc * bet * 0.2);
						case 125:
							return (int)(plc * bet * 0.3);
						case 225:
							return (int)(plc * bet * 0.225);
						case 325:
							return (int)(plc * bet * 0.5 / 3);
						case 425:
							return (int)(plc * bet * 0.125);
						case 135:
							return (int)(plc * bet * 0.15);
						case 235:
							return (int)(plc * bet * 0.1);
						case 335:
							return (int)(plc * bet * 0.2 / 3);
						case 145:
							return (int)(plc * bet * 0.05);
						case 245:
							return (int)(plc * bet * 0.025);
						case 116:
							return (int)(plc * bet * 0.4);
						case 216:
							return (int)(plc * bet * 0.35);
						case 316:
							return (int)(plc * bet * 0.85 / 3);
						case 416:
							return (int)(plc * bet * 0.2375);
						case 516:
							return (int)(plc * bet * 0.2);
						case 616:
							return (plc * bet / 6);
						case 126:
							return (int)(plc * bet * 0.3);
						case 226:
							return (int)(plc * bet * 0.225);
						case 326:
							return (int)(plc * bet * 0.55 / 3);
						case 426:
							return (int)(plc * bet * 0.15);
						case 526:
							return (int)(plc * bet * 0.12);
						case 136:
							return (int)(plc * bet * 0.15);
						case 236:
							return (int)(plc * bet * 0.125);
						case 336:
							return (int)(plc * bet * 0.1);
						case 436:
							return (int)(plc * bet * 0.075);
						case 146:
							return (int)(plc * bet * 0.1);
						case 246:
							return (int)(plc * bet * 0.075);
						case 346:
							return (int)(plc * bet * 0.05);
						case 156:
							return (int)(plc * bet * 0.05);
						case 256:
							return (int)(plc * bet * 0.025);
						default:
							logMsg("Player " + place.m_id + " shows fantastic impossible result!");
							return (0);
					}
				}
			}

			/// <summary>
			/// Resets the per-deal state: the rank counter goes back to 1, m_avail and m_winners
			/// are fresh, deck, trash and field are emptied, and the game is marked ready so
			/// actions stop queuing.
			/// </summary>
			private void beginGame()
			{
				m_ctr = 1;
				m_avail = new Dictionary<int, List<int>> ();
				m_winners = new List<int> ();

                m_deck.cleanImmediate();
                m_trash.clean();
                m_field.cleanImmediate();

                m_gameInfo = true;
			}

			// SET ALL PLAYERS TO START
			private bool beginGame(LGData data)
			{
				// Deals a game. It loads the deck order from the message, gives six cards from the
				// deck's end to each existing seat, takes the next card as trump, picks the
				// opener, and sets up m_avail, phase, lights and timers for the first step.
				beginGame();

				// INIT DECK
				m_deck.fillFromNode(data);

				VELDETOCard card = null;

				int min;
				VELDETOCardHand[] hands = new VELDETOCardHand[6];

				for (int i = 0; i < 6; ++i)
				{
					hands[i] = new VELDETOCardHand ();

                    // Cards go into scratch hands first and reach the places only after the trump
                    // suit is known, so each place hand gets m_trump before it receives cards.
                    if(placeAt(i) != null) { 
                        for (int j = 0; j < 6; ++j)
                        { 
                            card = m_deck.cardAt(m_deck.cardCount() - 1);
                            card.move (hands[i]); 
                        }
                    }
				}

				// The trump is the last card left, removed from the deck list. If dealing used up
				// the deck, the last dealt card serves as trump and the trump view hides its card.
				if (m_deck.cardCount() > 0)
				{
					m_kozyrpiece = m_deck.cardLast().m_id;
					m_deck.cards().Remove(m_deck.cardLast());
					m_empty = false;

					m_trump.m_id = m_kozyrpiece;
					if (null != m_trump.m_view)
					{
						(m_trump.m_view as ILGVCardTrump).m_showCard = true;
						(m_trump.m_view as ILGVCardTrump).update();
					}
				}
				else
				{
					m_kozyrpiece = card.m_id;

					m_trump.m_id = m_kozyrpiece;
					m_empty = true;
					(m_trump.m_view as ILGVCardTrump).m_showCard = false;
					(m_trump.m_view as ILGVCardTrump).update();
				}

				m_kozyrsuite = VELDETOCard.card(m_kozyrpiece).m_suit;

				for (int i = 0; i < 6; ++i)
				{
					VELDETODurakPlace place = placeAt(i) as VELDETODurakPlace;
					if (place != null)
					{
						place.m_hand.m_trump = m_kozyrsuite;
						hands[i].cardsUse().move(place.m_hand);
					}
				}

				// min starts at (trump suit index + 1) * piecesInSuit. Any trump in a hand with an
				// id at or below it lowers min, so the holder of the lowest trump id opens. If no
				// hand holds a trump, m_current keeps its previous value.
				min = (((int)m_kozyrsuite + 1) * VELDETOCard.piecesInSuit);

				m_deckcount = m_deck.cardCount();

				for (int i = 0; i < 6; ++i)
				{
                    if (placeAt(i) != null)
                    {
                        for (int j = 0; j < 6; ++j)
                        {
                            VELDETOCard c = (placeAt(i) as VELDETODurakPlace).m_hand.cardAt(j);

                            if ((c.m_id <= min) && (c.m_suit == m_kozyrsuite))
                            {
                                min = c.m_id;
                                m_current = i;
                            }
                        }
                    }
				}

				// getNext starts from the opener, so m_next becomes the first later seat that
				// holds cards.
				m_next = m_current;
				m_showstart = min;

				getNext();

				m_avail.Clear ();

				// Each of the opener's six cards may be led into slot 0.
				for (int j = 0; j < 6; ++j)
				{
					card = (placeAt(m_current) as VELDETODurakPlace).m_hand.cardAt(j);
					List<int> l = new List<int> ();
					l.Add (0);
					m_avail.Add (card.m_id, l);
				}

				m_prepriority = m_current;
				m_priority = m_current;
				if (m_priorityPass)
				{
					m_phase = 3;
				}
				else
				{
					m_phase = 2;
				}

				// Any positive rules value sets the first round's limit to 5 pieces. fillHands
				// resets it to 6 after the round.
				if((m_convention as VELDETODurakConvention).m_rules > 0)
				{
					m_maxPiecesInTurn = 5;
				}

				m_passed = false;
				m_passes = 0;
				m_passedPlayers = 0;

				m_takes = 0;

				// All seats start plain. Then the opener is lit green and active and the defender
				// yellow. Timers run only for active seats.
				foreach (VELDETODurakPlace place in m_places)
				{
					place.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
					place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
					place.m_scoreRound = place.m_hand.cardCount();
				}

				VELDETOGamePlace first = placeAt(m_current);
				first.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
				first.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;

				VELDETOGamePlace second = placeAt(m_next);
				second.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
				second.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;

				foreach (VELDETODurakPlace place in m_places)
				{
					if (place.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
					{
						(m_adapterHelper as LGADurak).gameStartTimerForPlace(place.m_place);
					}
					else
					{
						(m_adapterHelper as LGADurak).gameStopTimerForPlace(place.m_place);
					}

					place.m_view.update();
				}

				(m_view as ILGVDurak).updateDurak(m_showstart);

				LGApplication.app().sounds().playCardDeal(0.0f, 1.0f);

				return (true);
			}

			/// <summary>
			/// Refills hands to six cards after a round. It serves seats in order from the
			/// attacker, skips the defender, and serves the defender last. When the deck runs out,
			/// the trump card is put back into the deck and handed out as the last card, and
			/// m_empty is set.
			/// </summary>
			private void fillHands()
			{
				// Later rounds allow six pieces, and the take flag is cleared here.
				m_maxPiecesInTurn = 6;
				m_takes = 0;

                if (!m_empty)
                {
                    LGApplication.app().sounds().playCardDeal(1.3f, 1.0f);
                }

                VELDETOCardSet set;
                int j;

                for (int i = 0; i < 6; ++i)
				{
					if (placeAt((i + m_current) % 6) != null && (i + m_current) % 6 != m_next)
					{
						int k = 6 - (placeAt((i + m_current) % 6) as VELDETODurakPlace).m_hand.cardCount();
						set = VELDETOCardSet.set();

                        for (j = 0; j < k; ++j)
						{
                            if (m_empty)
                            {
                                break;
                            }

                            // The index is offset by j because the collected cards are read, not
                            // removed, until the set moves. When j reaches the deck count, the
                            // deck is exhausted.
                            if (m_deck.cardCount() - j == 0)
                            {
                                m_empty = true;

                                VELDETOCard trumpCard = VELDETOCard.card(m_kozyrpiece);
                                trumpCard.move(m_deck);

                                trumpCard = m_deck.cardLast();
                                set.cardAdd(trumpCard);
                                break;
                            }

                            VELDETOCard card = m_deck.cardAt(m_deck.cardCount() - 1 - j);
                            set.cardAdd(card);
						}

                        if (set.cardCount() > 0)
                        {
                            set.move((placeAt((i + m_current) % 6) as VELDETODurakPlace).m_hand, 1.3f);
                        }
					}
				}

				int kN = 6 - (placeAt(m_next) as VELDETODurakPlace).m_hand.cardCount();
				set = VELDETOCardSet.set();

                for (j = 0; j < kN; ++j)
				{
                    if (m_empty)
                    {
                        break;
                    }

                    if (m_deck.cardCount() - j == 0)
                    {
                        m_empty = true;

                        VELDETOCard trumpCard = VELDETOCard.card(m_kozyrpiece);
                        trumpCard.move(m_deck);

                        trumpCard = m_deck.cardLast();
                        set.cardAdd(trumpCard);
                        break;
                    }

                    VELDETOCard card = m_deck.cardAt(m_deck.cardCount() - 1 - j);
                    set.cardAdd(card);
				}

                if (set.cardCount() > 0)
                {
                    set.move((placeAt(m_next) as VELDETODurakPlace).m_hand, 1.0f);
                }

                j = 0;

				// Seats emptied by this refill share one rank. With m_ctr at 2 and two empty
				// unranked seats, both get rank 2 and m_ctr becomes 4.
				for (int i = 0; i < 6; ++i)
				{
					if ((placeAt(i) != null) && ((placeAt(i) as VELDETODurakPlace).m_hand.cardCount() == 0) && (placeAt(i).m_scoreGame == 0))
					{
						m_winners.Add(i);
						m_winners.Add(m_ctr);

						placeAt(i).m_scoreGame = m_ctr;
						j = j + 1;
					}
				}

				m_ctr = m_ctr + j;

				//Kozyr
                if (m_trump.m_view != null)
                {
                    (m_trump.m_view as ILGVCardTrump).m_showCard = !m_empty;
                    (m_trump.m_view as ILGVCardTrump).update();
                }
			}

			/// <summary>
			/// Applies the defender's choice to take. It is refused for an invalid seat, in phase 0
			/// or 3, without priority in priority mode, or from anyone but the defender. Before the
			/// deal it is queued as the 1-based player number.
			/// </summary>
			private bool takeMake(int place)
			{
                place = place - 1;

                if (!isPlaceIndex(place))
                {
                    logMsg("Fail - Unknown player");
                    return false;
                }

                if (!m_gameInfo)
                {
                    m_queue.Add (place + 1);
					logMsg("Fail - Not ready for playing");
                    return false;
                }
          
				if ((0 == m_phase) || (3 == m_phase))
				{
					logMsg("Fail - Inappropriate situation to take");
					return (false);
				}

				if ((place != m_priority) && (m_priorityPass))
				{
					logMsg("Fail - This player has no priority");
					return (false);
				}

				if (place != m_next)
				{
					logMsg("Fail - This player can not take cards");
					return (false);
				}

				logMsg("Take");

				m_passed = false;
				m_passes = 0;
				m_passedPlayers = 0;
				// Clears pass votes and rebuilds m_avail with the throw-ins allowed onto a taking
				// defender.
				m_takes = 1;
				setAvailTake ();

				// With priority pass, priority returns to the attacker. Otherwise every
				// non-missing seat outside the defender's team becomes active.
				if (m_priorityPass)
				{
					m_priority = m_prepriority;

					VELDETOGamePlace pPriority = placeAt(m_priority);
					pPriority.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
					pPriority.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
				}
				else
				{
					foreach (VELDETODurakPlace place1 in m_places)
					{
						if (!m_team || (((place1.m_id - 1) % 2) != (m_next % 2)))
						{
							if (place1.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
							{
								place1.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
								place1.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
							}
						}
					}
				}

				// The defender is lit red while taking.
				VELDETOGamePlace pNext = placeAt(m_next);
				pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
				pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed;

				foreach (VELDETODurakPlace place1 in m_places)
				{
					place1.m_scoreRound = place1.m_hand.cardCount();
					if (place1.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
					{
						(m_adapterHelper as LGADurak).gameStartTimerForPlace(place1.m_place);
					}
					else
					{
						(m_adapterHelper as LGADurak).gameStopTimerForPlace(place1.m_place);
					}

					place1.m_view.update();
				}

				(m_view as ILGVDurak).updateDurak(m_showstart);

				return (true);
			}

			/// <summary>
			/// Lets the attacker close phase 0 or 3. From 3 the phase becomes 2 and the defender's
			/// options are built without transfers. From 0 it becomes 1 with transfers allowed.
			/// Before the deal it is queued as -(player)*1000.
			/// </summary>
			private bool phaseMake(int place)
			{
                place = place - 1;

				if (!isPlaceIndex(place))
				{
					logMsg("Fail - Unknown player");
					return (false);
				}

				if (!m_gameInfo)
				{
					m_queue.Add (-(place + 1) * 1000);
					logMsg("Fail - Not ready for playing");
					return (false);
				}

				if((0 != m_phase) && (3 != m_phase))
				{
					logMsg("Fail - Not a game situation");
					return (false);
				}

				if(place != m_current)
				{
					logMsg("Fail - This player can not phase");
					return (false);
				}

				if((m_priorityPass) && (m_priority != place))
				{
					logMsg("Fail - This player has no priority");
					return (false);
				}

				if (3 == m_phase)
				{
					m_phase = 2;
					// place is the field count minus 2, the slot of the last pair's attack card.
					setAvail(0, m_field.cardCount() - 2, false);
				}
				else
				{
					m_phase = 1;
					setAvail(0, m_field.cardCount() - 2, true);
				}

				(m_view as ILGVDurak).updateDurak(m_showstart);

				return (true);
			}

			/// <summary>
			/// Records one pass vote. It refuses the defender, empty or ranked seats, a seat
			/// without priority, a second vote from the same seat, and any vote while cards lie
			/// uncovered and no take is on. Once every unranked occupied non-defender seat has
			/// voted, endTurn or endTake closes the round. In priority mode an incomplete vote
			/// moves priority on.
			/// </summary>
			private bool passMake(int place)
			{
                place = place - 1;

				if (!isPlaceIndex(place))
				{
					logMsg("Fail - Unknown player");
					return (false);
				}

				if (!m_gameInfo)
				{
					m_queue.Add (-(place + 1));
					logMsg("Fail - Not ready for playing");
					return (false);
				}

				if((0 == m_phase) || (3 == m_phase))
				{
					logMsg("Fail - Not a game situation");
					return (false);
				}

				if((m_next == place) || (null == placeAt(place)) || (placeAt(place).m_scoreGame != 0))
				{
					logMsg("Fail - This player can not vote for pass");
					return (false);
				}

				if((m_priorityPass) && (m_priority != place))
				{
					logMsg("Fail - This player has no priority");
					return (false);
				}

				// One bit per seat index, so seat 3 is bit 8.
				if(0 != ((1 << place) & m_passedPlayers))
				{
					logMsg("Fail - This player already voted for pass");
					return (false);
				}

				logMsg("Pass");

				bool f = true;
				int i;
				int n = 0;

				// f stays true only if no slot is empty, that is, every attack card is covered.
				for (i = 0; i < m_field.cardCount(); ++i)
				{
					if (null == m_field.cardAt(i))
					{
						f = false;
					}
				}

				//For turn after stage of beat
				if (!f && (0 == m_takes))
				{
					return (false);
				}

				VELDETOGamePlace p = placeAt(place);
				p.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
				p.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
				(m_adapterHelper as LGADurak).gameStopTimerForPlace(p.m_place);
				p.m_view.update ();

				m_passes = m_passes + 1;
				m_passedPlayers = m_passedPlayers | (1 << place);

				// n counts the seats whose vote is needed: occupied, unranked and not the
				// defender.
				for (i = 0; i < 6; ++i)
				{
					if ((placeAt(i) != null) && (true == placeAt(i).isOccupy()) && (0 == placeAt(i).m_scoreGame) && (i != m_next))
					{
						n++;
					}
				}

				if( (m_passes == n) && (f))
				{
					logMsg("End Turn");
					endTurn();
					return (true);
				}

				if ((m_passes == n) && (m_takes != 0))
				{
					logMsg("End Take");
					endTake();
					return (true);
				}

				// Priority moves to the next seat in increasing index order, wrapping at 6, that
				// exists, has no rank and is not the defender.
				if ((m_passes != n) && (m_priorityPass))
				{
					place = place + 1;

					if(6 == place)
					{
						place = 0;
					}

					while ((placeAt(place) == null) || (placeAt(place).m_scoreGame != 0) || (place == m_next))
					{
						place++;
						if(place == 6) { place = 0; };
					}

					p = placeAt(place);
					p.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
					p.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;

					m_prepriority = place;
					m_priority = place;

					foreach (VELDETODurakPlace place1 in m_places)
					{
						place1.m_scoreRound = place1.m_hand.cardCount();
						if (place1.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
						{
							(m_adapterHelper as LGADurak).gameStartTimerForPlace(place1.m_place);
						}
						else
						{
							(m_adapterHelper as LGADurak).gameStopTimerForPlace(place1.m_place);
						}

						place1.m_view.update();
					}

					(m_view as ILGVDurak).updateDurak(m_showstart);

					return (true);
				}

				// The vote counted, but outside priority mode the round goes on. Returning false
				// keeps onReceive from checking for game end.
				return (false);
			}

			/// <summary>
			/// Ends a round the defender lost. Every card on the field goes to the defender's hand,
			/// hands are refilled, and the roles advance twice so the taker is skipped as attacker.
			/// The new attacker may lead any card.
			/// </summary>
			private void endTake()
			{
				(m_view as ILGVDurak).takeFinish();

				int i;
				VELDETOCardSet cardSet = VELDETOCardSet.set();

				for(i = 0; i < m_field.cardCount(); ++i)
				{
					if(null != m_field.cardAt(i))
					{
						cardSet.cardAdd(m_field.cardAt(i));
					}
				}

				cardSet.move((placeAt(m_next) as VELDETODurakPlace).m_hand, 1.0f);
				LGApplication.app().sounds().playCardTake(0.6f, 1.0f);

                fillHands();

				m_deckcount = m_deck.cardCount() + (m_empty ? 0 : 1);

				m_phase = 0;

				m_passed = false;

				// The team branch applies with two ranked seats on a four-seat table when the
				// attacker sits right after the defender and the defender's partner has a rank. In
				// that case m_next is moved two seats further on.
				if((m_team) && (2 == m_winners.Count) && (m_current == (m_next + 1) % 4) && (placeAt((m_next + 2) % 4).m_scoreGame != 0))
				{
					m_current = m_next;

					getNextWithTeammates (true);
					m_next = (m_next + 2) % 4;
				}
				else
				{
					// First advance: the taker becomes the reference seat and m_next the seat
					// after it. The second advance makes that seat the attacker and finds its
					// defender.
					m_current = m_next;

					getNextWithTeammates (false);
				}

				if((m_team) && (2 == m_winners.Count) && (m_current == (m_next + 1) % 4) && (placeAt((m_next + 2) % 4).m_scoreGame != 0))
				{
					m_current = m_next;

					getNextWithTeammates (true);
					m_next = (m_next + 2) % 4;
				}
				else
				{
					m_current = m_next;

					getNextWithTeammates(true);
				}

				m_avail.Clear();

				for( i = 0 ; i < (placeAt(m_current) as VELDETODurakPlace).m_hand.cardCount(); ++i)
				{
					List<int> l = new List<int> ();
					int id = (placeAt(m_current) as VELDETODurakPlace).m_hand.cardAt(i).m_id;
					l.Add (0);
					m_avail.Add (id, l);
				}

				foreach (VELDETODurakPlace place in m_places)
				{
					place.m_scoreRound = place.m_hand.cardCount();
					if (place.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
					{
						place.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
						place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
					}
				}

				VELDETOGamePlace pCurrent = placeAt(m_current);
				pCurrent.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
				pCurrent.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;

				VELDETOGamePlace pNext = placeAt(m_next);
				pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
				pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;

				foreach (VELDETODurakPlace place in m_places)
				{
					if (place.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
					{
						(m_adapterHelper as LGADurak).gameStartTimerForPlace(place.m_place);
					}
					else
					{
						(m_adapterHelper as LGADurak).gameStopTimerForPlace(place.m_place);
					}

					place.m_view.update();
				}

				m_prepriority = m_current;
				m_priority = m_current;
				(m_view as ILGVDurak).updateDurak(m_showstart);
			}

			/// <summary>
			/// Ends a round the defender held. The field goes to the trash, hands are refilled, and
			/// the roles advance so that the seat after the old attacker, normally the defender,
			/// attacks next.
			/// </summary>
			private void endTurn()
			{
				m_field.cardsUse().move(m_trash, 1f);

				fillHands();

				m_deckcount = m_deck.cardCount() + (m_empty ? 0 : 1);

				m_phase = 0;

				m_passed = false;

				// m_next is reset to the attacker, so the first advance lands on the seat after
				// the attacker.
				if((m_team) && (2 == m_winners.Count) && (m_current == (m_next + 1) % 4) && (placeAt((m_current + 2) % 4).m_scoreGame != 0))
				{
					m_next = m_current;

					getNextWithTeammates (false);
					m_next = (m_next + 2) % 4;
				}
				else
				{
					m_next = m_current;

					getNextWithTeammates (false);
				}

				if((m_team) && (2 == m_winners.Count) && (m_current == (m_next + 1) % 4) && (placeAt((m_next + 2) % 4).m_scoreGame != 0))
				{
					m_current = m_next;

					getNextWithTeammates (true);
					m_next = (m_next + 2) % 4;
				}
				else
				{
					m_current = m_next;

					getNextWithTeammates(true);
				}

				m_avail.Clear();

				for(int i = 0; i <(placeAt(m_current) as VELDETODurakPlace).m_hand.cardCount(); ++i)
				{
					List<int> l = new List<int> ();
					int id = (placeAt(m_current) as VELDETODurakPlace).m_hand.cardAt(i).m_id;
					l.Add (0);
					m_avail.Add (id, l);
				}

				foreach (VELDETODurakPlace place in m_places)
				{
					place.m_scoreRound = place.m_hand.cardCount();
					if (place.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
					{
						place.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
						place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
					}
				}

				VELDETOGamePlace pCurrent = placeAt(m_current);
				pCurrent.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
				pCurrent.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;

				VELDETOGamePlace pNext = placeAt(m_next);
				pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
				pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;

				foreach (VELDETODurakPlace place in m_places)
				{
					if (place.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
					{
						(m_adapterHelper as LGADurak).gameStartTimerForPlace(place.m_place);
					}
					else
					{
						(m_adapterHelper as LGADurak).gameStopTimerForPlace(place.m_place);
					}

					place.m_view.update();
				}

				m_prepriority = m_current;
				m_priority = m_current;
				(m_view as ILGVDurak).updateDurak(m_showstart);
			}

			/// <summary>
			/// Checks and applies one card play into a field slot, then updates m_avail and the
			/// phase. It refuses an unknown seat, a card not in hand or not in m_avail, a seat that
			/// is neither priority nor prepriority, an unlisted slot, a slot past the end, or a
			/// filled slot. Before the deal the play is queued as card*1000 + slot*10 + seat index.
			/// </summary>
			private bool turnMake(int card, int place, int player)
			{
                player = player - 1;

				if (!isPlaceIndex(player))
				{
					logMsg ("Fail - Unknown player");
					return false;
				}

				if (!m_gameInfo)
				{
					m_queue.Add (1000 * card + 10 * place + player);
					logMsg ("Fail - Not ready for playing");
					return false;
				}

				if ((null == (placeAt(player) as VELDETODurakPlace)) || ((placeAt(player) as VELDETODurakPlace).m_hand.cardFind(card) == null))
				{
					logMsg("Fail - Player doesn't have this card");
					return (false);
				}

				if (!m_avail.ContainsKey(card))
				{
					logMsg("Fail - Unable to turn with this card" + m_avail.Keys.Count);
					return (false);
				}

				if((m_priorityPass) && (m_priority != player) && (m_prepriority != player))
				{
					logMsg("Fail - This player has no priority");
					return (false);
				}

				if(!m_avail [card].Contains (place))
				{
					logMsg("Fail - Unable to turn with this card to this place");
					return (false);
				}

				// A slot past the end means this client's field differs from the sender's.
				if(m_field.cardCount() < place)
				{
					logMsg ("EPIC Fail - Desynchronization!!");
					return false;
				}
					
				if ((m_field.cardCount () != place) && (m_field.cardAt (place) != null))
				{
					logMsg ("Fail - Unable to place a card to this position");
					return false;
				}
					
				logMsg("Turn");
				m_showstart = -1;

				VELDETOCard c = (placeAt(player) as VELDETODurakPlace).m_hand.cardUse (card);

				// A slot equal to the count appends the card, and a lower slot fills an existing
				// gap.
				if(m_field.cardCount() == place)
				{
					c.move(m_field);
				}
				else
				{
					c.move(m_field, place);
				}

				// While a take is on, the played card is also handed to the view's take display.
				if(1 == m_takes)
				{
					(m_view as ILGVDurak).takeAdd(c.m_view);
				}

				LGApplication.app().sounds().playCardPut(0, 1f);

				switch(m_phase)
				{
					// First card of a round. In priority mode only the attacker's matching cards
					// are offered next. Otherwise phase 1 begins and the defender may cover or
					// transfer.
					case 0:
					{
						if (m_priorityPass)
						{
							setAvailFirst();
						}
						else
						{
							m_phase = 1;
							setAvail(card, place, true);
						}

						break;
					}
					case 1:
					{
						m_passes = 0;
						m_passedPlayers = 0;

						// A defender card that leaves the field at place + 2 entries opened a new
						// pair, which counts as a transfer. The roles rotate, priority follows the
						// new attacker, and the new defender may transfer again.
						if((m_isPerevodnoy) && (player == m_next) && (m_field.cardCount() == (place + 2)))
						{
							if((m_team) && (2 == m_winners.Count) && (m_current == (m_next + 1) % 4) && (placeAt((m_next + 2) % 4).m_scoreGame != 0))
							{
								m_current = m_next;

								getNextWithTeammates (true);
								m_next = (m_next + 2) % 4;
							}
							else
							{
								m_current = m_next;

								getNextWithTeammates (true);
							}

							m_prepriority = m_current;
							m_priority = m_current;
							setAvail(card, place, true);
						}
						else
						{
							// Another seat opening a new pair keeps transfers open. A cover ends
							// them and moves the round to phase 2.
							if((player != m_next) && (m_field.cardCount() == (place + 2)))
							{
								setAvail(card, place, true);
							}
							else
							{
								m_phase = 2;
								setAvail(card, place, false);
							}
						}

						break;
					}
					// In phase 2 each play clears the pass votes, and options are rebuilt without
					// transfers.
					case 2:
					{
						m_passes = 0;
						m_passedPlayers = 0;

						setAvail(card, place, false);

						break;
					}
					case 3:
					{
						if (m_priorityPass)
						{
							setAvailFirst();
						}
						else
						{
							m_phase = 2;
							setAvail(card, place, true);
						}

						break;
					}
				}

				(m_view as ILGVDurak).updateDurak(m_showstart);

				// m_gameInfo was checked above, so an applied play returns true.
				return (m_gameInfo);
			}

			/// <summary>
			/// Rebuilds m_avail and m_skip for all occupied seats after a play. Unless taking, the
			/// defender gets every card that covers an open slot, plus the transfer slot at the
			/// field end when pass and transfers apply. Others get matching ranks at the field end.
			/// It then relights seats and restarts timers.
			/// </summary>
			private void setAvail(int card, int place, bool pass)
			{
				m_avail.Clear();
				m_skip.Clear();

				int i, j;
				List<int> l;

				for(i = 0; i < 6; ++i)
				{
					if ((placeAt(i) != null) && (true == placeAt(i).isOccupy()))
					{
						if (i == m_next)
						{
							if(m_takes <= 0)
							{
								for(j = 0; j < (placeAt(i) as VELDETODurakPlace).m_hand.cardCount(); ++j)
								{
									int id = (placeAt(i) as VELDETODurakPlace).m_hand.cardAt(j).m_id;
									l = isInBeat((placeAt(i) as VELDETODurakPlace).m_hand.cardAt(j));

									if(null != l)
									{
										// A card that both covers and can transfer keeps its cover
										// slots and also gets the field end.
										if (pass && m_isPerevodnoy && isInMove((placeAt(i) as VELDETODurakPlace).m_hand.cardAt(j)))
										{
											l.Add (m_field.cardCount());
										}

										m_avail.Add(id, l);
									}
									else if(pass && m_isPerevodnoy && isInMove((placeAt(i) as VELDETODurakPlace).m_hand.cardAt(j)))
									{
										l = new List<int> ();
										l.Add (m_field.cardCount());
										m_avail.Add (id, l);
									}
								}
							}
						}
						else
						{
							// getNextWithTeammates changes m_current and m_next, so both are saved
							// and restored around the call to learn the seat after the defender
							// without changing roles.
							if (m_addnearonly)
							{
								int current = m_current;
								int savedCurrent = m_current;
								int savedNext = m_next;

								getNextWithTeammates (false);

								int seatAfterDefender = m_next;
								m_current = savedCurrent;
								m_next = savedNext;

								if ((i != current) && (i != seatAfterDefender))
								{
									m_skip.Add (i);
									continue;
								}
							}

							// The defender's partners are marked as skipped and get no throw-ins
							// below.
							if ((m_team) && ((m_next % 2) == (i % 2)))
							{
								m_skip.Add (i);
							}

							for(j = 0; j < (placeAt(i) as VELDETODurakPlace).m_hand.cardCount(); ++j)
							{
								if (m_isPodkidnoy && isInAdd((placeAt(i) as VELDETODurakPlace).m_hand.cardAt(j)))
								{
									if ((!m_team) || ((m_next % 2) != (i % 2)))
									{
										int id = (placeAt(i) as VELDETODurakPlace).m_hand.cardAt(j).m_id;
										l = new List<int> ();
										l.Add (m_field.cardCount());
										m_avail.Add (id, l);
									}
								}
							}
						}
					}
				}

				foreach (VELDETODurakPlace place1 in m_places)
				{
					place1.m_scoreRound = place1.m_hand.cardCount();
				}

				// In priority mode, after an opening or a transfer, priority goes to the defender.
				// After a cover, lights change only once every slot is covered, and then priority
				// returns to the attacker.
				if (m_priorityPass)
				{
					if (m_takes <= 0)
					{
						if (pass)
						{
							foreach (VELDETODurakPlace place1 in m_places)
							{
								if (place1.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
								{
									place1.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
									place1.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
								}
							}

							VELDETOGamePlace pNext = placeAt(m_next);

							if (1 == m_takes)
							{
								pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed;
							}
							else
							{
                                pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;
							}
						
							m_priority = m_next;
						}
						else if(m_field.cardCount() == (place + 2))
						{
							foreach (VELDETODurakPlace place1 in m_places)
							{
								if (place1.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
								{
									place1.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
									place1.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
								}
							}

							VELDETOGamePlace pNext = placeAt(m_next);

							if (1 == m_takes)
							{
								pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed;
							}
							else
							{
                                pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;
							}
							
							m_priority = m_next;
						}
						else
						{
							// With any slot still uncovered the method returns here, which also
							// skips the miss marking and timer refresh below.
							for(i = 0; i < m_field.cardCount(); ++i)
							{
								if(m_field.cardAt(i) == null)
								{
									return;
								}
							}

							m_priority = m_prepriority;

							VELDETOGamePlace pPriority = placeAt(m_priority);
							pPriority.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
							pPriority.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;

							VELDETOGamePlace pNext = placeAt(m_next);
							pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
							pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;
						}
					}
				}

				else

				{
					// Without priority the same cases apply, but once all slots are covered every
					// non-missing seat outside the defender's team becomes active to throw in or
					// pass.
					if (m_takes <= 0)
					{
						if (pass)
						{
							foreach (VELDETODurakPlace place1 in m_places)
							{
								if (place1.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
								{
									place1.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
									place1.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
								}
							}

							VELDETOGamePlace pNext = placeAt(m_next);

							if (1 == m_takes)
							{
								pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed;
							}
							else
							{
                                pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;
							}
						}
						else if(m_field.cardCount() == (place + 2))
						{
							foreach (VELDETODurakPlace place1 in m_places)
							{
								if (place1.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
								{
									place1.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
									place1.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
								}
							}

							VELDETOGamePlace pNext = placeAt(m_next);

							if (1 == m_takes)
							{
								pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed;
							}
							else
							{
                                pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
								pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;
							}
						}
						else
						{
							for(i = 0; i < m_field.cardCount(); ++i)
							{
								if(m_field.cardAt(i) == null)
								{
									return;
								}
							}

							m_passed = false;

							foreach (VELDETODurakPlace place1 in m_places)
							{
								if (!m_team || (((place1.m_id - 1) % 2) != (m_next % 2)))
								{
									if (place1.m_state != VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
									{
										place1.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
										place1.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
									}
								}
							}

							VELDETOGamePlace pNext = placeAt(m_next);
							pNext.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
							pNext.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow;
						}
					}
				}

				// Ranked seats are set to the miss state whatever the branches above chose.
				foreach (VELDETODurakPlace place2 in m_places)
				{
					if (place2.m_scoreGame > 0)
					{
						place2.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
						place2.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
					}
				}

				// Timers run only for active seats and are stopped for the rest.
				foreach (VELDETODurakPlace place2 in m_places)
				{
					if (place2.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
					{
						(m_adapterHelper as LGADurak).gameStartTimerForPlace(place2.m_place);
					}
					else
					{
						(m_adapterHelper as LGADurak).gameStopTimerForPlace(place2.m_place);
					}

					place2.m_view.update();
				}
			}

			/// <summary>
			/// In priority mode, limits the next plays to the attacker's cards whose rank matches a
			/// field card, each allowed only at the field end. A defender's partner gets none.
			/// </summary>
			public void setAvailFirst()
			{
				foreach (VELDETODurakPlace place in m_places)
				{
					place.m_scoreRound = place.m_hand.cardCount();
				}

				m_avail.Clear();

				for(int j = 0; j < (placeAt(m_current) as VELDETODurakPlace).m_hand.cardCount(); ++j)
				{
					if (m_isPodkidnoy && isInAdd((placeAt(m_current) as VELDETODurakPlace).m_hand.cardAt(j)))
					{
						if ((!m_team) || ((m_next % 2) != (m_current % 2)))
						{
							int id = (placeAt(m_current) as VELDETODurakPlace).m_hand.cardAt(j).m_id;
							List<int> l = new List<int> ();
							l.Add (m_field.cardCount());
							m_avail.Add (id, l);
						}
					}
				}
			}

			/// <summary>
			/// Rebuilds throw-in options while the defender takes. Every occupied seat except the
			/// defender may add matching ranks at the field end, with the same near-only and team
			/// exclusions as setAvail.
			/// </summary>
			public void setAvailTake()
			{
				foreach (VELDETODurakPlace place in m_places)
				{
					place.m_scoreRound = place.m_hand.cardCount();
				}

				int j;
				m_avail.Clear();
				m_skip.Clear();

				int k;

				for(k = 0; k < 6; ++k)
				{
					if ((placeAt(k) != null) && (true == placeAt(k).isOccupy()) && (k != m_next))
					{
						if (m_addnearonly)
						{
							int current = m_current;
							int savedCurrent = m_current;
							int savedNext = m_next;

							getNextWithTeammates (false);

							int seatAfterDefender = m_next;
							m_current = savedCurrent;
							m_next = savedNext;

							if ((k != current) && (k != seatAfterDefender))
							{
								m_skip.Add (k);
								continue;
							}
						}

						if ((m_team) && ((m_next % 2) == (k % 2)))
						{
							m_skip.Add (k);
						}

						for(j = 0; j < (placeAt(k) as VELDETODurakPlace).m_hand.cardCount(); ++j)
						{
							if (m_isPodkidnoy && isInAdd((placeAt(k) as VELDETODurakPlace).m_hand.cardAt(j)))
							{
								if ((!m_team) || ((m_next % 2) != (k % 2)))
								{
									int id = (placeAt(k) as VELDETODurakPlace).m_hand.cardAt(j).m_id;
									List<int> l = new List<int> ();
									l.Add (m_field.cardCount());
									m_avail.Add (id, l);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Decides whether a card may be thrown in. It is refused when the field already holds
			/// the round's limit in pairs, or when the uncovered cards already equal the defender's
			/// hand size, unless a take uses a raised throw-in limit. Otherwise it is allowed if
			/// its rank equals that of any card on the field.
			/// </summary>
			private bool isInAdd(VELDETOCard card)
			{
				// With a limit of 6 pieces, a full field is 12 slots, six attack cards and six
				// covers.
				if((m_field.cardCount() == (m_maxPiecesInTurn * 2)) && (0 == m_takes))
				{
					return (false);
				}

				// During a take the limit is the first-round value if it is still in force, and
				// m_maxPiecesInThrowin otherwise.
				if((m_field.cardCount() == (((m_maxPiecesInTurn == m_maxPiecesInFirstTurn) ? m_maxPiecesInTurn : m_maxPiecesInThrowin) * 2)) && (1 == m_takes))
				{
					return (false);
				}

				int i;
				int n = 0;

				for(i = 0; i < m_field.cardCount(); ++i)
				{
					if(null == m_field.cardAt(i))
					{
						n++;
					}
				}

				// With n uncovered cards against a defender holding n cards, the defender could
				// not cover another card.
				if((m_takes == 0) || (m_maxPiecesInThrowin == m_maxPiecesInTurn))
				{
					if((placeAt(m_next) as VELDETODurakPlace).m_hand.cardCount() <= n)
					{
						return false;
					}
				}

				for(i = 0; i < m_field.cardCount(); ++i)
				{
					if((null != m_field.cardAt(i)) && (m_field.cardAt(i).m_value == card.m_value))
					{
						return (true);
					}
				}

				return (false);
			}

			/// <summary>
			/// Lists the cover slots a card can fill. For each uncovered attack card at even slot
			/// i, slot i + 1 is returned if the card is a higher card of the same suit, any trump
			/// against a non-trump, or a higher trump against a trump. Returns null instead of an
			/// empty list.
			/// </summary>
			private List<int> isInBeat(VELDETOCard card)
			{
				List<int> l = new List<int> ();

				for(int i = 0 ; i < m_field.cardCount() ; i+=2)
				{
					if(m_field.cardAt(i+1) == null)
					{
						VELDETOCard c = m_field.cardAt(i);

						if((((c.m_suit != m_kozyrsuite) && (((c.m_value < card.m_value) && (card.m_suit == c.m_suit)) || (card.m_suit == m_kozyrsuite))) ||
							((c.m_suit == m_kozyrsuite) && (c.m_value < card.m_value) && (card.m_suit == m_kozyrsuite))))
						{
							l.Add(i + 1);
						}
					}
				}

				if(l.Count <= 0)
				{
					return null;
				}

				return l;
			}

			/// <summary>
			/// Tests a transfer. It moves the roles one step on, reads who would then defend, and
			/// restores both fields. A transfer is refused if no other seat would defend or the
			/// field already holds at least twice that seat's hand size, for example 4 slots
			/// against a 2-card hand. Otherwise a field card of the same rank allows it.
			/// </summary>
			public bool isInMove(VELDETOCard card)
			{
				int next = m_next;
				int current = m_current;

				if((m_team) && (2 == m_winners.Count) && (m_current == (m_next + 1) % 4) && (placeAt((m_next + 2) % 4).m_scoreGame != 0))
				{
					m_current = m_next;

					getNextWithTeammates (true);
					m_next = (m_next + 2) % 4;
				}
				else
				{
					m_current = m_next;

					getNextWithTeammates(true);
				}

				if((m_next == next) || ((m_field.cardCount() >= ((placeAt(m_next) as VELDETODurakPlace).m_hand.cardCount()) * 2)))
				{
					m_next = next;
					m_current = current;
					return (false);
				}

				m_next = next;
				m_current = current;

				for (int i = 0; i < m_field.cardCount (); ++i)
				{
					if ((null != m_field.cardAt (i)) && (m_field.cardAt (i).m_value == card.m_value))
					{
						return (true);
					}
				}

				return (false);
			}

			/// <summary>
			/// Seats are indices 0 to 5.
			/// </summary>
			private static bool isPlaceIndex(int index)
			{
				return ((0 <= index) && (index < 6));
			}

			/// <summary>
			/// Puts a refused card back into its owner's hand view. Out-of-range or empty seats are
			/// ignored.
			/// </summary>
			private void restoreHand(int index)
			{
				VELDETODurakPlace p = isPlaceIndex(index) ? (placeAt(index) as VELDETODurakPlace) : null;

				if (null != p)
				{
					p.m_hand.m_view.restore ();
				}
			}

			/// <summary>
			/// Advances m_next in increasing index order, wrapping at 6, to the first occupied seat
			/// with cards. It tries at most eight positions. If none qualifies, m_next falls back
			/// to m_current, which isGameEnd reads as the end.
			/// </summary>
			private void getNext()
			{
				//получение следующего идущего
				if(m_next == 5)
				{
					m_next = 0;
				}
				else
				{
					m_next += 1;
				}

				int i;

				for(i = 0 ; i < 8 ; ++i)
				{
					if ((placeAt(m_next) != null) && (true == placeAt(m_next).isOccupy()) &&
						((placeAt(m_next) as VELDETODurakPlace).m_hand.cardCount() != 0))
					{
						break;
					}

					m_next++;
					if(m_next == 6)
					{
						m_next = 0;
					}
				}

				if (i == 8)
				{
					m_next = m_current;
					return;
				}
			}

			/// <summary>
			/// Advances m_next like getNext. With teams and one ranked seat recorded (two list
			/// entries), it wraps over four seats and jumps two seats past an empty hand. With
			/// teammates set, a result that is the attacker's partner moves on to the next seat
			/// with cards within the first four.
			/// </summary>
			private void getNextWithTeammates(bool teammates)
			{
				if((m_team) && (m_winners.Count == 2))
				{
					if(m_next == 3)
					{
						m_next = 0;
					}
					else
					{
						m_next += 1;
					}

					if ((null == placeAt(m_next)) || (false == placeAt(m_next).isOccupy()) || ((placeAt(m_next) as VELDETODurakPlace).m_hand.cardCount() == 0))
					{
						m_next = (m_next + 2) % 4;
					}

					return;
				}

				getNext ();

				if ((!m_team) || (!teammates) || ((m_current % 2) != (m_next % 2)))
				{
					return;
				}

				if(m_next == 3)
				{
					m_next = 0;
				}
				else
				{
					m_next += 1;
				}

				while ((placeAt(m_next) == null) || (false == placeAt(m_next).isOccupy()) || ((placeAt(m_next) as VELDETODurakPlace).m_hand.cardCount() == 0))
				{
					m_next++;
					if(m_next == 4)
					{
						m_next = 0;
					}
				}
			}

			/// <summary>
			/// Ends the game provisionally for a surrender. It backs up the ranks, gives every
			/// other unranked seat the current m_ctr as a shared rank, and advances m_ctr by their
			/// number. If the surrendering seat already has a rank, its pair is dropped from
			/// m_winners. onSendSurrenderAfter reverses this.
			/// </summary>
			public override void onSendSurrenderBefore(VELDETOGamePlace place)
			{
				m_ctrBackup = m_ctr;
				m_backup = new List<int> ();
				for (int i = 0; i < m_winners.Count; ++i)
				{
					m_backup.Add (m_winners [i]);
				}

				int k = 0;

				for (int i = 0; i < 6; ++i)
				{
					if ((placeAt(i) != null) && (i != (place.m_id - 1)) && (placeAt(i).m_scoreGame == 0))
					{
						m_winners.Add(i);
						m_winners.Add(m_ctr);

						placeAt(i).m_scoreGame = m_ctr;
						k = k + 1;
					}
				}

				if (k > 0)
				{
					m_ctr = m_ctr + k;
				}

				if (placeAt(place.m_id - 1).m_scoreGame > 0)
				{
					List<int> l = new List<int> ();

					for (int i = 0; i < m_winners.Count; i += 2)
					{
						if (m_winners [i] != (place.m_id - 1)) {
							l.Add (m_winners [i]);
							l.Add (m_winners [i + 1]);
						}
					}

					m_winners = l;
				}
			}

			/// <summary>
			/// Like the surrender path, but for all unranked seats. It only records pairs in
			/// m_winners and does not set their scores.
			/// </summary>
			private void draw()
			{
				m_ctrBackup = m_ctr;
				m_backup = new List<int> ();
				for (int i = 0; i < m_winners.Count; ++i)
				{
					m_backup.Add (m_winners [i]);
				}

				int k = 0;

				for (int i = 0; i < 6; ++i)
				{
					if ((placeAt(i) != null) && (placeAt(i).m_scoreGame == 0))
					{
						m_winners.Add(i);
						m_winners.Add(m_ctr);
						k = k + 1;
					}
				}

				if (k > 0)
				{
					m_ctr = m_ctr + k;
				}
			}

			/// <summary>
			/// Restores scores and ranks from the backup. m_backup must first have been filled by
			/// onSendSurrenderBefore or draw.
			/// </summary>
			public override void onSendSurrenderAfter(VELDETOGamePlace place)
			{
				m_winners = new List<int> ();
				for (int i = 0; i < 6; ++i)
				{
					if (placeAt(i) != null)
					{
						placeAt(i).m_scoreGame = 0;
					}
				}
				for (int i = 0; i < m_backup.Count; i += 2)
				{
					m_winners.Add (m_backup [i]);
					m_winners.Add (m_backup [i + 1]);
					placeAt(m_backup [i]).m_scoreGame = m_backup [i + 1];
				}

				m_ctr = m_ctrBackup;
			}

			/// <summary>
			/// Checks whether the defender can cover every open attack card at once, each with a
			/// different card. The open cards are bubble-sorted with VELDETOCardHand.compare, with
			/// their slot indices kept in step. Then, from the last sorted card back, it takes the
			/// first hand card whose m_avail slots include that slot. One miss gives false, and no
			/// open cards gives true.
			/// </summary>
			private bool checkBeat()
			{
				int[] trumpValues = new int[4];
				int[] orderTrumps = new int[4];

				switch (m_kozyrsuite)
				{
				case LGCardSuit.LGCardSuitSpades:
						trumpValues = new int[] { 3, 2, 4, 1 };
						break;
				case LGCardSuit.LGCardSuitDiamonds:
						trumpValues = new int[] { 2, 4, 1, 3 };
						break;
				case LGCardSuit.LGCardSuitClubs:
						trumpValues = new int[] { 4, 1, 3, 2 };
						break;
				case LGCardSuit.LGCardSuitHearts:
						trumpValues = new int[] { 1, 3, 2, 4 };
						break;
				}

				// Inverts the per-suit table for compare. For example, { 3, 2, 4, 1 } gives
				// orderTrumps { 3, 1, 0, 2 }.
				for (int i = 0; i < 4; i++)
				{
					orderTrumps[trumpValues[i] - 1] = i;
				}

				List<VELDETOCard> fieldList = new List<VELDETOCard>();
				List<int> fieldIndexes = new List<int>();

				for (int i = 1; i < m_field.cardCount(); i += 2)
				{
					if (m_field.cardAt(i) == null)
					{
						fieldList.Add(m_field.cardAt(i - 1));
						fieldIndexes.Add(i);
					}
				}

				if (fieldList.Count == 0)
				{
					return true;
				}

				bool swapped;
				
				do
				{
					swapped = false;

					for (int i = 0; i < fieldList.Count - 1; i++)
					{
						if (VELDETOCardHand.compare(fieldList[i], fieldList[i + 1], orderTrumps, (int)m_kozyrsuite))
						{
							VELDETOCard movedCard = fieldList[i];
							fieldList.RemoveAt(i);
							fieldList.Insert(i + 1, movedCard);

							int movedIndex = fieldIndexes[i];
							fieldIndexes.RemoveAt(i);
							fieldIndexes.Insert(i + 1, movedIndex);

							swapped = true;
						}
					}
				}
				while (swapped);
				
				// A copy of the hand, so assigned cards can be removed without touching the real
				// hand.
				List<VELDETOCard> hand = new List<VELDETOCard>(((placeAt(m_next) as VELDETODurakPlace).m_hand.cards()));

				for (int i = fieldList.Count - 1; i > -1; i--)
				{
					int e = fieldIndexes[i];

					bool found = false;
					for (int j = 0; j < hand.Count; j++)
					{
						VELDETOCard card = hand[j];
						if (m_avail.ContainsKey(card.m_id) && (m_avail[card.m_id].Contains(e)))
						{
							found = true;
							hand.Remove(card);
							break;
						}
					}

					if (!found)
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Reports whether the local seat still has anything to do, and before the deal it says
			/// yes. The defender has moves while taking, with a transfer card in hand, or when
			/// checkBeat finds a full cover. Other seats have none after passing by hand, or during
			/// a take or once every slot is covered. They have moves if a listed card is in hand or
			/// an uncovered card remains.
			/// </summary>
			public bool hasAvailableMoves()
			{
				int place = m_adapterHelper.m_myPlace;

				if (!m_gameInfo)
				{
					return (true);
				}

				if(m_next == place - 1)
				{
					if(m_takes == 1)
					{
						return (true);
					}

					foreach(int id in m_avail.Keys)
					{
						// The transfer slot is the field end, so a listed card in hand whose slots
						// include the field count can transfer.
						if (((placeAt(place - 1) as VELDETODurakPlace).m_hand.cardFind(id) != null) && (m_avail[id].Contains(m_field.cardCount())))
						{
							return (true);
						}
					}

					return (checkBeat());
				}
				else
				{
					if (m_passed)
					{
						return false;
					}

					foreach (int id in m_avail.Keys)
					{
						if ((placeAt(place - 1) as VELDETODurakPlace).m_hand.cardFind(id) != null)
						{
							return (true);
						}
					}

					if(m_takes == 1)
					{
						return (false);
					}

					bool b = true;
					for(int i = 0; i < m_field.cardCount(); ++i)
					{
						if(m_field.cardAt(i) == null)
						{
							b = false;
						}
					}

					if(b)
					{
						return (false);
					}

					return (true);
				}
			}
		}
	}
}
