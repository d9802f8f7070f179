/*
 * Runs the opening scene. Init sets up both controllers. Once loading is removed, the scene enters
 * the story module without an ad and shows the intro story. Starting the intro starts the game,
 * which plays the story animation, and its callback moves to the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneOpeningManager : GameSceneManager
{
    [Space]
    public OpeningCanvasController _canvasController;
    public OpeningStoryController _storyController;

    protected override void Init()
    {
        _canvasController.Init();
        _storyController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        // Always false here, so the story module never shows an ad.
        var isShowAd = false;

        EnterModule(GameManager.ScreenName("story"), isShowAd);
		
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

		// The enter effect starts after a 0.1 s delay.
		StartCoroutine(PlayOnEnterEffectByDelay(0.1f));
		_canvasController.SetUIBtnShow(true);

		_storyController.StartAnim(() =>
		{
			GoNextScene();
		});
    }

	protected override void ToNextScene()
	{
		var loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
		// The spawned loading object is given "SceneMap" as its target scene.
		loading._nextSceneName = "SceneMap";
	}
}
