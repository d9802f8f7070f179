using UnityEngine;

/// <summary>
/// The scene's corner buttons: privacy policy, Facebook, mute, shop and rate us, and a level's way
/// back to the map. Each button's tap calls its handler here.
/// </summary>
public class ButtonManager : MonoBehaviour
{
    public RectTransform _btnPrivacyPolicy;
    public RectTransform _btnFacebook;
    public RectTransform _btnMute;
    public RectTransform _btnShop;
    public RectTransform _btnRateUs;

    public void PrivacyPolicyOnClick()
    {
        Application.OpenURL(GameManager.Instance.URL_PRIVACYPOLICY);
    }

    public void FacebookOnClick()
    {
        Application.OpenURL(GameManager.Instance.URL_FACEBOOK);
    }

    public void MuteOnClick()
    {
        AudioManager.Instance.IsMute = !AudioManager.Instance.IsMute;
    }

    public void ShopOnClick()
    {
        GetComponent<GameSceneManager>().ShowShop();
    }

    public void RateUsOnClick()
    {
        Instantiate(Resources.Load<RateUsController>("RateUsCanvas"));
    }

    // Asks whether to leave the level for the map.
    public void BackToMapOnClick()
    {
        Instantiate(Resources.Load<TipToMapController>("TipToMapCanvas"));
    }
}
