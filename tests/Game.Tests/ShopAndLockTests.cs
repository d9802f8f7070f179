/*
 * Drives the home and level scenes through the rate-us, mute, link, shop, back-to-map and lock
 * flows, reading the log lines they write. Purchases and rewarded videos succeed only after
 * PluginManager.GrantNextRequest, so each test shows both a refused and a granted request.
 * LockManager holds which purchases and video keys are open. These are kept across a fresh
 * instance, and lock items and scene locks ask it whether they are still locked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopAndLockTests : GameTest
{
    /// <summary>
    /// Loads the scene and runs one second so its start-up work has finished before the test acts.
    /// </summary>
    static T Load<T>(string scene) where T : Component
    {
        T loaded = LoadScene<T>(scene);
        EngineRunner.RunSeconds(1f);
        return loaded;
    }

    [Fact]
    public void RateUsOpensThePopupWhySwapsTheFramesAndRateUsAsksTheStore()
    {
        Load<ButtonManager>("SceneHome").RateUsOnClick();
        EngineRunner.RunSeconds(0.5f);
        RateUsController rateUs = Popup<RateUsController>("RateUsCanvas");
        // After half a second the popup's open animation has reached full scale.
        Assert.Equal(Vector3.one, rateUs._popup.localScale);

        // Why swaps the first frame for the second and replaces the Why button with Not Now.
        rateUs.OnClickWhy();
        Assert.False(rateUs._frame1.activeSelf);
        Assert.True(rateUs._frame2.activeSelf);
        Assert.False(rateUs._btnWhy.activeSelf);
        Assert.True(rateUs._btnNotNow.activeSelf);
        rateUs.OnClickRateUs();
        Assert.Contains("[url] store rating page", Lines);

        rateUs.OnClickClose();
        // Closing takes an animation, so the popup is only gone after time has run.
        EngineRunner.RunSeconds(0.5f);
        Assert.Null(Popup<RateUsController>("RateUsCanvas"));
        AssertNoError();
    }

    [Fact]
    public void MuteSilencesSoundsUntilToggledBackAndTheLinksOpenTheGamesAddresses()
    {
        ButtonManager buttons = Load<ButtonManager>("SceneHome");
        // Mute is a toggle: the first click silences the effect played next, and the second brings
        // sound back.
        buttons.MuteOnClick();
        AudioManager.Instance.PlaySoundEffect("Muted");
        buttons.MuteOnClick();
        AudioManager.Instance.PlaySoundEffect("Heard");
        Assert.DoesNotContain("[sound] Muted", Lines);
        Assert.Contains("[sound] Heard", Lines);

        buttons.PrivacyPolicyOnClick();
        buttons.FacebookOnClick();
        Assert.Contains("[url] " + GameManager.Instance.URL_PRIVACYPOLICY, Lines);
        Assert.Contains("[url] " + GameManager.Instance.URL_FACEBOOK, Lines);
    }

    [Fact]
    public void AnUnpaidPurchaseChangesNothingAndAPaidFullPurchaseHidesTheShopButton()
    {
        ButtonManager buttons = Load<ButtonManager>("SceneHome");
        buttons.ShopOnClick();
        // With no grant the purchase is refused, so the shop stays open and nothing is unlocked.
        Popup<ShopController>("ShopFull").OnClickBuyFull();
        EngineRunner.RunFrames(1);
        Assert.NotNull(Popup<ShopController>("ShopFull"));
        Assert.False(LockManager.Instance.IsFullUnlocked());

        PluginManager.GrantNextRequest();
        Popup<ShopController>("ShopFull").OnClickBuyFull();
        EngineRunner.RunSeconds(1f);
        Assert.Null(Popup<ShopController>("ShopFull"));
        Assert.True(LockManager.Instance.IsFullUnlocked());
        Assert.False(buttons._btnShop.gameObject.activeSelf);
        // Once the shop button is hidden, the rate-us button moves to y = -110.
        Assert.Equal(-110f, buttons._btnRateUs.anchoredPosition.y, 3);
        AssertNoError();
    }

    [Fact]
    public void ClosingALockedLevelsShopGoesBackToTheMap()
    {
        LockItemHandler locks = Load<LockItemHandler>("SceneLevel2");
        // The scene lock shows at once, but the mini shop only appears after half a second.
        Assert.True(locks.GetSceneLock().gameObject.activeSelf);
        Assert.Null(Popup<ShopController>("ShopMini"));
        EngineRunner.RunSeconds(0.5f);

        ShopController shop = Popup<ShopController>("ShopMini");
        Assert.Equal(LockManager.IAP_TYPE.LEVELS, shop.MiniShopType);
        // The video is not granted here, so closing the shop leaves the level locked and returns
        // to the map without playing the enter effect.
        shop.OnClickWatchVideo();
        shop.OnClickClose();
        EngineRunner.RunSeconds(2f);
        Assert.Contains("[scene] SceneMap loaded", Lines);
        Assert.DoesNotContain("[sound] _onEnterEffect", Lines);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ALevelsPurchaseOrAWatchedVideoLiftsTheSceneLockAndStartsTheLevelOnce(bool byVideo)
    {
        LockItemHandler locks = Load<LockItemHandler>("SceneLevel2");
        EngineRunner.RunSeconds(0.5f);
        PluginManager.GrantNextRequest();
        if (byVideo)
        {
            Popup<ShopController>("ShopMini").OnClickWatchVideo();
        }
        else
        {
            Popup<ShopController>("ShopMini").OnClickBuyMini();
        }
        EngineRunner.RunSeconds(1f);
        Assert.False(locks.GetSceneLock().gameObject.activeSelf);
        // Either way the enter effect is logged exactly once, while only a purchase records a
        // LEVELS unlock; a video lifts the lock without buying it.
        Assert.Single(Lines, "[sound] _onEnterEffect");
        Assert.Equal(!byVideo, LockManager.Instance.IsIapUnlocked(LockManager.IAP_TYPE.LEVELS));
        Assert.Null(Popup<ShopController>("ShopMini"));
        AssertNoError();
    }

    [Fact]
    public void BackToTheMapAsksFirstAndYesLoadsTheMap()
    {
        ButtonManager buttons = Load<ButtonManager>("SceneLevel2");
        buttons.BackToMapOnClick();
        EngineRunner.RunSeconds(0.5f);
        // Closing the prompt dismisses it and stays in the level; a second click opens the prompt
        // again.
        Popup<TipToMapController>("TipToMapCanvas").OnClickClose();
        EngineRunner.RunSeconds(0.5f);
        Assert.Null(Popup<TipToMapController>("TipToMapCanvas"));
        buttons.BackToMapOnClick();
        EngineRunner.RunSeconds(0.5f);

        Popup<TipToMapController>("TipToMapCanvas").OnClickYes();
        EngineRunner.RunSeconds(2f);
        Assert.Null(Popup<TipToMapController>("TipToMapCanvas"));
        Assert.Contains("[scene] SceneMap loaded", Lines);
    }

    [Fact]
    public void EachPurchaseOpensItsOwnLocksAndIsKeptForANewInstance()
    {
        LockManager locks = LockManager.Instance;
        locks.SetIapUnlocked(LockManager.IAP_TYPE.NOADS);
        // A video unlock opens only its own key, so "a" is open and "b" is not.
        locks.SetVideoUnlocked("a");
        Assert.True(locks.IsNoAdsUnlocked());
        Assert.False(locks.IsFullUnlocked());
        Assert.True(locks.IsLevelsItemUnlocked("a"));
        Assert.False(locks.IsLevelsItemUnlocked("b"));

        locks.SetIapUnlocked(LockManager.IAP_TYPE.LEVELS);
        // LEVELS opens every levels key but not the decorations items.
        Assert.True(locks.IsLevelsItemUnlocked("b"));
        Assert.False(locks.IsItemUnlocked(LockManager.IAP_TYPE.DECORATIONS, "b"));

        locks.SetIapUnlocked(LockManager.IAP_TYPE.FULL);
        // After a reset and a new instance, FULL is still open and opens decorations as well.
        EngineRunner.Reset();
        NewInstance<LockManager>();
        Assert.NotSame(locks, LockManager.Instance);
        Assert.True(LockManager.Instance.IsFullUnlocked());
        Assert.True(LockManager.Instance.IsItemUnlocked(LockManager.IAP_TYPE.DECORATIONS, "b"));
    }

    [Fact]
    public void AToolsPurchaseLockOpensTheMiniShopAndItsMissionLockOnlyStopsTouch()
    {
        GameObject tool = new GameObject("Tool");
        tool.AddComponent<Image>();
        LockItemKit kit = tool.AddComponent<LockItemKit>();
        // A kit with no key is not sold, with nothing bought: it is only the mission order's lock.
        Assert.False(kit.IsLock());
        kit.SetToolLock(true);
        Assert.False(tool.GetComponent<Image>().raycastTarget);
        Assert.False(kit.IsLock());
        kit.SetToolLock(false);
        Assert.True(tool.GetComponent<Image>().raycastTarget);

        kit._iapType = LockManager.IAP_TYPE.DECORATIONS;
        kit._lockKey = "ring";
        LockManager.Instance.SetIapUnlocked(LockManager.IAP_TYPE.LEVELS);
        // A LEVELS purchase does not open a DECORATIONS kit.
        Assert.True(kit.IsLock());
        kit.SetToolLock(true);
        Assert.True(kit.IsLock());

        // Unlock opens the mini shop for the kit's own type; the first video is refused and the
        // kit stays locked.
        kit.Unlock();
        ShopController shop = Popup<ShopController>("ShopMini");
        Assert.Equal(LockManager.IAP_TYPE.DECORATIONS, shop.MiniShopType);
        shop.OnClickWatchVideo();
        Assert.True(kit.IsLock());
        PluginManager.GrantNextRequest();
        shop.OnClickWatchVideo();
        Assert.False(kit.IsLock());
        // The granted video opens only the kit's key "ring", so another key such as "comb" stays
        // locked.
        Assert.False(LockManager.Instance.IsItemUnlocked(LockManager.IAP_TYPE.DECORATIONS, "comb"));
    }
}
