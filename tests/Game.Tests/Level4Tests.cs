using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level4Tests : GameTest
{
    SceneLevel4Manager _scene;

    /// <summary>Level 4 as the map opens it; the test sets up its content before the scene starts.</summary>
    Level4CanvasController LoadLevel4()
    {
        _scene = LoadLevel<SceneLevel4Manager>(4);
        HalfModelHandler model = _scene._canvasController._halfModelHandler;
        foreach (GameObject cover in new[] { model._coverEyebrow, model._coverEyeMakeup, model._coverBlusher, model._coverLip })
        {
            Transform mask = Make<RectTransform>("Mask", cover.transform, Vector3.zero);
            Make<RectTransform>("Area", mask, Vector3.zero);
            Make<RectTransform>("Frame", mask, Vector3.zero);
            Make<RectTransform>("Close", cover.transform, Vector3.zero);
        }
        return _scene._canvasController;
    }

    /// <summary>Bench tools as the scene holds them: each with a tool image, which a lock dims.</summary>
    static GameObject[] BenchTools(Transform parent, int count)
    {
        var tools = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            tools[i] = Make<RectTransform>("Tool" + i, parent, Vector3.zero).gameObject;
            Make<Image>("Image", tools[i].transform, Vector3.zero).sprite = Resources.Load<Sprite>("ToolImage");
        }
        return tools;
    }

    static bool IsLocked(GameObject tool)
    {
        return tool.transform.GetChild(0).GetComponent<Image>().color.r < 1f;
    }

    /// <summary>A sticker tool's content: the prefab with its picture and collider, and the mask area.</summary>
    static void SetUpStickers(ToolDecorations tool)
    {
        tool._itemPrefab = Make<BoxCollider2D>("Sticker", null, new Vector3(0f, -20f, 0f)).gameObject;
        tool._itemPrefab.AddComponent<SpriteRenderer>();
        tool._itemParent = Make<Transform>("Stickers", null, Vector3.zero);
        BoxCollider2D area = Make<BoxCollider2D>("MaskArea", null, new Vector3(2f, 2f, 0f));
        area.size = new Vector2(2f, 2f);
        tool._maskCollisionArea = area.gameObject;
    }

    [Fact]
    public void EyeBenchToolsUnlockInOrderAndCloseChecksThePaintAndEndsTheStep()
    {
        Level4CanvasController canvas = LoadLevel4();
        EyeMakeupController eye = canvas._eyeMakeupController;
        GameObject[] tools = BenchTools(eye.transform, 4);
        eye._arrayToolObj = tools;
        EngineRunner.RunSeconds(4f);
        Assert.False(IsLocked(tools[0]));
        Assert.True(IsLocked(tools[1]) && IsLocked(tools[3]));

        int tips = 0, actionsDone = 0, done = 0, notPainted = 0;
        eye.OnFirstTip.AddListener(() => tips++);
        eye.OnToolActionDone.AddListener(() => actionsDone++);
        eye.OnDone.AddListener(() => done++);
        eye._toolColor.OnPaintNotComplete.AddListener(() => notPainted++);
        canvas.ShowEyeMakeupBench();
        EngineRunner.RunSeconds(2f);
        Assert.Equal(1, tips);
        Assert.Same(eye._toolColor.Tool, BaseTool._currentTool);

        for (int i = 0; i < 3; i++)
        {
            eye.ToolActionDone(tools[i]);
            Assert.False(IsLocked(tools[i + 1]));
        }
        Assert.Equal(0, actionsDone);
        eye.ToolActionDone(tools[3]);
        Assert.Equal(1, actionsDone);

        eye.OnClickClose();
        Assert.Null(BaseTool._currentTool);
        Assert.Equal(1, notPainted);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1, done);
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
        Assert.Equal(new Vector3(2f, 2f, 0f), sticker.position);
        Assert.Equal("3.png", sticker.GetComponent<SpriteRenderer>().sprite.texture.name);

        Drag(sticker.gameObject, Screen(new Vector3(2f, 2f, 0f)), Screen(new Vector3(2.5f, 2.4f, 0f)), Screen(new Vector3(4f, 2.4f, 0f)));
        Assert.Equal(2.5f, sticker.position.x, 3);
        Assert.Equal(2.4f, sticker.position.y, 3);

        eye.ShowColorBar();
        Drag(sticker.gameObject, Screen(new Vector3(2.5f, 2.4f, 0f)), Screen(new Vector3(2f, 2f, 0f)));
        Assert.Equal(2.5f, sticker.position.x, 3);

        eye._toolSticker.OnClickSidebarItem(0);
        EngineRunner.RunFrames(1);
        Assert.Equal(0, eye._toolSticker._itemParent.childCount);
        AssertNoError();
    }

    [Fact]
    public void EachDoneStepUnlocksTheNextAndTheLastPlaysTheVoiceShowsNextAndGoesToTheMap()
    {
        Level4CanvasController canvas = LoadLevel4();
        GameObject[] steps = BenchTools(canvas._benchController._toolParent, 4);
        canvas._arrayMissionObj = steps;
        canvas._missionController._totalMissionCount = 4;
        // The scene's wiring: each step's done event marks its mission and reopens the bench.
        canvas._eyeMakeupController.OnDone.AddListener(() => { canvas._missionController.MissionDone(steps[1]); canvas.ShowToolBenchAndCheckDone(); });
        canvas._blusherController.OnDone.AddListener(() => { canvas._missionController.MissionDone(steps[2]); canvas.ShowToolBenchAndCheckDone(); });
        canvas._LipController.OnDone.AddListener(() => { canvas._missionController.MissionDone(steps[3]); canvas.ShowToolBenchAndCheckDone(); });
        canvas.OnAllDone.AddListener(_scene.GoNextScene);
        EngineRunner.RunSeconds(4f);
        Assert.False(IsLocked(steps[0]));
        Assert.True(IsLocked(steps[1]));

        canvas.ShowEyebrowSidebar();
        EngineRunner.RunSeconds(1f);
        canvas._missionController.MissionDone(steps[0]);
        canvas.CloseBarShowBenchCheckDone();
        EngineRunner.RunSeconds(1f);
        Assert.False(IsLocked(steps[1]));
        Assert.True(IsLocked(steps[2]));

        canvas._eyeMakeupController.OnClickClose();
        EngineRunner.RunSeconds(1f);
        Assert.False(IsLocked(steps[2]));
        canvas._blusherController.OnClickClose();
        EngineRunner.RunSeconds(1f);
        Assert.False(IsLocked(steps[3]));
        Assert.DoesNotContain("[sound] _doneVO", Lines);
        canvas._LipController.OnClickClose();
        EngineRunner.RunSeconds(1f);
        Assert.Single(Lines, "[sound] _doneVO");
        Assert.True(canvas._btnNext.gameObject.activeSelf);

        canvas.OnClickNext();
        EngineRunner.RunSeconds(5f);
        Assert.Equal(4, GameManager.Instance.PassLevelIndex);
        Assert.Equal(5, GameManager.Instance.CurrentLevelIndex);
        Assert.Contains("[scene] SceneMap loaded", Lines);
        AssertNoError();
    }
}
