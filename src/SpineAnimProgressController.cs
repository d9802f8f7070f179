/*
 * Wraps track 0 of a Spine SkeletonAnimation in three modes: looping at normal speed, scrubbing a
 * paused non-looping animation by progress, and looping at an adjustable time scale. Each start
 * method replaces the track entry that the setters then act on; the setters do nothing when no
 * entry is held.
 */
using UnityEngine;

public class SpineAnimProgressController : MonoBehaviour
{
    public Spine.Unity.SkeletonAnimation _skeletonAnimation;
    private Spine.TrackEntry _currentTrackEntry;

    public void SetAnimation(string animationName)
    {
        _currentTrackEntry = _skeletonAnimation.AnimationState.SetAnimation(0, animationName, true);
        _currentTrackEntry.TimeScale = 1f;
    }

    public void StopAnimation()
    {
        if (_currentTrackEntry == null)
        {
            return;
        }
        // Empties track 0 with no mix time and drops the entry, so later progress or speed calls
        // are ignored.
        _skeletonAnimation.AnimationState.SetEmptyAnimation(0, 0);
        _currentTrackEntry.TimeScale = 1;
        _currentTrackEntry = null;
    }

    public void StartProgressAnimation(string animationName)
    {
        // Not looped, so progress 1 holds the last pose instead of wrapping to the first.
        _currentTrackEntry = _skeletonAnimation.AnimationState.SetAnimation(0, animationName, false);
        _currentTrackEntry.TimeScale = 0;
    }

    public void SetAnimationProgress(float percentage)
    {
        if (_currentTrackEntry == null)
        {
            return;
        }

        percentage = Mathf.Clamp01(percentage);
        // Progress maps linearly onto the animation's end time: with AnimationEnd 2 s, 0.5 gives
        // TrackTime 1 s.
        _currentTrackEntry.TrackTime = _currentTrackEntry.AnimationEnd * percentage;
    }

    public void StartSpeedAnimation(string animationName)
    {
        _currentTrackEntry = _skeletonAnimation.AnimationState.SetAnimation(0, animationName, true);
        _currentTrackEntry.TimeScale = 0.2f;
    }

    public void SetAnimationSpeed(float speed)
    {
        if (_currentTrackEntry == null)
        {
            return;
        }

        _currentTrackEntry.TimeScale = speed;
    }
}
