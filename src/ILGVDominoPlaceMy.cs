/// <summary>
/// Combines ILGVGamePlaceMy with ILGVGamePlace and adds two lock setters and lock animation.
/// </summary>
public interface ILGVDominoPlaceMy : ILGVGamePlaceMy, ILGVGamePlace {
    void setLock(bool lck, bool lckShow);
    void setLockShow(bool lck, bool lckShow);
    void locksAnimate();
}
