/*
 * Turns a game table's rule settings into localized text for display: a label-to-value map for a
 * full info view, a short cell for a table list, and a few lines for a big table view. The
 * settings live in m_data as raw name/value strings. They are loaded from an LGData element's
 * attributes, through the LGData constructor or the m_xml setter, or parsed from a colon-separated
 * name=value string by fromString; clean empties them. toDictionary needs m_table and returns null
 * without it; otherwise it writes a membership status row and then passes the map to at most one
 * per-game filter, chosen by m_table.m_handle. The filters mix table fields such as bet, seat
 * count and times with settings read through dataExist, dataBool, dataInt and dataStr, while the
 * two expandCustomField methods parse a comma-separated custom string by the same handle and
 * dereference m_table, so it must be set before they run.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// Keeps one table's settings and builds every piece of display text from them; none of its
    /// methods reassign m_table, and only the constructors, clean, the m_xml setter and fromString
    /// change m_data.
    /// </summary>
    public class VELDETOConvention: VELDETOObject
	{
		/// <summary>
		/// Table whose m_handle selects the game branch and whose m_bet, m_places, m_turnTime,
		/// m_gameTime, m_chipPrice and m_expandCustom feed fixed rows. toDictionary checks it for
		/// null; the two expandCustomField methods read m_handle without a check.
		/// </summary>
		public VELDETOTable m_table;
		/// <summary>
		/// Backing field for m_xml; the constructors write it directly, while the property setter
		/// also rebuilds m_data from it.
		/// </summary>
		LGData _m_xml;
		/// <summary>
		/// Setting name to raw string value, for example deck to 2. An empty map is what isCleaned
		/// reports as cleaned, so loading an element with no attributes also counts as cleaned.
		/// </summary>
		Dictionary< string, string > m_data;

		/// <summary>
		/// Starts with no table and no settings; toDictionary returns null until m_table is
		/// assigned.
		/// </summary>
		public VELDETOConvention()
		{
			m_table = null;
			_m_xml = null;
			m_data = new Dictionary< string, string >();
		}
		/// <summary>
		/// Binds the table but leaves the settings empty, so the filters show only placeholders and
		/// table fields until m_xml or fromString fills m_data.
		/// </summary>
		public VELDETOConvention( VELDETOTable table )
		{
			m_table = table;
			_m_xml = null;
			m_data = new Dictionary< string, string >();
		}
		/// <summary>
		/// Copies each attribute of the element into m_data, the same result as assigning the
		/// element to m_xml. Dictionary.Add throws if two attributes share a name, and a null
		/// element fails at the first attrCount call.
		/// </summary>
		public VELDETOConvention( LGData convention )
		{
			m_table = null;
			_m_xml = convention;
			m_data = new Dictionary< string, string >();
			// Attributes are read by index; each name is then used to look up its own string
			// value.
			for ( int i = 0; i < convention.attrCount(); i++ )
			{
				m_data.Add( convention.attr( i ), convention.attrStr( convention.attr( i ) ) );	
			}
		}

		/// <summary>
		/// Drops the element and every setting, since assigning null through the m_xml setter
		/// already empties m_data; afterwards isCleaned returns true and the filters fall back to
		/// their placeholders or leave rows out.
		/// </summary>
		public void clean()
		{
			m_xml = null;
			m_data.Clear();
		}

		/// <summary>
		/// True only when m_data holds no entries, which follows clean, the default and table
		/// constructors, a null m_xml, or a fromString call whose pieces all lack an equals sign.
		/// </summary>
		public bool isCleaned()
		{
			return ( m_data.Count == 0 );
		}

		/// <summary>
		/// Reading returns the stored element; writing replaces all settings with the new element's
		/// attributes, so assigning is the way to reload from a fresh element.
		/// </summary>
		public LGData m_xml
		{
			get
			{
				return _m_xml;
			}
			set
			{
				// Clearing first keeps settings of the previous element from surviving, and keeps
				// Add from throwing on a name both elements share.
				m_data.Clear();
				_m_xml = value;
				// A null element leaves m_data empty, which is how clean resets the object.
				if ( _m_xml == null )
					return;
				for ( int i = 0; i < _m_xml.attrCount(); i++ )
				{
					// Same copying as the LGData constructor: a repeated attribute name throws
					// from Add after m_data has already been partly filled.
					m_data.Add( _m_xml.attr( i ), _m_xml.attrStr( _m_xml.attr( i ) ) );
				}
			}
		}

		/// <summary>
		/// Replaces the settings with pairs parsed from a string such as deck=2:teamplay=1, which
		/// yields deck to 2 and teamplay to 1. Pieces are separated by colons, and each name from
		/// its value by the first equals sign.
		/// </summary>
		public void fromString( string convention )
		{
			m_data.Clear();
			string[] consume = convention.Split( ':' );
			foreach ( string c in consume )
			{
				// In a=b=c only b is kept as the value, because just the first two parts are used.
				string[] splits = c.Split( '=' );
				// Pieces without an equals sign are skipped, including the single empty piece from
				// an empty input, so an empty string leaves m_data empty.
				if ( splits.Length >= 2 )
				{
					// A name that appears twice, as in a=1:a=2, makes Dictionary.Add throw, with
					// the pairs before it already stored.
					m_data.Add( splits[ 0 ], splits[ 1 ] );
				}
			}
		}

		/// <summary>
		/// Builds a label-to-value map for the full info view of the current table. Returns null
		/// when m_table is null; otherwise the map holds the status row and, for a recognized
		/// m_handle, the rows written by the matching filter.
		/// </summary>
		public Dictionary< string, string > toDictionary( string handle )
		{
			if ( m_table == null )
			{
				return null;
			}
			Dictionary< string, string > filtered = new Dictionary< string, string >();

			// The status label comes from the part of m_table.m_status before its first colon: 3,
			// 5, 9 and 10 pick the vip, club, gold and platinum keys, and anything else picks the
			// ordinary key and sets isOrdinary.
			string userClubStatusStr = "";
			var isOrdinary = false;
			switch ( m_table.m_status.Split( ':' )[ 0 ] )
            {
				case "3":
					userClubStatusStr = localizable( "user.status.vip" );
					break;
				case "5":
					userClubStatusStr = localizable( "user.status.club" );
					break;
				case "9":
					userClubStatusStr = localizable( "user.status.gold" );
					break;
				case "10":
					userClubStatusStr = localizable( "user.status.platinum" );
					break;
				default:
					userClubStatusStr = localizable( "user.status.ordinary" );
					isOrdinary = true;
					break;
			}
			// Bonus percentages are added unless both the current user's status and the table's
			// status are ordinary; either one being non-ordinary is enough to enter.
			if ( !VELDETOUser.lgMe().isStatusOrdinary() || !isOrdinary )
            {
				// After a semicolon, m_status lists comma-separated status:percent pairs. With
				// m_status 5:x;3:10,5:20 and a current user whose m_status prints as 5, the row
				// reads the club label, a comma, then +20%. Every matching pair is appended, so
				// repeated codes add several percentages.
				if ( m_table.m_status.Split( ';' ).Length > 1 )
				{
					userClubStatusStr += ", ";
					var statuses = m_table.m_status.Split( ';' )[ 1 ].Split( ',' );
					foreach ( string str in statuses )
					{
						if ( VELDETOUser.lgMe().m_status.ToString() == str.Split( ':' )[ 0 ] )
						{
							userClubStatusStr += "+" + str.Split( ':' )[ 1 ] + "%";
						}
					}
				}
			}
			// Added with Add as the first row; the filters that follow write through the indexer,
			// so a filter key equal to this label would overwrite it rather than throw.
			filtered.Add( localizable( "user.status.status" ), userClubStatusStr );

			// Exactly one filter runs for a listed handle, and several handles share a filter,
			// such as the four domino and ten durak variants. An unlisted handle returns a map
			// with only the status row.
			if ( m_table.m_handle == "bkozel2" )
				buraFilter( filtered );
			else if ( m_table.m_handle == "bura" )
				buraFilter( filtered );

			else if ( m_table.m_handle == "domino" )
				dominoFilter( filtered );
			else if ( m_table.m_handle == "domino_kozel" )
				dominoFilter( filtered );
			else if ( m_table.m_handle == "domino_osel" )
				dominoFilter( filtered );
			else if ( m_table.m_handle == "domino_classical" )
				dominoFilter( filtered );

			else if ( m_table.m_handle == "debertz" )
				debertzFilter( filtered );

			else if ( m_table.m_handle == "devatka" )
				devatkaFilter( filtered );

			else if ( m_table.m_handle == "durak2_teams" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_teams_p" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_podkidnoy" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_perevodnoy" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_dozavala" )
				durakFilter( filtered );

			else if ( m_table.m_handle == "durak2_teams_offline" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_teams_p_offline" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_offline" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_perevodnoy_offline" )
				durakFilter( filtered );
			else if ( m_table.m_handle == "durak2_dozavala_offline" )
				durakFilter( filtered );

			else if ( m_table.m_handle == "joker" )
				jokerFilter( filtered );

			else if ( m_table.m_handle == "nardid" )
				nardidFilter( filtered );

			else if ( m_table.m_handle == "nardik" )
				nardikFilter( filtered );

			else if ( m_table.m_handle == "pokers_texas" )
				pokersFilter( filtered );

			else if ( m_table.m_handle == "preference" )
				prefFilter( filtered );

			else if ( m_table.m_handle == "roulette_europe" )
				rouletteFilter( filtered );

			else if ( m_table.m_handle == "blackjack_sixdeck" )
				blackjackFilter( filtered );

			else if ( m_table.m_handle == "thousand" )
				tysachaFilter( filtered );

			else if ( m_table.m_handle == "shahmati" )
				shahmatiFilter( filtered );

			else if ( m_table.m_handle == "shashki" )
				shashkiFilter( filtered );

			else if ( m_table.m_handle == "poddavki" )
				poddavkiFilter( filtered );

			else if ( m_table.m_handle == "ugolki" )
				ugolkiFilter( filtered );

			else if ( m_table.m_handle == "pool_8" )
				poolFilter( filtered );
			else if ( m_table.m_handle == "pool_9" )
				poolFilter( filtered );

			else if ( m_table.m_handle == "snooker" )
				snookerFilter( filtered );

			else if ( m_table.m_handle == "yahtzee" )
				yahtzeeFilter( filtered );

			// Each row's key is a localized label, so two settings whose labels localize to the
			// same text share one entry.
			return filtered;
		}

		/// <summary>
		/// True when the setting name is present, whatever its value, including an empty one.
		/// </summary>
		protected bool dataExist( string name )
		{
			string temp;
			return ( m_data.TryGetValue( name, out temp ) );
		}

		/// <summary>
		/// Returns whether the setting exists; the out value is false when it does not, and
		/// otherwise whatever LGCommon.stringToBool makes of the raw text. Callers branch on the
		/// return value so that a missing setting keeps its placeholder instead of showing a no.
		/// </summary>
		protected bool dataBool( string name, out bool data )
		{
			data = false;
			string temp;
			if ( !m_data.TryGetValue( name, out temp ) )
			{
				return false;
			}
			data = LGCommon.stringToBool( temp );
			return true;
		}

		/// <summary>
		/// Same contract as dataBool with LGCommon.stringToInt: out is 0 and the result false for a
		/// missing name, so a stored 0 can only be told apart from a missing setting by the return
		/// value.
		/// </summary>
		protected bool dataInt( string name, out int data )
		{
			data = 0;
			string temp;
			if ( !m_data.TryGetValue( name, out temp ) )
			{
				return false;
			}
			data = LGCommon.stringToInt( temp );
			return true;
		}

		/// <summary>
		/// Passes the raw string through; when the name is missing the result is false and the out
		/// value is null.
		/// </summary>
		protected bool dataStr( string name, out string data )
		{
			return m_data.TryGetValue( name, out data );
		}

		/// <summary>
		/// Rows for bura and bkozel2 tables: bet, seat count, turn and game time, max score and
		/// trump visibility. Max score and facedown are written first as placeholders so their rows
		/// exist even when the setting is absent.
		/// </summary>
		void buraFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			// m_bet is divided by 100 before money formatting, and the same scaling is used by
			// every filter that shows a bet.
			convention[ localizable( "bura.bura_full_info_bet", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "bura.bura_full_info_places", "" ) ] = strPlaces;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "bura.bura_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "bura.bura_full_info_game_time", "" ) ] = gameTime;

			//- max score
			string maxscore = "?";
			// The placeholder is written before the lookup because TryGetValue sets maxscore to
			// null on a miss; the row keeps ? in that case.
			convention[ localizable( "bura.bura_full_info_maxscore", "" ) ] = maxscore;
			if ( m_data.TryGetValue( "maxscore", out maxscore ) )
			{
				// Only the text before the first comma is shown, so a stored 31,0 displays as 31.
				maxscore = m_data[ "maxscore" ].Split( ',' )[ 0 ];
				convention[ localizable( "bura.bura_full_info_maxscore", "" ) ] = maxscore;
			}
			//- facedown
			convention[ localizable( "bura.bura_full_info_facedown", "" ) ] = "";
			int facedown;
			// facedown 1 shows the no label and 2 the yes label; any other number leaves the empty
			// placeholder.
			if ( dataInt( "facedown", out facedown ) )
			{
				if ( facedown == 1 )
				{
					convention[ localizable( "bura.bura_full_info_facedown", "" ) ] = localizable( "bura.bura_info_no", "" );
				}
				else if ( facedown == 2 )
				{
					convention[ localizable( "bura.bura_full_info_facedown", "" ) ] = localizable( "bura.bura_info_yes", "" );
				}
			}
			return;
		}

		/// <summary>
		/// Rows for all four domino handles; unlike most filters it shows no bet, seats or times,
		/// only the draw setting and the score limit.
		/// </summary>
		void dominoFilter( Dictionary< string, string > convention )
		{
			//dobor
			convention[ localizable( "domino.info.full_info_dobor", "" ) ] = "";
			bool dobor;
			if ( dataBool( "dobor", out dobor ) )
			{
				convention[ localizable( "domino.info.full_info_dobor", "" ) ] = dobor ? localizable( "domino.info.table_list_cell_dobor_yes", "" ) : localizable( "domino.info.table_list_cell_dobor_no", "" );
			}

			//max_score
			convention[ localizable( "domino.info.full_info_maxscore", "" ) ] = "";
			int maxscore;
			if ( dataInt( "max_score", out maxscore ) )
			{
				// A positive limit becomes part of its own key, so max_score 101 looks up
				// domino.info.maxscore_101; zero or a negative value uses the maxscore_none key.
				convention[ localizable( "domino.info.full_info_maxscore", "" ) ] = ( maxscore > 0 ) ? localizable( "domino.info.maxscore_" + maxscore.ToString(), "" ) : localizable( "domino.info.maxscore_none", "" );
			}
		}

		/// <summary>
		/// Rows for debertz. Each setting first gets an empty placeholder, then yes or no (or a
		/// trump style) when the setting is present; no table fields are shown.
		/// </summary>
		void debertzFilter( Dictionary< string, string > convention )
		{
			//- greedy
			convention[ localizable( "debertz.info.gredy", "" ) ] = "";
			bool gredy;
			if ( dataBool( "gredy", out gredy ) )
			{
				convention[ localizable( "debertz.info.gredy", "" ) ] = gredy ? localizable( "debertz.info.info_yes" ) : localizable( "debertz.info.info_no" );
			}

			//- multiple hang
			convention[ localizable( "debertz.info.multi_hang", "" ) ] = "";
			bool multi_hang;
			if ( dataBool( "multi_hang", out multi_hang ) )
			{
				convention[ localizable( "debertz.info.multi_hang", "" ) ] = multi_hang ? localizable( "debertz.info.info_yes" ) : localizable( "debertz.info.info_no" );
			}

			//- responsibility
			convention[ localizable( "debertz.info.responsibility", "" ) ] = "";
			bool responsibility;
			if ( dataBool( "responsibility", out responsibility ) )
			{
				convention[ localizable( "debertz.info.responsibility", "" ) ] = responsibility ? localizable( "debertz.info.info_yes" ) : localizable( "debertz.info.info_no" );
			}

			//- replace
			convention[ localizable( "debertz.info.replace", "" ) ] = "";
			bool replace;
			if ( dataBool( "replace", out replace ) )
			{
				convention[ localizable( "debertz.info.replace", "" ) ] = replace ? localizable( "debertz.info.info_yes" ) : localizable( "debertz.info.info_no" );
			}
			//- party limit
			convention[ localizable( "debertz.info.score", "" ) ] = "";
			int score_party;
			if ( dataInt( "score_party", out score_party ) )
			{
				// A zero or negative score_party leaves the row empty, the same as a missing
				// setting.
				if ( score_party > 0 )
				{
					convention[ localizable( "debertz.info.score", "" ) ] = score_party.ToString();
				}
			}
			//- kharkov or moscow trumps
			convention[ localizable( "debertz.info.kharkov", "" ) ] = "";
			bool kharkov;
			if ( dataBool( "kharkov", out kharkov ) )
			{
				// True shows the kharkov_kharkov label and false the kharkov_moscow label.
				convention[ localizable( "debertz.info.kharkov", "" ) ] = kharkov ? localizable( "debertz.info.kharkov_kharkov" ) : localizable( "debertz.info.kharkov_moscow" );
			}
		}

		/// <summary>
		/// Rows for devatka: the shared durak labels for bet, seats and times, then a deck size row
		/// written last.
		/// </summary>
		void devatkaFilter( Dictionary< string, string > convention )
		{
			string deckSize = "";
			int deck;
			// deck 1 means 52 cards and 2 means 40; every other number gives 36, and a missing
			// setting leaves the size empty.
			if ( dataInt( "deck", out deck ) )
			{
				if ( deck == 1 )
				{
					deckSize = "52";
				}
				else if ( deck == 2 )
				{
					deckSize = "40";
				}
				else
				{
					deckSize = "36";
				}
			}

			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "durak.durak_full_info_bet", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "durak.durak_full_info_places", "" ) ] = strPlaces;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "durak.durak_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "durak.durak_full_info_game_time", "" ) ] = gameTime;

			// Written whether or not deck was found, so the deck size row always exists.
			convention[ localizable ("devatka.info.deck_size", "" ) ] = deckSize;
		}

		/// <summary>
		/// Rows for every durak handle, online and offline alike, in a fixed order: table fields,
		/// deck, team play, then passing, priority and neighbour rules. Three rows (throw-in, first
		/// beat, no pass on the first turn) do not depend on any setting.
		/// </summary>
		void durakFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "durak.durak_full_info_bet", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "durak.durak_full_info_places", "" ) ] = strPlaces;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "durak.durak_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "durak.durak_full_info_game_time", "" ) ] = gameTime;

			//- deck
			string deck = "";
			convention[ localizable( "durak.durak_full_info_deck", "" ) ] = deck;
			if ( m_data.TryGetValue( "deck", out deck ) )
			{
				// deck 2 shows 24 and 3 shows 52; any other value, including 1, shows 36. The
				// values are compared as text, so 02 also falls through to 36.
				convention[ localizable( "durak.durak_full_info_deck", "" ) ] = ( deck == "2" ) ? ( "24" ) : ( ( deck == "3" ) ? ( "52" ) : ( "36" ) );
			}

			//- teamplay
			convention[ localizable( "durak.durak_full_info_team", "" ) ] = "";
			string teamPlay;
			if ( m_data.TryGetValue( "teamplay", out teamPlay ) )
			{
				// Only the exact text 1 counts as team play; every other value reads as no.
				convention[ localizable( "durak.durak_full_info_team", "" ) ] = ( teamPlay == "1" ) ? ( localizable( "durak.durak_info_yes" ) ) : ( localizable( "durak.durak_info_no" ) );
			}


			//- throw
			convention[ localizable( "durak.durak_full_info_throwin", "" ) ] = ( localizable( "durak.durak_info_yes" ) );


			//- passing
			convention[ localizable( "durak.durak_full_info_pass", "" ) ] = "";
			string gametype;
			if ( m_data.TryGetValue( "gametype", out gametype ) )
			{
				// gametype 2 or 3 turns passing on; the priority and neighbour rows below turn on
				// only for the exact value 2.
				convention[ localizable( "durak.durak_full_info_pass", "" ) ] = ( gametype == "2" || gametype == "3" ) ? ( localizable( "durak.durak_info_yes" ) ) : ( localizable( "durak.durak_info_no" ) );
			}

			//- priority
			convention[ localizable( "durak.durak_full_info_priority", "" ) ] = "";
			string priority;
			if ( m_data.TryGetValue( "priority", out priority ) )
			{
				convention[ localizable( "durak.durak_full_info_priority", "" ) ] = ( priority == "2" ) ? ( localizable( "durak.durak_info_yes" ) ) : ( localizable( "durak.durak_info_no" ) );
			}

			//- add near only
			convention[ localizable( "durak.durak_full_info_neighbours", "" ) ] = "";
			string addnearonly;
			if ( m_data.TryGetValue( "addnearonly", out addnearonly ) )
			{
				convention[ localizable( "durak.durak_full_info_neighbours", "" ) ] = ( addnearonly == "2" ) ? ( localizable( "durak.durak_info_yes" ) ) : ( localizable( "durak.durak_info_no" ) );
			}

			//- first beat
			convention[ localizable( "durak.durak_full_info_first_beat", "" ) ] = ( localizable( "durak.durak_full_info_first_beat_card" ) );


			//- no pass on the first turn
			convention[ localizable( "durak.durak_full_info_no_pass_on_first_turn", "" ) ] = ( localizable( "durak.durak_info_yes" ) );

		}

		/// <summary>
		/// Rows for joker: the shared durak labels for table fields, then the game type row.
		/// </summary>
		void jokerFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "durak.durak_full_info_bet", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "durak.durak_full_info_places", "" ) ] = strPlaces;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "durak.durak_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "durak.durak_full_info_game_time", "" ) ] = gameTime;

			convention[ localizable( "joker.info.type_game", "" ) ] = "";
			int type_game = 0;
			if ( dataInt( "type_game", out type_game ) )
			{
				// type_game 7 shows the mini label; any other present value shows classic, and a
				// missing setting leaves the row empty.
				if ( type_game == 7 )
				{
					convention[ localizable( "joker.info.type_game", "" ) ] = localizable( "joker.info.mini", "" );
				}
				else
				{
					convention[ localizable( "joker.info.type_game", "" ) ] = localizable( "joker.info.classic", "" );
				}
			}
		}

		/// <summary>
		/// Rows for nardid: table fields, then color, side swap and mars, each yes-like only for
		/// the exact text 1.
		/// </summary>
		void nardidFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "nardi.nardi_full_info_bet", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "nardi.nardi_full_info_places", "" ) ] = strPlaces;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "nardi.nardi_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "nardi.nardi_full_info_game_time", "" ) ] = gameTime;

			//- color
			convention[ localizable( "nardi.nardi_full_info_color", "" ) ] = "";
			string color;
			if ( m_data.TryGetValue( "color", out color ) )
			{
				// 1 means white; any other present value, including 0 or 2, means black.
				convention[ localizable( "nardi.nardi_full_info_color", "" ) ] = ( color == "1" ) ? ( localizable( "nardi.nardi_convention_color_white" ) ) : ( localizable( "nardi.nardi_convention_color_black" ) );
			}

			//- swap sides
			convention[ localizable( "nardi.nardi_full_info_swap", "" ) ] = "";
			string swapsides;
			if ( m_data.TryGetValue( "swapsides", out swapsides ) )
			{
				convention[ localizable( "nardi.nardi_full_info_swap", "" ) ] = ( swapsides == "1" ) ? ( localizable( "nardi.nardi_info_yes" ) ) : ( localizable( "nardi.nardi_info_no" ) );
			}

			//- mars
			convention[ localizable( "nardi.nardid_full_info_mars", "" ) ] = "";
			string mars;
			if ( m_data.TryGetValue( "mars", out mars ) )
			{
				convention[ localizable( "nardi.nardid_full_info_mars", "" ) ] = ( mars == "1" ) ? ( localizable( "nardi.nardi_info_yes" ) ) : ( localizable( "nardi.nardi_info_no" ) );
			}
		}
		/// <summary>
		/// Rows for nardik: the same table, color and swap rows as nardid, then win target, upstake
		/// and type.
		/// </summary>
		void nardikFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "nardi.nardi_full_info_bet", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "nardi.nardi_full_info_places", "" ) ] = strPlaces;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "nardi.nardi_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "nardi.nardi_full_info_game_time", "" ) ] = gameTime;

			//- color
			convention[ localizable( "nardi.nardi_full_info_color", "" ) ] = "";
			string color;
			if ( m_data.TryGetValue( "color", out color ) )
			{
				convention[ localizable( "nardi.nardi_full_info_color", "" ) ] = ( color == "1" ) ? ( localizable( "nardi.nardi_convention_color_white" ) ) : ( localizable( "nardi.nardi_convention_color_black" ) );
			}
			//- swap sides
			convention[ localizable( "nardi.nardi_full_info_swap", "" ) ] = "";
			string swapsides;
			if ( m_data.TryGetValue( "swapsides", out swapsides ) )
			{
				convention[ localizable( "nardi.nardi_full_info_swap", "" ) ] = ( swapsides == "1" ) ? ( localizable( "nardi.nardi_info_yes" ) ) : ( localizable( "nardi.nardi_info_no" ) );
			}

			//- score
			convention[ localizable( "nardi.nardik_full_info_wins", "" ) ] = "";
			int wins;
			// The win target is read from the maxscore setting; zero or below leaves the row
			// empty, as does a missing setting.
			if ( dataInt( "maxscore", out wins ) )
			{
				if ( wins > 0 )
				{
					convention[ localizable( "nardi.nardik_full_info_wins", "" ) ] = wins.ToString();
				}
				else
				{
					convention[ localizable( "nardi.nardik_full_info_wins", "" ) ] = "";
				}
			}

			//- upstake
			convention[ localizable( "nardi.nardik_full_info_dave", "" ) ] = "";
			bool dave;
			if ( dataBool( "upstake", out dave ) )
			{
				if ( dave )
				{
					convention[ localizable( "nardi.nardik_full_info_dave", "" ) ] = localizable( "nardi.nardi_info_yes" );
				}
				else
				{
					convention[ localizable( "nardi.nardik_full_info_dave", "" ) ] = localizable( "nardi.nardi_info_no" );
				}
			}

			convention[ localizable( "nardi.nardi_convention_type", "" ) ] = "";
			int type = 0;
			// type 2 shows the on label; any other present value shows off.
			if ( dataInt( "type", out type ) )
			{
				if ( type == 2 )
				{
					convention[ localizable( "nardi.nardi_convention_type", "" ) ] = localizable( "nardi.nardi_convention_type_on" );
				}
				else
				{
					convention[ localizable( "nardi.nardi_convention_type", "" ) ] = localizable( "nardi.nardi_convention_type_off" );
				}
			}
		}

		/// <summary>
		/// Rows for Texas poker: buy-in from m_bet, seat count, betting type and turn speed; there
		/// is no game time row.
		/// </summary>
		void pokersFilter( Dictionary< string, string > convention )
		{
			//- buy in
			string strBet = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "poker.poker_info_buyin", "" ) ] = strBet;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "poker.poker_info_places", "" ) ] = strPlaces;

			//- game type
			convention[ localizable( "poker.poker_info_type", "" ) ] = "";
			string str_typebet, str_timebet;
			if ( dataStr( "typebet", out str_typebet ) )
			{
				// The raw typebet text becomes part of the key, so typebet 3 looks up
				// poker.poker_info_type_3; a missing typebet leaves the row empty.
				string data = localizable( "poker.poker_info_type_" + str_typebet );
				convention[ localizable( "poker.poker_info_type", "" ) ] = data;
			}

			//- speed
			str_timebet = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "poker.poker_info_time", "" ) ] = str_timebet;
		}

		/// <summary>
		/// Rows for European roulette. Unlike most filters, the game type, hidden bet and speed
		/// rows are added only when their setting is present, so a missing setting leaves no row at
		/// all.
		/// </summary>
		void rouletteFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "roulette.convention.bet_size", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "roulette.convention.places", "" ) ] = strPlaces;

			//- game type
			string str_oneplay, str_hidebet, str_timebet;
			if ( dataStr( "oneplay", out str_oneplay ) )
			{
				// oneplay is appended to the key as text, so oneplay 1 reads
				// roulette.convention.game_type_1.
				string data = localizable( "roulette.convention.game_type_" + str_oneplay );
				convention[ localizable( "roulette.convention.game_type", "" ) ] = data;
			}

			//- hide bets
			if ( dataStr( "hidebet", out str_hidebet ) )
			{
				string data = localizable( "roulette.convention.hidebet_" + str_hidebet );
				convention[ localizable( "roulette.convention.hidebet", "" ) ] = data;
			}

			//- speed
			if ( dataStr( "timebet", out str_timebet ) )
			{
				// timebet 30, 60, 90 and 120 map to game_speed_1 through game_speed_4; any other
				// text leaves the literal 30 as the shown value.
				string data = "30";
				if ( str_timebet == "30" )
				{
					data = localizable( "roulette.convention.game_speed_1" );
				}
				else if ( str_timebet == "60" )
				{
					data = localizable( "roulette.convention.game_speed_2" );
				}
				else if ( str_timebet == "90" )
				{
					data = localizable( "roulette.convention.game_speed_3" );
				}
				else if ( str_timebet == "120" )
				{
					data = localizable( "roulette.convention.game_speed_4" );
				}
				convention[ localizable( "roulette.convention.time_bet", "" ) ] = data;
			}
		}

		/// <summary>
		/// Rows for six-deck blackjack: bet and seats, then hidden bets, bet timer and round timer,
		/// each of the last three added only when its setting is present.
		/// </summary>
		void blackjackFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "blackjack.convention.bet_size", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "blackjack.convention.places", "" ) ] = strPlaces;

			// str_timebet and str_bettime hold the timebet and roundtime settings; both are mapped
			// with the same four speed keys.
			string str_hidebet, str_timebet, str_bettime;
			//- hide bets
			if ( dataStr( "hidebet", out str_hidebet ) )
			{
				string data = localizable( "blackjack.convention.hidebet_" + str_hidebet );
				convention[ localizable( "blackjack.convention.hidebet", "" ) ] = data;
			}

			//- speed bet
			if ( dataStr( "timebet", out str_timebet ) )
			{
				string data = "30";
				if ( str_timebet == "30" )
				{
					data = localizable( "blackjack.convention.game_speed_1" );
				}
				else if ( str_timebet == "60" )
				{
					data = localizable( "blackjack.convention.game_speed_2" );
				}
				else if ( str_timebet == "90" )
				{
					data = localizable( "blackjack.convention.game_speed_3" );
				}
				else if ( str_timebet == "120" )
				{
					data = localizable( "blackjack.convention.game_speed_4" );
				}
				convention[ localizable( "blackjack.convention.time_bet", "" ) ] = data;
			}

			//- speed round
			if ( dataStr( "roundtime", out str_bettime ) )
			{
				// roundtime follows the same mapping as timebet: 60 shows game_speed_2, and an
				// unlisted value shows the literal 30.
				string data = "30";
				if ( str_bettime == "30" )
				{
					data = localizable( "blackjack.convention.game_speed_1" );
				}
				else if ( str_bettime == "60" )
				{
					data = localizable( "blackjack.convention.game_speed_2" );
				}
				else if ( str_bettime == "90" )
				{
					data = localizable( "blackjack.convention.game_speed_3" );
				}
				else if ( str_bettime == "120" )
				{
					data = localizable( "blackjack.convention.game_speed_4" );
				}
				convention[ localizable( "blackjack.convention.time_round", "" ) ] = data;
			}
		}

		/// <summary>
		/// Rows for preference: whist price, maximum loss and pool length, then game type and a run
		/// of rule rows. A typegame of 0 returns early, so game type and every later row are left
		/// out.
		/// </summary>
		void prefFilter( Dictionary< string, string > convention )
		{
			string str = "";

			//- whist price
			if ( m_table.m_chipPrice < 100 )
			{
				// Prices under 100 are divided by 100.0 and shown with two decimals, so 50 becomes
				// 0.50 in a culture using a dot; 100 and above go through moneyFormatted after
				// dividing by 100.
				str = string.Format( "{0:F2}", m_table.m_chipPrice / 100.0 );
			}
			else
			{
				str = LGCommon.moneyFormatted( m_table.m_chipPrice / 100 );
			}
			convention[ localizable( "pref.info.whist_price", "" ) ] = str;

			//- max loss
			str = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "pref.info.max_loss", "" ) ] = str;

			//- pool length
			dataStr( "maxbullet", out str );
			// str is the raw maxbullet text, or null when the setting is missing, and it is stored
			// either way.
			convention[ localizable( "pref.info.dlina_puli", "" ) ] = str;

			//- game type
			str = "";
			// Types 1, 2 and 3 pick the sochi, piter and rostov labels; a missing setting or an
			// unlisted number leaves the row empty.
			if ( dataInt( "typegame", out int type ) )
			{
				if ( type == 0 )
				{
					// Leaving here skips game type and every later pref row, so a typegame of 0
					// shows only whist price, maximum loss and pool length.
					return;
				}
				else if ( type == 1 )
				{
					str = localizable( "pref.info.sochi", "" );
				}
				else if ( type == 2 )
				{
					str = localizable( "pref.info.piter", "" );
				}
				else if ( type == 3 )
				{
					str = localizable( "pref.info.rostov", "" );
				}
			}
			convention[ localizable( "pref.info.game_type", "" ) ] = str;

			//- raspas progress
			str = "";
			// progress 0 shows the no label and 1 to 4 show fixed sequences, for example 2 gives
			// 2,4,6; other numbers leave the row empty.
			if ( dataInt( "progress", out int progress ) )
			{
				if ( progress == 0 )
				{
					str = localizable( "pref.info.raspasy_progress_no", "" );
				}

				else if ( progress == 1 )
				{
					str = "1,2,3";
				}
				else if ( progress == 2 )
				{
					str = "2,4,6";
				}
				else if ( progress == 3 )
				{
					str = "2,4,8";
				}
				else if ( progress == 4 )
				{
					str = "2,2,2";
				}
			}
			convention[ localizable( "pref.info.raspasy_progress", "" ) ] = str;

			//- raspas exit
			str = "";
			// exitpass 1 to 3 give fixed sequences such as 6,7,8 for 3; 0 or any unlisted number
			// leaves the row empty.
			if ( dataInt( "exitpass", out int exitpass ) )
			{
				if ( exitpass == 1 )
				{
					str = "6,6,6";
				}
				else if ( exitpass == 2 )
				{
					str = "6,7,7";
				}
				else if ( exitpass == 3 )
				{
					str = "6,7,8";
				}
			}
			convention[ localizable( "pref.info.raspasy_exit", "" ) ] = str;

			//- whist on ten
			convention[ localizable( "pref.info.whist10", "" ) ] = "";
			// From here on each rule row is an empty placeholder, replaced by a yes or no label
			// only when its boolean setting is present.
			if ( dataBool( "vist10", out bool vist10 ) )
			{
				convention[ localizable( "pref.info.whist10", "" ) ] = vist10 ? ( localizable( "pref.info.whist10_yes" ) ) : ( localizable( "pref.info.whist10_no" ) );
			}

			//- stalingradka
			convention[ localizable( "pref.info.stalingrad", "" ) ] = "";
			if ( dataBool( "stalingrad", out bool stalingrad ) )
			{
				convention[ localizable( "pref.info.stalingrad", "" ) ] = stalingrad ? ( localizable( "pref.info.stalingrad_yes" ) ) : ( localizable( "pref.info.stalingrad_no" ) );
			}

			//- without a 3
			convention[ localizable( "pref.info.exit_without3", "" ) ] = "";
			if ( dataBool( "exitnot3", out bool exitnot3 ) )
			{
				convention[ localizable( "pref.info.exit_without3", "" ) ] = exitnot3 ? ( localizable( "pref.info.exit_without3_yes" ) ) : ( localizable( "pref.info.exit_without3_no" ) );
			}

			//- no whist on raspas exit
			convention[ localizable( "pref.info.no_whist_raspasy_exit", "" ) ] = "";
			if ( dataBool( "novistexitpass", out bool novistexitpass ) )
			{
				convention[ localizable( "pref.info.no_whist_raspasy_exit", "" ) ] = novistexitpass ? ( localizable( "pref.info.no_whist_raspasy_exit_yes" ) ) : ( localizable( "pref.info.no_whist_raspasy_exit_no" ) );
			}

			//- widow bonus
			convention[ localizable( "pref.info.bonus_for_prikup", "" ) ] = "";
			if ( dataBool( "bonuswidow", out bool bonuswidow ) )
			{
				convention[ localizable( "pref.info.bonus_for_prikup", "" ) ] = bonuswidow ? ( localizable( "pref.info.bonus_for_prikup_yes" ) ) : ( localizable( "pref.info.bonus_for_prikup_no" ) );
			}

			//- sliding raspas
			convention[ localizable( "pref.info.raspasy_skolzyachie", "" ) ] = "";
			if ( dataBool( "slidepass", out bool slidepass ) )
			{
				convention[ localizable( "pref.info.raspasy_skolzyachie", "" ) ] = slidepass ? ( localizable( "pref.info.raspasy_skolzyachie_yes" ) ) : ( localizable( "pref.info.raspasy_skolzyachie_no" ) );
			}

			//- pass by whist
			convention[ localizable( "pref.info.pass_pass_whist", "" ) ] = "";
			if ( dataBool( "passpassvist", out bool passpassvist ) )
			{
				convention[ localizable( "pref.info.pass_pass_whist", "" ) ] = passpassvist ? ( localizable( "pref.info.pass_pass_whist_yes" ) ) : ( localizable( "pref.info.pass_pass_whist_no" ) );
			}

			//- first turn in the light
			convention[ localizable( "pref.info.first_turn_in_light", "" ) ] = "";
			if ( dataBool( "firstlucid", out bool firstlucid ) )
			{
				convention[ localizable( "pref.info.first_turn_in_light", "" ) ] = firstlucid ? ( localizable( "pref.info.first_turn_in_light_yes" ) ) : ( localizable( "pref.info.first_turn_in_light_no" ) );
			}
		}
		/// <summary>
		/// Rows for thousand: nine rule rows, eight read as booleans and one as a number, each with
		/// an empty placeholder replaced by its own yes or no label; no table fields are shown.
		/// </summary>
		void tysachaFilter( Dictionary< string, string > convention )
		{
			//- ace marriage
			convention[ localizable( "tysacha.info.tusovy_title", "" ) ] = "";
			if ( dataBool( "ace_marriage", out bool ace_marriage ) )
			{
				convention[ localizable( "tysacha.info.tusovy_title", "" ) ] = ace_marriage ? ( localizable( "tysacha.info.tusovy_yes" ) ) : ( localizable( "tysacha.info.tusovy_no" ) );
			}

			//- listing
			convention[ localizable( "tysacha.info.raspisat_title", "" ) ] = "";
			if ( dataBool( "raspisat", out bool raspisat ) )
			{
				convention[ localizable( "tysacha.info.raspisat_title", "" ) ] = raspisat ? ( localizable( "tysacha.info.raspisat_yes" ) ) : ( localizable( "tysacha.info.raspisat_no" ) );
			}

			//- penalty (raspasovka)
			convention[ localizable( "tysacha.info.shtraf_title", "" ) ] = "";
			if ( dataBool( "raspisat_forfeit", out bool raspisat_forfeit ) )
			{
				convention[ localizable( "tysacha.info.shtraf_title", "" ) ] = raspisat_forfeit ? ( localizable( "tysacha.info.shtraf_yes" ) ) : ( localizable( "tysacha.info.shtraf_no" ) );
			}

			//- redeal
			convention[ localizable( "tysacha.info.peresdacha_title", "" ) ] = "";
			if ( dataBool( "redeal", out bool redeal ) )
			{
				convention[ localizable( "tysacha.info.peresdacha_title", "" ) ] = redeal ? ( localizable( "tysacha.info.peresdacha_yes" ) ) : ( localizable( "tysacha.info.peresdacha_no" ) );
			}

			//- hundred: public widow
			convention[ localizable( "tysacha.info.prikup_title", "" ) ] = "";
			if ( dataBool( "sotnya_public_talon", out bool sotnya_public_talon ) )
			{
				convention[ localizable( "tysacha.info.prikup_title", "" ) ] = sotnya_public_talon ? ( localizable( "tysacha.info.prikup_yes" ) ) : ( localizable( "tysacha.info.prikup_no" ) );
			}

			//- golden round
			convention[ localizable( "tysacha.info.zolotoy_title", "" ) ] = "";
			if ( dataBool( "golden_kon", out bool golden_kon ) )
			{
				convention[ localizable( "tysacha.info.zolotoy_title", "" ) ] = golden_kon ? ( localizable( "tysacha.info.zolotoy_yes" ) ) : ( localizable( "tysacha.info.zolotoy_no" ) );
			}

			//- barrel bidding
			convention[ localizable( "tysacha.info.bochka_title", "" ) ] = "";
			if ( dataBool( "bochka_bidding", out bool bochka_bidding ) )
			{
				convention[ localizable( "tysacha.info.bochka_title", "" ) ] = bochka_bidding ? ( localizable( "tysacha.info.bochka_yes" ) ) : ( localizable( "tysacha.info.bochka_no" ) );
			}

			//- minus
			convention[ localizable( "tysacha.info.minus_title", "" ) ] = "";
			if ( dataInt( "bidding_minus", out int bidding_minus ) )
			{
				// bidding_minus counts as on only when negative, so -50 shows minus_yes while 0 or
				// any positive number shows minus_no.
				convention[ localizable( "tysacha.info.minus_title", "" ) ] = ( bidding_minus < 0 ) ? ( localizable( "tysacha.info.minus_yes" ) ) : ( localizable( "tysacha.info.minus_no" ) );
			}

			//- Samosval
			convention[ localizable( "tysacha.info.samosval_title", "" ) ] = "";
			if ( dataBool( "triple_five_nullify", out bool triple_five_nullify ) )
			{
				convention[ localizable( "tysacha.info.samosval_title", "" ) ] = triple_five_nullify ? ( localizable( "tysacha.info.samosval_yes" ) ) : ( localizable( "tysacha.info.samosval_no" ) );
			}
		}

		/// <summary>
		/// Rows for chess: color and side swap from settings, then bet, turn time and game time;
		/// the checkers variants below follow the same layout with their own keys.
		/// </summary>
		void shahmatiFilter( Dictionary< string, string > convention )
		{
			//- color
			convention[ localizable( "shahmati.info.title_color", "" ) ] = "";
			if ( dataInt( "color", out int color ) )
			{
				// color 1 shows white and any other present value black; in both expandCustomField
				// methods the first custom segment uses 2 for white instead.
				convention[ localizable( "shahmati.info.title_color", "" ) ] = ( color == 1 ) ? localizable( "shahmati.info.white", "" ) : localizable( "shahmati.info.black", "" );
			}

			//- swap sides
			convention[ localizable( "shahmati.info.title_swapsides", "" ) ] = "";
			if ( dataInt( "swapsides", out int swapsides ) )
			{
				convention[ localizable( "shahmati.info.title_swapsides", "" ) ] = ( swapsides == 1 ) ? localizable( "shahmati.info.change_color_on" ) : localizable( "shahmati.info.change_color_off" );
			}

			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "shahmati.info.title_bet", "" ) ] = strMoney;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "shahmati.info.title_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "shahmati.info.title_game_time", "" ) ] = gameTime;
		}

		/// <summary>
		/// Rows for shashki, laid out like the chess filter with shashki keys.
		/// </summary>
		void shashkiFilter( Dictionary< string, string > convention )
		{
			//- color
			convention[ localizable( "shashki.info.title_color", "" ) ] = "";
			if ( dataInt( "color", out int color ) )
			{
				convention[ localizable( "shashki.info.title_color", "" ) ] = ( color == 1 ) ? localizable( "shashki.info.white", "" ) : localizable( "shashki.info.black", "" );
			}

			//- swap sides
			convention[ localizable( "shashki.info.title_swapsides", "" ) ] = "";
			if ( dataInt( "swapsides", out int swapsides ) )
			{
				convention[ localizable( "shashki.info.title_swapsides", "" ) ] = ( swapsides == 1 ) ? localizable( "shashki.info.change_color_on" ) : localizable( "shashki.info.change_color_off" );
			}
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "shashki.info.title_bet", "" ) ] = strMoney;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "shashki.info.title_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "shashki.info.title_game_time", "" ) ] = gameTime;
		}
		/// <summary>
		/// Rows for poddavki, laid out like the chess filter with poddavki keys.
		/// </summary>
		void poddavkiFilter( Dictionary< string, string > convention )
		{
			//- color
			convention[ localizable( "poddavki.info.title_color", "" ) ] = "";
			if ( dataInt( "color", out int color ) )
			{
				convention[ localizable( "poddavki.info.title_color", "" ) ] = ( color == 1 ) ? localizable( "poddavki.info.white", "" ) : localizable( "poddavki.info.black", "" );
			}

			//- swap sides
			convention[ localizable( "poddavki.info.title_swapsides", "" ) ] = "";
			if ( dataInt( "swapsides", out int swapsides ) )
			{
				convention[ localizable( "poddavki.info.title_swapsides", "" ) ] = ( swapsides == 1 ) ? localizable( "poddavki.info.change_color_on" ) : localizable( "poddavki.info.change_color_off" );
			}

			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "poddavki.info.title_bet", "" ) ] = strMoney;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "poddavki.info.title_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "poddavki.info.title_game_time", "" ) ] = gameTime;
		}

		/// <summary>
		/// Rows for ugolki: color, side swap, layout and house rule, then bet and times.
		/// </summary>
		void ugolkiFilter( Dictionary< string, string > convention )
		{
			//- color
			convention[ localizable( "ugolki.info.title_color", "" ) ] = "";
			if ( dataInt( "color", out int color ) )
			{
				convention[ localizable( "ugolki.info.title_color", "" ) ] = ( color == 1 ) ? localizable( "ugolki.info.white", "" ) : localizable( "ugolki.info.black", "" );
			}

			//- swap sides
			convention[ localizable( "ugolki.info.title_swapsides", "" ) ] = "";
			if ( dataInt( "swapsides", out int swapsides ) )
			{
				convention[ localizable( "ugolki.info.title_swapsides", "" ) ] = ( swapsides == 1 ) ? localizable( "ugolki.info.change_color_on" ) : localizable( "ugolki.info.change_color_off" );
			}

			//- layout
			convention[ localizable( "ugolki.info.layout", "" ) ] = "";
			if ( dataInt( "config", out int config ) )
			{
				// config 1, 2 and 3 pick layout_9, layout_12 and layout_10; other values leave the
				// row empty.
				if ( config == 1 )
				{
					convention[ localizable( "ugolki.info.layout", "" ) ] = localizable( "ugolki.info.layout_9", "" );
				}
				else if ( config == 2 )
				{
					convention[ localizable( "ugolki.info.layout", "" ) ] = localizable( "ugolki.info.layout_12", "" );
				}
				else if ( config == 3 )
				{
					convention[ localizable( "ugolki.info.layout", "" ) ] = localizable( "ugolki.info.layout_10", "" );
				}
			}

			//- house rule
			convention[ localizable( "ugolki.info.limitation", "" ) ] = "";
			if ( dataInt( "house", out int house ) )
			{
				// house 0 means no limitation; every other value, positive or negative, shows the
				// leave-house label.
				if ( house == 0 )
				{
					convention[ localizable( "ugolki.info.limitation", "" ) ] = localizable( "ugolki.info.limitation_none", "" );
				}
				else
				{
					convention[ localizable( "ugolki.info.limitation", "" ) ] = localizable( "ugolki.info.limitation_leave_house", "" );
				}
			}
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "ugolki.info.title_bet", "" ) ] = strMoney;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "ugolki.info.title_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "ugolki.info.title_game_time", "" ) ] = gameTime;
		}

		/// <summary>
		/// Rows for pool_8 and pool_9: bet and times under the durak labels, with no seat count,
		/// and a swap row only when swapsides is present.
		/// </summary>
		void poolFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "durak.durak_full_info_bet", "" ) ] = strMoney;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "durak.durak_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "durak.durak_full_info_game_time", "" ) ] = gameTime;

			//- swap sides
			string swapsides = "";
			// The swap row has no placeholder: a missing setting leaves it out, 1 shows yes and
			// anything else no.
			if ( m_data.TryGetValue( "swapsides", out swapsides ) )
			{
				if ( swapsides == "1" )
				{
					convention[ localizable( "billiards.convention.swapsides", "" ) ] = localizable( "billiards.convention.yes" );
				}
				else
				{
					convention[ localizable( "billiards.convention.swapsides", "" ) ] = localizable( "billiards.convention.no" );
				}
			}

			return;
		}

		/// <summary>
		/// Rows for snooker: the pool rows plus a safety row and, when m_table.m_expandCustom holds
		/// two comma-separated numbers, minimum and maximum strike strength.
		/// </summary>
		void snookerFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "durak.durak_full_info_bet", "" ) ] = strMoney;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "durak.durak_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "durak.durak_full_info_game_time", "" ) ] = gameTime;

			//- swap sides
			string swapsides = "";
			if ( m_data.TryGetValue( "swapsides", out swapsides ) )
			{
				if ( swapsides == "1" )
				{
					convention[ localizable( "billiards.convention.swapsides", "" ) ] = localizable( "billiards.convention.yes" );
				}
				else
				{
					convention[ localizable( "billiards.convention.swapsides", "" ) ] = localizable( "billiards.convention.no" );
				}
			}

			//- safety
			string safety = "";
			if ( m_data.TryGetValue( "safety", out safety ) )
			{
				if ( safety == "1" )
				{
					convention[ localizable( "billiards.convention.safety", "" ) ] = localizable( "billiards.convention.yes" );
				}
				else
				{
					convention[ localizable( "billiards.convention.safety", "" ) ] = localizable( "billiards.convention.no" );
				}
			}
			//- strike strength
			if ( m_table.m_expandCustom != null && m_table.m_expandCustom.IndexOf( ',' ) > 0 )
			{
				// The guard above needs a comma after at least one character, so 10,90 gives min
				// 10 and max 90, while ,90 or a value without a comma adds no strength rows.
				// Segments after the second are ignored.
				string strValue1 = m_table.m_expandCustom.Split( ',' )[ 0 ];
				string strValue2 = m_table.m_expandCustom.Split( ',' )[ 1 ];
				// Each key joins the strength label, a comma and the min or max label, giving two
				// distinct rows.
				convention[ localizable( "billiards.convention.strength", "" ) + ", " + localizable( "billiards.convention.min", "" ) ] = strValue1;
				convention[ localizable( "billiards.convention.strength", "" ) + ", " + localizable( "billiards.convention.max", "" ) ] = strValue2;
			}
			return;
		}

		/// <summary>
		/// Rows for yahtzee: the shared durak labels for bet, seats and times, then a double row
		/// that appears only when the double setting exists; 1 shows yes, anything else no.
		/// </summary>
		void yahtzeeFilter( Dictionary< string, string > convention )
		{
			//- bet
			string strMoney = LGCommon.moneyFormatted( m_table.m_bet / 100 );
			convention[ localizable( "durak.durak_full_info_bet", "" ) ] = strMoney;

			//- places
			string strPlaces = m_table.m_places.Count.ToString();
			convention[ localizable( "durak.durak_full_info_places", "" ) ] = strPlaces;

			//- turn time
			string turnTime = LGCommon.timeFormatted( m_table.m_turnTime );
			convention[ localizable( "durak.durak_full_info_turn_time", "" ) ] = turnTime;

			//- game time
			string gameTime = LGCommon.timeFormatted( m_table.m_gameTime );
			convention[ localizable( "durak.durak_full_info_game_time", "" ) ] = gameTime;

			//- double
			string double_game = "";
			if ( m_data.TryGetValue( "double", out double_game ) )
			{
				if ( double_game == "1" )
				{
					convention[ localizable( "yahtzee.convention.double", "" ) ] = localizable( "yahtzee.convention.double_yes" );
				}
				else
				{
					convention[ localizable( "yahtzee.convention.double", "" ) ] = localizable( "yahtzee.convention.double_no" );
				}
			}

			return;
		}


		/// <summary>
		/// Shortens a comma-separated custom string into a one-cell summary for the table list,
		/// chosen by m_table.m_handle. Handles without a branch, including plain domino and the
		/// offline durak ones, get custom back unchanged. Most branches index the first segment and
		/// the domino branches the second, so they expect that many segments.
		/// </summary>
		public string expandCustomFieldTableList( string custom )
		{
			string[] splitsCustom = custom.Split( ',' );

			if ( m_table.m_handle == "bkozel2" || m_table.m_handle == "bura" )
			{
				//- score
				string score = "?";
				// A stored maxscore setting wins over the custom string; only its part before the
				// first comma is used.
				if ( m_data.TryGetValue( "maxscore", out score ) )
				{
					score = m_data[ "maxscore" ].Split( ',' )[ 0 ];
				}
				else
				{
					score = splitsCustom[ 0 ];
				}
				//- trump
				string trump = "";
				if ( dataInt( "facedown", out int facedown ) )
				{
					trump = facedown.ToString();
				}
				// With two or more segments the second one replaces the facedown setting as the
				// trump value: 1 gives face_up, 2 gives face_down, anything else a dash.
				if ( splitsCustom.Length >= 2 )
				{
					trump = splitsCustom[ 1 ];
					if ( LGCommon.stringToInt( trump ) == 1 )
					{
						trump = localizable( "bura.bura_quick_list_face_up", "" );
					}
					else if ( LGCommon.stringToInt( trump ) == 2 )
					{
						trump = localizable( "bura.bura_quick_list_face_down", "" );
					}
					else
					{
						trump = "-";
					}
				}

				custom = score;
				// The trump text is appended only with three or more segments. Example: custom
				// 31,2,0 with no maxscore setting yields 31, a space, then the face_down label.
				if ( splitsCustom.Length >= 3 )
				{
					custom = custom + " " + trump;
				}
			}
			else if ( m_table.m_handle == "debertz" )
			{
				// debertz and devatka show just the first segment as it is.
				custom = splitsCustom[ 0 ];
			}
			else if ( m_table.m_handle == "devatka" )
			{
				custom = splitsCustom[ 0 ];
			}
			else if ( m_table.m_handle == "domino_kozel" )
			{
				string dobor = ( splitsCustom[ 0 ] == ( "0" ) ) ? ( localizable( "domino.info.quick_list_cell_dobor_no", "" ) ) : ( localizable( "domino.info.quick_list_cell_dobor_yes", "" ) );
				string upTo = ( splitsCustom[ 1 ] );

				// The three domino variants here show only the second segment, so custom 1,101
				// becomes 101.
				custom = upTo;
			}
			else if ( m_table.m_handle == "domino_osel" )
			{
				string dobor = ( splitsCustom[ 0 ] == ( "0" ) ) ? ( localizable( "domino.info.quick_list_cell_dobor_no", "" ) ) : ( localizable( "domino.info.quick_list_cell_dobor_yes", "" ) );
				string upTo = ( splitsCustom[ 1 ] );

				custom = upTo;
			}
			else if ( m_table.m_handle == "domino_classical" )
			{
				string dobor = ( splitsCustom[ 0 ] == ( "0" ) ) ? ( localizable( "domino.info.quick_list_cell_dobor_no", "" ) ) : ( localizable( "domino.info.quick_list_cell_dobor_yes", "" ) );
				string upTo = ( splitsCustom[ 1 ] );

				custom = upTo;
			}
			else if ( m_table.m_handle == "durak2_podkidnoy" || m_table.m_handle == "durak2_teams" || m_table.m_handle == "durak2_perevodnoy" || m_table.m_handle == "durak2_teams_p" || m_table.m_handle == "durak2_dozavala" )
			{
				string deck = ( splitsCustom[ 0 ] );

				// custom becomes the first segment only when it has no comma, which leaves the
				// same text; a string with a comma, such as 36,1, is returned whole.
				if ( splitsCustom.Length < 2 )
				{
					custom = deck;
				}
			}
			else if ( m_table.m_handle == "joker" )
			{
				string type_game = splitsCustom[ 0 ];

				// An M first segment gets its own key without parsing; otherwise 7 picks the
				// quick_list_mini key and any other value quick_list_classic.
				if ( type_game != "M" )
				{
					if ( LGCommon.stringToInt( type_game ) == 7 )
					{
						type_game = localizable( "joker.info.quick_list_mini", "" );
					}
					else
					{
						type_game = localizable( "joker.info.quick_list_classic", "" );
					}
				}
				else
				{
					type_game = localizable( "joker_quick_list_mini", "" );
				}

				custom = type_game;
			}
			else if ( m_table.m_handle == "nardid" )
			{
				custom = splitsCustom[ 0 ];
				// Any non-zero number shows "M", and 0 shows "-".
				if ( LGCommon.stringToInt( custom ) != 0 )
				{
					custom = "M";
				}
				else
				{
					custom = "-";
				}
			}
			else if ( m_table.m_handle == "nardik" )
			{
				string right_side = splitsCustom[ 0 ];
				custom = right_side;
				// Exactly three segments with a third of 2 add a K prefix, so 5,1,2 gives K 5; any
				// other shape shows the first segment alone.
				if ( ( splitsCustom.Length == 3 ) && ( splitsCustom[ 2 ] == "2" ) )
				{
					custom = "K " + right_side;
				}
			}
			else if ( m_table.m_handle == "pokers_texas" )
			{
				string pokerType_game = splitsCustom[ 0 ];
				// The first segment becomes part of the key, so 2 looks up
				// poker.poker_info_quick_list_type_2.
				pokerType_game = localizable( "poker.poker_info_quick_list_type_" + pokerType_game, "" );
				custom = pokerType_game;
			}
			else if ( m_table.m_handle == "preference" )
			{
				string pref_type_game = splitsCustom[ 0 ];
				// 1, 2 and 3 pick the quick-list sochi, piter and rostov keys; anything else shows
				// a dash.
				if ( LGCommon.stringToInt( pref_type_game ) == 1 )
				{
					pref_type_game = localizable( "pref.info.quick_list_sochi", "" );
				}
				else if ( LGCommon.stringToInt( pref_type_game ) == 2 )
				{
					pref_type_game = localizable( "pref.info.quick_list_piter", "" );
				}
				else if ( LGCommon.stringToInt( pref_type_game ) == 3 )
				{
					pref_type_game = localizable( "pref.info.quick_list_rostov", "" );
				}
				else
				{
					pref_type_game = "-";
				}

				custom = pref_type_game;
			}
			else if ( m_table.m_handle == "thousand" )
			{
				string t_shtraf = splitsCustom[ 0 ];
				string t_zolotoy = "";
				string t_markriage = "";
				if ( splitsCustom.Length >= 2 )
				{
					t_zolotoy = splitsCustom[ 1 ];
				}
				if ( splitsCustom.Length >= 3 )
				{
					t_markriage = splitsCustom[ 2 ];
				}
				// A first segment of 1 picks the shtraf label and 0 the rospis label; any other
				// number gives an empty part.
				if ( LGCommon.stringToInt( t_shtraf ) == 1 )
				{
					t_shtraf = localizable( "tysacha.info.quick_list_shtraf", "" );
				}
				else if ( LGCommon.stringToInt( t_shtraf ) == 0 )
				{
					t_shtraf = localizable( "tysacha.info.quick_list_rospis", "" );
				}
				else
				{
					t_shtraf = "";
				}
				if ( splitsCustom.Length >= 2 )
				{
					if ( LGCommon.stringToInt( t_zolotoy ) == 1 )
					{
						t_zolotoy = localizable( "tysacha.info.quick_list_zolotoy", "" );
					}
					else
					{
						t_zolotoy = "";
					}
				}
				if ( splitsCustom.Length >= 3 )
				{
					if ( LGCommon.stringToInt( t_markriage ) == 1 )
					{
						t_markriage = localizable( "tysacha.info.quick_list_ace_marriage", "" );
					}
					else
					{
						t_markriage = "";
					}
				}

				// The parts are joined with no separator: shtraf, then golden round when the
				// second segment is 1, then ace marriage when the third is 1. For 2,0,0 every part
				// is empty, so the cell shows a dash.
				custom = t_shtraf;
				if ( splitsCustom.Length >= 2 )
				{
					custom += t_zolotoy;
				}
				if ( splitsCustom.Length >= 3 )
				{
					custom += t_markriage;
				}
				if ( custom.Equals( "" ) )
				{
					custom = "-";
				}
			}
			else if ( m_table.m_handle == "shahmati" )
			{
				string csm_type_game = splitsCustom[ 0 ];
				string csm_coc = "";
				if ( splitsCustom.Length >= 2 )
				{
					csm_coc = splitsCustom[ 1 ];
				}

				// 2 in the first segment shows the white label and any other value the black one;
				// a second segment of 1 appends the change-color label directly after it.
				if ( LGCommon.stringToInt( csm_type_game ) == 2 )
				{
					csm_type_game = localizable( "shahmati.info.quick_list_white", "" );
				}
				else
				{
					csm_type_game = localizable( "shahmati.info.quick_list_black", "" );
				}
				custom = csm_type_game;

				if ( splitsCustom.Length >= 2 && LGCommon.stringToInt( csm_coc ) == 1 )
				{
					csm_coc = localizable( "shahmati.info.quick_list_change_color_on", "" );
					custom += csm_coc;
				}

				// A dash replaces the text only if the localized labels themselves are empty.
				if ( custom.Equals( "" ) )
				{
					custom = "-";
				}
			}
			else if ( m_table.m_handle == "shashki" )
			{
				string csh_type_game = splitsCustom[ 0 ];
				string csh_smc = "";
				if ( splitsCustom.Length >= 2 )
				{
					csh_smc = splitsCustom[ 1 ];
				}

				// Same rules as the chess branch: 2 shows white, otherwise black, and a second
				// segment of 1 appends a change-color label.
				if ( LGCommon.stringToInt( csh_type_game ) == 2 )
				{
					csh_type_game = localizable( "shashki.info.quick_list_white", "" );
				}
				else
				{
					csh_type_game = localizable( "shashki.info.quick_list_black", "" );
				}
				custom = csh_type_game;

				if ( splitsCustom.Length >= 2 && LGCommon.stringToInt( csh_smc ) == 1 )
				{
					csh_smc = localizable( "shahmati.info.quick_list_change_color_on", "" );
					custom += csh_smc;
				}

				if ( custom.Equals( "" ) )
				{
					custom = "-";
				}
			}
			else if ( m_table.m_handle == "poddavki" )
			{
				string podd_game = splitsCustom[ 0 ];
				string podd_pc = "";
				if ( splitsCustom.Length >= 2 )
				{
					podd_pc = splitsCustom[ 1 ];
				}

				// Same rules again for poddavki: 2 shows white, otherwise black, with the
				// change-color label appended for a second segment of 1.
				if ( LGCommon.stringToInt( podd_game ) == 2 )
				{
					podd_game = localizable( "poddavki.info.quick_list_white", "" );
				}
				else
				{
					podd_game = localizable( "poddavki.info.quick_list_black", "" );
				}
				custom = podd_game;
				if ( splitsCustom.Length >= 2 && LGCommon.stringToInt( podd_pc ) == 1 )
				{
					podd_pc = localizable( "shahmati.info.quick_list_change_color_on", "" );
					custom += podd_pc;
				}

				if ( custom.Equals( "" ) )
				{
					custom = "-";
				}
			}
			else if ( m_table.m_handle == "ugolki" )
			{
				string ugolki_type_game = splitsCustom[ 0 ];
				// 1 and 2 show the literal sizes 3x3 and 4x3, 3 shows the corner label, and
				// anything else a dash.
				if ( LGCommon.stringToInt( ugolki_type_game ) == 1 )
				{
					ugolki_type_game = "3x3";
				}
				else if ( LGCommon.stringToInt( ugolki_type_game ) == 2 )
				{
					ugolki_type_game = "4x3";
				}
				else if ( LGCommon.stringToInt( ugolki_type_game ) == 3 )
				{
					ugolki_type_game = localizable( "ugolki.info.quick_list_corner", "" );
				}
				else
				{
					ugolki_type_game = "-";
				}
				custom = ugolki_type_game;
			}
			// Unmatched handles reach here with custom untouched.
			return custom;
		}

		/// <summary>
		/// Expands the same custom string into separate display lines for the big table view, one
		/// entry per shown setting, chosen by m_table.m_handle. Unlisted handles return an empty
		/// array. Values are prefixed with their caption keys, so each entry can be shown on its
		/// own.
		/// </summary>
		public string[] expandCustomFieldBigTable( string custom )
		{
			List< string > cList = new List< string >();
			string[] splitsCustom = custom.Split( ',' );
			if ( m_table.m_handle == "bkozel2" || m_table.m_handle == "bura" )
			{
				//- score
				string score = "?";
				if ( m_data.TryGetValue( "maxscore", out score ) )
				{
					score = m_data[ "maxscore" ].Split( ',' )[ 0 ];
				}
				else
				{
					score = splitsCustom[ 0 ];
				}
				//- trump
				string trump = "";
				// Unlike the list version, the trump value comes from the facedown setting and
				// never from the custom string; the custom string only decides whether a trump
				// line is shown.
				if ( dataInt( "facedown", out int facedown ) )
				{
					trump = facedown.ToString();
				}
				score = localizable( "bura.bura_big_table_upto", "" ) + score;
				if ( splitsCustom.Length >= 2 )
				{
					if ( LGCommon.stringToInt( trump ) == 1 )
					{
						trump = localizable( "bura.bura_big_table_face_up", "" );
					}
					else if ( LGCommon.stringToInt( trump ) == 2 )
					{
						trump = localizable( "bura.bura_big_table_face_down", "" );
					}
					else
					{
						trump = "-";
					}
				}

				// Two or more segments return two lines, score then trump; otherwise only the
				// score line. Example: maxscore 31,0 and facedown 1 with custom 31,1 gives the
				// upto caption plus 31, then the face_up label.
				if ( splitsCustom.Length >= 2 )
				{
					cList.Add( score );
					cList.Add( trump );
				}
				else
				{
					cList.Add( score );
				}
			}
			else if ( m_table.m_handle == "debertz" )
			{
				string score = splitsCustom[ 0 ];
				string trumps = "";
				if ( splitsCustom.Length >= 2 )
				{
					trumps = splitsCustom[ 1 ];
				}
				score = localizable( "debertz.info.big_table_upto", "" ) + score;
				if ( splitsCustom.Length >= 2 )
				{
					// A second segment of 0 means moscow trumps and any other number kharkov.
					// Example: 101,0 gives the upto caption plus 101, then the trumps caption plus
					// the moscow label.
					if ( LGCommon.stringToInt( trumps ) == 0 )
					{
						trumps = localizable( "debertz.info.kharkov_moscow", "" );
					}
					else
					{
						trumps = localizable( "debertz.info.kharkov_kharkov", "" );
					}
					trumps = localizable( "debertz.info.big_table_trumps", "" ) + trumps;
				}
				if ( splitsCustom.Length >= 2 )
				{
					cList.Add( score );
					cList.Add( trumps );
				}
				else
				{
					cList.Add( score );
				}
			}
			else if ( m_table.m_handle == "devatka" )
			{
				// devatka shows the first segment under the deck caption with no mapping, unlike
				// devatkaFilter, which converts deck codes to card counts.
				string deck = splitsCustom[ 0 ];
				deck = localizable( "devatka.info.big_table_deck", "" ) + deck;

				cList.Add( deck );
			}
			else if ( m_table.m_handle == "domino_kozel" )
			{
				// The domino branches read the second segment, so custom must contain a comma;
				// 1,101 gives the upto caption plus 101.
				string upTo = ( splitsCustom[ 1 ] );

				upTo = localizable( "domino.info.table_list_cell_upto", "" ) + upTo;

				cList.Add( upTo );
			}
			else if ( m_table.m_handle == "domino_osel" )
			{
				string upTo = ( splitsCustom[ 1 ] );

				upTo = localizable( "domino.info.table_list_cell_upto", "" ) + upTo;

				cList.Add( upTo );
			}
			else if ( m_table.m_handle == "domino_classical" )
			{
				string upTo = ( splitsCustom[ 1 ] );

				upTo = localizable( "domino.info.table_list_cell_upto", "" ) + upTo;

				cList.Add( upTo );
			}
			else if ( m_table.m_handle == "durak2_podkidnoy" || m_table.m_handle == "durak2_teams" || m_table.m_handle == "durak2_perevodnoy" || m_table.m_handle == "durak2_teams_p" || m_table.m_handle == "durak2_dozavala" )
			{
				// The first segment is shown as the deck count under the durak_info caption;
				// offline durak handles have no branch and return no lines.
				string deck = ( splitsCustom[ 0 ] );
				custom = localizable( "durak.durak_info", "CARDS IN DECK: " ) + deck;
				cList.Add( custom );
			}
			else if ( m_table.m_handle == "joker" )
			{
				string type_game = splitsCustom[ 0 ];
				// 7 shows the mini label and any other number classic, under the big_table_info
				// caption.
				if ( LGCommon.stringToInt( type_game ) == 7 )
				{
					type_game = localizable( "joker.info.mini", "" );
				}
				else
				{
					type_game = localizable( "joker.info.classic", "" );
				}

				type_game = localizable( "joker.info.big_table_info", "" ) + type_game;
				cList.Add( type_game );
			}
			else if ( m_table.m_handle == "nardid" )
			{
				// nardid takes mars from the first segment and, only when there are exactly two
				// segments, color from the second.
				string mars = splitsCustom[ 0 ];
				string color = "";
				if ( splitsCustom.Length == 2 )
				{
					color = splitsCustom[ 1 ];
				}

				// Only 1 means yes.
				if ( LGCommon.stringToInt( mars ) == 1 )
				{
					mars = localizable( "nardi.nardi_info_yes", "yes" );
				}
				else
				{
					mars = localizable( "nardi.nardi_info_no", "no" );
				}

				mars = localizable( "nardi.nardid_info_right", "MARS: " ) + mars;

				if ( splitsCustom.Length == 2 )
				{

					// For color, 1 means white here, while the nardik branch below uses 2 for
					// white.
					if ( LGCommon.stringToInt( color ) == 1 )
					{
						color = localizable( "nardi.nardi_info_white", "white" );
					}
					else
					{
						color = localizable( "nardi.nardi_info_black", "black" );
					}

					color = localizable( "nardi.nardi_info_left", "COLOR: " ) + color;
				}

				// Two segments give color then mars; any other count gives the mars line alone. So
				// 1,2 yields the color caption plus black, then the mars caption plus yes.
				if ( splitsCustom.Length == 2 )
				{
					cList.Add( color );
					cList.Add( mars );
				}
				else
				{
					cList.Add( mars );
				}
			}
			else if ( m_table.m_handle == "nardik" )
			{
				// nardik shows its first segment under the nardik_info_right caption, with
				// optional color and K lines.
				string right_side = splitsCustom[ 0 ];
				string color = "";
				if ( splitsCustom.Length == 2 )
				{
					color = splitsCustom[ 1 ];
				}

				right_side = localizable( "nardi.nardik_info_right", "" ) + right_side;

				if ( splitsCustom.Length == 2 )
				{
					// Here 2 means white and every other value black.
					if ( LGCommon.stringToInt( color ) == 2 )
					{
						color = localizable( "nardi.nardi_info_white", "white" );
					}
					else
					{
						color = localizable( "nardi.nardi_info_black", "black" );
					}

					color = localizable( "nardi.nardi_info_left", "COLOR: " ) + color;
				}

				if ( ( splitsCustom.Length == 3 ) && ( splitsCustom[ 2 ] == "2" ) )
				{
					cList.Add( "K" );
					cList.Add( right_side );
				}

				if ( splitsCustom.Length == 2 )
				{
					cList.Add( color );
					cList.Add( right_side );
				}
				else
				{
					cList.Add( right_side );
				}
			}
			else if ( m_table.m_handle == "pokers_texas" )
			{
				// The poker branch parses the whole custom string, not a segment: 1, 2 and 3 map
				// to limit, pot limit and no limit, anything else to empty.
				if ( LGCommon.stringToInt( custom ) == 1 )
				{
					custom = localizable( "poker.poker_big_table_limit", "" );
				}
				else if ( LGCommon.stringToInt( custom ) == 2 )
				{
					custom = localizable( "poker.poker_big_table_pot_limit", "" );
				}
				else if ( LGCommon.stringToInt( custom ) == 3 )
				{
					custom = localizable( "poker.poker_big_table_no_limit", "" );
				}
				else
				{
					custom = "";
				}
				// Blinds come from m_table.m_chipPrice, divided by 100 for the small blind and by
				// 50 for the big one, so a chip price of 1000 shows 10/20. Two lines are always
				// returned, blinds then limits.
				cList.Add( localizable( "poker.poker_big_table_blind", "" ) + LGCommon.moneyFormatted( m_table.m_chipPrice / 100 ) + "/" + LGCommon.moneyFormatted( m_table.m_chipPrice / 50 ) );
				cList.Add( localizable( "poker.poker_big_table_limits", "" ) + custom );
			}
			else if ( m_table.m_handle == "preference" )
			{
				// Game type comes from the first segment and pool length from the second, which is
				// shown raw.
				string pref_type_game = splitsCustom[ 0 ];
				string pref_rasp = "";
				if ( splitsCustom.Length >= 2 )
				{
					pref_rasp = splitsCustom[ 1 ];
				}

				if ( LGCommon.stringToInt( pref_type_game ) == 1 )
				{
					pref_type_game = localizable( "pref.info.sochi", "" );
				}
				else if ( LGCommon.stringToInt( pref_type_game ) == 2 )
				{
					pref_type_game = localizable( "pref.info.piter", "" );
				}
				else if ( LGCommon.stringToInt( pref_type_game ) == 3 )
				{
					pref_type_game = localizable( "pref.info.rostov", "" );
				}

				// The type caption is always added; an unlisted number such as 4 stays as the raw
				// digit after it.
				pref_type_game = localizable( "pref.info.big_table_type", "" ) + pref_type_game;

				if ( splitsCustom.Length >= 2 )
				{
					pref_rasp = localizable( "pref.info.big_table_pool", "" ) + pref_rasp;
				}

				if ( splitsCustom.Length >= 2 )
				{
					cList.Add( pref_type_game );
					cList.Add( pref_rasp );
				}
				else
				{
					cList.Add( pref_type_game );
				}
			}
			else if ( m_table.m_handle == "thousand" )
			{
				string t_shtraf = splitsCustom[ 0 ];
				string t_zolotoy = "";
				if ( splitsCustom.Length >= 2 )
				{
					t_zolotoy = splitsCustom[ 1 ];
				}

				// A first segment of 1 shows the shtraf label, 0 the yes label and anything else
				// the no label, all after the rospis caption.
				if ( LGCommon.stringToInt( t_shtraf ) == 1 )
				{
					t_shtraf = localizable( "tysacha.info.big_table_shtraf", "" );
				}
				else if ( LGCommon.stringToInt( t_shtraf ) == 0 )
				{
					t_shtraf = localizable( "tysacha.info.big_table_yes", "" );
				}
				else
				{
					t_shtraf = localizable( "tysacha.info.big_table_no", "" );
				}
				t_shtraf = localizable( "tysacha.info.big_table_rospis", "" ) + t_shtraf;

				// A second segment of 1 shows yes under the golden caption and anything else no;
				// that line is returned only when the segment exists.
				if ( splitsCustom.Length >= 2 )
				{
					if ( LGCommon.stringToInt( t_zolotoy ) == 1 )
					{
						t_zolotoy = localizable( "tysacha.info.big_table_yes", "" );
					}
					else
					{
						t_zolotoy = localizable( "tysacha.info.big_table_no", "" );
					}
					t_zolotoy = localizable( "tysacha.info.big_table_golden", "" ) + t_zolotoy;
				}

				if ( splitsCustom.Length >= 2 )
				{
					cList.Add( t_shtraf );
					cList.Add( t_zolotoy );
				}
				else
				{
					cList.Add( t_shtraf );
				}
			}
			else if ( m_table.m_handle == "shahmati" )
			{
				string csm_type_game = splitsCustom[ 0 ];
				string csm_coc = "";
				if ( splitsCustom.Length >= 2 )
				{
					csm_coc = splitsCustom[ 1 ];
				}

				// The color line is always returned, with 2 meaning white. A swap line follows
				// only when a second segment exists, and shows yes only for 1.
				if ( LGCommon.stringToInt( csm_type_game ) == 2 )
				{
					csm_type_game = localizable( "shahmati.info.big_table_white", "" );
				}
				else
				{
					csm_type_game = localizable( "shahmati.info.big_table_black", "" );
				}
				csm_type_game = localizable( "shahmati.info.big_table_color", "" ) + csm_type_game;
				cList.Add( csm_type_game );
				if ( splitsCustom.Length >= 2 )
				{
					if ( LGCommon.stringToInt( csm_coc ) == 1 )
					{
						csm_coc = localizable( "shahmati.info.big_table_yes", "" );
					}
					else
					{
						csm_coc = localizable( "shahmati.info.big_table_no", "" );
					}
					csm_coc = localizable( "shahmati.info.big_table_swap", "" ) + csm_coc;
					cList.Add( csm_coc );
				}
			}
			else if ( m_table.m_handle == "shashki" )
			{
				string csh_type_game = splitsCustom[ 0 ];
				string csh_smc = "";
				if ( splitsCustom.Length >= 2 )
				{
					csh_smc = splitsCustom[ 1 ];
				}

				// Same color and swap rules as the chess branch, with shashki keys.
				if ( LGCommon.stringToInt( csh_type_game ) == 2 )
				{
					csh_type_game = localizable( "shashki.info.big_table_white", "" );
				}
				else
				{
					csh_type_game = localizable( "shashki.info.big_table_black", "" );
				}
				csh_type_game = localizable( "shashki.info.big_table_color", "" ) + csh_type_game;
				cList.Add( csh_type_game );

				if ( splitsCustom.Length >= 2 )
				{
					if ( LGCommon.stringToInt( csh_smc ) == 1 )
					{
						csh_smc = localizable( "shashki.info.big_table_yes", "" );
					}
					else
					{
						csh_smc = localizable( "shashki.info.big_table_no", "" );
					}
					csh_smc = localizable( "shashki.info.big_table_swap", "" ) + csh_smc;
					cList.Add( csh_smc );
				}
			}
			else if ( m_table.m_handle == "poddavki" )
			{
				string podd_game = splitsCustom[ 0 ];
				string podd_pc = "";
				if ( splitsCustom.Length >= 2 )
				{
					podd_pc = splitsCustom[ 1 ];
				}

				// Same color and swap rules as the chess branch, with poddavki keys.
				if ( LGCommon.stringToInt( podd_game ) == 2 )
				{
					podd_game = localizable( "poddavki.info.big_table_white", "" );
				}
				else
				{
					podd_game = localizable( "poddavki.info.big_table_black", "" );
				}
				podd_game = localizable( "poddavki.info.big_table_color", "" ) + podd_game;
				cList.Add( podd_game );
				if ( splitsCustom.Length >= 2 )
				{
					if ( LGCommon.stringToInt( podd_pc ) == 1 )
					{
						podd_pc = localizable( "poddavki.info.big_table_yes", "" );
					}
					else
					{
						podd_pc = localizable( "poddavki.info.big_table_no", "" );
					}
					podd_pc = localizable( "poddavki.info.big_table_swap", "" ) + podd_pc;
					cList.Add( podd_pc );
				}
			}
			else if ( m_table.m_handle == "ugolki" )
			{
				string ugolki_type_game = splitsCustom[ 0 ];
				string ugolki_pis = "";

				if ( splitsCustom.Length >= 2 )
				{
					ugolki_pis = splitsCustom[ 1 ];
				}

				// Layout codes 1, 2 and 3 pick the 9, 12 and 10 layout keys; another value leaves
				// the raw code after the type caption.
				if ( LGCommon.stringToInt( ugolki_type_game ) == 1 )
				{
					ugolki_type_game = localizable( "ugolki.info.big_table_layout_9", "" );
				}
				else if ( LGCommon.stringToInt( ugolki_type_game ) == 2 )
				{
					ugolki_type_game = localizable( "ugolki.info.big_table_layout_12", "" );
				}
				else if ( LGCommon.stringToInt( ugolki_type_game ) == 3 )
				{
					ugolki_type_game = localizable( "ugolki.info.big_table_layout_10", "" );
				}

				ugolki_type_game = localizable( "ugolki.info.big_table_type", "" ) + ugolki_type_game;
				cList.Add( ugolki_type_game );

				if ( splitsCustom.Length >= 2 )
				{
					// Any positive house value shows the leave-house label, and 0 or a negative
					// value shows none.
					if ( LGCommon.stringToInt( ugolki_pis ) > 0 )
					{
						ugolki_pis = localizable( "ugolki.info.big_table_limitation_leave_house", "" );
					}
					else
					{
						ugolki_pis = localizable( "ugolki.info.big_table_limitation_none", "" );
					}
					ugolki_pis = localizable( "ugolki.info.big_table_leave_house", "" ) + ugolki_pis;
					cList.Add( ugolki_pis );
				}
			}

			// Lines come back in the order they were added, so callers can show them top to
			// bottom.
			return cList.ToArray();
		}
	}
}
