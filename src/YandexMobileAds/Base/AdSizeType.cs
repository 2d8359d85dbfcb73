namespace YandexMobileAds.Base
{
    /// <summary>
    /// Enum for ad sizes.
    /// </summary>
    public enum AdSizeType
    {
        /// <summary>
        /// Ad width is fixed along with the height.
        /// </summary>
        [System.Obsolete("Use Flexible or Sticky AdSizeType instead of fixed")]
        Fixed,
        /// <summary>
        /// Ad width can range between 240 dp and 728 dp with a constant height.
        /// </summary>
        Flexible,
        /// <summary>
        /// Ad width can range between 240 dp and 728 dp with an anchored adaptive height.
        /// </summary>
        Sticky,
    }
}
