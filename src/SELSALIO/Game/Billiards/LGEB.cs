/*
 * Event names shared by the billiards code. Each one is a path-like string under
 * /event/billiards/, and a sender and its subscribers meet only through the same string, so
 * changing a value cuts them apart.
 */
namespace SELSALIO.Game.Billiards
{
    public class LGEB
    {
        //--------------------------------------------
        public const string eTurnSend       = "/event/billiards/turn/send";
        /// <summary>
        /// LGABilliards subscribes to eTurnSend above. It sends eTurnMake with a user node,
        /// eBoardData with a board node, eTurnOfferMy with a turn node and eTurnOffer with a user
        /// node.
        /// </summary>
        public const string eTurnMake       = "/event/billiards/turn/make";
        public const string eBoardData      = "/event/billiards/board/data";
        public const string eTurnOfferMy    = "/event/billiards/turn/offer/my";
        public const string eTurnOffer      = "/event/billiards/turn/offer";
        public const string eStrengthSet    = "/event/billiards/strength/set";
        public const string eStrengthSetOther= "/event/billiards/strength/set/other";

        //-----------------------------------------------------------
        public const string eModelChange       = "/event/billiards/model/change";

        //-----------------------------------------------------------
        public const string eChangeTableEdgeAndKiy= "/event/billiards/change/table/edge/kiy";

        //-----------------------------------------------------------
        public const string eDrawHitStart      = "/event/billiards/draw/hit/start";
        /// <summary>
        /// The constant is named eBallMoveStart, but its string ends in "ball/move", with no
        /// "start" segment.
        /// </summary>
        public const string eBallMoveStart     = "/event/billiards/draw/ball/move";
        public const string eDrawHitEnd        = "/event/billiards/draw/hit/end";

        //-----------------------------------------------------------
        public const string eGameEnd        = "/event/billiards/game/end";

        //-----------------------------------------------------------
        public const string eShowGame        = "/event/billiards/show/game";
    }
}
