/*
 * Runs a tap-to-fill catwalk mini-game followed by a scoring show on a UI canvas. Init stores the
 * rest positions of the result view, rating board and progress bar, then moves them off-screen.
 * StartCatwalk starts the lights, walks the model into a repeating route, and after two seconds
 * lets Update spawn tap buttons at random intervals. Each completed button adds to a tap count
 * that fills the progress bar; reaching the required count flags the mission done, and the model's
 * current pose set then ends in StartScore. StartScore covers the layout change with an audience
 * shot, reveals random scores and the rating board, and finally shows the next button.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level7CanvasController : GameUICanvas
{
    /// <summary>
    /// Button prefab names, handed out in order by GetTapBtnName and loaded from Resources under
    /// "Level7/TapButton/".
    /// </summary>
    string[] _arrayTapBtnName = new string[] { "TapFace", "TapHeart", "TapRate", "TapShot" };

    [Space]
    public Transform _view;

    public Transform _model;

    /// <summary>
    /// Spine animation of _model, fetched in Init; walk, breathe and pose animations all replace
    /// each other on its track 0.
    /// </summary>
    Spine.Unity.SkeletonAnimation _modelAnim;

    public GameObject _resultUI;

    public Transform _resultView;

    /// <summary>
    /// Rest position of _resultView, captured in Init before the view is parked at y 2500;
    /// StartScore puts it back.
    /// </summary>
    Vector3 _resultViewPos;

    public ScoreNumber _numberLeft;

    public ScoreNumber _numberMiddle;

    public ScoreNumber _numberRight;

    public Spine.Unity.SkeletonAnimation _modelLeft;

    public Spine.Unity.SkeletonAnimation _modelRight;

    public Spine.Unity.SkeletonAnimation _rateBoard;

    /// <summary>
    /// Rest position of the rating board, captured in Init before it is parked off-screen and
    /// restored during the score reveal.
    /// </summary>
    Vector3 _rateBoardPos;

    public AudioClip _scoringVO;

    public AudioClip _resultVO;

    public Transform _lightRotate;

    public Transform _lightFadeBig;

    public Transform _lightFadeSmall;

    public Transform _spotlightLeft;

    public Transform _spotlightRight;

    /// <summary>
    /// Next index into _arrayTapBtnName; GetTapBtnName wraps it to 0 once it runs past the last
    /// name.
    /// </summary>
    int _tapBtnNameIndex;

    public RectTransform _tapBtnParent;

    public AudioClip _tapSoundEffect;

    public RectTransform _targetPosParent;

    /// <summary>
    /// Bag of unused spawn spots, refilled from _targetPosParent's children when empty, so each
    /// spot is used once per round.
    /// </summary>
    List<RectTransform> _listTargetPos = new List<RectTransform>();

    public RectTransform _tipParent;

    public RectTransform _pBar;

    /// <summary>
    /// Rest position of the progress bar; Init shifts the bar up 200 and StartCatwalk tweens it
    /// back here.
    /// </summary>
    Vector2 _pBarPos;

    public Image _progressBar;

    /// <summary>
    /// Completed taps needed to fill the bar and end the mission; UpdateProgress divides by it, so
    /// it must not be zero.
    /// </summary>
    int _REQUIRE_TAP_TIMES = 70;

    int _currentTapTimes;

    /// <summary>
    /// Once set, Update stops spawning, later button completions are ignored, and the next finished
    /// pose set in WalkToSpot calls StartScore instead of continuing the walk.
    /// </summary>
    bool _isMissionDone;

    bool _startShowTapBtn;

    /// <summary>
    /// Random delay between spawns; it starts at 0, so the first Update after tapping is enabled
    /// spawns a button at once.
    /// </summary>
    float _waitTimeMax;

    float _waitTimeCount;

    public Transform _audience;

    public AudioClip _cheerSound;

    public AudioClip _ratingResultSound;

    public ParticleSystem _doneParticle;
    /// <summary>
    /// Final spot of the previous bag round, kept so a refilled bag never starts with the spot that
    /// was just used.
    /// </summary>
    private RectTransform _lastTargetPos;

    private void Update()
    {
        if (_isMissionDone) { return; }
        if (_startShowTapBtn == false) { return; }

        // Only accumulates frame time until the current delay has passed. After each spawn a new
        // delay of 0.5 to 1.8 s is rolled; a roll of 1.2 means roughly 1.2 s of frames before the
        // next button.
        if (_waitTimeMax > 0 && _waitTimeCount < _waitTimeMax)
        {
            _waitTimeCount += Time.deltaTime;
            return;
        }
        NextTapBtn();
        _waitTimeMax = UnityEngine.Random.Range(0.5f, 1.8f);
        _waitTimeCount = 0;
    }

    public override void Init()
    {
        base.Init();
        _resultViewPos = _resultView.localPosition;
        // Parks the result view far above the visible area until StartScore restores it.
        _resultView.localPosition = new Vector3(0, 2500, 0);

        _rateBoardPos = _rateBoard.transform.localPosition;
        _rateBoard.transform.localPosition = new Vector3(0, 2500, 0);

        _modelAnim = _model.GetComponent<Spine.Unity.SkeletonAnimation>();
        _model.GetComponent<ModelClothHandler>().InitModelSkin();

        // Starting spot beside the stage; StartCatwalk first walks the model from here to (0.34,
        // -4.04).
        _model.localPosition = new Vector3(6.25f, -4.04f, 0);

        _lightRotate.GetComponent<SpriteRenderer>().enabled = false;
        _lightFadeBig.GetComponent<SpriteRenderer>().enabled = false;
        _lightFadeSmall.GetComponent<SpriteRenderer>().enabled = false;

        _pBarPos = _pBar.anchoredPosition;
        // The rest position must be read before the offset is added, or StartCatwalk would tween
        // the bar back to the hidden spot.
        _pBar.anchoredPosition += new Vector2(0, 200);

        _startShowTapBtn = false;
    }

    public void StartCatwalk()
    {
        ShowBlockView();

        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            ShowLight();

            // The entry walk is the only unflipped stop; its completion hands over to LoopWalk,
            // which repeats the route.
            WalkToSpot(new Vector3(0.34f, -4.04f, 0), new Vector3(0.5f, 0.5f, 1), new Vector3(0f, 0, 0), new Vector3(1f, 1f, 1), false, () =>
             {
                 LoopWalk();
             });

            _pBar.DOAnchorPos(_pBarPos, 0.3f).SetEase(Ease.OutBack);
        });
        // This interval runs alongside the separate walk sequence, so tapping is enabled two
        // seconds into the entry walk, not after it.
        mySequence.AppendInterval(2f);
        mySequence.AppendCallback(() =>
        {
            _startShowTapBtn = true;
        });
    }

    /// <summary>
    /// Six stops are chained through completion callbacks, and the last calls LoopWalk again. The
    /// chain ends only when WalkToSpot finds _isMissionDone set and calls StartScore instead. Each
    /// stop also moves and scales _view; the third stop, for example, pushes the view to x 9.21 at
    /// scale 1.2.
    /// </summary>
    void LoopWalk()
    {
        WalkToSpot(new Vector3(-7.97f, -4.04f, 0), new Vector3(0.5f, 0.5f, 1), new Vector3(7.68f, 0, 0), new Vector3(1f, 1f, 1), true, () =>
        {
            WalkToSpot(new Vector3(-3.58f, -3.2f, 0), new Vector3(-0.4f, 0.4f, 1), new Vector3(4.4f, 0, 0), new Vector3(1.2f, 1.2f, 1), true, () =>
            {
                WalkToSpot(new Vector3(-7.52f, -3.2f, 0), new Vector3(0.4f, 0.4f, 1), new Vector3(9.21f, 0, 0), new Vector3(1.2f, 1.2f, 1), true, () =>
                {
                    WalkToSpot(new Vector3(-3.98f, -1.5f, 0), new Vector3(-0.3f, 0.3f, 1), new Vector3(6.39f, -0.59f, 0), new Vector3(1.5f, 1.5f, 1), true, () =>
                    {
                        WalkToSpot(new Vector3(-7.97f, -4.04f, 0), new Vector3(0.5f, 0.5f, 1), new Vector3(7.68f, 0, 0), new Vector3(1f, 1f, 1), true, () =>
                        {
                            WalkToSpot(new Vector3(0.34f, -4.04f, 0), new Vector3(-0.5f, 0.5f, 1), new Vector3(0f, 0, 0), new Vector3(1f, 1f, 1), true, () =>
                             {
                                 LoopWalk();
                             });
                        });
                    });
                });
            });
        });
    }

    void ShowLight()
    {
        // Staggered start: spotlights and the small glow at 0 s, the big glow at 0.8 s, and the
        // rotating light at 1.3 s.
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            ShowSpotLight();
            ShowLightFadeSmall();
        });
        mySequence.AppendInterval(0.8f);
        mySequence.AppendCallback(() =>
        {
            ShowLightFadeBig();
        });
        mySequence.AppendInterval(0.5f);
        mySequence.AppendCallback(() =>
        {
            ShowLightRotate();
        });
    }

    void ShowLightRotate()
    {
        _lightRotate.GetComponent<SpriteRenderer>().enabled = true;
        Sequence mySequence = DOTween.Sequence();
        // Loops forever: a 10 s rotation to -180 degrees, two blinks (fade out over 0.6 s, back in
        // over 0.1 s), then the rotation again.
        mySequence.Append(_lightRotate.DOLocalRotate(new Vector3(0, 0, -180), 10, RotateMode.FastBeyond360));
        mySequence.Append(_lightRotate.GetComponent<SpriteRenderer>().DOFade(0, 0.6f));
        mySequence.Append(_lightRotate.GetComponent<SpriteRenderer>().DOFade(1, 0.1f));
        mySequence.Append(_lightRotate.GetComponent<SpriteRenderer>().DOFade(0, 0.6f));
        mySequence.Append(_lightRotate.GetComponent<SpriteRenderer>().DOFade(1, 0.1f));
        mySequence.Append(_lightRotate.DOLocalRotate(new Vector3(0, 0, -180), 10, RotateMode.FastBeyond360));
        mySequence.SetLoops(-1);
    }

    void ShowLightFadeBig()
    {
        _lightFadeBig.GetComponent<SpriteRenderer>().enabled = true;
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            // Resetting alpha at the start of every loop makes each 4 s cycle fade in from 0 to 1
            // while growing to 1.15, then fade out while growing to 1.3.
            _lightFadeBig.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        });
        mySequence.Append(_lightFadeBig.DOScale(new Vector3(1.15f, 1.15f, 1), 2));
        mySequence.Join(_lightFadeBig.GetComponent<SpriteRenderer>().DOFade(1, 2));
        mySequence.Append(_lightFadeBig.DOScale(new Vector3(1.3f, 1.3f, 1), 2));
        mySequence.Join(_lightFadeBig.GetComponent<SpriteRenderer>().DOFade(0, 2));
        mySequence.SetLoops(-1);
    }

    void ShowLightFadeSmall()
    {
        _lightFadeSmall.GetComponent<SpriteRenderer>().enabled = true;
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            // Same 4 s fade-and-grow cycle as the big glow, with alpha reset to 0 at the start of
            // each loop.
            _lightFadeSmall.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        });
        mySequence.Append(_lightFadeSmall.DOScale(new Vector3(1.15f, 1.15f, 1), 2));
        mySequence.Join(_lightFadeSmall.GetComponent<SpriteRenderer>().DOFade(1, 2));
        mySequence.Append(_lightFadeSmall.DOScale(new Vector3(1.3f, 1.3f, 1), 2));
        mySequence.Join(_lightFadeSmall.GetComponent<SpriteRenderer>().DOFade(0, 2));
        mySequence.SetLoops(-1);
    }

    void ShowSpotLight()
    {
        Sequence mySequence = DOTween.Sequence();
        // Relative swings of -15, +30 and -15 degrees net to zero, so each 20 s loop returns both
        // spotlights to where they began.
        mySequence.Append(_spotlightLeft.DOLocalRotate(new Vector3(0, 0, -15), 5, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        mySequence.Join(_spotlightRight.DOLocalRotate(new Vector3(0, 0, -15), 5, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        mySequence.Append(_spotlightLeft.DOLocalRotate(new Vector3(0, 0, 30), 10, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        mySequence.Join(_spotlightRight.DOLocalRotate(new Vector3(0, 0, 30), 10, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        mySequence.Append(_spotlightLeft.DOLocalRotate(new Vector3(0, 0, -15), 5, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        mySequence.Join(_spotlightRight.DOLocalRotate(new Vector3(0, 0, -15), 5, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        mySequence.SetLoops(-1);
    }

    float GetWalkTime(Vector3 fromPos, Vector3 toPos)
    {
        // Straight-line distance in x and y (z is ignored) divided by _walkSpeed. From (6.25,
        // -4.04) to (0.34, -4.04) is 5.91 units, so that walk takes 2.955 s.
        float distance = Mathf.Sqrt(Mathf.Pow(toPos.x - fromPos.x, 2) + Mathf.Pow(toPos.y - fromPos.y, 2));
        float time = distance / _walkSpeed;
        return time;
    }

    /// <summary>
    /// Walking speed in local units per second.
    /// </summary>
    float _walkSpeed = 2f;

    /// <summary>
    /// Bag of pose numbers 1 to 8 drawn without repeats.
    /// </summary>
    List<int> _listPose = new List<int>();

    string GetPoseAnimName()
    {
        // Refills the bag only when it is empty, so all eight poses play before any repeats. After
        // drawing 3 and 7, the next draw picks among the remaining six.
        if (_listPose.Count == 0)
        {
            for (int i = 0; i < 8; i++)
            {
                _listPose.Add(i + 1);
            }
        }

        int randomIndex = UnityEngine.Random.Range(0, _listPose.Count);
        int poseNum = _listPose[randomIndex];
        _listPose.Remove(poseNum);

        return string.Format("lv2_pose{0}", poseNum);
    }

    void WalkToSpot(Vector3 modelToPos, Vector3 modelToScale, Vector3 viewToPos, Vector3 viewToScale, bool isFlipX, CallbackType.CallbackV callback)
    {
        // Duration comes from the model's current position, so the same stop takes longer when it
        // is reached from farther away.
        float walkTime = GetWalkTime(_model.localPosition, modelToPos);
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            _modelAnim.AnimationState.SetAnimation(0, "walk", true);
        });
        // Model move, model scale, view move and view scale are joined with one duration, so the
        // framing follows the model and all four finish together.
        mySequence.Append(_model.DOLocalMove(modelToPos, walkTime).SetEase(Ease.Linear));
        mySequence.Join(_model.DOScale(modelToScale, walkTime));
        mySequence.Join(_view.DOLocalMove(viewToPos, walkTime));
        mySequence.Join(_view.DOScale(viewToScale, walkTime));
        mySequence.AppendCallback(() =>
        {
            // The flip negates the target x scale, so a negative target with a flip comes out
            // positive; (-0.4, 0.4, 1) flipped becomes 0.4.
            _model.localScale = new Vector3(isFlipX ? -modelToScale.x : modelToScale.x, modelToScale.y, modelToScale.z);
            _modelAnim.AnimationState.SetAnimation(0, "lv1_huxi", true);
        });
        mySequence.AppendInterval(0.5f);
        mySequence.AppendCallback(() =>
        {
            //   POSE sequence
            _modelAnim.AnimationState.SetAnimation(0, GetPoseAnimName(), false).Complete += delegate
            {
                // Three random poses play back to back through Complete handlers. The mission flag
                // is checked only after the third, so a mission that ends mid-walk switches to
                // scoring at the end of the current pose set.
                _modelAnim.AnimationState.SetAnimation(0, GetPoseAnimName(), false).Complete += delegate
                {
                    _modelAnim.AnimationState.SetAnimation(0, GetPoseAnimName(), false).Complete += delegate
                    {
                        if (_isMissionDone)
                        {
                            StartScore();
                        }
                        else
                        {
                            callback();
                        }
                    };
                };
            };
        });
    }

    string GetTapBtnName()
    {
        // Round-robin: after "TapShot" the index is out of range, so it resets and "TapFace" comes
        // next.
        if (_tapBtnNameIndex < 0 || _tapBtnNameIndex >= _arrayTapBtnName.Length)
        {
            _tapBtnNameIndex = 0;
        }
        string keyName = _arrayTapBtnName[_tapBtnNameIndex];
        _tapBtnNameIndex++;
        return keyName;
    }

    RectTransform GetTargetPos()
    {
        if (_listTargetPos.Count == 0)
        {
            for (int i = 0; i < _targetPosParent.childCount; i++)
            {
                _listTargetPos.Add(_targetPosParent.GetChild(i).GetComponent<RectTransform>());
            }
        }
        int randomIndex = UnityEngine.Random.Range(0, _listTargetPos.Count);
        // A full bag means a new round has just started; the pick is re-rolled while it matches
        // the spot that ended the previous round.
        if (_targetPosParent.childCount == _listTargetPos.Count)
        {
            while (_listTargetPos[randomIndex] == _lastTargetPos)
            {
                randomIndex = UnityEngine.Random.Range(0, _listTargetPos.Count);
            }
        }
        RectTransform targetPos = _listTargetPos[randomIndex];
        _listTargetPos.Remove(targetPos);
        // Records the spot only when it empties the bag, which makes it the last spot of the
        // round.
        if (_listTargetPos.Count == 0)
        {
            _lastTargetPos = targetPos;
        }
        return targetPos;
    }

    void NextTapBtn()
    {
        if (_isMissionDone) { return; }
        string btnName = GetTapBtnName();
        Level2TapBtn btn = Instantiate(Resources.Load<Level2TapBtn>(string.Format("Level7/TapButton/{0}", btnName)));
        // Reparenting keeps the world scale by changing localScale, so the prefab's own scale is
        // saved here and restored after the move.
        Vector3 btnScale = btn.GetComponent<RectTransform>().localScale;
        btn.GetComponent<RectTransform>().SetParent(_tapBtnParent);

        RectTransform tempTargetPos = GetTargetPos();

        // Zeroing the local position clears any z offset before anchoredPosition copies the chosen
        // spot.
        btn.transform.localPosition = Vector3.zero;
        btn.GetComponent<RectTransform>().anchoredPosition = tempTargetPos.anchoredPosition;
        btn.GetComponent<RectTransform>().localScale = btnScale;

        btn.IsDoneCallback = (isDone) =>
         {
             // Only completed buttons count, and only before the mission ends. The mission flips
             // on exactly the tap that reaches _REQUIRE_TAP_TIMES.
             if (!isDone) { return; }
             if (_isMissionDone) { return; }
             _currentTapTimes++;
             if (_currentTapTimes == _REQUIRE_TAP_TIMES)
             {
                 _isMissionDone = true;
                 ShowBlockView();
             }
             UpdateProgress(() =>
             {
                 // Because UpdateProgress kills any earlier fill tween, this cleanup runs once,
                 // after the final fill: it deactivates every spawned button and slides the bar up
                 // to y 2000.
                 if (_isMissionDone)
                 {
                     for (int i = 0; i < _tapBtnParent.childCount; i++)
                     {
                         Transform child = _tapBtnParent.GetChild(i);
                         if (null != child)
                         {
                             child.gameObject.SetActive(false);
                         }
                     }

                     _pBar.DOAnchorPosY(2000, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                     {
                     });
                 }
             });
         };

        HideBlockView();
    }

    void UpdateProgress(CallbackType.CallbackV callback)
    {
        // Fill fraction of the required taps, clamped to 1; 35 of 70 gives 0.5.
        float amount = _currentTapTimes * 1.0f / _REQUIRE_TAP_TIMES;
        if (amount > 1) { amount = 1; }

        // Cheers at the first tap, at 23 and 46 (about one third and two thirds of 70), and at the
        // final tap.
        if (_currentTapTimes == 1 || _currentTapTimes == 23 || _currentTapTimes == 46 || _currentTapTimes == _REQUIRE_TAP_TIMES)
        {
            AudioManager.Instance.PlaySoundEffect(_cheerSound);
        }

        // Killing the running fill restarts it from the current amount; the killed tween's
        // OnComplete does not run, so only the latest tap's callback fires.
        _progressBar.DOKill();
        _progressBar.DOFillAmount(amount, 1f).OnComplete(() =>
        {
            callback();
        });
    }

    public void ShowAudience(float showTime, CallbackType.CallbackV callback1, CallbackType.CallbackV callback2)
    {
        string soundID = string.Empty;
        // callback1 runs immediately with the audience shown at scale 2. After 0.1 s the audience
        // shrinks to 1 over showTime, then it is hidden, the cheer music is stopped by its
        // returned ID, and callback2 runs.
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            _audience.GetComponent<SpriteRenderer>().enabled = true;
            _audience.localScale = new Vector3(2, 2, 1);
            soundID = AudioManager.Instance.PlayMusic(_cheerSound);
            callback1();
        });
        mySequence.AppendInterval(0.1f);
        mySequence.Append(_audience.DOScale(Vector3.one, showTime));
        mySequence.AppendCallback(() =>
        {
            _audience.GetComponent<SpriteRenderer>().enabled = false;
            if (!string.IsNullOrEmpty(soundID))
            {
                AudioManager.Instance.StopMusicByGUID(soundID);
            }
            callback2();
        });
    }

    public void StartScore()
    {
        ShowAudience(5, () =>
        {
            _resultUI.SetActive(true);
            _resultView.localPosition = _resultViewPos;
            _model.localScale = new Vector3(0.4f, 0.4f, 1);
            _model.localPosition = new Vector3(-5.19f, -4.17f, 0);
            _view.localScale = Vector3.one;
            _view.localPosition = new Vector3(5.23f, 0, 0);
            _modelAnim.AnimationState.SetAnimation(0, "lv1_huxi", true);
            _modelLeft.AnimationState.SetAnimation(0, "lv7", true);
            _modelRight.AnimationState.SetAnimation(0, "lv7", true);
        }, () =>
        {
            // Timed reveal: scoring voice at 0 s, scores at 3 s, rating board at 8 s, a second
            // rating sound at 8.8 s, and particles with the next button at 12 s.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(_scoringVO);
            });
            mySequence.AppendInterval(3f);
            mySequence.AppendCallback(() =>
            {
                // Integer Random.Range excludes its upper bound, so the scores fall in 301–499,
                // 501–699 and 101–299.
                _numberLeft.ShowNumber(UnityEngine.Random.Range(301, 500));
                _numberMiddle.ShowNumber(UnityEngine.Random.Range(501, 700));
                _numberRight.ShowNumber(UnityEngine.Random.Range(101, 300));
            });
            mySequence.AppendInterval(5f);
            mySequence.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(_resultVO);
                _rateBoard.transform.localPosition = _rateBoardPos;
                _rateBoard.AnimationState.SetAnimation(0, "pingfen", false);
                AudioManager.Instance.PlaySoundEffect(_ratingResultSound);
            });
            mySequence.AppendInterval(0.8f);
            mySequence.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(_ratingResultSound);
            });
            mySequence.AppendInterval(3.2f);
            mySequence.AppendCallback(() =>
            {
                _doneParticle.Play();
                AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
                ShowBtnNext();
            });
        });
    }
}
