/*
 * VELDETOBuraConvention holds the Bura table settings (game type, rules, maximum score, face-down
 * play and win by bura) and their filters. It reads and writes them as LGData, but takes the game
 * type from the convention name rather than from the data. EVRONIABuraConvention is the settings
 * screen: onAwake fills the localized labels, onCreate makes a default model and onStart selects
 * the model's values. Its change handlers write the picks back into the model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Bura.Convention;


namespace SELSALIO.Game.Bura.Convention
{
  public class VELDETOBuraConvention : VELDETOGameConvention
  {    
    /// <summary>
    /// 1 for the bkozel2 names and 2 for the bura names; face-down and win-by-bura defaults copy
    /// it.
    /// </summary>
    public int m_gameType;
    public int m_rules;
    public int m_maxScore; //2,6,12
    public int m_facedown;
    /// <summary>
    /// The value 2 is the one every face-down and win-by-bura check in this code tests for.
    /// </summary>
    public enum VELDETOBuraFacedown { FacedownDynamic = 2 }
    public int m_winbura;

    /// <summary>
    /// Starts with 2, 3 or 4 places, one time option, a 20 s turn and a 60 s game. It also creates
    /// the three filter keys that useDefault(key) fills.
    /// </summary>
    public VELDETOBuraConvention(string name): base(name)
    {      
      m_placesList.Clear();
      m_placesList.Add(2);
      m_placesList.Add(3);
      m_placesList.Add(4);

      m_timesList = new List<string>();
      m_timesList.Add("1m <i>+20s</i>");

      m_timeTurnList.Clear();
      m_timeTurnList.Add(20);
      
      m_timeGameList.Clear();
      m_timeGameList.Add(60);

      m_gameType = 1;
      m_rules = 1;
      m_maxScore = 1;
      m_facedown = 1; //should be equal to gameType
      m_winbura = 1;

      m_filters = new Dictionary<string, List<string>>();
      m_filters.Add("places", new List<string>());
      m_filters.Add("maxscore", new List<string>());
      m_filters.Add("facedown", new List<string>());
    }

    /// <summary>
    /// The attributes are read first, and then the game type is replaced by the one the name
    /// implies. An unknown name returns false after the fields have already been overwritten.
    /// </summary>
    public override bool loadConvention(LGData d)
    {
      if(!base.loadConvention(d))
      {
        return false;
      }

      m_gameType = d.attrInt("gametype");
      m_rules = d.attrInt("rules");
      m_maxScore = d.attrInt("maxscore");
      m_facedown = d.attrInt("facedown");
      m_winbura = d.attrInt("winbura");

      if (m_name == "bkozel2" || m_name == "bkozel2_offline")
      {
        m_gameType = 1;
      }
      else if (m_name == "bura" || m_name == "bura_offline")
      {
        m_gameType = 2;
      }
      else
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Adds fixed values for insurance, team size and teams, then the Bura fields. "custom" joins
    /// max score, face-down and win-by-bura: 6, 2 and 2 give "6,2,2".
    /// </summary>
    public override LGData saveConvention(bool filter = false)
    {
      LGData d = base.saveConvention(filter);
      if(d == null)
      {
        return null;
      }

      d.attrAddInt("insurance", 0);
      d.attrAddInt("team_size", 1);
      d.attrAddStr("teams", "");

      d.attrAddInt("gametype", m_gameType);
      d.attrAddInt("rules", m_rules);
      d.attrAddInt("maxscore", m_maxScore);
      d.attrAddInt("facedown", m_facedown);
      d.attrAddInt("winbura", m_winbura);

      d.attrAddStr("custom", m_maxScore.ToString() + "," + m_facedown.ToString() + "," + m_winbura.ToString());

      return d;
    }
    
    /// <summary>
    /// Resets to 2 points and rules 0, and sets face-down and win-by-bura to the game type. A bura
    /// convention therefore defaults both to 2 (on), and a bkozel2 one to 1. For any other name the
    /// game type is left as it was.
    /// </summary>
    public override void useDefault()
    {
      base.useDefault();

      if (m_name == "bkozel2" || m_name == "bkozel2_offline")
      {
        m_gameType = 1;
      }
      else if (m_name == "bura" || m_name == "bura_offline")
      {
        m_gameType = 2;
      }

      m_rules = 0;

      m_maxScore = 2;
      m_facedown = m_gameType; //equal to gameType
      m_winbura = m_gameType;
    }

    /// <summary>
    /// A single key sets either the place count or the points, and the other falls back to its
    /// default. "p3" gives 3 places and 2 points, while "pts12" gives 2 places and 12 points. The
    /// face-down filter always follows the game type.
    /// </summary>
    public override void useDefault(string key)
    {
      if (m_name == "bkozel2" || m_name == "bkozel2_offline")
      {
        m_gameType = 1;
      }
      else if (m_name == "bura" || m_name == "bura_offline")
      {
        m_gameType = 2;
      }

      List<string> values = new List<string>();

      if (key == "p2")
      {
        m_placeCount = 2;
        values.Add("2");
      }
      else if (key == "p3")
      {
        m_placeCount = 3;
        values.Add("3");
      }
      else
      {
        m_placeCount = 2;
        values.Add("2");
      }
      m_filters["places"] = values;

      m_facedown = m_gameType; //equal to gameType
      values = new List<string>();
      values.Add(m_facedown.ToString());
      m_filters["facedown"] = values;


      values = new List<string>();
      if (key == "pts2")
      {
        m_maxScore = 2;
        values.Add(m_maxScore.ToString());
      }
      else if (key == "pts6")
      {
        m_maxScore = 6;
        values.Add(m_maxScore.ToString());
      }
      else if (key == "pts12")
      {
        m_maxScore = 12;
        values.Add(m_maxScore.ToString());
      }
      else
      {
        m_maxScore = 2;
        values.Add(m_maxScore.ToString());
      }
      m_filters["maxscore"] = values;
    }

    /// <summary>
    /// A current filter, when present, is returned as is; otherwise times are written as
    /// "game+turn", for example "60+20".
    /// </summary>
    public override LGData saveConditions()
    {
      if (g_currentFilter != null)
      {
        return g_currentFilter;
      }

      LGData d = new LGData("conditions");

      d.attrAddInt("bets", m_bet);
      d.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());
      d.attrAddInt("maxscore", m_maxScore);
      d.attrAddInt("facedown", m_facedown);
        
      return d;
    }


    public override Dictionary<string, string> displayableFields()
    {
      Dictionary<string, string> fields = new Dictionary<string, string>();

      fields.Add(localizable("bura.bura_full_info_maxscore", "qq"), localizable("bura.bura_convention_maxscore_" + m_maxScore.ToString(), "qq"));
      fields.Add(localizable("bura.bura_full_info_facedown", "qq"), (m_facedown == 2) ? localizable("bura.bura_info_yes") : localizable("bura.bura_info_no"));
      fields.Add(localizable("bura.bura_full_info_winbura", "qq"), (m_winbura == 2) ? localizable("bura.bura_info_yes") : localizable("bura.bura_info_no"));

      return fields;
    }

    /// <summary>
    /// Times print as mm:ss; a 60 s game and a 20 s turn give "01:00 / 00:20". The win-by-bura line
    /// appears only for the bura game type with win-by-bura on.
    /// </summary>
    public override List<string> displayableFields2()
    {
      List<string> fields = new List<string>();
      fields.Add(localizable("bura.bura_infotable_bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
      fields.Add(localizable("bura.bura_infotable_time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
      fields.Add(localizable("bura.bura_infotable_maxscore", "qq") + m_maxScore.ToString() + localizable("bura.bura_infotable_points", "qq"));
      fields.Add((m_facedown == 2) ? localizable("bura.bura_infotable_facedown_on") : localizable("bura.bura_infotable_facedown_off"));
      if (m_winbura == 2 && m_gameType == 2)
      {
        fields.Add(localizable("bura.bura_infotable_winbura"));
      }
      return fields;
    }

  }

  public class EVRONIABuraConvention : EVRONIAGameConvention
  {
    [SerializeField]
    protected Text m_maxscoreTitle;

    [SerializeField]
    protected EVRONIASelectableGroup m_maxscoreSelectable;

    [SerializeField]
    protected Text m_facedownTitle;

    [SerializeField]
    protected EVRONIASelectableGroup m_facedownSelectable;

    /// <summary>
    /// On the face-down group, index 1 is the "on" choice and index 0 the "off" choice.
    /// </summary>
    protected override void onAwake()
    {
      base.onAwake();

      m_maxscoreTitle.text = localizable("bura.bura_convention_maxscore", Q.game_bura);
      m_maxscoreSelectable.getSelectable(0).text = localizable("bura.bura_convention_maxscore_2", Q.game_bura);
      m_maxscoreSelectable.getSelectable(1).text = localizable("bura.bura_convention_maxscore_6", Q.game_bura);
      m_maxscoreSelectable.getSelectable(2).text = localizable("bura.bura_convention_maxscore_12", Q.game_bura);

      m_facedownTitle.text = localizable("bura.bura_convention_facedown", Q.game_bura);
      m_facedownSelectable.getSelectable(1).text = localizable("bura.bura_convention_facedown_on", Q.game_bura);
      m_facedownSelectable.getSelectable(0).text = localizable("bura.bura_convention_facedown_off", Q.game_bura);
    }

    /// <summary>
    /// The model is replaced only when loadDefault succeeds; otherwise m_model keeps whatever the
    /// base set.
    /// </summary>
    protected override void onCreate()
    {
      base.onCreate();

      VELDETOBuraConvention c = new VELDETOBuraConvention(m_adapter.gameHandle());
      if(!c.loadDefault())
      {
        return;
      }

      m_model = c;      
    }

    protected override void onStart()
    {
      base.onStart();
      VELDETOBuraConvention c = m_model as VELDETOBuraConvention;
      if (c == null)
      {
        return;
      }

      m_maxscoreSelectable.setSelected(c.m_maxScore.ToString());
      // Any face-down value other than 2 selects "1", the off choice.
      m_facedownSelectable.setSelected((c.m_facedown == 2) ? "2" : "1");
    }

    /// <summary>
    /// The bool argument is ignored; the group's current selection is parsed and stored.
    /// </summary>
    public void onMaxscoreChange(bool b)
    {
      if (m_model == null)
      {
        return;
      }

      (m_model as VELDETOBuraConvention).m_maxScore = LGCommon.stringToInt(m_maxscoreSelectable.selectedValue());
    }

    /// <summary>
    /// Face-down and win-by-bura are set from the same selection, so they always change together
    /// from this screen.
    /// </summary>
    public void onFacedownChange(bool b)
    {
      if (m_model == null)
      {
        return;
      }

      (m_model as VELDETOBuraConvention).m_facedown = LGCommon.stringToInt(m_facedownSelectable.selectedValue());
      (m_model as VELDETOBuraConvention).m_winbura = LGCommon.stringToInt(m_facedownSelectable.selectedValue());
    }


  }
}
