using UnityEngine;


/// <summary>
/// #脚本挂载 地图场景主管理脚本
/// </summary>
public class SceneMapManager : GameSceneManager
{
    #region UI节点
    [Space()]
    #region UI
    public MapCanvasController _canvasController;

    #endregion
    #endregion

    #region 业务逻辑
    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Init()
    {
        _canvasController.Init();
        _canvasController.SetUIBtnShow(false);
    }

    /// <summary>
    /// 加载走马灯结束
    /// </summary>
    protected override void OnLoadingRemoved()
    {
        bool isShowAd = true;
        // On the first map visit no ad is shown, and StartGame plays the entry
        // effect.
        if (GameManager.Instance._firstInMap)
        { 
            isShowAd = false;
        }

        EnterModule(GameManager.ScreenName("map"), isShowAd);

        ShowSimulateBanner();
        ShowIntroStory();
    }

    /// <summary>
    /// 模拟 开场动画 结束
    /// </summary>
    protected override void StartIntroStory()
    {
        base.StartIntroStory();

        StartGame();
    }

    /// <summary>
    /// 模拟 开始游戏
    /// </summary>
    protected override void StartGame()
    {
        base.StartGame();

        if (GameManager.Instance._firstInMap)
        { 
            GameManager.Instance._firstInMap = false;

            //进入屏特效
            StartCoroutine(PlayOnEnterEffectByDelay(0.1f));
        }

        // UI buttons stay hidden from Init until the intro scroll finishes.
        _canvasController.StartAnim(()=> 
        {
            _canvasController.SetUIBtnShow(true);
        });

        if (GameManager.Instance._showRateUsOnMap)
        {
            // The flag is cleared before the rate prompt so it appears only once.
            GameManager.Instance._showRateUsOnMap = false;

            _buttonManager.RateUsOnClick();
        }
    }

    /// <summary>
    /// 检查是否关闭商城
    /// </summary>
    protected override void CheckHideShop(GameObject[] arrayLockItem)
    {
        base.CheckHideShop(arrayLockItem);
    }

    #endregion
}
