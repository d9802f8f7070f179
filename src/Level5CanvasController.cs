/*
 * Runs the level's tool bench: on Init every mission tool is locked except the first, and each
 * later check unlocks the next tool for every finished one. The bench slides between two pages,
 * and the nail sprites switch between a broken, oily look and a design look. ShowToolBench opens
 * the bench and then initialises the three tool components, while ShowToolBenchAndCheckDone opens
 * it and runs the completion check. _benchToolUnlockIndex, _hasTipRight and _isDone carry progress
 * between checks, so the right page opens once and the Next button is scheduled once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Level5CanvasController : GameUICanvas {
	[Space]
	public MissionController _missionController;
	public GameObject[] _arrayMissionObj;
	/// <summary>
	/// Index in _arrayMissionObj of the tool unlocked most recently; CheckToolDone moves it
	/// forward.
	/// </summary>
	private int _benchToolUnlockIndex = 0;

	[Space]
	public BenchController _benchController;
	public RectTransform _benchTool;
	bool _hasTipRight = false;

	[Space]
	public ToolHand _toolHand;
	public ToolNailType _toolNailType;
	public ToolNailDesign _toolNailDesign;

	[Space]
	public Transform _hand;
	public Transform[] _arrayNail;
	public SpriteRenderer _tipNail;

	private bool _isDone;
	private bool _isPageOne = true;

	const int SHOW_HAND_BAR_INDEX = 4;

	public override void Init () {
		base.Init();

		// Lock everything first, then open only the tool at _benchToolUnlockIndex, so the first
		// tool starts out usable.
		LockBenchTool ();
		UnlockBenchTool (_benchToolUnlockIndex);

		SetNailDesignVisible (false);
	}

	private void InitTool() {
		_toolNailDesign.Init ();
		_toolNailType.Init ();
		_toolHand.Init ();
	}

	public void ShowToolBench(CallbackType.CallbackV callback = null) {
		_benchController.SetShowBenchWithCallback (true, (bool isShow) => {
			this.InitTool();
			if (null != callback) {
				callback();
			}
		}, SHOW_HAND_BAR_INDEX);
	}

	public void ShowToolBenchAndCheckDone() {
		_benchController.SetShowBenchWithCallback (true, (bool isShow) => {
			CheckToolDone ();
		}, -1);
	}

	private void LockBenchTool() {
		// The ToolWax entry is handled through its children: its Background image is marked locked
		// and its ToolCream child is locked instead of the wax object itself, so both children
		// must exist under those names.
		for (int i = 0; i < _arrayMissionObj.Length; i++) {
			RectTransform rectTransform = _arrayMissionObj [i].GetComponent<RectTransform> ();

			// tool wax hide cream
			if (rectTransform.gameObject.name == "ToolWax") {
				_missionController.SetBenchToolImageLock (rectTransform.Find ("Background").GetComponent<Image> (), true);
				_missionController.LockBenchTool (rectTransform.Find ("ToolCream").GetComponent<RectTransform> ());
			} else {
				_missionController.LockBenchTool (rectTransform);
			}
		}
	}

	private void UnlockBenchTool(int index) {
		// Indexes past the array end do nothing, so increments after the last tool unlock nothing.
		if (index >= _arrayMissionObj.Length) {
			return;
		}

		RectTransform rectTransform = _arrayMissionObj [index].GetComponent<RectTransform> ();
		if (rectTransform.gameObject.name == "ToolWax") {
			_missionController.SetBenchToolImageLock (rectTransform.Find ("Background").GetComponent<Image> (), false);
			_missionController.UnlockBenchTool (rectTransform.Find ("ToolCream").GetComponent<RectTransform> ());
		} else {
			_missionController.UnlockBenchTool (rectTransform);
		}
	}

	private void CheckToolDone() {
		for (int i = 0; i < _arrayMissionObj.Length; i++) {
			bool isDone = _missionController.CheckShowDoneMark (_arrayMissionObj [i]);
			if (isDone) {
				// Each object reported done moves the counter on by one and unlocks the tool at
				// the new index; starting from 0 with two done objects, tools 1 and 2 are
				// unlocked.
				UnlockBenchTool (++_benchToolUnlockIndex);
			}
		}

		// auto show bench right when tool cream, wax, surface done
		if (_missionController._currentMissionDone == 3 && !_hasTipRight) {
			_hasTipRight = true;
			OnClickBenchRight ();
		}
		// show btn next if all done
		else if (_missionController.IsAllMissionDone ()) {
			if (this._isDone) {
				return;
			}

			this._isDone = true;

			// The Next button appears after a half-second delay, and the _isDone guard means only
			// the first all-done check schedules it.
			Sequence s = DOTween.Sequence ();
			s.AppendInterval (0.5f);
			s.AppendCallback (() => {
				ShowBtnNext();
			});
		}
	}
		
	public void OnClickBenchLeft() {
		if (this._isPageOne) {
			return;
		}

		ShowBlockView ();
		this._isPageOne = true;

		// Page one sits at anchored X 0 and page two at -450. The block view covers the 0.5 s
		// slide, and _isPageOne is switched before the tween so repeat clicks return early.
		_benchTool.DOAnchorPosX (0, 0.5f).OnComplete (() => {
			HideBlockView();
		});
	}

	public void OnClickBenchRight() {
		if (!this._isPageOne) {
			return;
		}

		ShowBlockView ();
		this._isPageOne = false;

		_benchTool.DOAnchorPosX (-450, 0.5f).OnComplete (() => {
			HideBlockView();
		});
	}

	public void SetNailDesignVisible(bool isVisible) {
		for (int i = 0; i < _arrayNail.Length; i++) {
			Transform nail = _arrayNail [i];

			SpriteRenderer broken = nail.Find ("Broken").GetComponent<SpriteRenderer> ();
			SpriteRenderer oil = nail.Find ("Oil").GetComponent<SpriteRenderer> ();

			Transform design = nail.Find ("Design");
			SpriteRenderer baseDesign = design.Find ("Base").GetComponent<SpriteRenderer> ();
			SpriteRenderer highlight = design.Find ("Highlight").GetComponent<SpriteRenderer> ();

			// true hides Broken and Oil and shows the Design Base and Highlight sprites; false
			// does the reverse, which Init uses.
			broken.enabled = !isVisible;
			oil.enabled = !isVisible;

			baseDesign.enabled = isVisible;
			highlight.enabled = isVisible;
		}
	}

	public void ShowTipNail() {
		ShowTargetTip (_tipNail, new Vector3 (-0.39f, 0.65f, 0), new Vector3 (0.48f, 1.52f, 0), LoopType.Yoyo);
	}

	public void HideTipNail() {
		HideTargetTip (_tipNail);
	}
}
