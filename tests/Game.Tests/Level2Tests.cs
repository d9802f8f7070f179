using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level2Tests : GameTest
{
    /// <summary>
    /// The gym as the program loads it, with the content that the scene holds: six sport tools on the
    /// bench (mission order = sport order), the slider's background, arrows and handle, the next
    /// button hidden, and the value and speed events wired to the canvas. A done sport marks its tool.
    /// </summary>
    static Level2CanvasController LoadGym()
    {
        Level2CanvasController canvas = LoadLevel<SceneLevel2Manager>(2)._canvasController;
        canvas._missionController._totalMissionCount = 6;
        canvas._arrayMissionObj = BenchTools(canvas._benchTool, 6);
        canvas._btnNext.gameObject.SetActive(false);

        ToolSlider slider = canvas._slideBar;
        slider._bg.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 450);
        for (int i = 0; i < 3; i++)
        {
            Make<RectTransform>("Arrow" + i, slider._arrowParent, Vector3.zero).anchoredPosition = new Vector2(0, 100 * i);
        }
        UGUIDrag handle = slider._tap.gameObject.AddComponent<UGUIDrag>();
        handle.dragTarget = slider._tap;
        handle.releaseAutoBack = false;
        slider._onSlideValueChange.AddListener(canvas.OnSlideValueChange);
        canvas._leftRightPanel._onSpeedChange.AddListener(canvas.OnSpeedChange);
        return canvas;
    }

    /// <summary>The gym, its sport's end wired to the sport's mission, once the sport's button is tapped and its character is in.</summary>
    static Level2CanvasController StartSport(Level2CanvasController.SPORTS sport, Action<Level2CanvasController> tapButton)
    {
        Level2CanvasController canvas = LoadGym();
        CallbackType.UnityEventV done = sport == Level2CanvasController.SPORTS.RUN || sport == Level2CanvasController.SPORTS.BOXING ? canvas._leftRightPanel._onTapDone : canvas._slideBar._onSlideDone;
        done.AddListener(delegate { SportDone(canvas, (int)sport); });
        EngineRunner.RunSeconds(2f);
        tapButton(canvas);
        EngineRunner.RunSeconds(3.5f);
        return canvas;
    }

    static void SportDone(Level2CanvasController canvas, int index)
    {
        canvas._missionController.MissionDone(canvas._arrayMissionObj[index]);
        canvas.ShowToolBenchAndCheckDone();
    }

    static Spine.TrackEntry Entry(SpineAnimProgressController controller)
    {
        return (Spine.TrackEntry)typeof(SpineAnimProgressController).GetField("_currentTrackEntry", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
    }

    /// <summary>The screen point of the slider handle at height y on its track.</summary>
    static Vector2 Handle(ToolSlider slider, float y)
    {
        return Screen(slider.transform.TransformPoint(new Vector3(0, y, 0)));
    }

    /// <summary>One drag of the handle from where it is to the other bound and back, passes times.</summary>
    static void Slide(ToolSlider slider, float fromY, int passes)
    {
        var points = new List<Vector2> { Handle(slider, fromY), Handle(slider, fromY) };
        bool down = fromY > -200;
        for (int i = 0; i < passes; i++, down = !down)
        {
            points.Add(Handle(slider, down ? -200 : 200));
        }
        Drag(slider._tap.gameObject, points.ToArray());
    }

    [Fact]
    public void SlideSportScrubsThePoseAndEndsAfterTwentyTimes()
    {
        Level2CanvasController canvas = StartSport(Level2CanvasController.SPORTS.STRENGTH, c => c.OnClickStrength());
        // The view pans to the left side and the character drops in, offset by the view's move.
        Assert.Equal(7.68f, canvas._view.localPosition.x, 3);
        Assert.Equal(new Vector3(-7.68f, 0.65f, 0), canvas._animStrength.transform.localPosition);
        Assert.Contains("[spine] _skeletonAnimation: wanju", Lines);
        Spine.TrackEntry pose = Entry(canvas._animStrength);
        Assert.Equal(0f, pose.TimeScale);

        // Half way down the first pass: half of a quarter of the pose (flow 0.25).
        Drag(canvas._slideBar._tap.gameObject, Handle(canvas._slideBar, 200), Handle(canvas._slideBar, 200), Handle(canvas._slideBar, 0));
        Assert.Equal(0.125f, pose.TrackTime, 3);

        // Four reaches make one time; the twentieth ends the sport and counts the mission.
        Slide(canvas._slideBar, 0, 79);
        Assert.Equal(0, canvas._missionController._currentMissionDone);
        Slide(canvas._slideBar, -200, 1);
        EngineRunner.RunSeconds(1.6f);
        Assert.Equal(1, canvas._missionController._currentMissionDone);
        Assert.NotNull(canvas._benchTool.Find("MissionDoneMark_Tool0"));
        EngineRunner.RunSeconds(1f);
        Assert.Equal(Vector3.one, canvas._benchTool.Find("MissionDoneMark_Tool0").localScale);
        Assert.Equal(-2000f, canvas._slideBar.GetComponent<RectTransform>().anchoredPosition.x, 3);

        // The next sport pans to the other side, mirrors the edge and parks the last character.
        canvas.OnClickLeg();
        EngineRunner.RunSeconds(2.3f);
        Assert.Equal(-7.68f, canvas._view.localPosition.x, 3);
        Assert.Equal(-1f, canvas._viewEdge.localScale.x);
        Assert.Equal(new Vector3(0, 30, 0), canvas._animStrength.transform.localPosition);
        Assert.Null(Entry(canvas._animStrength));
        Assert.Equal(new Vector3(7.68f, -0.88f, 0), canvas._animStretch.transform.localPosition);
        AssertNoError();
    }

    [Fact]
    public void TapSportFillsTheBarAtTheSpeedsRateUntilItEnds()
    {
        Level2CanvasController canvas = StartSport(Level2CanvasController.SPORTS.RUN, c => c.OnClickRun());
        ToolLeftRight panel = canvas._leftRightPanel;
        Assert.Contains("[spine] _skeletonAnimation: zoulu (loop)", Lines);

        panel.OnClickStart();
        Assert.Contains("[spine] _skeletonAnimation: paobu (loop)", Lines);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(0.03f, panel._progress.fillAmount, 2);
        for (int i = 0; i < 10; i++)
        {
            panel.OnClickSpeedUp();
        }
        Assert.Equal(2f, Entry(canvas._animRun).TimeScale, 3);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(0.09f, panel._progress.fillAmount, 2);

        EngineRunner.RunSeconds(14.5f);
        Assert.Equal(0, canvas._missionController._currentMissionDone);
        EngineRunner.RunSeconds(1f);
        Assert.Equal("[spine] _skeletonAnimation: zoulu (loop)", Lines[Lines.Length - 1]);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(1, canvas._missionController._currentMissionDone);
        Assert.False(panel._progressBar.activeSelf);
        AssertNoError();
    }

    [Fact]
    public void TheLevelUnlocksSportsInTurnPagesTheBenchShowsNextAndRecordsThePass()
    {
        Level2CanvasController canvas = LoadGym();
        EngineRunner.RunSeconds(2f);
        Assert.Equal(1f, Tint(canvas._arrayMissionObj[0]));
        Assert.Equal(0.5f, Tint(canvas._arrayMissionObj[1]));

        for (int i = 0; i < 6; i++)
        {
            SportDone(canvas, i);
            EngineRunner.RunSeconds(i < 5 ? 1f : 0.6f);
            if (i < 5)
            {
                Assert.Equal(1f, Tint(canvas._arrayMissionObj[i + 1]));
            }
            Assert.Equal(i >= 3 ? -300f : 0f, canvas._benchTool.anchoredPosition.x, 3);
            Assert.Equal(i >= 3, canvas._btnBenchLeft.activeSelf);
        }
        Assert.False(canvas._btnNext.gameObject.activeSelf);
        EngineRunner.RunSeconds(0.4f);
        Assert.True(canvas._btnNext.gameObject.activeSelf);
        AssertNoError();

        canvas.GetComponentInParent<SceneLevel2Manager>().GoNextScene();
        EngineRunner.RunSeconds(5f);
        AssertLevelPassedToMap(2, 3);
    }

    [Fact]
    public void SliderHoldsTheHandleInItsBoundsAndCountsOnlyTheOtherBound()
    {
        Level2CanvasController canvas = LoadGym();
        ToolSlider slider = canvas._slideBar;
        var values = new List<float>();
        slider._onSlideValueChange.AddListener(values.Add);
        EngineRunner.RunSeconds(1f);
        slider.StartSlide(2, Vector2.zero, Vector3.zero, 0.5f);
        EngineRunner.RunSeconds(1.1f);

        // Past the bottom and off the track: held on the bottom bound, on the track.
        Drag(slider._tap.gameObject, Handle(slider, 200), Handle(slider, 200), Handle(slider, -400) + new Vector2(50, 0));
        Assert.Equal(new Vector2(0, -200), slider._tap.anchoredPosition);
        Assert.Equal(0.5f, values[values.Count - 1], 3);
        // The same bound again is no reach: half way up the pose goes on from 0.5.
        Drag(slider._tap.gameObject, Handle(slider, -200), Handle(slider, -200), Handle(slider, -300), Handle(slider, 0));
        Assert.Equal(0.75f, values[values.Count - 1], 3);
        // Up is the second reach: one time of two, shown on the bar, and the pose starts over.
        Drag(slider._tap.gameObject, Handle(slider, 0), Handle(slider, 0), Handle(slider, 200));
        EngineRunner.RunSeconds(0.6f);
        Assert.Equal(0.5f, slider._progress.fillAmount, 3);
        Drag(slider._tap.gameObject, Handle(slider, 200), Handle(slider, 200), Handle(slider, 100));
        Assert.Equal(0.125f, values[values.Count - 1], 3);
        AssertNoError();
    }

    [Fact]
    public void TapPanelKeepsSpeedInItsRangeAndCountsOnlyAlternateTaps()
    {
        Level2CanvasController canvas = StartSport(Level2CanvasController.SPORTS.BOXING, c => c.OnClickBoxing());
        ToolLeftRight panel = canvas._leftRightPanel;

        // Boxing runs at 0.5 to 1.5: up stops at the top, down at the bottom, stop goes back to 0.5.
        panel.OnClickStart();
        for (int i = 0; i < 15; i++)
        {
            panel.OnClickSpeedUp();
        }
        Assert.Equal(1.5f, Entry(canvas._animRun).TimeScale, 3);
        Assert.False(panel._btnUp.raycastTarget);
        Assert.True(panel._btnDown.raycastTarget);
        for (int i = 0; i < 15; i++)
        {
            panel.OnClickSpeedDown();
        }
        Assert.Equal(0.5f, Entry(canvas._animRun).TimeScale, 3);
        Assert.True(panel._btnUp.raycastTarget);
        Assert.False(panel._btnDown.raycastTarget);
        panel.OnClickStop();
        Assert.Equal("[spine] _skeletonAnimation: daquan_huxi (loop)", Lines[Lines.Length - 1]);

        // The first tap starts the punches and is no rep; a repeated side is ignored.
        panel.OnClickLeft();
        Assert.Equal("[spine] _skeletonAnimation: daquan2 (loop)", Lines[Lines.Length - 1]);
        panel.OnClickRight();
        panel.OnClickLeft();
        panel.OnClickLeft();
        EngineRunner.RunSeconds(0.6f);
        Assert.Equal(1f / 30, panel._progress.fillAmount, 3);
        for (int i = 1; i < 30; i++)
        {
            panel.OnClickRight();
            panel.OnClickLeft();
        }
        EngineRunner.RunSeconds(1.1f);
        Assert.Equal(1, canvas._missionController._currentMissionDone);
        Assert.Contains("[spine] _skeletonAnimation: daquan_huxi (loop)", Lines);
        AssertNoError();
    }
}
