/*
 * Awake stores each corner group's anchored position as its shown place; SetUIBtnShow then, only
 * when the state really changes, plays the move-in or move-out sound and tweens both groups over
 * _moveTime, either back to that place or _moveDistance above it.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Slides the canvas's top corner buttons up out of the screen and back to their places.
/// </summary>
public class UIButtonController : MonoBehaviour
{
    public RectTransform _leftTopBtns;
    public RectTransform _rightTopBtns;
    public float _moveDistance = 200f;
    public float _moveTime = 0.3f;

    bool _isShow = true;
    Vector2 _leftTopShowPos;
    Vector2 _rightTopShowPos;

    void Awake()
    {
        _leftTopShowPos = _leftTopBtns.anchoredPosition;
        _rightTopShowPos = _rightTopBtns.anchoredPosition;
    }

    public void SetUIBtnShow(bool isShow)
    {
        if (_isShow == isShow)
        {
            return;
        }
        _isShow = isShow;
        AudioManager.Instance.PlaySoundEffect(isShow ? GameResPath.SFX_BUTTON_MOVE_IN : GameResPath.SFX_BUTTON_MOVE_OUT);
        MoveButtons(_leftTopBtns, _leftTopShowPos);
        MoveButtons(_rightTopBtns, _rightTopShowPos);
    }

    void MoveButtons(RectTransform buttons, Vector2 showPos)
    {
        // Killing first lets a quick reverse start from wherever the buttons are mid-slide.
        buttons.DOKill();
        buttons.DOAnchorPos(_isShow ? showPos : showPos + new Vector2(0f, _moveDistance), _moveTime);
    }
}
