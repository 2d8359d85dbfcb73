/*
 * Piece type for this game: a thin subclass of VELDETOShashka that keeps its id and is created
 * through the static shashka factory.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shashki
{
    public class VELDETOShashkiShashka : VELDETOShashka
    {
        public VELDETOShashkiShashka(int sid, int color) : base(sid, color)
        {
            m_id = sid;
        }

        public static VELDETOShashkiShashka shashka(int type, int color)
        {
            return new VELDETOShashkiShashka(type, color);
        }
    }
}
