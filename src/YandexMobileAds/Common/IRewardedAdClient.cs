using System;

namespace YandexMobileAds.Common
{
    /// <summary>
    /// Same shape as the interstitial client plus OnRewarded, which carries a Base.Reward
    /// separately from OnRewardedAdDismissed.
    /// </summary>
    public interface IRewardedAdClient
    {
        /// <summary>
        /// Subscribe before calling LoadAd so that the loaded or failed event is not missed.
        /// </summary>
        event EventHandler<EventArgs> OnRewardedAdLoaded;

        event EventHandler<Base.AdFailureEventArgs> OnRewardedAdFailedToLoad;

        event EventHandler<EventArgs> OnReturnedToApplication;

        event EventHandler<EventArgs> OnLeftApplication;

        event EventHandler<EventArgs> OnAdClicked;

        event EventHandler<EventArgs> OnRewardedAdShown;

        event EventHandler<EventArgs> OnRewardedAdDismissed;

        event EventHandler<Base.ImpressionData> OnImpression;

        event EventHandler<Base.AdFailureEventArgs> OnRewardedAdFailedToShow;

        event EventHandler<Base.Reward> OnRewarded;

        /// <summary>
        /// Method for ad loading. Subscribe to OnRewardedAdLoaded and OnRewardedAdFailedToLoad callbacks.
        /// </summary>
        /// <param name="request">Rewarded ad request. Contains optional parameters.</param>
        void LoadAd(Base.AdRequest request);

        /// <summary>
        /// Method for checking is ad loaded.
        /// </summary>
        bool IsLoaded();

        /// <summary>
        /// Method for showing a rewarded ad.
        /// Make sure IsLoaded() returns true before calling this method. 
        /// </summary>
        void Show();

        /// <summary>
        /// Destroys ad. 
        /// </summary>
        void Destroy();
    }
}
