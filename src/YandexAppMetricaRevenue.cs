using System;

/// <summary>
/// Purchase statistics.
/// </summary>
[Serializable]
public struct YandexAppMetricaRevenue
{
  /// <summary>
  /// Deprecated. Purchase cost.
  /// </summary>
  /// <remarks>
  /// The field is deprecated. Use the PriceMicros field instead.
  /// </remarks>
  [Obsolete("The field is deprecated. Use the PriceMicros field instead.")]
  public double? Price { get; private set; }

  /// <summary>
  /// Purchase cost.
  /// </summary>
  public decimal? PriceDecimal { get; private set; }

  /// <summary>
  /// Number of purchased items.
  /// </summary>
  public int? Quantity { get; set; }

  /// <summary>
  /// Purchase currency.
  /// </summary>
  public string Currency { get; private set; }

  /// <summary>
  /// ID of the purchased item.
  /// </summary>
  public string ProductID { get; set; }

  /// <summary>
  /// Information about the purchase receipt.
  /// </summary>
  public YandexAppMetricaReceipt? Receipt { get; set; }

  /// <summary>
  /// Additional payment information. This field is up to 10000 characters in size.
  /// </summary>
  public string Payload { get; set; }

  /// <summary>
  /// Creates a purchase inform.
  /// </summary>
  /// <param name="price">Purchase cost.</param>
  /// <param name="currency">Purchase currency.</param>
  [Obsolete("Outdated constructor. Use the YandexAppMetricaRevenue(decimal priceDecimal, string currency) constructor instead.")]
  public YandexAppMetricaRevenue(double price, string currency)
  {
    // A struct constructor must assign every auto-property, so the unused ones are set to null.
    Price = price;
    // Each constructor sets exactly one of Price and PriceDecimal and leaves the other null.
    PriceDecimal = null;
    Quantity = null;
    Currency = currency;
    // Quantity, ProductID, Receipt and Payload have public setters and can be filled in after
    // construction. Price and currency are fixed here.
    ProductID = null;
    Receipt = null;
    Payload = null;
  }

  /// <summary>
  /// Creates a purchase inform.
  /// </summary>
  /// <param name="priceDecimal">Purchase cost.</param>
  /// <param name="currency">Purchase currency.</param>
  [Obsolete]
  public YandexAppMetricaRevenue(decimal priceDecimal, string currency)
  {
    Price = null;
    PriceDecimal = priceDecimal;
    Quantity = null;
    Currency = currency;
    ProductID = null;
    Receipt = null;
    Payload = null;
  }
}
