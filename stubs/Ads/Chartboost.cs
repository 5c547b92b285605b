// Stand-in for the Chartboost ad SDK: nothing is shown; each ad it would show is reported with
// Debug.Log, and a rewarded video counts as watched at once (didCompleteRewardedVideo).
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        static bool interstitialCached, rewardedCached;

        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static bool isInitialized() { return true; }

        public static void cacheInterstitial(CBLocation location) { interstitialCached = true; }
        public static bool hasInterstitial(CBLocation location) { return interstitialCached; }
        public static void showInterstitial(CBLocation location)
        {
            interstitialCached = false;
            Debug.Log("Chartboost: interstitial shown at " + location);
        }

        public static void cacheRewardedVideo(CBLocation location) { rewardedCached = true; }
        public static bool hasRewardedVideo(CBLocation location) { return rewardedCached; }
        public static void showRewardedVideo(CBLocation location)
        {
            rewardedCached = false;
            Debug.Log("Chartboost: rewarded video shown at " + location);
            // In this stub the completion event fires at once with a reward of 0; the real
            // Chartboost SDK fires it only after the video is watched, passing its configured
            // reward.
            didCompleteRewardedVideo?.Invoke(location, 0);
        }
    }
}
