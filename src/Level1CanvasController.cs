/*
 * Runs the level's hair-styling screen. A bench of mission tools is locked at Init and then
 * unlocked one at a time as the mission controller reports done marks. The bench slides between
 * two pages, and timed DOTween sequences switch the view between the helmet and the hair.
 * ShowToolBenchAndCheckDone is the usual re-entry point after a tool finishes: it hides the
 * sidebar, shows the bench, and then handles any pending conditioner completion or shower tip
 * before the done checks. One-shot flags key later steps to the done count reaching 1, 4 and 7,
 * and OnClickNext saves the hair and raises OnAllDone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class Level1CanvasController : GameUICanvas
{
    public HairHandler _hairHandler;
    public HalfModelHandler _halfModelHandler;

    [Space]
    public MissionController _missionController;
    public GameObject[] _arrayMissionObj;
    /// <summary>
    /// Index into _arrayMissionObj of the latest unlocked tool. Init unlocks index 0, and each
    /// later unlock pre-increments it, so it can pass the array end; UnlockBenchTool ignores that.
    /// </summary>
    int _benchToolUnlockIndex = 0;

    [Space]
    public BenchController _benchController;
    public SidebarController _sidebarController;
    public RectTransform _benchTool;
    /// <summary>
    /// Ensures the automatic slide to the second bench page happens only the first time the done
    /// count reaches 4.
    /// </summary>
    bool _hasTipRight = false;

    public KTButton _toolHelmet; // tool goto helmet/hair
    public KTButton _btnToHelmet, _btnToHair;
    public GameObject _btnBarClose;

    [Space]
    public RectTransform _barItemDye;
    public RectTransform _barItemStyle;

    [Space]
    public CollisionTriggerTool[] _arrayToolUpdateHair;

    [Space]
    public Transform _helmet;
    public AudioClip _helmetStartVO;
    bool _hasPlayHelmetStartVO = false;

    [Space]
    public GameObject _paintProgress;
    public Image _paintProgressBar;
    public Image _fingerTip;

    bool _isDone = false;
    bool _toShowTipShower = false;
    bool _hasDisableBubble = false;
    bool _hasDisableConditioner = false;
    bool _hasShowHelmetBtn = false;
    bool _isConditionerCleanDone = false;

    [Space]
    [SerializeField]
    protected UnityEvent _onAllDone = new UnityEvent();
    public UnityEvent OnAllDone { get { return _onAllDone; } }

    /// <summary>
    /// Tracks the bench page on screen: page one sits at anchored x 0, page two at x -600.
    /// </summary>
    bool _isPageOne = true;

    public override void Init()
    {
        base.Init();
        InitTool();

        // Locking everything before unlocking index 0 leaves only the first tool usable at the
        // start.
        LockBenchTool();
        UnlockBenchTool(_benchToolUnlockIndex); //unlock bubble
    }

    private void InitTool()
    {
    }

    //------------------------------------------ Unlock Tool

    void LockBenchTool()
    {
        for (int i = 0; i < _arrayMissionObj.Length; ++i)
        {
            // Every mission object must carry a RectTransform.
            RectTransform objMission = _arrayMissionObj[i].GetComponent<RectTransform>();
            _missionController.LockBenchTool(objMission);
        }
    }

    void UnlockBenchTool(int index)
    {
        // Out-of-range indexes, such as an increment past the last tool, are silently dropped.
        if (index >= _arrayMissionObj.Length)
        {
            return;
        }

        RectTransform objMission = _arrayMissionObj[index].GetComponent<RectTransform>();
        _missionController.UnlockBenchTool(objMission);
    }

    public void OnClickBenchLeft()
    {
        if (_isPageOne)
        {
            return;
        }
        // The block view stops input for the 0.5 s slide. The page flag is set before the tween,
        // so a second click during the slide returns early.
        ShowBlockView();
        _isPageOne = true;
        _benchTool.DOAnchorPosX(0, 0.5f).OnComplete(() =>
        {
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
        _isPageOne = false;
        _benchTool.DOAnchorPosX(-600, 0.5f).OnComplete(() =>
        {
            HideBlockView();
        });
    }

    /// <summary>
    /// Each mission object for which CheckShowDoneMark returns true advances the unlock index by
    /// one, so several true results in one pass unlock several tools. Passing false runs only the
    /// milestone checks below.
    /// </summary>
    void CheckToolDone(bool isUnlockNext = true)
    {
        for (int i = 0; i < _arrayMissionObj.Length; ++i)
        {
            bool isShowDoneMark = _missionController.CheckShowDoneMark(_arrayMissionObj[i]);
            if (isShowDoneMark && isUnlockNext)
            {
                // unlock next item
                UnlockBenchTool(++_benchToolUnlockIndex);
            }
        }

        // At most one branch runs per call, and CheckMissionAllDone runs only when no milestone
        // branch fires. For example, the first call with a done count of 4 disables raycasts on
        // tools 0 to 3 and slides to page two.
        if (_missionController._currentMissionDone == 1 && !_hasDisableBubble)
        {
            _hasDisableBubble = true;
            _arrayMissionObj[0].GetComponent<Image>().raycastTarget = false;
        }
        else if (_missionController._currentMissionDone == 4 && !_hasTipRight)
        {
            _hasTipRight = true;

            // Relies on at least four mission objects.
            for (int i = 0; i < 4; ++i)
            {
                _arrayMissionObj[i].GetComponent<Image>().raycastTarget = false;
            }

            OnClickBenchRight();
        }
        else if (_missionController._currentMissionDone == 7 && !_hasShowHelmetBtn)
        {
            // A done count of 7 moves the view to the helmet and reveals the next button, once.
            _hasShowHelmetBtn = true;
            OnClickToHelmet();
            ShowBtnNext();
        }
        else
        {
            CheckMissionAllDone();
        }
    }

    void CheckMissionAllDone()
    {
        // Only records _isDone, the first time every mission is done; later calls return early.
        bool isAllDone = _missionController.IsAllMissionDone();
        if (isAllDone)
        {
            if (_isDone)
            {
                return;
            }
            _isDone = true;
        }
    }

    //------------------------------------------ Show Btn

    void ShowBtn(RectTransform btn)
    {
        // An already active button is left alone, so repeat calls do not restart the pop-in.
        // Otherwise it grows from zero with an OutBack overshoot.
        if (btn.gameObject.activeSelf)
        {
            return;
        }
        btn.DOKill();
        btn.gameObject.SetActive(true);
        btn.localScale = Vector3.zero;
        btn.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }

    void HideBtn(RectTransform btn)
    {
        if (!btn.gameObject.activeSelf)
        {
            return;
        }

        // The button stays active during the 0.5 s shrink and is deactivated in OnComplete.
        btn.DOKill();
        btn.localScale = Vector3.one;
        btn.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
            btn.gameObject.SetActive(false);
        });
    }

    //------------------------------------------  Callback

    public void OnClickToHelmet()
    {
        // Input stays blocked for the whole 3.5 s timeline. At 0 s the close button hides, the
        // camera focuses the helmet and the helmet tool's OnAnimDone fires. Style hair shows at 1
        // s, the helmet button hides at 2.5 s, and at 3.5 s the hair button appears and input
        // unblocks.
        ShowBlockView();
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            _btnBarClose.SetActive(false);
            _halfModelHandler.FocusHelmet(new Vector3(-0.47f, -1.49f, 0f), 0.85f);
            _toolHelmet.OnAnimDone.Invoke();
        });

        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            _toolHelmet.GetComponent<ToolHairStyle>().ShowStyleHair(true);
        });

        seq.AppendInterval(1.5f);
        seq.AppendCallback(() =>
        {
            HideBtn(_btnToHelmet.GetComponent<RectTransform>());
        });

        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            ShowBtn(_btnToHair.GetComponent<RectTransform>());
            HideBlockView();
        });
    }

    public void OnClickToHair()
    {
        // Mirrors OnClickToHelmet. At 1 s the view refocuses on the model, the helmet moves away,
        // the bench returns with its done checks, and style hair hides. The hair button hides at
        // 2.5 s, and at 3.5 s the helmet button shows and input unblocks.
        ShowBlockView();
        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            _halfModelHandler.FocusModel();
            _btnBarClose.SetActive(true);
            SetHelmetShow(false);

            ShowToolBenchAndCheckDone();
        });
        seq.AppendCallback(() =>
        {
            _toolHelmet.GetComponent<ToolHairStyle>().ShowStyleHair(false);
        });

        seq.AppendInterval(1.5f);
        seq.AppendCallback(() =>
        {
            HideBtn(_btnToHair.GetComponent<RectTransform>());
        });

        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            ShowBtn(_btnToHelmet.GetComponent<RectTransform>());
            HideBlockView();
        });
    }

    public void OnClickNext()
    {
        ShowBlockView();
        // If no style is showing, style 0 is saved before the full save. The block view is left
        // on.
        if (!_toolHelmet.GetComponent<ToolHairStyle>().IsStyleShowing())
        {
            _hairHandler.SaveStyle(0);
        }
        _hairHandler.Save();
        OnAllDone.Invoke();
    }

    //------------------------------------------  Tool

    void HideBarShowBench(CallbackType.CallbackV callback)
    {
        // Chains the animations so the callback runs only after the sidebar has hidden and the
        // bench has finished showing.
        _sidebarController.SetShowBarSimpleWithCallback(false, (bool bArgu)=> 
        {
            _benchController.SetShowBenchWithCallback(true, (bool isShow) =>
            {
                callback();
            }, -1);
        });
    }

    public void ShowToolBenchAndCheckDone()
    {
        HideBarShowBench(() =>
        {
            // A pending conditioner completion takes priority. It unlocks the next tool directly
            // and skips CheckToolDone, and the flag is cleared so this path runs once per
            // SetConditionerCleanDone call.
            if (_isConditionerCleanDone)
            {
                _isConditionerCleanDone = false;
                // unlock next item
                UnlockBenchTool(++_benchToolUnlockIndex);
                CheckMissionAllDone();

                if (!_hasDisableConditioner)
                {
                    _hasDisableConditioner = true;
                    // Tools 1 and 2 stop taking raycasts, once.
                    _arrayMissionObj[1].GetComponent<Image>().raycastTarget = false;
                    _arrayMissionObj[2].GetComponent<Image>().raycastTarget = false;
                }
                return;
            }

            bool isUnlockNext = true;
            // A pending shower tip suppresses unlocking for this pass, but the milestone checks in
            // CheckToolDone still run.
            if (_toShowTipShower)
            {
                _toShowTipShower = false;
                TipShower();
                isUnlockNext = false;
            }

            CheckToolDone(isUnlockNext);
        });
    }

    private void TipShower()
    {
        // The finger tip's enabled state acts as the guard, so an already running pulse is not
        // restarted.
        if (_fingerTip.enabled)
        {
            return;
        }
        _fingerTip.enabled = true;
        RectTransform rt_tip = _fingerTip.GetComponent<RectTransform>();
        rt_tip.DOKill();
        rt_tip.anchoredPosition = new Vector2(-26f, -382f);
        rt_tip.localScale = Vector3.one;
        // Pulses between scale 1 and 1.2 every 0.3 s, looping forever until the tween is killed.
        rt_tip.DOScale(1.2f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    public void UpdateHairTool()
    {
        for (int i = 0; i < _arrayToolUpdateHair.Length; ++i)
        {
            CollisionTriggerTool hairTool = _arrayToolUpdateHair[i];
            // Makes each hair tool re-collect its colliders.
            hairTool.RefreshCollidersList();
        }
    }

    public void SetToShowTipShower()
    {
        // Consumed and cleared by the next ShowToolBenchAndCheckDone.
        _toShowTipShower = true;
    }

    public void SetConditionerCleanDone()
    {
        // Consumed and cleared by the next ShowToolBenchAndCheckDone.
        _isConditionerCleanDone = true;
    }

    public void HideFingerTip()
    {
        HideTargetTipRT(_fingerTip);
    }

    public void ShowToolBench(CallbackType.CallbackV callback = null)
    {
        // The callback is optional; a null callback just lets the bench show.
        _benchController.SetShowBenchWithCallback(true, (bool isShow) =>
        {
            if (callback != null)
            {
                callback();
            }
        }, 4);
    }

    public void ShowDyeSidebar()
    {
        // Hides the bench first, then opens the sidebar with the dye items.
        _benchController.SetShowBenchWithCallback(false, (bool isShow) =>
        {
            _sidebarController.SetShowBar(true, _barItemDye, null);
        }, -1);
    }

    public void SetHelmetShow(bool isShow)
    {
        // Showing hides the bench, plays the helmet voice line only the first time, moves the
        // helmet to local y 2.36 over 1 s, and then opens the style sidebar.
        if (isShow)
        {
            _benchController.SetShowBenchWithCallback(false, (bool bArgu)=> 
            {
                if (!_hasPlayHelmetStartVO)
                {
                    _hasPlayHelmetStartVO = true;
                    AudioManager.Instance.PlaySoundEffect(_helmetStartVO, 1f, 0f);
                }

                _helmet.DOLocalMoveY(2.36f, 1f).OnComplete(() => 
                {
                    _sidebarController.SetShowBar(true, _barItemStyle, null);
                });
            }, -1);

        }
        else
        {
            // Hiding only moves the helmet to local y 8.12; the bench and sidebar are left
            // unchanged.
            _helmet.DOLocalMoveY(8.12f, 1f);
        }
    }

    public void SetPaintProgressShow(bool isShow)
    {
        _paintProgress.SetActive(isShow);
    }

    public void SetPaintProgressBar(float percentage)
    {
        // fillAmount uses 0 to 1, so the value is a fraction such as 0.6, not 60.
        _paintProgressBar.fillAmount = percentage;
    }

    public void FocusModel()
    {
        _halfModelHandler.FocusModel();
    }
}
