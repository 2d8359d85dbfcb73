using System.Collections.Generic;

namespace SELSALIO.Game.Match3
{
    /// <summary>
    /// Model of the standalone match-3 game: the board rules of VELDETOMatch3ModelBase with the
    /// script's board, its cached colours and variants, the bet price and "/event/m3/" events.
    /// </summary>
    public class VELDETOMatch3Model : VELDETOMatch3ModelBase
    {
        protected LGAMatch3 m_lgaMatch3;
        protected float m_price;
        protected bool m_isInitOutBoard;
        protected List<int> m_cachedVariant;
        protected int m_indexStep;
        protected Swap m_swap;
        protected VELDETOCalcIndex m_calcIndex = new VELDETOCalcIndex();

        public VELDETOMatch3Model(LGAMatch3 lgaMatch3) : base("/event/m3/", 9)
        {
            m_lgaMatch3 = lgaMatch3;
            m_price = lgaMatch3 != null ? lgaMatch3.m_price : 1;
            roundReset(m_steps, 0);
        }

        /// <summary>
        /// Board size, number of colours and steps of a round for the game handle.
        /// </summary>
        public void initBaseParam(int width, int height, int colors, int steps)
        {
            sizeSet(width, height);
            m_colors = colors;
            m_steps = steps;
            m_step = steps;
        }

        /// <summary>
        /// A new or restored round: price of a score unit, steps left, score so far, the board
        /// (null keeps the current one) and the cached colours and variants the fills follow.
        /// </summary>
        public void initParam(float price, int steps, int score, int[,] board, List<int> cachedColors, List<int> cachedVariant)
        {
            m_price = price;
            roundReset(steps, score);
            m_cachedColors = cachedColors;
            m_cachedVariant = cachedVariant;
            m_colorIndex = 0;
            m_indexStep = 0;
            if (board != null)
                initBoard(board);
        }

        public void initBoard(int[,] board)
        {
            gridFromCodes(board);
            m_isInitOutBoard = true;
            eventSend(LGEM.eModelFillBoard, this);
        }

        public bool isInitOutBoard() { return m_isInitOutBoard; }
        public float price() { return m_price; }
        public float win() { return m_score * m_price; }
        public int pointWin() { return m_lgaMatch3 != null ? m_lgaMatch3.m_pointWin : 100; }
        public int multi() { return VELDETOMatch3Combination.MULTI(m_levelMax); }
        public Swap swap() { return m_swap; }
        public int indexStep() { return m_indexStep; }

        public VELDETOMatch3Cell get(int x, int y)
        {
            if (!isIn(x, y))
                return VELDETOMatch3Cell.NEW_NOT_CELL();
            return new VELDETOMatch3Cell(m_grid.c[y * m_width + x], m_grid.f[y * m_width + x]);
        }

        public VELDETOMatch3Board board() { return boardMake(m_grid); }
        public VELDETOMatch3Board boardStart() { return boardMake(m_gridStart); }
        public VELDETOMatch3Board boardEndStep() { return boardMake(m_gridEndStep); }

        /// <summary>
        /// Plays a move. The fill index comes from VELDETOCalcIndex for this swap and step: of its
        /// three candidates the step's cached variant picks by outcome, 0 the lowest scoring, 2 the
        /// highest.
        /// </summary>
        public bool swapBallsWithDifficulty(int fx, int fy, int sx, int sy)
        {
            int stepNo = m_steps - m_step + 1;
            int[] index = m_calcIndex.calcIndex(fx * 1000 + fy * 100 + sx * 10 + sy, stepNo);
            int variant = (m_cachedVariant != null && m_cachedVariant.Count > 0) ? m_cachedVariant[(stepNo - 1) % m_cachedVariant.Count] % 3 : 0;

            int[] scores = new int[index.Length];
            for (int k = 0; k < index.Length; k++)
            {
                m_colorIndex = index[k];
                List<object> results = turnCalc(m_grid, fx, fy, sx, sy, out Grid end);
                if (results == null)
                    return false;
                foreach (object r in results)
                    scores[k] += resultScore(r);
            }
            int[] order = new int[] { 0, 1, 2 };
            System.Array.Sort((int[])scores.Clone(), order);
            m_indexStep = index[order[variant]];
            m_colorIndex = m_indexStep;
            m_swap = new Swap(fx, fy, sx, sy);
            return turnMake(fx, fy, sx, sy);
        }

        protected VELDETOMatch3Board boardMake(Grid g)
        {
            if (g == null)
                return null;
            VELDETOMatch3Board b = new VELDETOMatch3Board(m_width, m_height);
            for (int y = 0; y < m_height; y++)
                for (int x = 0; x < m_width; x++)
                    b.setCell(x, y, g.c[y * m_width + x], g.f[y * m_width + x]);
            return b;
        }

        protected override object resultMake(int level, List<Comb> combs, Grid start, Grid emptiness, Grid fill, List<int> insteadSteps)
        {
            List<VELDETOMatch3Combination> list = new List<VELDETOMatch3Combination>();
            foreach (Comb c in combs)
            {
                VELDETOMatch3Combination comb = new VELDETOMatch3Combination(level, (VELDETOMatch3Combination.TYPE)c.type, c.isSwap);
                foreach (int coord in c.coords)
                    comb.coordAdd(coord);
                if (c.isCombo)
                    comb.comboSet();
                list.Add(comb);
            }
            return new VELDETOMatch3CascadeResult(level, list, boardMake(start), boardMake(emptiness), boardMake(fill), insteadSteps);
        }

        protected override int resultScore(object result)
        {
            int s = 0;
            foreach (VELDETOMatch3Combination c in (result as VELDETOMatch3CascadeResult).combinations())
                s += c.score();
            return s;
        }
    }
}
