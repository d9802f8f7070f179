using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pointer helpers.
/// </summary>
public static class InputUtil
{
    /// <summary>
    /// True when the pointer is over a UI element that takes raycasts.
    /// </summary>
    public static bool CheckMouseOnUI()
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        foreach (Graphic graphic in Object.FindObjectsOfType<Graphic>())
        {
            if (!graphic.raycastTarget)
            {
                continue;
            }
            RectTransform rect = graphic.rectTransform;
            Vector3 local = rect.InverseTransformPoint(world);
            if (Mathf.Abs(local.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(local.y) <= rect.sizeDelta.y / 2)
            {
                return true;
            }
        }
        return false;
    }
}
