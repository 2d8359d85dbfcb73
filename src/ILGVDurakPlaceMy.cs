/// <summary>
/// Combines ILGVGamePlaceMy with ILGVGamePlace, adding blockButton and updateDurak to both.
/// </summary>
public interface ILGVDurakPlaceMy : ILGVGamePlaceMy, ILGVGamePlace {
    void blockButton();
    void updateDurak();
}
