/*
 * Convention for the slot template that fixes every table option to a single choice and writes
 * fixed table attributes when saved. The constructor fills each option list with one entry and
 * takes the current value from element 0, so there is nothing to pick. Loading is left wholly to
 * the base class, and no fields are offered for display.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Slots.Convention
{
 public class VELDETOSlotTemplateConvention : VELDETOGameConvention
 {
  public VELDETOSlotTemplateConvention(string name)
                                  : base(name)
                                  {
                                  m_placesList.Clear();
                                  m_placesList.Add(1);
                                  m_placeCount = m_placesList[0];

                                  m_chipCount = 1;
                                  m_chipPrice = 100;
                                  m_betsList.Clear();
                                  // One chip at price 100 gives a single allowed bet of 100 (100 ×
                                  // 1).
                                  m_betsList.Add(m_chipPrice*m_chipCount);
                                  m_bet=m_betsList[0];

                                  m_timesList = new List<string>();
                                  m_timesList.Add(localizable("game.game_speed_normal","Normal"));

                                  m_timeTurnList.Clear();
                                  m_timeTurnList.Add(0);
                                  m_timeTurn=m_timeTurnList[0];

                                  m_timeGameList.Clear();
                                  m_timeGameList.Add(0);
                                  m_timeGame=m_timeGameList[0];
                                  }

  //----------------------------------------------
  public override bool loadConvention(LGData d)
                  {
                  if( !base.loadConvention(d) ) return false;
                  return true;
                  }

  public override LGData saveConvention(bool filter=false)
                  {
                  // The filter argument is ignored; the base class always gets false, so the full
                  // data set is saved.
                  LGData r = base.saveConvention(false);
                  if( r == null ) return null;

                  // Fixed values are appended after the base attributes: sides swap, no insurance,
                  // one-player teams and an empty team list.
                  r.attrAddInt("swapsides",1);
                  r.attrAddInt("insurance",0);
                  r.attrAddInt("team_size",1);
                  r.attrAddStr("teams","");
                  return r;
                  }

  public override void useDefault()
                  {
                  base.useDefault();
                  }

  public override System.Collections.Generic.Dictionary<string, string> displayableFields()
                  {
                  return new System.Collections.Generic.Dictionary<string, string>();
                  }

 }
}
