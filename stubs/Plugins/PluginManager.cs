// Stand-in for PluginManager, the bridge to the phone's native ads, store and app services, which are
// not here. No network check runs, no ad is ever shown (so the ad events never fire), a purchase answers
// unpaid, a rewarded video answers not watched, rating prints that the store page was asked for, and
// quitting ends the program. Only a test's own call to GrantNextRequest makes the next purchase or video
// succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
    static PluginManager _instance;

    static bool _grantNext;

    readonly List<string> _boughtProducts = new List<string>();

    public static PluginManager Instance
    {
        get { return _instance ?? (_instance = new PluginManager()); }
    }

    /// <summary>The banner placement the game asks for; there is no banner to place.</summary>
    public int showBannerSceneIdx;

#pragma warning disable 67
    public event Action<AdType> OnAdsShowHandler;
    public event Action<AdType> OnAdsRemoveHandler;
#pragma warning restore 67

    /// <summary>For the native network check, which does not exist here, so the callback is never called.</summary>
    public void AddNetworkCheckCallBack(Action<string> callback)
    {
    }

    /// <summary>Asks for an interstitial ad at the placement; none is ever shown here.</summary>
    public void ShowInterstitial(string placement)
    {
    }

    public void RemoveAllAds()
    {
    }

    /// <summary>Makes the next purchase paid, or the next rewarded video watched. Only tests call it.</summary>
    public static void GrantNextRequest()
    {
        _grantNext = true;
    }

    static bool TakeGrant()
    {
        bool granted = _grantNext;
        _grantNext = false;
        return granted;
    }

    /// <summary>Calls back whether the product was paid: never, unless a test granted it.</summary>
    public void Purchase(string productId, Action<bool> callback)
    {
        bool paid = TakeGrant();
        if (paid)
        {
            _boughtProducts.Add(productId);
        }
        callback(paid);
    }

    /// <summary>Calls back with each product that this store sold.</summary>
    public void RestorePurchases(Action<string> callback)
    {
        foreach (string productId in _boughtProducts.ToArray())
        {
            callback(productId);
        }
    }

    /// <summary>Calls back whether the rewarded video was watched: never, unless a test granted it.</summary>
    public void ShowRewardedVideo(Action<bool> callback)
    {
        callback(TakeGrant());
    }

    /// <summary>There is no store to open its rating page, so only the request is printed.</summary>
    public void RateUs()
    {
        Engine.Print("[url] store rating page");
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
