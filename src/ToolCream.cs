/*
 * Fills a cream sprite in steps, one for each finished tool pass over a collider. Once fully
 * opaque it removes that collider, hides the touched object, marks itself done, plays the particle
 * and optional sound, and fires OnActionDone. After that the three trigger overrides ignore all
 * input.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class ToolCream : CollisionTriggerHandler {
	public SpriteRenderer _targetCream;

	private bool _isDone;
	public bool IsDone {
		get { return this._isDone; }
	}

	public GameObject _actionDoneParticle;
	public AudioClip _actionDoneSound;

	[Space]
	[SerializeField] protected UnityEvent _onActionDone = new UnityEvent();
	public UnityEvent OnActionDone{
		get { return this._onActionDone; }
	}

	private void FadeInEffect(SpriteRenderer spriteRenderer) {
		float fromAlpha = this._targetCream.color.a;
		// An already opaque cream starts no tween.
		if (1 == fromAlpha) {
			return;
		}

		// Alpha rises by 0.2 per pass and jumps to 1 once above 0.5: from 0 it goes 0.2, 0.4, then
		// 0.6 becomes 1, so three passes.
		float toAlpha = fromAlpha + 0.2f;
		if (toAlpha > 0.5f) {
			toAlpha = 1;
		}
		_targetCream.DOFade (toAlpha, 0.4f).OnComplete (() => {			
			// fade in done => fade in next time
			if (1 == toAlpha) {
				// The collider is destroyed so the object can never trigger again, with asset
				// destruction allowed.
				DestroyImmediate (spriteRenderer.GetComponent<BoxCollider2D> (), true);
				spriteRenderer.gameObject.SetActive(false);

				this._isDone = true;

				PlayTriggerParticle(this._actionDoneParticle);
				if (null != this._actionDoneSound) {
					AudioManager.Instance.PlaySoundEffect (this._actionDoneSound);
				}

				this.OnActionDone.Invoke ();
			} else {
				// When not yet full the collider is enabled again so the next pass can register.
				spriteRenderer.GetComponent<BoxCollider2D> ().enabled = true;
			}
		});
	}

	// override
	protected override void OnInAreaStart (CollisionTriggerTool tool) {
		if (this.IsDone) {
			return;
		}

		base.OnInAreaStart (tool);
	}

	protected override void OnInAreaWhile (CollisionTriggerTool tool) {
		if (this.IsDone) {
			return;
		}

		base.OnInAreaWhile (tool);
	}

	protected override void OnInAreaDone (CollisionTriggerTool tool) {
		if (this.IsDone) {
			return;
		}

		base.OnInAreaDone (tool);

		FadeInEffect (tool.CurrentCollider.GetComponent<SpriteRenderer> ());
	}
}
