using UnityEngine.UI;

/// <summary>
/// #UI节点交互 开场 UI显示控制器
/// </summary>
public class OpeningCanvasController : GameUICanvas
{
    /// <summary>
    /// Needs no setup beyond the base canvas.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
}
