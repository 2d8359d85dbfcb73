using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// Board model: the cells, the paths the server offered for the local player's turn, the path
    /// being picked, and a queue of steps (moves, removals, promotions) played one after another.
    /// A path is keyed by the cells picked so far ("10,19") and lists the cells that may follow.
    /// </summary>
    public class VELDETOBoard : VELDETOGameObject
    {
        public VELDETOGame m_model;
        public int m_color;
        public int m_length;
        public List<VELDETOBoardCell> m_cells;
        public List<VELDETOBoardMove> m_steps;

        // The removal of a taken piece is queued before the mover's step when set, after it when not.
        public bool m_delBeforeMove;

        // Piece and cells of the path being picked.
        public VELDETOShashka m_shashka;
        public List<int> m_path;

        // Offered paths: key → next cells; "key>end" → removed cell / path id.
        public Dictionary<string, List<int>> m_paths;
        public Dictionary<string, int> m_dels;
        public Dictionary<string, int> m_pathIds;

        private ILGVBoard _m_view;
        private bool m_running;

        public ILGVBoard m_view
        {
            get { return _m_view; }
            set
            {
                if (_m_view == value) return;
                ILGVBoard old = _m_view;
                _m_view = value;
                if (old != null && old.m_model == this) old.m_model = null;
                if (_m_view != null && _m_view.m_model != this) _m_view.m_model = this;
            }
        }

        public VELDETOBoard() : this(0) { }

        public VELDETOBoard(int length)
        {
            m_length = length;
            m_color = 0;
            m_delBeforeMove = true;
            m_cells = new List<VELDETOBoardCell>();
            m_steps = new List<VELDETOBoardMove>();
            m_path = new List<int>();
            m_paths = new Dictionary<string, List<int>>();
            m_dels = new Dictionary<string, int>();
            m_pathIds = new Dictionary<string, int>();
        }

        public bool isWhite()
        {
            return m_color == (int)LGCommon.ShashkiColor.WHITE;
        }

        public bool isBlack()
        {
            return m_color == (int)LGCommon.ShashkiColor.BLACK;
        }

        public VELDETOBoardCell cell(int id)
        {
            if (id < 0 || id >= m_cells.Count)
            {
                logMsg("!ERROR! cell index out of bounds " + id.ToString() + " " + m_cells.Count.ToString());
                return null;
            }
            return m_cells[id];
        }

        public void addShashka(int id, VELDETOShashka shashka)
        {
            VELDETOBoardCell c = cell(id);
            if (c != null) c.shashkaAdd(shashka);
        }

        /// <summary>
        /// Removes every piece, queued step and offered path; the cells stay.
        /// </summary>
        public void clean()
        {
            pathsClear();
            m_steps.Clear();
            m_running = false;
            foreach (VELDETOBoardCell c in m_cells)
            {
                c.m_active = false;
                c.shashkasClear();
            }
        }

        //---------------------------------------------------------------- offered paths
        public void pathAdd(string path, int end)
        {
            List<int> ends;
            if (!m_paths.TryGetValue(path, out ends))
            {
                ends = new List<int>();
                m_paths[path] = ends;
            }
            if (!ends.Contains(end)) ends.Add(end);
        }

        /// <summary>
        /// del is the cell whose piece is taken by this step; -1 means the piece standing on end.
        /// </summary>
        public void pathWithDelAdd(string path, int end, int del)
        {
            pathAdd(path, end);
            m_dels[path + ">" + end.ToString()] = (del < 0) ? end : del;
        }

        public void pathAddWithId(string id, int end, int from)
        {
            string path = from.ToString();
            pathAdd(path, end);
            m_pathIds[path + ">" + end.ToString()] = LGCommon.stringToInt(id);
        }

        public void pathWithDelAddWithId(string id, int end, int from, int del)
        {
            pathWithDelAdd(from.ToString(), end, del);
            m_pathIds[from.ToString() + ">" + end.ToString()] = LGCommon.stringToInt(id);
        }

        public bool isPathBegin(int id)
        {
            return m_paths.ContainsKey(id.ToString());
        }

        /// <summary>
        /// Cells that may follow the cells picked so far; empty when nothing is picked.
        /// </summary>
        public List<int> pathNext()
        {
            List<int> ends;
            if (m_path.Count > 0 && m_paths.TryGetValue(pathKey(m_path.Count), out ends)) return ends;
            return new List<int>();
        }

        protected string pathKey(int count)
        {
            return string.Join(",", m_path.GetRange(0, count));
        }

        private void pathsClear()
        {
            dropPath();
            deActivateShashkasExcept(null);
            m_paths.Clear();
            m_dels.Clear();
            m_pathIds.Clear();
        }

        //---------------------------------------------------------------- picking a path
        /// <summary>
        /// Picks the piece on cell id as the start of a path. Refused when no offered path starts
        /// there.
        /// </summary>
        public bool stepNextShashka(int id)
        {
            if (!isPathBegin(id) || cell(id) == null || cell(id).shashka() == null)
            {
                logMsg("stepNextShashka: no path from " + id.ToString());
                return false;
            }
            dropPath();
            m_path.Add(id);
            m_shashka = cell(id).shashka();
            m_shashka.m_select = true;
            activateShashkas();
            return true;
        }

        /// <summary>
        /// Adds cell id to the path. Refused when it is not one of the offered next cells.
        /// </summary>
        public bool stepNextCell(int id)
        {
            if (!pathNext().Contains(id))
            {
                logMsg("stepNextCell: cell " + id.ToString() + " is not offered");
                return false;
            }
            m_path.Add(id);
            return true;
        }

        /// <summary>
        /// Highlights the next cells while the path can go on. A finished path is queued as steps
        /// (moves, removals, hooks), the offers are dropped and onPathEnd gets the path.
        /// </summary>
        public void stepEnd()
        {
            if (m_path.Count < 2) return;
            if (m_paths.ContainsKey(pathKey(m_path.Count)))
            {
                activateShashkas();
                return;
            }

            for (int i = 1; i < m_path.Count; i++)
            {
                int from = m_path[i - 1];
                int to = m_path[i];
                string key = pathKey(i) + ">" + to.ToString();
                int del;
                bool isDel = m_dels.TryGetValue(key, out del);
                if (isDel && m_delBeforeMove) m_steps.Add(new VELDETOShashkaDel(cell(del)));

                VELDETOBoardMove move = new VELDETOBoardMove(m_shashka);
                move.m_cellFrom = cell(from);
                move.m_cellTo = cell(to);
                m_steps.Add(move);

                // A piece taken on the target cell itself is left to onShashkaDel here.
                if (isDel && !m_delBeforeMove && del != to) m_steps.Add(new VELDETOShashkaDel(cell(del)));

                int pathId;
                onStepEnd(from, to);
                onStepEndWithId(from, to, m_pathIds.TryGetValue(key, out pathId) ? pathId : 0);
            }

            string path = pathKey(m_path.Count);
            onShashkaDel(path);
            pathsClear();
            onPathEnd(path);
        }

        /// <summary>
        /// Drops the picked piece and cells; the pieces that may start a path stay active.
        /// </summary>
        public void dropPath()
        {
            if (m_shashka != null) m_shashka.m_select = false;
            m_shashka = null;
            m_path.Clear();
            foreach (VELDETOBoardCell c in m_cells) c.m_active = false;
        }

        /// <summary>
        /// Marks the pieces that may start a path, or, while a path is picked, its piece and the
        /// cells that may follow.
        /// </summary>
        public void activateShashkas()
        {
            List<int> next = pathNext();
            foreach (VELDETOBoardCell c in m_cells)
            {
                c.m_active = next.Contains(c.m_id);
                VELDETOShashka s = c.shashka();
                if (s == null) continue;
                if (m_path.Count > 1) s.m_active = (s == m_shashka);
                else s.m_active = isPathBegin(c.m_id);
            }
        }

        public void deActivateShashkasExcept(VELDETOShashka shashka)
        {
            foreach (VELDETOBoardCell c in m_cells)
            {
                foreach (VELDETOShashka s in c.m_shashkas)
                {
                    if (s != shashka) s.m_active = false;
                }
            }
        }

        //---------------------------------------------------------------- playing the steps
        /// <summary>
        /// Plays the queued steps in order. A step that animates is waited for; when the queue is
        /// empty doOnTheEndOfMoves runs once.
        /// </summary>
        public void stepComplete()
        {
            if (m_running || m_steps.Count == 0) return;
            m_running = true;
            stepRun(null);
        }

        private void stepRun(LGEvent e)
        {
            while (m_running && m_steps.Count > 0)
            {
                VELDETOBoardMove step = m_steps[0];
                if (!step.m_begin) step.execute();
                if (!step.m_end)
                {
                    string name = uniqueName() + "/steps";
                    eventUnsign(name, stepRun);
                    eventSign(name, stepRun);
                    eventUnschedule(name);
                    eventSchedule(name, 1, 50, 50);
                    return;
                }
                m_steps.RemoveAt(0);
            }
            if (!m_running) return;
            m_running = false;
            eventUnsign(uniqueName() + "/steps", stepRun);
            doOnTheEndOfMoves(e);
        }

        //---------------------------------------------------------------- hooks
        protected virtual void onStepEnd(int from, int to) { }
        protected virtual void onStepEndWithId(int from, int to, int pathId) { }
        protected virtual void onShashkaDel(string path) { }
        protected virtual void onPathEnd(string path) { }
        protected virtual void doOnTheEndOfMoves(LGEvent e) { }

        protected override void onDestroy()
        {
            eventUnsignAll();
            eventUnscheduleAll();
            m_view = null;
        }
    }
}
