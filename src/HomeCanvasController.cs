/*
 * Runs the home screen intro. Init parks the animation root off screen and collapses the play
 * button. ShowModel waits 1 second, restores the root and plays the title and the three model
 * Spine animations. When the center model's entry animation ends, it starts its idle loop, calls
 * the caller's callback and pops in the play button, which then pulses forever.
 */
using CallbackType;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HomeCanvasController : GameUICanvas
{
    [Header("Anim")]
    public Transform _anim;
    private Vector3 _markAnimPos;

    public SkeletonAnimation _title;

    // model
    public SkeletonAnimation _modelLeft;
    public SkeletonAnimation _modelCenter;
    public SkeletonAnimation _modelRight;

    [Header("Button Play")]
    public RectTransform _btnPlay;
    Vector3 _btnPlayScale = Vector3.one;

    CallbackV _callback;

    public override void Init()
    {
        base.Init();
        _markAnimPos = _anim.localPosition;
        // Parked at (2000,2000) until ShowModel restores the saved position, so Init must run
        // first.
        _anim.localPosition = new Vector3(2000, 2000, 0);
        _modelCenter.GetComponent<ModelClothHandler>().InitHome();
        _btnPlayScale = _btnPlay.localScale;
        _btnPlay.localScale = Vector3.zero;
    }

    public void ShowModel(CallbackV callback = null)
    {
        _callback = callback;
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(() =>
        {
            _anim.localPosition = _markAnimPos;
            _title.AnimationState.SetAnimation(0, "1", false);
            _modelLeft.AnimationState.SetAnimation(0, "home", true);
            _modelCenter.AnimationState.SetAnimation(0, "home_donghua", false).Complete += (Spine.TrackEntry trackEntry) =>
            {
                _modelCenter.AnimationState.SetAnimation(0, "home_donghua_huxi", true);
                if(_callback != null)
                    _callback();
                ShowBtnPlay();
            };
            _modelRight.AnimationState.SetAnimation(0, "home", true);
        });
    }

    private void ShowBtnPlay()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(_btnPlay.transform.DOScale(_btnPlayScale, 0.8f));
        mySequence.AppendCallback(() =>
        {
            // With a stored scale of 1, the button then yoyos between (0.8,1.1) and (1.2,0.9) with
            // no end.
            _btnPlay.localScale = (_btnPlayScale + new Vector3(-0.2f, 0.1f, 0));
            _btnPlay.DOScale(_btnPlayScale + new Vector3(0.2f, -0.1f, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo);
        });
    }
}
