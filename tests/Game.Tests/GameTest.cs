using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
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
        NewGameManager();
    }

    public void Dispose()
    {
        EngineRunner.Reset();
        GameManager.AllLevelPass = false;
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
        Directory.Delete(DataPath, true);
    }

    protected static void NewGameManager()
    {
        typeof(GameManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>What the host does at launch.</summary>
    protected static void Launch()
    {
        new GameObject("Launch").AddComponent<LaunchManager>()._loadingPrefab = Resources.Load<LaunchLogic>("LaunchLogic").gameObject;
    }

    /// <summary>Writes a PNG of the given size under a fresh StreamingAssets folder.</summary>
    protected void WriteImage(string url, int width, int height)
    {
        string streaming = Path.Combine(DataPath, "StreamingAssets");
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", streaming);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(streaming, url)));
        File.WriteAllBytes(Path.Combine(streaming, url), new Texture2D(width, height).EncodeToPNG());
    }

    protected string[] Lines
    {
        get { return _output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray(); }
    }

    protected void AssertNoError()
    {
        Assert.DoesNotContain(Lines, l => l.StartsWith("[error]"));
    }
}
