/*
 * Runs a vertical drag slider that counts back-and-forth strokes. StartSlide resets state, works
 * out how many end hits make one round, and slides the bar in from 2000 units to the left.
 * LateUpdate then clamps the tap within plus or minus half the track, flips direction at each end,
 * and reports a running percentage. After enough end hits a round is counted and the progress bar
 * advances. When all rounds are done the drag is ended, and a second later EndSlide resets, moves
 * the bar out and raises _onSlideDone. A repeating timer steps the highlight arrow through the
 * arrow children.
 */
using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ToolSlider : MonoBehaviour
{
	#region Slider
	//滑动返回拉动值的事件
	public UnityEventF _onSlideValueChange;
	public UnityEventV _onSlideDone;
	/// <summary>
	/// Rounds finished in the current slide, compared against _targetTimes.
	/// </summary>
	private int _currentTimes;
	public int _targetTimes = 1;
	/// <summary>
	/// End hits needed per round, (int)(1 / percent): 0.5 gives 2, 0.25 gives 4.
	/// </summary>
	private int _targetReachLimit;
	private int _reachLimitCount;
	public Image _bg;
	private float _limitMoveMin;
	private float _limitMoveMax;
	public RectTransform _tap;
	public RectTransform _tip;
	public RectTransform _arrowParent;
	private int _hlCurrentIndex;
	public RectTransform _hlArrow;
	private List<float> _listArrowY = new List<float>();
	//进度条
	public GameObject _progressBar;
	public Image _progress;
	//滑动器的状态
	private bool _isSliding;
	//滑动器的全长
	private float _fullLength;
	//滑动器全长的一半
	private float _halfLength;
	//拉动的朝向
	private bool _isForward;
	public float _slideBarRunAnimPercent = 0.5f; 
	private float _countPercentage;
	private int _playVOIndex = 0;
	/// <summary>
	/// Voice clip numbers, cycled one per slide at the halfway round.
	/// </summary>
	private int[] _arrayVO = new int[] { 3, 4, 5 };
	private bool _hasPlayVO;
	public AudioClip _soundReach;
	public AudioClip _soundMove;

	void Start()
    {
	    // Travel is the background height minus 50: a 450 high background gives 400, so the tap
	    // moves between -200 and 200.
	    _fullLength = _bg.GetComponent<RectTransform>().sizeDelta.y - 50;
	    _halfLength = _fullLength / 2;
	    _limitMoveMin = -_halfLength;
	    _limitMoveMax = _halfLength;
	    _listArrowY.Clear ();
	    for (int i = 0; i < _arrowParent.childCount; i++) {
	    	float posY = _arrowParent.GetChild (i).GetComponent<RectTransform> ().anchoredPosition.y;
	    	_listArrowY.Add (posY);
	    }
		ResetState();
		// Fires every 0.25 seconds but does nothing while not sliding.
		InvokeRepeating ("UpdateHLArrow", 0, 0.25f);
	}

	void LateUpdate()
	{
		if (!_isSliding)
			return;

		var pos = _tap.anchoredPosition;
		//固定x
		pos.x = 0;
		//边界判断
		bool wasForward = _isForward;
		bool change = false;
		if(pos.y <= _limitMoveMin)
		{
			pos.y = _limitMoveMin;
			//用于判断是否滑到一段边界
			if (wasForward) {
				change = true;
				ChangeTipDirection (false);
			}
		}
		else if (pos.y >= _limitMoveMax)
		{
			pos.y = _limitMoveMax;
			//用于判断是否滑到一段边界
			if (!wasForward) {
				change = true;
				ChangeTipDirection (true);
			}
		}
	
		// With length 400, y 200 gives 0 and y -200 gives 1. Backward strokes use 1 - percent, so
		// each stroke grows from 0 to 0.5 at 0.5 per stroke. After the first hit adds 0.5, the
		// second stroke reports 0.5 to 1.
		var percent = (_halfLength - pos.y) / _fullLength;
		percent = wasForward ? (percent * _slideBarRunAnimPercent) : ((1 - percent) * _slideBarRunAnimPercent);
		percent = percent + _countPercentage;
		//出发外部修改参数
		_onSlideValueChange.Invoke (percent);
		//如果滑到界限，那么计数加1，并通知外部刷新
		if(change)
		{
			AudioManager.Instance.PlaySoundEffect (_soundReach);
			_reachLimitCount++;
			_countPercentage += 1 * _slideBarRunAnimPercent;
		}
		//播放VO检测
		if (!_hasPlayVO && _currentTimes == Mathf.CeilToInt (_targetTimes / 2.0f)) {
			_hasPlayVO = true;
			if (_playVOIndex > _arrayVO.Length - 1) {
				_playVOIndex = 0;
			}
			// The index wraps to 0 after the last entry, so clips go 3, 4, 5, 3...
			AudioManager.Instance.PlaySoundEffect (string.Format ("SidebarSoundEffect/{0}", _arrayVO [_playVOIndex++]));
		}
		//全流程判断
		if(_targetReachLimit == _reachLimitCount)
		{
			_countPercentage = 0;
			_reachLimitCount = 0;
			_currentTimes++;
			SetPaintProgressBar (1.0f * _currentTimes / _targetTimes);
			if (_currentTimes == _targetTimes) {
				//模拟一次松开手指
				_tap.GetComponent<UGUIDrag>().OnEndDrag(null);
				var seq = DOTween.Sequence ();
				seq.AppendInterval (1.0f);
				seq.AppendCallback (() => {
					EndSlide ();
				});
			}
		}
		_tap.anchoredPosition = pos;
	}

	private void ResetState()
	{
		_hasPlayVO = false;
		this._isSliding = false;
		// The tip points forward again too, wherever the last slide left it.
		ChangeTipDirection(true);
		_currentTimes = 0;
		// The tap parks at the top end, matching the forward direction set above.
		_tap.anchoredPosition = new Vector2 (0, _limitMoveMax);
		_tap.GetComponent<UGUIDrag>().OnEndDrag(null);
		// The tap takes no input until the move-in tween in StartSlide has finished.
		_tap.GetComponent<Image>().raycastTarget = false;
		//hl
		_hlArrow.gameObject.SetActive(false);
		SetPaintProgressShow (false);
		_progress.fillAmount = 0;
	}

	private void UpdateHLArrow()
	{
		if (!_isSliding) {
			return;
		}
		if (_hlCurrentIndex >= _listArrowY.Count) {
			_hlCurrentIndex = 0;
		}
		var pos = _hlArrow.anchoredPosition;
		_hlArrow.anchoredPosition = new Vector2 (pos.x, _listArrowY [_hlCurrentIndex++]);
	}

	private void ChangeTipDirection(bool isForward)
	{
		var scale = _tip.localScale;
		// Only the sign of the y scale changes, flipping the tip vertically while keeping its
		// size.
		_tip.localScale = new Vector3(scale.x,  Mathf.Abs(scale.y) * (isForward ? 1 : -1), scale.z);
		_isForward = isForward;
		// The highlight restarts from the first arrow after each turn.
		_hlCurrentIndex = 0;
	}

	private void SetPaintProgressShow(bool isShow)
	{
		_progressBar.SetActive(isShow);
	}
	private void SetPaintProgressBar(float percentage)
	{
		// The previous fill tween is killed so quick rounds don't fight over the bar.
		_progress.DOKill ();
		_progress.DOFillAmount (percentage, 0.5f);
	}

	public void StartSlide (int targetTimes, Vector2 barPos, Vector3 barRotate, float slideBarRunAnimPercent)
	{
		ResetState();
		this._slideBarRunAnimPercent = slideBarRunAnimPercent;
		// The cast truncates, so 0.3 gives 3.
		_targetReachLimit = (int)(1 / _slideBarRunAnimPercent);
		var selfRt = GetComponent<RectTransform>();
		// The bar starts 2000 units to the left and slides to barPos.x over one second.
		selfRt.anchoredPosition = new Vector2 (barPos.x - 2000, barPos.y);
		selfRt.localEulerAngles = barRotate;
		var seq = DOTween.Sequence ();
		seq.Append (selfRt.DOAnchorPosX (barPos.x, 1.0f));
		seq.AppendCallback (() => {
			_hlArrow.gameObject.SetActive(true);
			this._isSliding = true;
			// The target round count is applied only once sliding starts.
			_targetTimes = targetTimes;
			_tap.GetComponent<Image>().raycastTarget = true;
			SetPaintProgressShow (true);
		});
	}

	private void EndSlide()
	{
		//回来
		ResetState();
		GetComponent<RectTransform>().DOAnchorPosX(-2000, 1.0f);
		_onSlideDone.Invoke ();
	}
	#endregion
}
