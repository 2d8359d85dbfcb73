using System;
using System.Collections.Generic;

/// <summary>
/// Information for preload.
/// </summary>
[Serializable]
public struct YandexAppMetricaPreloadInfo
{
  /// <summary>
  /// The Tracking ID.
  /// </summary>
  public string TrackingId { get; private set; }

  /// <summary>
  /// Additional information for preload.
  /// </summary>
  public Dictionary<string, string> AdditionalInfo { get; private set; }

  /// <summary>
  /// Creates info for preload.
  /// </summary>
  public YandexAppMetricaPreloadInfo(string trackingId)
  {
    TrackingId = trackingId;
    // Each instance gets its own dictionary. A default-constructed struct skips this constructor
    // and leaves it null.
    AdditionalInfo = new Dictionary<string, string>();
  }
}
