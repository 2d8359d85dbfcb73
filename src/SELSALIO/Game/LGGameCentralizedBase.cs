using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Result;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game
{
  /// <summary>
  /// Base for board-style centralized games: the root* methods take server responses, run the
  /// matching on* hook first and then update m_model; the game* methods forward user actions to the
  /// standard adapter.
  /// </summary>
  public abstract class LGGameCentralizedBase : LGAGame, ILGGameCentralized1, ILGGameCentralized2
  {
    /// <summary>
    /// Null when m_root is missing or not an LGAdapterStandard, so every forwarding method below
    /// checks it and quietly drops the action.
    /// </summary>
    public LGAdapterStandard root { get { return m_root as LGAdapterStandard; } }

    /// <summary>
    /// Actions on round result receive.
    /// </summary>
    protected override VELDETOGameRoundResult onRoundResultReceive(LGData data)
    {
      // Builds one entry per model place with its round score and a running total of game score
      // plus round score, e.g. 120 + 30 gives 150; data is not read.
      VELDETOGameRoundResult result = new VELDETOGameRoundResult();
      foreach (VELDETOGamePlace place in m_model.m_places)
      {
        result.add(place.m_user.m_user, place.m_scoreRound, "", place.m_scoreGame + place.m_scoreRound);
      }
      return result;
    }

    //***************************************
    // Server responses
    //***************************************

    // turn offert accepted
    protected virtual void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
    {
    }

    // game offert accepted
    protected virtual void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
    {
    }

    // turn offerr canceled
    protected virtual void onTurnOfferCancel(LGError error, VELDETOPlace place)
    {
    }

    // marks received
    protected virtual void onTurnMake(LGError error, LGData data)
    {
    }

    // marks of place received
    protected virtual void onTurnMake(LGError error, LGData data, VELDETOPlace place)
    {
    }

    // surrender offered
    protected virtual void onSurrenderOffer(LGError error)
    {
    }

    // vote surrender received
    protected virtual void onSurrenderVote(LGError error, VELDETOPlace place, bool vote)
    {
    }

    // surrender executed
    protected virtual void onSurrender(LGError error)
    {
    }

    // draw offered
    protected virtual void onDrawOffer(LGError error, VELDETOPlace place)
    {
    }

    // drawvote received
    protected virtual void onDrawVote(LGError error, VELDETOPlace place, bool vote)
    {
    }

    // draw executed
    protected virtual void onDraw(LGError error)
    {
    }

    //***************************************
    // Root ILGGameCentralized1 implementation
    //***************************************

    // if accepted
    public void rootTurnOffer(LGData data, VELDETOPlace place)
    {
      // offer callback
      onTurnOffer(null, data, place);

      // set offer in model
      VELDETOGamePlace mx = m_model.placeById(place.m_id);
      // The hook runs before the model is updated, so overrides still see the state from before
      // the offer.
      m_model.turnOffer(mx);
    }

    // if accepted
    public void rootTurnOffers(LGData data, List<VELDETOPlace> places)
    {
      // offers callback
      onTurnOffers(null, data, places);

      // offers to list
      ArrayList mxPlaces = new ArrayList();
      // The model list keeps the server's order of places; an id the model lacks adds whatever
      // placeById returns for it.
      foreach (VELDETOPlace place in places)
      {
        VELDETOGamePlace place_mx = m_model.placeById(place.m_id);
        mxPlaces.Add(place_mx);
      }

      // set offers in model
      m_model.turnOffers(mxPlaces);
    }

    // if canceled
    public void rootTurnOfferCancel(LGError error, VELDETOPlace place)
    {
      // offer cancel callback
      onTurnOfferCancel(error, place);

      // set offer cancel in model
      VELDETOGamePlace mx = m_model.placeById(place.m_id);
      // A non-null error is passed as a failed cancel rather than skipped, so the model is still
      // told about it.
      m_model.turnOfferCancel(error == null, mx);
    }

    // if accepted
    public void rootTurnMake(LGError error, LGData data, VELDETOPlace place)
    {
      // make turn callback
      onTurnMake(error, data, place);

      // commit turn in model
      // A turn response without a place commits the turn without a place, as rootTurnMake(data)
      // does.
      if (place == null)
      {
        m_model.turnMake(error == null);
        return;
      }
      VELDETOGamePlace mx = m_model.placeById(place.m_id);
      m_model.turnMake(error == null, mx);
    }

    // if accepted
    public void rootTurnMake(LGData data)
    {
      // make turn callback
      onTurnMake(null, data);

      // commit turn in model
      m_model.turnMake(true);
    }

    // in the model
    public void rootSurrenderOffer(LGError error)
    {
      // surrender offer callback
      onSurrenderOffer(error);

      // offer surrender in model
      m_model.surrenderOffer();
    }

    // in the model
    public void rootDrawOffer(LGError error, VELDETOPlace place)
    {
      // draw offer callback
      onDrawOffer(error, place);

      // offer draw in model
      m_model.drawOffer(error == null);
    }

    // in the model
    public void rootDrawAccept(LGError error, VELDETOPlace place)
    {
      // draw vote callback
      onDrawVote(error, place, true);

      // vote draw in model
      VELDETOGamePlace mx = m_model.placeById(place.m_id);
      // The vote reaches the model even when error is set; only the hook gets the error.
      m_model.drawVote(mx, true);
    }

    // in the model
    public void rootDrawDecline(LGError error, VELDETOPlace place)
    {
      // draw vote callback
      onDrawVote(error, place, false);

      // vote draw in model
      VELDETOGamePlace mx = m_model.placeById(place.m_id);
      m_model.drawVote(mx, false);
    }

    /// <summary>
    /// The finish responses are accepted for the interface but have no effect on this table.
    /// </summary>
    public void rootFinishOffer(LGError error, VELDETOPlace place)
    {
    }

    public void rootFinishAccept(LGError error, VELDETOPlace place)
    {
    }

    public void rootFinishDecline(LGError error, VELDETOPlace place)
    {
    }

    //***************************************
    // Lobby ILGGameCentralized2 implementation
    //***************************************

    // from user
    public override void gameRoundAccept()
    {
      // The user action is dropped when no standard adapter is attached.
      if (root != null)
      {
        root.gameRoundAccept();
      }
    }

    // from user
    public override void gameRoundDecline()
    {
      if (root != null)
      {
        root.gameRoundDecline();
      }
    }

    // from user
    public void gameTurnMake(LGData data)
    {
      if (root != null)
      {
        root.gameTurnMake(data);
      }
    }

    // from user
    public void gameTurnOfferCancel(VELDETOPlace place)
    {
      if (root != null)
      {
        root.gameTurnOfferCancel(place);
      }
    }

    // from user
    public override void gameAccept()
    {
      if (root != null)
      {
        root.gameAccept();
      }
    }

    // from user
    public void gameVotingSurrender()
    {
      if (root != null)
      {
        root.gameVotingSurrender();
      }
    }

    // from user
    public void gameVotingDraw()
    {
      if (root != null)
      {
        root.gameVotingDraw();
      }
    }

    // from user
    public override void gameVotingAccept()
    {
      if (root != null)
      {
        root.gameVotingAccept();
      }
    }

    // from user
    public override void gameVotingDecline()
    {
      if (root != null)
      {
        root.gameVotingDecline();
      }
    }

    // from user
    public override void gameSurrender()
    {
      // Surrender and draw always go through a vote; there is no direct path to the server.
      gameVotingSurrender();
    }

    // from user
    public override void gameDraw()
    {
      gameVotingDraw();
    }
  }
}
