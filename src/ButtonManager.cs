using UnityEngine;

/// <summary>
/// The scene's corner buttons: privacy policy, Facebook, mute, shop and rate us.
/// </summary>
public class ButtonManager : MonoBehaviour
{
    public RectTransform _btnPrivacyPolicy;
    public RectTransform _btnFacebook;
    public RectTransform _btnMute;
    public RectTransform _btnShop;
    public RectTransform _btnRateUs;

    /// <summary>
    /// Opens the rate-us popup (the rate button, and the map's prompt).
    /// </summary>
    public void RateUsOnClick()
    {
    }
}
