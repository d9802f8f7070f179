/*
 * Base class for game UI canvases. It offers a full-screen block view, a pulsing next button and
 * looping target tips, both for world sprites and for UI images. Init caches the
 * UIButtonController that the RequireComponent attribute guarantees; SetUIBtnShow needs Init to
 * have run first. The show and hide pairs use a flag or the tip's enabled state as their guard. A
 * repeated call is therefore ignored until the opposite call has run.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(UIButtonController))]
public class GameUICanvas : MonoBehaviour
{
	public virtual void Init()
	{
		_uiButtonController = GetComponent<UIButtonController>();
	}

	// 整个屏幕侦听焦点，通常用在动画之前
    public void ShowBlockView()
    {
		// The block view is optional; without it both calls do nothing.
		if(null == _blockView)
		{
			return;
		}

        _blockView.SetActive(true);
    }

    public void HideBlockView()
	{
		if(null == _blockView)
		{
			return;
		}

        _blockView.SetActive(false);
    }

    // 箭头指引侦听焦点
    public void ShowBtnNext()
    {
		if (_hasShowBtnNext)
		{
			return;
		}
		
		_hasShowBtnNext = true;
		_btnNext.DOKill();
		_btnNext.gameObject.SetActive(true);
		_btnNext.localScale = Vector3.zero;
		// Targeting the sequence at the button lets the DOKill calls stop a show that is still
		// running.
		Sequence seq = DOTween.Sequence().SetTarget(_btnNext);
		seq.Append(_btnNext.DOScale(Vector3.one, 0.5f));
		seq.AppendCallback(() => _btnNext.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.4f).SetLoops(-1, LoopType.Yoyo));
    }

    public void HideBtnNext()
    {
		if (!_hasShowBtnNext)
		{
			return;
		}
		
		_hasShowBtnNext = false;
		_btnNext.DOKill();
		Sequence seq = DOTween.Sequence();
		seq.Append(_btnNext.DOScale(Vector3.zero, 0.5f));
		seq.AppendCallback(() => 
		{
			// The scale is put back to one after the shrink; ShowBtnNext sets it to zero again
			// before growing it.
			_btnNext.localScale = Vector3.one;
			_btnNext.gameObject.SetActive(false);
		});
    }

	public void SetUIBtnShow(bool isShow)
	{
		_uiButtonController.SetUIBtnShow(isShow);
	}

    protected void ShowTargetTip(SpriteRenderer tip, Vector3 fromPos, Vector3 toPos, LoopType loopType = LoopType.Yoyo)
    {
		// The tip's enabled state is the shown flag, so a second call with new positions is
		// ignored until the tip is hidden.
		if (tip.enabled)
		{
            return;
        }

		tip.transform.DOKill();
        tip.enabled = true;

        // 计算移动时间
        float dis = Mathf.Sqrt(Mathf.Pow(toPos.x - fromPos.x, 2) + Mathf.Pow(toPos.y - fromPos.y, 2));
        float moveTime = dis / 1f;  // speed=1

        tip.transform.localPosition = fromPos;
		// The loop never ends; Yoyo swings back and forth, while Restart jumps back to fromPos.
		tip.transform.DOLocalMove(toPos, moveTime).SetLoops(-1, loopType);
    }

	protected void HideTargetTip(SpriteRenderer tip)
    {
		if (!tip.enabled)
		{
            return;
        }

		// The tip stays where the kill left it; the next show moves it to fromPos.
		tip.transform.DOKill();
        tip.enabled = false;
    }

    protected void ShowTargetTipRT(Image tip, Vector2 fromPos, Vector2 toPos, LoopType loopType = LoopType.Yoyo)
    {
		if (tip.enabled)
		{
            return;
        }

        tip.GetComponent<RectTransform>().DOKill();
        tip.enabled = true;

        // 计算移动时间
        float dis = Mathf.Sqrt(Mathf.Pow(toPos.x - fromPos.x, 2) + Mathf.Pow(toPos.y - fromPos.y, 2));
        // UI speed is 100 units per second: a 300-unit path takes 3 s per leg.
        float moveTime = dis / 100f;

        tip.GetComponent<RectTransform>().anchoredPosition = fromPos;
        tip.GetComponent<RectTransform>().DOAnchorPos(toPos, moveTime).SetLoops(-1, loopType);
    }

	protected void HideTargetTipRT(Image tip)
    {
		if (!tip.enabled)
		{
            return;
        }

		tip.GetComponent<RectTransform>().DOKill();
        tip.enabled = false;
    }

	[Header("Touch Block")]
	public GameObject _blockView;

	[Header("Button Next")]
	public RectTransform _btnNext;
	private bool _hasShowBtnNext;

	private UIButtonController _uiButtonController;
}
