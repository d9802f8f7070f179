/*
 * Runs level 4's make-up steps through the live scene and checks their results. LoadLevel4 gives
 * every test the level with the covers' children in place. Each test then wires its tools, runs
 * four seconds of engine time, and places the paint area or stickers afterwards. It drives the
 * controllers by direct calls and simulated drags. It checks canvas pixels, tints, event counts
 * and sound lines. The last test follows the four bench steps in order, from the eyebrow through
 * to the map.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class Level4Tests : GameTest
{
    /// <summary>
    /// Set by LoadLevel4 and read again by the last test, which hooks the manager's GoNextScene to
    /// OnAllDone.
    /// </summary>
    SceneLevel4Manager _scene;

    /// <summary>Level 4 as the map opens it; the test sets up its content before the scene starts.</summary>
    Level4CanvasController LoadLevel4()
    {
        // The manager's canvas controller holds the half model and the eye, blusher and lip
        // controllers used below.
        _scene = LoadLevel<SceneLevel4Manager>(4);
        // A screen-space canvas: 100 of its units to a world unit, as the camera shows the screen.
        _scene._canvasController.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        HalfModelHandler model = _scene._canvasController._halfModelHandler;
        // Each of the four covers gets a Mask holding Area and Frame, with Close beside the Mask,
        // all at the world origin.
        foreach (GameObject cover in new[] { model._coverEyebrow, model._coverEyeMakeup, model._coverBlusher, model._coverLip })
        {
            Transform mask = Make<RectTransform>("Mask", cover.transform, Vector3.zero);
            Make<RectTransform>("Area", mask, Vector3.zero);
            Make<RectTransform>("Frame", mask, Vector3.zero);
            Make<RectTransform>("Close", cover.transform, Vector3.zero);
        }
        return _scene._canvasController;
    }

    /// <summary>
    /// A paint tool's part of the face at a world point: its canvases there, on the model and not on the UI, and the check points that a
    /// stroke must cover, on a line 1.2 units long.
    /// </summary>
    static void SetUpPaintArea(ScribbleTool tool, Vector3 at)
    {
        // Each painter is detached from its parent, so its world position is exactly the given
        // point. Each gets a 160 by 80 canvas, so the pixel the tests read, (80, 40), is the
        // canvas centre.
        foreach (RenderTexturePainter painter in tool._arrayPainter)
        {
            painter.transform.SetParent(null);
            painter.transform.position = at;
            painter.canvasWidth = 160;
            painter.canvasHeight = 80;
        }
        // The three check points lie at -0.6, 0 and +0.6 along x from the point. Every stroke in
        // these tests runs from 0.7 left of the point to 0.7 right of it, so it passes over all
        // three.
        Checker(tool, null, at, 0.9f, new Vector2(-0.6f, 0f), new Vector2(0f, 0f), new Vector2(0.6f, 0f));
    }

    /// <summary>
    /// A colour tool as the scene holds it: a scribble tool (a finger, or a brush that is dragged) that
    /// paints the picked picture, its finish wired to the tool's OnPaintFinish.
    /// </summary>
    static ScribbleTool PaintTool(BaseTexturePaintTool tool, ScribbleTool.ScribbleMode mode)
    {
        // The caller sets mode and type on the colour tool's scribble tool before the engine runs.
        ScribbleTool scribble = tool.Tool;
        scribble._scribbleMode = mode;
        scribble._scribbleType = ScribbleTool.ScribbleType.Replace;
        scribble.OnPainterFinishCallback.AddListener(p => tool.OnPaintFinish());
        return scribble;
    }

    /// <summary>
    /// The brush pulled up from where it rests and drawn across the part of the face at a point; it is
    /// its own drag target and tip.
    /// </summary>
    static void Stroke(ScribbleTool brush, Vector3 at)
    {
        // Making the brush its own drag target means the drag moves the brush, and the brush tip
        // is what touches the canvas.
        brush.Drag.dragTarget = (RectTransform)brush.transform;
        brush.Drag.triggerPos = null;
        Vector3 from = brush.transform.position;
        // The drag presses on the brush, lifts it 0.05 up, then sweeps 0.7 left of the point,
        // across the point and on to 0.7 right. For the brow at (1.5, 3), the sweep runs from x
        // 0.8 to 2.2 at y 3.
        Drag(brush.gameObject, Screen(from), Screen(from + new Vector3(0f, 0.05f, 0f)), Screen(at - new Vector3(0.7f, 0f, 0f)), Screen(at), Screen(at + new Vector3(0.7f, 0f, 0f)));
    }

    /// <summary>A sticker tool's content: the prefab with its picture and collider, and the mask area.</summary>
    static void SetUpStickers(ToolDecorations tool)
    {
        // The prefab sits at y -20, away from the mask area. The mask area is centred at (2, 2)
        // with size 2, so it spans 1 to 3 on both axes. The sticker test expects a new sticker at
        // (2, 2).
        tool._itemPrefab = Make<BoxCollider2D>("Sticker", null, new Vector3(0f, -20f, 0f)).gameObject;
        tool._itemPrefab.AddComponent<SpriteRenderer>();
        tool._itemParent = Make<Transform>("Stickers", null, Vector3.zero);
        BoxCollider2D area = Make<BoxCollider2D>("MaskArea", null, new Vector3(2f, 2f, 0f));
        area.size = new Vector2(2f, 2f);
        tool._maskCollisionArea = area.gameObject;
    }

    [Fact]
    public void EyebrowColourPickedIsPaintedWithTheBrushUntilTheCheckerIsDoneAndZeroClearsIt()
    {
        // The picture for sidebar item 2 is a 4 by 4 opaque red image. Item 0's picture gets
        // WriteImage's default colour.
        WriteImage("2.png", 4, 4, new Color(1f, 0f, 0f, 1f));
        WriteImage("0.png", 4, 4);
        Level4CanvasController canvas = LoadLevel4();
        ToolEyebrow eyebrow = Make<ToolEyebrow>("ToolEyebrow", canvas._barItemEyebrow, Vector3.zero);
        // The UGUIDrag lets Stroke drag the scribble tool like a brush.
        eyebrow.gameObject.AddComponent<UGUIDrag>();
        ScribbleTool brush = PaintTool(eyebrow, ScribbleTool.ScribbleMode.DragTool);
        brush._arrayPainter = new[] { Make<RenderTexturePainter>("Eyebrow", null, Vector3.zero), Make<RenderTexturePainter>("EyebrowTemp", null, Vector3.zero) };
        // It starts at -1, so the later check shows that OnMarkIndex fired with the picked index,
        // 2.
        int marked = -1;
        eyebrow.OnMarkIndex.AddListener(i => marked = i);
        EngineRunner.RunSeconds(4f);
        var brow = new Vector3(1.5f, 3f, 0f);
        SetUpPaintArea(brush, brow);

        canvas.ShowEyebrowSidebar();
        EngineRunner.RunSeconds(1f);
        eyebrow.OnClickSidebarItem(2);
        EngineRunner.RunFrames(2);
        var rect = (RectTransform)brush.transform;
        // After item 2 the brush stands at x 190. After item 0 it stands at 1190, 1000 units
        // further along.
        Assert.Equal(190f, rect.anchoredPosition.x);
        Stroke(brush, brow);
        Assert.Equal(2, marked);
        // After one stroke, the middle check point, the canvas centre, holds the picked red.
        Assert.Equal(new Color(1f, 0f, 0f, 1f), CanvasPixel(brush._arrayPainter[0], 80, 40));

        eyebrow.OnClickSidebarItem(0);
        EngineRunner.RunFrames(2);
        // Picking item 0 leaves the centre pixel with alpha 0.
        Assert.Equal(0f, CanvasPixel(brush._arrayPainter[0], 80, 40).a);
        Assert.Equal(1190f, rect.anchoredPosition.x);
        AssertNoError();
    }

    [Fact]
    public void EyeBenchToolsUnlockInOrderAndClosePassesThePaintedEyeshadowAndEndsTheStep()
    {
        WriteImage("5.png", 4, 4, new Color(1f, 0f, 0f, 1f));
        WriteImage("2.png", 4, 4, new Color(0f, 0f, 1f, 1f));
        Level4CanvasController canvas = LoadLevel4();
        EyeMakeupController eye = canvas._eyeMakeupController;
        // Builds six sidebar items wired to the colour tool's OnClickSidebarItem. Pick(colours,
        // index) goes through this bar.
        SidebarItemKit colours = Items(eye._barItemColor, 6, eye._toolColor.OnClickSidebarItem);
        GameObject[] tools = BenchTools(eye.transform, 4);
        eye._arrayToolObj = tools;
        ScribbleTool shadow = PaintTool(eye._toolColor, ScribbleTool.ScribbleMode.MoveFinger);
        EngineRunner.RunSeconds(4f);
        var lid = new Vector3(-1.5f, 3f, 0f);
        SetUpPaintArea(shadow, lid);
        // At start only the first of the four bench tools has full tint 1. The others stay at 0.5.
        Assert.Equal(1f, Tint(tools[0]));
        Assert.Equal(0.5f, Tint(tools[1]));
        Assert.Equal(0.5f, Tint(tools[3]));

        int tips = 0, actionsDone = 0, done = 0, painted = 0;
        eye.OnFirstTip.AddListener(() => tips++);
        eye.OnToolActionDone.AddListener(() => actionsDone++);
        eye.OnDone.AddListener(() => done++);
        eye._toolColor.OnPaintComplete.AddListener(() => painted++);
        canvas.ShowEyeMakeupBench();
        EngineRunner.RunSeconds(2f);
        Assert.Equal(1, tips);
        // Opening the bench makes the shadow's scribble tool the current tool.
        Assert.Same(shadow, BaseTool._currentTool);
        // Eye shadow 5 across the lid, then eye shadow 2 over it.
        foreach (var (index, colour) in new[] { (5, new Color(1f, 0f, 0f, 1f)), (2, new Color(0f, 0f, 1f, 1f)) })
        {
            Pick(colours, index);
            // The finger drag starts on the painter and moves 0.05 right before crossing the lid.
            // The second colour is drawn over the first, so the centre pixel ends blue.
            Drag(shadow._arrayPainter[0].gameObject, Screen(lid - new Vector3(0.7f, 0f, 0f)), Screen(lid - new Vector3(0.65f, 0f, 0f)), Screen(lid), Screen(lid + new Vector3(0.7f, 0f, 0f)));
            Assert.Equal(colour, CanvasPixel(shadow._arrayPainter[0], 80, 40));
        }

        // Finishing tool i brings tools[i + 1] to tint 1. After three of the four tools,
        // OnToolActionDone has still not fired.
        for (int i = 0; i < 3; i++)
        {
            eye.ToolActionDone(tools[i]);
            Assert.Equal(1f, Tint(tools[i + 1]));
        }
        Assert.Equal(0, actionsDone);
        // The fourth and last tool raises OnToolActionDone, exactly once.
        eye.ToolActionDone(tools[3]);
        Assert.Equal(1, actionsDone);

        // Close clears the current tool and raises OnPaintComplete once, even though two colours
        // were painted. OnDone follows after a second of engine time.
        eye.OnClickClose();
        Assert.Null(BaseTool._currentTool);
        Assert.Equal(1, painted);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1, done);
        AssertNoError();
    }

    [Fact]
    public void BlushAndLipBenchesPaintUnlockInOrderAndCloseEndsTheirStepPaintedOrNot()
    {
        WriteImage("2.png", 4, 4, new Color(1f, 0f, 1f, 1f));
        Level4CanvasController canvas = LoadLevel4();
        BlusherController blush = canvas._blusherController;
        LipController lip = canvas._LipController;
        GameObject[] blushTools = BenchTools(blush.transform, 3);
        GameObject[] lipTools = BenchTools(lip.transform, 2);
        blush._arrayToolObj = blushTools;
        lip._arrayToolObj = lipTools;
        // Both colour tools are wired, but only the blush brush gets a paint area. The lip bench
        // is closed without any stroke.
        ScribbleTool brush = PaintTool(blush._toolColor, ScribbleTool.ScribbleMode.DragTool);
        PaintTool(lip._toolColor, ScribbleTool.ScribbleMode.DragTool);
        int done = 0, painted = 0, lipNotPainted = 0, actionsDone = 0;
        blush.OnDone.AddListener(() => done++);
        lip.OnDone.AddListener(() => done++);
        blush._toolColor.OnPaintComplete.AddListener(() => painted++);
        // The lip counts OnPaintNotComplete, its event for a bench closed unpainted.
        lip._toolColor.OnPaintNotComplete.AddListener(() => lipNotPainted++);
        blush.OnToolActionDone.AddListener(() => actionsDone++);
        lip.OnToolActionDone.AddListener(() => actionsDone++);
        EngineRunner.RunSeconds(4f);
        var cheek = new Vector3(1.5f, 1.5f, 0f);
        SetUpPaintArea(brush, cheek);
        Assert.Equal(0.5f, Tint(blushTools[1]));
        Assert.Equal(0.5f, Tint(lipTools[1]));
        Assert.Equal(1f, Tint(blushTools[0]));
        Assert.Equal(1f, Tint(lipTools[0]));

        canvas.ShowBlusherBench();
        EngineRunner.RunSeconds(2f);
        blush._toolColor.OnClickSidebarItem(2);
        EngineRunner.RunFrames(2);
        Stroke(brush, cheek);
        Assert.Equal(new Color(1f, 0f, 1f, 1f), CanvasPixel(brush._arrayPainter[0], 80, 40));
        // The blush bench has three tools. Finishing tool 0 unlocks tool 1 and leaves tool 2 at
        // 0.5.
        blush.ToolActionDone(blushTools[0]);
        Assert.Equal(1f, Tint(blushTools[1]));
        Assert.Equal(0.5f, Tint(blushTools[2]));
        blush.ToolActionDone(blushTools[1]);
        blush.ToolActionDone(blushTools[2]);
        blush.OnClickClose();
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1, painted);
        Assert.Equal(1, done);

        canvas.ShowLipBench();
        EngineRunner.RunSeconds(2f);
        lip.ToolActionDone(lipTools[0]);
        Assert.Equal(1f, Tint(lipTools[1]));
        lip.ToolActionDone(lipTools[1]);
        // Two action-done events so far: one from the blush's last tool and one from the lip's
        // last tool.
        Assert.Equal(2, actionsDone);
        lip.OnClickClose();
        EngineRunner.RunSeconds(1f);
        // The unpainted lip still raises OnDone, so done reaches 2.
        Assert.Equal(1, lipNotPainted);
        Assert.Equal(2, done);
        AssertNoError();
    }

    [Fact]
    public void StickerIsPlacedUnderTheItemParentAndMovesOnlyWhileSelectedAndInsideTheMask()
    {
        WriteImage("3.png", 8, 8);
        Level4CanvasController canvas = LoadLevel4();
        EyeMakeupController eye = canvas._eyeMakeupController;
        SetUpStickers(eye._toolSticker);
        EngineRunner.RunSeconds(4f);

        eye.ShowStickerSidebar();
        eye._toolSticker.OnClickSidebarItem(3);
        EngineRunner.RunFrames(2);
        Transform sticker = eye._toolSticker._itemParent.GetChild(0);
        // The sticker is placed at the mask area's (2, 2), not at the prefab's (0, -20).
        Assert.Equal(new Vector3(2f, 2f, 0f), sticker.position);
        Assert.Equal("3.png", sticker.GetComponent<SpriteRenderer>().sprite.texture.name);

        // The drag goes to (2.5, 2.4), inside the area, then to (4, 2.4), past its right edge at x
        // 3. The sticker stays at the last inside point.
        Drag(sticker.gameObject, Screen(new Vector3(2f, 2f, 0f)), Screen(new Vector3(2.5f, 2.4f, 0f)), Screen(new Vector3(4f, 2.4f, 0f)));
        Assert.Equal(2.5f, sticker.position.x, 3);
        Assert.Equal(2.4f, sticker.position.y, 3);

        // After the colour bar is shown, a drag back to (2, 2) leaves the sticker at x 2.5.
        eye.ShowColorBar();
        Drag(sticker.gameObject, Screen(new Vector3(2.5f, 2.4f, 0f)), Screen(new Vector3(2f, 2f, 0f)));
        Assert.Equal(2.5f, sticker.position.x, 3);
        // The sticker bar's images are freed as the colour bar comes in; the placed sticker keeps its own.
        Assert.True(sticker.GetComponent<SpriteRenderer>().sprite);

        // Item 0 removes the placed stickers; after one frame the parent has no children.
        eye._toolSticker.OnClickSidebarItem(0);
        EngineRunner.RunFrames(1);
        Assert.Equal(0, eye._toolSticker._itemParent.childCount);
        AssertNoError();
    }

    [Fact]
    public void EachDoneStepUnlocksTheNextAndTheLastPlaysTheVoiceShowsNextAndGoesToTheMap()
    {
        Level4CanvasController canvas = LoadLevel4();
        // Steps 0 to 3 are the eyebrow, eye make-up, blusher and lip. Only step 0 has full tint at
        // start.
        GameObject[] steps = BenchTools(canvas._benchController._toolParent, 4);
        canvas._arrayMissionObj = steps;
        canvas._missionController._totalMissionCount = 4;
        // The scene's wiring: each step's done event marks its mission and reopens the bench.
        UnityEvent[] stepsDone = { canvas._eyeMakeupController.OnDone, canvas._blusherController.OnDone, canvas._LipController.OnDone };
        // Step i + 1 belongs to the ith controller. The lambda captures step, a fresh local on
        // each pass, rather than the loop variable i. A captured i would be shared, and every
        // listener would see its final value, 3, and index past the array.
        for (int i = 0; i < stepsDone.Length; i++)
        {
            GameObject step = steps[i + 1];
            stepsDone[i].AddListener(() => { canvas._missionController.MissionDone(step); canvas.ShowToolBenchAndCheckDone(); });
        }
        canvas.OnAllDone.AddListener(_scene.GoNextScene);
        EngineRunner.RunSeconds(4f);
        Assert.Equal(1f, Tint(steps[0]));
        Assert.Equal(0.5f, Tint(steps[1]));

        canvas.ShowEyebrowSidebar();
        EngineRunner.RunSeconds(1f);
        // The eyebrow's mission is marked directly, and then the bar is closed and the bench
        // shown.
        canvas._missionController.MissionDone(steps[0]);
        canvas.CloseBarShowBenchCheckDone();
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1f, Tint(steps[1]));
        Assert.Equal(0.5f, Tint(steps[2]));

        canvas._eyeMakeupController.OnClickClose();
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1f, Tint(steps[2]));
        canvas._blusherController.OnClickClose();
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1f, Tint(steps[3]));
        // With three of the four steps done, the done voice has not played.
        Assert.DoesNotContain("[sound] _doneVO", Lines);
        canvas._LipController.OnClickClose();
        EngineRunner.RunSeconds(1f);
        // The lip's listener already called ShowToolBenchAndCheckDone. Calling it again still
        // leaves exactly one done-voice line.
        canvas.ShowToolBenchAndCheckDone();
        EngineRunner.RunSeconds(1f);
        Assert.Single(Lines, "[sound] _doneVO");
        Assert.True(canvas._btnNext.gameObject.activeSelf);

        canvas.OnClickNext();
        EngineRunner.RunSeconds(5f);
        AssertLevelPassedToMap(4, 5);
    }
}
