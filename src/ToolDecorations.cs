using UnityEngine;

/// <summary>
/// Stickers and decorations placed from a sidebar.
/// </summary>
public class ToolDecorations : MonoBehaviour
{
    public SpriteMask _mask;
    public Transform _itemParent;
    public GameObject _maskCollisionArea;
    public GameObject _itemPrefab;

    public void SetItemMovable(bool isMovable)
    {
    }
}
