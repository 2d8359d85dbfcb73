using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game
{
  /// <summary>
  /// Casino variant: the same turn relay as the board base, plus joining and leaving places, with
  /// no surrender, draw or round voting.
  /// </summary>
  public abstract class LGGameCentralizedCasino : LGAGame, ILGGameCasinoCentralized1, ILGGameCasinoCentralized2
  {
    /// <summary>
    /// Null when the root is not an LGAdapterCasino; the forwarding methods then do nothing.
    /// </summary>
    public LGAdapterCasino root { get { return m_root as LGAdapterCasino; } }

    //***************************************
    // Server responses
    //***************************************

    // turn offer accepted
    protected virtual void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
    {
    }

    // game offer accepted
    protected virtual void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
    {
    }

    // turn offer canceled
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

    //***************************************
    // Root ILGGameCasinoCentralized1 implementation
    //***************************************

    // if accepted
    public void rootTurnOffer(LGData data, VELDETOPlace place)
    {
      // offer callback
      onTurnOffer(null, data, place);

      // set offer in model
      VELDETOGamePlace mx = m_model.placeById(place.m_id);
      // The hook runs before the model changes, so overrides see the state from before the offer.
      m_model.turnOffer(mx);
    }

    // if accepted
    public void rootTurnOffers(LGData data, List<VELDETOPlace> places)
    {
      // offers callback
      onTurnOffers(null, data, places);

      // offers to list
      ArrayList mxPlaces = new ArrayList();
      // Model places are listed in the server's order, one for each place received.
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
      // The cancel succeeds in the model only when error is null.
      m_model.turnOfferCancel(error == null, mx);
    }

    // if accepted
    public void rootTurnMake(LGError error, LGData data, VELDETOPlace place)
    {
      // make turn callback
      onTurnMake(error, data, place);

      // commit turn in model
      if (place != null)
      {
        // A response without a place still reaches the hook, but the model commit is skipped.
        VELDETOGamePlace mx = m_model.placeById(place.m_id);
        m_model.turnMake(error == null, mx);
      }
    }

    // if accepted
    public void rootTurnMake(LGData data)
    {
      // make turn callback
      onTurnMake(null, data);

      // commit turn in model
      m_model.turnMake(true);
    }

    //***************************************
    // Lobby ILGGameCasinoCentralized2 implementation
    //***************************************

    // from user
    public void gameTurnMake(LGData data)
    {
      if (root != null)
      {
        root.gameTurnMake(data);
      }
    }

    // from user
    public void gamePlaceJoin(LGData data)
    {
      if (root != null)
      {
        root.gamePlaceJoin(data);
      }
    }

    // from user
    public void gamePlaceLeave(LGData data)
    {
      if (root != null)
      {
        root.gamePlaceLeave(data);
      }
    }
  }
}
