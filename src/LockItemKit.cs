using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lock of a tool or item that is sold in the levels or decorations product: it stays locked until
/// that product or the full one is bought, or a rewarded video unlocks its key, and a tap on it opens
/// the mini shop instead. A kit with no _lockKey is not sold.
/// Apart from that, the mission's order locks a tool until its turn.
/// </summary>
public class LockItemKit : MonoBehaviour
{
    public LockManager.IAP_TYPE _iapType = LockManager.IAP_TYPE.LEVELS;
    public string _lockKey;

    public bool IsLock()
    {
        return !string.IsNullOrEmpty(_lockKey) && !LockManager.Instance.IsItemUnlocked(_iapType, _lockKey);
    }

    public void Unlock()
    {
        ShopController shopController = Instantiate(Resources.Load<ShopController>(ShopController._shopMiniPrefabName));
        shopController.MiniShopType = _iapType;
        shopController.VideoLockKey = _lockKey;
    }

    /// <summary>
    /// A tool locked for the mission's order takes no touch.
    /// </summary>
    public void SetToolLock(bool isLock)
    {
        GetComponent<Image>().raycastTarget = !isLock;
    }
}
