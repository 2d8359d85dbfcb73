/*
 * Acts as the shared base for games driven by an external adapter. It connects the adapter's
 * server notifications to the game model, and the view's user actions back to the adapter. Each
 * root* method first calls a protected virtual on* hook with the server payload, and only then
 * moves m_model through the matching transition, so a subclass hook sees the model before the
 * change. The game* methods go the other way and forward to root when one is attached. Round
 * results are built from the per-seat round and game scores kept in the model.
 */
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Modules;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Modules.Prefab;

using System.Collections;
using System.Collections.Generic;

namespace SELSALIO.Game
{
    public abstract class LGGameExternalBase : LGAGame, ILGGameExternal1, ILGGameExternal2
    {
        /// <summary>
        /// Cast with as, so root is null whenever m_root is not an LGAdapterExternal; the game*
        /// forwarders test for that and then do nothing.
        /// </summary>
        public LGAdapterExternal root { get { return m_root as LGAdapterExternal; } }

        //==============================================================================
        // on game events
        // --------------------------------------
        protected override VELDETOGameRoundResult onRoundResultReceive (LGData data)
        {
            VELDETOGameRoundResult result = new VELDETOGameRoundResult ();

            // One row per model place, in m_model.m_places order, and the payload is not read. The
            // fourth argument is the running total: m_scoreGame 40 plus m_scoreRound 12 gives 52.
            // Both text fields stay empty.
            foreach (VELDETOGamePlace place in m_model.m_places)
            {
                result.add (place.m_user.m_user, place.m_scoreRound, "", place.m_scoreGame + place.m_scoreRound, "");
            }
            return result;
        }
        //--------------------------------------
        protected virtual void onTurnOffer(LGError error, LGData data, VELDETOPlace place) { }
        /// <summary>
        /// Hooks that subclasses override to read the server payload; error is the server's error
        /// object, or null on success, and these base versions do nothing.
        /// </summary>
        protected virtual void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places) { }
        protected virtual void onTurnOfferCancel(LGError error, VELDETOPlace place) { }
        protected virtual void onTurnMake(LGError error, LGData data) { }
        protected virtual void onTurnMake(LGError error, LGData data, VELDETOPlace place) { }
        protected virtual void onSurrenderOffer(LGError error) { }
        protected virtual void onSurrenderVote(LGError error, VELDETOPlace place, bool vote) { }
        protected virtual void onSurrender(LGError error) { }
        protected virtual void onDrawOffer(LGError error, VELDETOPlace place) { }
        protected virtual void onDrawVote(LGError error, VELDETOPlace place, bool vote) { }
        protected virtual void onDraw(LGError error) { }
        //--------------------------------------
        public void rootTurnOffer(LGData data, VELDETOPlace place)
        {
            onTurnOffer(null, data, place);

            // The incoming place is resolved to the model's own seat by m_id before the model is
            // told about the offer.
            VELDETOGamePlace p = m_model.placeById(place.m_id);
            m_model.turnOffer(p);
        }
        //--------------------------------------
        public void rootTurnOffers(LGData data, List<VELDETOPlace> places)
        {
            onTurnOffers(null, data, places);

            // Each incoming place is mapped by id to its model seat, keeping the order of places,
            // and the whole set is offered in one call.
            ArrayList targets = new ArrayList ();

            foreach (VELDETOPlace p in places)
            {
                targets.Add (m_model.placeById(p.m_id));
             }
                
            m_model.turnOffers(targets);
        }
        //--------------------------------------
        public void rootTurnOfferCancel(LGError error, VELDETOPlace place)
        {
            onTurnOfferCancel(error, place);

            VELDETOGamePlace p = m_model.placeById(place.m_id);
            // A null error becomes the success flag, so a failed cancel still reaches the model,
            // with false.
            m_model.turnOfferCancel(error == null, p);
        }
        //--------------------------------------
        public void rootTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            // The hook runs even when error is set; the model calls below then get false as their
            // success flag.
            onTurnMake(error, data, place);

            // A turn response without a place commits the turn without a place, as
            // rootTurnMake(data) does.
            if (place == null)
            {
                m_model.turnMake(error == null);
                return;
            }
            VELDETOGamePlace p = m_model.placeById(place.m_id);
            m_model.turnMake(error == null, p);
        }
        //--------------------------------------
        public void rootTurnMake(LGData data)
        {
            onTurnMake(null, data);
            // This overload has no error argument, so the turn is always committed as successful.
            m_model.turnMake(true);
        }
        //--------------------------------------
        public void rootSurrenderOffer(LGError error)
        {
            onSurrenderOffer(error);

            // The error goes only to the hook; the model call is made whatever its value.
            m_model.surrenderOffer();
        }
        //--------------------------------------
        public void rootDrawOffer(LGError error, VELDETOPlace place)
        {
            onDrawOffer(error, place);

            // The success flag again comes from the error, and place reaches only the hook.
            m_model.drawOffer(error == null);
        }
        //--------------------------------------
        public void rootDrawAccept(LGError error, VELDETOPlace place)
        {
            // Accept and decline share the onDrawVote hook and drawVote, differing only in the
            // vote flag.
            onDrawVote(error, place, true);

            VELDETOGamePlace p = m_model.placeById(place.m_id);
            m_model.drawVote(p, true);
        }
        //--------------------------------------
        public void rootDrawDecline(LGError error, VELDETOPlace place)
        {
            onDrawVote(error, place, false);

            VELDETOGamePlace p = m_model.placeById(place.m_id);
            m_model.drawVote(p, false);
        }
        //--------------------------------------
        public void rootFinishOffer(LGError error, VELDETOPlace place)
        {

        }
        //--------------------------------------
        public void rootFinishAccept(LGError error, VELDETOPlace place)
        {
          
        }
        //--------------------------------------
        public void rootFinishDecline(LGError error, VELDETOPlace place)
        {
        }
        //==============================================================================
        // on events from game view
        // --------------------------------------
        public override void gameRoundAccept ()
        {
            if (root != null)
            {
                root.gameRoundAccept ();
            }
  
        }
        //--------------------------------------
        public override void gameRoundDecline ()
        {
            if (root != null)
            {
                root.gameRoundDecline ();
            }
        }
        //--------------------------------------
        public void gameTurnMake(LGData data)
        {
            if (root != null)
            { 
                root.gameTurnMake (data);
            }
        }
        //--------------------------------------
        public void gameTurnOfferCancel(VELDETOPlace place)
        {
            if (root != null)
            {
                root.gameTurnOfferCancel (place);
            }
        }
        //--------------------------------------
        public override void gameAccept ()
        {
            if (root != null)
            {
                root.gameAccept ();
            }
        }
        //--------------------------------------
        public void gameVotingSurrender()
        {
            if (root != null)
            {
                root.gameVotingSurrender ();
            }
        }
        //--------------------------------------
        public void gameVotingDraw()
        {
             if (root != null)
            {
                root.gameVotingDraw ();
            }
        }
        //--------------------------------------
        public override void gameVotingAccept ()
        {
            if (root != null)
            {
                root.gameVotingAccept ();
            }
        }
        //--------------------------------------
        public override void gameVotingDecline ()
        {
            if (root != null)
            {
                root.gameVotingDecline ();
            }
        }

        //--------------------------------------
        public override void gameSurrender()
        {
            // Surrender and draw requests from the view open a vote through the adapter rather
            // than ending the game here.
            gameVotingSurrender ();
        }
        //--------------------------------------
        public override void gameDraw()
        {
            gameVotingDraw ();
        }
        //--------------------------------------
        public void sendTestCmd(string cmd)
        {
            // Unlike the forwarders above, this and sendGameJoinEx use root without a null check,
            // so an external adapter must be attached before they are called.
            root.sendTestCmd(cmd);
        }

        //--------------------------------------
        public void sendGameJoinEx()
        {
            root._sendGameJoinEx();
        }

        protected virtual void onGameBeginEx(LGError error, LGData data) { }

        //--------------------------------------
        public void rootContextExternal(LGError error, LGData dataContext)
        {
            // Context data from the adapter reaches subclasses only through this hook; the base
            // class keeps nothing from it.
            onContextExternal(error, dataContext);
        }

        protected virtual void onContextExternal(LGError error, LGData data)
        { 
        }
    } // class LGGameExternalBase
}
