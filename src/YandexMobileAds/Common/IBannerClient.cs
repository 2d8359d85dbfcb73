using System;

namespace YandexMobileAds.Common
{
    /// <summary>
    /// Interface for BannerAd android and ios implemenations.
    /// </summary>
    public interface IBannerClient
    {
        /// <summary>
        /// Unlike the interstitial and rewarded clients, there are no shown, dismissed or
        /// failed-to-show events, and no IsLoaded check.
        /// </summary>
        event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>
        /// Subscribe before calling LoadAd so that a load failure is not missed.
        /// </summary>
        event EventHandler<Base.AdFailureEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnReturnedToApplication;

        event EventHandler<EventArgs> OnLeftApplication;

        event EventHandler<EventArgs> OnAdClicked;

        event EventHandler<Base.ImpressionData> OnImpression;

        /// <summary>
        /// Method for ad loading. Subscribe to OnAdLoaded and OnAdFailedToLoad callbacks.
        /// </summary>
        /// <param name="request">Banner ad request. Contains optional parameters.</param>
        void LoadAd(Base.AdRequest request);

        /// <summary>
        /// Show previously loaded ad.
        /// </summary>
        void Show();

        /// <summary>
        /// Hide ad.
        /// </summary>
        void Hide();

        /// <summary>
        /// Destroys banner ad.
        /// </summary>
        void Destroy();
    }
}
