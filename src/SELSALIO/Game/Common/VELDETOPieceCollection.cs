using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// Ordered slots of pieces that is a place on the table (hand, field, deck, or a set picked out
    /// of them). Pieces are moved into it and out of it, and a nullified one hides the faces of the
    /// pieces it takes. Pieces are "used" by id: one not found by its id is taken from the unknown
    /// (id 0) pieces and given that id, which is how a hidden hand or deck reveals the pieces the
    /// server names. The family (card, bone) shows the moves on its views in onTransfer.
    /// </summary>
    public abstract class VELDETOPieceCollection<P, C> : VELDETOGameObject
        where P : VELDETOPiece<C>, new()
        where C : VELDETOPieceCollection<P, C>
    {
        protected List<P> m_pieces = new List<P>();
        public bool m_nullify;

        public List<P> pieces()
        {
            return m_pieces;
        }

        public int pieceCount()
        {
            return m_pieces.Count;
        }

        public int pieceCountNoGap()
        {
            int count = 0;
            foreach (P piece in m_pieces)
            {
                if (piece != null && !piece.m_gap) ++count;
            }
            return count;
        }

        /// <summary>
        /// Null for an index out of range (logged), an empty slot or a gap.
        /// </summary>
        public P pieceAt(int i)
        {
            if (i < 0 || i >= m_pieces.Count)
            {
                logMsg("!ERROR! index out of bounds " + i.ToString() + " " + m_pieces.Count.ToString());
                return null;
            }
            P piece = m_pieces[i];
            return (piece == null || piece.m_gap) ? null : piece;
        }

        public int piecePos(P piece)
        {
            return m_pieces.IndexOf(piece);
        }

        public void pieceAdd(P piece)
        {
            m_pieces.Add(piece);
        }

        /// <summary>
        /// Past the end the slots between are padded with gaps, so positions stay fixed.
        /// </summary>
        public virtual void pieceSet(P piece, int pos)
        {
            while (pos > m_pieces.Count)
            {
                m_pieces.Add(new P { m_gap = true });
            }
            if (pos == m_pieces.Count) m_pieces.Add(piece);
            else m_pieces[pos] = piece;
        }

        public P pieceFind(int id)
        {
            foreach (P piece in m_pieces)
            {
                if (piece != null && !piece.m_gap && piece.m_id == id) return piece;
            }
            return null;
        }

        /// <summary>
        /// The piece of id, else an unknown piece that takes the id; pieces in skip are passed over.
        /// </summary>
        public P pieceUse(int id, List<P> skip)
        {
            P unknown = null;
            foreach (P piece in m_pieces)
            {
                if (piece == null || piece.m_gap || (skip != null && skip.Contains(piece))) continue;
                if (piece.m_id == id) return piece;
                if (piece.m_id == 0 && unknown == null) unknown = piece;
            }
            if (unknown != null) unknown.m_id = id;
            return unknown;
        }

        /// <summary>
        /// The pieces of a comma list of server ids (unknown pieces taking the ids not found);
        /// with find, only pieces already known, and null when one is missing.
        /// </summary>
        public List<P> piecesUse(string ids, bool find)
        {
            List<P> list = new List<P>();
            foreach (int id in parse(ids))
            {
                P piece = find ? pieceFind(id) : pieceUse(id, list);
                if (piece == null)
                {
                    if (find) return null;
                    logMsg("piecesUse: no piece " + id.ToString());
                    continue;
                }
                if (!list.Contains(piece)) list.Add(piece);
            }
            return list;
        }

        /// <summary>
        /// The last count pieces, the top of a deck.
        /// </summary>
        public List<P> piecesUseCount(int count)
        {
            List<P> all = m_pieces.FindAll(p => p != null && !p.m_gap);
            return all.GetRange(System.Math.Max(0, all.Count - count), System.Math.Min(count, all.Count));
        }

        /// <summary>
        /// The id of one entry of a server list.
        /// </summary>
        protected virtual int pieceId(string word)
        {
            return LGCommon.stringToInt(word);
        }

        private List<int> parse(string ids)
        {
            List<int> list = new List<int>();
            if (string.IsNullOrEmpty(ids)) return list;
            foreach (string word in ids.Split(','))
            {
                if (word.Trim().Length > 0) list.Add(pieceId(word.Trim()));
            }
            return list;
        }

        /// <summary>
        /// Empties the list; the pieces no longer lie here.
        /// </summary>
        protected void release()
        {
            foreach (P piece in m_pieces)
            {
                if (piece != null && piece.location() == this) piece.locate(null);
            }
            m_pieces.Clear();
        }

        protected void put(P piece)
        {
            m_pieces.Add(piece);
            piece.locate((C)this);
        }

        // A piece at pos: an empty slot there takes it, a piece there is pushed on, pos < 0 appends.
        protected virtual void pieceIn(P piece, int pos)
        {
            if (pos < 0 || pos == m_pieces.Count) m_pieces.Add(piece);
            else if (pos < m_pieces.Count && m_pieces[pos] != null && !m_pieces[pos].m_gap) m_pieces.Insert(pos, piece);
            else pieceSet(piece, pos);
        }

        protected virtual void pieceOut(P piece)
        {
            m_pieces.Remove(piece);
        }

        /// <summary>
        /// Moves pieces into to, each at its position (&lt; 0: at the end), in the models; then the
        /// views follow through onTransfer with where each piece came from (from, when given).
        /// </summary>
        public static void transfer(List<P> pieces, List<int> positions, C from, C to, float delay)
        {
            List<P> moved = new List<P>();
            List<C> origins = new List<C>();
            for (int i = 0; i < pieces.Count; ++i)
            {
                P piece = pieces[i];
                if (piece == null || piece.m_gap) continue;
                C origin = piece.location();
                if (origin != null) origin.pieceOut(piece);
                to.pieceIn(piece, positions[i]);
                piece.locate(to);
                if (to.m_nullify) piece.m_id = 0;
                moved.Add(piece);
                origins.Add(from ?? origin);
            }
            to.onTransfer(moved, origins, delay);
        }

        protected abstract void onTransfer(List<P> moved, List<C> origins, float delay);
    }
}
