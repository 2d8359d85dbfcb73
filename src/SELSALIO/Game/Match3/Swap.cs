namespace SELSALIO.Game.Match3
{
    /// <summary>
    /// The two cells of one move, first (fx, fy) and second (sx, sy), as sent to the script.
    /// </summary>
    public struct Swap
    {
        public int fx;
        public int fy;
        public int sx;
        public int sy;

        public Swap(int fx_, int fy_, int sx_, int sy_)
        {
            fx = fx_;
            fy = fy_;
            sx = sx_;
            sy = sy_;
        }
    }
}
