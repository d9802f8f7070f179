/*
 * Sets up the level-7 scene: Init prepares the canvas with its buttons hidden, and StartGame shows
 * them and begins either the catwalk or the scoring directly, depending on _startStep. ToNextScene
 * records level 7 and loads the map scene.
 */
using UnityEngine;


public class SceneLevel7Manager : GameSceneManager
{
    [Space]
    public Level7CanvasController _canvasController;

    public enum START_STEP
    {
        CATWALK,
        SCORE
    }

    public START_STEP _startStep;

    protected override void Init()
    {
        _canvasController.Init();
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        bool isShowAd = false;
        EnterModule(GameManager.ScreenName("core_catwalkvoting"), isShowAd);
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

        _canvasController.SetUIBtnShow(true);

        // SCORE skips the catwalk and tapping and goes straight to the result show.
        if (_startStep == START_STEP.CATWALK)
        {
            _canvasController.StartCatwalk();
        }
        else if (_startStep == START_STEP.SCORE)
        {
            _canvasController.StartScore();
        }
    }

    protected override void ToNextScene()
    {
        // Marks level 7 as both passed and current before the map loads.
        GameManager.Instance.PassLevelIndex = 7;
        GameManager.Instance.CurrentLevelIndex = 7;

        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneMap";
    }

}
