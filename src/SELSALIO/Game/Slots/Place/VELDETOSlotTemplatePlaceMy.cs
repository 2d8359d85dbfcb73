/*
 * Model of the player's own place at a slot template table. It links to the slot template game on
 * creation and to its view when one is set, keeping both as typed references that are null when
 * the cast fails. Clearing resets the place's score to zero unless a game is running. Clearing
 * runs on creation and destruction and whenever a player enters or leaves. Role changes, turn
 * offers and turn moves have no effect here.
 */
using SELSALIO.Game.Common.Place;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Slots.Place
{
 public class VELDETOSlotTemplatePlaceMy: VELDETOGamePlace
 {
  public VELDETOSlotTemplatePlaceMy(int id, VELDETOPlace place, VELDETOUser user)
                                : base(id,place,user)
                                {
                                }

  public    VELDETOSlotTemplate    m_gameSlotTemplate;
  public    EVRONIASlotTemplatePlaceMy    m_placeSlotTemplate;

  /// <summary>
  /// Sealed, so subclasses can't change how the view reference is taken.
  /// </summary>
  protected sealed
  override void    onSetView(ILGVGamePlace view)
                  {
                  base.onSetView(view);
                  // m_placeSlotTemplate is null if the view is not an EVRONIASlotTemplatePlaceMy.
                  m_placeSlotTemplate = m_view as EVRONIASlotTemplatePlaceMy;
                  }

  protected sealed
  override bool   onCreate()
                  {
                  // m_gameSlotTemplate is null if the game is not an VELDETOSlotTemplate. Returning
                  // true lets creation go ahead.
                  m_gameSlotTemplate = m_game as VELDETOSlotTemplate;
                  clear();
                  return true;
                  }

  protected
  override void   onDestroy()
                  {
                  clear();
                  }

  protected
  override void onClear()
                  {
                  // A running game keeps its score; the score is set back to 0 only between games.
                  if( m_game.isGameRun() ) return;
                  setScoreGame(0);
                  }

  //------------------------------------------------
  protected override void onEnterAsCreator()
                        {
                        }

  protected override void onLeaveAsCreator()
                        {
                        }

  protected override void onEnterAsWaiter()
                        {
                        }

  protected override void onLeaveAsWaiter()
                        {
                        }

  protected override void onEnterAsPlayer()
                        {

                        }

  protected override void onLeaveAsPlayer()
                        {

                        }

  protected override void onEnterAsWatcher()
                        {

                        }

  protected override void onLeaveAsWatcher()
                        {

                        }

  protected override void onPlayerEnter(VELDETOGameUser user)
                        {
                        // Entering passes 0 and leaving passes 0.1. Both go through the same
                        // clearing as creation and destruction.
                        clear(0);
                        }

  protected override void onPlayerLeave(VELDETOGameUser user)
                        {
                        clear(0.1f);
                        }
  //------------------------------------------------

  protected override void onTurnOffer()
                        {

                        }

  protected override void onTurnOffer(VELDETOGamePlace place)
                        {

                        }

  protected override void onTurnMake(bool make)
                        {

                        }

  protected override void onTurnMake(bool make, VELDETOGamePlace place)
                        {

                        }

  //------------------------------------------------

 }
}
