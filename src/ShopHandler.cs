using UnityEngine;

/// <summary>
/// Base of the shops: what a purchase calls back with.
/// </summary>
public class ShopHandler : MonoBehaviour
{
    public delegate void IapCallbackDelegate(LockManager.IAP_TYPE iapType);
}
