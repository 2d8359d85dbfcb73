namespace YandexMobileAds.Common
{

    /// <summary>
    /// There are only consent setters and no getters, so callers track the consent they passed.
    /// </summary>
    public interface IMobileAdsClient
    {

        /// <summary>
        /// Set user consent not define as parameter
        /// </summary>
        /// <param name="consent">User consent. If user opt-out of personalized ads at the platform level, you need to pass false in this method.
        ///  If user opt-in, you need to pass actual consent status</param>
        void SetUserConsent(bool consent);

        /// <summary>
        /// Set user location consent not define as parameter
        /// </summary>
        /// <param name="consent">User location consent. If user opt-out of personalized ads at the platform level, you need to pass false in this method.
        ///  If user opt-in, you need to pass actual consent status</param>
        void SetLocationConsent(bool consent);

    }
}
