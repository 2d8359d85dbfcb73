/// <summary>
/// Combines ILGVGamePlaceMy with ILGVGamePlace and adds blockButton and updateBura to both.
/// </summary>
public interface ILGVBuraPlaceMy : ILGVGamePlaceMy, ILGVGamePlace {
    void blockButton();
    void updateBura();
}
