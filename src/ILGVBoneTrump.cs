/// <summary>
/// Trump display with bone and suit visibility flags, a refresh and showSuit.
/// </summary>
public interface ILGVBoneTrump {
    bool m_showBone { get; set; }
    bool m_showSuit { get; set; }
    void update();
    void showSuit();
}
