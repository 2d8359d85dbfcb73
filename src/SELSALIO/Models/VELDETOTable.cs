using System;
using System.IO;
using System.Collections.Generic;
#if UNITY_EDITOR || UNITY_STANDALONE
#endif

using System.Net.Sockets;

using System.Linq;


using SELSALIO.Common;

namespace SELSALIO.Models
{
    //
    // Specific model for table
    //
    public class VELDETOTable : VELDETOObject
    {
	//
	// properties & setter/getter
	//
	protected string _m_path;
	
	protected string _m_handle;
	protected int _m_room;

	public bool m_wantToQuickPlay;      // list from user quit table
	public bool m_wantToWatch;          // this player wants to watch this table (or play, later)
	public int m_wantToPlayOnPlace;      // place to play

	public List<VELDETOPlace> m_places;

	public List<VELDETOUser> m_waiters;
	public List<VELDETOUser> m_players;
	public List<VELDETOUser> m_watchers;
	public List<VELDETOUser> m_exiters;
	
	// need to control mutex on the implementation
	public int m_placeOccupied;
	public int m_placeFree;
	
	public int m_bet;
	public int m_chipPrice;
	public int m_chipCount;
	public int m_fee;
	public bool m_private;
	public bool m_observe;
	public int m_turnTime;
	public int m_gameTime;
	public string m_expandCustom;
	public string[] m_customs2;
	public string[] m_expandCustoms2;

	public string m_password;

	public LGData m_data;
	public LGData m_gameNode;

	public string m_status;

	//
	// constructor & destructor
	//
	public VELDETOTable ()
	{
	    m_id = 0;
	    _m_path = "";
	    _m_handle = "";
	    _m_room = 0;
	    this.m_wantToQuickPlay = false;
	    this.m_wantToWatch = false;
	    this.m_wantToPlayOnPlace = -1;
	    this.m_placeFree = 0;
	    this.m_placeOccupied = 0;
	    this.m_places = new List<VELDETOPlace> ();
	    this.m_waiters = new List<VELDETOUser> ();
	    this.m_players = new List<VELDETOUser> ();
	    this.m_exiters = new List<VELDETOUser> ();
	    this.m_watchers = new List<VELDETOUser> ();
	    this.m_bet = 0;
	    this.m_chipPrice = 0;
	    this.m_chipCount = 0;
	    this.m_fee = 0;
	    this.m_private = false;
	    this.m_observe = true;
	    this.m_turnTime = 0;
	    this.m_gameTime = 0;
	    this.m_expandCustom = "";
	    this.m_customs2 = new string[]{};
	    this.m_expandCustoms2 = new string[]{};
	    this.m_password = "";
	    this.m_data = null;
	    this.m_gameNode = null;
	    this.m_status = "";
	    _m_convention = new VELDETOConvention (this);
	}
        
	public VELDETOTable (string path)
	{
	    this.m_path = path;
	    this.m_wantToQuickPlay = false;
	    this.m_wantToWatch = false;
	    this.m_wantToPlayOnPlace = -1;
	    this.m_placeFree = 0;
	    this.m_placeOccupied = 0;
	    this.m_places = new List<VELDETOPlace> ();
	    this.m_waiters = new List<VELDETOUser> ();
	    this.m_players = new List<VELDETOUser> ();
	    this.m_exiters = new List<VELDETOUser> ();
	    this.m_watchers = new List<VELDETOUser> ();
	    this.m_bet = 0;
	    this.m_chipPrice = 0;
	    this.m_chipCount = 0;
	    this.m_fee = 0;
	    this.m_private = false;
	    this.m_observe = true;
	    this.m_turnTime = 0;
	    this.m_gameTime = 0;
	    this.m_expandCustom = "";
	    this.m_customs2 = new string[]{};
	    this.m_expandCustoms2 = new string[]{};
	    this.m_password = "";
	    this.m_data = null;
	    this.m_gameNode = null;
	    this.m_status = "";
	    _m_convention = new VELDETOConvention (this);
	}
	
	public VELDETOTable (string handle, int room, int id)
	{
	    this.m_id = id;
	    this._m_handle = handle;
	    this._m_room = room;
	    this.updatePath ();
	    
	    this.m_wantToQuickPlay = false;
	    this.m_wantToWatch = false;
	    this.m_wantToPlayOnPlace = -1;
	    this.m_placeFree = 0;
	    this.m_placeOccupied = 0;
	    this.m_places = new List<VELDETOPlace> ();
	    this.m_waiters = new List<VELDETOUser> ();
	    this.m_players = new List<VELDETOUser> ();
	    this.m_exiters = new List<VELDETOUser> ();
	    this.m_watchers = new List<VELDETOUser> ();
	    this.m_bet = 0;
	    this.m_chipPrice = 0;
	    this.m_chipCount = 0;
	    this.m_fee = 0;
	    this.m_private = false;
	    this.m_observe = true;
	    this.m_turnTime = 0;
	    this.m_gameTime = 0;
	    this.m_expandCustom = "";
	    this.m_customs2 = new string[]{};
	    this.m_expandCustoms2 = new string[]{};
	    this.m_password = "";
	    this.m_data = null;
	    this.m_gameNode = null;
	    this.m_status = "";
	    _m_convention = new VELDETOConvention (this);
	}
	
	public VELDETOTable (VELDETOTable t)
	{
	    m_id = t.m_id;
	    this._m_handle = t._m_handle;
	    this._m_room = t._m_room;
	    this.updatePath ();
	    
	    this.m_wantToQuickPlay = t.m_wantToQuickPlay;
	    this.m_wantToWatch = t.m_wantToWatch;
	    this.m_wantToPlayOnPlace = t.m_wantToPlayOnPlace;
	    this.m_placeFree = t.m_placeFree;
	    this.m_placeOccupied = t.m_placeOccupied;
	    
	    this.m_places = new List<VELDETOPlace> ();
	    for (int i = 0; i < t.m_places.Count; ++i)
	    {
		this.m_places.Add (new VELDETOPlace (t.m_places [i]));
	    }
	    
	    this.m_waiters = new List<VELDETOUser> ();
	    for (int i = 0; i < t.m_waiters.Count; ++i)
	    {
		this.m_waiters.Add (t.m_waiters [i]);
	    }
	    
	    this.m_players = new List<VELDETOUser> ();
	    for (int i = 0; i < t.m_players.Count; ++i)
	    {
		this.m_players.Add (t.m_players [i]);
	    }

	    this.m_exiters = new List<VELDETOUser> ();
	    for (int i = 0; i < t.m_exiters.Count; ++i)
	    {
		this.m_exiters.Add (t.m_exiters [i]);
	    }
	    
	    this.m_watchers = new List<VELDETOUser> ();
	    for (int i = 0; i < t.m_watchers.Count; ++i)
	    {
		this.m_watchers.Add (t.m_watchers [i]);
	    }
	    this.m_bet = t.m_bet;
	    this.m_chipPrice = t.m_chipPrice;
	    this.m_chipCount = t.m_chipCount;
	    this.m_fee = t.m_fee;
		this.m_private = t.m_private;
		this.m_observe = t.m_observe;
		this.m_turnTime = t.m_turnTime;
	    this.m_gameTime = t.m_gameTime;
	    this.m_expandCustom = string.Copy (t.m_expandCustom);
	    
	    this.m_customs2 = new string[t.m_customs2.Length];
	    t.m_customs2.CopyTo (this.m_customs2, 0);
	    
	    this.m_expandCustoms2 = new string[t.m_expandCustoms2.Length];
	    t.m_expandCustoms2.CopyTo (this.m_expandCustoms2, 0);
	    
	    this.m_password = string.Copy (t.m_password);
	    
	    if (t.m_data != null)
	    {
		this.m_data = t.m_data.clone ();
	    }
	    if (t.m_gameNode != null)
	    {
		this.m_gameNode = t.m_gameNode.clone ();
	    }
	    this.m_status = t.m_status;
	    
	    _m_convention = new VELDETOConvention (this);
	}
	
	public void clean ()
	{
	    this.m_id = 0;
	    this.m_path = "";
	    this.m_handle = "";
	    this.m_room = 0;
	    this.m_wantToWatch = false;
	    this.m_wantToPlayOnPlace = -1;
	    this.m_placeFree = 0;
	    this.m_placeOccupied = 0;
	    this.m_places.Clear ();
	    this.m_waiters.Clear ();
	    this.m_players.Clear ();
	    this.m_exiters.Clear ();
	    this.m_watchers.Clear ();
	    this.m_bet = 0;
	    this.m_chipPrice = 0;
	    this.m_chipCount = 0;
	    this.m_fee = 0;
		this.m_private = false;
		this.m_observe = true;
		this.m_turnTime = 0;
		this.m_gameTime = 0;
	    this.m_expandCustom = "";
	    this.m_customs2 = null;
	    this.m_expandCustoms2 = null;
	    this.m_password = "";
	    this.m_data = null;
	    this.m_gameNode = null;
	    this.m_status = "";
	    this.m_convention.clean ();
	}

	//
	// getter / setter (xml&private)
	//
	protected override void onIndexChange()
	{
	    this.updatePath();
	}

	public string m_path
	{
	    set
	    {
		string[] str = value.Split('/');
		if (str.Length != 4) return;
		_m_handle = str[1];
		_m_room = LGCommon.stringToInt(str[2]);
		m_id = LGCommon.stringToInt(str[3]);
		_m_path = value;
	    }
	    get
	    {
		return _m_path;
	    }
	}
	public string m_handle
	{
	    set
	    {
		_m_handle = value;
		updatePath();
	    }
	    get
	    {
		return _m_handle;
	    }
	}
	public int m_room
	{
	    set
	    {
		_m_room = value;
		updatePath();
	    }
	    get
	    {
		return _m_room;
	    }
	}
	private void updatePath ()
	{
	    _m_path = "/" + m_handle + "/" + m_room.ToString () + "/" + m_id.ToString ();
	}
	
	protected VELDETOConvention _m_convention;
	public VELDETOConvention m_convention
	{
	    get {
		return _m_convention;
	    }
	}
	//
	// methods
	//
	public void updateTableModelByStringData(string desc, string status = "")
	{
		m_status = status;
		string[] item = desc.Split(';');

		this.m_waiters.Clear ();
		if(item[0].Length > 0)
		{
			string[] waiters = item[0].Split (',');
			foreach (string uid in waiters) {
				waiterAdd (LGCommon.stringToInt(uid));
			}
		}
		
		int nplaces = LGCommon.stringToInt (item[1]);
		if (m_places.Count == 0)
		{
			for (int i = 0; i < nplaces; ++i) {
				m_places.Add (new VELDETOPlace (i + 1));
			}
		}

		int placeOccupied = LGCommon.stringToInt (item[2]);
		this.m_players.Clear ();
		if(item[3].Length > 0)
		{
			string[] players = item[3].Split (',');
			foreach (string uid in players) {
				playerAdd (LGCommon.stringToInt(uid));
			}
		}

		this.m_exiters.Clear ();
		if (item[4].Length > 0)
		{
			string[] exiters = item[4].Split (',');
			foreach (string uid in exiters) {
				exiterAdd (LGCommon.stringToInt (uid));
			}
		}
		 
		this.m_watchers.Clear ();
		if(item[5].Length > 0)
		{
			string[] watchers = item[5].Split (',');
			foreach (string uid in watchers) {
				watcherAdd (LGCommon.stringToInt (uid));
			}
		}

		this.m_placeFree = this.m_places.Count - placeOccupied - this.m_exiters.Count;
		if (this.m_placeFree < 0) this.m_placeFree = 0;
		this.m_placeOccupied = this.m_places.Count - this.m_placeFree;

		this.m_bet = LGCommon.stringToInt (item[6]);
		this.m_chipPrice = LGCommon.stringToInt (item[7]);
		this.m_chipCount = LGCommon.stringToInt (item[8]);
		this.m_private = LGCommon.stringToBool (item[9]);
		this.m_observe = LGCommon.stringToBool (item[10]);
		this.m_turnTime = LGCommon.stringToInt (item[11]);
		this.m_gameTime = LGCommon.stringToInt (item[12]);
		
		if(item[13].Length > 0)
		{
			string[] player_rating = item[13].Split (',');
			for (int i = 0; i < player_rating.Length; ++i)
			{
				VELDETOUser p = player (i);
				if (p == null) continue;
				p.m_online = true;
				p.m_rating = (int)LGCommon.stringToDouble (player_rating[i]);
			}
		}
		
		int gameId = this.gameId ();
		if(item[15].Length > 0)
		{
			string[] player_rate_game = item[15].Split (',');
			for (int i = 0; i < player_rate_game.Length; ++i)
			{
				VELDETOUser p = player (i);
				if (p == null) continue;
				p.m_online = true;
				p.stat (gameId).m_rate = LGCommon.stringToDouble (player_rate_game[i]);
			}
		}
		if (item.Length > 16) {
			if (item [16].Length > 0) {
				this.m_expandCustom = this.m_convention.expandCustomFieldTableList (item [16]);
			}
		} else {
			this.m_expandCustom = this.m_convention.expandCustomFieldTableList ("");
		}
	}

	//
	// methods
	//
	public void updateTableModelByStringData2(string desc2, string status = "", string users = "")
	{
		m_status = status;
		
		string[] playersStatus = users.Split (new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		Dictionary<int, int> dic = new Dictionary<int, int>();
		foreach (string ch in playersStatus) {
			string[] it = ch.Split (',');
			string id = it[0].Split (':')[0];
			string status2 = it[1];

			dic.Add (LGCommon.stringToInt(id), LGCommon.stringToInt(status2));
		}
		 
		string[] item = desc2.Split(';');

		m_waiters.Clear ();
		if(item[0].Length > 0)
		{
			string[] waiters = item[0].Split (',');
			foreach (string uid in waiters) {
				waiterAdd (LGCommon.stringToInt(uid));
			}
		}
		
		int nplaces = LGCommon.stringToInt (item[1]);
		if (m_places.Count == 0)
		{
			for (int i = 0; i < nplaces; ++i) {
				m_places.Add (new VELDETOPlace (i + 1));
			}
		}

		int placeOccupied = LGCommon.stringToInt (item[2]);

		m_players.Clear ();

		foreach (VELDETOPlace pl in this.m_places)
		{
			pl.m_user = null;
		}

		if(item[3].Length > 0)
		{
			string[] players = item [3].Split (':');
			foreach (string pv in players) {
				string[] pv1 = pv.Split('=');
				if (pv1.Length == 2)
				{   
					if (pv1 [0] == "") {
						var p = LGCommon.stringToInt (pv1 [1]);
						// lobby only
						playerAdd (p);
					} else {
						string[] places = pv1 [0].Split (',');
						var p = LGCommon.stringToInt (pv1 [1]);
						foreach (string pid in places) {
							var placeId = LGCommon.stringToInt (pid);
							if (placeId > 0) {
								playerAdd (p, placeId);
							}
						}
					}
				} else {

					var p = LGCommon.stringToInt (pv1 [0]);
					playerAdd (p);
				}
			}
		}

		this.m_exiters.Clear ();
		if (item[4].Length > 0)
		{
			string[] exiters = item [4].Split (',');
			foreach (string uid in exiters) {
				exiterAdd (LGCommon.stringToInt (uid));
			}
		}
		 
		this.m_watchers.Clear ();
		if(item[5].Length > 0)
		{
			string[] watchers = item [5].Split (',');
			foreach (string uid in watchers) {
				watcherAdd (LGCommon.stringToInt (uid));
			}
		}

		this.m_placeFree = this.m_places.Count - placeOccupied - this.m_exiters.Count;
		if (this.m_placeFree < 0) this.m_placeFree = 0;
		this.m_placeOccupied = this.m_places.Count - this.m_placeFree;

		this.m_bet = LGCommon.stringToInt (item[6]);
		this.m_chipPrice = LGCommon.stringToInt (item[7]);
		this.m_chipCount = LGCommon.stringToInt (item[8]);
		this.m_private = LGCommon.stringToBool (item[9]);
		this.m_observe = LGCommon.stringToBool (item[10]);
		this.m_turnTime = LGCommon.stringToInt (item[11]);
		this.m_gameTime = LGCommon.stringToInt (item[12]);
		
		if(item[13].Length > 0)
		{
			string[] player_rating = item[13].Split (',');
			for (int i = 0; i < player_rating.Length; ++i)
			{
				VELDETOUser p = player (i);
				if (p != null) {
					p.m_online = true;
					p.m_rating = (int)LGCommon.stringToDouble (player_rating [i]);
					if (dic.ContainsKey (p.m_id)) {
						p.m_status = dic [p.m_id];
					}
				}

			}
		}
		
		int gameId = this.gameId ();
		if(item[15].Length > 0)
		{
			string[] player_rate_game = item[15].Split (',');
			for (int i = 0; i < player_rate_game.Length; ++i)
			{
				VELDETOUser p = player (i);
				if (p != null) {
					p.m_online = true;
					p.stat (gameId).m_rate = LGCommon.stringToDouble (player_rate_game [i]);
				}
			}
		}
		if (item.Length > 16) {
			if (item [16].Length > 0) {
				this.m_expandCustom = this.m_convention.expandCustomFieldTableList (item [16]);
				this.m_expandCustoms2 = this.m_convention.expandCustomFieldBigTable (item [16]);
				this.m_customs2 = item[16].Split( ',' );

			} else {
				this.m_expandCustom = this.m_convention.expandCustomFieldTableList ("");
				this.m_expandCustoms2 = this.m_convention.expandCustomFieldBigTable ("");
			}
		} else {
			this.m_expandCustom = this.m_convention.expandCustomFieldTableList ("");
			this.m_expandCustoms2 = this.m_convention.expandCustomFieldBigTable ("");
		}
	}

	//
	// update model with specific data from MessageBoard app
	//
	public void updateTableModelByXmlData (LGData info)
	{
	    int places = info.attrInt ("places");
	    if (places == 0) places = 1;
	    if (m_places.Count == 0)
	    {
		for (int i = 0; i < places; ++i) {
		    m_places.Add (new VELDETOPlace (i + 1));
		}
	    }
	    
	    int players = info.attrInt ("players");
	    this.m_bet = info.attrInt ("bet");
	    this.m_chipPrice = info.attrInt ("chpr");
	    this.m_chipCount = info.attrInt ("chcn");
	    this.m_fee = info.attrInt ("fee");
		this.m_private = info.attrBool ("private");
		this.m_observe = info.attrBool ("observe");
		this.m_turnTime = info.attrInt ("ttm");
		this.m_gameTime = info.attrInt ("rtm");
		
	    if (info.isAttr ("custom2"))
	    {
			this.m_expandCustom = this.m_convention.expandCustomFieldTableList (info.attr ("custom2"));
			this.m_expandCustoms2 = this.m_convention.expandCustomFieldBigTable (info.attr ("custom2"));
			this.m_customs2 = info.attr ("custom2").Split( ',' );
	    }
	    else
	    {
			this.m_expandCustom = this.m_convention.expandCustomFieldTableList (info.attr ("custom"));
			this.m_expandCustoms2 = this.m_convention.expandCustomFieldBigTable (info.attr ("custom"));
	    }
	    
	    if (info.isAttr ("info")) {
			this.m_convention.fromString (info.attr ("info"));
	    }
	    
	    LGData users = info.node ("users");
	    m_players.Clear ();
	    foreach (VELDETOPlace p in m_places)
	    {
		p.m_user = null;
	    }
	    if (users != null)
	    {
		
		int n = users.nodeCount();
		for(int i = 0; i < n ; ++i)
		{
		    LGData user = users.node(i);
		    int uid = user.attrInt("id");
		    if (!user.isNode ("place") || user.isNode ("timer")) {
			string[] splits = user.attrStr ("places").Split (',');
			foreach (string p in splits) {
			    playerAdd (uid, LGCommon.stringToInt (p));
			}
		    } else {
			int n1 = user.nodeCount();
			for(int k = 0; k < n1 ; ++k) {;
			    LGData place = user.node (k);
			    int pid = place.attrInt ("id");
			    playerAdd (uid, pid);
			}
		    }
		}
	    }
	    foreach (VELDETOPlace p in m_places)
	    {
		p.m_userData = null;
	    }
	    
	    LGData watchers = info.node("watchers");
	    this.m_watchers.Clear();
	    if(watchers != null)
	    {
		int n = watchers.nodeCount();
		for(int i = 0; i < n ; ++i)
		{
		    int uid = watchers.node (i).attrInt ("id");
			watcherAdd (uid);
		}
	    }
	    
	    m_gameNode = info.node ("game");
	    if (m_gameNode != null) {
		LGData exiters = m_gameNode.node ("exit");
		m_exiters.Clear ();
		if (exiters != null) {
		    int n = exiters.nodeCount();
		    for (int i = 0; i < n; ++i) {
			exiterAdd (exiters.node (i).attrInt ("id"));
		    }
		}
	    }
	    
	    this.m_placeFree = this.m_places.Count - players - this.m_exiters.Count;
	    if (this.m_placeFree < 0) this.m_placeFree = 0;
	    this.m_placeOccupied = this.m_places.Count - this.m_placeFree;
	    
	    m_data = info.node ("data");
	}
	
	//
	// update user model with specific data from MessageBoard app
	//
	// args:
	//   user: 'user' xml node
	//   time: boolean value if time data should be update to the model
	//
	public void updateUserDataByXmlDataWithTimeUpdate (LGData user, bool time)
	{
	    int uid = user.attrInt("id");
	    
	    VELDETOUser p = playerById (uid);
	    if (p != null)
	    {
		p.setRating (user.attrInt("rating_total"));
		p.stat(gameId ()).m_rate = user.attrDouble("rating_game");
	    }
	    
		List<VELDETOPlace> places = placesForPlayerWithId (uid);
		if (!user.isNode ("place") || user.isNode ("timer")) {

			if (time) {
				LGData timer = user.node ("timer");
				
				int turnTimeRemain = timer.attrInt ("turntime");
				int gameTimeRemain = timer.attrInt ("roundtime");
				
				foreach (VELDETOPlace place in places) {
					place.setUpCurrentTurnTimerAndGameTimer (turnTimeRemain, gameTimeRemain);
				}
			}

			// places attr
			if (user.isAttr ("places")) {
				string[] splits = new string[places.Count];
				foreach (VELDETOPlace place in places) {
					splits [places.IndexOf (place)] = place.m_id.ToString ();
				}
				string str = String.Join (",", splits);
				user.attrSet ("places", str);
			}
		} else {
			if (time) {
				int n1 = user.nodeCount ();
				for (int k = 0; k < n1; ++k) {
					;
					LGData place2 = user.node (k);
					int pid = place2.attrInt ("id");
					VELDETOPlace place3 = placeById (pid);

					LGData timer = place2.node ("timer");

					int turnTimeRemain = timer.attrInt ("turntime");
					int gameTimeRemain = timer.attrInt ("roundtime");
					place3.setUpCurrentTurnTimerAndGameTimer (turnTimeRemain, gameTimeRemain);
				}
			}
		}

	    foreach (VELDETOPlace place in places) {
			place.m_userData = user;
	    }
	}
	
	//
	// update users model with specific data from MessageBoard app
	//
	// args:
	//   user: 'user' xml node
	//   time: boolean value if time data should be update to the model
	//
	public void updateUsersDataByXmlDataWithTimeUpdate (LGData users, bool time)
	{
	    int n = users.nodeCount ();
	    
	    for (int i = 0; i < n; ++i) {
		updateUserDataByXmlDataWithTimeUpdate (users.node (i), time);
	    }
	}
	
	//
	// toXml
	//
	public LGData toXml ()
	{
	    LGData users = new LGData ("users");
	    
	    List <int> d = new List<int> ();
	    foreach (VELDETOPlace place in m_places) {
		LGData data = place.m_userData;
		if (data != null) {
		    int uid = data.attrInt ("id");
		    
		    if (d.IndexOf (uid) < 0) {
			d.Add (uid);
			users.nodeAdd (data);
		    }
		}
	    }
	    
	    return users;
	}
	
	//
	// toXmlFul
	//
	public LGData toXmlFull ()
	{
	    LGData data = new LGData ("data");
	    data.nodeAdd (toXml ());
	    data.nodeAdd (m_gameNode);
	    
	    return data;
	}
	
	//
	// load data xml to places model
	//
	public void updatePlacesDataByXmlDataWithTimeUpdate (LGData places, bool time)
	{
	    if (places == null) return;
	    
	    int n = places.nodeCount ();
	    for (int i = 0; i < n; ++i) {
		updatePlaceDataByXmlDataWithTimeUpdate (places.node (i), time);
	    }
	}
	
	//
	// load data xml to a specific place model
	//
	public void updatePlaceDataByXmlDataWithTimeUpdate (LGData place, bool time)
	{
	    int uid = place.attrInt ("user_id");
	    int pid = place.attrInt ("id");
	    
	    VELDETOPlace veldetoPlace = placeById (pid);
	    
	    LGData timer = place.node ("timer");
	    
	    int turnTimeRemain = timer.attrInt ("turntime");
	    int gameTimeRemain = timer.attrInt ("roundtime");
	    veldetoPlace.setUpCurrentTurnTimerAndGameTimer (turnTimeRemain, gameTimeRemain);
	    
	    veldetoPlace.m_placeData = place;
	}

	//
	// produce places xml
	//
	public LGData toPlacesXML ()
	{
	    LGData data = new LGData ("places");
	    
	    List <int> d = new List<int> ();
	    foreach (VELDETOPlace place in m_places) {
		data.nodeAdd (place.m_placeData);
	    }
	    
	    return data;
	}
	
	//
	// produce places xml full
	//
	public LGData toPlacesXmlFull ()
	{
	    LGData data = new LGData ("data");
	    data.nodeAdd (toPlacesXML ());
	    data.nodeAdd (m_gameNode);
	    
	    return data;
	}
	
	//
	// client api implementation
	//
	
	// get only one user by id
	//
	public VELDETOUser user (int uid)
	{
	    VELDETOUser user = null;
	    
	    user = waiterById (uid);
	    if (user != null) return user;
	    
	    user = playerById (uid);
	    if (user != null) return user;
	    
	    user = watcherById (uid);
	    if (user != null) return user;
	    
	    user = exiterById (uid);
	    if (user != null) return user;
	    
	    return null;
	}
	
	// produce a room model linked to the table
	//
	public VELDETORoom room ()
	{
	    return new VELDETORoom () {
		m_handle = m_handle,
		m_id = m_room
	    };
	}
	
	// game id for the current table
	//
	public int gameId ()
	{
	    return SELSALIO.Config.LGConfig.gameId (m_handle);
	}
	
	//
	// api waiters
	//
	
	// get waiter user by index
	//
	public VELDETOUser waiter (int index)
	{
	    if (index >= m_waiters.Count) return null;
	    
	    return m_waiters [index];
	}
	
	// get waiter user by index
	//
	public VELDETOUser waiterById (int uid)
	{
	    foreach (VELDETOUser user in m_waiters) {
		if (user.m_id == uid) return user;
	    }
	    
	    return null;
	}
	
	// add a waiter by uid
	//
	public VELDETOUser waiterAdd (int uid)
	{
	    VELDETOUser user = VELDETOUser.lgUser (uid);
	    m_waiters.Add (user);
	    
	    return user;
	}
	
	// del a waiter by uid
	//
	public VELDETOUser waiterDel (int uid)
	{
	    VELDETOUser del = waiterById (uid);
	    m_waiters.Remove (del);
	    
	    return del;
	}
	
	//
	// api players
	//
	
	// get player user by index
	//
	public VELDETOUser player (int index)
	{
	    if (index >= m_players.Count) return null;
	    
	    return m_players [index];
	}
	
	// get player user index by id
	//
	public VELDETOUser playerById (int uid)
	{
	    foreach (VELDETOUser user in m_players) {
		if (user.m_id == uid) return user;
	    }
	    
	    return null;
	}
	
	// get only the first player with a specific place id
	//
	public VELDETOUser playerByPlaceId (int pid)
	{
	    VELDETOPlace place = placeById (pid);
	    
	    if (place == null) return null;
	    
	    return place.m_user;
	}
	
	// add a player by uid (only a single player without place)
	//
	public VELDETOUser playerAdd (int uid)
	{
	    VELDETOUser player = playerById (uid);
	    if (player != null) return player;
	    
	    player = VELDETOUser.lgUser(uid);
	    m_players.Add (player);
	    
	    return player;
	}
	
	// add a player with uid to a place pid
	//
	public VELDETOUser playerAdd (int uid , int pid)
	{
	    VELDETOPlace place = placeById (pid);
	    
	    if (place == null) return null;
	    
	    if (place.m_user != null) return null;
	    
	    VELDETOUser player = playerById (uid);
	    if (player == null) {
		player = VELDETOUser.lgUser(uid);
		m_players.Add (player);
	    }
	    
	    place.m_user = player;
	    place.m_userData = null;
	    
	    updatePlaceFree ();
	    
	    return player;
	}
	
	// del a player from a place by a given pid
	//
	public VELDETOUser playerDelFromPlaceId (int uid , int pid)
	{
	    VELDETOPlace place = placeById (pid);
	    
	    if (place == null) return null;
	    
	    
	    return playerDelFromPlace (uid, place);
	}
	
	// del a player from a place seated by a given place reference
	//
	public VELDETOUser playerDelFromPlace (int uid , VELDETOPlace place)
	{
	    VELDETOUser player = playerById (uid);
	    if (player == null) return null;

	    if (!m_places.Contains (place)) return null;
	    
	    if (placesForPlayerWithId (uid).Count == 1) {
		m_players.Remove (player);
	    }

	    place.m_user = null;
	    place.m_userData = null;
	    
	    updatePlaceFree ();
	    
	    return player;
	}
	
	// del a player of m_players and places where the player with id uid is
	//
	public VELDETOUser playerDel (int uid)
	{
	    VELDETOUser del = playerById (uid);
	    if (del == null) return null;

	    List<VELDETOPlace> places = placesForPlayerWithId (uid);
	    m_players.Remove (del);
	    foreach(VELDETOPlace place in places){
		place.m_user = null;
		place.m_userData = null;
	    }
	    
	    updatePlaceFree ();
	    
	    return del;
	}
	
	//
	// api places
	//

	// swap two places by a given reference objects
	//
	public bool swapPlace (VELDETOPlace oldPlace, VELDETOPlace newPlace)
	{
	    if (!m_places.Contains (oldPlace))
		return false;
			
	    if (!m_places.Contains (newPlace))
		return false;

	    doSwapPlace (oldPlace, newPlace);
	    
	    return true;
	}

	// swap two places by reference array index
	//
	private void doSwapPlace (VELDETOPlace oldPlace, VELDETOPlace newPlace)
	{
	    int oldId = oldPlace.m_id;
	    int newId = newPlace.m_id;
	    
	    oldPlace.m_id = newId;
	    newPlace.m_id = oldId;

		VELDETOPlace newPlaceT = m_places [newId - 1];
	    m_places [newId - 1] = m_places [oldId - 1];
	    m_places [oldId - 1] = newPlaceT;
	}

	// change order places by a dictionary with
	// key: place id
	// value: new index
	public void changeOrder (Dictionary<int, int> order)
	{
		if (order == null) return;

		for (int i = 0; i < m_places.Count; ++i)
		{
			VELDETOPlace current = place (i);
			int newIndex = order [current.m_id] - 1;
			if (i != newIndex)
			{
				VELDETOPlace temp = m_places [newIndex];
				m_places [newIndex] = m_places [i];
				m_places [i] = temp;
				i = -1;
			}
		}
		for (int i = 0; i < m_places.Count; ++i) {
			place (i).m_id = i + 1;
		}
	}
	
	// return a place by a given array index
	//
	public VELDETOPlace place (int index)
	{
	    if (index >= m_places.Count) return null;
	    
	    return m_places [index];
	}
	
	// return a place by a place id
	//
	public VELDETOPlace placeById (int pid)
	{
		if (pid > m_places.Count)
			return null;
			
		if (pid < 1)
			return null;

		return m_places[pid - 1];
	}
	
	// get a list of places where the player is
	//
	public List<VELDETOPlace> placesForPlayerWithId (int uid)
	{
	    List<VELDETOPlace> places = new List<VELDETOPlace>();
	    foreach (VELDETOPlace place in m_places) {
		if(place.m_user != null && place.m_user.m_id == uid) {
		    places.Add (place);
		}
	    }
	    
	    return places;
	}
	
	// get last place where the player is
	//
	public VELDETOPlace lastPlaceForPlayerWithId (int uid)
	{
	    return placesForPlayerWithId (uid).Last ();
	}
	
	// update the count of free places
	//
	public void updatePlaceFree ()
	{
	    m_placeFree = 0;
	    foreach (VELDETOPlace place in m_places) {
		if (place.m_user == null) m_placeFree++;
	    }
	    
	    m_placeFree -= m_exiters.Count;
	    m_placeOccupied = m_places.Count - m_placeFree;
	}
	
	//
	// api exiters
	//
	
	// get exiter user from index
	//
	public VELDETOUser exiter (int index)
	{
	    if (index >= m_exiters.Count) return null;
	    
	    return m_exiters [index];
	}
	
	// get exiter by uid
	//
	public VELDETOUser exiterById (int uid)
	{
	    foreach (VELDETOUser user in m_exiters) {
		if (user.m_id == uid) return user;
	    }
	    
	    return null;
	}
	
	// add an exiter by uid
	//
	public VELDETOUser exiterAdd (int uid)
	{
	    VELDETOUser user = VELDETOUser.lgUser (uid);
	    m_exiters.Add (user);
	    
	    updatePlaceFree ();
	    
	    return user;
	}
	
	// del an exiter by uid
	//
	public VELDETOUser exiterDel (int uid)
	{
	    VELDETOUser del = exiterById (uid);
	    m_exiters.Remove (del);
	    
	    updatePlaceFree ();
	    
	    return del;
	}
	
	//
	// api watchers
	//
	
	// get watcher user by index
	//
	public VELDETOUser watcher (int index)
	{
	    if (index >= m_watchers.Count) return null;
	    
	    return m_watchers [index];
	}
	
	// get watcher by uid
	//
	public VELDETOUser watcherById (int uid)
	{
	    foreach (VELDETOUser user in m_watchers) {
		if (user.m_id == uid) return user;
	    }
	    
	    return null;
	}
	
	// add a watcher by uid
	//
	public VELDETOUser watcherAdd (int uid)
	{
	    VELDETOUser user = VELDETOUser.lgUser (uid);
	    m_watchers.Add (user);
	    
	    return user;
	}
	
	// del a watcher by uid
	//
	public VELDETOUser watcherDel (int uid)
	{
	    VELDETOUser del = watcherById (uid);
	    m_watchers.Remove (del);
	    
	    return del;
	}
	
	//
	// client api implementation
	//
	//
	// save table if needed
	//
	public void saveTableToFile ()
	{
	    string fileName = "app." + LGApplication.app ().version () + ".handle." + m_handle + ".room." + m_room.ToString ();
	    
	    LGData fileData = LGData.lgData ("data");
	    fileData.nodeAdd ("table");
	    fileData.attrAddInt ("table.places", m_places.Count);
	    fileData.attrAddInt ("table.chcn", m_chipCount);
	    fileData.attrAddInt ("table.chpr", m_chipPrice);
	    fileData.attrAddInt ("table.bet", m_bet);
	    
	    SELSALIO.Common.File.LGFileString file = new SELSALIO.Common.File.LGFileString ();
	    file.contentStringSet (fileData.toString ());
	    file.save (fileName);
	}
	
	//
	// read table if is available
	//
	public void readTableFromFile ()
	{
	    string fileName = "app." + LGApplication.app ().version () + ".handle." + m_handle + ".room." + m_room.ToString ();

	    SELSALIO.Common.File.LGFileString fileData = new SELSALIO.Common.File.LGFileString ();
	    fileData.load (fileName);
	    
	    string cnt = fileData.contentString ();
	    if (cnt == null) return;
	    if (cnt.Length == 0) return;
	    
	    LGData data = new LGData ();
	    bool b = data.fromString (cnt);
	    if (!b) return;
	    
	    int places = data.attrInt ("table.places");
	    if(places > 0)
	    {
		if (m_places.Count != places) {
		    m_places.Clear ();
		    for (int i = 0; i < places; ++i) {
			m_places.Add (new VELDETOPlace (i + 1));
		    }
		}
		m_placeFree = this.m_places.Count;
		m_placeOccupied = 0;
	    }
	    m_chipCount = data.attrInt ("table.chcn");
	    m_chipPrice = data.attrInt ("table.chpr");
	    m_bet = data.attrInt ("table.bet");
	}
    };
}
