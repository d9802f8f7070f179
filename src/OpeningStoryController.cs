/*
 * Plays the opening cutscene. Init records where the model sits and hides the talk box. StartAnim
 * then runs a timed DOTween sequence: a voice clip, the model's looping animation, the frames
 * sliding in, and finally the model moved under the lower mask for "surprise". OnShowTalk and
 * OnHideTalk take event names, show each text line, put the model back and chain the next
 * animation. The last hide event or a skip click reaches StoryFinished, which runs once and calls
 * the stored callback. Init must run before StartAnim, because the sequence uses _modelRT.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;

public class OpeningStoryController : GameStoryCanvas
{
    [Header("Intro")]
    public SkeletonGraphic _model;
    public RectTransform _talkBox;
    public RectTransform _upFrame;
    public SkeletonGraphic _phone;
    public RectTransform _downFrame;
    public RectTransform _downMask;
    public AudioClip _voFansDown;

    /// <summary>
    /// Set in Init, so OnHideTalk can return the model to its first parent, position and scale
    /// after StartAnim moves it.
    /// </summary>
    private RectTransform _modelRT;
    private Transform _modelParent;
    private Vector2 _modelPos;
    private Vector3 _modelScale;
    /// <summary>
    /// Keeps a skip click and the final hide event from both running the finish sequence.
    /// </summary>
    private bool _isAllDone = false;

    public override void Init()
    {
        base.Init();

        _modelRT = _model.GetComponent<RectTransform>();
        _modelParent = _modelRT.parent;
        _modelPos = _modelRT.anchoredPosition;
        _modelScale = _modelRT.localScale;

        _talkBox.gameObject.SetActive(true);
        // The box stays active but has zero scale, so it is invisible until scaled up.
        _talkBox.localScale = Vector3.zero;
    }

    public void StartAnim(CallbackType.CallbackV callback = null)
    {
        StoryFinishedCallback = callback;
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_voFansDown, 1f, 0f);
        });
        mySequence.AppendCallback(() =>
        {
            _model.AnimationState.SetAnimation(0, "story_1", true);
        });
        // Timeline: 3 s of looping, upper frame 0.7 s, phone 0.4 s, pause 0.2 s, then the phone
        // animation, 2 s, lower frame 0.7 s, so the model switches at about 7 s.
        mySequence.AppendInterval(3f);

        mySequence.Append(_upFrame.DOAnchorPosX(0f, 0.7f).SetEase(Ease.OutBack));
        mySequence.Append(_phone.GetComponent<RectTransform>().DOAnchorPosY(-425f, 0.4f).SetEase(Ease.Linear));
        mySequence.AppendInterval(0.2f);
        mySequence.AppendCallback(() =>
        {
            _phone.AnimationState.SetAnimation(0, "phone", false);

        });
        mySequence.AppendInterval(2f);

        mySequence.Append(_downFrame.DOAnchorPosX(0f, 0.7f).SetEase(Ease.OutBack));
        mySequence.AppendCallback(() =>
        {
            // The position is set in _downMask's space. The values saved in Init undo this.
            _modelRT.SetParent(_downMask);
            _modelRT.anchoredPosition = new Vector2(26f, -1390f);
            _modelRT.localScale = Vector3.one;

            _model.AnimationState.SetAnimation(0, "surprise", false);
        });
    }

    public override void OnShowTalk(string eventName)
    {
        base.OnShowTalk(eventName);

        if (eventName == "surprise_begin")
        {
            ShowTalk(_talkBox, "Oh no… where are my fans?!");
        }else if (eventName == "speak_bengin")
        {
            // This is the only place that moves the talk box, so the third line reuses this
            // position.
            _talkBox.anchoredPosition = new Vector2(98, 31);
            ShowTalk(_talkBox, "I need to make myself even prettier, participate in more hobbies and activities.");
        }else if(eventName == "speak2_begin")
        {
            // The skip button is shown here, with the last line.
            ShowBtnSkip();
            ShowTalk(_talkBox, "So that I can increase my fans to keep my school queen status.");
        }
    }

    public override void OnHideTalk(string eventName)
    {
        base.OnHideTalk(eventName);

        Debug.Log("OnHideTalk eventName:" + eventName);

        // Hiding the "surprise_begin" talk restores the model, slides the upper frame to -800 and
        // then the lower frame to 800 (0.3 s each), and then starts "speak".
        if (eventName == "surprise_begin")
        {
            HideTalk(_talkBox);
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendCallback(() =>
            {
                _modelRT.SetParent(_modelParent);
                _modelRT.anchoredPosition = _modelPos;
                _modelRT.localScale = _modelScale;
            });
            mySequence.Append(_upFrame.DOAnchorPosX(-800f, 0.3f).SetEase(Ease.Linear));
            mySequence.Append(_downFrame.DOAnchorPosX(800f, 0.3f).SetEase(Ease.Linear));
            mySequence.AppendCallback(() =>
            {
                _model.AnimationState.SetAnimation(0, "speak", false);
            });
        }else if(eventName == "speak_bengin")
        {
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendCallback(() =>
            {
                _model.AnimationState.SetAnimation(0, "speak_2", false);
            });
        }else if(eventName == "speak2_begin")
        {
            // The third line closing ends the story.
            HideTalk(_talkBox);
            StoryFinished();
        }
    }

    private void StoryFinished()
    {
        // Later calls return here.
        if (_isAllDone)
            return;

        _isAllDone = true;

        Sequence mySequence = DOTween.Sequence();
        // After 0.3 s the skip button is hidden. After 0.7 s more the model's event handler is
        // stopped and the callback runs.
        mySequence.AppendInterval(0.3f);
        mySequence.AppendCallback(() =>
        {
            HideBtnSkip();
        });
        mySequence.AppendInterval(0.7f);
        mySequence.AppendCallback(() =>
        {
            _model.GetComponent<SkeletonGraphicEventHandler>().StopAnim();
            // The callback is null when StartAnim got no argument.
            if (StoryFinishedCallback != null)
                StoryFinishedCallback();
        });
    }

    public override void OnClickSkip()
    {
        base.OnClickSkip();

        // Skipping takes the same once-only path as the final talk line.
        StoryFinished();
    }
}
