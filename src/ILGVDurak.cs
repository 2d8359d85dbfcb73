/// <summary>
/// Adds takeStart, takeAdd for an ILGVCard, takeFinish and updateDurak to ILGVGame.
/// </summary>
public interface ILGVDurak : ILGVGame {
    void takeStart();
    void updateDurak(int value);
    void takeFinish();
    void takeAdd(ILGVCard card);
}
