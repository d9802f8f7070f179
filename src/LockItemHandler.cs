using System.Collections.Generic;
using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's lock items: the lock over a locked scene, and what a purchase unlocks.
/// </summary>
public class LockItemHandler : MonoBehaviour
{
    public delegate void UnlockItemsCallback(GameObject[] arrayLockItem);

    public delegate void UnlockItemCallback(GameObject lockItem);

    public float _unlockFadeTime = 0.5f;

    RectTransform _sceneLock;

    /// <summary>
    /// Everything is unlocked by the full purchase, or by every other product that is sold.
    /// </summary>
    public bool IsAllUnlock()
    {
        LockManager lockManager = LockManager.Instance;
        return lockManager.IsFullUnlocked() || (lockManager.IsNoAdsUnlocked()
            && lockManager.IsIapUnlocked(LockManager.IAP_TYPE.LEVELS) && lockManager.IsIapUnlocked(LockManager.IAP_TYPE.DECORATIONS));
    }

    /// <summary>
    /// Calls back with the lock items that the purchase opens, or null when it opens none here.
    /// </summary>
    public void IapUnlock(LockManager.IAP_TYPE iapType, UnlockItemsCallback callback)
    {
        List<GameObject> listItem = new List<GameObject>();
        if (null != _sceneLock && (iapType == LockManager.IAP_TYPE.LEVELS || iapType == LockManager.IAP_TYPE.FULL))
        {
            listItem.Add(_sceneLock.gameObject);
        }
        callback(listItem.Count > 0 ? listItem.ToArray() : null);
    }

    /// <summary>
    /// Covers the parent with the scene lock; a tap on its lock image "ItemLockImage" calls back.
    /// </summary>
    public void ActiveSceneLock(RectTransform parent, CallbackV callback)
    {
        GameObject sceneLock = new GameObject("SceneLock");
        _sceneLock = sceneLock.AddComponent<RectTransform>();
        _sceneLock.SetParent(parent);
        _sceneLock.localPosition = Vector3.zero;

        GameObject lockImage = new GameObject("ItemLockImage");
        lockImage.AddComponent<Image>();
        lockImage.AddComponent<KTButton>().OnAnimDone.AddListener(() => callback());
        lockImage.transform.SetParent(_sceneLock);
        lockImage.transform.localPosition = Vector3.zero;
    }

    public RectTransform GetSceneLock()
    {
        return _sceneLock;
    }

    /// <summary>
    /// Once the scene has been unlocked, its lock fades away and is then handed to the callback.
    /// </summary>
    public void VideoUnlockScene(UnlockItemCallback callback)
    {
        if (null != _sceneLock)
        {
            _sceneLock.Find("ItemLockImage").GetComponent<Image>().DOFade(0f, _unlockFadeTime).OnComplete(() =>
            {
                callback(_sceneLock.gameObject);
            });
        }
    }
}
