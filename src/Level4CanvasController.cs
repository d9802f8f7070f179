/*
 * Runs the level-four UI canvas with the same slot pattern as level three. Init readies the eye,
 * blusher and lip controllers, locks every slot in _arrayMissionObj, then unlocks the first. Each
 * ShowEyebrowSidebar or Show...Bench method focuses the half model on one facial area and hides
 * the tool bench. Once the bench controller calls back, it opens that area's bar.
 * CloseBarShowBenchCheckDone hides the sidebar, then reopens the bench and unlocks one slot per
 * done mark. When all missions are done, it plays the done voice and shows the next button half a
 * second later.
 */
using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Level4CanvasController : GameUICanvas
{
	public AudioClip _doneVO;
	public HairHandler _hairHandler;
	public HalfModelHandler _halfModelHandler;

	//比较任务对象数组，与benc的对象数组对应
	[Space(30)]
	public MissionController _missionController;
	public GameObject[] _arrayMissionObj;
	/// <summary>
	/// Last unlocked slot index. It advances by pre-increment, so slots unlock in array order, one
	/// per done mark found.
	/// </summary>
	private int _benchToolUnlockIndex = 0;

	//backhole
	[Space(30)]
	public BenchController _benchController;
	public SidebarController _sidebarController;
	//bar Item
	//Eyebrow
	[Space(30)]
	public RectTransform _barItemEyebrow;
	//retouch
	//eye
	public EyeMakeupController _eyeMakeupController;
	//blusher
	public BlusherController _blusherController;
	//lip
	public LipController _LipController;

	[Space(30)]
	public GameObject _paintProgress;
	public Image _paintProgressBar;
	public Image _fingerTip;
	/// <summary>
	/// Makes the finish step (done voice plus next button) run only once.
	/// </summary>
	private bool _isDone = false;

	[Space(30)][SerializeField]
	protected UnityEvent _onAllDone = new UnityEvent();
	public UnityEvent OnAllDone{ 
		get{ return _onAllDone;} 
	}

	public void InitBeforePreload ()
	{
		_hairHandler.InitPreloadItem ();
	}

	public override void Init ()
	{
		base.Init ();
		InitTool ();
		// Locking all slots before unlocking index 0 leaves only the first slot opened by this
		// code.
		LockBenchTool ();
		//解锁第一项benchTool
		UnlockBenchTool (_benchToolUnlockIndex);
	}

	private void InitTool ()
	{
		_eyeMakeupController.Init ();
		_blusherController.Init ();
		_LipController.Init ();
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
		// Out-of-range indexes return quietly, so done marks beyond the last slot unlock nothing.
		if (index >= _arrayMissionObj.Length) {
			return;
		}
		var rt = _arrayMissionObj [index].GetComponent<RectTransform>();
		_missionController.UnlockBenchTool(rt);
	}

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
					// Starting from 0, the first done mark unlocks slot 1 and the second unlocks
					// slot 2.
					UnlockBenchTool (_benchToolUnlockIndex += 1);
				}
			}
			//检查是否完成所有任务，完成则开启下一关按键
			if (_missionController.IsAllMissionDone ()) {
				if (_isDone) {
					return;
				}
				_isDone = true;
				// The voice plays at once; the next button follows after the 0.5 second interval.
				AudioManager.Instance.PlaySoundEffect (_doneVO);
				var seq = DOTween.Sequence ();
				seq.AppendInterval (0.5f);
				seq.AppendCallback (() => {
					ShowBtnNext ();
				});
			}
		});
	}

	public void CloseBarShowBenchCheckDone ()
	{
		// The bench is reopened only in the callback, after the sidebar has finished hiding.
		this._sidebarController.SetShowBarSimpleWithCallback (false, (bool bArgu) => {
			this.ShowToolBenchAndCheckDone ();
		});
	}

	public void ShowTipEye ()
	{
		// The finger tip moves back and forth between these two anchored positions, looping as a
		// yoyo.
		var fromPos = new Vector2 (-118, 94);
		var toPos = new Vector2 (-51, 87);
		ShowTargetTipRT (_fingerTip, fromPos, toPos, LoopType.Yoyo);
	}

	public void HideTipFinger ()
	{
		HideTargetTipRT (_fingerTip);
	}

	public void ShowToolBench (CallbackV callback = null)
	{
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

	public void ShowEyebrowSidebar ()
	{
		this._halfModelHandler.FocusEyebrow ();
		// The bar opens in the callback, after the bench is hidden, so the two panels never show
		// together.
		_benchController.SetShowBenchWithCallback (false, (bool isShow) => {
			this._sidebarController.SetShowBar (true, _barItemEyebrow, null);
		});
	}

	public void ShowEyeMakeupBench ()
	{
		this._halfModelHandler.FocusEyeMakeup ();
		_benchController.SetShowBenchWithCallback (false, (bool isShow) => {
			this._eyeMakeupController.ShowBenchBar ();
		});
	}

	public void ShowBlusherBench ()
	{
		this._halfModelHandler.FocusBlusher ();
		_benchController.SetShowBenchWithCallback (false, (bool isShow) => {
			this._blusherController.ShowBenchBar ();
		});
	}

	public void ShowLipBench ()
	{
		this._halfModelHandler.FocusLip ();
		_benchController.SetShowBenchWithCallback (false, (bool isShow) => {
			this._LipController.ShowBenchBar ();
		});
	}
}
