// Stand-in for the AppLovin ad SDK (legacy Unity plugin): nothing is shown; each ad it would show is
// reported with Debug.Log, and a rewarded video counts as watched at once, sent to the listener
// object as the plugin's "REWARDAPPROVEDINFO" event.
using UnityEngine;

public static class AppLovin
{
    static string listener;
    static bool interstitialLoaded, rewardedLoaded;

    public static void InitializeSdk() { }
    public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }

    public static void PreloadInterstitial() { interstitialLoaded = true; }
    public static bool HasPreloadedInterstitial() { return interstitialLoaded; }
    public static void ShowInterstitial()
    {
        interstitialLoaded = false;
        Debug.Log("AppLovin: interstitial shown");
    }

    public static void LoadRewardedInterstitial() { rewardedLoaded = true; }
    public static bool IsIncentInterstitialReady() { return rewardedLoaded; }
    public static void ShowRewardedInterstitial()
    {
        rewardedLoaded = false;
        Debug.Log("AppLovin: rewarded video shown");
        GameObject target = listener == null ? null : GameObject.Find(listener);
        if (target != null) target.SendMessage("onAppLovinEventReceived", "REWARDAPPROVEDINFO");
    }
}
