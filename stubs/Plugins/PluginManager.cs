// Stand-in for PluginManager, the bridge to the phone's native ads, store and app services, which are
// not here. No network check runs, no ad is ever shown (so the ad events never fire), and quitting
// ends the program.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
    static PluginManager _instance;

    readonly List<Action<string>> _networkCheckCallbacks = new List<Action<string>>();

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

    /// <summary>Kept for the native network check, which does not exist here, so it is never called.</summary>
    public void AddNetworkCheckCallBack(Action<string> callback)
    {
        _networkCheckCallbacks.Add(callback);
    }

    /// <summary>Asks for an interstitial ad at the placement; none is ever shown here.</summary>
    public void ShowInterstitial(string placement)
    {
    }

    public void RemoveAllAds()
    {
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
