/*
 * Connects a single-player slot game to the event bus and the slot adapter. Turns from the view
 * arrive as turn_send and go to the adapter through gameTurnMake. Server replies come back through
 * the root methods: onTurnOffers publishes offered turns or bonuses as turn_offer, and onTurnMake
 * publishes results as turn_recv, before the model is updated. Table data is republished as
 * context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game
{
  public abstract class LGGameCentralizedSlot : LGAGame, ILGGameSlotCentralized1, ILGGameSlotCentralized2
  {
    /// <summary>
    /// Fixed event paths; assigning any of them throws at runtime.
    /// </summary>
    public string eventContext { get { return "/event/slots/context"; } set { throw new Exception("try to set constant"); } }
    public string eventTurnOffer { get { return "/event/slots/turn_offer"; } set { throw new Exception("try to set constant"); } }
    public string eventTurnSend { get { return "/event/slots/turn_send"; } set { throw new Exception("try to set constant"); } }
    public string eventTurnRecv { get { return "/event/slots/turn_recv"; } set { throw new Exception("try to set constant"); } }

    protected override bool onCreate()
    {
      // Subscribes only after the base has created successfully; otherwise no handler is
      // registered and false is returned.
      if (!base.onCreate()) return false;

      eventSign(eventTurnSend, onTurnSend);

      return true;
    }

    protected override void onDestroy()
    {
      // Undoes the onCreate subscription before base teardown.
      eventUnsign(eventTurnSend, onTurnSend);

      base.onDestroy();
    }

    public LGAdapterSlot root { get { return m_root as LGAdapterSlot; } }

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
      // для оферов нет события, здесь единственная возможность послать оффер

      // user list
      LGData users = data.node("users");
      // With no users node nothing is published; rootTurnOffers still updates the model
      // afterwards.
      if (users == null)
      {
        return;
      }
      for (int n = 0; n < users.nodeCount(); n++)
      {
        LGData user = users.node(n);
        // Children not named user are skipped, but n still advances, which keeps the index aligned
        // with places.
        if (user.isName("user"))
        {
          LGData pd = user.node("place");
          if (pd != null)
          {
            // The n-th child of users matches places[n]: the adapter builds places from every
            // child of users, in order.
            VELDETOPlace place = places[n];
            VELDETOGamePlace mx = m_model.placeById(place.m_id);
            if (mx != null)
            {
              // any user turn
              if (pd.isNode("turn") == true)
              {
                // A turn may only belong to the local player's place; any other place aborts with
                // an exception.
                if (mx.isMyPlace())
                {
                  eventSend(eventTurnOffer, pd);
                }
                else
                {
                  throw new Exception("Only one player in slot");
                }
              }

              // bonus
              else if (pd.isNode("bonus") == true)
              {
                // Bonus is checked only when no turn node is present, and it goes out on the same
                // turn_offer event with the whole place node as payload.
                if (mx.isMyPlace())
                {
                  eventSend(eventTurnOffer, pd);
                }
                else
                {
                  throw new Exception("Only one player in slot");
                }
              }
            }
          }
        }
      }

    }

    // marks received
    protected virtual void onTurnMake(LGError error, LGData data)
    {
      // для слота не существует
    }

    // marks of place received
    protected virtual void onTurnMake(LGError error, LGData data, VELDETOPlace place)
    {
      // A failed turn is only logged; rootTurnMake still passes the failure to the model when a
      // place is given.
      if (error != null)
      {
        logMsg("ERROR in LGASlotTemplate::onTurnMake");
        return;
      }

      // Here the user nodes sit directly under data, not under a users child as in onTurnOffers.
      for (int n = 0;n < data.nodeCount();n++)
      {
        LGData user = data.node(n);
        if (user.isName("user"))
        {
          LGData pd = user.node("place");
          if (pd != null)
          {
            // any user turn
            if (pd.node("turn") != null)
            {
              int id = pd.attrInt("id");
              // Places are looked up by position: an id attribute of 1 selects placeAt(0), and 3
              // selects placeAt(2).
              VELDETOGamePlace mx = m_model.placeAt(id-1); // server counts places from 1
              // Only the place named in the response is published; user nodes for other places are
              // ignored.
              if (mx != null && place != null && mx.m_id == place.m_id)
              {
                if (mx.isMyPlace())
                {
                  eventSend(eventTurnRecv, pd);
                }
                else
                {
                  throw new Exception("Only one player in slot");
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// The back button leaves the scene through the application navigator.
    /// </summary>
    protected override void onHardButton()
    {
      logMsg("<color=green><b>onHardButton</b></color>");
      LGApplication.app().navigator().sceneBack(false);
    }

    protected override void onAnalyseTableData(LGData data)
    {
      logMsg("<color=green><b>onAnalyseTableData</b></color> " + data.toPrettyString());
      eventSend(eventContext, data);
    }
    //***************************************
    // Root ILGGameSlotCentralized1 implementation
    //***************************************

    // if accepted
    public void rootTurnOffer(LGData data, VELDETOPlace place)
    {
      // offer callback
      onTurnOffer(null, data, place);

      // set offer in model
      VELDETOGamePlace mx = m_model.placeById(place.m_id);
      m_model.turnOffer(mx);
    }

    // if accepted
    public void rootTurnOffers(LGData data, List<VELDETOPlace> places)
    {
      // offers callback
      onTurnOffers(null, data, places);

      // offers to list
      ArrayList mxPlaces = new ArrayList();
      // Each reported place is mapped to the model's place by id, keeping the reported order.
      foreach (VELDETOPlace place in places)
      {
        VELDETOGamePlace place_mx = m_model.placeById(place.m_id);
        mxPlaces.Add(place_mx);
      }

      // set offers in model
      m_model.turnOffers(mxPlaces);
    }

    // if accepted
    public void rootTurnMake(LGError error, LGData data, VELDETOPlace place)
    {
      // make turn callback
      onTurnMake(error, data, place);

      // commit turn in model
      if (place != null && m_model != null)
      {
        // A response without a place, or with no model, commits nothing.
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
    // Lobby ILGGameSlotCentralized2 implementation
    //***************************************

    private void onTurnSend(LGEvent data)
    {
      // The payload is cast with as, so anything that is not LGData is forwarded as null.
      gameTurnMake(data.m_data as LGData);
    }

    // from user
    public void gameTurnMake(LGData data)
    {
      // Without a slot adapter the turn is dropped.
      if (root != null)
      {
        root.gameTurnMake(data);
      }
    }
  }
}
