/// <summary>
/// Adds the updateBura refresh and the comboTry action to the ILGVGame contract.
/// </summary>
public interface ILGVBura : ILGVGame {
    void updateBura();
    void comboTry();
}
