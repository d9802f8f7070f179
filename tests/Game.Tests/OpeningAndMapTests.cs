/*
 * Tests the opening story and the map scene. SetUpStory wires the model's talk handler to the
 * story controller. RaiseEvent calls the animation state's private Event delegate, so tests can
 * fire talk events without playing the animation. SetUpMap builds 13 walk points and 7 level
 * spots. SpotColor reads a spot as 0 to 255 RGB, and TapLevel taps a spot through the scroll view.
 * Tests then advance time and check positions, log lines, prefs and scene loads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OpeningAndMapTests : GameTest
{
    /// <summary>
    /// The arrays are parallel. The show and hide names at one index belong to one line, and the VO
    /// array is built in the same order.
    /// </summary>
    static readonly string[] ShowEvents = { "surprise_begin", "speak_bengin", "speak2_begin" };
    static readonly string[] HideEvents = { "surprise_end", "speak_end", "speak2_end" };

    static T AddChild<T>(Transform parent, string name) where T : Component
    {
        // The new child is placed at its parent's position.
        return Make<T>(name, parent, parent.position);
    }

    /// <summary>What the opening scene holds: the talk box's Text, and the model's talk events, VO and wiring.</summary>
    static SkeletonGraphicEventHandler SetUpStory(OpeningStoryController story)
    {
        AddChild<Text>(story._talkBox, "Text");
        var handler = story._model.GetComponent<SkeletonGraphicEventHandler>();
        handler._arrayShowTalkEventName = ShowEvents;
        handler._arrayHideTalkEventName = HideEvents;
        handler._arrayVO = ShowEvents.Select(e => Resources.Load<AudioClip>("Opening/vo_" + e)).ToArray();
        // With auto pause off, a talk line does not stop the model's animation.
        handler._isAutoPauseInTalk = false;
        handler.OnShowTalkCallback.AddListener(story.OnShowTalk);
        handler.OnHideTalkCallback.AddListener(story.OnHideTalk);
        return handler;
    }

    /// <summary>What the skeleton does when its animation passes a keyed event.</summary>
    static void RaiseEvent(Spine.AnimationState state, string name)
    {
        // This reads the field behind the Event event. It is null when no handler is subscribed,
        // and the call below would then throw.
        var raise = (TrackEntryEventDelegate)typeof(Spine.AnimationState)
            .GetField("Event", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(state);
        // The event is raised with a null track entry. One frame is then run so handlers can act
        // on it.
        raise(null, new Spine.Event(0f, new EventData(name)));
        EngineRunner.RunFrames(1);
    }

    /// <summary>What the map scene holds: a tall view, 13 walk points and 7 level spots.</summary>
    static MapScrollView SetUpMap(SceneMapManager map)
    {
        MapScrollView scroll = map._canvasController._mapScrollView;
        // The 3000-tall view gives the map room to scroll.
        scroll._view.sizeDelta = new Vector2(768f, 3000f);
        for (int i = 0; i < 13; i++)
        {
            // Point i sits at (30i, 100i). Point 2 is (60, 200) and point 4 is (120, 400), the
            // player positions the map tests expect.
            AddChild<RectTransform>(scroll._walkPoint, "Point" + i).anchoredPosition = new Vector2(i * 30f, i * 100f);
        }
        scroll._arrayLevel = new RectTransform[7];
        for (int i = 0; i < 7; i++)
        {
            scroll._arrayLevel[i] = AddChild<RectTransform>(scroll._view, "Level" + (i + 1));
            // Level i sits at y -900 + 300i, so Level1 is at -900 and Level7 at 900. Each level
            // gets a Spot/Color image.
            scroll._arrayLevel[i].anchoredPosition = new Vector2(0f, -900f + i * 300f);
            AddChild<Image>(AddChild<RectTransform>(scroll._arrayLevel[i], "Spot"), "Color");
        }
        return scroll;
    }

    static string SpotColor(MapScrollView scroll, int i)
    {
        Color c = scroll._arrayLevel[i].Find("Spot/Color").GetComponent<Image>().color;
        // Channels are scaled to 0 to 255 with no decimals, as in "143 143 143".
        return string.Format("{0:F0} {1:F0} {2:F0}", c.r * 255f, c.g * 255f, c.b * 255f);
    }

    static void TapLevel(MapScrollView scroll, int level)
    {
        // The spot's world position is turned into a screen point, and the scroll view receives
        // the tap there.
        Tap(scroll.gameObject, Screen(scroll._arrayLevel[level].Find("Spot").position));
    }

    [Fact]
    public void PlayOnHomeLoadsTheOpeningWhoseStoryBringsInTheFramesAndThePhone()
    {
        Launch();
        EngineRunner.RunSeconds(6f);
        GameObject.Find("SceneHome").SendMessage("GoNextScene");
        EngineRunner.RunFrames(3);
        OpeningStoryController story = GameObject.Find("SceneOpening").GetComponent<SceneOpeningManager>()._storyController;
        // The frames are moved to ±800, so their slides in are visible.
        story._upFrame.anchoredPosition = new Vector2(-800f, 0f);
        story._downFrame.anchoredPosition = new Vector2(800f, 0f);
        Transform modelParent = story._model.transform.parent;

        // At 5.5 s, only the up frame has slid in, and the model keeps its parent.
        EngineRunner.RunSeconds(5.5f);
        Assert.Contains("[sound] _voFansDown", Lines);
        Assert.Contains("[spine] _model: story_1 (loop)", Lines);
        Assert.Equal(0f, story._upFrame.anchoredPosition.x, 3);
        Assert.Equal(800f, story._downFrame.anchoredPosition.x, 3);
        Assert.Same(modelParent, story._model.transform.parent);

        // By 9 s, the phone is at y -425, the down frame is in, and the model is under _downMask.
        // The last spine line is surprise, and the talk box stays at zero scale with no skip
        // button.
        EngineRunner.RunSeconds(3.5f);
        Assert.Equal(-425f, story._phone.GetComponent<RectTransform>().anchoredPosition.y, 3);
        Assert.Contains("[spine] _phone: phone", Lines);
        Assert.Equal(0f, story._downFrame.anchoredPosition.x, 3);
        Assert.Same(story._downMask, story._model.transform.parent);
        Assert.Equal("[spine] _model: surprise", Lines.Last());
        Assert.Equal(Vector3.zero, story._talkBox.localScale);
        Assert.Null(GameObject.Find("_btnSkip"));
        AssertNoError();
    }

    [Fact]
    public void TheTalkEventsTypeEachLineThenTheLastOneShowsSkipAndItsEndLoadsTheMap()
    {
        OpeningStoryController story = LoadScene<SceneOpeningManager>("SceneOpening")._storyController;
        SetUpStory(story);
        Spine.AnimationState model = story._model.AnimationState;
        Text text = story._talkBox.Find("Text").GetComponent<Text>();
        Transform modelParent = story._model.transform.parent;
        EngineRunner.RunSeconds(8f);

        // Each begin event types its line over the next seconds, scales the box to one, and plays
        // its VO and the typing sound.
        RaiseEvent(model, "surprise_begin");
        EngineRunner.RunSeconds(2f);
        Assert.Equal("Oh no… where are my fans?!", text.text);
        Assert.Equal(Vector3.one, story._talkBox.localScale);
        Assert.Contains("[sound] Opening/vo_surprise_begin", Lines);
        Assert.Contains("[sound] CommonAudio/talk_type", Lines);

        // The end event shrinks the box, and speak plays next.
        RaiseEvent(model, "surprise_end");
        EngineRunner.RunSeconds(1f);
        Assert.Equal(Vector3.zero, story._talkBox.localScale);
        Assert.Same(modelParent, story._model.transform.parent);
        Assert.Equal("[spine] _model: speak", Lines.Last());

        RaiseEvent(model, "speak_bengin");
        EngineRunner.RunSeconds(4f);
        Assert.Equal("I need to make myself even prettier, participate in more hobbies and activities.", text.text);
        // Skip appears only on the last line, speak2_begin.
        Assert.Null(GameObject.Find("_btnSkip"));
        RaiseEvent(model, "speak_end");
        Assert.Equal("[spine] _model: speak_2", Lines.Last());

        RaiseEvent(model, "speak2_begin");
        EngineRunner.RunSeconds(3f);
        Assert.Equal("So that I can increase my fans to keep my school queen status.", text.text);
        Assert.NotNull(GameObject.Find("_btnSkip"));

        // After speak2_end, skip is gone within 1.5 s and the map loads by 2 s. Errors are checked
        // only up to that log line.
        RaiseEvent(model, "speak2_end");
        EngineRunner.RunSeconds(1.5f);
        Assert.Null(GameObject.Find("_btnSkip"));
        EngineRunner.RunSeconds(0.5f);
        AssertNoErrorBefore("[scene] SceneMap loaded");
    }

    [Fact]
    public void ALineCutShortStopsItsTypingSoundAndSkipShownAgainComesBackToItsPlaceAndScale()
    {
        OpeningStoryController story = LoadScene<SceneOpeningManager>("SceneOpening")._storyController;
        SetUpStory(story);
        // The second begin comes straight after the first and cuts it short.
        RaiseEvent(story._model.AnimationState, "speak_bengin");
        RaiseEvent(story._model.AnimationState, "speak2_begin");
        // Hidden mid-pulse, then shown again: it drops to its set place and pulses from its set scale.
        EngineRunner.RunSeconds(1f);
        story.gameObject.SendMessage("HideBtnSkip");
        EngineRunner.RunSeconds(0.5f);
        story.gameObject.SendMessage("ShowBtnSkip");
        EngineRunner.RunSeconds(1.5f);
        Assert.Equal(0f, story._btnSkip.anchoredPosition.y, 3);
        Assert.Equal(1.2f, story._btnSkip.localScale.x, 1);
        EngineRunner.RunSeconds(1f);
        // Once the line is over, no AudioSource is still playing the typing clip.
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "CommonAudio/talk_type");
    }

    [Fact]
    public void SkipEndsTheStoryOnceAndLoadsTheMap()
    {
        LoadScene<SceneOpeningManager>("SceneOpening");
        EngineRunner.RunSeconds(2f);
        GameObject.Find("SceneOpening/_storyController").SendMessage("OnClickSkip");
        // A second skip does nothing more. The map loads once, between 0.9 and 1.4 s after the
        // skips.
        GameObject.Find("SceneOpening/_storyController").SendMessage("OnClickSkip");
        EngineRunner.RunSeconds(0.9f);
        Assert.DoesNotContain("[scene] SceneMap loaded", Lines);
        EngineRunner.RunSeconds(0.5f);
        AssertNoErrorBefore("[scene] SceneMap loaded");
        Assert.Single(Lines, "[scene] SceneMap loaded");
    }

    [Fact]
    public void AHideEventEndsOnlyAPlayingLineAndAutoPauseHoldsItsCallbackUntilResume()
    {
        var handler = new GameObject("Girl").AddComponent<SkeletonAnimationEventHandler>();
        handler._arrayShowTalkEventName = new[] { "a_begin", "b_begin" };
        handler._arrayHideTalkEventName = new[] { "a_end", "b_end" };
        // Line b has no VO clip.
        handler._arrayVO = new[] { Resources.Load<AudioClip>("VO/a"), null };
        var calls = new List<string>();
        handler.OnShowTalkCallback.AddListener(e => calls.Add("show " + e));
        handler.OnHideTalkCallback.AddListener(e => calls.Add("hide " + e));
        EngineRunner.RunFrames(1);
        SkeletonAnimation skeleton = handler.GetComponent<SkeletonAnimation>();

        // Neither a_end with nothing playing nor b_begin produces a callback.
        RaiseEvent(skeleton.AnimationState, "a_end");
        RaiseEvent(skeleton.AnimationState, "b_begin");
        Assert.Empty(calls);
        RaiseEvent(skeleton.AnimationState, "a_begin");
        Assert.Equal(new[] { "show a_begin" }, calls);
        Assert.Contains("[sound] VO/a", Lines);

        // With the line playing, a_end pauses the skeleton at time scale 0 and holds the hide
        // callback. ResumeAnim then sends it with the show name, "hide a_begin", and restores
        // scale 1.
        RaiseEvent(skeleton.AnimationState, "a_end");
        EngineRunner.RunSeconds(1f);
        Assert.True(handler.IsAnimPaused);
        Assert.Equal(0f, skeleton.timeScale);
        Assert.Single(calls);
        handler.ResumeAnim();
        EngineRunner.RunFrames(1);
        Assert.Equal(new[] { "show a_begin", "hide a_begin" }, calls);
        Assert.Equal(1f, skeleton.timeScale);
    }

    [Fact]
    public void TheMapPlacesThePlayerMarksPassedLevelsScrollsToTheCurrentOneThenLetsADragScroll()
    {
        GameManager.Instance.CurrentLevelIndex = 3;
        GameManager.Instance.PassLevelIndex = 2;
        GameManager.Instance.MapPlayerIndex = 2;
        SceneMapManager map = LoadScene<SceneMapManager>("SceneMap");
        MapScrollView scroll = SetUpMap(map);
        RectTransform leftTop = map._canvasController.GetComponent<UIButtonController>()._leftTopBtns;
        EngineRunner.RunFrames(1);

        // The player starts on point 2 at (60, 200), and the view at -988. Spots 1 and 2 have the
        // passed colour, and the rest are locked.
        Assert.Equal(new Vector2(60f, 200f), scroll._player.anchoredPosition);
        Assert.Equal(-988f, scroll._view.anchoredPosition.y, 3);
        string passed = "251 63 129", locked = "143 143 143", ready = "100 63 251";
        Assert.Equal(new[] { passed, passed, locked, locked, locked, locked, locked }, Enumerable.Range(0, 7).Select(i => SpotColor(scroll, i)));

        // By 7 s the view has scrolled to 988, and a drag then leaves it there.
        EngineRunner.RunSeconds(7f);
        Assert.Equal(988f, scroll._view.anchoredPosition.y, 3);
        Drag(scroll.gameObject, new Vector2(384f, 500f), new Vector2(384f, 500f), new Vector2(384f, 300f));
        Assert.Equal(988f, scroll._view.anchoredPosition.y, 3);

        // By 12.5 s the view rests at 195, spot 3 turns ready and the tip shows. A second later
        // the top-left buttons are at 0 and the shiny sound has played.
        EngineRunner.RunSeconds(5.5f);
        Assert.Equal(195f, scroll._view.anchoredPosition.y, 3);
        Assert.Equal(ready, SpotColor(scroll, 2));
        Assert.True(scroll._tip.GetComponent<Image>().enabled);
        EngineRunner.RunSeconds(1f);
        Assert.Equal(0f, leftTop.anchoredPosition.y, 3);
        Assert.Contains("[sound] CommonAudio/shiny", Lines);

        // A drag now moves the view into -205 to -5, where it settles at -205.
        Drag(scroll.gameObject, new Vector2(384f, 500f), new Vector2(384f, 500f), new Vector2(384f, 300f));
        Assert.InRange(scroll._view.anchoredPosition.y, -205f, -5f);
        EngineRunner.RunSeconds(1.5f);
        Assert.Equal(-205f, scroll._view.anchoredPosition.y, 3);
        // A long drag stops at -988, the same value the view starts from.
        Drag(scroll.gameObject, new Vector2(384f, 500f), new Vector2(384f, 500f), new Vector2(384f, -2000f));
        Assert.Equal(-988f, scroll._view.anchoredPosition.y, 3);
        EngineRunner.RunSeconds(1.5f);
        Assert.Equal(-988f, scroll._view.anchoredPosition.y, 3);
        AssertNoError();
    }

    [Fact]
    public void TappingAnOpenLevelWalksThereZoomsAndLoadsItWhileAClosedOneDoesNothing()
    {
        GameManager.Instance.CurrentLevelIndex = 3;
        GameManager.Instance.PassLevelIndex = 2;
        GameManager.Instance.MapPlayerIndex = 2;
        MapScrollView scroll = SetUpMap(LoadScene<SceneMapManager>("SceneMap"));
        EngineRunner.RunSeconds(14f);

        // Level 4 is locked, so tapping it plays no sound, keeps the tip, and leaves the saved
        // player index at 2.
        TapLevel(scroll, 3);
        EngineRunner.RunSeconds(1f);
        Assert.DoesNotContain("[sound] CommonAudio/item_select", Lines);
        Assert.True(scroll._tip.GetComponent<Image>().enabled);
        Assert.Equal(2, PlayerPrefs.GetInt("GAME_MAP_PLAYER_INDEX"));

        // Tapping level 3 saves player index 4 at once and hides the tip. The player reaches point
        // 4 by 0.7 s, the view zooms to 2 by 2.8 s, and the level loads about 1.5 s later.
        TapLevel(scroll, 2);
        Assert.Contains("[sound] CommonAudio/item_select", Lines);
        Assert.False(scroll._tip.GetComponent<Image>().enabled);
        Assert.Equal(4, PlayerPrefs.GetInt("GAME_MAP_PLAYER_INDEX"));
        EngineRunner.RunSeconds(0.7f);
        Assert.Equal(new Vector2(120f, 400f), scroll._player.anchoredPosition);
        EngineRunner.RunSeconds(2.1f);
        Assert.Equal(new Vector3(2f, 2f, 1f), scroll._view.localScale);
        Assert.DoesNotContain("[scene] SceneLevel3 loaded", Lines);
        EngineRunner.RunSeconds(1.5f);
        AssertNoErrorBefore("[scene] SceneLevel3 loaded");
    }
}
