using System;

namespace YandexMobileAds.Common
{

    /// <summary>
    /// Events cover load, show, click, leaving and returning, and impressions. Failures to load and
    /// failures to show arrive through separate events carrying AdFailureEventArgs.
    /// </summary>
    public interface IInterstitialClient
    {
        /// <summary>
        /// Subscribe before calling LoadAd so that the loaded or failed event is not missed.
        /// </summary>
        event EventHandler<EventArgs> OnInterstitialLoaded;

        event EventHandler<Base.AdFailureEventArgs> OnInterstitialFailedToLoad;

        event EventHandler<EventArgs> OnReturnedToApplication;

        event EventHandler<EventArgs> OnLeftApplication;

        event EventHandler<EventArgs> OnAdClicked;

        event EventHandler<EventArgs> OnInterstitialShown;

        event EventHandler<EventArgs> OnInterstitialDismissed;

        event EventHandler<Base.ImpressionData> OnImpression;

        event EventHandler<Base.AdFailureEventArgs> OnInterstitialFailedToShow;

        /// <summary>
        /// Method for ad loading. Subscribe to OnInterstitialLoaded and OnInterstitialFailedToLoad callbacks.
        /// </summary>
        /// <param name="request">Inetrstitial ad request. Contains optional parameters.</param>
        void LoadAd(Base.AdRequest request);

        /// <summary>
        /// Method for checking is ad loaded.
        /// </summary>
        bool IsLoaded();

        /// <summary>
        /// Method for showing an interstitial.
        /// Make sure IsLoaded() returns true before calling this method. 
        /// </summary>
        void Show();

        /// <summary>
        /// Destroys ad.
        /// </summary>
        void Destroy();
    }
}
