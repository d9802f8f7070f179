/*
 * A drag tool that erases bubbles near its tip and scrubs the RenderTexturePainter canvases at the
 * same point. Drag begin puts each canvas into erase mode. Each drag step removes bubbles within
 * _cleanRadius, reports the average cleaned share, and fires OnCleanDone when the last bubble
 * goes. Drag end stops erasing and hides the bubble tips.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BubbleCleanTool : BaseTool {

	[Space]
	[Header ("Bubble Clean Tool")]
	public ParticleSystem  _cleanParticle;
	public BubbleTool[] _bubbleTools;
    public RenderTexturePainter[] _painterCanvas;
    public Texture2D _penTexture;
	private bool _isCleanDone;
	public float _cleanRadius = 0.2f;
    public float _penScale = 1.0f;
	[SerializeField]
	protected CallbackType.UnityEventF _onCleanPercentage = new CallbackType.UnityEventF ();
	public CallbackType.UnityEventF OnCleanPercentage{ get { return _onCleanPercentage; } }

	[SerializeField]
	protected CallbackType.UnityEventV _onCleanDone = new CallbackType.UnityEventV ();
	public CallbackType.UnityEventV OnCleanDone{ get { return _onCleanDone; } }

	protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolBegin (drag, eventData);
		_isCleanDone = false;
		if (_cleanParticle) {
			_cleanParticle.Play ();
		}
		foreach (var item in _painterCanvas)
		{
			if (!item.isInited)
			{
				item.Init();
			}
			// A null _penTexture keeps the canvas's own pen texture.
			item.penTex = null != _penTexture ? _penTexture : item.penTex;
            item.brushScale = _penScale;
			item.isErase = true;
		}
        BubbleTool.DisableCurrentBubbleTool();
		_onToolStart.Invoke ();
		SetShowBubbleTip(true);
	}

	protected override void OnDragTool (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);

		// isAllCleaned needs every bubble tool to be empty, and hasClean needs a bubble removed in
		// this step. Done therefore fires on the step that removes the last bubble, not on later
		// steps over an empty board.
		bool isAllCleaned = true;
        bool hasClean = false;
        var totalPercentage = 0f;
		for (int i = 0; i < _bubbleTools.Length; i++) {
			var item = _bubbleTools [i];
            var beforeCount = item.DicBubbleCount;
			item.RemoveBubble ((null != _drag.triggerPos ? _drag.triggerPos : _drag.dragTarget).position, _cleanRadius);
            if (beforeCount > item.DicBubbleCount)
            {
                hasClean = true;
            }
			if (item.DicBubbleCount > 0) {
				isAllCleaned = false;
			}
            // Each tool adds 1 - PaintPercentage and the sum is averaged: PaintPercentage values
            // of 0.2 and 0.6 give (0.8 + 0.4) / 2 = 0.6.
            totalPercentage += (1 - item.PaintPercentage);
		}
        totalPercentage = totalPercentage / _bubbleTools.Length;
		// Once done, progress reports and the done event stop for the rest of this drag. The flag
		// is cleared again at drag begin and drag end.
		if (!_isCleanDone) {
			OnCleanPercentage.Invoke (totalPercentage);
            if (isAllCleaned && hasClean)
            {
                _isCleanDone = true;
                OnCleanDone.Invoke();
            }

		}
		foreach (var item in _painterCanvas)
		{
			if(item.isInited)
            {
                // As in the bubble loop above, this falls back to dragTarget when triggerPos is null.
                var pos = (null != _drag.triggerPos ? _drag.triggerPos : _drag.dragTarget);
                item.Drawing(Camera.main.WorldToScreenPoint(pos.position));
			}
		}
	}

	protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd (drag, eventData);
		_isCleanDone = false;
		foreach (var item in _painterCanvas)
		{
			if(item.isInited)
			{
				item.EndDraw();
				item.isErase = false;
			}
		}
		_onToolEnd.Invoke ();
		SetShowBubbleTip(false);
	}

	private void SetShowBubbleTip(bool isShow){
		for (int i = 0; i < _bubbleTools.Length; i++) {
			var item = _bubbleTools [i];
			// Tips toggle only on bubble tools with three or fewer bubbles left.
			if (item.DicBubbleCount <= 3) {
				item.SetBubbleTip (isShow);
			}
		}
	}

	protected override void OnDragToolTweenOver (UGUIDrag drag)
	{
		base.OnDragToolTweenOver (drag);
		if (_cleanParticle) {
			_cleanParticle.Stop ();
		}
	}

	public void ResetPainter()
	{
		foreach (var item in _painterCanvas)
		{
			// Erase mode is set before ResetCanvas and stays on after it.
			item.isErase = true;
			item.ResetCanvas();
		}
	}

	/// <summary>
	/// Resets the status.
	/// </summary>
	public override void ResetStatus ()
	{
	}

	/// <summary>
	/// Inits the status.
	/// </summary>
	public override void InitStatus ()
	{
	}
}
