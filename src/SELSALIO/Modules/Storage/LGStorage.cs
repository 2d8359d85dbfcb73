/*
 * Caches users, awards, gifts, photos, search results and top lists in hashtables, and turns data
 * requests into batched server calls. Most public request methods fire a user's events at once
 * when the cached object reports valid. Otherwise they record the user in a query table, which
 * blocks duplicates, and in a queue. Each onUpdate tick, running once start succeeds in onCreate,
 * drains every non-empty queue into server requests. The matching reply handler reads the ids back
 * from the echoed command, fills the objects, clears the query entries and fires events: 0 on
 * success, 1 for ids the reply left out, or the error code.
 */
using UnityEngine;
using System;
using System.Collections;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using SELSALIO.Config;

/* LGStorage */
namespace SELSALIO.Modules.Storage
{
	/// <summary>
	/// Derives from LGObjectUpdate, whose update loop calls onUpdate after start() succeeds. All
	/// caches, queues and pending tables below are plain Hashtable and ArrayList fields that stay
	/// null until onCreate allocates them.
	/// </summary>
	public class LGStorage : LGObjectUpdate
	{
		/// <summary>
		/// Keyed by user id. userAdd fills it, and the avatar expiry scan at the end of onUpdate
		/// walks it.
		/// </summary>
		protected Hashtable m_users = null; // user objects
		protected Hashtable m_awards = null; // award objects
		protected Hashtable m_gifts = null; // gift objects
		protected Hashtable m_presents = null; // present objects
		protected Hashtable m_userAwards = null; // user award objects
		protected Hashtable m_userGifts = null; // user gift objects
		protected Hashtable m_photos = null; // photo objects
		/// <summary>
		/// Keyed by the string built by VELDETOFindUser.makeKey, so identical search criteria share
		/// one result object.
		/// </summary>
		protected Hashtable m_finds = null; // find user objects
		protected Hashtable m_userPhotos = null; // user photos
		protected Hashtable m_tops = null; // tops
		/// <summary>
		/// Each queue lists the items to send on the next tick, and its query method clears it once
		/// the request is built. A queue entry is a VELDETOUser for the per-user lists, a boxed int
		/// id for the award and gift info queues, a VELDETOFindUser for searches and a string for
		/// tops.
		/// </summary>
		protected ArrayList m_queueAward = null; // award queue
		protected ArrayList m_queueAwardList = null; // award list queue
		protected ArrayList m_queueAwardInfo = null; // award info queue
		protected ArrayList m_queueAwardStat = null; // award stat queue
		protected ArrayList m_queueGift = null; // gift queue
		protected ArrayList m_queueGiftList = null; // gift list queue
		protected ArrayList m_queueGiftInfo = null; // gift info queue
		protected ArrayList m_queueGiftStat = null; // gift stat queue
		protected ArrayList m_queuePresentList = null; // present list queue
		protected ArrayList m_queueShort = null; // short list queue
		protected ArrayList m_queueMinimal = null; // minimal list queue
		protected ArrayList m_queueCommon = null; // common list queue
		protected ArrayList m_queueStat = null; // stat list queue
		protected ArrayList m_queueHistory = null; // history list queue
		protected ArrayList m_queueGameStat = null; // game stat list queue
		protected ArrayList m_queueGamePersonal = null; // game personal list queue
		protected ArrayList m_queueLocation = null; // location list queue
		protected ArrayList m_queuePersonal = null; // Personal list queue
		protected ArrayList m_queuePhotoList = null; // Photo list queue
		protected ArrayList m_queueFind = null; // find user queue
		/// <summary>
		/// Holds strings added by topInfo and drained by queryTopInfo, which passes each one to
		/// top() as the name.
		/// </summary>
		protected ArrayList m_queueTop = null;
		/// <summary>
		/// Each query table maps a user id, search key or top key to the object whose request is in
		/// flight. A request method skips an entry already present, and the reply handler removes
		/// it, so one reply answers every caller who asked in between.
		/// </summary>
		protected Hashtable m_queryAwardList = null; // award query list
		protected Hashtable m_queryAwardStat = null; // award stat query list
		protected Hashtable m_queryGiftList = null; // gift query list
		protected Hashtable m_queryGiftStat = null; // gift stat query list
		protected Hashtable m_queryPresentList = null; // present list query
		protected Hashtable m_queryShort = null; // short user query list
		protected Hashtable m_queryMinimal = null; // minimal user query list
		protected Hashtable m_queryCommon = null; // common user query list
		protected Hashtable m_queryStat = null; // stat user query list
		protected Hashtable m_queryGameStat = null; // game stat user query list
		protected Hashtable m_queryGamePersonal = null; // game personal user query list
		protected Hashtable m_queryHistory = null; // history query list
		protected Hashtable m_queryLocation = null; // location user query list
		protected Hashtable m_queryPersonal = null; // personal user query list
		protected Hashtable m_queryPhotoList = null; // Photo list query list
		protected Hashtable m_queryFind = null; // find user query list
		/// <summary>
		/// Keyed by top key. onTopInfoEnd removes the entry on both its error and success paths,
		/// and onTopInfo2End leaves it alone.
		/// </summary>
		protected Hashtable m_queryTop = null;
		public LGStorage() : base()
		{
		}
		/// <summary>
		/// All collections are allocated after base.onCreate succeeds and before start(100, 50)
		/// begins the update loop, so no onUpdate tick can reach a null queue. If the base fails,
		/// nothing is allocated and false is returned.
		/// </summary>
		protected override bool onCreate()
		{
			logMsg("create...");
			if (!base.onCreate()) {
				logMsg("create failed");
				return false;
			}
			m_users = new Hashtable();
			m_awards = new Hashtable();
			m_gifts = new Hashtable();
			m_presents = new Hashtable();
			m_userAwards = new Hashtable();
			m_userGifts = new Hashtable();
			m_photos = new Hashtable();
			m_finds = new Hashtable();
			m_tops = new Hashtable();
			m_queueAward = new ArrayList();
			m_queueAwardList = new ArrayList();
			m_queueAwardInfo = new ArrayList();
			m_queueAwardStat = new ArrayList();
			m_queueGift = new ArrayList();
			m_queueGiftList = new ArrayList();
			m_queueGiftInfo = new ArrayList();
			m_queueGiftStat = new ArrayList();
			m_queuePresentList = new ArrayList();
			m_queueShort = new ArrayList();
			m_queueMinimal = new ArrayList();
			m_queueCommon = new ArrayList();
			m_queueStat = new ArrayList();
			m_queueGameStat = new ArrayList();
			m_queueGamePersonal = new ArrayList();
			m_queueHistory = new ArrayList();
			m_queueLocation = new ArrayList();
			m_queuePersonal = new ArrayList();
			m_queuePhotoList = new ArrayList();
			m_queueFind = new ArrayList();
			m_queueTop = new ArrayList();
			m_queryAwardList = new Hashtable();
			m_queryAwardStat = new Hashtable();
			m_queryGiftList = new Hashtable();
			m_queryGiftStat = new Hashtable();
			m_queryPresentList = new Hashtable();
			m_queryShort = new Hashtable();
			m_queryMinimal = new Hashtable();
			m_queryCommon = new Hashtable();
			m_queryStat = new Hashtable();
			m_queryGameStat = new Hashtable();
			m_queryGamePersonal = new Hashtable();
			m_queryHistory = new Hashtable();
			m_queryLocation = new Hashtable();
			m_queryPersonal = new Hashtable();
			m_queryPhotoList = new Hashtable();
			m_queryFind = new Hashtable();
			m_queryTop = new Hashtable();
			// Starting the loop is the last step. If it fails, the collections stay allocated but
			// creation still reports false.
			if (!start(100, 50)) {
				logMsg("create failed");
				return false;
			}
			logMsg("create ok");
			return true;
		}
		/// <summary>
		/// stop() runs first so that no onUpdate tick runs while the collections are being emptied.
		/// Event subscriptions and scheduled events are dropped next, then every cache, queue and
		/// pending table is cleared, and the base teardown comes last.
		/// </summary>
		protected override void onDestroy()
		{
			logMsg("destroy...");
			stop();
			eventUnsignAll();
			eventUnscheduleAll();
			// Clearing the query tables also forgets in-flight requests, so a later request for
			// the same user is queued again rather than treated as pending.
			m_users.Clear();
			m_awards.Clear();
			m_gifts.Clear();
			m_presents.Clear();
			m_userAwards.Clear();
			m_userGifts.Clear();
			m_photos.Clear();
			m_finds.Clear();
			m_tops.Clear();
			m_queueAward.Clear();
			m_queueAwardList.Clear();
			m_queueAwardInfo.Clear();
			m_queueAwardStat.Clear();
			m_queueGift.Clear();
			m_queueGiftList.Clear();
			m_queueGiftInfo.Clear();
			m_queueGiftStat.Clear();
			m_queuePresentList.Clear();
			m_queueShort.Clear();
			m_queueMinimal.Clear();
			m_queueCommon.Clear();
			m_queueStat.Clear();
			m_queueGameStat.Clear();
			m_queueGamePersonal.Clear();
			m_queueHistory.Clear();
			m_queueLocation.Clear();
			m_queuePersonal.Clear();
			m_queuePhotoList.Clear();
			m_queueFind.Clear();
			m_queueTop.Clear();
			m_queryAwardList.Clear();
			m_queryAwardStat.Clear();
			m_queryGiftList.Clear();
			m_queryGiftStat.Clear();
			m_queryPresentList.Clear();
			m_queryShort.Clear();
			m_queryMinimal.Clear();
			m_queryCommon.Clear();
			m_queryStat.Clear();
			m_queryGameStat.Clear();
			m_queryGamePersonal.Clear();
			m_queryHistory.Clear();
			m_queryLocation.Clear();
			m_queryPersonal.Clear();
			m_queryPhotoList.Clear();
			m_queryFind.Clear();
			m_queryTop.Clear();
			base.onDestroy();
			logMsg("destroy ok");
		}
		protected override bool onStart()
		{
			logMsg("start...");
			if (!base.onStart()) {
				logMsg("start failed");
				return false;
			}
			logMsg("start ok");
			return true;
		}
		protected override void onStop()
		{
			logMsg("stop...");
			base.onStop();
			logMsg("stop ok");
		}
		protected override void onPause()
		{
		}
		protected override void onResume()
		{
		}
		/// <summary>
		/// The order of the calls below sets the order in which the batched requests leave on one
		/// tick: user data first, then awards, gifts, present lists and tops. Each query method
		/// empties its own queue, so an id goes out at most once per tick per queue. The one
		/// exception is the present list queue, which loses only its first user per tick.
		/// </summary>
		protected override void onUpdate(long now)
		{
			// Ticks that arrive while the object is not created do nothing, which keeps the loop
			// away from collections that may not be allocated.
			if (!isCreate()) return;
			/* user */
			if (m_queueShort.Count > 0) queryUserShort();
			if (m_queueMinimal.Count > 0) queryUserMinimal();
			if (m_queueCommon.Count > 0) queryUserCommon();
			if (m_queueStat.Count > 0) queryUserStat();
			if (m_queueGameStat.Count > 0) queryUserGameStat();
			if (m_queueGamePersonal.Count > 0) queryUserGamePersonal();
			if (m_queueHistory.Count > 0) queryUserHistory();
			if (m_queueLocation.Count > 0) queryUserLocation();
			if (m_queuePersonal.Count > 0) queryUserPersonal();
			if (m_queuePhotoList.Count > 0) queryUserPhotoList();
			if (m_queueFind.Count > 0) queryFindUser();
			/* award */
			if (m_queueAward.Count > 0) awardInfo();
			if (m_queueAwardList.Count > 0) queryUserAwardList();
			if (m_queueAwardInfo.Count > 0) userAwardInfo();
			if (m_queueAwardStat.Count > 0) queryUserAwardStat();
			/* gift */
			if (m_queueGift.Count > 0) giftInfo();
			if (m_queueGiftList.Count > 0) queryUserGiftList();
			if (m_queueGiftInfo.Count > 0) userGiftInfo();
			if (m_queueGiftStat.Count > 0) queryUserGiftStat();
			/* present */
			if (m_queuePresentList.Count > 0) queryPresentList();
			/* top */
			if (m_queueTop.Count > 0) queryTopInfo();
			// The expiry scan covers only users stored through userAdd. Each one whose
			// isExpire(0x02, now) returns true has avatarExpire called on it.
			IDictionaryEnumerator it = m_users.GetEnumerator();
			while (it.MoveNext()) {
				VELDETOUser u = (VELDETOUser) it.Value;
				if (u.isExpire( 0x02, now )) {
					u.avatarExpire();
				}
			}
		}
		/// <summary>
		/// Looks up the session's own id through user(). When that id is below 1 the result is
		/// null, so the query builders that read me().m_id need an established session.
		/// </summary>
		public VELDETOUser me() { return user(LGApplication.app().session().id()); }
		/// <summary>
		/// Ids of 0 or below give null, and anything else goes to VELDETOUser.lgUser rather than to
		/// m_users. The request methods below dereference the result without a check, so they must
		/// be called with an id of at least 1.
		/// </summary>
		public VELDETOUser user(int id)
		{
			if (id < 1) return null;
			return VELDETOUser.lgUser(id);
		}
		/// <summary>
		/// Reads only m_users and returns null for an id that was never added.
		/// </summary>
		public VELDETOUser userFind(int id)
		{
			return (VELDETOUser) m_users[id];
		}
		/// <summary>
		/// The first object stored for an id wins. For example, userAdd(a) then userAdd(b) with
		/// both ids 7 returns a the second time and b is discarded, so callers should keep the
		/// return value.
		/// </summary>
		public VELDETOUser userAdd(VELDETOUser u)
		{
			if (m_users[u.m_id] == null) {
				m_users.Add(u.m_id,u);
			} else {
				return (VELDETOUser) m_users[u.m_id];
			}
			return u;
		}
		/// <summary>
		/// Reads m_userPhotos by index and returns null when the table is null or has no entry
		/// there. userPhotoInfo relies on this to decide whether a query can be skipped.
		/// </summary>
		public VELDETOUserPhoto userPhoto(int index)
		{
			if (m_userPhotos != null) {
				if (m_userPhotos[index] != null) {
					return (VELDETOUserPhoto)m_userPhotos[index];
				}
			}
			return null;
		}
		/// <summary>
		/// Get-or-create: a missing id is built with VELDETOAward.lgAward and stored with the
		/// indexer, so later calls return the same object. Ids below 1 give null and are not
		/// cached.
		/// </summary>
		public VELDETOAward award(int id)
		{
			if (id < 1) return null;
			VELDETOAward a = awardFind(id);
			if (a == null) {
				a = VELDETOAward.lgAward(id);
				m_awards[id] = a;
			}
			return a;
		}
		public VELDETOAward awardFind(int id)
		{
			return (VELDETOAward) m_awards[id];
		}
		/// <summary>
		/// Same first-wins rule as userAdd, keyed by m_id.
		/// </summary>
		public VELDETOAward awardAdd(VELDETOAward a)
		{
			if (m_awards[a.m_id] == null) {
				m_awards.Add(a.m_id,a);
			} else {
				return (VELDETOAward) m_awards[a.m_id];
			}
			return a;
		}
		/// <summary>
		/// Get-or-create in m_gifts. The user argument is not passed to VELDETOGift.lgGift.
		/// </summary>
		public VELDETOGift gift(int id, VELDETOUser u)
		{
			if (id < 1) return null;
			VELDETOGift g = giftFind(id);
			if (g == null) {
				g = VELDETOGift.lgGift(id);
				m_gifts[id] = g;
			}
			return g;
		}
		public VELDETOGift giftFind(int id)
		{
			return (VELDETOGift) m_gifts[id];
		}
		/// <summary>
		/// First-wins insert, keyed by m_id. A duplicate returns the stored gift.
		/// </summary>
		public VELDETOGift giftAdd(VELDETOGift g)
		{
			if (m_gifts[g.m_id] == null) {
				m_gifts.Add(g.m_id,g);
			} else {
				return (VELDETOGift)m_gifts[g.m_id];
			}
			return g;
		}
		/// <summary>
		/// Get-or-create in which the owner u is handed to lgAward only when the award is first
		/// built. A cached award keeps the owner it was created with, whatever u is passed later.
		/// </summary>
		public VELDETOUserAward userAward(int id, VELDETOUser u)
		{
			if (id < 1) return null;
			VELDETOUserAward a = userAwardFind(id);
			if (a == null) {
				a = VELDETOUserAward.lgAward(id, u);
				m_userAwards[id] = a;
			}
			return a;
		}
		public VELDETOUserAward userAwardFind(int id)
		{
			return (VELDETOUserAward) m_userAwards[id];
		}
		public VELDETOUserAward userAwardAdd(VELDETOUserAward a)
		{
			if (m_userAwards[a.m_id] == null) {
				m_userAwards.Add(a.m_id,a);
			} else {
				return (VELDETOUserAward) m_userAwards[a.m_id];
			}
			return a;
		}
		/// <summary>
		/// Ids below 1 and ids not in m_userAwards are ignored. Otherwise the award is taken off
		/// its recipient's list and that user's award-list event fires so views can redraw. The
		/// award object itself stays in m_userAwards, so userAwardFind still returns it.
		/// </summary>
		public void userAwardDel(int id)
		{
			if (id < 1) {
				return;
			}
			VELDETOUserAward a = userAwardFind(id);
			if (a == null) {
				return;
			}
			// The recipient is read before awardDel so the event can still name that user after
			// removal.
			VELDETOUser u = a.m_userTo;
			a.m_userTo.awardDel(a);
			eventSend(u.eventAwardList,u);
		}
		/// <summary>
		/// Get-or-create for received gifts. As with userAward, the owner u is used only when the
		/// gift is first created.
		/// </summary>
		public VELDETOUserGift userGift(int id, VELDETOUser u)
		{
			if (id < 1) return null;
			VELDETOUserGift g = userGiftFind(id);
			if (g == null) {
				g = VELDETOUserGift.lgGift(id, u);
				m_userGifts[id] = g;
			}
			return g;
		}
		public VELDETOUserGift userGiftFind(int id)
		{
			return (VELDETOUserGift) m_userGifts[id];
		}
		public VELDETOUserGift userGiftAdd(VELDETOUserGift g)
		{
			if (m_userGifts[g.m_id] == null) {
				m_userGifts.Add(g.m_id,g);
			} else {
				return (VELDETOUserGift)m_userGifts[g.m_id];
			}
			return g;
		}
		/// <summary>
		/// Mirrors userAwardDel: the gift leaves its recipient's list and that user's gift-list
		/// event fires, while the cached object stays in m_userGifts.
		/// </summary>
		public void userGiftDel(int id)
		{
			if (id < 1) {
				return;
			}
			VELDETOUserGift a = userGiftFind(id);
			if (a == null) {
				return;
			}
			VELDETOUser u = a.m_userTo;
			a.m_userTo.giftDel(a);
			eventSend(u.eventGiftList,u);
		}
		/// <summary>
		/// Unlike the one-argument userPhoto, this overload works on m_photos by photo id and
		/// creates a missing photo for owner u.
		/// </summary>
		public VELDETOUserPhoto userPhoto(int id, VELDETOUser u)
		{
			if (id < 1) return null;
			VELDETOUserPhoto p = userPhotoFind(id);
			if (p == null) {
				p = VELDETOUserPhoto.lgPhoto(id, u);
				m_photos[id] = p;
			}
			return p;
		}
		public VELDETOUserPhoto userPhotoFind(int id)
		{
			return (VELDETOUserPhoto) m_photos[id];
		}
		public VELDETOUserPhoto userPhotoAdd(VELDETOUserPhoto p)
		{
			if (m_photos[p.m_id] == null) {
				m_photos.Add(p.m_id,p);
			} else {
				return (VELDETOUserPhoto)m_photos[p.m_id];
			}
			return p;
		}
		
		/// <summary>
		/// An empty key gives null, and a null key throws on the Length check. A found or newly
		/// created result object is cached under the key in m_finds.
		/// </summary>
		public VELDETOFindUser find(string key)
		{
			if (key.Length < 1) return null;
			VELDETOFindUser u = findFind(key);
			if (u == null) {
				u = VELDETOFindUser.lgFind(key);
				m_finds[key] = u;
			}
			return u;
		}
		/// <summary>
		/// Returns null for a key with no cached search.
		/// </summary>
		public VELDETOFindUser findFind(string key)
		{
			return (VELDETOFindUser) m_finds[key];
		}
		/// <summary>
		/// Stores under m_key with the same first-wins rule as userAdd.
		/// </summary>
		public VELDETOFindUser findAdd(VELDETOFindUser f)
		{
			if (m_finds[f.m_key] == null) {
				m_finds.Add(f.m_key,f);
			} else {
				return (VELDETOFindUser) m_finds[f.m_key];
			}
			return f;
		}
		/// <summary>
		/// Get-or-create for top lists keyed by name. An empty name gives null.
		/// </summary>
		public VELDETOTop top(string name)
		{
			if (name.Length < 1) return null;
			VELDETOTop x = topFind(name);
			if (x == null) {
				x = VELDETOTop.lgTop(name);
				m_tops[name] = x;
			}
			return x;
		}
		/// <summary>
		/// The as-cast yields null for a missing key or a value of another type instead of
		/// throwing.
		/// </summary>
		public VELDETOTop topFind(string name)
		{
			return (m_tops[name] as VELDETOTop);
		}
		/// <summary>
		/// Stores under m_key, which topFind and top() look up by name, so the two must agree for
		/// lookups to hit.
		/// </summary>
		public VELDETOTop topAdd(VELDETOTop t)
		{
			if (m_tops[t.m_key] == null) {
				m_tops.Add(t.m_key,t);
			} else {
				return (m_tops[t.m_key] as VELDETOTop);
			}
			return t;
		}
		
		/// <summary>
		/// A user whose isValid(46) holds gets eventShort and eventUpdate with code 0 at once.
		/// Otherwise the user is queued unless already pending. Two calls for id 5 in one tick put
		/// 5 into the request once, and both callers are answered by the same events.
		/// </summary>
		public void userShort(int userId)
		{
			VELDETOUser u = user(userId);
			if (u.isValid(46)) {
				eventSend(u.eventShort, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryShort.Contains(u.m_id)) {
					m_queryShort.Add(u.m_id, u);
					m_queueShort.Add(u);
				}
			}
		}
		/// <summary>
		/// Joins the queued ids in queue order, for example users 3, 7 and 12 become "3,7,12". The
		/// queue is cleared before sending, so calls made while the reply is awaited start the next
		/// batch, unless m_queryShort still blocks them.
		/// </summary>
		protected void queryUserShort()
		{
			string ids = "";
			for (int i = 0; i < m_queueShort.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueShort[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueShort.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				// user.id carries the caller's own id and user.about the list of ids being asked
				// about. The handler reads user.about back from the echoed command.
				data.attrAddInt("user.id", me().m_id);
				data.attrAddStr("user.about", ids);
			logMsg("user short " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/short", data, this, onQueryUserShort, true);
		}
		/// <summary>
		/// The ids come from the echoed command, not from local state, so they match exactly the
		/// batch this reply answers. The error path releases and notifies every id with the error
		/// code. The success path fills returned users, then fires code 1 for ids the reply left
		/// out: if "3,7,12" was sent and only 3 and 12 came back, user 7 gets events with 1.
		/// </summary>
		protected void onQueryUserShort(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			if (s.isError()) {
				logMsg("short query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					// Each id piece is converted with LGCommon.stringToInt before it is used as a
					// key, because the pending table is keyed by the int id that userShort stored.
					int id = LGCommon.stringToInt(ids[i]);
					m_queryShort.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventShort, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			// Starts as every requested user. Each one found in the reply is removed by
			// users.Remove, which relies on user(id) returning an object that compares equal for
			// the same id, and whoever is left is reported missing.
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				// Nicks arrive URL-encoded and are decoded before they are stored.
				u.m_nick = LGCommon.urlDecode(nuser.attrStr("nick"));
				u.m_awardCount = nuser.attrInt("award_count");
				u.m_giftCount = nuser.attrInt("gift_count");
				u.m_photoCount = nuser.attrInt("photo_count");
				u.m_gameCount = nuser.attrInt("game_count");
				u.m_statCount = nuser.attrInt("stat_count");
				users.Remove(u);
				m_queryShort.Remove(u.m_id);
				// Marks that the short fields have been filled from the server at least once. This
				// is set only on this success path.
				u.firstShortLoaded = true;
				eventSend(u.eventShort, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryShort.Remove(u.m_id);
				eventSend(u.eventShort,u,1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Same flow as userShort, gated by isValid(47) and tracked in the minimal queue and
		/// pending table.
		/// </summary>
		public void userMinimal(int userId)
		{
			VELDETOUser u = user(userId);
			if (u.isValid(47)) {
				eventSend(u.eventMinimal, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryMinimal.Contains(u.m_id)) {
					m_queryMinimal.Add(u.m_id, u);
					m_queueMinimal.Add(u);
				}
			}
		}
		/// <summary>
		/// Builds the same comma-joined batch as queryUserShort and sends it to the list endpoint.
		/// </summary>
		protected void queryUserMinimal()
		{
			string ids = "";
			for (int i = 0; i < m_queueMinimal.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueMinimal[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueMinimal.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				data.attrAddInt("user.id", me().m_id);
				data.attrAddStr("user.about", ids);
			logMsg("user minimal " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/list", data, this, onQueryUserMinimal, true);
		}
		/// <summary>
		/// Same three-way outcome as onQueryUserShort: the error code for all ids, 0 for returned
		/// users and 1 for omitted ones.
		/// </summary>
		protected void onQueryUserMinimal(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			if (s.isError()) {
				logMsg("minimal query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryMinimal.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventMinimal, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				u.m_nick = LGCommon.urlDecode(nuser.attrStr("nick"));
				u.m_avatar = nuser.attrInt("avatar");
				u.m_country = nuser.attrInt("country");
				u.m_countryGeo = nuser.attrInt("place_country");
				u.m_projectAuth = nuser.attrInt("auth_project");
				u.m_birthday = nuser.attrStr("birthday");
				u.m_gender = nuser.attrInt("gender");
				u.m_status = nuser.attrInt("status");
				u.m_online = nuser.attrBool("online");
				// Rating comes as a double and is truncated by the int cast, for example 1523.9
				// becomes 1523.
				u.m_rating = (int) nuser.attrDouble("rating");
				u.m_language = nuser.attrInt("language");
				u.m_languageGeo = nuser.attrInt("place_language");
				u.m_color = nuser.attrStr("color");

				users.Remove(u);
				m_queryMinimal.Remove(u.m_id);
				u.firstMinimalLoaded = true;
				eventSend(u.eventMinimal, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryMinimal.Remove(u.m_id);
				eventSend(u.eventMinimal,u,1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Same flow as userShort, gated by isValid(48).
		/// </summary>
		public void userCommon(int userId)
		{
			VELDETOUser u = user(userId);
			if (u.isValid(48)) {
				eventSend(u.eventCommon, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryCommon.Contains(u.m_id)) {
					m_queryCommon.Add(u.m_id, u);
					m_queueCommon.Add(u);
				}
			}
		}
		/// <summary>
		/// Batches the common-info queue into one request.
		/// </summary>
		protected void queryUserCommon()
		{
			string ids = "";
			for (int i = 0; i < m_queueCommon.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueCommon[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueCommon.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				data.attrAddInt("user.id", me().m_id);
				data.attrAddStr("user.about", ids);
			logMsg("user common " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/common", data, this, onQueryUserCommon, true);
		}
		/// <summary>
		/// Fills the widest user record of the batched handlers, with the same error and omitted-id
		/// handling as the short query.
		/// </summary>
		protected void onQueryUserCommon(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			if (s.isError()) {
				logMsg("common query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryCommon.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventCommon, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				u.m_nick = LGCommon.urlDecode(nuser.attrStr("nick"));
				u.m_avatar = nuser.attrInt("avatar");
				u.m_birthday = nuser.attrStr("birthday");
				u.m_gender = nuser.attrInt("gender");
				u.m_status = nuser.attrInt("status");
				u.m_online = nuser.attrBool("online");
				// The common reply stores the rate_fun value as the rating, truncated like the
				// minimal handler's rating.
				u.m_rating = (int) nuser.attrDouble("rate_fun");
				u.m_country = nuser.attrInt("country");
				u.m_countryGeo = nuser.attrInt("place_country");
				u.m_language = nuser.attrInt("language");
				u.m_languageGeo = nuser.attrInt("place_language");
				u.m_color = nuser.attrStr("color");
				u.m_projectReg = nuser.attrInt("reg_project");
				u.m_projectAuth = nuser.attrInt("auth_project");
				u.m_enterFirst = nuser.attrStr("register");
				u.m_enterLast = nuser.attrStr("last_enter");
				u.m_cityGeo = nuser.attrInt("place_city");
				// Picks the Russian or English city name according to the current localizer
				// language. Both are URL-decoded.
				u.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(nuser.attrStr("place_city_ru")) : LGCommon.urlDecode(nuser.attrStr("place_city_en"));
				users.Remove(u);
				m_queryCommon.Remove(u.m_id);
				u.firstCommonLoaded = true;
				eventSend(u.eventCommon, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryCommon.Remove(u.m_id);
				eventSend(u.eventCommon,u,1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// A cached answer is used only when isValid(43) holds and a stat dictionary already
		/// exists. Otherwise the user is queued once.
		/// </summary>
		public void userStat(int userId)
		{
			VELDETOUser u = user(userId);
			if (u.isValid(43) && u.m_statList != null) {
				eventSend(u.eventStat, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryStat.Contains(u.m_id)) {
					m_queryStat.Add(u.m_id, u);
					m_queueStat.Add(u);
				}
			}
		}
		/// <summary>
		/// Batches the stat queue into one request to the stat endpoint.
		/// </summary>
		protected void queryUserStat()
		{
			string ids = "";
			for (int i = 0; i < m_queueStat.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueStat[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueStat.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				data.attrAddInt("user.id", me().m_id);
				data.attrAddStr("user.about", ids);
			logMsg("user stat " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/stat", data, this, onQueryUserStat, true);
		}
		/// <summary>
		/// For each returned user, a dictionary is first seeded with one stat from
		/// VELDETOUserStat.lgStat per alias in games() whose game id is not 0. The games from the
		/// reply are then written over those entries. This way every known game has an entry even
		/// when the reply lists only a few.
		/// </summary>
		protected void onQueryUserStat(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			if (s.isError()) {
				logMsg("stat query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryStat.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventStat, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   ngames = nuser.node("games");
				Dictionary<int, VELDETOUserStat> dict = new Dictionary<int, VELDETOUserStat>();
				List<string> games = LGStorage.games();
				foreach (string alias in games)
				{
					VELDETOUserStat stat = VELDETOUserStat.lgStat(u.m_id, LGConfig.gameId(alias));
					// Aliases whose stat ends up with game id 0 are left out of the seed.
					if (stat.m_gameId != 0)
						dict.Add(stat.m_gameId, stat);
				}

				for (int j = 0; j < ngames.nodeCount(); j++) {
					LGData   ngame = ngames.node(j);
					VELDETOUserStat stat = VELDETOUserStat.lgStat(u.m_id, ngame.attrInt("id"));
					// For the current user, the stat object comes from u.stat(id), so the user's
					// existing stat objects are updated in place.
					if (u.isMe()) {
						stat = u.stat(ngame.attrInt("id"));
					}
					// The reply's loss attribute fills m_lose.
					stat.m_rate = ngame.attrDouble("rate");
					stat.m_exp = ngame.attrDouble("exp");
					stat.m_profit = ngame.attrDouble("profit");
					stat.m_win = ngame.attrInt("win");
					stat.m_draw = ngame.attrInt("draw");
					stat.m_lose = ngame.attrInt("loss");
					if (dict.ContainsKey(stat.m_gameId))
						dict[stat.m_gameId] = stat;
					else
						dict.Add(stat.m_gameId, stat);
				}
				// Only other users get the freshly built dictionary. The current user's m_statList
				// is not replaced, and that user keeps the objects updated through u.stat above.
				if (!u.isMe())
				{
					u.m_statList = dict;
				}
				users.Remove(u);
				m_queryStat.Remove(u.m_id);
				eventSend(u.eventStat, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryStat.Remove(u.m_id);
				eventSend(u.eventStat,u,1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Needs isValid(44) and an existing m_gameStat for a cached answer, and queues the user
		/// otherwise.
		/// </summary>
		public void userGameStat(int userId)
		{
			VELDETOUser u = user(userId);
			if (u.isValid(44) && u.m_gameStat != null) {
				eventSend(u.eventGameStat, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryGameStat.Contains(u.m_id))
				{
					m_queryGameStat.Add(u.m_id, u);
					m_queueGameStat.Add(u);
				}
			}
		}
		/// <summary>
		/// Sends the batch with user.game set to 0 alongside the ids.
		/// </summary>
		protected void queryUserGameStat()
		{
			string ids = "";
			for (int i = 0; i < m_queueGameStat.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueGameStat[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueGameStat.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				data.attrAddInt("user.id", me().m_id);
                data.attrAddInt("user.game", 0);
				data.attrAddStr("user.about", ids);
			logMsg("user game stat " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/game/stat", data, this, onQueryUserGameStat, true);
		}
		/// <summary>
		/// For each returned user, gamesClean runs before the opponent entries are rebuilt, so the
		/// stored records come only from this reply. gameStatUpdate runs once after all of them.
		/// </summary>
		protected void onQueryUserGameStat(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			if (s.isError()) {
				logMsg("game stat query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryGameStat.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventGameStat, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   nopponents = nuser.node("opponents");
                u.gamesClean();
				for (int j = 0; j < nopponents.nodeCount(); j++) {
					LGData   nopponent = nopponents.node(j);
					int opponentId = nopponent.attrInt("id");
					int gameId = nopponent.attrInt("game_id");
					// One element per opponent node, built for the opponent's user object and the
					// node's game id.
					VELDETOUserGameStatElement gs = VELDETOUserGameStatElement.lgGameStat(user(opponentId), gameId);
						gs.m_score = nopponent.attrDouble("score");
						gs.m_scoreUser = nopponent.attrDouble("score_user");
						gs.m_gameCount = nopponent.attrInt("game_count");
						gs.m_power = nopponent.attrInt("power");
						gs.m_powerUser = nopponent.attrInt("power_user");
						// balance is read as a long, unlike the int and double fields around it.
						gs.m_balance = nopponent.attrLong("balance");
                        // Keeps only the text before the first space of last, so a value "A B" is
                        // stored as "A".
                        gs.m_lastGame = nopponent.attrStr("last").Split(' ')[0];
                    // Elements are grouped under the opponent's entry on the user through
                    // userGame(opponentId).
                    u.userGame(opponentId).gameAdd(gs);
				}
				u.gameStatUpdate();
				users.Remove(u);
				m_queryGameStat.Remove(u.m_id);
				eventSend(u.eventGameStat, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryGameStat.Remove(u.m_id);
				eventSend(u.eventGameStat,u,1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Gated by isValid(51) and a non-null m_gamePersonalList, and queued once otherwise.
		/// </summary>
		public void userGamePersonal(int userId)
		{
			VELDETOUser u = user(userId);
              if (u.isValid(51) && u.m_gamePersonalList != null)
			{
				eventSend(u.eventGamePersonal, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryGamePersonal.Contains(u.m_id))
				{
					m_queryGamePersonal.Add(u.m_id, u);
					m_queueGamePersonal.Add(u);
				}
			}
		}
		/// <summary>
		/// Same request shape as the game stat query, sent to the personal endpoint with user.game
		/// 0.
		/// </summary>
		protected void queryUserGamePersonal()
		{
			string ids = "";
			for (int i = 0; i < m_queueGamePersonal.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueGamePersonal[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueGamePersonal.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				data.attrAddInt("user.id", me().m_id);
                data.attrAddInt("user.game", 0);
				data.attrAddStr("user.about", ids);
			logMsg("user game stat " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/game/personal", data, this, onQueryUserGamePersonal, true);
		}
		/// <summary>
		/// Each user present in the reply leaves the pending table and gets success events.
		/// Requested users absent from the reply get code 1, and a failed request gives every id
		/// the error code.
		/// </summary>
		protected void onQueryUserGamePersonal(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			if (s.isError()) {
				logMsg("game personal query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryGamePersonal.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventGamePersonal, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   nopponents = nuser.node("opponents");
                Dictionary<int, VELDETOUserGameStatElement> userOpponents = new Dictionary<int, VELDETOUserGameStatElement>();
				users.Remove(u);
				m_queryGamePersonal.Remove(u.m_id);
				eventSend(u.eventGamePersonal, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryGamePersonal.Remove(u.m_id);
				eventSend(u.eventGamePersonal, u, 1);
				eventSend(u.eventUpdate, u, 1);
			}
		}


		/// <summary>
		/// Gated by isValid(50) and a non-null m_historyList.
		/// </summary>
		public void userHistory(int userId)
		{
			VELDETOUser u = user(userId);
			if (u.isValid(50) && u.m_historyList != null)
			{
				eventSend(u.eventHistory, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryHistory.Contains(u.m_id)) {
					m_queryHistory.Add(u.m_id, u);
					m_queueHistory.Add(u);
				}
			}
		}
		/// <summary>
		/// user.game is sent as the string "0". The handler reads it back as an int, which keys the
		/// stored history.
		/// </summary>
		protected void queryUserHistory()
		{
			string ids = "";
			for (int i = 0; i < m_queueHistory.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueHistory[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueHistory.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				data.attrAddInt("user.id", me().m_id);
				data.attrAddStr("user.game", "0");
				data.attrAddStr("user.about", ids);
			logMsg("user stat " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/game", data, this, onQueryUserHistory, true);
		}
		/// <summary>
		/// The game key is read back from the echoed command, so the history is filed under the
		/// game the request named.
		/// </summary>
		protected void onQueryUserHistory(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			int game = s.cmd().attrInt("user.game");
			if (s.isError()) {
				logMsg("history query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryHistory.Remove(id);
					VELDETOUser u = user(id);
					eventSend(u.eventHistory, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = user(id);
				users.Add(u);
			}
			LGData nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++)
			{
				LGData nuser = nusers.node(i);
				// The reply id may carry a suffix after a colon, and only the part before the
				// first colon is used, so "15:0" gives 15.
				int id = nuser.attrStr("id").Split(':')[0].stringToInt();
				VELDETOUser u = user(id);
				LGData nhistory = nuser.node("games");
				// A history object for this user and game collects one VELDETOUserGame per game
				// node.
				VELDETOUserHistory history = VELDETOUserHistory.lgHistory(id, game);
				for (int j = 0; j < nhistory.nodeCount(); j++)
				{
					LGData ngame = nhistory.node(j);
					VELDETOUserGame g = new VELDETOUserGame();
					g.m_history = history;
					g.m_logId = ngame.attrStr("log_id");
					g.m_gameId = ngame.attrInt("id");
					g.m_users = new List<VELDETOUser>();
					g.m_winners = new List<VELDETOUser>();
					for (int n = 0; n < ngame.nodeCount(); n++)
					{
						LGData player = ngame.node(n);
						int pid = player.attrInt("id");
						// Date, time, stake, winnings, ratings and result are copied only from the
						// node of the user whose history this is. Every player, that user
						// included, is added to m_users.
						if (pid == id)
						{
							// start_time is split on a space: "D T" gives date D and time T. A
							// value without a space would throw on the second piece.
							g.m_date = player.attrStr("start_time").Split(' ')[0];
							g.m_time = player.attrStr("start_time").Split(' ')[1];
							// Integer division by 100 drops any remainder, for example 250 gives 2
							// and 199 gives 1.
							g.m_bet = player.attrInt("bet") / 100;
							g.m_win = player.attrInt("win") / 100;
							g.m_rate_after = player.attrDouble("rate_after");
							g.m_rate_before = player.attrDouble("rate_before");
							g.m_result = player.attrInt("result");
						}
						VELDETOUser p = user(pid);
						g.m_users.Add(p);
						// Any player whose result is 1 is counted as a winner, the history's own
						// user included.
						if (player.attrInt("result") == 1)
						{
							g.m_winners.Add(p);
						}
					}
					history.m_games.Add(g);
				}
				// Replaces or adds the history for this game in the user's m_historyList, which
				// must already exist for every returned user.
				if (u.m_historyList.ContainsKey(game))
				{
					u.m_historyList[game] = history;
				}
				else
				{
					u.m_historyList.Add(game, history);
				}
				u.m_historyList = u.m_historyList;
				users.Remove(u);
				m_queryHistory.Remove(u.m_id);
				eventSend(u.eventHistory, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryHistory.Remove(u.m_id);
				eventSend(u.eventHistory, u, 1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Gated only by isValid(24). There is no list to check.
		/// </summary>
		public void userLocation(int userId)
		{
			VELDETOUser u = user(userId);
          if (u.isValid(24))
			{
				eventSend(u.eventLocation, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryLocation.Contains(u.m_id)) {
					m_queryLocation.Add(u.m_id, u);
					m_queueLocation.Add(u);
				}
			}
		}
		/// <summary>
		/// Each queued user gets a separate request sent with sendServer rather than the proxy, and
		/// user.id is sent as a string. The reply handler therefore deals with exactly one user.
		/// </summary>
		protected void queryUserLocation()
		{
			for (int i = 0; i < m_queueLocation.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueLocation[i];
				LGData data = LGData.lgData("data");
					data.nodeAdd("user");
					data.attrAddStr("user.id", u.m_id.ToString());
				logMsg("user location " + data.ToString());
				LGApplication.app().session().sendServer("/lobby/user_find", data, this, onQueryUserLocation);
			}
			m_queueLocation.Clear();
		}
		/// <summary>
		/// The reply is read as a single user: each queued user is asked on its own, so the echoed
		/// user.id is that one user's id.
		/// </summary>
		protected void onQueryUserLocation(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string id = s.cmd().attrStr("user.id");
			// A reply without a user.location node is handled like an error. The location is
			// blanked before the events fire, so a previous location is not shown as current.
			if (s.isError() || !s.msg().isNode("user.location")) {
				logMsg("location query failed, error = " + s.error().ToString());
				int uid = LGCommon.stringToInt(id);
				m_queryLocation.Remove(uid);
				VELDETOUser u = this.user(uid);
				u.m_location = "";
				eventSend(u.eventLocation, u, s.error());
				eventSend(u.eventUpdate, u, s.error());
				return;
			}
			int userId = LGCommon.stringToInt(id);
			VELDETOUser user = this.user(userId);
			LGData   nlocation = s.msg().node("user.location");
			// The three parts are joined with dots and then URL-decoded as one string: handle "h",
			// room "r" and table "t" give "h.r.t".
			user.m_location = LGCommon.urlDecode(nlocation.attrStr("handle") + "." + nlocation.attrStr("room") + "." + nlocation.attrStr("table"));

			m_queryLocation.Remove(user.m_id);
			eventSend(user.eventLocation, user);
			eventSend(user.eventUpdate, user, 0);
		}
		/// <summary>
		/// Gated by isValid(49) and queued once otherwise.
		/// </summary>
		public void userPersonal(int userId)
		{
			VELDETOUser u = user(userId);
          	if (u.isValid(49))
			{
				eventSend(u.eventPersonal, u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryPersonal.Contains(u.m_id)) {
					m_queryPersonal.Add(u.m_id, u);
					m_queuePersonal.Add(u);
				}
			}
		}
		/// <summary>
		/// Batches the personal-info queue into one request.
		/// </summary>
		protected void queryUserPersonal()
		{
			string ids = "";
			for (int i = 0; i < m_queuePersonal.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queuePersonal[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queuePersonal.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				data.attrAddInt("user.id", me().m_id);
				data.attrAddStr("user.about", ids);
			logMsg("user common " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/personal", data, this, onQueryUserPersonal, true);
		}
		/// <summary>
		/// Same outcome handling as the other batched user queries. The decoded text fields are
		/// copied for each returned user.
		/// </summary>
		protected void onQueryUserPersonal(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("user.about").Split(',');
			if (s.isError()) {
				logMsg("personal query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryPersonal.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventPersonal, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				u.m_name   = LGCommon.urlDecode(nuser.attrStr("name"));
				// The reply's address attribute is stored in m_city.
				u.m_city   = LGCommon.urlDecode(nuser.attrStr("address"));
				u.m_hobby  = LGCommon.urlDecode(nuser.attrStr("hobby"));
				u.m_credo  = LGCommon.urlDecode(nuser.attrStr("credo"));
				u.m_meet   = LGCommon.urlDecode(nuser.attrStr("meet"));
				users.Remove(u);
				m_queryPersonal.Remove(u.m_id);
				u.firstPersonalLoaded = true;
				eventSend(u.eventPersonal, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryPersonal.Remove(u.m_id);
				eventSend(u.eventPersonal,u,1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Needs isValid(4) and an existing m_awardList for a cached answer.
		/// </summary>
		public void userAwardList(int userId)
		{
             VELDETOUser u = user(userId);
				if (u.isValid(4) && u.m_awardList != null)
				{
                    eventSend(u.eventAwardList,u);
                    eventSend(u.eventUpdate, u, 0);
				} else {
					if (!m_queryAwardList.Contains(u.m_id)) {
						m_queryAwardList.Add(u.m_id, u);
						m_queueAwardList.Add(u);
					}
				}
		}
		/// <summary>
		/// The award, gift and photo list requests use a users node, with users.user and
		/// users.about instead of user.id and user.about. Their handlers read users.about.
		/// </summary>
		protected void queryUserAwardList()
		{
			string ids = "";
			for (int i = 0; i < m_queueAwardList.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueAwardList[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueAwardList.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("users");
				data.attrAddInt("users.user", me().m_id);
				data.attrAddStr("users.about", ids);
			logMsg("user common " + data.ToString());
			LGApplication.app().session().sendProxy("/user/award/list", data, this, onQueryUserAwardList, true);
		}
		/// <summary>
		/// For each returned user, m_awardList is replaced by a new list in reply order. Omitted
		/// and failed ids get the usual codes.
		/// </summary>
		protected void onQueryUserAwardList(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("users.about").Split(',');
			if (s.isError()) {
				logMsg("award list query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryAwardList.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventAwardList, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   nawards = nuser.node("awards");
				List<VELDETOUserAward> awards = new List<VELDETOUserAward>(nawards.nodeCount());
										  
				for (int j = 0; j < nawards.nodeCount(); j++) {
					// Each award is obtained through VELDETOUserAward.lgAward with the owner and a
					// third argument of true.
					VELDETOUserAward award = VELDETOUserAward.lgAward(nawards.node(j).attrInt("id"), u, true);
					awards.Add(award);
				}
				u.m_awardList = awards;
				users.Remove(u);
				m_queryAwardList.Remove(u.m_id);
                eventSend(u.eventAwardList, u);
                eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryAwardList.Remove(u.m_id);
				eventSend(u.eventAwardList, u, 1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Needs isValid(5) and an existing m_awardStat.
		/// </summary>
		public void userAwardStat(int userId)
		{
			VELDETOUser u = user(userId);
              if (u.isValid(5) && u.m_awardStat != null)
			{
				eventSend(u.eventAwardStat,u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryAwardStat.Contains(u.m_id)) {
					m_queryAwardStat.Add(u.m_id, u);
					m_queueAwardStat.Add(u);
				}
			}
		}
		/// <summary>
		/// Batches the award stat queue into one request.
		/// </summary>
		protected void queryUserAwardStat()
		{
			string ids = "";
			for (int i = 0; i < m_queueAwardStat.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueAwardStat[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueAwardStat.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("users");
				data.attrAddInt("users.user", me().m_id);
				data.attrAddStr("users.about", ids);
			logMsg("user award stat " + data.ToString());
			LGApplication.app().session().sendProxy("/user/award/stat", data, this, onQueryUserAwardStat, true);
		}
		/// <summary>
		/// For each returned user, awardsClean runs first. Each award element is filled from its
		/// node with awardFromData and grouped under u.userAward(a.game()). awardStatUpdate runs
		/// once after all of them.
		/// </summary>
		protected void onQueryUserAwardStat(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("users.about").Split(',');
			if (s.isError()) {
				logMsg("award stat query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryAwardStat.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventAwardStat, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   nawards = nuser.node("awards");
				u.awardsClean();
				for (int j = 0; j < nawards.nodeCount(); j++) {
					LGData   naward = nawards.node(j);
					VELDETOUserAwardStatElement a = VELDETOUserAwardStatElement.lgAward(naward.attrInt("id"), u);
						   a.awardFromData(naward);
					u.userAward(a.game()).awardAdd(a);
				}
				u.awardStatUpdate();
				m_queryAwardStat.Remove(u.m_id);

				users.Remove(u);
				eventSend(u.eventAwardStat, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryAwardStat.Remove(u.m_id);
				eventSend(u.eventAwardStat, u, 1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Needs isValid(19) and an existing m_giftList.
		/// </summary>
		public void userGiftList(int userId)
		{
			VELDETOUser u = user(userId);
              	if (u.isValid(19) && u.m_giftList != null)
			{
				eventSend(u.eventGiftList,u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryGiftList.Contains(u.m_id)) {
					m_queryGiftList.Add(u.m_id, u);
					m_queueGiftList.Add(u);
				}
			}
		}
		/// <summary>
		/// Batches the gift list queue into one request.
		/// </summary>
		protected void queryUserGiftList()
		{
			string ids = "";
			for (int i = 0; i < m_queueGiftList.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueGiftList[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueGiftList.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("users");
				data.attrAddInt("users.user", me().m_id);
				data.attrAddStr("users.about", ids);
			logMsg("userGiftList " + data.ToString());
			LGApplication.app().session().sendProxy("/user/gift/list", data, this, onQueryUserGiftList, true);
		}
		/// <summary>
		/// Replaces each returned user's m_giftList with the gifts in reply order, built through
		/// VELDETOUserGift.lgGift.
		/// </summary>
		protected void onQueryUserGiftList(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("users.about").Split(',');
			if (s.isError()) {
				logMsg("gift list query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryGiftList.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventGiftList, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   ngifts = nuser.node("gifts");
				List<VELDETOUserGift> gifts = new List<VELDETOUserGift>(ngifts.nodeCount());
				for (int j = 0; j < ngifts.nodeCount(); j++) {
					VELDETOUserGift gift = VELDETOUserGift.lgGift(ngifts.node(j).attrInt("id"), u);
					gifts.Add(gift);
				}
				u.m_giftList = gifts;
				
				users.Remove(u);
				m_queryGiftList.Remove(u.m_id);
				eventSend(u.eventGiftList, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryGiftList.Remove(u.m_id);
				eventSend(u.eventGiftList, u, 1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Needs isValid(20) and an existing m_giftStat.
		/// </summary>
		public void userGiftStat(int userId)
		{
			VELDETOUser u = user(userId);
              if (u.isValid(20) && u.m_giftStat != null)
			{
				eventSend(u.eventGiftStat,u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryGiftStat.Contains(u.m_id)) {
					m_queryGiftStat.Add(u.m_id, u);
					m_queueGiftStat.Add(u);
				}
			}
		}
		/// <summary>
		/// Batches the gift stat queue into one request.
		/// </summary>
		protected void queryUserGiftStat()
		{
			string ids = "";
			for (int i = 0; i < m_queueGiftStat.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queueGiftStat[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queueGiftStat.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("users");
				data.attrAddInt("users.user", me().m_id);
				data.attrAddStr("users.about", ids);
			logMsg("userGiftStat " + data.ToString());
			LGApplication.app().session().sendProxy("/user/gift/stat", data, this, onQueryUserGiftStat, true);
		}
		/// <summary>
		/// Like the award stat handler, it clears with giftsClean and rebuilds elements with
		/// giftFromData. Elements are grouped by sender through u.userGift(g.from()), and
		/// giftStatUpdate runs after all of them.
		/// </summary>
		protected void onQueryUserGiftStat(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("users.about").Split(',');
			if (s.isError()) {
				logMsg("gift stat query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryGiftStat.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventGiftStat,u,s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   ngifts = nuser.node("gifts");
				u.giftsClean();
				for (int j = 0; j < ngifts.nodeCount(); j++) {
					LGData   ngift = ngifts.node(j);
					VELDETOUserGiftStatElement g = VELDETOUserGiftStatElement.lgGift(ngift.attrInt("id"), u);
					g.giftFromData(ngift);
					u.userGift(g.from()).giftAdd(g);
				}
				u.giftStatUpdate();
				m_queryGiftStat.Remove(u.m_id);
				users.Remove(u);
				eventSend(u.eventGiftStat, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryGiftStat.Remove(u.m_id);
				eventSend(u.eventGiftStat, u, 1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Gated only by isValid(33).
		/// </summary>
		public void userPhotoList(int userId)
		{
			VELDETOUser u = user(userId);
          	if (u.isValid(33))
			{
				eventSend(u.eventPhotoList,u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryPhotoList.Contains(u.m_id)) {
					m_queryPhotoList.Add(u.m_id, u);
					m_queuePhotoList.Add(u);
				}
			}
		}
		/// <summary>
		/// Batches the photo list queue into one request.
		/// </summary>
		protected void queryUserPhotoList()
		{
			string ids = "";
			for (int i = 0; i < m_queuePhotoList.Count; i++) {
				VELDETOUser u = (VELDETOUser) m_queuePhotoList[i];
				if (ids.Length > 0) ids += ",";
				ids += u.m_id.ToString();
			}
			m_queuePhotoList.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("users");
				data.attrAddInt("users.user", me().m_id);
				data.attrAddStr("users.about", ids);
			logMsg("user photo list " + data.ToString());
			LGApplication.app().session().sendProxy("/user/photo/list", data, this, onQueryUserPhotoList, true);
		}
		/// <summary>
		/// Replaces each returned user's m_photoList with photos in reply order, each built through
		/// VELDETOUserPhoto.lgPhoto for that user.
		/// </summary>
		protected void onQueryUserPhotoList(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string[] ids = s.cmd().attrStr("users.about").Split(',');
			if (s.isError()) {
				logMsg("photo list query failed, error = " + s.error().ToString());
				for (int i = 0; i < ids.Length; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					m_queryPhotoList.Remove(id);
					VELDETOUser u = this.user(id);
					eventSend(u.eventPhotoList, u, s.error());
					eventSend(u.eventUpdate, u, s.error());
				}
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>(ids.Length);
			for (int i = 0; i < ids.Length; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				VELDETOUser u = this.user(id);
				users.Add(u);
			}
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData nuser = nusers.node(i);
				int id = nuser.attrInt("id");
				VELDETOUser u = this.user(id);
				LGData   nphotos = nuser.node("photos");
				List<VELDETOUserPhoto> photos = new List<VELDETOUserPhoto>(nphotos.nodeCount());
				for (int j = 0; j < nphotos.nodeCount(); j++) {
					VELDETOUserPhoto photo = VELDETOUserPhoto.lgPhoto(nphotos.node(j).attrInt("id"), u);
					photos.Add(photo);
				}
				u.m_photoList = photos;
				users.Remove(u);
				m_queryPhotoList.Remove(u.m_id);
				eventSend(u.eventPhotoList, u);
				eventSend(u.eventUpdate, u, 0);
			}
			for (int i = 0; i < users.Count; i++) {
				VELDETOUser u = users[i];
				m_queryPhotoList.Remove(u.m_id);
				eventSend(u.eventPhotoList, u, 1);
				eventSend(u.eventUpdate, u, 1);
			}
		}
		/// <summary>
		/// Not batched: unless the photo found in m_userPhotos reports skipQuery, a request goes
		/// out immediately on every call. Repeated calls therefore send repeated requests.
		/// </summary>
		public void userPhotoInfo(int index)
		{
			VELDETOUserPhoto photo = userPhoto(index);
			if (photo != null && photo.skipQuery()) {
				eventSend(photo.eventInfoName(),photo);
				return;
			}
			LGData data = LGData.lgData("data");
				data.nodeAdd("photos");
				data.attrAddInt("photos.user", VELDETOUser.lgMe().m_id);
				data.attrAddInt("photos.about", index);
			LGApplication.app().session().sendProxy("/user/photo/info", data, this, onUserPhotoInfoEnd, true);
		}
		/// <summary>
		/// The photo id comes from the echoed photos.about. The error path looks it up in m_photos
		/// for the event.
		/// </summary>
		protected void onUserPhotoInfoEnd(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			int id = s.cmd().attrInt("photos.about");
			VELDETOUserPhoto photo = userPhotoFind(id);
			if (s.error() > 0) {
				eventSend(photo.eventInfoName(), photo, s.error());
				return;
			}
			// On success the photo is rebuilt from the photos.photo node and added to its owner
			// with photoAdd(photo, false). The event then carries this rebuilt object.
			photo = VELDETOUserPhoto.photoFromData(s.msg().node("photos.photo"));
			photo.m_user.photoAdd(photo, false);
			
			eventSend(photo.eventInfoName(), photo);
		}
		/* find user */
		public void findUser(string nick, int gender, bool online, int country, int countryGeo)
		{
			string key = VELDETOFindUser.makeKey(nick,gender,online,country,countryGeo);
			VELDETOFindUser u = find(key);
			if (u.isValid()) {
				eventSend(u.eventFindUser, u);
				return;
			}
			if (m_queryFind[u.m_key] == null) {
				m_queryFind[u.m_key] = u;
				m_queueFind.Add(u);
			}
		}
		/// <summary>
		/// Sends one request per queued search. user.fq carries the key, so the reply can be
		/// matched back to its result object.
		/// </summary>
		protected void queryFindUser()
		{
			for (int i = 0; i < m_queueFind.Count; i++) {
				VELDETOFindUser u = (VELDETOFindUser) m_queueFind[i];
				LGData data = LGData.lgData("data");
					data.nodeAdd("user");
					data.attrAddStr("user.fq", u.m_key);
					data.attrAddStr("user.nick",  u.m_nick);
					// Zero or false criteria are sent as empty strings: gender 0 gives "", offline
					// gives "", and country 0 gives "". City is always empty.
					data.attrAddStr("user.gender", u.m_gender > 0 ? u.m_gender.ToString() : "");
					data.attrAddStr("user.presence", u.m_online ? "1" : "");
					data.attrAddStr("user.city", "");
					data.attrAddStr("user.country", u.m_country > 0 ? u.m_country.ToString() : "");
					data.attrAddStr("user.place_country", u.m_countryGeo > 0 ? u.m_countryGeo.ToString() : "");
					data.attrAddStr("user.key", LGApplication.app().session().key());
				logMsg("user find " + data.ToString());
				LGApplication.app().session().sendProxy("/user/find", data, this, onQueryFindUser, true);
			}
			m_queueFind.Clear();
		}
		/// <summary>
		/// find(id) gets or recreates the result object for the echoed key. On success its m_users
		/// is replaced by the users in reply order, and the pending entry is dropped on both paths.
		/// </summary>
		protected void onQueryFindUser(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			string id = s.cmd().attrStr("user.fq");
			VELDETOFindUser u = find(id);
			if (s.isError()) {
				logMsg("user list query failed, error = " + s.error().ToString());
				m_queryFind.Remove(id);
				eventSend(u.eventFindUser, u, s.error());
				return;
			}
			List<VELDETOUser> users = new List<VELDETOUser>();
			LGData   nusers = s.msg().node("users");
			for (int i = 0; i < nusers.nodeCount(); i++) {
				int uid = nusers.node(i).attrInt("id");
				VELDETOUser user = this.user(uid);
				users.Add(user);
			}
			m_queryFind.Remove(id);
			u.m_users = users;
			eventSend(u.eventFindUser, u);
		}
		/// <summary>
		/// Fires at once if the cached award reports skipQuery. Otherwise the id is queued without
		/// a duplicate check, so two calls in one tick put the id into the request twice.
		/// </summary>
		public void userAwardInfo(int index)
		{
			VELDETOUserAward award = userAwardFind(index);
			if (award != null && award.skipQuery()) {
				eventSend(award.eventInfoName(), award);
				return;
			}
			m_queueAwardInfo.Add(index);
		}
		/// <summary>
		/// Joins ids with a comma after every entry but the last, so queued 4 and 9 give "4,9".
		/// </summary>
		private void userAwardInfo()
		{
			string ids = "";
			for (int i = 0; i < m_queueAwardInfo.Count; i++) {
				ids += m_queueAwardInfo[i].ToString();
				if (i < m_queueAwardInfo.Count - 1) ids += ",";
			}
			m_queueAwardInfo.Clear();
			LGData data = new LGData("data");
				data.nodeAdd("awards");
				data.attrAddInt("awards.user", VELDETOUser.lgMe().m_id);
				data.attrAdd("awards.about", ids);
			LGApplication.app().session().sendProxy("/user/award/info", data, this, onUserAwardInfoEnd, true);
		}
		/// <summary>
		/// Success and failure are read from e.m_error here, not from the request object. Each
		/// award returned by the reply is built with awardFromData, and its id is struck from the
		/// requested list by text. Any id still listed gets an event carrying e.m_error, which on
		/// this path is not above zero.
		/// </summary>
		public void onUserAwardInfoEnd(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			List<string> idList = new List<string>(s.cmd().attrStr("awards.about").Split(','));
			if (e.m_error > 0) {
				for (int i = 0; i < idList.Count; i++) {
					int id = LGCommon.stringToInt(idList[i]);
					VELDETOUserAward award = userAwardFind(id);
					// The error path reports through the cached award from userAwardFind for each
					// requested id.
					eventSend(award.eventInfoName(), award, e.m_error);
				}
				return;
			}
			LGData data = s.msg();
				data = data.node("awards");
			for (int i = 0; i < data.nodeCount(); i++) {
				VELDETOUserAward award = VELDETOUserAward.awardFromData(data.node(i));
				idList.Remove(award.m_id.ToString());
				eventSend(award.eventInfoName(), award);
			}
			for (int i = 0; i < idList.Count; i++) {
				int id = LGCommon.stringToInt(idList[i]);
				VELDETOUserAward award = userAwardFind(id);
				eventSend(award.eventInfoName(), award, e.m_error);
			}
		}
		/// <summary>
		/// Same joining as userAwardInfo(), for catalogue awards. The result goes to /award/info
		/// and is answered through onAwardInfoEnd.
		/// </summary>
		private void awardInfo()
		{
			string ids = "";
			for (int i = 0; i < m_queueAward.Count; i++) {
				ids += m_queueAward[i].ToString();
				if (i < m_queueAward.Count - 1) ids += ",";
			}
			m_queueAward.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("awards");
				data.attrAddInt("awards.user", VELDETOUser.lgMe().m_id);
				data.attrAdd("awards.about", ids);
			LGApplication.app().session().sendProxy("/award/info", data, this, onAwardInfoEnd, true);
		}
		/// <summary>
		/// award() creates and caches a missing award, so a valid id always has an object here. An
		/// id below 1 gives null, fails the check and is still queued.
		/// </summary>
		public void awardInfo(int index)
		{
			VELDETOAward award = this.award(index);
			if (award != null && award.skipQuery()) {
				eventSend(award.eventInfoName(), award);
				return;
			}
			m_queueAward.Add(index);
		}
		public void onAwardInfoEnd(LGEvent e)
		{
			
		}
		/// <summary>
		/// Same fast path and queue as userAwardInfo, for received gifts.
		/// </summary>
		public void userGiftInfo(int index)
		{
			VELDETOUserGift gift = userGiftFind(index);
			if (gift != null && gift.skipQuery()) {
				eventSend(gift.eventInfoName(), gift);
				return;
			}
			m_queueGiftInfo.Add(index);
		}
		/// <summary>
		/// Comma-joins the queued gift ids in order and sends one request for all of them.
		/// </summary>
		private void userGiftInfo()
		{
			string ids = "";
			for (int i = 0; i < m_queueGiftInfo.Count; i++) {
				ids += m_queueGiftInfo[i].ToString();
				if (i < m_queueGiftInfo.Count - 1) ids += ",";
			}
			m_queueGiftInfo.Clear();
			LGData data = new LGData("data");
				data.nodeAdd("gifts");
				data.attrAddInt("gifts.user", VELDETOUser.lgMe().m_id);
				data.attrAdd("gifts.about", ids);
			LGApplication.app().session().sendProxy("/user/gift/info", data, this, onUserGiftInfoEnd, true);
		}
		/// <summary>
		/// Mirrors onUserAwardInfoEnd: gifts are parsed with giftFromData and their ids struck from
		/// the requested list. The ids that remain are reported with e.m_error.
		/// </summary>
		public void onUserGiftInfoEnd(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			List<string> idList = new List<string>(s.cmd().attrStr("gifts.about").Split(','));
			if (e.m_error > 0) {
				for (int i = 0; i < idList.Count; i++) {
					int id = LGCommon.stringToInt(idList[i]);
					VELDETOUserGift gift = userGiftFind(id);
					eventSend(gift.eventInfoName(), gift, e.m_error);
				}
				return;
			}
			LGData data = s.msg();
				data = data.node("gifts");
			for (int i = 0; i < data.nodeCount(); i++) {
				VELDETOUserGift gift = VELDETOUserGift.giftFromData(data.node(i));
				idList.Remove(gift.m_id.ToString());
				eventSend(gift.eventInfoName(), gift);
			}
			for (int i = 0; i < idList.Count; i++) {
				int id = LGCommon.stringToInt(idList[i]);
				VELDETOUserGift gift = userGiftFind(id);
				eventSend(gift.eventInfoName(), gift, e.m_error);
			}
		}
		/// <summary>
		/// Batches catalogue gift ids to /gift/info, answered by onGiftInfoEnd.
		/// </summary>
		private void giftInfo()
		{
			string ids = "";
			for (int i = 0; i < m_queueGift.Count; i++) {
				ids += m_queueGift[i].ToString();
				if (i < m_queueGift.Count - 1) ids += ",";
			}
			m_queueGift.Clear();
			LGData data = LGData.lgData("data");
				data.nodeAdd("gifts");
				data.attrAddInt("gifts.user", VELDETOUser.lgMe().m_id);
				data.attrAdd("gifts.about", ids);
			LGApplication.app().session().sendProxy("/gift/info", data, this, onGiftInfoEnd, true);
		}
		/// <summary>
		/// Uses giftFind rather than gift(), so an id never seen before is queued without creating
		/// an object.
		/// </summary>
		public void giftInfo(int index)
		{
			VELDETOGift gift = giftFind(index);
			if (gift != null && gift.skipQuery()) {
				eventSend(gift.eventInfoName(), gift);
				return;
			}
			m_queueGift.Add(index);
		}
		/// <summary>
		/// Hashtable keys compare by type as well as value, so boxed 5 and the string "5" are
		/// different keys. Each overload finds only entries stored with its key type.
		/// </summary>
		public VELDETOGift presentFind(int index)
		{
			return (VELDETOGift) m_presents[index];
		}
		public VELDETOGift presentFind(string index)
		{
			return (VELDETOGift) m_presents[index];
		}
		/// <summary>
		/// Looks each returned gift up in m_gifts. A gift not found there is created and added to
		/// m_presents under its int m_id, not to m_gifts.
		/// </summary>
		public void onGiftInfoEnd(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			List<string> idList = new List<string>(s.cmd().attrStr("gifts.about").Split(','));
			if (e.m_error > 0) {
				for (int i = 0; i < idList.Count; i++) {
					int id = LGCommon.stringToInt(idList[i]);
					VELDETOGift gift = giftFind(id);
					eventSend(gift.eventInfoName(), gift, e.m_error);
				}
				return;
			}
			LGData data = s.msg();
				data = data.node("gifts");
			for (int i = 0; i < data.nodeCount(); i++) {
				LGData g = data.node(i);
				int id = g.attrInt("id");
				idList.Remove(id.ToString());
				VELDETOGift gift = giftFind(id);
				if (gift == null) {
					gift = VELDETOGift.lgGift(g.attrInt("id"));
					m_presents.Add(gift.m_id, gift);
				}
				// Availability, existence and unit fields are copied straight from the node, and
				// setUpdate is called before the event fires.
				gift.m_avlFrom = g.attrInt("avl_from");
				gift.m_avlUser = g.attrInt("avl_user");
				gift.m_avlTill = g.attrInt("avl_till");
				gift.m_exsFrom= g.attrInt("exs_from");
				gift.m_exsTill = g.attrInt("exs_till");
				gift.m_unit = g.attrInt("unit");
				gift.m_unitDef = g.attrInt("unit_def");
				gift.m_unitMax = g.attrInt("unit_max");
				gift.m_unitMin = g.attrInt("unit_min");
				gift.m_unitPrice = g.attrInt("unit_price");
				gift.setUpdate();
				eventSend(gift.eventInfoName(), gift);
			}
			// Requested ids the reply left out are reported through a fresh VELDETOGift.lgGift
			// object rather than a cached one.
			for (int i = 0; i < idList.Count; i++) {
				VELDETOGift gift = VELDETOGift.lgGift(LGCommon.stringToInt(idList[i]));
				eventSend(gift.eventInfoName(), gift, e.m_error);
			}
		}
		/// <summary>
		/// Gated only by isValid(35), and deduplicated through m_queryPresentList until the reply
		/// arrives.
		/// </summary>
		public void presentList(int userId)
		{
			VELDETOUser u = user(userId);
          	if (u.isValid(35))
			{
				eventSend(u.eventPresentList,u);
				eventSend(u.eventUpdate, u, 0);
			} else {
				if (!m_queryPresentList.Contains(u.m_id)) {
					m_queryPresentList.Add(u.m_id, u);
					m_queuePresentList.Add(u);
				}
			}
		}
		/// <summary>
		/// Only the first queued user is sent; the rest stay queued for the following ticks.
		/// </summary>
		protected void queryPresentList()
		{
			// userId stays empty only when the queue is empty, which onUpdate avoids by calling
			// this only when the count is above zero.
			string userId = "";
			if (m_queuePresentList.Count > 0) {
				userId = ((VELDETOUser)m_queuePresentList[0]).m_id.ToString();
				m_queuePresentList.RemoveAt(0);
			}
			LGData data = LGData.lgData("data");
				data.nodeAdd("gifts");
				data.attrAddStr("gifts.user", userId);
				// The request also carries the application's project id.
				data.attrAdd("gifts.project", LGApplication.app().projectId());
			LGApplication.app().session().sendProxy("/gift/list", data, this, onPresentListEnd, true);
		}
		/// <summary>
		/// The user comes from the echoed gifts.user, read back as an int. On success that user's
		/// m_presentList is replaced by the gifts in reply order, and the pending entry is removed
		/// on both paths.
		/// </summary>
		private void onPresentListEnd(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			int id = s.cmd().attrInt("gifts.user");
			VELDETOUser u = user(id);
			if (e.m_error > 0) {
				m_queryPresentList.Remove(id);
				eventSend(u.eventPresentList, u, e.m_error);
				return;
			}
			List<VELDETOGift> gifts = new List<VELDETOGift>();
			LGData data = s.msg().node("gifts");
			for (int i = 0; i < data.nodeCount(); i++) {
				LGData g = data.node(i);
				// Looked up by string id, so only presents stored under a string key are found
				// here. A miss creates the gift and stores it under m_index.
				VELDETOGift gift = presentFind(g.attrStr("id"));
				if (gift == null) {
					gift = VELDETOGift.lgGift(g.attrInt("id"));
					m_presents.Add(gift.m_index, gift);
				}
				gifts.Add(gift);
				// Records the reply position, starting at 0: the third gift node gets 2.
				gift.m_order = i;
			}
			m_queryPresentList.Remove(id);
			u.m_presentList = gifts;
			eventSend(u.eventPresentList, u);
		}
		/* top
		 */
		protected void queryTopInfo()
		{
			while (m_queueTop.Count >= 1) {
				string name = m_queueTop[0] as string;
				m_queueTop.RemoveAt(0);
				VELDETOTop top = this.top(name);
				if (top.isValid()) {
					eventDelay(top.eventInfoName, top, 0);
					eventDelay(top.eventInfoWinName, top, 0);
					continue;
				}
				if (!m_queryTop.ContainsKey(top.m_key)) {
					m_queryTop.Add(top.m_key, top);
					LGData data = LGData.lgData("data");
					data.nodeAdd("top");
					data.attrAddStr("top.name", name);
					data.attrAddStr("top.type", "fun");
					// top_rich and top_100 each need one request. Any other name sends a rating
					// request and a winnings request, handled by onTopInfoEnd and onTopInfo2End.
					if (name.Equals("top_rich")) {
						LGApplication.app().session().sendProxy("/top/userrich", data, this, onTopInfoEnd, true);
					}
					else if (name.Equals("top_100"))
					{
						LGApplication.app().session().sendProxy("/top/userrate", data, this, onTopInfoEnd, true);
					}
					else
					{
						LGApplication.app().session().sendProxy("/top/userrategame", data, this, onTopInfoEnd, true);
						LGApplication.app().session().sendProxy("/top/userwingame", data, this, onTopInfo2End, true);
					}
				}
			}
		}
		/// <summary>
		/// A valid top answers both events at once. Otherwise its key is queued, with duplicates in
		/// the queue left for queryTopInfo to drop through m_queryTop.
		/// </summary>
		public void topInfo(string name)
		{
			VELDETOTop top = this.top(name);
			if (top.isValid()) {
				eventSend(top.eventInfoName,    top);
				eventSend(top.eventInfoWinName, top);
				return;
			}
			m_queueTop.Add(top.m_key);
		}
		/// <summary>
		/// gameId comes from LGConfig.gameId applied to the top name. It decides whether rows
		/// update a per-game stat.
		/// </summary>
		protected void onTopInfoEnd(LGEvent e)
		{
			LGSessionRequest   s     = e.m_data as LGSessionRequest;
			LGData             cmd   = s.cmd();
			LGData             msg   = s.msg();
			string             top   = cmd.attrStr("top.name");
			int                gameId = LGConfig.gameId(top);
			VELDETOTop             t    = this.top(top);
            // On error the pending entry is cleared and only one event fires: the win event for
            // top_rich, the info event for the others.
            if (e.isError())
			{
					m_queryTop.Remove(t.m_key);
					if (t.isName("top_rich")) {
						eventSend(t.eventInfoWinName, t, e.m_error);
					} else {
						eventSend(t.eventInfoName,    t, e.m_error);
					}
				return;
			}
			logMsg("top '" + t.name() + "':\n" + msg.toString(), "blue");
			LGData             nusers = msg.node("users");
			List<VELDETOTopUser>   users  = new List<VELDETOTopUser>(nusers.nodeCount());
			for (int i = 0; i < nusers.nodeCount(); i++) {
				LGData   nuser = nusers.node(i);
				VELDETOUser   user = VELDETOUser.lgUser(nuser.attrInt("id"));
				// Each row becomes a VELDETOTopUser with its position, move and rate.
				VELDETOTopUser tu  = VELDETOTopUser.lgTopUser(user, t, nuser.attrInt("top"), nuser.attrInt("move"), nuser.attrDouble("rate"));
				users.Add(tu);
				// top_100 rows overwrite other users' rating with the rate, truncated to int. For
				// other tops with a game id above 0, the rate goes into that user's stat for the
				// game.
				if (t.isName("top_100") && !user.isMe())
                {
                    user.m_rating = (int)nuser.attrDouble("rate");
                }
				else if (gameId > 0)
				{
					user.stat(gameId).m_rate = tu.m_rate;
				}
			}
			// top_rich rows fill the win list and fire the win event. Every other name fills the
			// main list and fires the info event, and both branches clear the pending entry first.
			if (t.isName("top_rich")) {
				t.usersWinSet(users);
				m_queryTop.Remove(t.m_key);
				eventDelay(t.eventInfoWinName, t);
			} else {
				t.usersSet(users);
				m_queryTop.Remove(t.m_key);
				eventDelay(t.eventInfoName,    t);
			}
		}
		/// <summary>
		/// Handles the second request sent for per-game tops. Its rows use total_win as their
		/// value, fill the win list and fire the win event. This handler does not touch m_queryTop.
		/// </summary>
		protected void onTopInfo2End(LGEvent e)
		{
			LGSessionRequest s = e.m_data as LGSessionRequest;
			LGData cmd = s.cmd();
			LGData msg = s.msg();
			string top = cmd.attrStr("top.name");
			int    gameId = LGConfig.gameId(top);
			VELDETOTop t = this.top(top);
			if (e.isError())
			{
				eventSend(t.eventInfoWinName, t, e.m_error);
				return;
			}
			logMsg("top '" + t.name() + "':\n" + msg.toString(), "blue");
			LGData nusers = msg.node("users");
			List<VELDETOTopUser> users = new List<VELDETOTopUser>(nusers.nodeCount());
			for (int i = 0; i < nusers.nodeCount(); i++)
			{
				LGData nuser = nusers.node(i);
				VELDETOUser user = VELDETOUser.lgUser(nuser.attrInt("id"));
				VELDETOTopUser tu = VELDETOTopUser.lgTopUser(user, t, nuser.attrInt("top"), nuser.attrInt("move"), nuser.attrDouble("total_win"));
				users.Add(tu);
			}
				t.usersWinSet(users);
				eventDelay(t.eventInfoWinName, t);
		}
		/// <summary>
		/// Builds a new list on every call, so a caller can change it without affecting others.
		/// onQueryUserStat uses it to seed one stat entry per alias whose game id is not 0.
		/// </summary>
		public static List<string> games()
		{
			return new List<string> {
			"bkozel",
			"bkozel2",
			"blackjack_exposure",
			"blackjack_onedeck",
			"blackjack_sixdeck",
			"blackjack_twodeck",
			"bridge",
			"bura",
			"debertz",
			"devatka",
			"dicewars",
			"domino_classical",
			"domino_kozel",
			"domino_osel",
			"durak2_dozavala",
			"durak2_dozavala_offline",
			"durak2_offline",
			"durak2_perevodnoy",
			"durak2_perevodnoy_offline",
			"durak2_podkidnoy",
			"durak2_teams",
			"durak2_teams_offline",
			"durak2_teams_p",
			"durak2_teams_p_offline",
			"go",
			"hearts",
			"joker",
			"kamnozbum",
			"keno_eighty",
			"keno_hundred",
			"krestiki",
			"liar",
			"monopoly",
			"morboi",
			"nardid",
			"nardik",
			"piramida_amer",
			"poddavki",
			"poker_caribbean",
			"poker_russian",
			"poker_texas",
			"poker_threecard",
			"pokers_draw",
			"pokers_draw_tur",
			"pokers_omaha",
			"pokers_stud",
			"pokers_texas",
			"pokers_texas_tur",
			"pool_8",
			"pool_9",
			"preference",
			"renju",
			"reversi",
			"roulette_europe",
			"shahmati",
			"shashki",
			"slots_m3goldbag",
			"slots_m3goldbag2",
			"slots_m3dragon",
			"slots_m3aladdin",
			"slots_alaska",
			"slots_argonauts",
			"slots_aztecs",
			"slots_dinosaurus",
			"slots_dragons",
			"slots_fivelines",
			"slots_fruitmachine",
			"slots_fruitomania",
			"slots_mroute",
			"slots_poker",
			"slots_rusbath",
			"slots_stripbar",
			"slots_treasuryfind",
			"slots_treasuryisland",
			"slots_paradise",
			"slots_kingocean",
			"slots_sphinx",
			"slots_wd",
			"slots_snowqueen",
			"slots_gnomes",
			"slots_maya",
			"slots_mystery",
			"slots_gusar",
			"slots_piracyattack",
			"slots_pirates",
			"slots_m3modern",
			"slots_m3xmas",
			"slots_m3elixir",
			"slots_cleo",
			"slots_m3forest",
			"snooker",
			"thousand",
			"tochki",
			"ugolki",
			"videopoker_deuceswild",
			"videopoker_jacksorbetter",
			"videopoker_jacksorbetterfive",
			"videopoker_jokerpoker",
			"videopoker_tensorbetter",
			"xonix",
			"yahtzee",
			"zmeyka" };
		}
	}
}
