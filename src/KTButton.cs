using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A button that answers a tap with a short press animation and the click sound, then invokes
/// OnAnimDone. A disabled KTButton, or one still animating, ignores taps.
/// </summary>
public class KTButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent OnAnimDone = new UnityEvent();
    public float _pressScale = 0.9f;
    public float _pressTime = 0.1f;

    bool _isAnimating = false;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!enabled || _isAnimating)
        {
            return;
        }
        _isAnimating = true;
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_BUTTON_CLICK);

        Vector3 scale = transform.localScale;
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(scale * _pressScale, _pressTime));
        seq.Append(transform.DOScale(scale, _pressTime));
        seq.AppendCallback(() =>
        {
            _isAnimating = false;
            OnAnimDone.Invoke();
        });
    }
}
