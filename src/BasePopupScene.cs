using CallbackType;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of the popup canvases: the popup grows in when it starts, and Close shrinks it, calls
/// CloseCallback and removes the canvas.
/// </summary>
public class BasePopupScene : MonoBehaviour
{
    public Transform _popup;
    public float _popupTime = 0.3f;

    public CallbackB CloseCallback;

    void Start()
    {
        Init();
    }

    protected virtual void Init()
    {
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_POPUP_OPEN);
        Vector3 scale = _popup.localScale;
        _popup.localScale = Vector3.zero;
        _popup.DOScale(scale, _popupTime).SetEase(Ease.OutBack);
    }

    protected void Close()
    {
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_POPUP_CLOSE);
        _popup.DOKill();
        _popup.DOScale(Vector3.zero, _popupTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (CloseCallback != null)
            {
                CloseCallback(true);
            }
            Destroy(gameObject);
        });
    }

    // The popup's close or "no" button.
    public void OnClickClose()
    {
        Close();
    }
}
