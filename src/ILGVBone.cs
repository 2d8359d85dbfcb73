/*
 * Contract for one bone view that holds its VELDETOBone model and EVRONIAObject owner; move sends
 * it from one ILGVBoneCollection to another at a position, with an optional delay.
 */
using SELSALIO.Game.Common.Bone;

public interface ILGVBone {
    bool disclosed { get; set; }
    bool templated { get; set; }
    VELDETOBone m_model { get; set; }
    EVRONIAObject m_owner { get; set; }
    void move(ILGVBoneCollection fromCollection, ILGVBoneCollection toCollection, int position);
    void move(ILGVBoneCollection fromCollection, ILGVBoneCollection toCollection, int position, float delay);
    void clear();
    void destroy();
}
