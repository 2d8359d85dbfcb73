/// <summary>
/// Trump display with card and suit visibility flags, a refresh and showSuit.
/// </summary>
public interface ILGVCardTrump {
    bool m_showCard { get; set; }
    bool m_showSuit { get; set; }
    void update();
    void showSuit();
}
