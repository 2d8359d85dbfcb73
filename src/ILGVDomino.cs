/// <summary>
/// Adds the single updateDomino refresh to the ILGVGame contract, with no arguments.
/// </summary>
public interface ILGVDomino : ILGVGame {
    void updateDomino();
}
