/*
 * Paints lips as a texture paint tool. Sidebar item 0 clears the paint and hides the tool, and any
 * other item shows it bobbing. OnPaintFinish reports the chosen item index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CallbackType;

public class ToolLip : BaseTexturePaintTool
{
    int _markIndex;
    bool _isEnabled;

    [SerializeField] UnityEventI _onMarkIndex = new UnityEventI();

    public UnityEventI OnMarkIndex
    {
        get { return _onMarkIndex; }
    }

    public void SetToolEnabled(bool isEnabled)
    {
        // _isEnabled starts false, so a first call with false returns here and leaves the tool
        // where the scene placed it.
        if (isEnabled == _isEnabled) { return; }

        _isEnabled = isEnabled;

        // Disabling moves the tool to (1190, -120). Enabling returns it to (190, -120) and starts
        // a looping 10-unit bob of 0.6 seconds per leg.
        Vector2 pos = new Vector2(190, -120);
        if (!isEnabled) { pos.x += 1000; }

        RectTransform rtf = Tool.GetComponent<RectTransform>();
        rtf.anchoredPosition = pos;
        rtf.DOKill();

        if (isEnabled)
        {
            rtf.DOAnchorPosY(pos.y + 10, 0.6f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void StopToolTipAnim()
    {
        Tool.GetComponent<RectTransform>().DOKill();
    }

    protected override void OnDoneSidebarItemChanged(int index)
    {
        bool isEnabled = true;

        _markIndex = index;
        Tool.ResetPainterChecker();

        if(index == 0) {
            ClearPainter();
            isEnabled = false;
        }

        SetToolEnabled(isEnabled);

        _canUpdateAndShow = true;
    }

    public override void OnPaintFinish()
    {
        base.OnPaintFinish();

        OnMarkIndex.Invoke(_markIndex);
    }
}
