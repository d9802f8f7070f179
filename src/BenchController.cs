/*
 * Slides a bench panel between its in and out anchored positions with a DOTween sequence. On the
 * first show only, the tools found under the tool parent also slide in with a bounce. An optional
 * callback receives the show flag once the sequence's waits have run.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BenchController : MonoBehaviour
{

	/// <summary>
	/// Gathers the tool parent's direct children in sibling order, once; children added later are
	/// never animated.
	/// </summary>
	private void Awake()
	{
		if (null != _toolParent) {
			for (int i = 0; i < _toolParent.childCount; i++) {
				RectTransform rt = _toolParent.GetChild (i).GetComponent<RectTransform>();
				_arrayTool.Add (rt);
			}
		}
	}

	public void SetShowBench(bool isShow)
	{
                SetShowBenchWithCallback(isShow);
	}

    public void SetShowBenchWithCallback(bool isShow, CallbackType.CallbackB callback = null, int defaultShowToolCount = -1)
    {
        AudioManager.Instance.PlaySoundEffect(isShow ? GameResPath.SFX_BENCHBAR_MOVE_IN : GameResPath.SFX_BENCHBAR_MOVE_OUT, 1f);
        Vector2 benchToPos = isShow ? _benchInPos : _benchOutPos;

		Sequence seq = DOTween.Sequence ();
		// 背景面板
		seq.AppendCallback (() => _bench.DOAnchorPos (benchToPos, _benchMoveTime));
		// 工具
		float toolDelayTime = _benchItemMoveTime / 2;
		float repeatDelayTime = _benchMoveTime;
		// Only the first show with at least one tool plays the tool entrance; clearing the flag
		// makes later shows move the panel alone.
		if (_isFirstShow && isShow && _arrayTool.Count > 0) {
			_isFirstShow = false;
			// With From(), each tool starts at the anchored position out minus in and tweens back
			// to where it was placed.
			Vector2 moveDelta = _benchOutPos - _benchInPos;
			seq.AppendInterval(_benchMoveTime - 0.1f);
			for (int i = 0; i < _arrayTool.Count; i++) {
				RectTransform rt = _arrayTool [i];
				rt.gameObject.SetActive (true);
                // A negative count animates every tool; a count of 2 with 5 tools animates tools 0
                // and 1, while the rest appear already in place.
                if(defaultShowToolCount < 0 || i < defaultShowToolCount)
                {
                    seq.Join(rt.DOAnchorPos(moveDelta, _benchItemMoveTime).From().OnStart(() => AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_BUTTON_MOVE_IN, 1f)).SetEase(Ease.OutBack).SetDelay(toolDelayTime));
                }
            }
			// Without the tool entrance, the callback waits the panel's full 0.4 s slide.
			repeatDelayTime = 0;
		}
		seq.AppendInterval (repeatDelayTime);

		seq.AppendCallback (() => 
		{
			if(null != callback)
			{
				callback(isShow);
			}
		});
	}

	public RectTransform _bench;
	public RectTransform _toolParent;
	public Vector2 _benchInPos = Vector2.zero;
	public Vector2 _benchOutPos = Vector2.zero;
	private List<RectTransform> _arrayTool = new List<RectTransform>();

	private float _benchMoveTime = 0.4f;
	private float _benchItemMoveTime = 0.4f;

	private bool _isFirstShow = true;
}
