/*
 * Hooks the base voice-over logic to a SkeletonGraphic. Start subscribes HandleEvent to its
 * AnimationState events, and pausing sets the graphic's timeScale to 0 while resuming sets it back
 * to 1.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(SkeletonGraphic))]
public class SkeletonGraphicEventHandler : BaseSpineEventHandler
{
	private SkeletonGraphic _skeletonGraphic;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		_skeletonGraphic = base.transform.GetComponent<SkeletonGraphic>();
		_skeletonGraphic.AnimationState.Event += HandleEvent;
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
		_skeletonGraphic.timeScale = 0f;
		base.PauseAnim();
	}

	public override void ResumeAnim()
	{
		// Resume always restores speed 1, not any earlier timeScale.
		_skeletonGraphic.timeScale = 1f;
		base.ResumeAnim();
	}
}
