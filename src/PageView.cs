using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A horizontal pager: its content scrolls with drags and snaps to pages _pageWidth apart.
/// </summary>
public class PageView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public RectTransform _content;
    public int _pageCount = 1;
    public float _pageWidth = 400;

    private int _currentPage;

    public int currentPage { get { return _currentPage; } }

    public void GotoPage(int page, bool animated)
    {
        _currentPage = Mathf.Clamp(page, 0, _pageCount - 1);
        _content.DOKill();
        if (animated)
        {
            _content.DOAnchorPosX(-_currentPage * _pageWidth, 0.3f);
        }
        else
        {
            _content.anchoredPosition = new Vector2(-_currentPage * _pageWidth, _content.anchoredPosition.y);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _content.DOKill();
    }

    public void OnDrag(PointerEventData eventData)
    {
        _content.anchoredPosition += new Vector2(eventData.delta.x, 0);
    }

    /// <summary>
    /// Snaps to the page nearest the content's position.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        GotoPage(Mathf.RoundToInt(-_content.anchoredPosition.x / _pageWidth), true);
    }
}
