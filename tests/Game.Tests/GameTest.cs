using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static state shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, a fresh save folder and a new GameManager, and reads what
/// the stand-ins print.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter _output = new StringWriter();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "salon-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        EngineRunner.Output = _output;
        EngineRunner.Reset();
        NewInstance<GameManager>();
    }

    public void Dispose()
    {
        EngineRunner.Reset();
        GameManager.AllLevelPass = false;
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
        Directory.Delete(DataPath, true);
    }

    /// <summary>Forgets the singleton T, so that its next Instance is a new one.</summary>
    protected static void NewInstance<T>()
    {
        typeof(T).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>The open popup canvas made from the Resources prefab name, or null.</summary>
    protected static T Popup<T>(string name) where T : Component
    {
        GameObject popup = GameObject.Find(name + "(Clone)");
        return popup == null ? null : popup.GetComponent<T>();
    }

    /// <summary>What the host does at launch.</summary>
    protected static void Launch()
    {
        new GameObject("Launch").AddComponent<LaunchManager>()._loadingPrefab = Resources.Load<LaunchLogic>("LaunchLogic").gameObject;
    }

    /// <summary>The scene as the program loads it, one frame on: a component of its root object.</summary>
    protected static T LoadScene<T>(string name) where T : Component
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        EngineRunner.RunFrames(1);
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>The level scene as the map opens it, with the levels bought so that its lock stays shut.</summary>
    protected static T LoadLevel<T>(int level) where T : Component
    {
        BuyLevels();
        return LoadScene<T>("SceneLevel" + level);
    }

    /// <summary>The full shop's levels purchase, made paid by the test's own call to the store stand-in.</summary>
    protected static void BuyLevels()
    {
        PluginManager.GrantNextRequest();
        UnityEngine.Object.Instantiate(Resources.Load<ShopController>(ShopController._shopFullPrefabName)).OnClickBuyLevels();
    }

    /// <summary>
    /// A finger's drag on the object, as the event system hands it on: every drag handler of the object
    /// gets the begin, one drag a frame through the points, and the end; the mouse follows.
    /// </summary>
    protected static void Drag(GameObject target, params Vector2[] points)
    {
        var data = new PointerEventData { pressPosition = points[0], position = points[0] };
        EngineRunner.SetMouse(points[0], true);
        EngineRunner.RunFrames(1);
        for (int i = 1; i < points.Length; i++)
        {
            data.delta = points[i] - data.position;
            data.position = points[i];
            EngineRunner.SetMouse(points[i], true);
            if (i == 1)
            {
                data.dragging = true;
                foreach (IBeginDragHandler h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            }
            foreach (IDragHandler h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
            EngineRunner.RunFrames(1);
        }
        EngineRunner.SetMouse(data.position, false);
        foreach (IEndDragHandler h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        EngineRunner.RunFrames(1);
    }

    /// <summary>A finger pulls the tool up from just below it, carries it over the points and holds it on the last for some frames.</summary>
    protected static void Carry(BaseTool tool, int holdFrames, params Vector3[] points)
    {
        Vector2 at = Screen(tool.transform.position);
        var path = new List<Vector2> { at - new Vector2(0, 20), at };
        foreach (Vector3 point in points)
        {
            path.Add(Screen(point));
        }
        for (int i = 0; i < holdFrames; i++)
        {
            path.Add(path[path.Count - 1]);
        }
        Drag(tool.gameObject, path.ToArray());
        EngineRunner.RunSeconds(0.5f);
    }

    /// <summary>A tap on the object: down, up and click handlers, the mouse pressed on the point.</summary>
    protected static void Tap(GameObject target, Vector2 point)
    {
        var data = new PointerEventData { pressPosition = point, position = point };
        EngineRunner.SetMouse(point, true);
        foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        EngineRunner.RunFrames(1);
        EngineRunner.SetMouse(point, false);
        foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        EngineRunner.RunFrames(1);
    }

    /// <summary>A sidebar's count items, ready to pick, calling the tool with the picked index.</summary>
    protected static SidebarItemKit Items(RectTransform barItem, int count, UnityEngine.Events.UnityAction<int> onPick)
    {
        SidebarItemKit kit = barItem.GetComponent<SidebarItemKit>();
        kit._itemCount = count;
        kit._onClickItem.AddListener(onPick);
        return kit;
    }

    protected static void Pick(SidebarItemKit kit, int index)
    {
        Tap(kit.transform.GetChild(index).gameObject, Vector2.zero);
        EngineRunner.RunSeconds(0.3f);
    }

    /// <summary>
    /// Scene content that is not written: a new object named name under parent (at the root when null),
    /// at the world position, with a RectTransform and the component T, made as the scene holds it.
    /// </summary>
    protected static T Make<T>(string name, Transform parent, Vector3 position) where T : Component
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent);
        go.transform.position = position;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Like Make, for content whose own fields the test leaves as the scene's blank content: a copy of a
    /// blank prefab holding T, which starts on the next frame. The copy answers GetComponent for a
    /// component it lacks with a new blank one, as a loaded scene's content does.
    /// </summary>
    protected static T MakeBlank<T>(string name, Transform parent, Vector3 position) where T : Component
    {
        T component = UnityEngine.Object.Instantiate(Resources.Load<T>(name));
        component.gameObject.name = name;
        if (parent != null) component.transform.SetParent(parent);
        component.transform.position = position;
        return component;
    }

    /// <summary>
    /// A level's bench tools as the scene holds them, in mission order: each an image that takes touch,
    /// with an icon image, which the mission order's lock dims.
    /// </summary>
    protected static GameObject[] BenchTools(Transform bench, int count)
    {
        var tools = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            Transform tool = Make<Image>("Tool" + i, bench, Vector3.zero).transform;
            Image icon = Make<Image>("Icon", tool, Vector3.zero);
            icon.sprite = Resources.Load<Sprite>("Icon" + i);
            tool.localScale = icon.transform.localScale = new Vector3(1f, 1f, 1f);
            tools[i] = tool.gameObject;
        }
        return tools;
    }

    /// <summary>A bench tool's icon tint: 1 when open, 0.5 while the mission order locks it.</summary>
    protected static float Tint(GameObject tool)
    {
        return tool.transform.Find("Icon").GetComponent<Image>().color.r;
    }

    /// <summary>Where a world point shows on the screen.</summary>
    protected static Vector2 Screen(Vector3 world)
    {
        return Camera.main.WorldToScreenPoint(world);
    }

    /// <summary>Writes a PNG of the given size, blank or of one colour, under a fresh StreamingAssets folder.</summary>
    protected void WriteImage(string url, int width, int height, Color? color = null)
    {
        string streaming = Path.Combine(DataPath, "StreamingAssets");
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", streaming);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(streaming, url)));
        var texture = new Texture2D(width, height);
        if (color != null)
        {
            texture.SetPixels(Enumerable.Repeat(color.Value, width * height).ToArray());
        }
        File.WriteAllBytes(Path.Combine(streaming, url), texture.EncodeToPNG());
    }

    /// <summary>
    /// The tool's paint checker at a world point: it wants the check points covered, in cells of 20 screen
    /// pixels, past the target share.
    /// </summary>
    protected static PaintCompleteChecker Checker(ScribbleTool tool, Transform parent, Vector3 at, float target, params Vector2[] points)
    {
        tool._painterChecker = Make<PaintCompleteChecker>(tool.name + "Checker", parent, at);
        tool._painterChecker.checkData = new ScribbleCheckData { gridSize = new Vector2(20f, 20f) };
        tool._painterChecker.checkData.checkPoints.AddRange(points);
        tool._checkerTargetPercentage = target;
        return tool._painterChecker;
    }

    protected string[] Lines
    {
        get { return _output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray(); }
    }

    /// <summary>A pixel of the painter's canvas, read back as the game reads it.</summary>
    protected static Color CanvasPixel(RenderTexturePainter painter, int x, int y)
    {
        RenderTexture.active = painter.renderTexture;
        var read = new Texture2D(painter.canvasWidth, painter.canvasHeight);
        read.ReadPixels(new Rect(0, 0, painter.canvasWidth, painter.canvasHeight), 0, 0);
        RenderTexture.active = null;
        return read.GetPixels()[y * painter.canvasWidth + x];
    }

    /// <summary>The line was printed, with no error before it: what is logged after it belongs to what it loaded.</summary>
    protected void AssertNoErrorBefore(string line)
    {
        Assert.Contains(line, Lines);
        Assert.DoesNotContain(Lines.TakeWhile(l => l != line), l => l.StartsWith("[error]"));
    }

    /// <summary>A level's end: it is recorded passed, the next one is current, and the map loaded with no error before it.</summary>
    protected void AssertLevelPassedToMap(int pass, int current)
    {
        Assert.Equal(pass, GameManager.Instance.PassLevelIndex);
        Assert.Equal(current, GameManager.Instance.CurrentLevelIndex);
        AssertNoErrorBefore("[scene] SceneMap loaded");
    }

    protected void AssertNoError()
    {
        Assert.DoesNotContain(Lines, l => l.StartsWith("[error]"));
    }
}
