/*
 * Turns the generic piece collection into a bone collection that reads server ids and mirrors each
 * transfer on the views. onTransfer gets the moved bones along with the collection each one came
 * from. It sorts them by the view they leave, and viewsMove then takes each group out of that view
 * and places it in this collection's view. Bones with no origin view are placed last, as one group
 * with nothing to remove them from.
 */
using System.Collections.Generic;

namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// Bones lying in one place on the table (hand, field, stock); the moves between them are shown
    /// on their views. Lists from the server name bones by server id.
    /// </summary>
    public class VELDETOBoneCollection : VELDETOPieceCollection<VELDETOBone, VELDETOBoneCollection>
    {
        /// <summary>
        /// The view that mirrors this collection; while it is null, moves change only the model.
        /// </summary>
        public ILGVBoneCollection m_view;

        /// <summary>
        /// The live list is returned, not a copy, so changing it changes the collection.
        /// </summary>
        public List<VELDETOBone> bones()
        {
            return m_pieces;
        }

        public int boneCount()
        {
            return pieceCount();
        }

        public VELDETOBone boneAt(int i)
        {
            return pieceAt(i);
        }

        public void boneAdd(VELDETOBone bone)
        {
            pieceAdd(bone);
        }

        public VELDETOBone boneFind(int id)
        {
            return pieceFind(id);
        }

        public VELDETOBone boneUse(int id)
        {
            return pieceUse(id, null);
        }

        public VELDETOBoneSet bonesUse(string ids)
        {
            return VELDETOBoneSet.set(piecesUse(ids, false));
        }

        public VELDETOBoneSet bonesUseCount(int count)
        {
            return VELDETOBoneSet.set(piecesUseCount(count));
        }

        /// <summary>
        /// Those bones of the list that are here; never null.
        /// </summary>
        public VELDETOBoneSet bonesFind(string ids)
        {
            VELDETOBoneSet set = new VELDETOBoneSet();
            foreach (string id in (ids ?? "").Split(','))
            {
                List<VELDETOBone> found = piecesUse(id, true);
                // Only the first match of each id is taken, and a bone already in the set is not
                // added a second time.
                if (found != null && found.Count > 0 && !set.bones().Contains(found[0])) set.boneAdd(found[0]);
            }
            return set;
        }

        public virtual void clean()
        {
            release();
            if (m_view != null) m_view.clean();
        }

        public virtual void cleanImmediate()
        {
            release();
            if (m_view != null) m_view.cleanImmediate();
        }

        protected override int pieceId(string word)
        {
            // Server words count pips from 0: if the base reads "03" as 3, the result is 3 + 11 =
            // 14, the client id of 0:3.
            return base.pieceId(word) + VELDETOBone.serverShift;
        }

        /// <summary>
        /// A bone without a view gets one when it leaves a stock view and loses it when it goes
        /// back; the others leave their views for this view, grouped by the view they come from.
        /// </summary>
        protected override void onTransfer(List<VELDETOBone> moved, List<VELDETOBoneCollection> origins, float delay)
        {
            Dictionary<ILGVBoneCollection, List<VELDETOBone>> groups = new Dictionary<ILGVBoneCollection, List<VELDETOBone>>();
            List<VELDETOBone> unplaced = new List<VELDETOBone>();
            for (int i = 0; i < moved.Count; ++i)
            {
                VELDETOBone bone = moved[i];
                ILGVBoneCollection fromView = origins[i] != null ? origins[i].m_view : null;
                if (bone.m_view == null && fromView is ILGVBoneDeck)
                {
                    // The stock view gets the delay before onDrawBone, so the draw keeps time with
                    // the rest of the move.
                    fromView.setDelay(delay);
                    (fromView as ILGVBoneDeck).onDrawBone(bone);
                }
                // This reads m_view again after onDrawBone: a bone that now has a view goes on to
                // be placed, while one still without stays off screen.
                if (bone.m_view == null)
                {
                    if (m_view is ILGVBoneDeck) (m_view as ILGVBoneDeck).onReturnBone(bone);
                    continue;
                }
                if (fromView == null)
                {
                    // With no origin view there is nothing to remove the bone from; it is only
                    // placed.
                    unplaced.Add(bone);
                    continue;
                }
                if (!groups.ContainsKey(fromView)) groups[fromView] = new List<VELDETOBone>();
                groups[fromView].Add(bone);
            }
            foreach (KeyValuePair<ILGVBoneCollection, List<VELDETOBone>> group in groups)
            {
                viewsMove(group.Key, group.Value, delay);
            }
            // Bones with no origin view are placed after all groups have moved.
            if (unplaced.Count > 0) viewsMove(null, unplaced, delay);
        }

        private void viewsMove(ILGVBoneCollection from, List<VELDETOBone> bones, float delay)
        {
            // Both views get the delay before any bone moves, and displayBones runs once per view
            // after the whole group is placed, not once per bone.
            if (from != null) from.setDelay(delay);
            if (m_view != null) m_view.setDelay(delay);
            foreach (VELDETOBone bone in bones)
            {
                if (from != null) from.removeBone(bone.m_view);
                // The slot in the view comes from piecePos, so the view follows the order of the
                // model.
                if (m_view != null) m_view.placeBone(bone.m_view, piecePos(bone));
            }
            if (from != null) from.displayBones(delay);
            if (m_view != null) m_view.displayBones(delay);
        }
    }
}
