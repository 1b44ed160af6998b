/*
 * Wraps two rewarded-video sources behind one static facade: an AdMob RewardBasedVideoAd and the
 * Unity Ads "rewardedVideo" placement. The first GetInstance call initializes the Mobile Ads SDK,
 * builds the singleton, wires the AdMob event handlers and starts a load. IsReady and Show both go
 * through GetInstance, so either one may trigger that setup. Callers get results only through the
 * ShowOptions.resultCallback they pass to Show. Unity Ads calls it directly, and the AdMob
 * handlers call it through the stored opt field.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager
{
    private static AdManager instance = null;
    RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Options from the last Show that went to AdMob. The reward and close handlers read its
    /// callback, so it has to be set before those events fire.
    /// </summary>
    private ShowOptions opt;
    /// <summary>
    /// True from an issued LoadAd until that load succeeds or fails. IsReady checks it so that
    /// requests don't stack up.
    /// </summary>
    public static bool bVideoLoading = false;

    public static AdManager GetInstance()
    {
        if (null == instance)
        {
            string appId = "ca-app-pub-0000000000000000~0000000000";
            MobileAds.Initialize(appId);

            instance = new AdManager();
            // InternalInit works through the static instance field, so it has to run after the
            // assignment above.
            instance.InternalInit();
        }
        return instance;
    }

    void InternalInit()
    {
        instance.rewardBasedVideo = RewardBasedVideoAd.Instance;


        // Called when an ad request has successfully loaded.
        instance.rewardBasedVideo.OnAdLoaded += instance.HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        instance.rewardBasedVideo.OnAdFailedToLoad += instance.HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        instance.rewardBasedVideo.OnAdOpening += instance.HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        instance.rewardBasedVideo.OnAdStarted += instance.HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        instance.rewardBasedVideo.OnAdRewarded += instance.HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        instance.rewardBasedVideo.OnAdClosed += instance.HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        instance.rewardBasedVideo.OnAdLeavingApplication += instance.HandleRewardBasedVideoLeftApplication;

        RequestRewardBasedVideo();
    }

    private void RequestRewardBasedVideo()
    {
        // No AdMob request is made until Unity Ads reports it is initialized. In that case
        // bVideoLoading stays false, so a later IsReady call tries again.
        if (!Advertisement.isInitialized)
        {
            return;
        }
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        AdRequest request = new AdRequest.Builder().Build();

        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(request, adUnitId);

        bVideoLoading = true;
    }

    public static bool IsReady()
    {
        // A new AdMob load starts only when none is loaded and none is in flight. The return value
        // reflects only what is ready at this moment.
        if (!(GetInstance().rewardBasedVideo.IsLoaded()) && (!bVideoLoading))
        {
            instance.RequestRewardBasedVideo();
        }
        return Advertisement.IsReady("rewardedVideo") || instance.rewardBasedVideo.IsLoaded();
    }
    public static void Show(ShowOptions options)
    {
        if (GetInstance().rewardBasedVideo.IsLoaded())
        {
            instance.opt = options;
            instance.rewardBasedVideo.Show();
        }
        else if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            // With neither network ready, the caller is told Failed at once and no ad is shown.
            options.resultCallback(ShowResult.Failed);
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        bVideoLoading = false;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        bVideoLoading = false;
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        RequestRewardBasedVideo();
        // Closing always reports Failed to the stored callback after asking for the next ad. A
        // rewarded view also sends Finished from the handler below, so callers can receive both
        // results.
        opt.resultCallback(ShowResult.Failed); //need this
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        opt.resultCallback(ShowResult.Finished);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
    }
}
