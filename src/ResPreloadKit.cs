using CallbackType;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image that is loaded before its scene starts: the sprite of _asset goes onto this object's
/// SpriteRenderer, or else its Image.
/// </summary>
public class ResPreloadKit : MonoBehaviour
{
    public ResManager.Asset _asset;

    /// <summary>
    /// The callback comes once the load has ended, whether or not it succeeded.
    /// </summary>
    public void Preload(CallbackV callback)
    {
        ResManager.Instance.LoadAsset(_asset, delegate(ResManager.Asset asset)
        {
            asset.cached = true;
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (null != spriteRenderer)
            {
                spriteRenderer.sprite = asset.sprite;
            }
            else if (null != GetComponent<Image>())
            {
                GetComponent<Image>().sprite = asset.sprite;
            }
            callback();
        }, delegate
        {
            callback();
        });
    }
}
