/*
 * Drives the level-three UI canvas. Init locks every bench slot listed in _arrayMissionObj through
 * the mission controller, then reopens only the first. ShowToolBenchAndCheckDone reopens the bench
 * and unlocks one more slot for each mission object the mission controller reports as done. The
 * bench has two pages: the left and right buttons slide _benchTool between x 0 and x -450, with a
 * block view stopping input during the slide. Once every mission is done, the next button appears
 * half a second later, and OnClickNext raises OnAllDone.
 */
using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Level3CanvasController : GameUICanvas
{
	public HairHandler _hairHandler;
	public HalfModelHandler _halfModelHandler;

	//比较任务对象数组，与benc的对象数组对应
	[Space(30)]
	public MissionController _missionController;
	public GameObject[] _arrayMissionObj;
	/// <summary>
	/// Index of the last unlocked slot. It starts at 0 and only grows by pre-increment, so slots
	/// unlock strictly in array order.
	/// </summary>
	private int _benchToolUnlockIndex = 0;

	//backhole
	[Space(30)]
	public BenchController _benchController;
	public GameObject _btnBenchLeft;
	public GameObject _btnBenchRight;
	public RectTransform _benchTool;

	/// <summary>
	/// Set the first time the automatic page turn fires, so reaching four finished missions turns
	/// the page only once.
	/// </summary>
	private bool _hasTipRight = false;

	[Space(30)]
	public GameObject _paintProgress;
	public Image _paintProgressBar;
	public Image _fingerTip;
	/// <summary>
	/// Guards the finish step, so the next button is scheduled only once even if the completion
	/// check runs again.
	/// </summary>
	private bool _isDone = false;

	[Space(30)][SerializeField]
	protected UnityEvent _onAllDone = new UnityEvent();
	public UnityEvent OnAllDone{ 
		get{ return _onAllDone;} 
	}

	/// <summary>
	/// True while the bench shows its first page (x 0). The two click handlers ignore a click
	/// toward the page already shown.
	/// </summary>
	private bool _isPageOne = true;
	//以设置benchTool的状态为边界，左为不显示，右为显示

	public void InitBeforePreload ()
	{
		_hairHandler.InitPreloadItem ();
	}

	public override void Init ()
	{
		base.Init ();
		InitTool ();
		// Every slot is locked first, so after the unlock below only slot 0 has been opened by
		// this code.
		LockBenchTool ();
		//解锁第一项benchTool
		UnlockBenchTool (_benchToolUnlockIndex);
	}

	//初始化小工具栏
	private void InitTool ()
	{
		_btnBenchLeft.SetActive (false);
		_btnBenchRight.SetActive (true);
	}

	private void LockBenchTool ()
	{
		//锁住benchTool的所有项
		for (int i = 0; i < _arrayMissionObj.Length; i++) {
			var rt = _arrayMissionObj [i].GetComponent<RectTransform>();
			_missionController.LockBenchTool(rt);
		}
	}

	private void UnlockBenchTool (int index)
	{
		// Indexes past the end return quietly, so done marks beyond the last slot unlock nothing.
		if (index >= _arrayMissionObj.Length) {
			return;
		}
		var rt = _arrayMissionObj [index].GetComponent<RectTransform>();
		_missionController.UnlockBenchTool(rt);
	}

	public void OnClickBenchLeft ()
	{
		//只有右边才可以点
		if (_isPageOne) {
			return;
		}
		// The block view stays up until the 0.5 second slide ends, so a second click can't start a
		// competing tween.
		ShowBlockView();
		_btnBenchLeft.SetActive (false);
		_btnBenchRight.SetActive (true);
		_isPageOne = true;
		_benchTool.DOAnchorPosX (0, 0.5f).OnComplete (
			() => {
				HideBlockView();
			});
	}

	public void OnClickBenchRight ()
	{
		//只有左边才可以点击
		if (!_isPageOne) {
			return;
		}
		ShowBlockView();
		_btnBenchLeft.SetActive (true);
		_btnBenchRight.SetActive (false);
		_isPageOne = false;
		_benchTool.DOAnchorPosX (-450, 0.5f).OnComplete (
			() => {
				HideBlockView();
			});
	}

	private void CheckMissionAllDone ()
	{
		if (_missionController.IsAllMissionDone ()) {
			if (_isDone) {
				return;
			}
			_isDone = true;
			var seq = DOTween.Sequence ();
			seq.AppendInterval (0.5f);
			seq.AppendCallback (() => {
				ShowBtnNext ();
			});
		}
	}

	//点击下一个场景
	public void OnClickNext ()
	{
		ShowBlockView();
		OnAllDone.Invoke ();
	}

	public void ShowToolBenchAndCheckDone ()
	{
		this._benchController.SetShowBenchWithCallback (true, (bool bArgu) => {
			//检测任务并解锁
			for (int i = 0; i < _arrayMissionObj.Length; i++) {
				bool unlockMark = _missionController.CheckShowDoneMark (_arrayMissionObj [i]);
				if (unlockMark) {
					// Pre-increment: starting from 0, the first done mark unlocks slot 1, the next
					// one slot 2, and so on.
					UnlockBenchTool (_benchToolUnlockIndex += 1);
				}
			}
			//第四个工具使用完的时候开始推动画面
			if (_missionController._currentMissionDone == 4 && !_hasTipRight) {
				_hasTipRight = true;
				this.OnClickBenchRight ();
			} else {
				//检查所有任务是否都完成了
				if (_missionController.IsAllMissionDone ()) {
					if (_isDone) {
						return;
					}
					_isDone = true;
					var seq = DOTween.Sequence ();
					seq.AppendInterval (0.5f);
					seq.AppendCallback (() => {
						ShowBtnNext ();
					});
				}
			}
		});
	}

	public void HideFingerTip ()
	{
		HideTargetTipRT (_fingerTip);
	}

	public void ShowToolBench (CallbackV callback = null)
	{
		// The optional callback runs when the bench controller reports back; a null callback is
		// skipped.
		this._benchController.SetShowBenchWithCallback (true, (bool isShow) => {
			if (null != callback) {
				callback ();
			}
		}, 4);
	}

	public void SetPaintProgressShow (bool isShow)
	{
		_paintProgress.SetActive (isShow);
	}

	public void SetPaintProgressBar (float percentage)
	{
		_paintProgressBar.fillAmount = percentage;
	}

	public void FocusModel ()
	{
		_halfModelHandler.FocusModel ();
	}
}
