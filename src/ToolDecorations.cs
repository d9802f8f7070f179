using UnityEngine;

/// <summary>
/// Stickers and decorations placed from a sidebar. Picking an item (its index, as the sidebar hands it to
/// every tool) puts a copy of _itemPrefab, showing the item's image, under _itemParent at the middle of
/// _maskCollisionArea; the copy keeps the prefab's material, which a masked part (a nail) sets to its
/// _mask's. Index 0 removes them all. While SetItemMovable(true), a placed item follows the finger, and
/// it never leaves _maskCollisionArea: a move that would take it out is not taken.
/// </summary>
public class ToolDecorations : MonoBehaviour
{
    public SpriteMask _mask;
    public Transform _itemParent;
    public GameObject _maskCollisionArea;
    public GameObject _itemPrefab;
    public string _formatImage = "{0}.png";

    bool _isMovable;
    Transform _dragItem;
    Vector3 _dragOffset;

    public void SetItemMovable(bool isMovable)
    {
        _isMovable = isMovable;
        _dragItem = null;
    }

    public void OnClickSidebarItem(int index)
    {
        if (index == 0)
        {
            for (int i = 0; i < _itemParent.childCount; i++)
            {
                Destroy(_itemParent.GetChild(i).gameObject);
            }
            return;
        }

        string url = string.Format(_formatImage, index);
        ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Sprite), (ResManager.Asset obj) =>
        {
            // Cached, so the image stays when the sidebar's images are freed as another bar comes in.
            obj.cached = true;
            GameObject item = Instantiate(_itemPrefab, _maskCollisionArea.transform.position, Quaternion.identity);
            item.transform.SetParent(_itemParent);
            item.GetComponent<SpriteRenderer>().sprite = obj.sprite;
        });
    }

    void Update()
    {
        if (!_isMovable || !Input.GetMouseButton(0))
        {
            _dragItem = null;
            return;
        }

        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            _dragItem = FindItem(pos);
            if (_dragItem)
            {
                _dragOffset = _dragItem.position - pos;
            }
        }
        else if (_dragItem)
        {
            Vector3 toPos = pos + _dragOffset;
            if (IsInMaskArea(toPos))
            {
                _dragItem.position = toPos;
            }
        }
    }

    /// <summary>The placed item under the point, the top one first.</summary>
    Transform FindItem(Vector3 pos)
    {
        Collider2D[] colliders = Physics2D.OverlapPointAll(pos);
        for (int i = _itemParent.childCount - 1; i >= 0; i--)
        {
            Transform item = _itemParent.GetChild(i);
            foreach (Collider2D c in colliders)
            {
                if (c.transform == item)
                {
                    return item;
                }
            }
        }
        return null;
    }

    bool IsInMaskArea(Vector3 pos)
    {
        foreach (Collider2D c in Physics2D.OverlapPointAll(pos))
        {
            if (c.gameObject == _maskCollisionArea)
            {
                return true;
            }
        }
        return false;
    }
}
