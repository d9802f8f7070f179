/*
 * Runs the level 6 scene flow. The canvas is initialized with its UI buttons hidden. After
 * loading, the scene enters the dress-up module and starts the intro story. When the game starts,
 * the buttons are shown, and after 1.5 s the sidebar opens. Leaving the scene marks level 6 passed
 * and loads the map.
 */
using UnityEngine;
using DG.Tweening;

public class SceneLevel6Manager : GameSceneManager
{
	[Space]
	public Level6CanvasController _canvasController;

	protected override void Init()
	{
		_canvasController.Init();

		// 隐藏
		_canvasController.SetUIBtnShow(false);
        
	}
    protected override void OnLoadingRemoved()
    {
		bool isShowAd = false;
        EnterModule(GameManager.ScreenName("core_dressup"),isShowAd);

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

        // 显示
        _canvasController.SetUIBtnShow(true);

        Sequence mySequence = DG.Tweening.DOTween.Sequence ();
        // The 1.5 s delay lets the enter effect start before the sidebar opens.
        mySequence.AppendInterval (1.5f);
        mySequence.AppendCallback (delegate {

            _canvasController.ShowBarAnim();
        });
    }

	protected override void ToNextScene()
	{
		GameManager.Instance.PassLevelIndex = 6; 
		GameManager.Instance.CurrentLevelIndex = 7;
		
		Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
		loading._nextSceneName = "SceneMap";
	}
}
