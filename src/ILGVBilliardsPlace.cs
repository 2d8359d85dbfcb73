/// <summary>
/// Extends ILGVGamePlace with a place refresh and a text message display.
/// </summary>
public interface ILGVBilliardsPlace : ILGVGamePlace {
    void updateBilliardsPlace();
    void showMessage(string txt);
}
