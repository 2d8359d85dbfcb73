/*
 * Defines the Yahtzee model and the event paths that the adapter uses to report to the screens.
 * The model makes one seat per table place, picking the subtype by whether the place belongs to
 * the local player. It resets itself through clear when a player enters or leaves and when a round
 * or game ends.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Modules.Prefab;
using SELSALIO.Game.Common.Context;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Yahtzee
{
    /// <summary>
    /// Event path constants. Each turn offer and turn result comes in a My and an Other form,
    /// matching the seat branches in LGAYahtzee.
    /// </summary>
    public class LGEY
    {
        public const string eRoundBegin = "/event/Yahtzee/round/begin";
        public const string eRoundEnd = "/event/Yahtzee/round/end";

        public const string eTurnSendThrow = "/event/Yahtzee/turn/send/throw";
        public const string eTurnSendCategory = "/event/Yahtzee/turn/send/category";

        public const string eTurnOfferMy = "/event/Yahtzee/turn/offer/my";
        public const string eTurnMakeThrowMy = "/event/Yahtzee/turn/make/throw/my";
        public const string eTurnMakeCategoryMy = "/event/Yahtzee/turn/make/category/my";

        public const string eTurnOfferOther = "/event/Yahtzee/turn/offer/other";
        public const string eTurnMakeThrowOther = "/event/Yahtzee/turn/make/throw/other";
        public const string eTurnMakeCategoryOther = "/event/Yahtzee/turn/make/category/other";

        public const string eContext = "/event/Yahtzee/context";
    }

    //=======================================================================
    public class VELDETOYahtzee : VELDETOGame
    {
        //===========================================================
        public static string[] COMBINATIONS = new string[]
        {
            "aces",
            "twos",
            "threes",
            "fours",
            "fives",
            "sixes",
            "three",
            "four",
            "fullhouse",
            "smallstraight",
            "largestraight",
            "yahtzee",
            "chance"
        };

        //==================================================
        public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            // Picks the seat class. The local player gets VELDETOYahtzeePlaceMy so the screens can
            // tell it apart.
            VELDETOGamePlace p;
            // A null place gets a seat with id 0 and no user; the place passed along to it is
            // itself null.
            if (place == null)
            {
                p = new Place.VELDETOYahtzeePlace(0, place, null);
            }
            else if (place.isMyPlace())
            {
                p = new Place.VELDETOYahtzeePlaceMy (place.m_id, place, place.m_user);
            }
            else
            {
                p = new Place.VELDETOYahtzeePlace (place.m_id, place, place.m_user);
            }
            // Every seat is linked back to this model before it is returned.
            p.m_game = this;
            return p;
        }
        //==================================================
        protected sealed override bool onCreate()
        {
            return base.onCreate();
        }
        //--------------------------------------------------
        protected override void onEnterAsPlayer(VELDETOGameContext c)
        {
            base.onEnterAsPlayer(c);
            // clear runs after the base step, so an entering player starts from a cleared model.
            clear();
        }

        protected override void onContext(VELDETOGameContext context)
        {
        }

        //--------------------------------------------------
        protected override void onClear()
        {
            this.isRoundRun ();
        }
        //--------------------------------------------------
        protected sealed override void onGameBegin(bool begin)
        {
            base.onGameBegin(begin);
        }
        //--------------------------------------------------
        protected sealed override void onGameEnd(VELDETOGameResult result)
        {
            // Both end paths call clear(1f), while the enter and leave paths call clear with no
            // argument.
            clear(1f);
        }
        //--------------------------------------------------
        protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
        {
            clear(1f);
        }
        //--------------------------------------------------
        protected sealed override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {
            clear ();
        }
        //--------------------------------------------------
        public void onOptions()
        {
        }
    }
}
