/// <summary>
/// The own-seat view: the seat the local player sits in, the one that raises the coloured action
/// buttons to the game.
/// </summary>
public interface ILGVGamePlaceMy : ILGVGamePlace {
}
