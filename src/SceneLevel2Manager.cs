/*
 * Sets up the level-two scene: the canvas starts with its UI buttons hidden, and StartGame shows
 * them together with the tool bench. Finishing records level 2 as passed, makes level 3 current
 * and goes to the map scene through the custom loading prefab.
 */
using UnityEngine;
using DG.Tweening;

public class SceneLevel2Manager : GameSceneManager
{
    [Space]
    public Level2CanvasController _canvasController;

    protected override void Init()
    {
        _canvasController.Init();
        // The buttons stay hidden through loading and the intro until StartGame shows them.
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        EnterModule(GameManager.ScreenName("core_gym"), false);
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

        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(delegate {
            _canvasController.SetUIBtnShow(true);
            _canvasController.ShowToolBench();
        });
    }

    protected override void ToNextScene()
    {
        GameManager.Instance.PassLevelIndex = 2;
        GameManager.Instance.CurrentLevelIndex = 3;
        Loading myLoading = GameObject.Instantiate(Resources.Load<Loading>("LoadingCustom"));
        myLoading._nextSceneName = "SceneMap";
    }
}
