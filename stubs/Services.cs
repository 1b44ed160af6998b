// Stand-ins for Unity Analytics (UnityEngine.Analytics), Unity Ads (UnityEngine.Advertisements) and
// Google Mobile Ads (GoogleMobileAds.Api): plain stand-ins. Analytics records its events. No ad is
// ever ready or loaded and a show reports Failed; only a test's own call may make an ad ready.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AdvertisingNetwork { UnityAds }
    public enum StoreType { Soft, Premium }
    public enum AcquisitionType { Soft, Premium }

    public static class AnalyticsEvent
    {
        /// <summary>
        /// Events are only kept here, as a name and one detail; Unity Analytics sends them, with
        /// all their parameters, to its service.
        /// </summary>
        public static readonly List<string> events = new List<string>();
        static void Record(string name, object detail) => events.Add(name + " " + detail);
        public static void LevelStart(int level) => Record("LevelStart", level);
        public static void LevelSkip(int level) => Record("LevelSkip", level);
        public static void LevelFail(int level, IDictionary<string, object> data) => Record("LevelFail", level);
        public static void LevelComplete(int level, IDictionary<string, object> data) => Record("LevelComplete", level);
        public static void AdComplete(bool rewarded, AdvertisingNetwork network, string placement) => Record("AdComplete", placement);
        public static void AdSkip(bool rewarded, AdvertisingNetwork network, string placement) => Record("AdSkip", placement);
        public static void StoreItemClick(StoreType type, string item) => Record("StoreItemClick", item);
        public static void TutorialComplete(string id) => Record("TutorialComplete", id);
        public static void ItemAcquired(AcquisitionType type, string context, float amount, string itemId, float balance, string itemType, string level) =>
            Record("ItemAcquired", itemId);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized => false;
        static bool readyForTest;
        static ShowResult resultForTest = ShowResult.Failed;

        /// <summary>For a test's own call only: an ad is ready and a show gives this result.</summary>
        public static void MakeReadyForTest(ShowResult result) { readyForTest = true; resultForTest = result; }
        public static void ResetForTest() { readyForTest = false; resultForTest = ShowResult.Failed; }

        public static bool IsReady(string placement) => readyForTest;
        public static void Show(string placement, ShowOptions options)
        {
            var result = readyForTest ? resultForTest : ShowResult.Failed;
            readyForTest = false;
            options?.resultCallback?.Invoke(result);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    /// <summary>Never loads: every request fails at once.</summary>
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// The failure is raised at once, inside LoadAd; the real plugin loads in the background
        /// and reports later.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId) =>
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad network here" });
        public bool IsLoaded() => false;
        public void Show() { }
    }
}
