using System.Collections.Generic;
using SELSALIO.Game.Common.Bone;

/// <summary>
/// Bone collections own placement, visual property changes and teardown for the bones they hold.
/// </summary>
public interface ILGVBoneCollection {
    /// <summary>
    /// Position is an index into the collection and pairs with the position passed to
    /// ILGVBone.move.
    /// </summary>
    void placeBone(ILGVBone bone, int pos);
    void removeBone(ILGVBone bone);
    void setDelay(float delay);
    /// <summary>
    /// Takes the general EVRONIAObject rather than ILGVBone, so the callback can be reached from the
    /// base view type.
    /// </summary>
    void onDestroyBone(EVRONIAObject bone);
    /// <summary>
    /// Returns a List, which callers can mutate; treat the result as a view of the current
    /// contents.
    /// </summary>
    List<ILGVBone> bones();
    /// <summary>
    /// The From, To and plain display variants each take their own delay, letting source and target
    /// animate at different times.
    /// </summary>
    void displayBonesFrom(float delay);
    void displayBonesTo(float delay);
    void displayBones(float delay);
    /// <summary>
    /// Each property setter applies to a whole VELDETOBoneSet; the modify flag is passed alongside the
    /// new value on every overload.
    /// </summary>
    void bonesPropertyActive(VELDETOBoneSet bones, bool active, bool modify);
    /// <summary>
    /// Blue, red and green highlights are set through separate calls, so turning one colour on does
    /// not clear the others.
    /// </summary>
    void bonesPropertyHighlightedBlue(VELDETOBoneSet bones, bool highlighted, bool modify);
    void bonesPropertyHighlightedRed(VELDETOBoneSet bones, bool highlighted, bool modify);
    void bonesPropertyHighlightedGreen(VELDETOBoneSet bones, bool highlighted, bool modify);
    void bonesPropertyShadowed(VELDETOBoneSet bones, bool shadowed, bool modify);
    void bonesPropertyDisclosed(VELDETOBoneSet bones, bool disclosed, bool modify);
    void bonesPropertyFreezed(VELDETOBoneSet bones, bool freezed, bool modify);
    /// <summary>
    /// The delayed overloads mirror the immediate ones one for one; adding a property means adding
    /// both forms.
    /// </summary>
    void bonesPropertyActive(VELDETOBoneSet bones, bool active, bool modify, float delay);
    void bonesPropertyHighlightedBlue(VELDETOBoneSet bones, bool highlighted, bool modify, float delay);
    void bonesPropertyHighlightedRed(VELDETOBoneSet bones, bool highlighted, bool modify, float delay);
    void bonesPropertyHighlightedGreen(VELDETOBoneSet bones, bool highlighted, bool modify, float delay);
    void bonesPropertyShadowed(VELDETOBoneSet bones, bool shadowed, bool modify, float delay);
    void bonesPropertyDisclosed(VELDETOBoneSet bones, bool disclosed, bool modify, float delay);
    void bonesPropertyFreezed(VELDETOBoneSet bones, bool freezed, bool modify, float delay);
    /// <summary>
    /// destroy, clean, cleanImmediate and restore are four distinct teardown and rebuild steps;
    /// clean has an immediate counterpart, while destroy and restore do not.
    /// </summary>
    void destroy();
    void clean();
    void cleanImmediate();
    void restore();
}
