/*
 * Deck callbacks for a bone returned or drawn, a shuffle, and two cleanup forms.
 */
using SELSALIO.Game.Common.Bone;

public interface ILGVBoneDeck {
    void onReturnBone(VELDETOBone bone);
    void onDrawBone(VELDETOBone bone);
    void onShuffle();
    void clean();
    void cleanImmediate();
}
