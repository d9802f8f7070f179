/*
 * Drives the level-two gym UI: a paged bench of mission tools unlocked one at a time, and sport
 * scenes that play a Spine character driven by either a slider or a left/right tap panel. Init
 * locks every mission object on the bench and unlocks the first. ShowToolBenchAndCheckDone reopens
 * the bench, unlocks one more tool for each newly finished mission and ends the level once all are
 * done. SwitchSport picks a character controller and its settings, slides the view away and back
 * with DOTween, then starts the matching tool. The tools report back through OnSlideValueChange
 * and OnSpeedChange, which act on whichever controller SwitchSport stored last.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Level2CanvasController : GameUICanvas
{
    [Space]
    public MissionController _missionController;
    public GameObject[] _arrayMissionObj;
    /// <summary>
    /// Index into _arrayMissionObj of the last unlocked tool; it starts at 0 so Init unlocks the
    /// first, and each newly finished mission advances it by one.
    /// </summary>
    private int _benchToolUnlockIndex = 0;

    [Space]
    public BenchController _benchController;
    public GameObject _btnBenchLeft;
    public GameObject _btnBenchRight;
    public RectTransform _benchTool;
    /// <summary>
    /// True while the bench shows its first page (anchored X 0); false after it slides to the
    /// second page (anchored X -300).
    /// </summary>
    private bool _isPageOne = true;
    /// <summary>
    /// Set once the bench has paged right by itself after the fourth finished mission, so that
    /// happens only once.
    /// </summary>
    private bool _hasTipRight = false;

    [Space]
    public Image _fingerTip;

    [Space]
    public Transform _view;
    public Transform _viewEdge;
    public ToolSlider _slideBar;
    public ToolLeftRight _leftRightPanel;

    public SpineAnimProgressController _animStrength;
    public SpineAnimProgressController _animRun;
    public SpineAnimProgressController _animStretch;
    public SpineAnimProgressController _animBoat;
    private SpineAnimProgressController _currentAnimController;

    public enum SPORTS
    {
        STRENGTH = 0,
        RUN,
        SQUAT,
        BOAT,
        LEG,
        BOXING,
    }

    private enum VIEW_POS
    {
        LEFT = 0,
        CENTER,
        RIGHT,
    };

    /// <summary>
    /// Alternates between LEFT and RIGHT on each SwitchSport call; CENTER is only the start value.
    /// It picks the sign of the view move.
    /// </summary>
    private VIEW_POS _viewPos = VIEW_POS.CENTER;

    /// <summary>
    /// Guards the end of the level so the next button is scheduled only once.
    /// </summary>
    private bool _isDone = false;

    public override void Init()
    {
        base.Init();
        InitTool();

        // Locks every tool first, then unlocks just the one at _benchToolUnlockIndex, which is 0
        // on the first Init.
        LockBenchTool();
        UnlockBenchTool(_benchToolUnlockIndex);
    }

    private void InitTool()
    {
        _btnBenchLeft.SetActive(false);
        _btnBenchRight.SetActive(true);
    }

    private void LockBenchTool()
    {
        for (int i = 0; i < _arrayMissionObj.Length; ++i)
        {
            RectTransform rtfTool = _arrayMissionObj[i].GetComponent<RectTransform>();
            _missionController.LockBenchTool(rtfTool);
        }
    }

    private void UnlockBenchTool(int index)
    {
        // Indexes past the last mission object are ignored, which happens once every tool has been
        // unlocked.
        if (index >= _arrayMissionObj.Length)
        {
            return;
        }

        RectTransform rtfTool = _arrayMissionObj[index].GetComponent<RectTransform>();
        _missionController.UnlockBenchTool(rtfTool);
    }

    public void OnClickBenchLeft()
    {
        if (_isPageOne)
        {
            return;
        }

        // Input is blocked for the 0.5 s slide and released in the tween's OnComplete, so the page
        // can't be clicked mid-slide.
        ShowBlockView();
        _btnBenchLeft.SetActive(false);
        _btnBenchRight.SetActive(true);

        _isPageOne = true;
        _benchTool.DOAnchorPosX(0, 0.5f).OnComplete(delegate {
            HideBlockView();
        });
    }

    public void OnClickBenchRight()
    {
        if (!_isPageOne)
        {
            return;
        }

        ShowBlockView();
        _btnBenchLeft.SetActive(true);
        _btnBenchRight.SetActive(false);

        _isPageOne = false;
        _benchTool.DOAnchorPosX(-300, 0.5f).OnComplete(delegate {
            HideBlockView();
        });
    }

    /// <summary>
    /// Opens the bench and runs callback, if one is given, from the bench's own callback; the bool
    /// the bench passes is ignored.
    /// </summary>
    public void ShowToolBench(CallbackType.CallbackV callback = null)
    {
        _benchController.SetShowBenchWithCallback(true, delegate (bool isShow) {
            if (callback != null)
            {
                callback();
            }
        }, 4);
    }

    public void ShowToolBenchAndCheckDone()
    {
        // Runs after the bench is shown. Each mission object whose done mark newly appears unlocks
        // the next tool in array order, not the finished one: with the index at 1, two new marks
        // unlock indexes 2 and 3.
        _benchController.SetShowBenchWithCallback(true, delegate (bool bArgu) {
            for (int i = 0; i < _arrayMissionObj.Length; ++i)
            {
                bool isFindNewDone = _missionController.CheckShowDoneMark(_arrayMissionObj[i]);
                if (isFindNewDone)
                {
                    UnlockBenchTool(++_benchToolUnlockIndex);
                }
            }

            // On the call where exactly four missions are done, the bench pages right once and the
            // all-done check is skipped; later calls reach it.
            if (_missionController._currentMissionDone == 4 && !_hasTipRight)
            {
                _hasTipRight = true;
                OnClickBenchRight();
            }
            else if (_missionController.IsAllMissionDone())
            {
                if (_isDone)
                {
                    return;
                }
                _isDone = true;

                // The next button appears after a 0.5 s pause.
                Sequence mySequence = DOTween.Sequence();
                mySequence.AppendInterval(0.5f);
                mySequence.AppendCallback(delegate {
                    ShowBtnNext();
                });
            }
        }, -1);
    }

    /// <summary>
    /// Each sport sets the Spine controller, animation names, tool position and rotation, and speed
    /// range. Slide sports scrub a non-looping animation with _slideBar; RUN and BOXING loop a
    /// start animation until the tap panel's first tap switches to the speed-driven animation.
    /// SQUAT reuses _animStrength and BOXING reuses _animRun, each with other animation names.
    /// </summary>
    public void SwitchSport(SPORTS sport)
    {
        SpineAnimProgressController controller;
        string animName = string.Empty;
        string animStartName = string.Empty;
        string animEndName = string.Empty;
        Vector2 toolPos = Vector2.zero;
        Vector3 toolRotate = Vector3.zero;
        float speedMin = 1f;
        float speedMax = 2f;
        bool isSlide = false;
        // Passed to _slideBar.StartSlide; 0.5 unless the sport sets 0.25.
        float slideFlow = 0.5f;
        // Target local position of the controller, before the view offset is subtracted inside the
        // sequence.
        Vector3 animControllerToPos = Vector3.zero;

        if (sport == SPORTS.STRENGTH)
        {
            controller = _animStrength;
            animName = "wanju";
            isSlide = true;
            toolPos = new Vector2(0f, -253f);
            toolRotate = new Vector3(0, 0, 90);
            slideFlow = 0.25f;
            animControllerToPos.y = 0.65f;
        }
        else if (sport == SPORTS.RUN)
        {
            controller = _animRun;
            animName = "paobu";
            animStartName = "zoulu";
            animEndName = "zoulu";
            isSlide = false;
            toolPos = new Vector2(0f, -311f);
            animControllerToPos.y = -0.1f;
        }
        else if (sport == SPORTS.SQUAT)
        {
            controller = _animStrength;
            animName = "yinla";
            isSlide = true;
            toolPos = new Vector2(-179f, 51f);
            toolRotate = new Vector3(0, 0, 0);
            animControllerToPos.x = 2.76f;
            animControllerToPos.y = 0.65f;
        }
        else if (sport == SPORTS.BOAT)
        {
            controller = _animBoat;
            animName = "animation";
            isSlide = true;
            toolPos = new Vector2(0f, -253f);
            toolRotate = new Vector3(0, 0, 90);
            animControllerToPos.y = 0.26f;
        }
        else if (sport == SPORTS.LEG)
        {
            controller = _animStretch;
            animName = "shenzhan";
            isSlide = true;
            toolPos = new Vector2(0f, -253f);
            toolRotate = new Vector3(0, 0, 90);
            slideFlow = 0.25f;
            animControllerToPos.y = -0.88f;
        }
        else if (sport == SPORTS.BOXING)
        {
            controller = _animRun;
            animName = "daquan2";
            isSlide = false;
            animStartName = "daquan_huxi";
            animEndName = "daquan_huxi";
            toolPos = new Vector2(0f, -311f);
            animControllerToPos.y = -0.1f;
            speedMin = 0.5f;
            speedMax = 1.5f;
        }
        else
        {
            // Values outside the listed sports return with no state changed.
            return;
        }

        // The previous controller is kept so the sequence can park and stop it once the view has
        // moved back.
        SpineAnimProgressController lastAnimController = _currentAnimController;
        _currentAnimController = controller;

        // Example: from the start (CENTER) the first call sets LEFT with viewToX 7.68; the second
        // sees LEFT, uses -7.68 and sets RIGHT; the third goes back to LEFT with 7.68.
        bool isViewInLeft = _viewPos == VIEW_POS.LEFT;
        float viewToX = 7.68f;
        if (isViewInLeft)
        {
            viewToX = -7.68f;
            _viewPos = VIEW_POS.RIGHT;
        }
        else
        {
            _viewPos = VIEW_POS.LEFT;
        }

        Sequence mySequence = DOTween.Sequence();
        // _viewPos was just set to LEFT or RIGHT, so the view always first moves back to x 0 over
        // one second.
        if (_viewPos != VIEW_POS.CENTER)
        {
            mySequence.Append(_view.DOLocalMoveX(0, 1f));
        }
        mySequence.AppendCallback(delegate{
            if (null != lastAnimController)
            {
                // The old controller is moved up to y 30 and its track emptied.
                lastAnimController.transform.localPosition = new Vector3(0, 30, 0);
                lastAnimController.StopAnimation();
            }

            // Runs once per sequence; the later callbacks capture the same local, so they see the
            // shifted x. Example: STRENGTH with viewToX 7.68 ends at (-7.68, 0.65, 0).
            animControllerToPos.x -= viewToX;
            // Placed 300 units above its target while the animation starts, then dropped into
            // place 0.2 s later.
            controller.transform.localPosition = animControllerToPos + new Vector3(0, 300, 0);

            if (isViewInLeft)
            {
                // On a switch from LEFT to RIGHT the edge sits at 15.36, twice the view offset,
                // and is mirrored on x.
                _viewEdge.localPosition = new Vector3(15.36f, 0f, 0f);
                _viewEdge.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                _viewEdge.localPosition = new Vector3(0f, 0f, 0f);
                _viewEdge.localScale = new Vector3(1f, 1f, 1f);
            }
        });
        mySequence.AppendInterval(0.1f);
        mySequence.AppendCallback(delegate {
            // Slide sports start paused at progress 0 for the slider to scrub; tap sports loop
            // their start animation.
            if (isSlide)
            {
                controller.StartProgressAnimation(animName);
            }
            else
            {
                controller.SetAnimation(animStartName);
            }
        });
        mySequence.AppendInterval(0.1f);
        mySequence.AppendCallback(delegate {
            controller.transform.localPosition = animControllerToPos;
        });
        // The view slides to its new side over one second before the tool appears.
        mySequence.Append(_view.DOLocalMoveX(viewToX, 1f));

        mySequence.AppendCallback(delegate {
            if (isSlide)
            {
                _slideBar.StartSlide(20, toolPos, toolRotate, slideFlow);
            }
            else
            {
                // Argument order matches StartTap: target taps, position, then max before min. The
                // first callback switches to the looping speed animation at speedMin; the second
                // plays animEndName when the round stops or ends.
                _leftRightPanel.StartTap(30, toolPos, speedMax, speedMin, 
                delegate{
                    controller.StartSpeedAnimation(animName);
                    controller.SetAnimationSpeed(speedMin);
                },
                delegate {
                    controller.SetAnimation(animEndName);
                });
            }
        });
    }

    /// <summary>
    /// Does nothing before the first SwitchSport. _currentAnimController changes at once, so values
    /// that arrive during a switch go to the new controller.
    /// </summary>
    public void OnSlideValueChange(float percentage)
    {
        if (null == _currentAnimController)
        {
            return;
        }

        _currentAnimController.SetAnimationProgress(percentage);
    }

    /// <summary>
    /// Sets the current controller's time scale; ignored before any sport is chosen.
    /// </summary>
    public void OnSpeedChange(float speed)
    {
        if (null == _currentAnimController)
        {
            return;
        }
        _currentAnimController.SetAnimationSpeed(speed);
    }

    /// <summary>
    /// Button handlers, one per sport, each forwarding to SwitchSport.
    /// </summary>
    public void OnClickStrength()
    {
        SwitchSport(SPORTS.STRENGTH);
    }

    public void OnClickRun()
    {
        SwitchSport(SPORTS.RUN);
    }

    public void OnClickSquat()
    {
        SwitchSport(SPORTS.SQUAT);
    }

    public void OnClickBoat()
    {
        SwitchSport(SPORTS.BOAT);
    }

    public void OnClickLeg()
    {
        SwitchSport(SPORTS.LEG);
    }

    public void OnClickBoxing()
    {
        SwitchSport(SPORTS.BOXING);
    }
}
