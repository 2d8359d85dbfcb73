/*
 * Routes state-machine events to session actions, moves HTTP, proxy and socket requests through
 * their queues, works out level progress from a rating, and keeps the lists of global and locator
 * URLs. Each onEvent handler logs the transition and runs its action only while its condition is
 * running on the sending state machine. A request made by sendProxy or sendServer waits in a wait
 * queue until nextProxySend or nextServerSend moves it to a query queue and sends it. Replies mark
 * requests complete, and completed requests pass to a ready queue strictly in send order. HTTP
 * objects are pooled in free and busy lists that the send and receive methods share, and the
 * global config is parsed from and saved as a tagged string under one application key.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;

namespace SELSALIO.Modules.Session {
	public partial class LGSession : LGObjectUpdate {

		// ------------------------------------------------------------------------------------------
		// Query state conditions
		protected void onEventLocatorQuery( LGEvent e ) {
			// Every handler below has this same shape: the sender is cast to the LGStateMachine2
			// that raised the event, so any other sender type throws here; the transition is
			// logged as current state, path and next state; and the action runs only while the
			// named condition is running.
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			// When the condition is not running, the event is dropped and no action is taken.
			if( !a.conditionIsRun( m_ctLocatorQuery ) )
				return;

			locatorQuery();
		}

		protected void onEventLastQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLastQuery ) )
				return;

			// The payload is cast to LGData and passed on, so handlers that read e.m_data need the
			// event to carry LGData or null.
			lastQuery( (LGData)e.m_data );
		}

		protected void onEventRemindQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctRemindQuery ) )
				return;

			remindQuery( (LGData)e.m_data );
		}

		protected void onEventSecretQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctSecretQuery ) )
				return;

			secretQuery( (LGData)e.m_data );
		}

		protected void onEventRegisterQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctRegisterQuery ) )
				return;

			registrationQuery( (LGData)e.m_data );
		}

		protected void onEventLogonGuestQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogonGuestQuery ) )
				return;

			// Each logon variant from here to onEventLogonLastQuery checks its own condition but
			// passes its payload to the same logonQuery, so the variants differ only in which
			// condition gates them.
			logonQuery( (LGData)e.m_data );
		}

		protected void onEventLogonGalviraQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogonGalviraQuery ) )
				return;

			logonQuery( (LGData)e.m_data );
		}

		protected void onEventLogonQuickQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogonQuickQuery ) )
				return;

			logonQuery( (LGData)e.m_data );
		}

		protected void onEventLogonGamecenterQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogonGamecenterQuery ) )
				return;

			logonQuery( (LGData)e.m_data );
		}

		protected void onEventLogonExternalQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogonExternalQuery ) )
				return;

			logonQuery( (LGData)e.m_data );
		}

		protected void onEventLogonSessionQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogonSessionQuery ) )
				return;

			logonQuery( (LGData)e.m_data );
		}

		protected void onEventLogonLastQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogonLastQuery ) )
				return;

			logonQuery( (LGData)e.m_data );
		}

		protected void onEventBalanceQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctBalanceQuery ) )
				return;

			// The balance, profile, top-stars, logout, sleep, wake, restore and socket handlers
			// take no payload, and they ignore e.m_data.
			balanceQuery();
		}

		protected void onEventProfileQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctProfileQuery ) )
				return;

			profileLoad();
		}

		protected void onEventTopStarsQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctTopStarsQuery ) )
				return;

			topStarsQuery();
		}

		protected void onEventLogoutQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctLogoutQuery ) )
				return;

			logoutQuery();
		}

		protected void onEventSleepQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctSleepQuery ) )
				return;

			sleepQuery();
		}

		protected void onEventWakeQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctWakeQuery ) )
				return;

			wakeQuery();
		}

		protected void onEventRestoreQuery( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctRestoreQuery ) )
				return;

			restoreQuery();
		}

		protected void onEventSocketOpen( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctSocketOpen ) )
				return;

			socketOpen();
		}

		protected void onEventSocketConnect( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctSocketConnect ) )
				return;

			socketConnect();
		}

		protected void onEventSocketDisconnect( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( "ctSocketDisconnect" ) )
				return;

			socketDisconnect();
		}

		protected void onEventSocketReconnect( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctSocketReconnect ) )
				return;

			socketReconnect();
		}

		protected void onEventSocketClose( LGEvent e ) {
			LGStateMachine2 a = (LGStateMachine2)e.m_sender;
			logMsg( "STATEMACHINE(" + a.stateCurrent() + ")--(" + a.pathCurrent() + ")--(" + a.stateNext() + ")-> " + e.m_name );
			if( !a.conditionIsRun( m_ctSocketClose ) )
				return;

			socketClose();
		}

		protected void setRating( int rating ) {
			// The thresholds rise in order, and index i holds the lowest rating for level i. The
			// loop starts at Length - 2, so the final entry is not a level of its own.
			int[] ratings = { 0,
							30,
							200,
							500,
							1000,
							5000,
							10000,
							20000,
							50000,
							100000,
							150000,
							200000,
							250000,
							300000,
							350000,
							400000,
							450000,
							500000,
							550000,
							600000,
							650000,
							700000,
							750000,
							800000,
							850000,
							900000,
							950000,
							1000000,
							1050000,
							1100000,
							1150000,
							2147483647 };

			m_rating = rating;

			// These are reset first, so a rating below ratings[0], such as a negative one, matches
			// no threshold and leaves level, next level and progress all at 0.
			m_level = 0;
			m_levelNext = 0;
			m_levelNextProgress = 0;
			// Scans downward and stops at the highest threshold not above the rating. Example: 750
			// fails 1000 at index 4 and matches 500 at index 3. That gives level 3, next level 4
			// and progress 100 - 100 * (1000 - 750) / (1000 - 500) = 100 - 50 = 50.
			for( int il = ratings.Length - 2; il >= 0; il -= 1 ) {
				if( m_rating >= ratings[ il ] ) {
					m_level = il;
					// At the top level, index Length - 2 with threshold 1150000, there is no
					// higher level, so the next level equals the current one and progress is 0.
					m_levelNext = (m_level < ratings.Length - 2) ? m_level + 1 : m_level;
					if( il + 1 <= ratings.Length - 2 ) {
						// Integer division truncates, so progress is a whole percentage from 0 to
						// 100. It is 0 exactly at a threshold. Near the next threshold it can
						// reach 100: with a gap of 500 and a rating of 999, 100 * 1 / 500 is 0,
						// giving 100. The largest product, 100 * 50000, fits in an int.
						m_levelNextProgress = 100 - 100 * (ratings[ il + 1 ] - m_rating) / (ratings[ il + 1 ] - ratings[ il ]);
					} else {
						m_levelNextProgress = 0;
					}
					break;
				}
			}
			// The rating is also written to the current user object, so both hold the same value
			// after each call.
			VELDETOUser.lgMe().m_rating = m_rating;
		}
			
		// ------------------------------------------------------------------------------------------
		// HTTP request's

		public bool httpSend( string url, Action<LGEvent> cb ) {
			// A null or empty URL is refused before anything is taken from the pool, so a false
			// return leaves both pool lists as they were.
			if( url == null )
				return false;
			if( url.Length < 1 )
				return false;

			LGHttpData http = null;
			int httpIndex = -1;
			// Searches the free pool from the end for an LGHttpData. An entry of another type
			// casts to null and the search goes on. onHttpRecv appends data objects at the end, so
			// they are met first from that side.
			for( int ih = m_freeHttp.Count - 1; http == null && ih >= 0; ih-- ) {
				http = m_freeHttp[ ih ] as LGHttpData;
				httpIndex = ih;
			}

			// With nothing pooled, a new object is made. Otherwise the reused one leaves the free
			// list before it joins the busy list, so it sits in only one list at a time.
			if( http == null )
				http = new LGHttpData();
			else if( httpIndex >= 0 )
				m_freeHttp.RemoveAt( httpIndex );

			m_buzyHttp.Add( http );
			// The callback travels with the request as its context, and onHttpRecv reads it back
			// from there to answer the caller.
			http.m_context = cb;
			http.headerAddStandart();
			// The reply goes to onHttpRecv and not straight to cb, so pool bookkeeping wraps the
			// caller's callback.
			http.queryData( url, onHttpRecv );
			return true;
		}

		public bool httpSend( string url, LGData data, Action<LGEvent> cb ) {
			if( url == null )
				return false;
			if( url.Length < 1 )
				return false;

			LGHttpData http = null;
			int httpIndex = -1;
			for( int ih = m_freeHttp.Count - 1; http == null && ih >= 0; ih-- ) {
				http = m_freeHttp[ ih ] as LGHttpData;
				httpIndex = ih;
			}

			if( http == null )
				http = new LGHttpData();
			else if( httpIndex >= 0 )
				m_freeHttp.RemoveAt( httpIndex );

			m_buzyHttp.Add( http );
			http.m_context = cb;

			http.headerAddStandart();
			// A null body falls back to the bodyless query, the same as the first overload.
			if( data != null )
				http.queryData( url, data, onHttpRecv );
			else
				http.queryData( url, onHttpRecv );

			return true;
		}

		public bool httpSend( string url, string data, Action<LGEvent> cb, bool json = false ) {
			if( url == null )
				return false;
			if( url.Length < 1 )
				return false;

			LGHttpString http = null;
			int httpIndex = -1;
			// String requests are searched from the front because onHttpRecv inserts them at index
			// 0, so each overload meets its own type first.
			for( int ih = 0; http == null && ih < m_freeHttp.Count; ih++ ) {
				http = m_freeHttp[ ih ] as LGHttpString;
				httpIndex = ih;
			}

			if( http == null )
				http = new LGHttpString();
			else if( httpIndex >= 0 )
				m_freeHttp.RemoveAt( httpIndex );

			m_buzyHttp.Add( http );
			http.m_context = cb;

			// The json flag picks the JSON header set instead of the standard one; the rest of the
			// flow matches the other overloads.
			if( json )
				http.headerAddJson();
			else
				http.headerAddStandart();

			if( data != null )
				http.queryStr( url, data, onHttpRecv );
			else
				http.queryStr( url, onHttpRecv );

			return true;
		}

		protected void onHttpRecv( LGEvent e ) {
			LGHttp http = (LGHttp)e.m_sender;
			Action<LGEvent> cb = (Action<LGEvent>)http.context();

			// Remove returns false for an object not in the busy list. A second reply for the same
			// object, or one this session did not send, ends here and cb is never called.
			if( !m_buzyHttp.Remove( http ) )
				return;

			LGEvent ec = LGEvent.lgEvent( LGHttp.eventAnswReceive, http.error(), http, http );
			cb( ec );
			
			// clean() runs only after cb returns, so callers must read the response inside the
			// callback and not keep the request object, which the next httpSend may reuse.
			http.clean();
			// The free pool is capped at 32, and a finished request beyond that is dropped. Data
			// objects go to the end and string objects to the front, matching the direction each
			// httpSend overload searches.
			if( m_freeHttp.Count < 32 ) {
				if( http is LGHttpData ) {
					m_freeHttp.Add( http );
				} else if( http is LGHttpString ) {
					m_freeHttp.Insert( 0, http );
				}
			}
		}

		// ------------------------------------------------------------------------------------------
		// Send api request's

		public bool sendProxy( string path, LGData data, object receiver, Action<LGEvent> method, bool websocket ) {
			return sendProxy( "cmd_ctp", path, data, receiver, method, websocket );
		}

		public bool sendProxy( string type, string path, LGData data, object receiver, Action<LGEvent> method, bool websocket ) {
			// The request is built and its callback bound to receiver and method before it is
			// queued, so the callback is in place by the time any reply completes it.
			LGSessionRequest r = LGSessionRequest.lgRequest( type, path, data );
			r.cb( LGCallback.lgCallback( receiver, method ) );
			return sendProxy( r, websocket );
		}

		public bool sendProxy( LGSessionRequest r, bool websocket ) {
			// With websocket set, the request joins the server queues and nextServerSend sends it;
			// unlike sendServer, this path does not check isConnect. Otherwise it waits for
			// nextProxySend over HTTP.
			if( websocket ) {
				// Each channel's id comes from its own pre-incremented counter, so the first
				// request on a channel gets id 1. The lookup table is keyed by r.m_index, not by
				// this id, and onServerRecv finds answers by that same m_index.
				r.m_id = ++m_srvRequestCount;
				m_srvRequest[ r.m_index ] = r;
				m_srvRequestWait.Enqueue( r );
			} else {
				r.m_id = ++m_prxRequestCount;
				m_prxRequest[ r.m_index ] = r;
				m_prxRequestWait.Enqueue( r );
			}
			return true;
		}

		// ------------------------------------------------------------------------------------------
		// Proxy update's

		protected bool nextProxySend() {
			// Each call sends exactly one waiting request in its own pack, unlike nextServerSend,
			// which batches.
			LGSessionRequest r = (LGSessionRequest)m_prxRequestWait.Dequeue();
			if( r == null )
				return false;

			r.m_timeCmd = LGCommon.now();
			// The request joins the in-flight queue before it is sent, so m_prxRequestQuery stays
			// in send order, which onProxyRecv relies on to release replies.
			m_prxRequestQuery.Enqueue( r );

			// The first free LGHttpPack is reused when there is one, else a new one is made; it
			// counts as busy until onProxyRecv removes it.
			LGHttpPack http = (m_freeProxy.Count > 0) ? m_freeProxy[ 0 ] : new LGHttpPack();
			if( m_freeProxy.Count > 0 )
				m_freeProxy.RemoveAt( 0 );
			m_buzyProxy.Add( http );

			LGSessionPack pack = LGSessionPack.lgPack();
			pack.requestAdd( r );

			// A random 8-character word goes into each URL, so no two requests share the same URL.
			string aurl = proxyUrlHttp() + "?rndwrd=" + LGCommon.getRndWord( 8 ) + "&";
			http.headerAddStandart();
			http.queryPack( aurl, pack, onProxyRecv );

			return true;
		}

		protected void onProxyRecv( LGEvent e ) {
			LGHttpPack http = (LGHttpPack)e.m_sender;
			LGSessionRequest r = (LGSessionRequest)e.m_data;

			// A reply for an object not in the busy list is ignored before the request is touched.
			if( !m_buzyProxy.Remove( http ) )
				return;

			r.m_timeMsg = LGCommon.now();
			// complete(true) marks only this request done; it may still wait behind older ones in
			// the queue.
			r.complete( true );

			http.clean();
			// Up to 10 proxy objects are kept for reuse; any more are dropped.
			if( m_freeProxy.Count < 10 )
				m_freeProxy.Add( http );

			// Completed requests are released strictly in send order: only a completed request at
			// the head moves to the ready queue. Example: A then B are sent and B answers first. A
			// is at the head and not complete, so the loop stops. When A answers, A and B both
			// move, in that order.
			while( m_prxRequestQuery.Count > 0 ) {
				LGSessionRequest r2 = (LGSessionRequest)m_prxRequestQuery.Peek();
				if( !r2.complete() )
					break;

				m_prxRequestQuery.Dequeue();
				m_prxRequestReady.Enqueue( r2 );
			}
		}

		// ------------------------------------------------------------------------------------------
		// Send api request's

		public bool sendServer( string path, LGData data, object receiver, Action<LGEvent> method ) {
			return sendServer( "cmd_cts", path, data, receiver, method );
		}

		public bool sendServer( string type, string path, LGData data, object receiver, Action<LGEvent> method ) {
			LGSessionRequest r = LGSessionRequest.lgRequest( type, path, data );
			r.cb( LGCallback.lgCallback( receiver, method ) );
			return sendServer( r );
		}

		public bool sendServer( LGSessionRequest r ) {
			// While not connected the call is refused and nothing is queued.
			if( !isConnect() )
				return false;

			r.m_id = ++m_srvRequestCount;
			m_srvRequest[ r.m_index ] = r;
			m_srvRequestWait.Enqueue( r );
			return true;
		}
		
		// ------------------------------------------------------------------------------------------
		// Server update's

		protected bool nextServerSend() {
			if( m_srvRequestWait.Count < 1 )
				return false;

			LGSessionPack pack = null;
			// Drains the whole wait queue into as few packs as it can. A proxy request never joins
			// a pack that already holds requests: the current pack is sent first and a new one
			// begun. Example: N1, N2, P1, N3 goes out as [N1, N2] then [P1, N3].
			while( m_srvRequestWait.Count > 0 ) {
				LGSessionRequest r = (LGSessionRequest)m_srvRequestWait.Dequeue();
				// Null entries are skipped and create no pack of their own.
				if( r != null ) {
					if( pack == null )
						pack = LGSessionPack.lgPack();

					if( pack.requestCount() > 0 && r.isProxy() ) {
						if( m_socket == null )
							return false;

						if( !m_socket.send( pack ) )
							return false;

						pack = LGSessionPack.lgPack();
					}

					// Each request is timed and added to the in-flight queue in dequeue order, the
					// order onServerMsg uses to release answers.
					r.m_timeCmd = LGCommon.now();
					m_srvRequestQuery.Enqueue( r );

					pack.requestAdd( r );
				}
			}

			if( pack == null )
				return false;

			if( pack.requestCount() < 1 )
				return false;

			// The last, partly filled pack goes out here, and the result reports whether that
			// final send succeeded.
			if( m_socket == null )
				return false;

			return m_socket.send( pack );
		}

		protected void onServerRecv( LGEvent e ) {
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			// An incoming item is either a command the server starts, with no local request behind
			// it, or a message answering a request this session sent.
			if( r.isCmd() ) {
				// A command has no earlier send time, so both times are set to now.
				r.m_timeCmd = r.m_timeMsg = LGCommon.now();
				onServerCmd( r );
			} else if( r.isMsg() ) {
				// The answer is matched to its original request by m_index. sendServer and
				// sendProxy fill that table the same way, and the original, which carries the
				// caller's callback, is the one passed on.
				LGSessionRequest r2 = (LGSessionRequest)m_srvRequest[ r.m_index ];
				r2.msgSet( r.msg() );
				r2.m_timeMsg = LGCommon.now();
				onServerMsg( r2 );
			}
		}

		protected void onServerCmd( LGSessionRequest r ) {
			// A null request is reported through lost(1), and nothing is queued.
			if( r == null ) {
				logMsg( "server command failed - invalid server request" );
				lost( 1 );
				return;
			}

			// Maps the command path to this session's handler by exact string match; both avatar
			// paths share onAvatarRefresh.
			if( r.path() == "/bankerfun/balance_update" ) {
				r.cb( LGCallback.lgCallback( this, onBalanceUpdate ) );
			} else if( r.path() == "/lobby/status" ) {
				r.cb( LGCallback.lgCallback( this, onStatusUpdate ) );
			} else if( r.path() == "/gamer/stat_rating_update" ) {
				r.cb( LGCallback.lgCallback( this, onRatingUpdate ) );
			} else if( r.path() == "/gamer/top_update" ) {
				r.cb( LGCallback.lgCallback( this, onTopUpdate ) );
			} else if( r.path() == "/lobby/ping" ) {
				r.cb( LGCallback.lgCallback( this, onPing ) );
			} else if( r.path() == "/lobby/avatar_refresh" ) {
				r.cb( LGCallback.lgCallback( this, onAvatarRefresh ) );
			} else if( r.path() == "/lobby/changeavatar" ) {
				r.cb( LGCallback.lgCallback( this, onAvatarRefresh ) );
			} else if( r.path() == "/lobby/user_ban" ) {
				r.cb( LGCallback.lgCallback( this, onBan ) );
			} else if( r.path() == "/lobby/user_block" ) {
				r.cb( LGCallback.lgCallback( this, onBlock ) );
			} else if( r.path() == "/lobby/user_kill" ) {
				r.cb( LGCallback.lgCallback( this, onKill ) );
			} else if( r.path() == "/lobby/lobby_drop" ) {
				r.cb( LGCallback.lgCallback( this, onDrop ) );
			} else if( r.path() == "/lobby/lobby_timeout" ) {
				r.cb( LGCallback.lgCallback( this, onTimeout ) );
			} else if( r.path() == "/lobby/tracklog" ) {
				r.cb( LGCallback.lgCallback( this, onLog ) );
			} else if( r.path() == "/chat/global_message" ) {
				r.cb( LGCallback.lgCallback( this, onMessage ) );
			} else {
				// Unknown paths are still queued, with a null callback.
				r.cb( null );
			}

			// Commands skip the in-flight queue and go straight to ready because no reply is
			// awaited. They can therefore reach the ready queue ahead of answers still waiting in
			// m_srvRequestQuery.
			r.complete( true );
			m_srvRequestReady.Enqueue( r );
		}

		protected void onServerMsg( LGSessionRequest r ) {
			if( r == null ) {
				logMsg( "server answer failed - invalid server answer" );
				lost( 1 );
				return;
			}

			// Same in-order release as onProxyRecv: an answer that arrives early waits until every
			// request sent before it is complete.
			r.complete( true );
			while( m_srvRequestQuery.Count > 0 ) {
				LGSessionRequest r2 = (LGSessionRequest)m_srvRequestQuery.Peek();
				if( !r2.complete() )
					break;

				m_srvRequestQuery.Dequeue();
				m_srvRequestReady.Enqueue( r2 );
			}
		}

		// ------------------------------------------------------------------------------------------
		// Global manager

		protected string globalUrl() {
			return globalCurrent();
		}

		protected bool globalUrl( string globalUrl ) {
			// The saved config and both URL lists are cleared even when the new URL is then
			// refused, so a null or empty argument leaves no global or locator URL at all.
			s_globalConfig = null;
			LGApplication.writeString( "app.global.config", "" );

			m_globalUrl.Clear();
			m_locatorUrl.Clear();

			if( globalUrl == null )
				return false;
			if( globalUrl.Length < 1 )
				return false;

			// The new default config holds only this URL, encoded as its single g entry, with no
			// locator entries; globalConfigLoad falls back to it when the stored config does not
			// update.
			s_globalConfig = "<d><gs><g u=\"" + LGCommon.urlEncode( globalUrl ) + "\"/></gs><ls></ls></d>";
			return true;
		}

		protected int globalFind( string glob ) {
			int ig = -1;
			// A linear search by exact string: it returns the first matching index or -1, and null
			// entries never match.
			for( int i = 0; ig < 0 && i < m_globalUrl.Count; i++ ) {
				string gi = m_globalUrl[ i ];
				if( gi != null )
					if( gi == glob )
						ig = i;
			}
			return ig;
		}

		public string globalCurrent() {
			if( m_globalUrl.Count < 1 )
				return null;
			// Index 0 is the current global URL; globalReconfig rotates the list so another entry
			// becomes current.
			return m_globalUrl[ 0 ];
		}

		protected bool globalConfigUpdate( string cfg, bool top ) {
			int lasthostcnt = m_globalUrl.Count;
			int lastlocatorcnt = m_locatorUrl.Count;

			LGData d = LGData.lgData();
			// Text that does not parse, or whose root is not named d, returns false with the lists
			// unchanged.
			if( d.fromString( cfg ) ) {
				if( !d.isName( "d" ) )
					return false;

				LGData gs = d.node( "gs" );
				if( gs != null ) {
					// With top set, entries go in front of existing ones: the list is read
					// backwards and each entry is inserted at 0, which keeps document order.
					// Example: gs [A, B] over an existing [C] gives [A, B, C]. Otherwise entries
					// are appended in document order.
					if( top ) {
						for( int i = gs.nodeCount() - 1; i >= 0; i-- ) {
							LGData g = gs.node( i );
							if( g.isName( "g" ) && g.isAttr( "u" ) ) {
								string gu = LGCommon.urlDecode( g.attrStr( "u" ) );
								// A decoded URL shorter than 10 characters, or one already
								// present, is skipped, so the list holds no duplicates.
								if( gu.Length >= 10 )
									if( globalFind( gu ) < 0 )
										m_globalUrl.Insert( 0, gu );
							}
						}
					} else {
						for( int i = 0; i < gs.nodeCount(); i++ ) {
							LGData g = gs.node( i );
							if( g.isName( "g" ) && g.isAttr( "u" ) ) {
								string gu = LGCommon.urlDecode( g.attrStr( "u" ) );
								if( gu.Length >= 10 )
									if( globalFind( gu ) < 0 )
										m_globalUrl.Add( gu );
							}
						}
					}
				}

				// Locator entries l under ls follow the same rules, using locatorFind.
				LGData ls = d.node( "ls" );
				if( ls != null ) {
					if( top ) {
						for( int i = ls.nodeCount() - 1; i >= 0; i-- ) {
							LGData l = ls.node( i );
							if( l.isName( "l" ) && l.isAttr( "u" ) ) {
								string lu = LGCommon.urlDecode( l.attrStr( "u" ) );
								if( lu.Length >= 10 )
									if( locatorFind( lu ) < 0 )
										m_locatorUrl.Insert( 0, lu );
							}
						}
					} else {
						for( int i = 0; i < ls.nodeCount(); i++ ) {
							LGData l = ls.node( i );
							if( l.isName( "l" ) && l.isAttr( "u" ) ) {
								string lu = LGCommon.urlDecode( l.attrStr( "u" ) );
								if( lu.Length >= 10 )
									if( locatorFind( lu ) < 0 )
										m_locatorUrl.Add( lu );
							}
						}
					}
				}
			} else {
				return false;
			}

			// The lists are changed in place above, so a false return can still leave new entries
			// added. A config is saved only when both lists hold at least one URL.
			if( m_globalUrl.Count < 1 || m_locatorUrl.Count < 1 )
				return false;

			globalConfigSave();
			// Entries are only added above, so both counts are at least their starting values, and
			// this returns true whenever it is reached.
			return m_globalUrl.Count >= lasthostcnt || m_locatorUrl.Count >= lastlocatorcnt;
		}

		protected bool globalConfigLoad() {
			// The stored config is tried first, and s_globalConfig is used only when the stored
			// one is missing or does not give a true update. Both are merged by appending, so URLs
			// already in the lists stay ahead.
			string cfg = LGApplication.readString( "app.global.config" );
			if( cfg != null )
				if( globalConfigUpdate( cfg, false ) )
					return true;

			return globalConfigUpdate( s_globalConfig, false );
		}

		protected bool globalConfigSave() {
			// Writes the same shape that globalConfigUpdate reads: root d with gs/g and ls/l
			// children whose u attribute is URL-encoded, in current list order, so the current
			// global is saved first.
			LGData d = LGData.lgData( "d" );

			LGData gd = LGData.lgData( "gs" );
			d.nodeAdd( gd );

			for( int i = 0; i < m_globalUrl.Count; i++ ) {
				LGData gu = LGData.lgData( "g" );
				gu.attrAddStr( "u", LGCommon.urlEncode( m_globalUrl[ i ] ) );
				gd.nodeAdd( gu );
			}

			LGData ld = LGData.lgData( "ls" );
			d.nodeAdd( ld );

			for( int i = 0; i < m_locatorUrl.Count; i++ ) {
				LGData lu = LGData.lgData( "l" );
				lu.attrAddStr( "u", LGCommon.urlEncode( m_locatorUrl[ i ] ) );
				ld.nodeAdd( lu );
			}

			return LGApplication.writeString( "app.global.config", d.toString() );
		}

		protected bool globalReconfig() {
			// With no URLs there is nothing to switch to. With one, the list is left as it is but
			// true is still returned.
			if( m_globalUrl.Count <= 0 )
				return false;

			if( m_globalUrl.Count == 1 )
				return true;

			// Moves the current URL to the end so the next one becomes current. The old one is put
			// back only while fewer than 5 remain, so a longer list shrinks by one per call.
			// Example: [A, B, C] becomes [B, C, A]; with six entries A is dropped and five remain.
			// The change is not saved here.
			string g = m_globalUrl[ 0 ];
			m_globalUrl.RemoveAt( 0 );
			if( m_globalUrl.Count < 5 )
				m_globalUrl.Add( g );

			return true;
		}

		protected bool isGlobalExpire() {
			// Expired once the time since m_globalTime exceeds m_globalTimeout, both in the units
			// LGCommon.now() returns; a difference exactly equal to the timeout is not yet
			// expired.
			return (LGCommon.now() - m_globalTime) > m_globalTimeout;
		}

		protected bool global() {
			// The global path may start only from the closed state with no path already running. A
			// false return covers each refusal, including pathBegin declining.
			if( !m_state.stateIsCurrent( m_stClose ) )
				return false;
			if( m_state.pathCurrent() != null )
				return false;
			if( !m_state.pathBegin( m_ptGlobal ) )
				return false;
			return true;
		}
	}
}
