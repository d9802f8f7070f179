/*
 * Shows one item at a time in a side bar, with left and right arrow buttons that fade in or out
 * alongside it. SetShowBar first empties the bar: it parks the old item under _itemParent at
 * (2000,2000), destroys that item's children and disposes the ResManager caches. When showing, it
 * lets the new item's SidebarItemKit initialise, then in that callback moves the item into
 * _barContent and slides it into view. ScrollLeft and ScrollRight then move the content by one bar
 * width per call, clamped to the content's extent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CallbackType;

/// <summary>
/// 设计场景基类
/// </summary>
public class BaseDesignScene : BasePopupScene {

    public RectTransform _bar; //侧边栏

    public RectTransform _barContent;

    public RectTransform _itemParent; //Item挂载父节点

    public Image _btnLeft;

    public Image _btnRight;

    protected override void Init()
    {
        base.Init();
    }

    void FadeEffect(bool isShow, Image image)
    {
        float fadeEffectEndValue = (isShow) ? 1 : 0;
        
        // The image is enabled even when fading out, so a hidden button stays enabled at alpha 0.
        image.enabled = true;
        // Stops any running fade so the new one starts from the current alpha.
        image.DOKill();
        image.DOFade(fadeEffectEndValue, 0.5f);
    }

    //-> DesignItem设计Item
    public void SetShowBar(bool isShow, RectTransform item = null)
    {
        //->先清空侧边面板
        ClearSidebarBar();

        FadeEffect(isShow, _btnLeft);
        FadeEffect(isShow, _btnRight);

        // Showing needs a non-null item carrying a SidebarItemKit; HideSidebar passes null only
        // together with false.
        if (isShow)
        {
            //->初始化Item
            item.GetComponent<SidebarItemKit>().InitItem(delegate 
            {
                #region 放置Item到Content内，并初始化滑动移入动画
                item.SetParent(_barContent);
                item.anchoredPosition = new Vector2(item.sizeDelta.x, 0);
                // The content takes the item's width, so the scroll limits follow the current
                // item.
                _barContent.sizeDelta = new Vector2(item.sizeDelta.x, _barContent.sizeDelta.y);
                _barContent.anchoredPosition = Vector2.zero;
                
                //->kill tween list
                item.DOKill();
                //按钮进入动画
                Vector2 itemPos = item.anchoredPosition;
                // The item starts at its own width minus the bar width and tweens to 0; an
                // 800-wide item in a 300-wide bar starts at 500.
                itemPos.x -= _bar.sizeDelta.x;
                item.anchoredPosition = itemPos;
                item.DOAnchorPosX(0, 0.5f);
                #endregion
            });
        }
    }

    public void HideSidebar() {
        SetShowBar(false, null);
    }

    private void ClearSidebarBar()
    {
        // With an empty bar, nothing is disposed.
        if (_barContent.childCount == 0)
        {
            return;
        }
        // Only the first child is treated as the current item.
        RectTransform item = _barContent.GetChild(0) as RectTransform;
        item.SetParent(_itemParent);
        item.anchoredPosition = new Vector2(2000, 2000);
        //->销毁Cache的预置体
        for (int i=0; i < item.transform.childCount; i++)
        {
            GameObject go = item.transform.GetChild(i).gameObject;
            // Destroy takes effect after the frame, so childCount does not shrink during the loop
            // and every child is destroyed.
            Destroy(go);
        }
        //销毁Cache的Res预加载资源
        ResManager.Instance.DisposeAll(false);
    }

    #region 侧边栏左滚动
    public void ScrollLeft()
    {
        _barContent.DOKill();

        float barWidth = _bar.sizeDelta.x;
        // For a 300-wide bar with content at -450, this gives -150; from -200 it gives 100, which
        // is clamped to 0.
        float expectValue = _barContent.anchoredPosition.x + barWidth;

        if (expectValue > 0)
        {
            expectValue = 0;
        }
        _barContent.DOAnchorPosX(expectValue, 0.3f);
    }

    #endregion

    #region 侧边栏右滚动
    public void ScrollRight()
    {
        _barContent.DOKill();
        float barWidth = _bar.sizeDelta.x;
        float contentWidth = _barContent.sizeDelta.x;
        float expectValue = _barContent.anchoredPosition.x - barWidth;

        // For 900-wide content in a 300-wide bar, the lower bound is -600, so a move from -450
        // toward -750 stops at -600.
        if (expectValue < -(contentWidth - barWidth))
        {
            expectValue = -(contentWidth - barWidth);
        }
        _barContent.DOAnchorPosX(expectValue, 0.3f);
    }

    #endregion
}
