/*
 * Paints eyeshadow as a texture paint tool. It clears its paint on every sidebar change and
 * reports the current mark index when painting finishes.
 */
using UnityEngine;
using CallbackType;

public class ToolEyeshadow : BaseTexturePaintTool
{
    int _markIndex;

    [Space]
    [SerializeField] UnityEventI _onMarkIndex = new UnityEventI();

    public UnityEventI OnMarkIndex
    {
        get { return _onMarkIndex; }
    }

    /// <summary>
    /// EyeMakeupController.Init calls this from its UpdateUniquePaintTexture callback.
    /// </summary>
    public void SetMarkIndex(int index)
    {
        _markIndex = index;
    }

    protected override void OnDoneSidebarItemChanged(int index)
    {
        ClearPainter();

        if(index == 0) {
            Tool.ResetPainterChecker();
        }

        _markIndex = index;

        _canUpdateAndShow = true;
    }

    protected override void SelectItem(int index)
    {
        base.SelectItem(index);
    }

    /// <summary>
    /// A reset behaves like choosing item 0: the painter is cleared and its checker is reset.
    /// </summary>
    protected override void SelectReset()
    {
        OnDoneSidebarItemChanged(0);
    }

    public override void OnPaintFinish()
    {
        base.OnPaintFinish();

        OnMarkIndex.Invoke(_markIndex);
    }
}
