/*
 * Level manager that hooks the base scene steps to the canvas: Init hides the UI buttons, and
 * StartGame shows them and opens the tool bench after 1.5 s. ToNextScene marks index 5 passed,
 * sets 6 as current, and spawns a LoadingCustom prefab aimed at "SceneMap".
 */
using UnityEngine;
using DG.Tweening;

public class SceneLevel5Manager : GameSceneManager {
	[Space]
	public Level5CanvasController _canvasController;

	protected override void Init() {
		this._canvasController.Init ();
		this._canvasController.SetUIBtnShow (false);
	}

	protected override void OnLoadingRemoved() {
		EnterModule(GameManager.ScreenName("core_naildesign"), false);

		ShowSimulateBanner();
		ShowIntroStory();
	}

	protected override void StartIntroStory() {
		base.StartIntroStory ();

		CheckSceneLock(_canvasController.GetComponent<RectTransform> ());
	}

	protected override void StartGame() {
		base.StartGame ();

		StartCoroutine (PlayOnEnterEffectByDelay (0.1f));

		this._canvasController.SetUIBtnShow (true);

		Sequence s = DOTween.Sequence ();
		s.AppendInterval (1.5f);
		s.AppendCallback (() => {
			_canvasController.ShowToolBench();
		});
	}


	protected override void ToNextScene() {
		GameManager.Instance.PassLevelIndex = 5;
		GameManager.Instance.CurrentLevelIndex = 6;

		// The prefab is loaded by name from Resources, so it must exist there under
		// "LoadingCustom".
		Loading loading = Instantiate (Resources.Load<Loading>("LoadingCustom"));
		loading._nextSceneName = "SceneMap";
	}
}
