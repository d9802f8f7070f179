using System;
using CallbackType;

/// <summary>
/// A shop canvas, from the Resources prefab of the mini shop (one product and a rewarded video) or
/// the full shop. The callbacks are set right after Instantiate. A paid purchase is recorded, calls
/// IapCallback and closes the shop; an unpaid one leaves everything as it was.
/// </summary>
public class ShopController : ShopHandler
{
    public static string _shopMiniPrefabName = "ShopMini";
    public static string _shopFullPrefabName = "ShopFull";

    public LockManager.IAP_TYPE MiniShopType { get; set; }

    public string VideoLockKey { get; set; }

    public IapCallbackDelegate IapCallback { get; set; }

    public CallbackB VideoLockCallback { get; set; }

    public CallbackV ShopCloseCallback { get; set; }

    public void OnClickBuyFull()
    {
        Buy(LockManager.IAP_TYPE.FULL);
    }

    public void OnClickBuyNoAds()
    {
        Buy(LockManager.IAP_TYPE.NOADS);
    }

    public void OnClickBuyLevels()
    {
        Buy(LockManager.IAP_TYPE.LEVELS);
    }

    public void OnClickBuyDecorations()
    {
        Buy(LockManager.IAP_TYPE.DECORATIONS);
    }

    // The mini shop's product.
    public void OnClickBuyMini()
    {
        Buy(MiniShopType);
    }

    public void OnClickRestore()
    {
        PluginManager.Instance.RestorePurchases(delegate(string productId)
        {
            foreach (LockManager.IAP_TYPE iapType in Enum.GetValues(typeof(LockManager.IAP_TYPE)))
            {
                if (LockManager.Instance.ProductId(iapType) == productId)
                {
                    Paid(iapType);
                }
            }
        });
    }

    public void OnClickWatchVideo()
    {
        PluginManager.Instance.ShowRewardedVideo(delegate(bool isWatched)
        {
            if (!isWatched)
            {
                return;
            }
            LockManager.Instance.SetVideoUnlocked(VideoLockKey);
            if (VideoLockCallback != null)
            {
                VideoLockCallback(true);
            }
            Destroy(gameObject);
        });
    }

    public void OnClickClose()
    {
        if (ShopCloseCallback != null)
        {
            ShopCloseCallback();
        }
        Destroy(gameObject);
    }

    void Buy(LockManager.IAP_TYPE iapType)
    {
        PluginManager.Instance.Purchase(LockManager.Instance.ProductId(iapType), delegate(bool isPaid)
        {
            if (isPaid)
            {
                Paid(iapType);
            }
        });
    }

    void Paid(LockManager.IAP_TYPE iapType)
    {
        LockManager.Instance.SetIapUnlocked(iapType);
        if (IapCallback != null)
        {
            IapCallback(iapType);
        }
        Destroy(gameObject);
    }
}
