/*
 * Drives levels 6 and 7 through the engine runner and checks their results. Each level test opens
 * its level with LoadLevel and adds the scene pieces the level code reads: the sidebar slide and
 * outfit items for level 6, and the tip layer, spots and digit reels for level 7. The test then
 * advances simulated time and checks transforms, spine and sound log lines, saved prefs, and the
 * return to the map. PageWidth and Shown read state back. PageWidth tells test images apart by
 * atlas page width, and Shown reads three reels as one number. The last two tests build a single
 * tap button alone with TapButton.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level6And7Tests : GameTest
{
    /// <summary>
    /// Level 6 as the map opens it, with the sidebar's slide, two outfits from 1 wired to OnClickCloth, the
    /// hidden bag and the like/dislike buttons.
    /// </summary>
    Level6CanvasController LoadLevel6()
    {
        Level6CanvasController canvas = LoadLevel<SceneLevel6Manager>(6)._canvasController;
        // Both the out position and the bar's current position are 300,0, so the bar starts out
        // and the test can watch it slide in to zero.
        canvas._sidebarController._barOutPos = new Vector2(300, 0);
        canvas._sidebarController._bar.anchoredPosition = new Vector2(300, 0);
        // With the first index at 1, child 0 is outfit 1 and child 1 is outfit 2, which the first
        // test tells apart by dress widths 4 and 6.
        Items(canvas._itemClothContainer, 2, canvas.OnClickCloth)._firstIndex = 1;
        // The bag starts hidden, so its renderer turning on marks the moment a tap throws it.
        canvas._bag.GetComponent<SpriteRenderer>().enabled = false;
        canvas._arrayBtnChoose = new[] { Make<RectTransform>("Like", canvas.transform, Vector3.zero), Make<RectTransform>("Dislike", canvas.transform, Vector3.zero) };
        return canvas;
    }

    /// <summary>
    /// Each test image is written at its own size, so the atlas page width behind a slot's region
    /// attachment shows which file the skin loaded. The casts throw if the slot holds another kind
    /// of attachment.
    /// </summary>
    static int PageWidth(Skeleton skeleton, string slot)
    {
        return ((AtlasRegion)((RegionAttachment)skeleton.FindSlot(slot).Attachment).RendererObject).page.width;
    }

    [Fact]
    public void OutfitIsBaggedChangedInTheBoothSavedAndLikedToShowNext()
    {
        // Sizes 3, 4 and 6 make each image recognisable through PageWidth.
        WriteImage("Model/Fragment/gd_hair/3.png", 3, 3);
        WriteImage("Model/Fragment/dress/1.png", 4, 4);
        WriteImage("Model/Fragment/dress/2.png", 6, 6);
        GameManager.Instance.HairStyleIndex = 3;
        GameManager.Instance.SaveHairData();
        GameManager.Instance.ClothIndex = 1;
        // The values are set before a new GameManager is made, so the level sees them as a fresh
        // start would.
        NewInstance<GameManager>();
        Level6CanvasController canvas = LoadLevel6();
        SidebarController sidebar = canvas._sidebarController;
        // After 2.5 s, the skin shows hair 3 (width 3) and cloth 1 (width 4), the outfit list sits
        // in the sidebar content, and the bar has slid in.
        EngineRunner.RunSeconds(2.5f);
        Skeleton skin = canvas._spineGirl.GetComponent<ModelClothHandler>()._spineSkinHandler.GetComponent<SkeletonGraphic>().Skeleton;
        Assert.Equal(3, PageWidth(skin, "ok/gd_hair/ok"));
        Assert.Equal(4, PageWidth(skin, "ok/dress"));
        Assert.Same(sidebar._barContent, canvas._itemClothContainer.parent);
        Assert.Equal(Vector2.zero, sidebar._bar.anchoredPosition);

        Tap(canvas._itemClothContainer.GetChild(1).gameObject, Vector2.zero);
        // The loop waits up to 10 frames for the bag to show, then checks that it starts from the
        // tapped item.
        for (int frame = 0; frame < 10 && !canvas._bag.GetComponent<SpriteRenderer>().enabled; frame++)
        {
            EngineRunner.RunFrames(1);
        }
        Assert.Equal(canvas._itemClothContainer.GetChild(1).position, canvas._bag.position);
        // Five seconds on, the bar is out again and the bag attachment is on the girl, not on
        // _spineSales.
        EngineRunner.RunSeconds(5f);
        Assert.Equal(new Vector2(300, 0), sidebar._bar.anchoredPosition);
        Assert.Equal("shopping-bag", canvas._spineGirl.Skeleton.FindSlot("shopping-bag").Attachment.Name);
        Assert.Null(canvas._spineSales.Skeleton.FindSlot("shopping-bag").Attachment);
        EngineRunner.RunSeconds(5f);
        Assert.Equal(0.4f, canvas._spineGirl.transform.localScale.y, 3);
        // After 15 more seconds, outfit 2 is saved as 2 and worn (width 6), and both choose
        // buttons are shown.
        EngineRunner.RunSeconds(15f);
        Assert.Equal(2, PlayerPrefs.GetInt(GameManager.KEY_CLOTH_INDEX));
        Assert.Equal(6, PageWidth(skin, "ok/dress"));
        Assert.True(canvas._arrayBtnChoose.All(b => b.gameObject.activeSelf));

        // Dislike brings the bar back in with Next hidden. Outfit 1 is then run through the cycle
        // again, and 26 s later the dress is width 4.
        canvas.OnClickDisLike();
        EngineRunner.RunSeconds(2f);
        Assert.Equal(Vector2.zero, sidebar._bar.anchoredPosition);
        Assert.False(canvas._btnNext.gameObject.activeSelf);
        Tap(canvas._itemClothContainer.GetChild(0).gameObject, Vector2.zero);
        EngineRunner.RunSeconds(26f);
        Assert.Equal(4, PageWidth(skin, "ok/dress"));
        // Like shows Next, leaves the bar in, and saves cloth index 1.
        canvas.OnClickLike();
        EngineRunner.RunSeconds(2.5f);
        Assert.True(canvas._btnNext.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, sidebar._bar.anchoredPosition);
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.KEY_CLOTH_INDEX));

        AssertNoError();
        GameObject.Find("SceneLevel6").SendMessage("GoNextScene");
        EngineRunner.RunSeconds(3f);
        AssertLevelPassedToMap(6, 7);
    }

    [Fact]
    public void WithTheBarInAndOutAtOnePlaceTheOutfitsStillTakeATap()
    {
        Level6CanvasController canvas = LoadLevel6();
        // With the out and in positions equal, the slide covers no distance. A tap must still
        // throw the bag within 10 frames.
        canvas._sidebarController._barOutPos = Vector2.zero;
        EngineRunner.RunSeconds(2.5f);
        Tap(canvas._itemClothContainer.GetChild(1).gameObject, Vector2.zero);
        EngineRunner.RunFrames(10);
        Assert.True(canvas._bag.GetComponent<SpriteRenderer>().enabled);
    }

    /// <summary>Level 7 as the map opens it, with the tap buttons' "Tip" layer, five free spots and the score reels.</summary>
    Level7CanvasController LoadLevel7(SceneLevel7Manager.START_STEP step)
    {
        SceneLevel7Manager manager = LoadLevel<SceneLevel7Manager>(7);
        // The start step picks whether the level opens at the catwalk or at the scores.
        manager._startStep = step;
        Level7CanvasController canvas = manager._canvasController;
        // Next starts hidden, so tests can see the moment the level shows it.
        canvas._btnNext.gameObject.SetActive(false);
        Make<RectTransform>("Tip", canvas._tapBtnParent.parent, Vector3.zero);
        for (int i = 0; i < 5; i++)
        {
            // The spots sit at x 0, 100, 200, 300 and 400, all at y 50, so the catwalk test can
            // check that buttons take distinct spots at y 50.
            Make<RectTransform>("Spot" + i, canvas._targetPosParent, Vector3.zero).anchoredPosition = new Vector2(100 * i, 50);
        }
        foreach (ScoreNumber number in new[] { canvas._numberLeft, canvas._numberMiddle, canvas._numberRight })
        {
            foreach (RectTransform reel in new[] { number._fanN1, number._fanN2, number._fanN3 })
            {
                // Each reel gets ten 40 by 60 Images named after their digits. Only "0" is
                // enabled, so every number starts at 000.
                for (int d = 0; d < 10; d++)
                {
                    Image digit = Make<Image>(d.ToString(), reel, reel.position);
                    digit.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 60);
                    digit.enabled = d == 0;
                }
            }
        }
        return canvas;
    }

    /// <summary>The number the three reels show, or -1 while a digit is sliding.</summary>
    static int Shown(ScoreNumber number)
    {
        int value = 0;
        // The reels are read hundreds first. Reels showing 4, 0 and 0 give ((0·10+4)·10+0)·10+0 =
        // 400.
        foreach (RectTransform reel in new[] { number._fanN3, number._fanN2, number._fanN1 })
        {
            Image[] shown = reel.GetComponentsInChildren<Image>().Where(i => i.enabled).ToArray();
            // A reel that shows no digit, more than one, or a digit away from anchored zero is
            // taken as mid-slide.
            if (shown.Length != 1 || !shown[0].GetComponent<RectTransform>().anchoredPosition.Equals(Vector2.zero)) return -1;
            value = value * 10 + int.Parse(shown[0].name);
        }
        return value;
    }

    [Fact]
    public void CatwalkCountsTappedButtonsAsSuccessesAndALateOneAsAMissUntilSeventyEndTheWalk()
    {
        Level7CanvasController canvas = LoadLevel7(SceneLevel7Manager.START_STEP.CATWALK);
        Transform tip = canvas._tapBtnParent.parent.Find("Tip");
        var buttons = new List<Level2TapBtn>();
        var spots = new List<Vector2>();
        var tips = new HashSet<Transform>();
        var fresh = new List<Level2TapBtn>();
        float fillAtSeventiethSuccess = -1;
        // The loop runs up to 4200 frames and stops once the model reaches its end position of
        // -5.19, -4.17.
        for (int frame = 0; frame < 30 * 140 && !canvas._model.localPosition.Equals(new Vector3(-5.19f, -4.17f, 0)); frame++)
        {
            EngineRunner.RunFrames(1);
            // The first button is left to run out; the others are tapped on their first shown frame and their animation ends.
            foreach (Level2TapBtn btn in fresh.Where(b => b != buttons[0] && b.gameObject.activeSelf))
            {
                btn.SetTap();
                btn.OnTap();
            }
            // New buttons are recorded with the spot each one took.
            fresh = canvas._tapBtnParent.GetComponentsInChildren<Level2TapBtn>().Where(b => !buttons.Contains(b)).ToList();
            foreach (Level2TapBtn btn in fresh)
            {
                buttons.Add(btn);
                spots.Add(btn.GetComponent<RectTransform>().anchoredPosition);
            }
            for (int i = 0; i < tip.childCount; i++)
            {
                // The HashSet counts each tip child once and ignores particle clones. The progress
                // fill is captured when the seventieth non-miss label appears.
                if (tip.GetChild(i).name != "_tapParticlePrefab(Clone)" && tips.Add(tip.GetChild(i)) && tips.Count(t => t.name != "Miss(Clone)") == 70)
                {
                    fillAtSeventiethSuccess = canvas._progressBar.fillAmount;
                }
            }
        }
        Assert.Contains("[spine] _model: walk (loop)", Lines);
        Assert.Contains(Lines, l => l.StartsWith("[spine] _model: lv2_pose"));
        Assert.Equal(5, spots.Take(5).Distinct().Count());
        Assert.All(spots, s => Assert.Equal(50f, s.y));
        Assert.Single(tips, t => t.name == "Miss(Clone)");
        Assert.All(tips.Where(t => t.name != "Miss(Clone)"), t => Assert.Contains(t.name, new[] { "GoodJob(Clone)", "Great(Clone)", "Perfect(Clone)" }));
        // At the seventieth success the bar is nearly but not yet full. It reaches 1 only after
        // the walk ends.
        Assert.InRange(fillAtSeventiethSuccess, 0.9f, 0.99f);
        // Cheers at successes 1, 23, 46 and 70, then the audience's cheer as the scores begin.
        Assert.Equal(5, Lines.Count(l => l == "[sound] _cheerSound"));
        Assert.Contains("[spine] _modelLeft: lv7 (loop)", Lines);
        // Three seconds after the walk, the fill is 1, _pBar has moved to y 2000, and no tap
        // buttons are left.
        EngineRunner.RunSeconds(3f);
        Assert.Equal(1f, canvas._progressBar.fillAmount, 3);
        Assert.Equal(2000f, canvas._pBar.anchoredPosition.y, 1);
        Assert.Empty(canvas._tapBtnParent.GetComponentsInChildren<Level2TapBtn>());
        AssertNoError();
    }

    [Fact]
    public void ScoresRollUpToTheirPlacesThenTheRatingAndNextLeadToTheMap()
    {
        Level7CanvasController canvas = LoadLevel7(SceneLevel7Manager.START_STEP.SCORE);
        // After 7 s the middle score still reads 0. Another 5.5 s puts each score in its own
        // range: middle 501 to 699, left 301 to 499, right 101 to 299.
        EngineRunner.RunSeconds(7f);
        Assert.Equal(0, Shown(canvas._numberMiddle));
        EngineRunner.RunSeconds(5.5f);
        Assert.InRange(Shown(canvas._numberLeft), 301, 499);
        Assert.InRange(Shown(canvas._numberMiddle), 501, 699);
        Assert.InRange(Shown(canvas._numberRight), 101, 299);
        Assert.True(canvas._numberMiddle._place.GetComponent<Image>().enabled);
        Assert.True(canvas._numberRight._light.enabled);
        Assert.False(canvas._btnNext.gameObject.activeSelf);
        EngineRunner.RunSeconds(5f);
        Assert.Contains("[spine] _rateBoard: pingfen", Lines);
        // The rating sound is logged twice, and Next appears only once the rating board has
        // played.
        Assert.Equal(2, Lines.Count(l => l == "[sound] _ratingResultSound"));
        Assert.True(canvas._btnNext.gameObject.activeSelf);

        AssertNoError();
        GameObject.Find("SceneLevel7").SendMessage("GoNextScene");
        EngineRunner.RunSeconds(3f);
        AssertLevelPassedToMap(7, 7);
    }

    [Fact]
    public void ScoreCountsAQuarterOfTheGapEachTickAndSnapsUnderTenThenShowsItsPlace()
    {
        ScoreNumber number = LoadLevel7(SceneLevel7Manager.START_STEP.SCORE)._numberLeft;
        // Values are recorded only while no reel is sliding and only when they change.
        EngineRunner.RunFrames(2);
        number.ShowNumber(400);
        var shown = new List<int>();
        for (int frame = 0; frame < 30 * 4; frame++)
        {
            EngineRunner.RunFrames(1);
            int value = Shown(number);
            if (value >= 0 && (shown.Count == 0 || shown[shown.Count - 1] != value)) shown.Add(value);
        }
        // Each step adds a quarter of the remaining gap, rounded down. From 0 it adds 100, then 75
        // of 300, then 56 of 225, and so on. From 389, with 11 left, the next stable value is the
        // target, 400.
        Assert.Equal(new[] { 0, 100, 175, 231, 273, 304, 328, 346, 359, 369, 376, 382, 386, 389, 400 }, shown);
        Assert.True(number._place.GetComponent<Image>().enabled);
        Assert.Contains("[sound] _placeSound", Lines);
    }

    /// <summary>A tap button loaded as Level 7 spawns it, under a parent whose own parent holds "Tip".</summary>
    static Level2TapBtn TapButton(List<bool> results)
    {
        // Layer holds both Tip and Buttons, so the button's parent's parent holds Tip, as in level
        // 7.
        RectTransform layer = Make<RectTransform>("Layer", null, Vector3.zero);
        Make<RectTransform>("Tip", layer, Vector3.zero);
        Level2TapBtn btn = Object.Instantiate(Resources.Load<Level2TapBtn>("Level7/TapButton/TapFace"));
        btn.GetComponent<RectTransform>().SetParent(Make<RectTransform>("Buttons", layer, Vector3.zero));
        btn.IsDoneCallback = results.Add;
        return btn;
    }

    [Fact]
    public void ATapInTimeWaitsForItsAnimationEvenPastTheLimitAndReportsOneSuccess()
    {
        var results = new List<bool>();
        // The success count is static and would carry over from earlier tests in the same run, so
        // it is reset to 0.
        typeof(Level2TapBtn).GetField("_successSoundCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        Level2TapBtn btn = TapButton(results);
        EngineRunner.RunSeconds(2f);
        // SetTap comes at 2 s. Two more seconds give no result and no Miss label, so the tap holds
        // the button past its limit.
        btn.SetTap();
        EngineRunner.RunSeconds(2f);
        Assert.Empty(results);
        Assert.Null(GameObject.Find("Layer/Tip/Miss(Clone)"));
        btn.OnTap();
        EngineRunner.RunSeconds(0.5f);
        Assert.Contains(new[] { "GoodJob", "Great", "Perfect" }, n => GameObject.Find("Layer/Tip/" + n + "(Clone)") != null);
        // The first success of the walk is voiced.
        Assert.Single(Lines, l => l.StartsWith("[sound] Level7/TapVO/"));
        // One second after the label, the button reports a single true and is destroyed, so it
        // compares equal to null.
        EngineRunner.RunSeconds(1f);
        Assert.Equal(new[] { true }, results);
        Assert.True(btn == null);
        AssertNoError();
    }

    [Fact]
    public void AnUntappedButtonMissesAfterItsLimitAndALaterTapChangesNothing()
    {
        var results = new List<bool>();
        Level2TapBtn btn = TapButton(results);
        // The Miss label appears between 2.1 and 2.4 s.
        EngineRunner.RunSeconds(2.1f);
        Assert.Null(GameObject.Find("Layer/Tip/Miss(Clone)"));
        EngineRunner.RunSeconds(0.3f);
        Assert.NotNull(GameObject.Find("Layer/Tip/Miss(Clone)"));
        // A tap after the miss adds no second result, and the Miss label is gone within 1.5 s.
        btn.SetTap();
        btn.OnTap();
        EngineRunner.RunSeconds(1.5f);
        Assert.Equal(new[] { false }, results);
        Assert.Null(GameObject.Find("Layer/Tip/Miss(Clone)"));
        AssertNoError();
    }
}
