using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A sidebar's item list. InitItem makes its items as children, copies of the _itemPrefabName
/// prefab from Resources, each showing icon _formatIcon of its index; once every icon has loaded
/// it sizes itself to hold them and calls back. A tap on an item raises _onClickItem with the
/// item's index (index 0 is the reset item where the list starts at 0); a still locked item opens
/// its unlock instead.
/// </summary>
public class SidebarItemKit : MonoBehaviour
{
    public string _itemPrefabName = "SidebarItem";
    public string _formatIcon = "{0}.png";
    public int _firstIndex = 0;
    public int _itemCount;
    public float _itemSpace = 150f;
    public bool _isHorizontal;

    public CallbackType.UnityEventI _onClickItem = new CallbackType.UnityEventI();

    public void InitItem(CallbackType.CallbackV onReady)
    {
        RectTransform rect = GetComponent<RectTransform>();
        RectTransform prefab = Resources.Load<RectTransform>(_itemPrefabName);
        int loading = _itemCount;
        CallbackType.CallbackV onLoaded = () =>
        {
            if (--loading > 0)
            {
                return;
            }
            float length = _itemSpace * _itemCount;
            rect.sizeDelta = _isHorizontal ? new Vector2(length, _itemSpace) : new Vector2(_itemSpace, length);
            onReady();
        };
        if (_itemCount == 0)
        {
            loading = 1;
            onLoaded();
            return;
        }

        for (int i = 0; i < _itemCount; i++)
        {
            int index = _firstIndex + i;
            RectTransform item = Instantiate(prefab);
            item.gameObject.name = prefab.gameObject.name + index;
            // Scale is saved before SetParent and set again after it, so the item keeps its own.
            Vector3 localScale = item.localScale;
            item.SetParent(rect);
            item.localScale = localScale;
            // Items line up from the list's start, one _itemSpace apart.
            float offset = _itemSpace * (i + 0.5f);
            item.anchoredPosition = _isHorizontal ? new Vector2(offset, 0) : new Vector2(0, -offset);
            item.GetComponent<KTButton>().OnAnimDone.AddListener(() => OnClickItem(item, index));

            Image icon = item.GetComponent<Image>();
            ResManager.Instance.LoadAsset(new ResManager.Asset(string.Format(_formatIcon, index)), (ResManager.Asset asset) =>
            {
                icon.sprite = asset.sprite;
                onLoaded();
            }, (ResManager.Asset asset) =>
            {
                onLoaded();
            });
        }
    }

    void OnClickItem(RectTransform item, int index)
    {
        LockItemKit[] locks = item.GetComponentsInChildren<LockItemKit>();
        if (locks.Length > 0 && locks[0].IsLock())
        {
            locks[0].Unlock();
            return;
        }
        _onClickItem.Invoke(index);
    }

    /// <summary>
    /// Removes the lock of every item.
    /// </summary>
    public void UnlockAll()
    {
        foreach (LockItemKit lockKit in GetComponentsInChildren<LockItemKit>())
        {
            Destroy(lockKit);
        }
    }
}
