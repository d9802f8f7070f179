/*
 * Checks that music started by path or by clip can be stopped by path or by the returned id, that
 * mute blocks every kind of sound, and that a KTButton tap plays its press once and reports when
 * done. Sounds log "[sound]" lines, which the asserts compare exactly.
 */
using UnityEngine;
using Xunit;

public class SoundAndButtonTests : GameTest
{
    [Fact]
    public void MusicPlaysUntilStoppedByIdOrPathAndMuteSilencesEverySound()
    {
        AudioManager audio = AudioManager.Instance;
        audio.PlayMusic("Loop");
        // The clip overload returns an id string used later to stop that one track.
        string voice = audio.PlayMusic(Resources.Load<AudioClip>("Voice"), 1f, true, false);
        EngineRunner.RunFrames(1);
        Assert.NotNull(GameObject.Find("Music_Loop"));
        Assert.NotNull(GameObject.Find("Music_Voice"));

        audio.StopMusicByPath("Loop");
        audio.StopMusicByGUID(voice);
        // Stopping by the same id a second time is expected to pass quietly.
        audio.StopMusicByGUID(voice);
        EngineRunner.RunFrames(1);
        Assert.Null(GameObject.Find("Music_Loop"));
        Assert.Null(GameObject.Find("Music_Voice"));

        audio.IsMute = true;
        audio.PlaySoundEffect("Click");
        audio.PlayMusic("Cheer");
        audio.PlayBgMusic(Resources.Load<AudioClip>("Theme"));
        // The log holds only the two tracks started before mute, so the effect, music and
        // background music asked for while muted wrote nothing.
        Assert.Equal(new[] { "[sound] Loop", "[sound] Voice" }, Lines);
    }

    [Fact]
    public void ATapPlaysThePressThenOnAnimDoneOnceAndADisabledButtonIgnoresTaps()
    {
        KTButton button = new GameObject("Button").AddComponent<KTButton>();
        int done = 0;
        button.OnAnimDone.AddListener(() => done++);
        button.enabled = false;
        // While disabled, a tap neither starts the press animation nor raises OnAnimDone.
        button.OnPointerClick(null);
        EngineRunner.RunSeconds(0.5f);
        Assert.Equal(0, done);

        button.enabled = true;
        button.OnPointerClick(null);
        // A second tap during the running press does not start another, so one completion and one
        // click sound follow after half a second, and the scale returns to one.
        button.OnPointerClick(null);
        Assert.Equal(0, done);
        EngineRunner.RunSeconds(0.5f);
        Assert.Equal(1, done);
        Assert.Equal(Vector3.one, button.transform.localScale);
        Assert.Single(Lines, "[sound] CommonAudio/button_click");
    }
}
