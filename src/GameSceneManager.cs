/*
 * Base flow for a game scene. Start caches the required ButtonManager and LockItemHandler and
 * begins preloading. PreLoadComplete then runs the subclass Init, hides the shop button if all
 * items are unlocked, and removes the loading overlay before OnLoadingRemoved and background music
 * run. The class also opens shop prefabs whose purchase or video callbacks unlock items, and gates
 * the scene behind a lock that leads into the mini shop. It freezes game time while an
 * interstitial ad shows and can draw a simulated banner rect in the editor.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ButtonManager))]
[RequireComponent(typeof(LockItemHandler))]
public abstract class GameSceneManager : BaseSceneManager
{
	[Space]
	public LockManager.SCENE_TYPE _sceneType;

	protected ButtonManager _buttonManager;

	protected LockItemHandler _lockItemHandler;

	/// <summary>
	/// Keeps UnlockActions from calling StartGame again once the game has started.
	/// </summary>
	private bool _hasStartGame;

	protected abstract void Init();

	protected abstract void OnLoadingRemoved();

	public override void ActionBeforePreload()
	{
		base.ActionBeforePreload();
	}

	protected virtual void Start()
	{
		_buttonManager = GetComponent<ButtonManager>();
		_lockItemHandler = GetComponent<LockItemHandler>();
		StartPreload();
	}

	protected override void PreLoadComplete()
	{
		base.PreLoadComplete();
		Init();
		CheckHideShop();
		RemoveLoading();
	}

	protected void RemoveLoading()
	{
		GameManager.Instance.LastSceneType = _sceneType;
		if (LaunchLogic._current)
		{
			// OnRemoved is hooked before Remove can run, so scene start-up follows whichever way
			// removal happens; an overlay that has finished loading is removed at once, otherwise
			// on OnLoadEnd.
			LaunchLogic._current.OnRemoved += delegate
			{
				OnLoadingRemoved();
				PlayBackgroundMusic();
			};
			if (LaunchLogic._current.IsLoadingProgressEnded)
			{
				LaunchLogic._current.Remove();
				return;
			}
			LaunchLogic._current.OnLoadEnd += delegate
			{
				LaunchLogic._current.Remove();
			};
		}
		else if (Loading._current)
		{
			Loading._current.OnRemoved += delegate
			{
				OnLoadingRemoved();
				PlayBackgroundMusic();
			};
			if (Loading._current.IsLoadingProgressEnded)
			{
				Loading._current.Remove();
				return;
			}
			Loading._current.OnLoadEnd += delegate
			{
				Loading._current.Remove();
			};
		}
		else
		{
			// With no overlay present the scene start-up runs immediately.
			OnLoadingRemoved();
			PlayBackgroundMusic();
		}
	}

	public void EnterModule(string sceneName, bool isShowAd)
	{
		if (isShowAd)
		{
			// Handlers are added only when an ad is requested; each removes itself after an
			// interstitial, and GoNextScene removes both regardless.
			PluginManager.Instance.OnAdsShowHandler += AdsShowHandler;
			PluginManager.Instance.OnAdsRemoveHandler += AdsRemoveHandler;
		}
		ModuleManager.Instance.EnterModule(sceneName, isShowAd);
	}

	protected virtual void AdsShowHandler(AdType obj)
	{
		if (obj == AdType.Interstitial)
		{
			PluginManager.Instance.OnAdsShowHandler -= AdsShowHandler;
			// Game time stays frozen until AdsRemoveHandler sets timeScale back to 1.
			Time.timeScale = 0f;
		}
	}

	protected virtual void AdsRemoveHandler(AdType obj)
	{
		if (obj == AdType.Interstitial)
		{
			PluginManager.Instance.OnAdsRemoveHandler -= AdsRemoveHandler;
			Time.timeScale = 1f;
		}
	}

	public void GoNextScene()
	{
		PluginManager.Instance.OnAdsShowHandler -= AdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= AdsRemoveHandler;
		ToNextScene();
	}

	protected virtual void ToNextScene()
	{
	}

	protected void ShowMiniShop(LockManager.IAP_TYPE shopType, string videoLockKey, ShopHandler.IapCallbackDelegate iapCallback = null, CallbackType.CallbackB videoLockCallback = null, CallbackType.CallbackV closeCallback = null)
	{
		// Each call spawns a new shop instance from Resources and hands it the callbacks; no
		// reference to it is kept here.
		ShopController shopController = UnityEngine.Object.Instantiate(Resources.Load<ShopController>(ShopController._shopMiniPrefabName));
		shopController.MiniShopType = shopType;
		shopController.VideoLockKey = videoLockKey;
		shopController.IapCallback = iapCallback;
		shopController.VideoLockCallback = videoLockCallback;
		shopController.ShopCloseCallback = closeCallback;
	}

	protected void ShowBaseShop(ShopHandler.IapCallbackDelegate iapCallback = null, CallbackType.CallbackB videoLockCallback = null)
	{
		ShopController shopController = UnityEngine.Object.Instantiate(Resources.Load<ShopController>(ShopController._shopFullPrefabName));
		shopController.IapCallback = iapCallback;
		shopController.VideoLockCallback = videoLockCallback;
	}

	public void ShowShop()
	{
		ShowBaseShop(delegate(LockManager.IAP_TYPE iapType)
		{
			_lockItemHandler.IapUnlock(iapType, delegate(GameObject[] arrayLockItem)
			{
				CheckHideShop(arrayLockItem);
				ShowIapUnlockAction(arrayLockItem);
			});
		});
	}

	protected virtual void CheckHideShop(GameObject[] arrayLockItem = null)
	{
		// Hides the shop button only when every lock item is unlocked; the item array argument is
		// not read here.
		if (_lockItemHandler.IsAllUnlock() && null != _buttonManager._btnShop)
		{
			_buttonManager._btnShop.gameObject.SetActive(false);
		}
	}

	protected virtual void ShowIapUnlockAction(GameObject[] arrayLockItem)
	{
	}

	private IEnumerator DelayIntroStory()
	{
		// The intro starts only after the current frame has finished.
		yield return new WaitForEndOfFrame();
		StartIntroStory();
	}

	protected virtual void StartIntroStory()
	{
	}

	protected virtual void StartGame()
	{
		_hasStartGame = true;
	}

	protected void ShowIntroStory()
	{
		StartCoroutine(DelayIntroStory());
	}

	protected void CheckSceneLock(RectTransform sceneLockParent = null)
	{
		// A null parent skips the lock and starts the game, whatever the lock state.
		if ((bool)sceneLockParent && !LockManager.Instance.IsLevelsItemUnlocked(LockManager.Instance.LockSceneKey(_sceneType)))
		{
			_lockItemHandler.ActiveSceneLock(sceneLockParent, delegate
			{
				UnlockScene();
			});
			RectTransform component = _lockItemHandler.GetSceneLock().Find("ItemLockImage").GetComponent<RectTransform>();
			// The lock button stays disabled while its image scales from 0 to 1 over 0.6 s with
			// OutBack. After a further 0.7 s the mini shop opens on its own and the button is
			// re-enabled, about 1.3 s in all.
			component.GetComponent<KTButton>().enabled = false;
			component.localScale = Vector3.zero;
			Sequence sequence = DOTween.Sequence();
			sequence.Append(component.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBack)).AppendInterval(0.7f).AppendCallback(delegate
			{
				UnlockScene();
				component.GetComponent<KTButton>().enabled = true;
			});
		}
		else
		{
			StartGame();
		}
	}

	private void UnlockActions()
	{
		_lockItemHandler.VideoUnlockScene(delegate(GameObject lockItem)
		{
			if (!_hasStartGame)
			{
				lockItem.SetActive(false);
				StartGame();
			}
		});
	}

	public void UnlockScene()
	{
		ShowMiniShop(LockManager.IAP_TYPE.LEVELS, LockManager.Instance.LockSceneKey(_sceneType), delegate(LockManager.IAP_TYPE iapType)
		{
			_lockItemHandler.IapUnlock(iapType, delegate(GameObject[] arrayLockItem)
			{
				CheckHideShop(arrayLockItem);
				// A purchase unlocks the scene only when it returned items and was the LEVELS or
				// FULL type.
				if (arrayLockItem != null && (iapType == LockManager.IAP_TYPE.LEVELS || iapType == LockManager.IAP_TYPE.FULL))
				{
					UnlockActions();
				}
			});
		}, delegate(bool isUnlocked)
		{
			if (isUnlocked)
			{
				UnlockActions();
			}
		}, delegate
		{
			// Closing the mini shop loads SceneMap through a LoadingCustom overlay.
			Loading loading = UnityEngine.Object.Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneMap";
		});
	}

	public void ShowSimulateBanner()
	{
		ShowAdBannerRect();
	}

	public void HideSimulateBanner()
	{
		RemoveAdBannerRect();
	}

	private void ShowAdBannerRect()
	{
		// Runs only in the editor, and not when GameManager.NoAdsLock is set.
		if (!Application.isEditor || GameManager.NoAdsLock)
		{
			return;
		}
		GameObject gameObject = GameObject.Find("UICanvas");
		if (!(null == gameObject))
		{
			// Builds a 768 by 90 Image under UICanvas, anchored at bottom centre;
			// RemoveAdBannerRect finds it again by the name AdBannerRect.
			GameObject obj = new GameObject("AdBannerRect");
			Image image = obj.AddComponent<Image>();
			image.color = new Color(255f, 0f, 0f, 200f);
			obj.GetComponent<RectTransform>().SetParent(gameObject.GetComponent<RectTransform>());
			obj.GetComponent<RectTransform>().sizeDelta = new Vector2(768f, 90f);
			obj.GetComponent<RectTransform>().localPosition = new Vector3(0f, 45f, 1f);
			obj.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
			obj.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0f);
			obj.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0f);
		}
	}

	private void RemoveAdBannerRect()
	{
		if (Application.isEditor)
		{
			Canvas canvas = null;
			GameObject gameObject = GameObject.Find("UICanvas");
			if (null != gameObject)
			{
				canvas = gameObject.GetComponent<Canvas>();
			}
			if (!(null == canvas))
			{
				// Find returns a single child, so if the banner was shown more than once, each
				// call removes just one copy.
				Transform transform = canvas.GetComponent<RectTransform>().Find("AdBannerRect");
				if (!(null == transform))
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
		}
	}
}
