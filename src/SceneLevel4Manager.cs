/*
 * Sets up the level 4 makeup scene on GameSceneManager's lifecycle hooks. The canvas is
 * initialized with its UI buttons hidden, and loading removal enters the core makeup module and
 * starts the intro story. Starting the game reveals the buttons and the tool bench after a delay.
 */
using DG.Tweening;
using UnityEngine;

public class SceneLevel4Manager : GameSceneManager
{
    [Space]
    public Level4CanvasController _canvasController;

    public override void ActionBeforePreload()
    {
        base.ActionBeforePreload();

        _canvasController.InitBeforePreload();
    }

    protected override void Init()
    {
        _canvasController.Init();
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        EnterModule(GameManager.ScreenName("core_makeup"), false);

        ShowSimulateBanner();
        ShowIntroStory();
    }

    protected override void StartIntroStory()
    {
        base.StartIntroStory();
        CheckSceneLock(_canvasController.GetComponent<RectTransform>());
    }

    protected override void StartGame()
    {
        base.StartGame();
        StartCoroutine(PlayOnEnterEffectByDelay(0.1f));

        // After a 2-second interval the UI buttons are shown and the tool bench opens with an
        // empty completion callback.
        Sequence seqTimer = DOTween.Sequence();
        seqTimer.AppendInterval(2f);
        seqTimer.AppendCallback(() =>
        {
            _canvasController.SetUIBtnShow(true);
            _canvasController.ShowToolBench(() => { });
        });
    }

    protected override void ToNextScene()
    {
        // Marks level 4 passed and level 5 current before the loading object is pointed at
        // SceneMap.
        GameManager.Instance.PassLevelIndex = 4;
        GameManager.Instance.CurrentLevelIndex = 5;

        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneMap";
    }
}
