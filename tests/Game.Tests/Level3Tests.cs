/*
 * Exercises the third level's scene. Each test loads the level, builds or patches the objects it
 * needs, drives them with simulated drags and engine time, and checks the resulting state, mostly
 * ending by asserting that no error was logged. The two hair tests save hair data, replace the
 * game manager, and write a small image to load, then check which sprite and url end up shown. The
 * tool tests wire each tool's events by hand and count how often the done events fire. Brush,
 * Targets and Tool build the draggable tools and collider targets that those tests share.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level3Tests : GameTest
{
    [Fact]
    public void TheHairKeptFromLevelOneIsLoadedOnTheModel()
    {
        // The replacement on the next line makes the level see the saved back, short, 2 choice
        // through the new manager instead of the values set in memory here.
        GameManager.Instance.SetHair(GameManager.HAIR_TYPE.BACK, GameManager.HAIR_LENGTH.SHORT, 2);
        GameManager.Instance.SaveHairData();
        NewInstance<GameManager>();
        // The image is 8 pixels wide, so the width check at the end shows that the sprite came
        // from this file.
        WriteImage("Hair/Back_Short_2.png", 8, 4);
        var level = LoadLevel<SceneLevel3Manager>(3);
        HairHandler hair = level._canvasController._hairHandler;
        var back = Make<ResPreloadKit>("Back", hair.transform, Vector3.zero);
        back.gameObject.AddComponent<SpriteRenderer>();
        // The test expects the three placeholders to be filled in order with Back, Short and 2,
        // giving Hair/Back_Short_2.png.
        back._asset = new ResManager.Asset("Hair/{0}_{1}_{2}.png");
        // The test expects the Back item to be moved to the position of its child named after the
        // length, here y = -1.
        Make<Transform>("Short", back.transform, new Vector3(0, -1, 0));
        hair._arrayHairDesignPreloadItem = new[] { back };

        EngineRunner.RunSeconds(1f);
        Assert.Equal("Hair/Back_Short_2.png", back._asset.url);
        Assert.Equal(-1f, back.transform.localPosition.y, 3);
        Assert.Equal(8, back.GetComponent<SpriteRenderer>().sprite.texture.width);
        AssertNoError();
    }

    [Fact]
    public void TheMaskIsPaintedOnUntilFinishedThenTheShowerRinsesItOff()
    {
        LoadLevel<SceneLevel3Manager>(3);
        int done = 0;
        // The 100 by 100 canvas is sampled at pixel (2, 98) to check the painted and the erased
        // state.
        var painter = Make<RenderTexturePainter>("Mask", null, Vector3.zero);
        painter.canvasWidth = painter.canvasHeight = 100;
        // The mask tool starts at x -1 and paints, and the shower starts at x 1 and erases; the
        // shower's touch is off so it can't be used until the mask is finished.
        var maskTool = Brush("MaskTool", -1f, painter, ScribbleTool.ScribbleType.Scribble);
        var shower = Brush("Shower", 1f, painter, ScribbleTool.ScribbleType.Erase);
        shower.GetComponent<Image>().raycastTarget = false;
        var mask = maskTool.gameObject.AddComponent<ToolMask>();
        mask._mask = painter;
        mask._toolShower = shower;
        mask._toolDoneParticle = Make<ParticleSystem>("Shiny", maskTool.transform, Vector3.zero);
        mask.OnToolDone = new CallbackType.UnityEventV();
        mask.OnToolDone.AddListener(() => done++);
        // Finishing the mask calls OnPaintFinish, which the asserts below show firing OnToolDone
        // and turning on the shower's touch. Finishing the rinse calls CleanMask.
        maskTool.OnPainterFinishCallback.AddListener(p => mask.OnPaintFinish());
        maskTool.OnToolStart.AddListener(() => mask.OnUseToolMask(true));
        maskTool.OnToolEnd.AddListener(() => mask.OnUseToolMask(false));
        shower.OnPainterFinishCallback.AddListener(p => mask.CleanMask());
        shower.OnToolStart.AddListener(() => mask.OnUseToolShower(true));
        shower.OnToolEnd.AddListener(() => mask.OnUseToolShower(false));
        EngineRunner.RunFrames(1);

        // A single point covers only the check point at -0.3, and the checker wants both, so
        // nothing is done yet.
        Carry(maskTool, 0, new Vector3(-0.3f, 0, 0));
        Assert.Equal(0, done);
        Assert.False(shower.GetComponent<Image>().raycastTarget);
        // Passing from -0.3 to 0.3 covers both check points: done becomes 1, the sampled pixel is
        // opaque and the shower can be touched.
        Carry(maskTool, 0, new Vector3(-0.3f, 0, 0), new Vector3(0.3f, 0, 0));
        Assert.Equal(1, done);
        Assert.Equal(1f, CanvasPixel(painter, 2, 98).a);
        Assert.True(shower.GetComponent<Image>().raycastTarget);

        // The rinse erases the pixel to alpha 0 and gives touch back to the mask tool, so a second
        // full paint counts a second done.
        Carry(shower, 0, new Vector3(-0.3f, 0, 0), new Vector3(0.3f, 0, 0));
        Assert.Equal(0f, CanvasPixel(painter, 2, 98).a);
        Assert.True(maskTool.GetComponent<Image>().raycastTarget);
        Carry(maskTool, 0, new Vector3(-0.3f, 0, 0), new Vector3(0.3f, 0, 0));
        Assert.Equal(2, done);
        AssertNoError();
    }

    /// <summary>A drag-mode scribble tool on the painter, whose checker wants both check points of the painter's area covered.</summary>
    static ScribbleTool Brush(string name, float x, RenderTexturePainter painter, ScribbleTool.ScribbleType type)
    {
        // Tools start below the face at y -3, at the given x.
        var go = Make<UGUIDrag>(name, null, new Vector3(x, -3, 0)).gameObject;
        go.AddComponent<Image>();
        var tool = go.AddComponent<ScribbleTool>();
        tool._scribbleMode = ScribbleTool.ScribbleMode.DragTool;
        tool._scribbleType = type;
        tool._arrayPainter = new[] { painter };
        // The check points at -0.3 and 0.3 match the points the mask test carries the tools
        // through.
        Checker(tool, painter.transform, Vector3.zero, 0.9f, new Vector2(-0.3f, 0), new Vector2(0.3f, 0));
        return tool;
    }

    [Fact]
    public void EachPimpleTouchedShrinksAwayAndTheForcepsPickOneDirtPieceAtATime()
    {
        LoadLevel<SceneLevel3Manager>(3);
        int pimplesDone = 0, messyDone = 0;
        var face = new GameObject("Face");
        // The face stays inactive while the fields are set, so the handlers' Awake only runs on
        // activation, after the parents and events are assigned.
        face.SetActive(false);
        var pimples = Make<ToolPimples>("Pimples", face.transform, Vector3.zero);
        pimples._pimpleParent = Targets("PimpleParent", face.transform, 0f);
        pimples._conditionType = CollisionTriggerHandler.ConditionType.IMMEDIATELY;
        pimples.OnPimplesDoneCallback.AddListener(() => pimplesDone++);
        var forceps = Make<ToolForceps>("Forceps", face.transform, Vector3.zero);
        forceps._messyParent = Targets("MessyParent", face.transform, 1f);
        forceps._conditionType = CollisionTriggerHandler.ConditionType.IMMEDIATELY;
        forceps._stateOpen = Make<Image>("Open", forceps.transform, Vector3.zero);
        forceps._stateClose = Make<Image>("Close", forceps.transform, Vector3.zero);
        forceps.OnMessyDoneCallback.AddListener(() => messyDone++);
        face.SetActive(true);
        var pimpleTool = Tool("PimpleTool", pimples, pimples._pimpleParent);
        var forcepsTool = Tool("ForcepsTool", forceps, forceps._messyParent);
        EngineRunner.RunFrames(1);

        // One carry over both pimples hides the second one within 0.1 seconds and fires the pimple
        // done event once.
        Carry(pimpleTool, 0, pimples._pimpleParent.GetChild(0).position, pimples._pimpleParent.GetChild(1).position);
        EngineRunner.RunSeconds(0.1f);
        Assert.False(pimples._pimpleParent.GetChild(1).gameObject.activeSelf);
        Assert.Equal(1, pimplesDone);

        // A carry through both dirt pieces picks only one, so the done event hasn't fired after a
        // second; a second carry onto piece 1 finishes the job within 2.5 seconds and hides that
        // piece.
        Carry(forcepsTool, 0, forceps._messyParent.GetChild(0).position, forceps._messyParent.GetChild(1).position);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(0, messyDone);
        Carry(forcepsTool, 0, forceps._messyParent.GetChild(1).position);
        EngineRunner.RunSeconds(2.5f);
        Assert.Equal(1, messyDone);
        Assert.False(forceps._messyParent.GetChild(1).gameObject.activeSelf);
        AssertNoError();
    }

    [Fact]
    public void RinsingTheWhiteFaceFoamAwayClearsTheBlackFaceAndTheToolIsDone()
    {
        LoadLevel<SceneLevel3Manager>(3);
        int done = 0;
        var whiteFace = Make<ToolWhiteFace>("WhiteFace", null, Vector3.zero);
        whiteFace.OnToolDone = new CallbackType.UnityEventV();
        whiteFace.OnToolDone.AddListener(() => done++);
        whiteFace._toolDoneParticle = Make<ParticleSystem>("Shiny", whiteFace.transform, Vector3.zero);
        whiteFace._blackFace = Make<RenderTexturePainter>("BlackFace", whiteFace.transform, Vector3.zero);
        whiteFace._blackFace.canvasWidth = whiteFace._blackFace.canvasHeight = 100;
        whiteFace._blackFace.isShowSource = true;
        var foam = Make<UGUIDrag>("Foam", null, new Vector3(-1, -3, 0)).gameObject.AddComponent<BubbleTool>();
        // Check points at -0.5 and 0.5 on a 40 by 40 grid: the pass below leaves one bubble for
        // each, and the count of 2 is asserted.
        foam._checkData = new ScribbleCheckData { gridSize = new Vector2(40, 40) };
        foam._checkData.checkPoints.AddRange(new[] { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) });
        foam._bubbleContainer = Make<Transform>("Bubbles", whiteFace.transform, Vector3.zero);
        foam._bubblePrefab = Resources.Load<Transform>("Level3/Bubble");
        var sponge = Make<UGUIDrag>("Sponge", null, new Vector3(1, -3, 0)).gameObject.AddComponent<BubbleCleanTool>();
        // The sponge's own transform is the drag's trigger point.
        sponge.GetComponent<UGUIDrag>().triggerPos = sponge.transform;
        sponge._bubbleTools = new[] { foam };
        sponge._painterCanvas = new[] { whiteFace._blackFace };
        // The clean end goes to the white face, which the asserts show firing OnToolDone once and
        // leaving the black face's sampled pixel clear.
        sponge.OnCleanDone.AddListener(whiteFace.OnCleanDoneCallback);
        EngineRunner.RunFrames(1);

        Carry(foam, 0, new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0));
        Assert.Equal(2, foam.DicBubbleCount);
        Carry(sponge, 0, new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0));
        Assert.Equal(0, foam.DicBubbleCount);
        Assert.Equal(1, done);
        Assert.Equal(0f, CanvasPixel(whiteFace._blackFace, 2, 98).a);
        AssertNoError();
    }

    [Fact]
    public void MissionsUnlockTheNextToolPageTheBenchAtFourAndLeadToTheMap()
    {
        var level = LoadLevel<SceneLevel3Manager>(3);
        Level3CanvasController canvas = level._canvasController;
        // Five missions over five bench tools; after 3 seconds only the first tool has a full tint
        // and the rest are at 0.5.
        canvas._missionController._totalMissionCount = 5;
        GameObject[] tools = BenchTools(canvas._benchTool, 5);
        canvas._arrayMissionObj = tools;
        canvas._btnNext.gameObject.SetActive(false);
        canvas.OnAllDone.AddListener(level.GoNextScene);
        EngineRunner.RunSeconds(3f);
        Assert.Equal(1f, Tint(tools[0]));
        Assert.Equal(0.5f, Tint(tools[1]));

        // Each mission done lights the next tool while the one after it stays dim. The fourth
        // done, at i = 3, pages the bench to -450, and the next button shows only after the fifth.
        for (int i = 0; i < 5; i++)
        {
            canvas._missionController.MissionDone(tools[i]);
            canvas.ShowToolBenchAndCheckDone();
            EngineRunner.RunSeconds(1f);
            if (i < 4) Assert.Equal(1f, Tint(tools[i + 1]));
            if (i < 3) Assert.Equal(0.5f, Tint(tools[i + 2]));
            if (i == 3) Assert.Equal(-450f, canvas._benchTool.anchoredPosition.x, 3);
            Assert.Equal(i == 4, canvas._btnNext.gameObject.activeSelf);
        }

        // OnAllDone is wired to GoNextScene, and six seconds cover the scene change before the
        // level pass for 3 and 4 is checked.
        canvas.OnClickNext();
        EngineRunner.RunSeconds(6f);
        AssertLevelPassedToMap(3, 4);
    }

    [Fact]
    public void ASavedStyleShowsTheStyleHairInsteadOfThePartHair()
    {
        // Style 3 is saved and its renderer starts off, so seeing it enabled with the 8 pixel
        // sprite shows that the style hair loaded. The part item keeps its unfilled url and stays
        // hidden.
        GameManager.Instance.HairStyleIndex = 3;
        GameManager.Instance.SaveHairData();
        NewInstance<GameManager>();
        WriteImage("Hair/Style_3.png", 8, 4);
        var level = LoadLevel<SceneLevel3Manager>(3);
        HairHandler hair = level._canvasController._hairHandler;
        hair._hairStylePreloadItem._asset = new ResManager.Asset("Hair/Style_{0}.png");
        SpriteRenderer style = hair._hairStylePreloadItem.GetComponent<SpriteRenderer>();
        style.enabled = false;
        var back = Make<ResPreloadKit>("Back", hair.transform, Vector3.zero);
        back._asset = new ResManager.Asset("Hair/{0}_{1}_{2}.png");
        hair._arrayHairDesignPreloadItem = new[] { back };
        back.gameObject.AddComponent<SpriteRenderer>();

        EngineRunner.RunSeconds(1f);
        Assert.True(style.enabled);
        Assert.Equal(8, style.sprite.texture.width);
        Assert.False(back.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal("Hair/{0}_{1}_{2}.png", back._asset.url);
    }

    [Fact]
    public void TheBenchPagesOnlyTowardsTheOtherPageAndBlocksTouchWhileItMoves()
    {
        Level3CanvasController canvas = LoadLevel<SceneLevel3Manager>(3)._canvasController;
        // The block view starts off, so the test can see it turn on while the bench moves.
        canvas._blockView.SetActive(false);
        EngineRunner.RunSeconds(3f);
        // On the first page, left does nothing: no block and the right button still shows.
        canvas.OnClickBenchLeft();
        Assert.False(canvas._blockView.activeSelf);
        Assert.True(canvas._btnBenchRight.activeSelf);

        // Right blocks touch for the 0.6 second move to -450, then unblocks and hides the right
        // button; a second right does nothing.
        canvas.OnClickBenchRight();
        Assert.True(canvas._blockView.activeSelf);
        EngineRunner.RunSeconds(0.6f);
        Assert.Equal(-450f, canvas._benchTool.anchoredPosition.x, 3);
        Assert.False(canvas._blockView.activeSelf);
        Assert.False(canvas._btnBenchRight.activeSelf);
        canvas.OnClickBenchRight();
        Assert.False(canvas._blockView.activeSelf);

        // Left pages back to 0, showing right and hiding left.
        canvas.OnClickBenchLeft();
        EngineRunner.RunSeconds(0.6f);
        Assert.Equal(0f, canvas._benchTool.anchoredPosition.x, 3);
        Assert.True(canvas._btnBenchRight.activeSelf);
        Assert.False(canvas._btnBenchLeft.activeSelf);
    }

    /// <summary>Two targets with colliders side by side, at the height y, under a new parent.</summary>
    static Transform Targets(string name, Transform face, float y)
    {
        var parent = Make<Transform>(name, face, new Vector3(0, y, 0));
        // Two 0.4 square colliders sit at x -0.5 and 0.5, so a carry between them passes over each
        // in turn.
        for (int i = 0; i < 2; i++) Make<BoxCollider2D>(name + i, parent, new Vector3(i - 0.5f, y, 0)).size = new Vector2(0.4f, 0.4f);
        return parent;
    }

    /// <summary>A bench tool that turns on the targets' colliders while dragged and hands each hover to the handler.</summary>
    static CollisionTriggerTool Tool(string name, CollisionTriggerHandler handler, Transform targets)
    {
        // The tool starts below at y -3. Its colliders come from the targets, and each hover hands
        // the tool to the handler.
        var tool = Make<UGUIDrag>(name, null, new Vector3(0, -3, 0)).gameObject.AddComponent<CollisionTriggerTool>();
        tool._arrayCollidersContainer = new[] { targets };
        tool._isAutoInitColliders = true;
        tool.OnHoverCollisions.AddListener(() => handler.OnAreaTrigger(tool));
        return tool;
    }
}
