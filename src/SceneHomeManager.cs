/*
 * Drives the home scene on top of GameSceneManager. It hides the UI until the home canvas finishes
 * its model animation, and sets up banner ads from the unlock state once loading is removed. It
 * also moves the bottom buttons when ads are off or everything is unlocked. Escape opens one quit
 * dialog at a time, and leaving the scene spawns a custom loading screen for SceneOpening.
 */
using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SceneHomeManager : GameSceneManager
{
    [Space]
    public HomeCanvasController _canvasController;
    
    [Space]
    public RectTransform _leftBottomBtns;
    public RectTransform _rightBottomBtns;
    public RectTransform _btnMoreGames;
    bool _hasInitBtnMoreGamesPos = false;

    #region Tip quit
    /// <summary>
    /// Blocks a second quit dialog until the open one reports closing.
    /// </summary>
    bool _isShowingTipQuit = false;
    void Update()
    {
        if (null == Loading._current && Input.GetKeyDown(KeyCode.Escape) && !_isShowingTipQuit)
        {
            _isShowingTipQuit = true;
            var quitCanvas = Instantiate(Resources.Load<QuitGameController>("QuitGameCanvas"));
            var quitCanvasController = quitCanvas.GetComponent<QuitGameController>();
            quitCanvasController.CloseCallback = (bool bArgu) =>
            {
                _isShowingTipQuit = false;
            };
        }
    }
    #endregion Tip quit

    protected override void Init()
    {
        _canvasController.Init();
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        PluginManager.Instance.showBannerSceneIdx = 1;
        GameManager.Instance._firstInMap = true;
        bool canShowBanner = true;
        // Either unlock stops the banner; only with NoAdsLock set are ads also removed and the
        // banner index raised to 100.
        if (LockManager.Instance.IsFullUnlocked() || LockManager.Instance.IsNoAdsUnlocked())
        {
            if (GameManager.NoAdsLock)
            {
                Debug.Log("====================GameManager.NoAdsLock is true");
                PluginManager.Instance.showBannerSceneIdx = 100;
                PluginManager.Instance.RemoveAllAds();
            }
            canShowBanner = false;
        }
        EnterModule(GameManager.ScreenName("home"), canShowBanner);
        ShowSimulateBanner();
        ShowIntroStory();
    }

    protected override void StartIntroStory()
    {
        base.StartIntroStory();
        // The intro goes straight into the game here.
        StartGame();
    }

    protected override void StartGame()
    {
        base.StartGame();
        StartCoroutine(PlayOnEnterEffectByDelay(0.1f));
        // UI buttons appear only when the center model's entry animation completes.
        _canvasController.ShowModel(() => 
        {
            _canvasController.SetUIBtnShow(true);
        });
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(() => 
        {
            if (LockManager.Instance.IsNoAdsUnlocked() || _lockItemHandler.IsAllUnlock())
            {
                var pos = _btnMoreGames.anchoredPosition;
                _btnMoreGames.anchoredPosition = new Vector2(pos.x, 200);
            }
            // Tells CheckHideShop this delayed step has run, so later unlocks move the button
            // themselves.
            _hasInitBtnMoreGamesPos = true;
        });
    }

    protected override void ToNextScene()
    {
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneOpening";
    }

    protected override void CheckHideShop(GameObject[] arrayLockItem)
    {
        base.CheckHideShop(arrayLockItem);

        if (LockManager.Instance.IsNoAdsUnlocked() || _lockItemHandler.IsAllUnlock())
        {
            RectTransform[] needHideBtns = new RectTransform[]
            {
                _buttonManager._btnPrivacyPolicy,
                _buttonManager._btnFacebook,
                _buttonManager._btnMute,
                _buttonManager._btnShop,
                _buttonManager._btnRateUs
            };
            foreach (var btn in needHideBtns)
            {
                // Each button slides to y -110 over 0.5 second at constant speed.
                btn.DOAnchorPosY(-110f, 0.5f, false).SetEase(Ease.Linear);
            }
            // Before the flag is set, the delayed step in StartGame moves the button instead,
            // since it repeats the same unlock check.
            if (_hasInitBtnMoreGamesPos)
            {
                var pos = _btnMoreGames.anchoredPosition;
                _btnMoreGames.anchoredPosition = new Vector2(pos.x, 200);
            }
            HideSimulateBanner();
        }
        if (_lockItemHandler.IsAllUnlock())
        {
            // Order matters: Facebook copies Mute's position before Mute takes Shop's, shifting
            // both one slot along.
            _buttonManager._btnFacebook.anchoredPosition = _buttonManager._btnMute.anchoredPosition;
            _buttonManager._btnMute.anchoredPosition = _buttonManager._btnShop.anchoredPosition;
        }
    }
}
