using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class Level1Tests : GameTest
{
    /// <summary>
    /// The hair salon as the program loads it, with the model's Back hair part: its three lengths,
    /// each a sprite with a collider, Long showing.
    /// </summary>
    static Level1CanvasController LoadSalon(out Transform back)
    {
        // LoadLevel buys the levels first. The controller is taken from the scene root's
        // SceneLevel1Manager.
        Level1CanvasController canvas = LoadLevel<SceneLevel1Manager>(1)._canvasController;
        // Make sets world positions after parenting, so Hair, Back and all three lengths sit at
        // world (0, 1, 0). The 2 × 2 colliders then cover x from -1 to 1 and y from 0 to 2. That
        // range holds the tests' points (±0.5, 1) and (0, 1) but not (-2, 1) or (0, -3).
        Transform hair = Make<Transform>("Hair", null, new Vector3(0, 1, 0));
        back = Make<Transform>("Back", hair, new Vector3(0, 1, 0));
        foreach (string length in new[] { "Short", "Middle", "Long" })
        {
            Make<SpriteRenderer>(length, back, new Vector3(0, 1, 0)).gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            // Only Long is shown, which matches the LONG length that GameManager reports before
            // anything is cut.
            back.Find(length).gameObject.SetActive(length == "Long");
        }
        return canvas;
    }

    /// <summary>A tool as the scene holds it: its own drag, its trigger point at its centre.</summary>
    static T Tool<T>(string name, Vector3 position) where T : Component
    {
        // The tools sit in the canvas, 100 of its units to a world unit.
        Transform view = Make<Transform>("ToolView", null, Vector3.zero);
        // With 0.01 scale, a world position such as (-2, -3) becomes (-200, -300) in the view's
        // local units.
        view.localScale = new Vector3(0.01f, 0.01f, 1);
        // The tool is a copy of a blank prefab and starts only on the next frame. Each test
        // therefore runs one frame before it first drags.
        T tool = MakeBlank<T>(name, view, position);
        // The drag tests its targets at the tool's own centre.
        tool.gameObject.AddComponent<UGUIDrag>().triggerPos = tool.transform;
        return tool;
    }

    /// <summary>A finger pulls the tool up and holds it over the point, still, until the test lets go.</summary>
    static PointerEventData Hold(BaseTool tool, Vector3 point)
    {
        Vector2 at = Screen(tool.transform.position);
        // The press starts 20 pixels below the tool, so the drag begins as an upward pull. The
        // test that starts with a sideways swipe shows that only such a pull picks a tool up.
        var data = new PointerEventData { pressPosition = at - new Vector2(0, 20), position = at, delta = new Vector2(0, 20) };
        // The handlers are called directly, with no end. The finger stays where it is until the
        // test moves it with OnDrag.
        tool.Drag.OnBeginDrag(data);
        data.position = Screen(point);
        tool.Drag.OnDrag(data);
        return data;
    }

    static float Alpha(Transform sprite)
    {
        return sprite.GetComponent<SpriteRenderer>().color.a;
    }

    [Fact]
    public void ShampooFoamCoversTheHairAndTheShowerRinsesItToWetHair()
    {
        LoadSalon(out Transform back);
        BubbleTool shampoo = Tool<BubbleTool>("Shampoo", new Vector3(-2, -3, 0));
        shampoo._hand = null;
        Transform bubbles = shampoo._bubbleContainer = Make<Transform>("Bubbles", back, new Vector3(0, 1, 0));
        // With a target of 1, all three points must be covered in cells of 30. Each point carried
        // over lays one foam child under Bubbles.
        shampoo._checkData.checkPoints.AddRange(new[] { new Vector2(-0.5f, 0), Vector2.zero, new Vector2(0.5f, 0) });
        shampoo._checkData.gridSize = new Vector2(30, 30);
        shampoo._usePainterChecker = true;
        shampoo._checkerTargetPercentage = 1f;
        ToolShampoo foam = shampoo.GetComponent<ToolShampoo>();
        // The finished paint reaches ToolShampoo, whose OnToolDone is counted in done together
        // with the shower's.
        shampoo.OnPainterFinishCallback.AddListener(foam.OnPaintFinish);
        int done = 0;
        foam.OnToolDone.AddListener(() => done++);

        BubbleCleanTool shower = Tool<BubbleCleanTool>("Shower", new Vector3(2, -3, 0));
        // The shower has no trigger point: it rinses where it is dragged.
        shower.GetComponent<UGUIDrag>().triggerPos = null;
        shower._bubbleTools = new[] { shampoo };
        ToolShower rinse = shower.GetComponent<ToolShower>();
        Transform wet = Make<SpriteRenderer>("Wet", rinse._wetHair, Vector3.zero).transform;
        Transform messy = Make<SpriteRenderer>("Messy", rinse._messyHair, Vector3.zero).transform;
        shower.OnCleanPercentage.AddListener(rinse.OnCleanPercentageCallback);
        shower.OnCleanDone.AddListener(rinse.OnCleanDoneCallback);
        rinse.OnToolDone.AddListener(() => done++);
        // One frame lets both blank copies start.
        EngineRunner.RunFrames(1);

        // Two of the three points: not at the target yet.
        Carry(shampoo, 0, new Vector3(-0.5f, 1, 0), new Vector3(0, 1, 0));
        // Two points give two foam children. At two of three covered, the target of 1 has not been
        // reached and done stays 0.
        Assert.Equal(2, bubbles.childCount);
        Assert.Equal(0, done);
        Carry(shampoo, 0, new Vector3(0.5f, 1, 0));
        Assert.Equal(1f, shampoo.Progress);
        Assert.Equal(1, done);

        // A reset takes the foam and what it covered away; foaming again finishes anew.
        shampoo.ResetStatus();
        EngineRunner.RunSeconds(0.5f);
        Assert.Equal(0, bubbles.childCount);
        Carry(shampoo, 0, new Vector3(-0.5f, 1, 0), new Vector3(0, 1, 0), new Vector3(0.5f, 1, 0));
        Assert.Equal(1f, shampoo.Progress);
        Assert.Equal(2, done);

        // The shower is told which foam it washes before it is carried over the same three points.
        rinse.SetUsedBubbleTool(shampoo);
        Carry(shower, 0, new Vector3(-0.5f, 1, 0), new Vector3(0, 1, 0), new Vector3(0.5f, 1, 0));
        // After four seconds the foam is gone, the wet hair is fully shown and the messy hair
        // hidden.
        EngineRunner.RunSeconds(4f);
        Assert.False(shampoo.HasBubble());
        Assert.Equal(0, bubbles.childCount);
        Assert.Equal(3, done);
        Assert.Equal(1f, Alpha(wet));
        Assert.Equal(0f, Alpha(messy));
        AssertNoError();
    }

    [Fact]
    public void TheDryerHeldOverEachStrandDriesItAndFillsTheBar()
    {
        Level1CanvasController canvas = LoadSalon(out Transform back);
        ToolDryer dryer = Tool<ToolDryer>("Dryer", new Vector3(2, -3, 0));
        CollisionTriggerTool dryerTool = dryer.GetComponent<CollisionTriggerTool>();
        dryerTool._colliders = new Collider2D[] { back.Find("Long").GetComponent<BoxCollider2D>() };
        // Each strand needs 0.5 s of hover. The loop below makes two strands, each a wet sprite
        // and a clean child holding a Long sprite, so one second of hover fills the bar.
        dryer._inAreaTargetTime = 0.5f;
        for (int i = 0; i < 2; i++)
        {
            Make<SpriteRenderer>("Wet" + i, dryer._wetHair, Vector3.zero);
            Make<SpriteRenderer>("Long", Make<Transform>("Clean" + i, dryer._cleanHair, Vector3.zero), Vector3.zero);
        }
        // The dryer's timer advances only while the trigger tool reports a hover over Long.
        dryerTool.OnHoverCollisions.AddListener(() => dryer.OnAreaTrigger(dryerTool));
        dryer.OnToolProgressUpdate.AddListener(canvas.SetPaintProgressBar);
        int done = 0;
        dryer.OnToolDone.AddListener(() => done++);
        EngineRunner.RunFrames(1);

        // Held still over the hair: the first strand needs half a second, the second another.
        PointerEventData finger = Hold(dryerTool, new Vector3(0, 1, 0));
        // 0.4 s of the 1 s total gives a fill near 0.4. Strand one needs 0.5 s, so its wet sprite
        // is still fully shown.
        EngineRunner.RunSeconds(0.4f);
        Assert.InRange(canvas._paintProgressBar.fillAmount, 0.3f, 0.5f);
        Assert.Equal(1f, Alpha(dryer._wetHair.GetChild(0)));
        // A second away from the hair does not count.
        finger.position = Screen(new Vector3(0, -3, 0));
        dryerTool.Drag.OnDrag(finger);
        EngineRunner.RunSeconds(1f);
        finger.position = Screen(new Vector3(0, 1, 0));
        dryerTool.Drag.OnDrag(finger);
        // 0.4 + 0.1 = 0.5 s counted, which is still inside 0.3 to 0.5. The next 0.9 s takes the
        // count past 1 s, and the bar is full.
        EngineRunner.RunSeconds(0.1f);
        Assert.InRange(canvas._paintProgressBar.fillAmount, 0.3f, 0.5f);
        EngineRunner.RunSeconds(0.9f);
        Assert.Equal(1f, canvas._paintProgressBar.fillAmount);
        Assert.Equal(1, done);
        // Two more seconds let the wet sprites fade out and the clean ones show.
        EngineRunner.RunSeconds(2f);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(0f, Alpha(dryer._wetHair.GetChild(i)));
            Assert.Equal(1f, Alpha(dryer._cleanHair.GetChild(i).Find("Long")));
        }
        AssertNoError();
    }

    [Fact]
    public void AColourFromTheDyeSidebarDyesEveryLengthOfThePartItIsDroppedOn()
    {
        Level1CanvasController canvas = LoadSalon(out Transform back);
        CollisionTriggerTool brush = Tool<CollisionTriggerTool>("Dye", new Vector3(2, -3, 0));
        // The colliders are gathered from the Back container, so the brush can hit any of the
        // three lengths. Only the active Long can be under it.
        brush._arrayCollidersContainer = new[] { back };
        brush._isAutoInitColliders = true;
        UGUIDrag drag = brush.GetComponent<UGUIDrag>();
        // The brush does not fly back on release by itself. The test expects CheckDyeHair to put
        // it back under its own parent.
        drag.releaseAutoBack = false;
        ToolDye dye = brush.GetComponent<ToolDye>();
        dye._hair = back.parent;
        // The part, length and colour fill the format. Colour 2 on Back's Long gives
        // Hair/Back_Long_2.png, one of the three 4 × 4 images written below.
        dye._formatImage = "Hair/{0}_{1}_{2}.png";
        dye._hairCutToolView = Make<RectTransform>("DyeView", null, Vector3.zero);
        Make<RectTransform>("Back", dye._hairCutToolView, Vector3.zero);
        brush.OnHoverCollisions.AddListener(() => dye.OnAreaTrigger(brush));
        brush.OnHoverOutCollisions.AddListener(dye.OnAreaOutside);
        brush.OnToolEnd.AddListener(() => dye.CheckDyeHair(drag));
        foreach (string length in new[] { "Short", "Middle", "Long" })
        {
            WriteImage("Hair/Back_" + length + "_2.png", 4, 4);
        }
        SidebarItemKit kit = Items(canvas._barItemDye, 4, dye.OnClickSidebarItem);
        EngineRunner.RunSeconds(3f);

        canvas.ShowDyeSidebar();
        EngineRunner.RunSeconds(1f);
        // Showing the sidebar moves the kit under the bar content and sizes it 150 by 600.
        Assert.Same(canvas._sidebarController._barContent, kit.transform.parent);
        Assert.Equal(new Vector2(150, 600), kit.GetComponent<RectTransform>().sizeDelta);
        Pick(kit, 2);
        Transform home = brush.transform.parent;
        // The brush is held two frames over (0, 1) before it is released, so the dye hits the Back
        // part.
        Carry(brush, 2, new Vector3(0, 1, 0));
        // A colour picked while the three lengths load is not mixed into them.
        for (int frame = 0; frame < 150 && GameManager.Instance.GetHairColor(GameManager.HAIR_TYPE.BACK) != 2; frame++)
        {
            EngineRunner.RunFrames(1);
        }
        dye.OnClickSidebarItem(3);
        EngineRunner.RunSeconds(1f);
        foreach (string length in new[] { "Short", "Middle", "Long" })
        {
            Assert.Equal("Hair/Back_" + length + "_2.png", back.Find(length).GetComponent<SpriteRenderer>().sprite.texture.name);
        }
        Assert.Equal(2, GameManager.Instance.GetHairColor(GameManager.HAIR_TYPE.BACK));
        // Dyeing changes only the colour. The length stays LONG.
        Assert.Equal(GameManager.HAIR_LENGTH.LONG, GameManager.Instance.GetHairLength(GameManager.HAIR_TYPE.BACK));
        Assert.Same(home, brush.transform.parent);
        AssertNoError();
    }

    [Fact]
    public void ScissorsCutLongToMiddleToShortAndTheCombGrowsItBack()
    {
        Level1CanvasController canvas = LoadSalon(out Transform back);
        var tools = new List<CollisionTriggerTool>();
        foreach (bool isCut in new[] { true, false })
        {
            // The scissors start at x = 2 and the comb at x = -2, both below the hair. Apart from
            // that, the only difference is which trigger and check each one calls.
            CollisionTriggerTool tool = Tool<CollisionTriggerTool>(isCut ? "Scissors" : "Comb", new Vector3(isCut ? 2 : -2, -3, 0));
            tool._arrayCollidersContainer = new[] { back };
            tool._isAutoInitColliders = true;
            UGUIDrag drag = tool.GetComponent<UGUIDrag>();
            drag.releaseAutoBack = false;
            ToolHairCut cut = tool.GetComponent<ToolHairCut>();
            Make<Image>("StateClose", tool.transform, tool.transform.position);
            cut._hairCutToolView = Make<RectTransform>("CutView", null, Vector3.zero);
            Make<RectTransform>("Back", cut._hairCutToolView, Vector3.zero);
            tool.OnHoverCollisions.AddListener(() =>
            {
                if (isCut) cut.OnCutAreaTrigger(tool); else cut.OnGrowAreaTrigger(tool);
            });
            tool.OnHoverOutCollisions.AddListener(cut.OnAreaOutside);
            tool.OnToolEnd.AddListener(() =>
            {
                if (isCut) cut.CheckCutHair(drag); else cut.CheckGrowHair(drag);
            });
            // Each cut tool reports its new target to the canvas, which updates the tools listed
            // in _arrayToolUpdateHair.
            cut._onUpdateToolTarget.AddListener(canvas.UpdateHairTool);
            tools.Add(tool);
        }
        canvas._arrayToolUpdateHair = tools.ToArray();
        EngineRunner.RunFrames(1);

        // Each cut shortens the hair by one step, from Long to Middle to Short. A cut on Short
        // leaves Short, as the third expected value shows.
        foreach (string length in new[] { "Middle", "Short", "Short" })
        {
            Carry(tools[0], 2, new Vector3(0, 1, 0));
            EngineRunner.RunSeconds(3.5f);
            Assert.True(back.Find(length).gameObject.activeSelf);
            // The enum's name is compared ignoring case, so MIDDLE matches "Middle".
            Assert.Equal(length, GameManager.Instance.GetHairLength(GameManager.HAIR_TYPE.BACK).ToString(), true);
        }
        // The comb grows the hair one step, from Short back to Middle, and hides Short.
        Carry(tools[1], 2, new Vector3(0, 1, 0));
        EngineRunner.RunSeconds(4f);
        Assert.True(back.Find("Middle").gameObject.activeSelf);
        Assert.False(back.Find("Short").gameObject.activeSelf);
        Assert.Equal(GameManager.HAIR_LENGTH.MIDDLE, GameManager.Instance.GetHairLength(GameManager.HAIR_TYPE.BACK));
        AssertNoError();
    }

    [Fact]
    public void UnderTheHelmetAStyleFromTheSidebarIsSavedAndShownAndZeroRemovesIt()
    {
        Level1CanvasController canvas = LoadSalon(out Transform back);
        ToolHairStyle style = canvas._toolHelmet.GetComponent<ToolHairStyle>();
        // The chosen index fills the format, so pick 2 loads Style/2.png, the image written below.
        style._formatImage = "Style/{0}.png";
        style._styleHair.SetActive(false);
        style.OnTriggerChangeDone.AddListener(style.CheckShowStyle);
        WriteImage("Style/2.png", 4, 4);
        SidebarItemKit kit = Items(canvas._barItemStyle, 4, style.OnClickSidebarItem);
        EngineRunner.RunSeconds(3f);

        // Two seconds after it is shown, the helmet has come down to local y 2.36.
        canvas.SetHelmetShow(true);
        EngineRunner.RunSeconds(2f);
        Assert.Equal(2.36f, canvas._helmet.localPosition.y, 3);
        Pick(kit, 2);
        // The index is saved at once, but the style appears only a second later. When it does, the
        // clean hair is hidden.
        Assert.Equal(2, GameManager.Instance.HairStyleIndex);
        Assert.False(style._styleHair.activeSelf);
        EngineRunner.RunSeconds(1f);
        Assert.True(style.IsStyleShowing());
        Assert.False(style._cleanHair.activeSelf);
        Assert.Equal("Style/2.png", style._target.sprite.texture.name);

        // Index 0 takes the style off at once and shows the clean hair again.
        Pick(kit, 0);
        Assert.Equal(0, GameManager.Instance.HairStyleIndex);
        Assert.False(style.IsStyleShowing());
        Assert.True(style._cleanHair.activeSelf);
        AssertNoError();
    }

    [Fact]
    public void MissionsUnlockToolsInTurnPageTheBenchAndShowTheHelmetAndNextWhichSavesAndLeaves()
    {
        Level1CanvasController canvas = LoadSalon(out Transform back);
        MissionController missions = canvas._missionController;
        // Eight missions, each tied to one bench tool. At the start only the first tool is open
        // (tint 1) and the rest are dimmed to 0.5.
        missions._totalMissionCount = 8;
        canvas._arrayMissionObj = BenchTools(canvas._benchTool, 8);
        canvas._btnToHair.gameObject.SetActive(false);
        canvas._btnNext.gameObject.SetActive(false);
        canvas._toolHelmet.GetComponent<ToolHairStyle>()._styleHair.SetActive(false);
        canvas.OnAllDone.AddListener(canvas.GetComponentInParent<SceneLevel1Manager>().GoNextScene);
        EngineRunner.RunSeconds(3f);
        Assert.Equal(1f, Tint(canvas._arrayMissionObj[0]));
        Assert.Equal(0.5f, Tint(canvas._arrayMissionObj[1]));

        for (int i = 0; i < 7; i++)
        {
            // Each tool is reported twice. The count must still rise by one a tool, so it ends at
            // 7 after seven tools.
            missions.MissionDone(canvas._arrayMissionObj[i]);
            missions.MissionDone(canvas._arrayMissionObj[i]);
            canvas.ShowToolBenchAndCheckDone();
            EngineRunner.RunSeconds(1.5f);
            Assert.Equal(1f, Tint(canvas._arrayMissionObj[i + 1]));
            // The fill is done over total, so i = 0 gives 1 / 8 = 0.125.
            Assert.Equal((i + 1) / 8f, missions._progress.fillAmount, 3);
            // Next shows only once seven of the eight missions are done, at i = 6.
            Assert.Equal(i == 6, canvas._btnNext.gameObject.activeSelf);
            // The bench pages 600 to the left once four tools are done, from i = 3 on.
            Assert.Equal(i >= 3 ? -600f : 0f, canvas._benchTool.anchoredPosition.x, 3);
        }
        Assert.Equal(7, missions._currentMissionDone);
        EngineRunner.RunSeconds(2.5f);
        Assert.True(canvas._btnToHair.gameObject.activeSelf);

        GameManager.Instance.SetHair(GameManager.HAIR_TYPE.BACK, GameManager.HAIR_LENGTH.SHORT, 4);
        GameManager.Instance.HairStyleIndex = 2;
        // Next saves at once. 304 splits as SHORT's 3 × 100 + colour 4, and KEY_HAIR_STYLE holds
        // 0, not the -1 fallback.
        canvas.OnClickNext();
        Assert.Equal(304, PlayerPrefs.GetInt("KEY_HAIR_BACK"));
        Assert.Equal(0, PlayerPrefs.GetInt("KEY_HAIR_STYLE", -1));
        EngineRunner.RunSeconds(5f);
        // Level 1 is recorded passed, level 2 becomes current and the map loads with no error.
        AssertLevelPassedToMap(1, 2);
    }

    [Fact]
    public void ADragStartsOnlyOnAnUpwardPullAndReportsHoverOverItsTargetsAndOff()
    {
        LoadSalon(out Transform back);
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>("Tool", new Vector3(2, -3, 0));
        BoxCollider2D target = back.Find("Long").GetComponent<BoxCollider2D>();
        tool._colliders = new Collider2D[] { target };
        var events = new List<string>();
        // Every hover and hover-out is logged with the name of the collider hit, so the order of
        // events can be checked.
        tool.OnHoverCollisions.AddListener(() => events.Add(tool.CurrentCollider.name));
        tool.OnHoverOutCollisions.AddListener(() => events.Add("out"));
        EngineRunner.RunFrames(1);
        Vector3 home = tool.transform.position;

        // A sideways swipe is no pick-up.
        Drag(tool.gameObject, Screen(home), Screen(home) + new Vector2(40, 5), Screen(new Vector3(0, 1, 0)));
        Assert.Equal(home, tool.transform.position);
        Assert.Empty(events);

        // The events run "out", then "Long" over (0, 1), then "out" at (-2, 1). The target is
        // disabled once it has been used, and after release the tool is back home.
        Carry(tool, 0, new Vector3(0, 1, 0), new Vector3(-2, 1, 0));
        Assert.Equal(new[] { "out", "Long", "out" }, events);
        Assert.False(target.enabled);
        Assert.Equal(home, tool.transform.position);

        // A restricted tool pulled up past its area stops at the top, hidden from touch while it moves.
        tool._isRestrict = true;
        float top = 0;
        bool touchable = false;
        // This records the highest y the drag aims for and whether the tool takes touch at any
        // point while it moves.
        tool.Drag.OnDragAction += (drag, data) =>
        {
            top = System.Math.Max(top, drag.dragTargetWorldPos.y);
            touchable |= tool.IsRaycastLocationValid(data.position, null);
        };
        Carry(tool, 0, new Vector3(2, 3, 0), new Vector3(2, 7, 0));
        // The aim is clamped to the top of _dragArea even though the finger goes up to y = 7.
        Assert.Equal(tool._dragArea.yMax, top);
        Assert.False(touchable);
        AssertNoError();
    }

    [Fact]
    public void TargetsReactAtOnceWithOnePopAndReturnOrAfterTheToolStaysTheirTime()
    {
        LoadSalon(out Transform back);
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>("Tool", new Vector3(0, -3, 0));
        var counts = new int[3];
        tool._colliders = new Collider2D[3];
        for (int i = 0; i < 3; i++)
        {
            // A copy of the loop variable for the lambda. The lambda would otherwise capture the
            // single i, which is 3 once the loop ends and would be out of range for counts.
            int type = i;
            // The areas sit at x = -2, 0 and 2 and take condition types 0, 1 and 2. The checks
            // below treat these as IMMEDIATELY_SCALE, IMMEDIATELY and IN_AREA_TIME.
            tool._colliders[i] = Make<BoxCollider2D>("Area" + i, null, new Vector3(2 * i - 2, 1, 0));
            CollisionTriggerHandler handler = tool._colliders[i].gameObject.AddComponent<CollisionTriggerHandler>();
            handler._conditionType = (CollisionTriggerHandler.ConditionType)i;
            handler._inAreaTargetTime = 0.5f;
            handler.OnAreaTriggerCallback.AddListener(() => counts[type]++);
        }
        tool.OnHoverCollisions.AddListener(() => tool.CurrentCollider.GetComponent<CollisionTriggerHandler>().OnAreaTrigger(tool));
        EngineRunner.RunFrames(1);
        Vector3 home = tool.transform.position;
        UGUIDrag drag = tool.Drag;

        // IMMEDIATELY: every frame over it.
        PointerEventData finger = Hold(tool, new Vector3(0, 1, 0));
        EngineRunner.RunSeconds(0.2f);
        // 0.2 s is about 6 frames of 1/30 s, so the IMMEDIATELY area counts once a frame, between
        // 5 and 7 times.
        Assert.InRange(counts[1], 5, 7);
        // IN_AREA_TIME: once on entering, and the area is done after its time.
        finger.position = Screen(new Vector3(2, 1, 0));
        drag.OnDrag(finger);
        // After 0.3 s the 0.5 s area is still enabled. By 0.6 s it is done and disabled, having
        // counted only once.
        EngineRunner.RunSeconds(0.3f);
        Assert.True(tool._colliders[2].enabled);
        EngineRunner.RunSeconds(0.3f);
        Assert.False(tool._colliders[2].enabled);
        Assert.Equal(1, counts[2]);
        // IMMEDIATELY_SCALE: the tool pops once, the drag ends under the finger and the tool flies home.
        finger.position = Screen(new Vector3(-2, 1, 0));
        drag.OnDrag(finger);
        EngineRunner.RunSeconds(0.2f);
        Assert.True(tool.transform.localScale.x > 1.5f);
        EngineRunner.RunSeconds(0.6f);
        Assert.False(drag.isDragging);
        Assert.Equal(1, counts[0]);
        Assert.Equal(home, tool.transform.position);
        // The tool cannot be dragged right after the pop. About 0.7 s later it can again, and it
        // flies back on release once more.
        Assert.False(drag.canDrag);
        EngineRunner.RunSeconds(0.7f);
        Assert.True(drag.canDrag && drag.releaseAutoBack);
        AssertNoError();
    }

    [Fact]
    public void APoppingTargetSendsTheToolHomeWhenTheFingerLetsGoDuringThePop()
    {
        LoadSalon(out _);
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>("Tool", new Vector3(0, -3, 0));
        tool._colliders = new Collider2D[] { Make<BoxCollider2D>("Area", null, new Vector3(0, 1, 0)) };
        tool._colliders[0].gameObject.AddComponent<CollisionTriggerHandler>();
        tool.OnHoverCollisions.AddListener(() => tool.CurrentCollider.GetComponent<CollisionTriggerHandler>().OnAreaTrigger(tool));
        EngineRunner.RunFrames(1);
        Vector3 home = tool.transform.position;

        // The tool is held three frames over the area, then let go while the pop is still running.
        // 0.3 s after that it must already be home.
        Carry(tool, 3, new Vector3(0, 1, 0));
        EngineRunner.RunSeconds(0.3f);
        Assert.Equal(home, tool.transform.position);
        AssertNoError();
    }

    [Fact]
    public void MissionsNeedATotalRaiseTheirMilestoneOnceAndAllDoneTwoSecondsAfterTheLast()
    {
        MissionController missions = LoadSalon(out Transform back)._missionController;
        var milestones = new List<int>();
        int allDone = 0;
        missions.OnMilestone.AddListener(milestones.Add);
        missions.OnAllDone.AddListener(() => allDone++);
        // With no total set, a finished mission counts nothing.
        missions.MissionDone(new GameObject("Shampoo"));
        Assert.Equal(0, missions._currentMissionDone);

        missions._totalMissionCount = 3;
        // The milestone 2 is listed twice but is raised only once, when the second mission is
        // done.
        missions._arrayMilestone = new[] { 2, 2 };
        foreach (string name in new[] { "Shampoo", "Shower", "Dryer" })
        {
            missions.MissionDone(new GameObject(name));
        }
        Assert.Equal(new[] { 2 }, milestones);
        // OnAllDone fires two seconds after the third mission. It has not fired at 1.9 s and has
        // fired once at 2.1 s, when the bar is full.
        EngineRunner.RunSeconds(1.9f);
        Assert.Equal(0, allDone);
        EngineRunner.RunSeconds(0.2f);
        Assert.Equal(1, allDone);
        Assert.Equal(1f, missions._progress.fillAmount);
        AssertNoError();
    }
}
