/*
 * Sets up level 1: it initializes the canvas with UI buttons hidden and enters the module once
 * loading is gone. It then runs the intro story straight into the game, reveals the buttons and
 * bench 2 s after the start, and on exit records progress and loads the map.
 */
using UnityEngine;
using DG.Tweening;

public class SceneLevel1Manager : GameSceneManager
{
    [Space]
    public Level1CanvasController _canvasController;

    protected override void Init()
    {
        _canvasController.Init();
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        // Enters the module with no ad.
        bool isShowAd = false;
        EnterModule(GameManager.ScreenName("core_hairdesign"), isShowAd);
        ShowSimulateBanner();

        ShowIntroStory();
    }

    protected override void StartIntroStory()
    {
        base.StartIntroStory();
        StartGame();
    }

    protected override void StartGame()
    {
        base.StartGame();
        StartCoroutine(PlayOnEnterEffectByDelay(0.1f));

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(2f);
        seq.AppendCallback(() =>
        {
            // The 2 s delay leaves time for the enter effect, which starts after 0.1 s.
            _canvasController.SetUIBtnShow(true);

            _canvasController.ShowToolBench(() =>
            {
            });
        });
    }

    protected override void ToNextScene()
    {
        // Marks level 1 as passed and level 2 as current before the loading screen is created.
        GameManager.Instance.PassLevelIndex = 1;
        GameManager.Instance.CurrentLevelIndex = 2;

        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneMap";
    }
}
