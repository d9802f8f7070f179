/// <summary>
/// Each scene enters its module once its loading screen is gone; an interstitial ad is asked for when
/// the scene allows one and no-ads is not owned.
/// </summary>
public class ModuleManager
{
    private static ModuleManager _instance = null;

    public static ModuleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ModuleManager();
            }
            return _instance;
        }
    }

    public void EnterModule(string screenName, bool isShowAd)
    {
        if (isShowAd && !LockManager.Instance.IsNoAdsUnlocked())
        {
            PluginManager.Instance.ShowInterstitial(screenName);
        }
    }
}
