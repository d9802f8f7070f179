/*
 * Canvas controller that initialises its map scroll view after the base canvas setup and passes
 * StartAnim, with its callback, on to that view.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// #UI节点交互 地图UI显示控制器
/// </summary>
public class MapCanvasController : GameUICanvas
{
    
    public override void Init()
    {
        base.Init();

        _mapScrollView.Init();
    }

    public void StartAnim(CallbackType.CallbackV callback = null)
    {
        _mapScrollView.StartScrollAnim(callback);
    }

    #region UI节点
    public MapScrollView _mapScrollView;
    #endregion

}
