/*
 * Game controller for the slot template, built on LGGameCentralizedSlot. onCreate() discards any
 * view and model left from before. It then creates a VELDETOSlotTemplate model, loads the game
 * view from the window, and lets the base class finish creation. Received convention and context
 * data are turned into the template's own convention and context types. Entering and leaving a
 * table as creator pass through to the base class. The waiter, player and watcher callbacks are
 * sealed and empty.
 */
using System.Runtime.ExceptionServices;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common;

using SELSALIO.Game.Slots.Convention;
using SELSALIO.Game.Slots.Context;
using SELSALIO.Game.Slots.Place;
using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;


namespace SELSALIO.Game.Slots
{
    public class LGASlotTemplate : LGGameCentralizedSlot
    {
        #region Events
        protected override bool onCreate()
        {
            // A view still present is logged as an error and destroyed through the window before a
            // new one is loaded.
            if (m_view != null)
            {
                logErr("onCreate% view is not null", "red");
                window.destroyGameView();
                m_view = null;
            }
            // A leftover model is likewise logged, destroyed and replaced.
            if (m_model != null)
            {
                logErr("onCreate% model is not null", "red");
                m_model.destroy();
                m_model = null;
            }
            logMsg("LGASlotTemplate:: normal create");
            m_model = new VELDETOSlotTemplate();
            // window must be an EVRONIAGameWindow; with any other type the as-cast yields null and
            // this call throws a NullReferenceException.
            m_view = (window as EVRONIAGameWindow).LoadGameView();
            // The model and view are already assigned when base.onCreate() runs. If it fails, they
            // stay assigned and false is returned.
            if (!base.onCreate())
            {
                return false;
            }

            return true;
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            // The convention is created for this game's handle and then filled from the received
            // data.
            VELDETOSlotTemplateConvention c = new VELDETOSlotTemplateConvention(gameHandle());
            c.loadConvention(data);
            return c;
        }

        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            // The context is built from the data alone, with null as its first argument.
            return new VELDETOSlotTemplateContext(null, data);
        }

        protected sealed override void onAnalyseTableData(LGData data)
        {
            base.onAnalyseTableData(data);
        }

        protected override int onIntention(int intention)
        {
            return base.onIntention(intention);
        }

        /// <summary>
        /// Entering and leaving as creator only defer to the base class, but being sealed,
        /// subclasses cannot change them.
        /// </summary>
        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }
        protected sealed override void onLeaveAsCreator(LGError error)
        {
            base.onLeaveAsCreator(error);
        }

        /// <summary>
        /// This override and the other waiter, player and watcher callbacks are sealed and empty,
        /// so those table events change nothing for this game.
        /// </summary>
        protected sealed override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data)
        {
        }

        protected sealed override void onLeaveAsWaiter(LGError error)
        {
        }

        protected sealed override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data)
        {
        }
        protected sealed override void onLeaveAsPlayer(LGError error)
        {
        }

        protected sealed override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data)
        {
            
        }
        protected sealed override void onLeaveAsWatcher(LGError error)
        {
        }


        protected sealed override void onWaiterEnter(LGError error, VELDETOUser user)
        {
        }

        protected sealed override void onWaiterLeave(LGError error, VELDETOUser user)
        {
        }

        protected sealed override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place)
        {
        }

        protected sealed override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place)
        {
        }
        


        protected sealed override void onWatcherEnter(LGError error, VELDETOUser user)
        {
        }

        protected sealed override void onWatcherLeave(LGError error, VELDETOUser user)
        {
        }
        #endregion

    }
}
