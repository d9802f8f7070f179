/*
 * Runs one round on a panel that slides in from the left, filled either by a Start/Stop timed fill
 * with speed buttons or by alternating left and right taps up to a target count. StartTap resets
 * state, stores the callbacks and speed range and slides the panel in; the target count is set
 * only when that slide ends. Update grows the timed fill at a rate set by speed, while each
 * counted tap raises speed and tweens the fill. At the end the stop callback fires once, and a
 * second later EndSlide resets, slides the panel out and raises _onTapDone.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ToolLeftRight : MonoBehaviour
{
    /// <summary>
    /// Raised with the clamped speed after every speed step.
    /// </summary>
    public CallbackType.UnityEventF _onSpeedChange;
    public CallbackType.UnityEventV _onTapDone;

    public CallbackType.CallbackV _startAnimCallback;
    /// <summary>
    /// Set by the first left or right tap, which only starts the animation and is not counted.
    /// </summary>
    private bool _hasFirstTapped = false;

    public CallbackType.CallbackV _stopAnimCallback; //stop or tap down time up
    private bool _hasLastTapped = false;

    public GameObject _progressBar;
    public Image _progress;

    /// <summary>
    /// Reset to 1 by ResetState and set to the round's count only when StartTap's slide-in
    /// finishes.
    /// </summary>
    public int _targetTimes = 1;

    private enum TAP_STATE
    {
        NONE = 0,
        LEFT,
        RIGHT,
    }
    /// <summary>
    /// Side of the last counted left or any right tap; a second tap on the same side is ignored,
    /// which forces alternation. ResetState does not clear it.
    /// </summary>
    private TAP_STATE _tapState = TAP_STATE.NONE;

    public Image _btnStart;
    public Image _btnStop;
    public Image _btnUp;
    public Image _btnDown;
    private bool _isTapping = false;
    private int _currentTimes = 0;

    private float _speedMax = 0f;
    private float _speedMin = 1f;
    private float _speed = 0f;

    private float _markTapTime = 0f;

    //Label
    public RectTransform _speedLabelParent;
    /// <summary>
    /// One Image per child of _speedLabelParent, in child order; UpdateSpeedLabel enables only one
    /// at a time.
    /// </summary>
    private List<Image> _listSpeedLabel = new List<Image>();

    /// <summary>
    /// Not reset between rounds, so the voice line keeps cycling through _arrayVO from round to
    /// round.
    /// </summary>
    private int _playVOIndex = 0;
    private int[] _arrayVO = new int[]{3, 4, 5};
    private bool _hasPlayVO = false;

    /// <summary>
    /// True only between OnClickStart and OnClickStop or ReachTarget; Update, the timed fill and
    /// the up/down buttons depend on it.
    /// </summary>
    private bool _isOnAction = false;

    private void Start()
    {
        _listSpeedLabel.Clear();
        for (int i = 0; i < _speedLabelParent.childCount; ++i)
        {
            _listSpeedLabel.Add(_speedLabelParent.GetChild(i).GetComponent<Image>());
        }

        ResetState();
    }

    private void Update()
    {
        if (!_isOnAction)
        {
            return;
        }
        float currentAmount = _progress.fillAmount;

        // The half-way voice line fires inside a narrow fill window; _hasPlayVO keeps it to once
        // per round.
        if (currentAmount >= 0.5f && currentAmount <= 0.55f)
        {
            ReachHalf();
        }

        if (currentAmount >= 1f)
        {
            ReachTarget();
        }
        else
        {
            // The fill grows by speed × 0.03 per second: at speed 1 the bar fills in about 33 s,
            // at speed 2 in about 17 s.
            currentAmount += Time.deltaTime * _speed * 0.03f;
            _progress.fillAmount = currentAmount;
        }
    }

    private void ReachHalf()
    {
        if (_hasPlayVO)
        {
            return;
        }
        _hasPlayVO = true;

        // Wraps to the first entry after the last, giving indexes 0, 1, 2, 0 and so on.
        if (_playVOIndex > _arrayVO.Length - 1)
        {
            _playVOIndex = 0;
        }
        AudioManager.Instance.PlaySoundEffect("SidebarSoundEffect/" + _arrayVO[_playVOIndex++]);
    }

    private void ReachTarget()
    {
        if (!_isOnAction)
        {
            return;
        }
        _isOnAction = false;

        // With _isOnAction already false, this disables both speed buttons.
        CheckBtnUpDown();
        SetBtnEnabled(_btnStart, false);
        SetBtnEnabled(_btnStop, false);

        // CheckLastTap guards the stop callback, so the end of the round fires it only once.
        CheckLastTap();

        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(delegate
        {
            EndSlide();
        });
    }

    private void ResetState()
    {
        _hasPlayVO = false;

        _startAnimCallback = null;
        _stopAnimCallback = null;
        _isOnAction = false;
        _hasFirstTapped = false;
        _hasLastTapped = false;

        _isTapping = false;

        // Range 0 to 1 and speed 0 until StartTap supplies the sport's range.
        _speedMin = 0f;
        _speedMax = 1f;
        _speed = _speedMin;
        _currentTimes = 0;
        _targetTimes = 1;

        SetPaintProgressShow(false);
        _progress.fillAmount = 0;

        UpdateSpeedLabel(0);

        SetBtnEnabled(_btnStart, false);
        SetBtnEnabled(_btnStop, false);
    }

    private bool CheckFirstTap()
    {
        // Returns true only for the round's first tap, which starts the animation; callers then
        // return without counting it. Before StartTap the callback is null, so it returns false.
        if (_hasFirstTapped || _startAnimCallback == null)
        {
            return false;
        }
        _hasFirstTapped = true;
        _startAnimCallback();

        _isTapping = true;

        return true;
    }

    private void CheckLastTap()
    {
        if (_hasLastTapped || _stopAnimCallback == null)
        {
            return;
        }
        _hasLastTapped = true;
        _stopAnimCallback();
    }

    private void SetBtnEnabled(Image btn, bool isEnabled)
    {
        // With raycastTarget off the Image ignores clicks; the grey tint shows it is disabled.
        btn.raycastTarget = isEnabled;
        btn.color = isEnabled ? new Color(1, 1, 1, 1) : new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public void OnClickStart()
    {
        // Ignored while running or when no round is set up, since ResetState clears the callback.
        if (_isOnAction || _startAnimCallback == null)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_BUTTON_CLICK);

        _isOnAction = true;
        _startAnimCallback();

        SetBtnEnabled(_btnStart, false);
        SetBtnEnabled(_btnStop, true);
        CheckBtnUpDown();
        // Label 1 shows on start whatever the speed; label 0 marks the stopped state.
        UpdateSpeedLabel(1);
    }

    public void OnClickStop()
    {
        if (!_isOnAction || _stopAnimCallback == null)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_BUTTON_CLICK);

        _isOnAction = false;
        _stopAnimCallback();

        // Speed drops to the minimum without raising _onSpeedChange; the next speed step reports
        // it.
        _speed = _speedMin;

        SetBtnEnabled(_btnStart, true);
        SetBtnEnabled(_btnStop, false);

        CheckBtnUpDown();
        UpdateSpeedLabel(0);
    }

    /// <summary>
    /// There is no running check here; CheckBtnUpDown keeps the up/down buttons unclickable when
    /// not running.
    /// </summary>
    public void OnClickSpeedUp()
    {
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_BUTTON_CLICK);
        SpeedUp();
    }

    public void OnClickSpeedDown()
    {
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_BUTTON_CLICK);
        SpeedDown();
    }

    /// <summary>
    /// Only left taps count. Example with target 30: after the first tap starts the animation, each
    /// left not preceded by another counted left adds one, the voice line plays at tap 15 (ceil of
    /// 15), and tap 30 fires the stop callback and ends the round one second later.
    /// </summary>
    public void OnClickLeft()
    {
        if (_tapState == TAP_STATE.LEFT)
        {
            return;
        }

        if (CheckFirstTap())
        {
            return;
        }

        _tapState = TAP_STATE.LEFT;

        SpeedUp();

        _currentTimes++;
        // The 1f forces float division, so 15 of 30 gives 0.5.
        SetPaintProgressBar(1f * _currentTimes / _targetTimes);

        if (!_hasPlayVO && _currentTimes == Mathf.CeilToInt(_targetTimes / 2f))
        {
            _hasPlayVO = true;
            if (_playVOIndex > _arrayVO.Length - 1)
            {
                _playVOIndex = 0;
            }
            AudioManager.Instance.PlaySoundEffect("SidebarSoundEffect/" + _arrayVO[_playVOIndex++]);
        }

        if (_currentTimes == _targetTimes)
        {
            CheckLastTap();
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(1f);
            mySequence.AppendCallback(delegate
            {
                EndSlide();
            });
        }
    }

    public void OnClickRight()
    {
        if (_tapState == TAP_STATE.RIGHT)
        {
            return;
        }

        if (CheckFirstTap())
        {
            return;
        }

        // Right taps only re-arm the left side; they never count or change speed.
        _tapState = TAP_STATE.RIGHT;
    }

    private void UpdateSpeed(float offset)
    {
        // Clamp returns the bound itself at the limits, which lets CheckBtnUpDown compare speeds
        // with ==.
        _speed = Mathf.Clamp(_speed + offset, _speedMin, _speedMax);
        _onSpeedChange.Invoke(_speed);

        UpdateSpeedLabel(-1);
        _markTapTime = Time.time;

        CheckBtnUpDown();
    }

    private void CheckBtnUpDown()
    {
        if (!_isOnAction)
        {
            SetBtnEnabled(_btnUp, false);
            SetBtnEnabled(_btnDown, false);
        }
        else
        {
            if (_speed == _speedMax)
            {
                SetBtnEnabled(_btnUp, false);
                SetBtnEnabled(_btnDown, true);
            }
            else if (_speed == _speedMin)
            {
                SetBtnEnabled(_btnUp, true);
                SetBtnEnabled(_btnDown, false);
            }
            else
            {
                SetBtnEnabled(_btnUp, true);
                SetBtnEnabled(_btnDown, true);
            }
        }
    }

    private void UpdateSpeedLabel(int index)
    {
        float currentSpeed = _speed;
        int i = 0;

        if (index != -1)
        {
            i = index;
        }
        else
        {
            // Index -1 derives the label from speed as ceil((speed - min) × 10), clamped to
            // 1..Count-1, so at minimum speed label 1 shows and label 0 appears only when passed
            // explicitly. An explicit index outside the list enables none.
            i = Mathf.Clamp(Mathf.CeilToInt((currentSpeed - _speedMin) * 10), 1, _listSpeedLabel.Count - 1);
        }

        for (int j = 0; j < _listSpeedLabel.Count; ++j)
        {
            Image label = _listSpeedLabel[j];
            if (j == i)
            {
                label.enabled = true;
            }
            else
            {
                label.enabled = false;
            }
        }
    }

    private void SpeedUp()
    {
        UpdateSpeed(0.1f);
    }

    private void SpeedDown()
    {
        UpdateSpeed(-0.1f);
    }

    private void SetPaintProgressShow(bool isShow)
    {
        _progressBar.SetActive(isShow);
    }

    private void SetPaintProgressBar(float percentage)
    {
        // Killing the running fill tween first stops an earlier tween from competing with the new
        // target when taps come quickly.
        _progress.DOKill();
        _progress.DOFillAmount(percentage, 0.5f);
    }

    public void StartTap(int targetTimes, Vector2 barPos, float speedMax, float speedMin, CallbackType.CallbackV startAnimCallback, CallbackType.CallbackV stopAnimCallback)
    {
        ResetState();
        SetBtnEnabled(_btnStart, true);
        SetBtnEnabled(_btnStop, false);

        _startAnimCallback = startAnimCallback;
        _stopAnimCallback = stopAnimCallback;

        _speedMin = speedMin;
        _speedMax = speedMax;
        _speed = _speedMin;

        CheckBtnUpDown();

        RectTransform selfRtf = GetComponent<RectTransform>();
        // Starts 2000 units left of its target and slides in over one second; EndSlide sends it
        // back to x -2000.
        selfRtf.anchoredPosition = new Vector2(barPos.x - 2000f, barPos.y);

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(selfRtf.DOAnchorPosX(barPos.x, 1f));
        mySequence.AppendCallback(delegate
        {
            // Until this runs, the target stays 1 from ResetState.
            _targetTimes = targetTimes;
            _markTapTime = Time.time;
            SetPaintProgressShow(true);
        });
    }

    private void EndSlide()
    {
        // ResetState clears both callbacks, so Start is ignored until the next StartTap.
        ResetState();
        GetComponent<RectTransform>().DOAnchorPosX(-2000, 1f);
        _onTapDone.Invoke();
    }
}
