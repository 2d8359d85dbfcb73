/// <summary>
/// Contract for navbar actions: six updateLocation mode setters, opening a
/// SELSALIO.Models.VELDETOTable, and watch, join and table-info callbacks.
/// </summary>
public interface ILGNavbarSegue {
    void updateLocationCreate();
    void updateLocationPlay();
    void updateLocationPlayPass();
    void updateLocationWatch();
    void updateLocationWatchPass();
    void updateLocationInfo();
    void open(SELSALIO.Models.VELDETOTable table);
    void onWatch();
    void onJoin();
    void onTableInfo();
}
