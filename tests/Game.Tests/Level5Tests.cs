/*
 * Runs level 5's nail care steps through the live scene, and xUnit builds a fresh instance, and so
 * a fresh level, for every test. The constructor builds the hand and its five nails and fills the
 * six mission slots in bench order. Tool makes a draggable, lockable image whose
 * CollisionTriggerTool passes hover over its target colliders to the handler. Mission places a
 * locked slot. Each test carries tools onto targets, strokes painters or calls step controllers.
 * It then checks the objects and the done-mission count read through Missions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Level 5 as the map loads it, behind the bought lock. The hand with its five nails and the bench tools
/// are scene content that is not written: they are set up here as the scene holds them, with the tools'
/// events wired as the scene wires them (each step's done event marks its mission and shows the bench).
/// </summary>
public class Level5Tests : GameTest
{
    readonly Level5CanvasController _canvas;
    readonly Transform _hand;
    /// <summary>
    /// Nail1 to Nail5, from left to right at x -2 to 2 and y 2.
    /// </summary>
    readonly Transform[] _nails = new Transform[5];
    /// <summary>
    /// Slot order: wax, file, oil, nail type, nail design, hand. Mission fills slots 0 and 3 to 5;
    /// slots 1 and 2 take the file and oil tools' own objects.
    /// </summary>
    readonly GameObject[] _missions = new GameObject[6];
    readonly ToolWax _wax;
    readonly ToolCream _cream;
    readonly ToolPaper _paper;
    readonly ToolNailfile _file;
    readonly ToolOil _oil;

    public Level5Tests()
    {
        SceneLevel5Manager scene = LoadLevel<SceneLevel5Manager>(5);
        _canvas = scene._canvasController;
        // Matches the six slots in _missions.
        _canvas._missionController._totalMissionCount = 6;
        // A screen-space canvas: 100 of its units to a world unit, as the camera shows the screen.
        _canvas.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        // Hidden at start, so the last test can see that only the sixth mission shows the button.
        _canvas._btnNext.gameObject.SetActive(false);
        _hand = Make<Transform>("Hand", null, Vector3.zero);
        for (int i = 0; i < 5; i++)
        {
            _nails[i] = Nail(i);
        }
        _canvas._arrayNail = _nails;
        Transform bench = Ui("Bench", _canvas.transform, new Vector3(0, -4, 0)).transform;

        // The wax slot holds its background, the cream tool and the paper tool.
        _wax = Mission<ToolWax>(0, "ToolWax", bench);
        Ui("Background", _wax.transform, _wax.transform.position);
        // The cream starts at (-3, -4) and must stay 0.3 seconds over CreamArea, which sits at (0,
        // 0.5) on the hand.
        _cream = Tool<ToolCream>("ToolCream", _wax.transform, new Vector3(-3, -4, 0), Area("CreamArea"));
        _cream._conditionType = CollisionTriggerHandler.ConditionType.IN_AREA_TIME;
        _cream._inAreaTargetTime = 0.3f;
        _cream._targetCream = Make<SpriteRenderer>("Cream", _hand, Vector3.zero);
        // The cream picture starts fully transparent; after three holds its alpha is 1.
        _cream._targetCream.color = new Color(1, 1, 1, 0);
        _paper = Tool<ToolPaper>("ToolPaper", _wax.transform, new Vector3(-2.5f, -4, 0), Area("WaxArea"));
        _paper._conditionType = CollisionTriggerHandler.ConditionType.IMMEDIATELY;
        _paper._targetPaper = Ui("Paper", _canvas.transform, Vector3.zero).rectTransform;
        // Three step images sit under the paper, with only the first enabled. The whole paper is
        // hidden until it is dropped.
        for (int i = 1; i <= 3; i++)
        {
            Ui("Step " + i, _paper._targetPaper, Vector3.zero).enabled = i == 1;
        }
        _paper._targetPaper.gameObject.SetActive(false);
        _paper._toolWax = _wax;
        _paper._cream = _cream._targetCream.gameObject;
        _wax._toolCream = _cream;
        _wax._toolPaper = _paper;
        // The cream's done goes to the wax rather than to a mission. Only the paper's done marks
        // mission 0.
        _cream.OnActionDone.AddListener(_wax.OnCreamDone);
        Done(_paper.OnActionDone, 0);

        // The file targets the Broken colliders of nails 0 and 2 and acts as soon as it touches
        // them.
        _file = Tool<ToolNailfile>("ToolNailfile", bench, new Vector3(-1, -4, 0), Part(0, "Broken"), Part(2, "Broken"));
        _missions[1] = _file.gameObject;
        _file._conditionType = CollisionTriggerHandler.ConditionType.IMMEDIATELY;
        _file._arrayTarget = new[] { _nails[0].gameObject, _nails[2].gameObject };
        _file._targetView = Make<RectTransform>("FileView", null, Vector3.zero);
        _file._arrayTargetPos = new[] { Make<RectTransform>("Pos1", null, Vector3.zero), Make<RectTransform>("Pos2", null, Vector3.zero) };
        _file._nailPieceParticle = Make<Particle2DSystem>("NailPiece", _hand, Vector3.zero);
        Done(_file.OnActionDone, 1);

        // The oil targets the Oil colliders of nails 0 and 1 and must stay 0.2 seconds over each.
        _oil = Tool<ToolOil>("ToolOil", bench, new Vector3(0, -4, 0), Part(0, "Oil"), Part(1, "Oil"));
        _missions[2] = _oil.gameObject;
        _oil._conditionType = CollisionTriggerHandler.ConditionType.IN_AREA_TIME;
        _oil._inAreaTargetTime = 0.2f;
        _oil._arrayTarget = new[] { _nails[0].gameObject, _nails[1].gameObject };
        Done(_oil.OnActionDone, 2);

        Mission<Image>(3, "ToolNailType", bench);
        Mission<Image>(4, "ToolNailDesign", bench);
        Mission<Image>(5, "ToolHand", bench);
        _canvas._arrayMissionObj = _missions;

        // The finger entries of the nail art, each with its bouncing tip.
        RectTransform entry = Ui("NailDesignEntry", _canvas.transform, new Vector3(0, 3.5f, 0)).rectTransform;
        for (int i = 0; i < 5; i++)
        {
            Ui("Tip", Ui("Nail" + (i + 1), entry, entry.position).transform, entry.position);
        }
        // The type tool and the design tool share one entry.
        _canvas._toolNailType._nailDesignEntry = _canvas._toolNailDesign._nailDesignEntry = entry;
        Done(_canvas._toolNailType.OnDone, 3);
        Done(_canvas._toolNailDesign.OnDone, 4);
        Done(_canvas._toolHand.OnDone, 5);
        // Every test begins after three seconds of engine time.
        EngineRunner.RunSeconds(3f);
    }

    /// <summary>A nail: broken and oily sprites with their colliders, its sparkle, and the design it gets.</summary>
    Transform Nail(int i)
    {
        Transform nail = Make<Transform>("Nail" + (i + 1), _hand, new Vector3(i - 2f, 2f, 0));
        Make<BoxCollider2D>("Broken", nail, nail.position).gameObject.AddComponent<SpriteRenderer>();
        Make<BoxCollider2D>("Oil", nail, nail.position).gameObject.AddComponent<SpriteRenderer>();
        Make<ParticleSystem>("NailDone", nail, nail.position);
        Transform design = Make<SpriteMask>("Design", nail, nail.position).transform;
        foreach (string part in new[] { "Base", "Highlight", "TempColor", "Pattern" })
        {
            Make<SpriteRenderer>(part, design, nail.position);
        }
        RenderTexturePainter painter = Make<RenderTexturePainter>("Color", design, nail.position);
        // Every nail painter gets a 200 by 200 canvas, so (100, 100) is its centre.
        painter.canvasWidth = painter.canvasHeight = 200;
        Make<Transform>("Decoration", design, nail.position);
        Make<BoxCollider2D>("MaskArea", design, nail.position);
        return nail;
    }

    /// <summary>A piece of the canvas, at the canvas's own scale.</summary>
    static Image Ui(string name, Transform parent, Vector3 position)
    {
        Image image = Make<Image>(name, parent, position);
        image.transform.localScale = Vector3.one;
        return image;
    }

    Collider2D Part(int nail, string name)
    {
        // Looks up a direct child by name. For example, Part(0, "Broken") is Nail1's broken
        // collider.
        return _nails[nail].Find(name).GetComponent<Collider2D>();
    }

    Collider2D Area(string name)
    {
        // Both areas sit at (0, 0.5) under the hand, the point the first test carries the cream
        // and the paper to.
        BoxCollider2D area = Make<BoxCollider2D>(name, _hand, new Vector3(0, 0.5f, 0));
        area.gameObject.AddComponent<SpriteRenderer>();
        return area;
    }

    /// <summary>A bench slot that the mission order locks: an image with its lock.</summary>
    T Mission<T>(int index, string name, Transform bench) where T : Component
    {
        // Slot index i sits at x i - 2.5 from the bench, so slot 0 is at -2.5 and slot 5 at 2.5.
        Image image = Ui(name, bench, bench.position + new Vector3(index - 2.5f, 0, 0));
        image.gameObject.AddComponent<LockItemKit>();
        _missions[index] = image.gameObject;
        // For T = Image the slot's own Image is returned. A T the slot lacks is added to it.
        return image.GetComponent<T>() ?? image.gameObject.AddComponent<T>();
    }

    /// <summary>A bench tool dragged onto its target colliders, its hover wired to its own handler T.</summary>
    T Tool<T>(string name, Transform parent, Vector3 position, params Collider2D[] targets) where T : CollisionTriggerHandler
    {
        Image image = Ui(name, parent, position);
        image.gameObject.AddComponent<UGUIDrag>();
        image.gameObject.AddComponent<LockItemKit>();
        CollisionTriggerTool tool = image.gameObject.AddComponent<CollisionTriggerTool>();
        tool._colliders = targets;
        T handler = image.gameObject.AddComponent<T>();
        // Each hover over the target colliders calls the handler with this tool.
        tool.OnHoverCollisions.AddListener(() => handler.OnAreaTrigger(tool));
        return handler;
    }

    int Missions { get { return _canvas._missionController._currentMissionDone; } }

    void Done(UnityEvent done, int mission)
    {
        done.AddListener(() =>
        {
            _canvas._missionController.MissionDone(_missions[mission]);
            _canvas.ShowToolBenchAndCheckDone();
        });
    }

    [Fact]
    public void CreamHeldInThreeStepsThenWaxPaperDroppedAndPeeledOff()
    {
        Vector2 creamSlot = _cream.GetComponent<RectTransform>().anchoredPosition;
        for (int step = 1; step <= 3; step++)
        {
            Carry(_cream.GetComponent<BaseTool>(), 11, new Vector3(0, 0.5f, 0));
            EngineRunner.RunSeconds(0.5f);
        }
        Assert.Equal(1f, _cream._targetCream.color.a);
        // After the third hold, the paper stands in the cream's former slot.
        Assert.Equal(creamSlot, _paper.GetComponent<RectTransform>().anchoredPosition);

        Carry(_paper.GetComponent<BaseTool>(), 2, new Vector3(0, 0.5f, 0));
        EngineRunner.RunSeconds(3f);
        Assert.True(_paper._targetPaper.gameObject.activeSelf);
        Assert.False(_cream._targetCream.gameObject.activeSelf);

        _paper.OnClickPaper(_paper._targetPaper);
        // Clicking the paper turns off its raycast target at once. It is hidden two seconds later,
        // and mission 0 is then counted.
        Assert.False(_paper._targetPaper.GetComponent<Image>().raycastTarget);
        EngineRunner.RunSeconds(2f);
        Assert.False(_paper._targetPaper.gameObject.activeSelf);
        Assert.Equal(1, Missions);
        AssertNoError();
    }

    [Fact]
    public void EachBrokenNailFiledThenEachNailOiledUntilTheLastEndsTheStep()
    {
        int filedOne = 0, oiledOne = 0;
        _file.OnActionDoneOne.AddListener(() => filedOne++);
        _oil.OnActionDoneOne.AddListener(() => oiledOne++);
        Carry(_file.GetComponent<BaseTool>(), 2, _nails[0].position);
        EngineRunner.RunSeconds(4f);
        // Filing nail 0 hides its broken sprite and shows its design base.
        Assert.False(_nails[0].Find("Broken").GetComponent<SpriteRenderer>().enabled);
        Assert.True(_nails[0].Find("Design/Base").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(1, filedOne);
        // Nail 2 is the file's last target, so filing it makes one done mission.
        Carry(_file.GetComponent<BaseTool>(), 2, _nails[2].position);
        EngineRunner.RunSeconds(4f);
        Assert.Equal(1, Missions);

        Carry(_oil.GetComponent<BaseTool>(), 59, _nails[0].position);
        EngineRunner.RunSeconds(1f);
        Assert.False(_nails[0].Find("Oil").gameObject.activeSelf);
        Assert.Equal(1, oiledOne);
        // Nail 1 is the oil's last target; with the file done before it, two missions are done.
        Carry(_oil.GetComponent<BaseTool>(), 59, _nails[1].position);
        EngineRunner.RunSeconds(1f);
        Assert.False(_nails[1].Find("Oil").gameObject.activeSelf);
        Assert.Equal(2, Missions);
        AssertNoError();
    }

    [Fact]
    public void AShapePickedChangesTheNailsMasksAndClosingTheBarEndsTheStep()
    {
        ToolNailType type = _canvas._toolNailType;
        Transform[] designs = _nails.Select(n => n.Find("Design")).ToArray();
        Material[] shapes = { new Material(null), new Material(null) };
        (type._nail1, type._nail2, type._nail3, type._nail4, type._nail5) = (designs[0], designs[1], designs[2], designs[3], designs[4]);
        // All four arrays share the two materials. _arrayNail5Material is left unset, and the test
        // expects nail five's mask material to stay null.
        type._arrayNail1Material = type._arrayNail2Material = type._arrayNail3Material = type._arrayNail4Material = shapes;
        type._arrayMaskTexture = new Texture[] { new Texture2D(8, 8), new Texture2D(8, 8) };
        // Nail two painted all over: its paint goes with the old shape.
        RenderTexturePainter painter = designs[1].Find("Color").GetComponent<RenderTexturePainter>();
        // Nail two's painter is set up and then shown fully painted.
        painter.Init();
        painter.ShowScribbleComplete();

        // Type 2 gives nails one to four shapes[1] on both mask and pattern, and clears nail two's
        // paint: the centre pixel's alpha goes to 0.
        type.OnClickType(2);
        Assert.Equal(0f, CanvasPixel(painter, 100, 100).a);
        for (int i = 0; i < 4; i++)
        {
            Assert.Same(shapes[1], designs[i].GetComponent<SpriteMask>().maskMaterials[0]);
            Assert.Same(shapes[1], designs[i].Find("Pattern").GetComponent<SpriteRenderer>().material);
        }
        Assert.Null(designs[4].GetComponent<SpriteMask>().maskMaterials[0]);
        Assert.Contains("[sound] " + GameResPath.SFX_SHINY, Lines);

        // Hiding the bench bar ends the step after a second.
        type.SetShowBenchBar(false);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1, Missions);
        AssertNoError();
    }

    /// <summary>A finger stroke across the painter at its local height y.</summary>
    static void Stroke(RenderTexturePainter painter, float y)
    {
        // Pressed on the left, moved to the right, released there.
        for (int i = 0; i < 3; i++)
        {
            // Frame 0 presses at local x -0.3, frame 1 moves to +0.3 with the button held, and
            // frame 2 releases there. The tests read row 160 after a stroke at y 0.6 and row 40
            // after one at -0.6.
            EngineRunner.SetMouse(Screen(painter.transform.TransformPoint(new Vector3(i == 0 ? -0.3f : 0.3f, y, 0))), i < 2);
            EngineRunner.RunFrames(1);
        }
    }

    [Fact]
    public void AFingerPickedZoomsInTakesColourAndPatternAndApplyAllCopiesItToEveryNail()
    {
        ToolNailDesign design = _canvas._toolNailDesign;
        design._arrayNail = _nails;
        design._hand = _hand;
        Make<RectTransform>("Area", design._coverNail.transform, Vector3.zero);
        Make<RectTransform>("Frame", design._coverNail.transform, Vector3.zero);
        design._toolColor = Ui("ToolNailColor", _canvas.transform, new Vector3(3, -4, 0)).gameObject.AddComponent<ToolNailColor>();
        design._toolColor.gameObject.AddComponent<ScribbleTool>()._arrayPainter = new RenderTexturePainter[1];
        WriteImage("Pattern/2.png", 4, 4);
        WriteImage("Sticker/1.png", 4, 4);
        design._toolPattern._formatImage = "Pattern/{0}.png";
        design._toolDecorations._formatImage = "Sticker/{0}.png";
        RenderTexturePainter painter = _nails[1].Find("Design/Color").GetComponent<RenderTexturePainter>();

        design.OnSelectFinger(2);
        EngineRunner.RunSeconds(2f);
        // Selecting finger 2 scales the hand to 5.3 and shows _finger1.
        Assert.Equal(new Vector3(5.3f, 5.3f, 1f), _hand.localScale);
        Assert.True(design._finger1.enabled);

        design._toolColor.OnChangeColor(1);
        Stroke(painter, 0.6f);
        Assert.Equal(1f, CanvasPixel(painter, 100, 160).a);
        // Colour 0 clears the painted pixel back to alpha 0.
        design._toolColor.OnChangeColor(0);
        Assert.Equal(0f, CanvasPixel(painter, 100, 160).a);
        design._toolColor.OnChangeColor(2);
        Stroke(painter, -0.6f);
        // Colour 2 paints _arrayColor[0].
        Assert.Equal(design._toolColor._arrayColor[0], CanvasPixel(painter, 100, 40));

        design.ShowPatternSidebar();
        design._toolPattern.OnClickSidebarItem(2);
        EngineRunner.RunSeconds(0.5f);
        Sprite pattern = _nails[1].Find("Design/Pattern").GetComponent<SpriteRenderer>().sprite;
        Assert.NotNull(pattern);
        design.ShowDecorationSidebar();
        design._toolDecorations.OnClickSidebarItem(1);
        EngineRunner.RunSeconds(0.5f);

        // Apply all copies nail two's pattern, decoration and colour onto the other four nails.
        // Missions then counts one.
        design.OnClickApplyAll();
        EngineRunner.RunSeconds(2f);
        foreach (int i in new[] { 0, 2, 3, 4 })
        {
            Assert.Same(pattern, _nails[i].Find("Design/Pattern").GetComponent<SpriteRenderer>().sprite);
            Assert.Equal(1, _nails[i].Find("Design/Decoration").childCount);
            Texture2D copied = _nails[i].Find("Design/TempColor").GetComponent<SpriteRenderer>().sprite.texture;
            // GetPixels is row-major from the bottom row, so index 40 * width + 100 is pixel (100,
            // 40), on the row the lower stroke painted.
            Assert.Equal(design._toolColor._arrayColor[0], copied.GetPixels()[40 * copied.width + 100]);
        }
        Assert.Equal(1, Missions);

        // Finger 5 shows _finger2. Closing returns the hand to scale 1 and shows _smallHand.
        design.OnSelectFinger(5);
        EngineRunner.RunSeconds(2f);
        Assert.True(design._finger2.enabled);
        design.OnClickClose();
        EngineRunner.RunSeconds(2f);
        Assert.Equal(Vector3.one, _hand.localScale);
        Assert.True(design._smallHand.enabled);
        AssertNoError();
    }

    [Fact]
    public void ARingPickedShowsOnItsFingerZeroHidesThemAllAndStickersArePlacedOnTheHand()
    {
        ToolHand hand = _canvas._toolHand;
        hand._hand = _hand;
        Make<RectTransform>("Area", hand._coverHand.transform, Vector3.zero);
        Make<RectTransform>("Frame", hand._coverHand.transform, Vector3.zero);
        ToolRing ring = Make<ToolRing>("ToolRing", null, Vector3.zero);
        SpriteRenderer[] rings = _nails.Select(n => Make<SpriteRenderer>("Ring", n, n.position)).ToArray();
        (ring._fingerRing1, ring._fingerRing2, ring._fingerRing3, ring._fingerRing4, ring._fingerRing5) = (rings[0], rings[1], rings[2], rings[3], rings[4]);
        ring._particleChange = new GameObject("RingChange");
        WriteImage("Ring/3.png", 4, 4);
        // Unlike the other tools' formats, the ring's format is a full path under DataPath's
        // StreamingAssets.
        ring._formatImage = System.IO.Path.Combine(DataPath, "StreamingAssets", "Ring/{0}.png");
        int changed = 0;
        ring.OnTriggerChangeDone.AddListener(i => changed = i);

        hand.ShowRingSidebar();
        ring.OnClickSidebarItem(3);
        EngineRunner.RunSeconds(0.5f);
        // Ring 3 shows on the second finger's ring, and OnTriggerChangeDone reports 3.
        Assert.NotNull(rings[1].sprite);
        Assert.Equal(3, changed);
        ring.OnClickSidebarItem(0);
        // Item 0 disables all five rings.
        Assert.All(rings, r => Assert.False(r.enabled));

        ToolDecorations stickers = hand._toolDecorations;
        stickers._itemParent = Make<Transform>("Stickers", _hand, Vector3.zero);
        BoxCollider2D area = Make<BoxCollider2D>("HandArea", _hand, Vector3.zero);
        area.size = new Vector2(4, 4);
        stickers._maskCollisionArea = area.gameObject;
        WriteImage("Sticker/1.png", 4, 4);
        stickers._formatImage = "Sticker/{0}.png";
        hand.ShowDecorationSidebar();
        EngineRunner.RunSeconds(1.5f);
        // Opening the decoration bar zooms the hand to 1.31.
        Assert.Equal(new Vector3(1.31f, 1.31f, 1f), _hand.localScale);
        stickers.OnClickSidebarItem(1);
        EngineRunner.RunSeconds(0.5f);
        Transform sticker = stickers._itemParent.GetChild(0);
        // The sticker is placed at the hand area's position, the hand's origin.
        Assert.Equal(area.transform.position, sticker.position);
        Assert.NotNull(sticker.GetComponent<SpriteRenderer>().sprite);

        hand.SetShowSidebar(false);
        EngineRunner.RunSeconds(1f);
        // Hiding the sidebar restores the hand's scale and ends the step.
        Assert.Equal(Vector3.one, _hand.localScale);
        Assert.Equal(1, Missions);
        AssertNoError();
    }

    [Fact]
    public void MissionsUnlockTheNextToolPageTheBenchAtThreeAndNextRecordsTheLevelAndLoadsTheMap()
    {
        // At start the cream, inside slot 0, takes clicks, while slots 1 to 5 do not.
        Assert.True(_cream.GetComponent<Image>().raycastTarget);
        Assert.Equal(Color.white, _wax.transform.Find("Background").GetComponent<Image>().color);
        Assert.All(_missions.Skip(1), m => Assert.False(m.GetComponent<Image>().raycastTarget));
        UnityEvent[] steps = { _paper.OnActionDone, _file.OnActionDone, _oil.OnActionDone,
            _canvas._toolNailType.OnDone, _canvas._toolNailDesign.OnDone, _canvas._toolHand.OnDone };
        for (int i = 0; i < steps.Length; i++)
        {
            // Each done event unlocks the next slot. The bench moves to x -450 from the third
            // mission on. The Next button shows only after the sixth.
            steps[i].Invoke();
            EngineRunner.RunSeconds(1f);
            if (i < steps.Length - 1)
            {
                Assert.True(_missions[i + 1].GetComponent<Image>().raycastTarget);
            }
            Assert.Equal(i < 2 ? 0f : -450f, _canvas._benchTool.anchoredPosition.x);
            Assert.Equal(i == steps.Length - 1, _canvas._btnNext.gameObject.activeSelf);
        }

        // The test calls GoNextScene on the scene manager directly.
        _canvas.GetComponentInParent<SceneLevel5Manager>().GoNextScene();
        EngineRunner.RunSeconds(5f);
        AssertLevelPassedToMap(5, 6);
    }
}
