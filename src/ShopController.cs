using CallbackType;

/// <summary>
/// A shop canvas, from the Resources prefab of the mini shop (one product and a rewarded video) or
/// the full shop. The callbacks are set right after Instantiate.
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
}
