/// <summary>
/// Adds the single updateJoker refresh to ILGVGamePlace, with no arguments.
/// </summary>
public interface ILGVJokerPlace : ILGVGamePlace {
    void updateJoker();
}
