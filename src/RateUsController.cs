/*
 * Rate-us popup: the why button swaps the first frame for the second, swaps the why button for
 * not-now, plays the open sound and replays the popup's entrance; the rate button defers to the
 * plugin layer.
 */
using DG.Tweening;
using UnityEngine;

public class RateUsController : BasePopupScene
{
    public GameObject _frame1;
    public GameObject _frame2;
    public GameObject _btnWhy;
    public GameObject _btnNotNow;


    protected override void Init()
    {
        base.Init();
    }

    public void OnClickWhy()
    {
        _frame1.SetActive(false);
        _frame2.SetActive(true);
        _btnWhy.SetActive(false);
        _btnNotNow.SetActive(true);
        
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_POPUP_OPEN);

        // From() makes the popup grow from half scale back to its current scale over half a
        // second, with an overshooting ease.
        _popup.transform.DOScale(new Vector3(0.5f, 0.5f, 1f), 0.5f).From().SetEase(Ease.OutBack).OnComplete(() =>
        {
        });
    }

    public void OnClickRateUs()
    {
        PluginManager.Instance.RateUs();
    }
}
