/*
 * Connects a game model to a root adapter for networked play: calls from the adapter go to
 * overridable hooks and to the model, and the game's own requests go back out to the adapter. Each
 * outgoing voting is recorded as a subject/parameter pair. When the server answers, the pair is
 * either matched, parked for a resend, or dropped. Voting requests from other players pass through
 * verify hooks that answer accept or decline. m_subject carries the active subject from request
 * through accept, decline and close. Recovery state is held back from the adapter until the local
 * state has been confirmed against loaded recover data.
 */
using System;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Context;

namespace SELSALIO.Game
{
	/// <summary>
	/// Abstract base: a subclass must implement onReceive, and may override the on* hooks to verify
	/// requests and react to events.
	/// </summary>
	[Serializable]
	public abstract class LGGameDistributedBase : LGAGame, ILGGameDistributed1, ILGGameDistributed2
	{
		/// <summary>
		/// Set when a voting closes successfully after this client's own miss request was approved.
		/// While it is set, incoming voting requests get no answer. It is cleared only at
		/// rootGameBegin.
		/// </summary>
		protected bool m_misser;

		/// <summary>
		/// Subject/parameter pairs waiting to be resent, in the same two-entry layout as
		/// m_votingsSent.
		/// </summary>
		protected Queue<object> m_votingsQueued;
		/// <summary>
		/// Pairs sent but not yet answered. Each send enqueues the subject string and then the
		/// place id (or null). rootVotingRequestApproved always dequeues exactly two entries, so
		/// the pairing must be kept.
		/// </summary>
		protected Queue<object> m_votingsSent;

		/// <summary>
		/// Created on player enter for this client's place and destroyed on a leave without error.
		/// It is null before entering and after leaving, which is why callers check it.
		/// </summary>
		protected LGGameCommandChain m_responsibles;

		/// <summary>
		/// Snapshot of each model place mapped to its user id (0 for an empty place). Result data
		/// uses it, so ids come from the last snapshot rather than from the current users.
		/// </summary>
		private Dictionary<VELDETOGamePlace, int> m_placesUids;

		/// <summary>
		/// Subject of the voting in progress. Incoming requests and approvals set it; close and
		/// drop reset it to empty.
		/// </summary>
		private string m_subject;
		/// <summary>
		/// True while the approved voting is this client's own miss. rootVotingClose turns it into
		/// m_misser on success and clears it either way.
		/// </summary>
		protected bool m_missTry;

		/// <summary>
		/// False while this client's state is not yet confirmed against server recover data. While
		/// false, gameSaveRecoverData does not forward state, and a new save id triggers a reload.
		/// </summary>
		private bool m_recovered;
		/// <summary>
		/// Id of the recover data read from table data. A save notification with the same id is
		/// ignored. It is reset to 0 at game begin.
		/// </summary>
		private int m_recoverID;

		/// <summary>
		/// Latest state handed to gameSaveRecoverData. It is compared with loaded recover data to
		/// decide whether recovery is complete.
		/// </summary>
		private LGData m_currentGameState;
		/// <summary>
		/// Place id that onPlayerDrop sends a player-drop voting for.
		/// </summary>
		protected int m_exiter;

		protected abstract VELDETOGameContext onReceive(LGError error, LGData data);

		public LGGameDistributedBase()
		{
			m_misser = false;

			m_votingsQueued = new Queue<object>();
			m_votingsSent = new Queue<object>();

			m_responsibles = null;

			m_placesUids = new Dictionary<VELDETOGamePlace, int>();
			
			m_subject = "";
			m_missTry = false;

			m_recovered = false;
			m_currentGameState = null;
		}

		/// <summary>
		/// Clears the uid snapshot before base teardown.
		/// </summary>
		protected override void onDestroy()
		{
			m_placesUids.Clear();

			base.onDestroy();
		}

		/// <summary>
		/// Rebuilds the snapshot from scratch. With no model or no place list it is left empty, and
		/// makeResultsData then writes id 0 for every place.
		/// </summary>
		private void updatePlacesUids()
		{
			m_placesUids.Clear();

			if (m_model == null)
			{
				return;
			}

			if (m_model.m_places == null)
			{
				return;
			}

			foreach (VELDETOGamePlace place in m_model.m_places)
			{
				if (place.m_user == null)
				{
					m_placesUids.Add(place, 0);
				}
				else
				{
					// Add throws on a duplicate key, so each place object must appear once in
					// m_model.m_places.
					m_placesUids.Add(place, place.m_user.m_id);
				}
			}
		}

		public LGAdapterStandard root
		{
			get
			{
				return (m_root as LGAdapterStandard);
			}
		}

		/// <summary>
		/// Runs base analysis first. If the table data carries a "data" node, that node is loaded
		/// as recover data and recovery is marked unconfirmed. The uid snapshot is refreshed in
		/// every case.
		/// </summary>
		protected override void onAnalyseTableData(LGData data)
		{
			base.onAnalyseTableData(data);

			if (data.isNode("data"))
			{
				m_recoverID = data.node("data").attrInt("id");

				onLoadRecoverData(null, data.node("data"));
				// The false flag here contrasts with the true passed from rootLoadRecoverData.
				m_model.loadRecoverData(null, data.node("data"), false);

				// Clearing the stored state means rootLoadRecoverData will not mark recovery
				// complete until gameSaveRecoverData supplies a new state.
				m_recovered = false;
				m_currentGameState = null;
			}

			updatePlacesUids();
		}

		protected virtual void onTurnTimeIsUpForPlace(VELDETOPlace place)
		{ }

		protected virtual void onGameTimeIsUpForPlace(VELDETOPlace place)
		{ }

		protected virtual bool onIsResponsible()
		{ return true; }

		protected virtual void onLoadRecoverData(LGError error, LGData data)
		{ }

		protected virtual void onRandom(LGError error, string data)
		{ }

		protected virtual void onShuffle(LGError error, string data)
		{ }

		protected virtual void onVotingStarted(string subject)
		{
			logMsg("<color=green><b>onVotingStarted</b></color> subject = " + subject);
		}

		protected virtual void onVotingAccept(string subject, VELDETOPlace place)
		{
			logMsg("<color=green><b>onVotingAccept</b></color> subject = " + subject + " place = " + place.m_id.ToString());
		}

		protected virtual void onVotingSuccessful(string subject)
		{
			logMsg("<color=green><b>onVotingSuccessful</b></color> subject = " + subject);
		}

		protected virtual void onVotingFailed(string subject)
		{
			logMsg("<color=green><b>onVotingFailed</b></color> subject = " + subject);
		}

		protected virtual bool onVerifyData(LGData newdata, LGData olddata)
		{
			return true;
		}

		protected virtual bool onVerifyMissRequest(LGData data)
		{ return false; }

		protected virtual bool onVerifyPlayerDropRequest(LGData data)
		{ return false; }

		protected virtual bool onVerifyPlaceDropRequest(int pid)
		{ return false; }

		protected virtual bool onVerifyDrawRequest(LGData data)
		{ return false; }

		protected virtual bool onVerifySurrenderRequest(LGData data)
		{ return false; }

		protected virtual bool onVerifyFinishRequest(LGData data)
		{ return false; }

		protected virtual bool onVerifyRoundEndRequest(LGData data)
		{ return false; }

		/// <summary>
		/// Each onSend* method follows the same order: model Before hook, enqueue the pair, send
		/// through root, model After hook. The pair is enqueued even without a root, so an answer
		/// can be matched later.
		/// </summary>
		protected virtual void onSendMiss(int pid)
		{
			// place must resolve to a seated place with a user, because its m_user.m_id is read
			// below.
			VELDETOGamePlace place = m_model.placeById(pid);
			
			m_model.onSendMissBefore(place);

			m_votingsSent.Enqueue("miss");
			m_votingsSent.Enqueue(pid);

			if (root != null)
			{
				LGData results = new LGData("user");

				results.attrAddInt("id", place.m_user.m_id);
				results.attrAddInt("score", place.m_scoreGame);
				int win = m_model.getWinForPlace(place);
				results.attrAddInt("win", win);

				root.gameVotingMiss(results);
			}

			m_model.onSendMissAfter(place);
		}

		protected virtual void onSendPlayerDrop(int pid)
		{
			VELDETOGamePlace place = m_model.placeById(pid);

			m_model.onSendPlayerDropBefore(place);

			m_votingsSent.Enqueue("player_drop");
			m_votingsSent.Enqueue(pid);

			if (root != null)
			{
				LGData results = new LGData("user");

				results.attrAddInt("id", place.m_user.m_id);
				results.attrAddInt("score", place.m_scoreGame);
				int win = m_model.getWinForPlace(place);
				results.attrAddInt("win", win);

				root.gameVotingPlayerDrop(results);
			}

			m_model.onSendPlayerDropAfter(place);
		}

		protected virtual void onSendPlaceDrop(int pid)
		{
			VELDETOGamePlace place = m_model.placeById(pid);

			m_model.onSendPlaceDropBefore(place);

			m_votingsSent.Enqueue("place_drop");
			m_votingsSent.Enqueue(pid);

			if (root != null)
			{
				// This subject sends the adapter's place object rather than result data.
				VELDETOPlace p = root.place(pid);

				root.gameVotingPlaceDrop(p);
			}

			m_model.onSendPlaceDropAfter(place);
		}

		protected virtual void onSendDraw()
		{
			m_model.onSendDrawBefore();

			m_votingsSent.Enqueue("draw");
			// Null fills the parameter slot so the pair keeps two entries. revote turns it back
			// into 0.
			m_votingsSent.Enqueue(null);

			if (root != null)
			{
				LGData results = makeResultsData(false);

				root.gameVotingDraw(results);
			}

			m_model.onSendDrawAfter();
		}

		protected virtual void onSendSurrender()
		{
			VELDETOGamePlace place = m_model.placeById(m_myPlace);

			m_model.onSendSurrenderBefore(place);

			m_votingsSent.Enqueue("surrender");
			// Surrender is always sent for this client's own place, m_myPlace.
			m_votingsSent.Enqueue(m_myPlace);

			if (root != null)
			{
				// Results use the uid snapshot and no commission, and are then tagged with the
				// surrendering place id.
				LGData results = makeResultsData(false);

				results.attrAddInt("surrender", m_myPlace);

				root.gameVotingSurrender(results);
			}

			m_model.onSendSurrenderAfter(place);
		}

		protected virtual void onSendRoundEnd()
		{
			m_model.onSendRoundEndBefore();

			m_votingsSent.Enqueue("round_end");
			m_votingsSent.Enqueue(null);

			if (root != null)
			{
				// Uses the round result builder, which writes the same per-place user nodes as
				// makeResultsData.
				LGData results = makeRoundResultsData(false);

				root.gameVotingRoundEnd(results);
			}

			m_model.onSendRoundEndAfter();
		}

		protected virtual void onSendGameEnd()
		{
			m_model.onSendGameEndBefore();

			m_votingsSent.Enqueue("game_end");
			m_votingsSent.Enqueue(null);

			if (root != null)
			{
				LGData results = makeResultsData(false);

				root.gameVotingEnd(results);
			}

			m_model.onSendGameEndAfter();
		}

		protected override bool onIsRoundRun()
		{ return isGameRun(); }

		public sealed override void rootPlayerEnter(LGError error, VELDETOTable table, VELDETOPlace place, LGData data)
		{
			base.rootPlayerEnter(error, table, place, data);

			logMsg("<color=green><b>rootPlayerEnter</b></color> table = " + table.m_id.ToString() + " place = " + place.m_id.ToString() + " data = " + data.toPrettyString());

			// A new command chain is bound to the place this client now occupies, replacing any
			// earlier one.
			m_responsibles = new LGGameCommandChain(m_myPlace);
		}

		public sealed override void rootPlayerLeave(LGError error)
		{
			base.rootPlayerLeave(error);

			logMsg("<color=green><b>rootPlayerLeave</b></color>");

			// On error the chain is kept, so a failed leave does not destroy it.
			if (error != null)
			{
				return;
			}

			m_responsibles.destroy();
			m_responsibles = null;
		}

		public sealed override void rootGameOffer(LGError error)
		{
			base.rootGameOffer(error);
		}

		public sealed override void rootGameBegin(LGError error, LGData data)
		{
			// Cleared before the base begin so that the new game starts with votings answered
			// again. Afterwards the snapshot is retaken and recovery counts as complete.
			m_misser = false;

			base.rootGameBegin(error, data);

			updatePlacesUids();

			m_recovered = true;
			m_recoverID = 0;
		}

		public void rootReceive(LGError error, LGData data)
		{
			logMsg("<color=green><b>rootReceive</b></color> " + data.toPrettyString());

			// The subclass hook sees the message before the model does.
			onReceive(error, data);

			m_model.receive(error, data);
		}

		/// <summary>
		/// Answers a server notice that recover data with id sid was saved. If sid matches the
		/// table's recover id, nothing is done. If this client is not yet recovered, it asks root
		/// for the data and passes the notice to the model.
		/// </summary>
		public void rootSaveRecoverData(LGError error, int sid)
		{
			logMsg("<color=green><b>rootSaveRecoverData</b></color> sid = " + sid.ToString());

			if (sid == m_recoverID)
			{
				return;
			}

			if (!m_recovered)
			{
				logMsg("<color=green><b>rootSaveRecoverData</b></color> Fuck, my recover data is old! Loading new data..");

				if (root != null)
				{
					root.gameLoadRecoverData();
				}

				m_model.saveRecoverData(error, sid);
			}
		}

		public void rootLoadRecoverData(LGError error, LGData data)
		{
			logMsg("<color=green><b>rootLoadRecoverData</b></color> " + data.toPrettyString());

			// Recovery is confirmed only when a local state exists, recovery is still pending, and
			// onVerifyData accepts the pair (local state, data/RecoverData). The default
			// onVerifyData returns true. In every case the loaded data still goes to the hook and
			// the model.
			if (m_currentGameState != null)
			{
				if (!m_recovered)
				{
					if (onVerifyData(m_currentGameState, data.node("data").node("RecoverData")))
					{
						m_recovered = true;
					}
				}
			}

			onLoadRecoverData(error, data.node("data"));
			m_model.loadRecoverData(error, data.node("data"), true);
		}

		public void rootRandom(LGError error, string data)
		{
			logMsg("<color=green><b>rootRandom</b></color> " + data);

			onRandom(error, data);
			m_model.random(error, data);
		}

		public void rootShuffle(LGError error, string data)
		{
			logMsg("<color=green><b>rootShuffle</b></color> " + data);

			onShuffle(error, data);
			m_model.shuffle(error, data);
		}

		/// <summary>
		/// The hook runs before the model here, whereas rootGameTimeIsUpForPlace updates the model
		/// first and calls the hook afterwards.
		/// </summary>
		public void rootTurnTimeIsUpForPlace(VELDETOPlace place)
		{
			onTurnTimeIsUpForPlace(place);

			VELDETOGamePlace gameplace = m_model.placeById(place.m_id);
			m_model.turnTimeIsUpForPlace(gameplace);
		}

		public void rootGameTimeIsUpForPlace(VELDETOPlace place)
		{
			VELDETOGamePlace gameplace = m_model.placeById(place.m_id);
			m_model.gameTimeIsUpForPlace(gameplace);

			onGameTimeIsUpForPlace(place);
		}

		/// <summary>
		/// Server answer to this client's oldest sent voting. "Already activated" (per the log
		/// text) moves the pair to the resend queue; any other error discards it. On success the
		/// pair's subject becomes the active subject.
		/// </summary>
		public void rootVotingRequestApproved(LGError error)
		{
			logMsg("<color=green><b>rootVotingRequestApproved</b></color>");

			if (error != null)
			{
				if (error.m_id == 9011003)
				{
					logMsg("<color=red><b>rootVotingRequestApproved</b></color> with error - " + error.m_id.ToString() + " errorGameVotingAlreadyActivated");

					object o = m_votingsSent.Dequeue();
					m_votingsQueued.Enqueue(o);

					object p = m_votingsSent.Dequeue();
					m_votingsQueued.Enqueue(p);
				}
				else
				{
					m_votingsSent.Dequeue();
					m_votingsSent.Dequeue();
				}

				if (error.m_id == 9011001)
				{
					logMsg("<color=red><b>rootVotingRequestApproved</b></color> with error - " + error.m_id.ToString() + " errorGameVotingIncorrectSuggestion");
				}

				if (error.m_id == 9011002)
				{
					logMsg("<color=red><b>rootVotingRequestApproved</b></color> with error - " + error.m_id.ToString() + " errorGameVotingIncorrectSubject");
				}

				return;
			}

			// The parameter half of the pair is dropped here; only the subject is kept.
			m_subject = m_votingsSent.Dequeue() as string;
			m_votingsSent.Dequeue();

			if (m_subject.Equals("miss"))
			{
				m_missTry = true;
			}

			onVotingStarted(m_subject);
			m_model.votingStarted(m_subject);
		}

		/// <summary>
		/// Another player asked for a miss. The subject is recorded even when m_misser makes this
		/// client stay silent. Otherwise onVerifyMissRequest decides, and the default declines. The
		/// model is only told when a root exists to answer.
		/// </summary>
		public void rootVotingMiss(LGData data)
		{
			logMsg("<color=green><b>rootVotingMiss</b></color> " + data.toPrettyString());

			m_subject = "miss";

			if (m_misser)
			{
				return;
			}

			int userId = data.attrInt("id");
			// Looked up by user id from the request, not by place id.
			VELDETOGamePlace place = m_model.placeByUserId(userId);

			if (onVerifyMissRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();

					m_model.votingAccept(m_subject, place);
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();

					m_model.votingFailed(m_subject);
				}
			}
		}

		public void rootVotingPlayerDrop(LGData data)
		{
			logMsg("<color=green><b>rootVotingPlayerDrop</b></color> " + data.toPrettyString());

			m_subject = "player_drop";

			if (m_misser)
			{
				return;
			}

			int userId = data.attrInt("id");
			VELDETOGamePlace place = m_model.placeByUserId(userId);

			if (onVerifyPlayerDropRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();

					m_model.votingAccept(m_subject, place);
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();

					m_model.votingFailed(m_subject);
				}
			}
		}

		/// <summary>
		/// Unlike the miss and player-drop handlers, this one receives the adapter's place directly
		/// and verifies it by place id.
		/// </summary>
		public void rootVotingPlaceDrop(VELDETOPlace place)
		{
			logMsg("<color=green><b>rootVotingPlaceDrop</b></color> place = " + place.m_id.ToString());

			m_subject = "place_drop";

			if (m_misser)
			{
				return;
			}

			VELDETOGamePlace gameplace = m_model.placeById(place.m_id);

			if (onVerifyPlaceDropRequest(place.m_id))
			{
				if (root != null)
				{
					root.gameVotingAccept();

					m_model.votingAccept(m_subject, gameplace);
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();

					m_model.votingFailed(m_subject);
				}
			}
		}

		/// <summary>
		/// Draw, surrender, finish and round-end requests are answered to the server only; the
		/// model is not told of the reply here.
		/// </summary>
		public void rootVotingDraw(LGData data)
		{
			logMsg("<color=green><b>rootVotingDraw</b></color> " + data.toPrettyString());

			m_subject = "draw";

			if (m_misser)
			{
				return;
			}

			if (onVerifyDrawRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}

		public void rootVotingSurrender(LGData data)
		{
			logMsg("<color=green><b>rootVotingSurrender</b></color> " + data.toPrettyString());

			m_subject = "surrender";

			if (m_misser)
			{
				return;
			}

			if (onVerifySurrenderRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}

		public void rootVotingFinish(LGData data)
		{
			logMsg("<color=green><b>rootVotingFinish</b></color> " + data.toPrettyString());

			// A finish request maps to the same "game_end" subject that onSendGameEnd uses.
			m_subject = "game_end";

			if (m_misser)
			{
				return;
			}

			if (onVerifyFinishRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}

		public void rootVotingRoundEnd(LGData data)
		{
			logMsg("<color=green><b>rootVotingRoundEnd</b></color> " + data.toPrettyString());

			m_subject = "round_end";

			if (m_misser)
			{
				return;
			}

			if (onVerifyRoundEndRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}

		/// <summary>
		/// Round start is handled as a voting with no verify step: the subject is set and the round
		/// offer goes out right away.
		/// </summary>
		public void rootVotingRoundBegin()
		{
			logMsg("<color=green><b>rootVotingRoundBegin</b></color>");

			m_subject = "round_begin";

			rootRoundOffer();
		}

		/// <summary>
		/// Custom votings are only logged; no answer is sent.
		/// </summary>
		public void rootVotingCustom(LGData data)
		{
			logMsg("<color=green><b>rootVotingCustom</b></color> " + data.toPrettyString());
		}

		/// <summary>
		/// A player's vote on the active subject. Any error is logged by id and ignored. Otherwise
		/// the hook and the model record the vote, and for "round_begin" the vote also counts as a
		/// round accept.
		/// </summary>
		public void rootVotingAccept(LGError error, VELDETOPlace place)
		{
			logMsg("<color=green><b>rootVotingAccept</b></color> place = " + place.m_id.ToString());

			if (error != null)
			{
				if (error.m_id == 9011006)
				{
					logMsg("<color=red><b>rootVotingAccept</b></color> with error - " + error.m_id.ToString() + " errorGameVotingAlreadyVoted");
				}

				if (error.m_id == 9011005)
				{
					logMsg("<color=red><b>rootVotingAccept</b></color> with error - " + error.m_id.ToString() + " errorGameVotingNotInvolved");
				}

				if (error.m_id == 9011004)
				{
					logMsg("<color=red><b>rootVotingAccept</b></color> with error - " + error.m_id.ToString() + " errorGameVotingNotActivated");
				}

				if (error.m_id == 9002031)
				{
					logMsg("<color=red><b>rootVotingAccept</b></color> with error - " + error.m_id.ToString() + " errorGameCantVote");
				}

				return;
			}
			
			onVotingAccept(m_subject, place);

			VELDETOGamePlace gameplace = m_model.placeById(place.m_id);
			m_model.votingAccept(m_subject, gameplace);

			if (m_subject.Equals("round_begin"))
			{
				rootRoundAccept(error, place);
			}
		}

		/// <summary>
		/// A decline without error marks the active subject failed in the model at once, before the
		/// voting closes.
		/// </summary>
		public void rootVotingDecline(LGError error, VELDETOPlace place)
		{
			logMsg("<color=green><b>rootVotingDecline</b></color> place = " + place.m_id.ToString());

			if (error != null)
			{
				if (error.m_id == 9011006)
				{
					logMsg("<color=red><b>rootVotingDecline</b></color> with error - " + error.m_id.ToString() + " errorGameVotingAlreadyVoted");
				}

				if (error.m_id == 9011005)
				{
					logMsg("<color=red><b>rootVotingDecline</b></color> with error - " + error.m_id.ToString() + " errorGameVotingNotInvolved");
				}

				if (error.m_id == 9011004)
				{
					logMsg("<color=red><b>rootVotingDecline</b></color> with error - " + error.m_id.ToString() + " errorGameVotingNotActivated");
				}
				
				if (error.m_id == 9002031)
				{
					logMsg("<color=red><b>rootVotingDecline</b></color> with error - " + error.m_id.ToString() + " errorGameCantVote");
				}

				return;
			}

			m_model.votingFailed(m_subject);
		}

		/// <summary>
		/// result 1 means success. Success runs the success hooks, turns an approved miss into
		/// m_misser, and starts or ends the round for those subjects. Any other value counts as
		/// failure. Afterwards the state is reset and one parked voting, if any, is resent.
		/// </summary>
		public void rootVotingClose(int result)
		{
			logMsg("<color=green><b>rootVotingClose</b></color> result = " + result.ToString());

			// The wait modal is hidden whatever the outcome.
			LGApplication.app().modalmanager().modalWaitHide(true);

			if (result == 1)
			{
				onVotingSuccessful(m_subject);

				m_model.votingSuccessful(m_subject);

				if (m_missTry)
				{
					m_misser = true;
				}

				if (m_subject.Equals("round_begin"))
				{
					rootRoundBegin(null, null);
				}

				if (m_subject.Equals("round_end"))
				{
					rootRoundEnd(null);
				}
			}
			else
			{
				onVotingFailed(m_subject);

				m_model.votingFailed(m_subject);
			}

			m_missTry = false;
			m_subject = "";

			if (m_votingsQueued.Count > 0)
			{
				revote();
			}
		}

		/// <summary>
		/// The voting was dropped without a result, so no success or failure hook runs. The state
		/// is still reset and one parked voting is resent.
		/// </summary>
		public void rootVotingDrop(LGError error)
		{
			logMsg("<color=green><b>rootVotingDrop</b></color>");

			LGApplication.app().modalmanager().modalWaitHide(true);

			m_missTry = false;
			m_subject = "";

			if (m_votingsQueued.Count > 0)
			{
				revote();
			}
		}

		/// <summary>
		/// Builds a "result" node with one "user" child per model place, carrying its snapshot id
		/// (0 if absent), score and win. With commission the win is scaled by (1 − fee/100) and
		/// cast to int, using the root fee when it is positive and 11 otherwise. For example, win
		/// 199 with fee 5 gives 199 × 0.95 = 189.05, stored as 189.
		/// </summary>
		protected LGData makeResultsData(bool commission)
		{
			LGData results = new LGData("result");

			foreach (VELDETOGamePlace place in m_model.m_places)
			{
				LGData uResult = new LGData("user");

				int userUid = 0;

				if (!m_placesUids.TryGetValue(place, out userUid))
				{
					uResult.attrAddInt("id", 0);
				}
				else
				{
					uResult.attrAddInt("id", userUid);
				}

				uResult.attrAddInt("score", place.m_scoreGame);

				int win = m_model.getWinForPlace(place);
				// With commission false the factor is 1 and root.gameFee() is not called, so a
				// null root only matters when commission is true.
				win = (int)(win * (commission ? 1f - ((root.gameFee() > 0 ? root.gameFee() : 11f) * 0.01f) : 1f));

				uResult.attrAddInt("win", win);

				results.nodeAdd(uResult);
			}

			return results;
		}

		/// <summary>
		/// Same per-place structure and commission rule as makeResultsData; it is used for
		/// round-end votings.
		/// </summary>
		protected LGData makeRoundResultsData(bool commission)
		{
			LGData results = new LGData("result");

			foreach (VELDETOGamePlace place in m_model.m_places)
			{
				LGData uResult = new LGData("user");

				int userUid = 0;

				if (!m_placesUids.TryGetValue(place, out userUid))
				{
					uResult.attrAddInt("id", 0);
				}
				else
				{
					uResult.attrAddInt("id", userUid);
				}

				uResult.attrAddInt("score", place.m_scoreGame);

				int win = m_model.getWinForPlace(place);
				win = (int)(win * (commission ? 1f - ((root.gameFee() > 0 ? root.gameFee() : 11f) * 0.01f) : 1f));

				uResult.attrAddInt("win", win);

				results.nodeAdd(uResult);
			}

			return results;
		}

		/// <summary>
		/// Resends the oldest parked pair through its onSend* method, which puts it back into
		/// m_votingsSent. A null parameter becomes 0. A subject with no matching branch is consumed
		/// without being sent.
		/// </summary>
		private void revote()
		{
			string subject = m_votingsQueued.Dequeue() as string;
			int param = (m_votingsQueued.Dequeue() as int?) ?? 0;

			if (subject.Equals("miss"))
			{
				onSendMiss(param);
				return;
			}

			if (subject.Equals("player_drop"))
			{
				onSendPlayerDrop(param);
				return;
			}

			if (subject.Equals("place_drop"))
			{
				onSendPlaceDrop(param);
				return;
			}

			if (subject.Equals("draw"))
			{
				onSendDraw();
				return;
			}

			if (subject.Equals("surrender"))
			{
				onSendSurrender();
				return;
			}

			if (subject.Equals("round_end"))
			{
				onSendRoundEnd();
				return;
			}

			if (subject.Equals("game_end"))
			{
				onSendGameEnd();
				return;
			}
		}

		public override void gameAccept()
		{
			if (root != null)
			{
				root.gameAccept();
			}
		}

		public void gameSend(LGData data, VELDETOUser u)
		{
			if (root != null)
			{
				root.gameSend(data, u);
			}
		}

		public void gameSendAll(LGData data)
		{
			if (root != null)
			{
				root.gameSendAll(data);
			}
		}

		public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, VELDETOPlace place)
		{
			return (root != null) ? root.gameSetUpTurnTimerAndGameTimer(turnTime, gameTime, place) : false;
		}

		public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, VELDETOPlace place)
		{
			return (root != null) ? root.gameSetUpCurrentTurnTimerAndGameTimer(turnTime, gameTime, place) : false;
		}

		public bool gameStartTimerForPlace(VELDETOPlace place)
		{
			return (root != null) ? root.gameStartTimerForPlace(place) : false;
		}

		public void gameStopTimerForPlace(VELDETOPlace place)
		{
			if (root != null)
			{
				root.gameStopTimerForPlace(place);
			}
		}

		public bool gameIsTimerRunningForPlace(VELDETOPlace place)
		{
			return (root != null) ? root.gameIsTimerRunningForPlace(place) : false;
		}

		public int gameCurrentTurnTimeForPlace(VELDETOPlace place)
		{
			if (root != null)
			{
				return root.gameCurrentTurnTimeForPlace(place);
			}

			return 0;
		}

		public int gameCurrentGameTimeForPlace(VELDETOPlace place)
		{
			if (root != null)
			{
				return root.gameCurrentGameTimeForPlace(place);
			}

			return 0;
		}

		/// <summary>
		/// The state is always stored for later comparison. It reaches root only for a reacquired
		/// join whose recovery is confirmed; after that, any chain voting is closed.
		/// </summary>
		public void gameSaveRecoverData(LGData data)
		{
			m_currentGameState = data;

			if (m_joinType != (int)LGDefines.JoinType1.Reacquired)
			{
				return;
			}

			if (!m_recovered)
			{
				return;
			}

			if (root != null)
			{
				root.gameSaveRecoverData(data);
			}

			if (m_responsibles != null)
			{
				m_responsibles.closeVoting();
			}
		}

		public void gameLoadRecoverData()
		{
			if (root != null)
			{
				root.gameLoadRecoverData();
			}
		}

		public void gameRandom(int size, int max)
		{
			if (root != null)
			{
				root.gameRandom(size, max);
			}
		}

		public void gameShuffle(int size)
		{
			if (root != null)
			{
				root.gameShuffle(size);
			}
		}

		/// <summary>
		/// True after this client's miss voting succeeded, until the next game begins.
		/// </summary>
		public bool gameIsMiss()
		{
			return (m_misser);
		}

		/// <summary>
		/// These forwarders pass results straight to root without recording a pair in
		/// m_votingsSent.
		/// </summary>
		public void gameVotingMiss(LGData results)
		{
			if (root != null)
			{
				root.gameVotingMiss(results);
			}
		}

		public void gameVotingPlayerDrop(LGData results)
		{
			if (root != null)
			{
				root.gameVotingPlayerDrop(results);
			}
		}

		public void gameVotingPlaceDrop(VELDETOPlace place)
		{
			if (root != null)
			{
				root.gameVotingPlaceDrop(place);
			}
		}

		/// <summary>
		/// Unlike the result forwarders, draw and surrender go through onSendDraw/onSendSurrender,
		/// which build their own results and record the pair.
		/// </summary>
		public void gameVotingDraw()
		{
			gameSendDraw();
		}

		public void gameVotingSurrender()
		{
			gameSendSurrender();
		}

		public void gameVotingRoundEnd(LGData results)
		{
			if (root != null)
			{
				root.gameVotingRoundEnd(results);
			}
		}

		public void gameVotingEnd(LGData results)
		{
			if (root != null)
			{
				root.gameVotingEnd(results);
			}
		}

		public void gameVotingCustom(LGData data, string subject)
		{
			if (root != null)
			{
				root.gameVotingCustom(data, subject);
			}
		}

		public override void gameVotingAccept()
		{
			if (root != null)
			{
				root.gameVotingAccept();
			}
		}

		public override void gameVotingDecline()
		{
			if (root != null)
			{
				root.gameVotingDecline();
			}
		}

		public void gameVotingDrop()
		{
			if (root != null)
			{
				root.gameVotingDrop();
			}
		}

		public void gameSendMiss(int pid)
		{
			onSendMiss(pid);
		}

		public void gameSendPlayerDrop(int pid)
		{
			onSendPlayerDrop(pid);
		}

		public void gameSendPlaceDrop(int pid)
		{
			onSendPlaceDrop(pid);
		}

		public void gameSendDraw()
		{
			onSendDraw();
		}

		public void gameSendSurrender()
		{
			onSendSurrender();
		}

		/// <summary>
		/// Sends a player-drop voting for the place stored in m_exiter.
		/// </summary>
		public void onPlayerDrop()
		{
			gameSendPlayerDrop(m_exiter);
		}

		/// <summary>
		/// A responsible client sends at once, and onIsResponsible defaults to true. Otherwise the
		/// send is wrapped as a callback on the command chain and runs when the chain invokes it.
		/// Without a chain, nothing is sent.
		/// </summary>
		public void gameSendRoundEnd()
		{
			if (onIsResponsible())
			{
				onSendRoundEnd();
				return;
			}

			if (m_responsibles != null)
			{
				Action<object> action = (o) =>
				{
					onSendRoundEnd();
				};

				LGCallback reaction = LGCallback.lgCallback(this, action);

				m_responsibles.reaction = reaction;
				m_responsibles.subject = "round_end";
				m_responsibles.vote();
			}
		}

		/// <summary>
		/// Same responsible-or-chain routing as gameSendRoundEnd, under the "game_end" subject.
		/// </summary>
		public void gameSendGameEnd()
		{
			if (onIsResponsible())
			{
				onSendGameEnd();
				return;
			}

			if (m_responsibles != null)
			{
				Action<object> action = (o) =>
				{
					onSendGameEnd();
				};

				LGCallback reaction = LGCallback.lgCallback(this, action);

				m_responsibles.reaction = reaction;
				m_responsibles.subject = "game_end";
				m_responsibles.vote();
			}
		}

		public override void gameDraw()
		{
			gameSendDraw();
		}

		public override void gameSurrender()
		{
			gameSendSurrender();
		}

		/// <summary>
		/// Round accept and decline use the voting answers, which matches rootVotingRoundBegin
		/// treating round start as a voting.
		/// </summary>
		public override void gameRoundAccept()
		{
			if (root != null)
			{
				root.gameVotingAccept();
			}
		}

		public override void gameRoundDecline()
		{
			if (root != null)
			{
				root.gameVotingDecline();
			}
		}
	}
}
