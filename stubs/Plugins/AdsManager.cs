// Stand-in for the ad service: RequestRewarded loads a blank rewarded ad, and showing it plays it to
// its end at once.
using System;
using UnityEngine;

public class AdsManager {

    static AdsManager instance;

    public static AdsManager Instance => instance ?? (instance = new AdsManager());

    public bool IsLoadedRewardedVideoAd { get; private set; }

    public void RequestRewarded() {
        IsLoadedRewardedVideoAd = true;
        Debug.Log("AdsManager: a blank rewarded ad is loaded");
    }

    public void ShowRewardedVideoAd(Action<bool> onClosed) {
        IsLoadedRewardedVideoAd = false;
        Debug.Log("AdsManager: the blank rewarded ad played to its end");
        onClosed(true);
    }
}
