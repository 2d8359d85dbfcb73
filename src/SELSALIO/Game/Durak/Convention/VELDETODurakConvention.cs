/*
 * A model of Durak game settings built on VELDETOGameConvention. The constructor fixes places 2 to
 * 6, one time option, defaults and empty filter lists. loadConvention and saveConvention translate
 * the fields to and from LGData attributes, and saveConditions builds search conditions. The
 * convention name decides m_gameType and m_teamplay in loadConvention and in both useDefault
 * overloads. The displayable methods build localized summary rows. Flags are stored as 2 for on
 * and 1 for off, except teamplay, which loadConvention reads as 1 for on.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Durak.Convention
{

public class VELDETODurakConvention : VELDETOGameConvention
{

	/// <summary>
	/// Set from the convention name: 1, 2 or 3. Any value other than 1 is shown as the "pass"
	/// option.
	/// </summary>
	public int m_gameType;
	public bool m_addnearonly;
	public bool m_priority;
	public bool m_quick;

	public int m_rules;
	/// <summary>
	/// 1, 2 or 3, written out as deck sizes 36, 24 and 52 by saveConvention and the display
	/// methods.
	/// </summary>
	public int m_deck;

	public
	VELDETODurakConvention(string name) : base(name)
	{
		// The base lists are cleared and refilled, so this convention offers only these values.
		m_placesList.Clear();
		m_placesList.Add(2);
		m_placesList.Add(3);
		m_placesList.Add(4);
		m_placesList.Add(5);
		m_placesList.Add(6);
		m_timesList = new List<string>(){"1m <i>+20s</i>"};

		m_timeTurnList.Clear();
		m_timeTurnList.Add(20);

		m_timeGameList.Clear();
		m_timeGameList.Add(60);

		m_gameType = 1;
		m_addnearonly = false;
		m_priority = false;
		m_quick = false;

		m_rules = 1;
		m_deck = 1;

		// These keys are the ones useDefault(string) replaces; each starts empty.
		m_filters = new Dictionary<string, List<string>>();
		m_filters.Add("places", new List<string>());
		m_filters.Add("teamplay", new List<string>());
		m_filters.Add("gametype", new List<string>());
		m_filters.Add("deck", new List<string>());
		m_filters.Add("addnearonly", new List<string>());
	}

	public override bool
	loadConvention(LGData d)
	{
		// Fails before touching any field if the base load fails.
		if(!base.loadConvention(d)) return false;

		// Teamplay counts as on at 1, while the other flags need 2.
		m_teamplay = d.attrInt("teamplay") == 1;
		m_addnearonly = d.attrInt("addnearonly") == 2;
		m_priority = d.attrInt("priority") == 2;
		m_quick = d.attrInt("quick") == 2;
		m_gameType = d.attrInt("gametype");
		m_rules = d.attrInt("rules");
		m_deck = d.attrInt("deck");

		// The name overrides the gametype and teamplay just read from the data.
		if(m_name.Equals("durak2_podkidnoy") || m_name.Equals("durak2_offline"))
		{
			m_gameType = 1;
			m_teamplay = false;
		}
		else if(m_name.Equals("durak2_perevodnoy") || m_name.Equals("durak2_perevodnoy_offline"))
		{
			m_gameType = 2;
			m_teamplay = false;
		}
		else if(m_name.Equals("durak2_dozavala") || m_name.Equals("durak2_dozavala_offline"))
		{
			m_gameType = 3;
			m_teamplay = false;
		}
		else if(m_name.Equals("durak2_teams") || m_name.Equals("durak2_teams_offline"))
		{
			m_gameType = 1;
			m_teamplay = true;
		}
		else if(m_name.Equals("durak2_teams_p") || m_name.Equals("durak2_teams_p_offline"))
		{
			m_gameType = 2;
			m_teamplay = true;
		}
		else
		{
			// An unknown name rejects the load, but the fields assigned above keep their new
			// values.
			return false;
		}

		return true;
	}

	public override LGData
	saveConvention(bool filter = false)
	{
		LGData	d = base.saveConvention(filter);
		if(d == null) return null;

		// Written with fixed values whatever the model holds.
		d.attrAddInt("insurance", 0);
		d.attrAddInt("team_size", 1);
		d.attrAddStr("teams", "");
		d.attrAddInt("teamplay", m_teamplay ? 1 : 0);
		d.attrAddInt("addnearonly", m_addnearonly ? 2 : 1);
		d.attrAddInt("priority", m_priority ? 2 : 1);
		d.attrAddInt("quick", m_quick ? 2 : 1);
		d.attrAddInt("gametype", m_gameType);
		d.attrAddInt("rules", m_rules);
		d.attrAddInt("deck", m_deck);
		// Summarizes the deck size plus one flag suffix. For example, deck 2 with priority on and
		// neighbours off gives "24,p"; both flags on give "36,c" when the deck is 1.
		string	s = m_deck == 3 ? "52" : m_deck == 2 ? "24" : "36";
		if(m_priority && m_addnearonly) s += ",c";
		else if(m_priority) s += ",p";
		else if(m_addnearonly) s += ",n";
		d.attrAddStr("custom", s);
		return d;
	}

	public override void
	useDefault()
	{
		base.useDefault();

		// A name matching none of these leaves m_gameType and m_teamplay as base.useDefault set
		// them.
		if(m_name.Equals("durak2_podkidnoy") || m_name.Equals("durak2_offline"))
		{
			m_gameType = 1;
			m_teamplay = false;
		}
		else if(m_name.Equals("durak2_perevodnoy") || m_name.Equals("durak2_perevodnoy_offline"))
		{
			m_gameType = 2;
			m_teamplay = false;
		}
		else if(m_name.Equals("durak2_dozavala") || m_name.Equals("durak2_dozavala_offline"))
		{
			m_gameType = 3;
			m_teamplay = false;
		}
		else if(m_name.Equals("durak2_teams") || m_name.Equals("durak2_teams_offline"))
		{
			m_gameType = 1;
			m_teamplay = true;
		}
		else if(m_name.Equals("durak2_teams_p") || m_name.Equals("durak2_teams_p_offline"))
		{
			m_gameType = 2;
			m_teamplay = true;
		}

		m_rules = 1;
		m_deck = 1;
		m_addnearonly = false;
		m_priority = false;
		m_quick = false;
	}

	/// <summary>
	/// Sets each field together with its matching one-item filter list. The key is tested
	/// separately for places and for deck, so "deck52" yields 4 places and deck 3, and "p2" yields
	/// 2 places and deck 1.
	/// </summary>
	public override void
	useDefault(string key)
	{
		List<string>	il = new List<string>();

		if(key == "p2")
		{
			m_placeCount = 2;
			il.Add("2");
		}
		else
		{
			m_placeCount = 4;
			il.Add("4");
		}
		m_filters["places"] = il;

		m_addnearonly = false;
		il = new List<string>();
		il.Add("1");
		m_filters["addnearonly"] = il;

		il = new List<string>();
		if(key == "deck52")
		{
			m_deck = 3;
			il.Add("3");
		}
		else if(key == "deck24")
		{
			m_deck = 2;
			il.Add("2");
		}
		else
		{
			m_deck = 1;
			il.Add("1");
		}
		m_filters["deck"] = il;

		// Non-team names filter teamplay as "0,2", team names as "1", the same strings
		// saveConditions writes. An unknown name leaves the gametype and teamplay filters
		// unchanged.
		if(m_name.Equals("durak2_podkidnoy") || m_name.Equals("durak2_offline"))
		{
			m_gameType = 1;
			il = new List<string>();
			il.Add(m_gameType.ToString());
			m_filters["gametype"] = il;
			m_teamplay = false;
			il = new List<string>();
			il.Add("0,2");
			m_filters["teamplay"] = il;
		}
		else if(m_name.Equals("durak2_perevodnoy") || m_name.Equals("durak2_perevodnoy_offline"))
		{
			m_gameType = 2;
			il = new List<string>();
			il.Add(m_gameType.ToString());
			m_filters["gametype"] = il;
			m_teamplay = false;
			il = new List<string>();
			il.Add("0,2");
			m_filters["teamplay"] = il;
		}
		else if(m_name.Equals("durak2_dozavala") || m_name.Equals("durak2_dozavala_offline"))
		{
			m_gameType = 3;
			il = new List<string>();
			il.Add(m_gameType.ToString());
			m_filters["gametype"] = il;
			m_teamplay = false;
			il = new List<string>();
			il.Add("0,2");
			m_filters["teamplay"] = il;
		}
		else if(m_name.Equals("durak2_teams") || m_name.Equals("durak2_teams_offline"))
		{
			m_gameType = 1;
			il = new List<string>();
			il.Add(m_gameType.ToString());
			m_filters["gametype"] = il;
			m_teamplay = true;
			il = new List<string>();
			il.Add("1");
			m_filters["teamplay"] = il;
		}
		else if(m_name.Equals("durak2_teams_p") || m_name.Equals("durak2_teams_p_offline"))
		{
			m_gameType = 2;
			il = new List<string>();
			il.Add(m_gameType.ToString());
			m_filters["gametype"] = il;
			m_teamplay = true;
			il = new List<string>();
			il.Add("1");
			m_filters["teamplay"] = il;
		}
	}

	public override LGData
	saveConditions()
	{
		// A global filter, when set, is returned as-is instead of conditions built from this
		// model.
		if(VELDETOGameConvention.g_currentFilter != null) return VELDETOGameConvention.g_currentFilter;

		LGData	d = new LGData("conditions");

		d.attrAddInt("bets", m_bet);
		// Game and turn seconds joined by "+", for example 60 and 20 give "60+20".
		d.attrAddStr("times", m_timeGame +"+"+ m_timeTurn);
		d.attrAddStr("teamplay", m_teamplay ? "1" : "0,2");
		d.attrAddInt("addnearonly", m_addnearonly ? 2 : 1);
		d.attrAddInt("gametype", m_gameType);
		d.attrAddInt("deck", m_deck);
		return d;
	}

	public override Dictionary<string, string>
	displayableFields()
	{
		Dictionary<string, string>	ss = new Dictionary<string, string>();
		// Keys are localized labels, so they must differ; Dictionary.Add throws on a repeated key.
		// The throw-in, first-beat and no-pass-on-first-turn rows always show fixed values.
		ss.Add(localizable("durak.durak_full_info_quick", "qq"), m_quick ? localizable("durak.durak_info_yes", "qq") : localizable("durak.durak_info_no", "qq"));
		ss.Add(localizable("durak.durak_full_info_deck", "qq"), m_deck == 2 ? "24" : m_deck == 3 ? "52" : "36");
		ss.Add(localizable("durak.durak_full_info_throwin", "qq"), localizable("durak.durak_info_yes", "qq"));
		ss.Add(localizable("durak.durak_full_info_pass", "qq"), m_gameType == 1 ? localizable("durak.durak_info_no", "qq") : localizable("durak.durak_info_yes", "qq"));
		ss.Add(localizable("durak.durak_full_info_team", "qq"), m_teamplay ? localizable("durak.durak_info_yes", "qq") : localizable("durak.durak_info_no", "qq"));
		ss.Add(localizable("durak.durak_full_info_first_beat", "qq"), localizable("durak.durak_full_info_first_beat_card", "qq"));
		ss.Add(localizable("durak.durak_full_info_no_pass_on_first_turn", "qq"), localizable("durak.durak_info_no", "qq"));
		ss.Add(localizable("durak.durak_full_info_priority", "qq"), m_priority ? localizable("durak.durak_info_yes", "qq") : localizable("durak.durak_info_no", "qq"));
		ss.Add(localizable("durak.durak_full_info_neighbours", "qq"), m_addnearonly ? localizable("durak.durak_info_yes", "qq") : localizable("durak.durak_info_no", "qq"));
		return ss;
	}

	public override List<string>
	displayableFields2()
	{
		List<string>	ss = new List<string>();

		// Integer division: a bet of 250 is formatted as 2.
		ss.Add(localizable("durak.durak_infotable_bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
		// Seconds shown as mm:ss, for example a game time of 90 and a turn time of 20 give "01:30
		// / 00:20".
		ss.Add(localizable("durak.durak_infotable_time", "qq") + (m_timeGame/60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn/60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
		ss.Add(localizable("durak.durak_infotable_" + (m_deck == 2 ? "24" : m_deck == 3 ? "52" : "36"), "qq"));
		ss.Add(localizable("durak.durak_infotable_first_beat", "qq"));

		// These optional rows appear only when their flag is set, and call localizable without the
		// "qq" argument used above.
		if(m_gameType != 1) ss.Add(localizable("durak.durak_infotable_pass"));
		if(m_teamplay) ss.Add(localizable("durak.durak_infotable_team"));
		if(m_priority) ss.Add(localizable("durak.durak_infotable_priority"));
		if(m_addnearonly) ss.Add(localizable("durak.durak_infotable_neighbours"));

		return ss;
	}
}

} // Durak
