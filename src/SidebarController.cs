/*
 * Slides a sidebar between in and out anchored positions and holds at most one item inside the bar
 * content. SetShowBarSimple only moves the bar. SetShowBar also places the item after the slide
 * in, or hands it back to the item parent on hide. Both paths share the shown flag. The left and
 * right buttons page the content one view width at a time, clamped to its edges.
 */
using UnityEngine;
using DG.Tweening;

public class SidebarController : MonoBehaviour
{

	public void SetShowBarSimple(bool isShow)
	{
		SetShowBarSimpleWithCallback(isShow);
	}

	public void SetShowBarSimpleWithCallback(bool isShow, CallbackType.CallbackB callback = null)
	{
		// A request for the state already in place runs the callback at once, without sound or
		// movement.
		if (_hasShowSidebar == isShow) {
			if (null != callback) {
				callback (isShow);
			}
			return;
		}

		AudioManager.Instance.PlaySoundEffect(isShow ? GameResPath.SFX_BENCHBAR_MOVE_IN : GameResPath.SFX_BENCHBAR_MOVE_OUT, 1f);

		_hasShowSidebar = isShow;

		Vector2 toPos = isShow ? _barInPos : _barOutPos;
		_bar.DOAnchorPos(toPos, _barMoveTime).OnComplete(() => {
			if (null != callback) {
				callback (isShow);
			}
		});
	}

	public void SetShowBar(bool isShow, RectTransform item = null, CallbackType.CallbackB callback = null)
	{
		// A show first clears any held item, even if the bar is already out. Hiding an already
		// hidden bar returns without calling the callback.
		if (isShow)
		{
			ClearSidebarBar();
		}
		else if (!_hasShowSidebar)
		{
			return;
		}
		
		_hasShowSidebar = isShow;
		// Equal in and out positions mean no slide or sound, so the item is placed at once.
		if (_barInPos.x == _barOutPos.x && _barInPos.y == _barOutPos.y)
		{
			CallbackSetShowBar(isShow, item);
			if (null != callback) {
				callback (isShow);
			}
			return;
		}

		float moveTime = _barMoveTime;
		AudioManager.Instance.PlaySoundEffect(isShow ? GameResPath.SFX_BENCHBAR_MOVE_IN : GameResPath.SFX_BENCHBAR_MOVE_OUT, 1f);
		
		Vector2 toPos = isShow ? _barInPos : _barOutPos;
		// A slide still running is killed, so its end does not place or clear the item out of turn.
		_bar.DOKill();
		_bar.DOAnchorPos(toPos, moveTime).OnComplete(() => {
			CallbackSetShowBar(isShow, item);
			if (null != callback) {
				callback (isShow);
			}
		});
	}

	/// <summary>
	/// The item must carry a SidebarItemKit; it is placed only inside InitItem's callback.
	/// </summary>
	private void CallbackSetShowBar(bool isShow, RectTransform item = null)
	{
		if (isShow)
		{
			item.GetComponent<SidebarItemKit>().InitItem(() => {
				item.SetParent(_barContent);
				item.anchoredPosition = new Vector2(0, 0);
				
				// Content is the item plus a 50-unit margin: a 300×200 item gives 350×250.
				// Horizontal bars then shift it to x=350; vertical bars shift it to y=−250.
				_barContent.sizeDelta = new Vector2(item.sizeDelta.x + 50, item.sizeDelta.y + 50);
				_barContent.anchoredPosition = Vector2.zero;
				if(_isHorizontal) {
					_barContent.anchoredPosition += new Vector2(_barContent.sizeDelta.x, 0);
				} else {
					_barContent.anchoredPosition -= new Vector2(0, _barContent.sizeDelta.y);
				}
				
			});
		}
		else
		{
			ClearSidebarBar();
		}
	}

	private void ClearSidebarBar()
	{
		if (_barContent.childCount == 0)
		{
			return;
		}

		// Only the first child is handed back, parked at (2000,2000) under the item parent.
		RectTransform rt = _barContent.GetChild(0) as RectTransform;
		rt.SetParent(_itemParent);
		rt.anchoredPosition = new Vector2(2000, 2000);
		// Unity's Destroy is deferred to the end of the frame, so childCount stays steady while
		// this loop runs.
		for(int i = 0; i < rt.childCount; i++)
		{
			GameObject child = rt.transform.GetChild(i).gameObject;
			Destroy(child);
		}
		ResManager.Instance.DisposeAll();
	}

	public void JustHideSidebar()
	{
		SetShowBar(false);
	}
	public void HideSidebarWithCallback(CallbackType.CallbackV callback = null)
	{
		SetShowBar(false);
		Sequence seq = DOTween.Sequence();
		// The callback fires 0.3 s after the hide starts, 0.1 s before the 0.4 s slide ends. It
		// fires even when the bar was already hidden.
		seq.AppendInterval(_barMoveTime - 0.1f);
		seq.AppendCallback(()=>
                {
                    if(callback != null)
                    {
                        callback();
                    }
                });
	}

	public void HideSidebar()
	{
                HideSidebarWithCallback();
	}

	public void OnClickBarLeft()
	{
		_barContent.DOKill();

		float vieww = _barScrollView.sizeDelta.x;
		float barMoveRange = vieww;
		// Pages toward x=0: with a view of 400, x=−600 goes to −200 and x=−200 is clamped to 0.
		float toPos = _barContent.anchoredPosition.x + barMoveRange;
		if(toPos > 0) {
			toPos = 0;
		}
		_barContent.DOAnchorPosX(toPos, 0.3f);
	}

	public void OnClickBarRight()
	{
		_barContent.DOKill();

		float vieww = _barScrollView.sizeDelta.x;
		float maxw = _barContent.sizeDelta.x;
		float barMoveRange = vieww;
		float toPos = _barContent.anchoredPosition.x - barMoveRange;
		// Clamped at the content's far edge: with a view of 400 and content of 1000, the lowest x
		// is −600. Content narrower than the view goes no further right than x=0.
		if(toPos < -(maxw - vieww)) {
			toPos = Mathf.Min(0, -(maxw - vieww));
		}
		_barContent.DOAnchorPosX(toPos, 0.3f);
	}

	public RectTransform _bar;
	public bool _isHorizontal;
	public RectTransform _barScrollView;
	public RectTransform _barContent;
	public RectTransform _itemParent;

	public Vector2 _barInPos = Vector2.zero;
	public Vector2 _barOutPos = Vector2.zero;

	protected float _barMoveTime = 0.4f;

	/// <summary>
	/// Shared by both show paths; SetShowBar sets it before its slide starts.
	/// </summary>
	protected bool _hasShowSidebar = false;
}
