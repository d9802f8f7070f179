/*
 * Drives the hand view and its sidebar. ShowDecorationSidebar zooms in on the hand behind a
 * growing mask frame and makes decoration items movable. ShowRingSidebar and SetShowSidebar zoom
 * back out and stop decorations moving, and _isSelectedDecorationsTool ensures
 * SetItemMovable(false) runs only after decorations were enabled. Hiding the bar through
 * SetShowSidebar fires OnDone once the bar has closed, and PlayRandomVO throttles voice lines.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class ToolHand : MonoBehaviour {
	[Space]
	public Transform _hand;

	[Space]
	public SidebarController _sidebarController;
	[Space]
	public RectTransform _itemContainerRing;
	public RectTransform _itemContainerDecorations;

	[Space]
	public ToolDecorations _toolDecorations;
	bool _isSelectedDecorationsTool = false;

	[Space]
	public GameObject _coverHand;

	[SerializeField] protected UnityEvent _onDone = new UnityEvent();
	public UnityEvent OnDone{
		get { return this._onDone; }
	}

	int _skipVOCount = 0;

	public void Init () {
	}

	// hand
	public void SetShowSidebar (bool isShow) {
		if (!isShow) {
			FocusHand ();
		}

		StopDecorationsTool ();
		// OnDone is invoked only when the bar has finished hiding, not when it shows.
		_sidebarController.SetShowBarSimpleWithCallback (isShow, (bool argIsShow) => {
			if (!argIsShow) {
				this.OnDone.Invoke();
			}
		});
	}

	public void ShowRingSidebar() {
		FocusHand ();
		StopDecorationsTool ();

		_sidebarController.SetShowBar (true, _itemContainerRing);
	}

	public void ShowDecorationSidebar() {		
		FocusToHand ();
		_toolDecorations.SetItemMovable (true);

		_isSelectedDecorationsTool = true;
		_sidebarController.SetShowBar (true, _itemContainerDecorations);
	}

	public void StopDecorationsTool() {
		if (_isSelectedDecorationsTool) {			
			_toolDecorations.SetItemMovable (false);
		}
		_isSelectedDecorationsTool = false;
	}

	private void FocusToHand() {
		Vector3 handSize = new Vector3(1.31f, 1.31f, 1);
		Vector3 handPosition = new Vector3(0.31f, 1.68f, 0);

		_coverHand.SetActive (true);

		RectTransform maskArea = _coverHand.transform.Find ("Area").GetComponent<RectTransform> ();
		RectTransform frame = _coverHand.transform.Find ("Frame").GetComponent<RectTransform> ();

		// Mask and frame start at zero size at anchored (0, 93) and grow over the same second as
		// the hand move. The frame ends 10 units larger on each axis than the mask, so it borders
		// it.
		Vector2 pivot = new Vector2 (0, 93);
		maskArea.anchoredPosition = pivot;
		frame.anchoredPosition = pivot;

		maskArea.sizeDelta = Vector2.zero;
		frame.sizeDelta = Vector2.zero;

		Sequence s = DOTween.Sequence ();
		s.Append (_hand.DOLocalMove (handPosition, 1));
		s.Join (_hand.DOScale (handSize, 1));

		s.Join (maskArea.DOSizeDelta (new Vector2(530, 500), 1));
		s.Join (frame.DOSizeDelta(new Vector2(540, 510), 1));
	}

	public void FocusHand () {
		_coverHand.SetActive (false);

		Vector3 handSize = Vector3.one;
		Vector3 handPosition = Vector3.zero;

		// The hand is moved and scaled back to its default pose over one second while the cover is
		// hidden at once.
		Sequence s = DOTween.Sequence ();
		s.Append (_hand.DOLocalMove (handPosition , 1));
		s.Join (_hand.DOScale (handSize, 1));
	}
		

	public void PlayRandomVO() {
		int totalVO = 7;
		// The int overload of Random.Range excludes its maximum, so the index runs 0 to 5.
		int randomIndex = Random.Range (0, totalVO - 1);

		// After a clip plays the next four calls are skipped, so only every fifth call plays a
		// sound.
		if (_skipVOCount > 0) {
			_skipVOCount--;
			return;
		}

		_skipVOCount = 4;
		AudioManager.Instance.PlaySoundEffect (string.Format("SidebarSoundEffect/{0}", randomIndex));
	}
}
