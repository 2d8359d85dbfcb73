/*
 * Billiards game model: it builds seat objects, sets up the shared table parameters and resets its
 * break value. onCreate clears state and creates a VELDETOBilliardsParam, whose init makes it the
 * static instance that the billiards code reads. onClear and onRoundBegin both reset m_maxBreak to
 * 147 and broadcast a model-change event carrying this game.
 */
using UnityEngine;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Billiards.Place;
using SELSALIO.Game.Billiards.Context;

namespace SELSALIO.Game.Billiards
{
    public class VELDETOBilliards : VELDETOGame
    {
        // 自分がブレイクしたこの試合で最大の得点
        public int m_maxBreak;

        public VELDETOBilliardsParam m_param = null;

        /// <summary>
        /// The handle returned here selects the table and ball constants in
        /// VELDETOBilliardsParam.init.
        /// </summary>
        public string handle()
        {
            return m_adapterHelper.gameHandle();
        }

        public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            VELDETOGamePlace gamePlace;

            // A null place still gets a seat object, with id 0 and no user. The other branches
            // copy the place's id and user, and every result gets this game as its owner.
            if (place == null)
            {
                gamePlace = new VELDETOBilliardsPlace(0, place, null);
            }
            else if (place.isMyPlace())
            {
                // 自分の座席
                gamePlace = new VELDETOBilliardsPlace(place.m_id, place, place.m_user);
            }
            else
            {
                gamePlace = new VELDETOBilliardsPlace(place.m_id, place, place.m_user);
            }
            gamePlace.m_game = this;
            return gamePlace;
        }

        protected sealed override bool onCreate()
        {
            clear();
            m_param = new VELDETOBilliardsParam();
            m_param.create();
            m_param.init(this);

            return true;
        }

        protected sealed override void onContext(VELDETOGameContext context)
        {
            // Expects a VELDETOBilliardsContext; places whose id is missing from m_dataUsers are
            // skipped.
            VELDETOBilliardsContext ctxt = context as VELDETOBilliardsContext;
            int id;

            foreach (VELDETOGamePlace p in m_places)
            {
                id = p.m_id;
                if (ctxt.m_dataUsers.ContainsKey(id) == false)
                {
                    continue;
                }
                _ = ctxt.m_dataUsers[id];
            }
        }

        protected sealed override void onDestroy()
        {
            clear();
        }

        protected sealed override void onClear()
        {
            m_maxBreak = 147;

            eventSend("/event/billiards/model/change", this, 0L);
        }

        protected sealed override void onRoundBegin(bool begin)
        {
            m_maxBreak = 147;

            eventSend("/event/billiards/model/change", this, 0L);
        }

        protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
        {
        }

        protected sealed override void onGameEnd(VELDETOGameResult result)
        {
            clear(1.5f);
        }
    }
}
