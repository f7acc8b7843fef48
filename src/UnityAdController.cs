/*
 * Shows Unity Ads for two placements, rewarded and plain video, and turns the library's ShowResult
 * into the game's AdShowResult. ShowRewardAd and ShowVideoAd pick the placement id and call
 * ShowAd. ShowAd either answers the callback at once (in the editor, or when no ad is ready) or
 * shows the ad and lets ResultCallback log an analytics event and forward the outcome.
 */
using System;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.Advertisements;

public static class UnityAdController
{
    private static void ShowAd(Action<AdShowResult> callback, string type)
    {
        // In the editor no ad is shown and Finished is reported, so callers such as AdController's
        // cooldown behave as if an ad had played.
        if (Application.isEditor)
        {
            callback.SafeInvoke(AdShowResult.Finished);
            return;
        }

        // When the placement has no ad ready, an analytics event is logged and the caller gets
        // Failed straight away.
        if (!Advertisement.IsReady(type))
        {
            Analytics.LogEvent("Ad", "Unity ad not ready");
            callback.SafeInvoke(AdShowResult.Failed);
            Debug.Log("Unity ad not ready");
            return;
        }
        ShowOptions options = new ShowOptions();
        // The lambda captures the caller's callback so ResultCallback can forward the outcome when
        // Unity Ads reports the result.
        options.resultCallback = r => ResultCallback(r, callback);
        Advertisement.Show(type, options);
    }

    public static void ShowRewardAd(Action<AdShowResult> callback)
    {
        ShowAd(callback, "rewardedVideo");
    }

    public static void ShowVideoAd(Action<AdShowResult> callback)
    {
        ShowAd(callback, "videoAds");
    }

    static void ResultCallback(ShowResult result, Action<AdShowResult> callback)
    {
        // Finished, Skipped and Failed each log their own analytics event, then pass the matching
        // AdShowResult to the callback.
        switch (result)
        {
            case ShowResult.Finished:
                Analytics.LogEvent("Ad", "Unity ad shown");
                callback.SafeInvoke(AdShowResult.Finished);
                break;
            case ShowResult.Skipped:
                Analytics.LogEvent("Ad", "Unity ad skipped");
                callback.SafeInvoke(AdShowResult.Skipped);
                break;
            case ShowResult.Failed:
                Analytics.LogEvent("Ad", "Unity ads failed");
                callback.SafeInvoke(AdShowResult.Failed);
                break;
        }
    }
}
