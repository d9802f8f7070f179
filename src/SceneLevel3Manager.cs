/*
 * Sets up and runs the level-three scene on top of GameSceneManager. It prepares the canvas before
 * preload and in Init, enters the module and shows the intro story once loading is removed, and
 * reveals the UI buttons and tool bench two seconds into the game. ToNextScene records level 3 as
 * passed, sets the current level to 4, and loads the map scene through a custom loading prefab.
 */
using DG.Tweening;
using UnityEngine;

public class SceneLevel3Manager : GameSceneManager
{
	[Space(30)]
	public Level3CanvasController _canvasController;

	public override void ActionBeforePreload ()
	{
		base.ActionBeforePreload ();
		_canvasController.InitBeforePreload ();
	}

	protected override void Init()
	{
		_canvasController.Init ();
		// UI buttons stay hidden until the two-second delay in StartGame ends.
		_canvasController.SetUIBtnShow(false);
	}

	protected override void OnLoadingRemoved ()
	{
		bool isShowAd = false;
		EnterModule (GameManager.ScreenName ("core_spa"), isShowAd);
		ShowSimulateBanner ();
		ShowIntroStory ();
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
		DOTween.Sequence().AppendInterval(2.0f).AppendCallback (() => {
			_canvasController.SetUIBtnShow (true);
			_canvasController.ShowToolBench();
		});
	}

	protected override void ToNextScene()
	{
		GameManager.Instance.PassLevelIndex = 3;
		GameManager.Instance.CurrentLevelIndex = 4;
		Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
		// The freshly instantiated Loading reads _nextSceneName to pick the following scene, so it
		// is set right after creation.
		loading._nextSceneName = "SceneMap";
	}
}
