/// <summary>
/// Handler signature that receives a YandexAppMetricaConfig and returns nothing.
/// </summary>
public delegate void ConfigUpdateHandler(YandexAppMetricaConfig config);
