using UnityEngine;
using Xunit;

public class HomeTests : GameTest
{
    [Fact]
    public void LaunchEndsOnHomeWithItsButtonsShownAndThePlayButtonGrown()
    {
        Launch();
        EngineRunner.RunSeconds(1f);
        HomeCanvasController canvas = GameObject.Find("SceneHome").GetComponent<SceneHomeManager>()._canvasController;
        UIButtonController buttons = canvas.GetComponent<UIButtonController>();
        Assert.True(LaunchLogic._current != null);
        // One second in, the top-left buttons still sit 200 up and the play button has zero scale.
        // Five seconds later they are at 0 and the loading layer is gone.
        Assert.Equal(200f, buttons._leftTopBtns.anchoredPosition.y, 3);
        Assert.Equal(Vector3.zero, canvas._btnPlay.localScale);

        EngineRunner.RunSeconds(5f);
        Assert.True(LaunchLogic._current == null);
        Assert.Null(GameObject.Find("LaunchLogic(Clone)"));
        Assert.Equal(0f, buttons._leftTopBtns.anchoredPosition.y, 3);
        Assert.Equal(0f, buttons._rightTopBtns.anchoredPosition.y, 3);
        // The grown button pulses around its authored scale (1, 1, 1).
        Assert.InRange(canvas._btnPlay.localScale.x, 0.8f, 1.2f);
        Assert.InRange(canvas._btnPlay.localScale.y, 0.9f, 1.1f);
        Assert.Contains("[spine] _modelCenter: home_donghua_huxi (loop)", Lines);
        AssertNoError();
    }

    [Fact]
    public void EscapeOpensOneQuitPromptAndItsYesQuits()
    {
        Launch();
        EngineRunner.RunSeconds(6f);
        EngineRunner.PressKey(KeyCode.Escape);
        EngineRunner.RunSeconds(0.5f);
        // A second Escape while the prompt is open must not open another one, so the popup_open
        // sound is printed a single time.
        EngineRunner.PressKey(KeyCode.Escape);
        Assert.Single(Lines, "[sound] CommonAudio/popup_open");

        Popup<QuitGameController>("QuitGameCanvas").OnClickClose();
        EngineRunner.RunSeconds(0.5f);
        Assert.Null(Popup<QuitGameController>("QuitGameCanvas"));
        // After Close, Escape opens the prompt again. QuitRequested stays false until Yes is
        // clicked.
        EngineRunner.PressKey(KeyCode.Escape);
        EngineRunner.RunSeconds(0.5f);
        Assert.False(EngineRunner.QuitRequested);

        Popup<QuitGameController>("QuitGameCanvas").OnClickYes();
        Assert.True(EngineRunner.QuitRequested);
        AssertNoError();
    }
}
