/*
 * Hooks the base voice-over logic to a SkeletonAnimation. Start subscribes HandleEvent to its
 * AnimationState events, and pausing sets the skeleton's timeScale to 0 while resuming sets it
 * back to 1.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(SkeletonAnimation))]
public class SkeletonAnimationEventHandler : BaseSpineEventHandler
{
	private SkeletonAnimation _skeletonAnimation;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		_skeletonAnimation = base.transform.GetComponent<SkeletonAnimation>();
		_skeletonAnimation.AnimationState.Event += HandleEvent;
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void HandleEvent(TrackEntry trackEntry, Spine.Event e)
	{
		base.HandleEvent(trackEntry, e);
	}

	public override void PauseAnim()
	{
		_skeletonAnimation.timeScale = 0f;
		base.PauseAnim();
	}

	public override void ResumeAnim()
	{
		// Resume always restores speed 1, not any earlier timeScale.
		_skeletonAnimation.timeScale = 1f;
		base.ResumeAnim();
	}
}
