/*
 * A drag tool that enables its target colliders only while it is dragged and turns the drag's
 * hover messages into UnityEvents. OnHover matches the hovered colliders against _colliders and
 * records the match in CurrentCollider for listeners. A trigger sound loops while a match lasts;
 * OnHoverOut and drag end stop it. When _isSendHoverEventOnce is set, _sendCount limits events to
 * one per drag, and it is cleared at drag begin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;
/// <summary>
/// 碰撞触发工具
/// </summary>
public class CollisionTriggerTool : BaseTool
{
	[Header("Collision Trigger Tool")]
	public bool _isSendHoverEventOnce;
	public bool _isTriggerAll = true;
	public Collider2D[] _colliders;
	public Transform[] _arrayCollidersContainer;
	public bool _isAutoInitColliders = false;
	public ParticleSystem _draggingParticle;
	public AudioClip _triggerAudio;
	private string _triggerAudioId;
	protected int _sendCount;
	private Collider2D _currentCollider;
	//触发callback
	[SerializeField]
	protected UnityEvent _onHoverCollisions = new UnityEvent ();
	public UnityEvent OnHoverCollisions{ get { return this._onHoverCollisions; } }
	[SerializeField]
	protected UnityEvent _onHoverOutCollisions = new UnityEvent ();
	public UnityEvent OnHoverOutCollisions{ get { return this._onHoverOutCollisions; } }
	public Collider2D CurrentCollider{ get { return this._currentCollider; } }
	protected override void Start ()
	{
		base.Start ();
		// Names the two methods below as the drag's hover and hover-out callbacks.
		if (_drag) {
			_drag.sendHoverEvent = true;
			_drag.onHoverMethodName = "OnHover";
			_drag.onHoverOutMethodName = "OnHoverOut";
		}

		if (_isAutoInitColliders) {
			RefreshCollidersList ();
		}
   	}

	/// <summary>
	/// Colliders come from the containers and their children; with no containers, the existing
	/// array is kept. Either way, all colliders are left disabled until a drag begins.
	/// </summary>
	public void RefreshCollidersList ()
	{
		List<Collider2D>cols = new List<Collider2D> ();
		if (null != _arrayCollidersContainer && _arrayCollidersContainer.Length > 0) {
			for (int i = 0; i < _arrayCollidersContainer.Length; i++) {
				Collider2D[] childColliders = _arrayCollidersContainer [i].GetComponentsInChildren<Collider2D> ();
				for (int j = 0; j < childColliders.Length; j++) {
					cols.Add (childColliders [j]);
				}
			}
			_colliders = cols.ToArray ();
		}
		SetCollidersEnabled (false);
	}
    
	protected virtual void OnHover (Collider2D[] hoverObjects)
	{
		if (_isSendHoverEventOnce) {
			if (_sendCount > 0) {
				return;
			}
		}

        if (_colliders != null && _colliders.Length > 0)
        {
			bool isHover = false;
			// In trigger-all mode, the event fires for every hovered object that matches a target,
			// with CurrentCollider updated before each call. Otherwise only the first match fires.
			if (_isTriggerAll) {
				foreach (var hoverObject in hoverObjects) {
					foreach (var target in _colliders) {
						if (target == hoverObject) {
							_currentCollider = hoverObject;
							_onHoverCollisions.Invoke ();
							isHover = true;
							break;
						}
					}
				} 
			} else {
				foreach (var hoverObject in hoverObjects) {
					foreach (var target in _colliders) {
						if (target == hoverObject) {
							if (!isHover) {
								_currentCollider = hoverObject;
								_onHoverCollisions.Invoke ();
								_currentCollider = hoverObject;
							}
							isHover = true;
							break;
						} else {
							if (isHover) {
								break;
							}
						}
					}
				} 
			}
			if (isHover) {
				_sendCount++;
				// The returned id marks the sound as playing, so it is started only once while the
				// match lasts.
				if (null != _triggerAudio && string.IsNullOrEmpty(_triggerAudioId)) {
                    _triggerAudioId = AudioManager.Instance.PlayMusic (_triggerAudio, 1.0f, true,false);
				}
			} else {
				// A hover with no matching target stops the sound, just as leaving does.
				StopTriggerAudio ();
			}
		}
	}

	private void StopTriggerAudio(){
        if (null != _triggerAudio && !string.IsNullOrEmpty(_triggerAudioId))
        {
            AudioManager.Instance.StopMusicByGUID(_triggerAudioId);
            _triggerAudioId = null;
        }
	}

	protected virtual void OnHoverOut ()
	{
		if (_isSendHoverEventOnce 
			&& _sendCount > 0) {
			return;
		}

		if (_colliders != null && _colliders.Length > 0) {
			// Because hover-out also counts here, in send-once mode it blocks later hover events
			// in the same drag.
			_sendCount++;
			StopTriggerAudio ();
			_onHoverOutCollisions.Invoke ();
		}
	}

	protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolBegin (drag, eventData);
		SetCollidersEnabled (true);
		if (_draggingParticle) {
			_draggingParticle.Play ();
		}
		_onToolStart.Invoke ();
		_sendCount = 0;
	}

	protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd (drag, eventData);
		SetCollidersEnabled (false);
		if (_draggingParticle) {
			_draggingParticle.Stop ();
		}
		StopTriggerAudio ();
		_onToolEnd.Invoke ();
	}

	public override void ResetStatus ()
	{
		// With _isKeepStatus set, the colliders keep their current state.
		if (!this._isKeepStatus) {
			SetCollidersEnabled (false);
		}
	}

	public override void InitStatus ()
	{
	}

	public void ResetTarget(){
		if (null == _colliders || _colliders.Length == 0) {
			return;
		}
		foreach (var item in _colliders)
        {
            if (item)
            {
                // Each target needs a TransformInfoMark. The target is restored and reactivated
                // even outside a drag.
                item.GetComponent<TransformInfoMark>().ResetTransform();
                item.enabled = true;
                item.gameObject.SetActive(true);
            }

		}
	}

	private void SetCollidersEnabled(bool isEnabled)
	{
		if (_colliders != null && _colliders.Length > 0) {
			foreach (var item in _colliders) {
				if (item)
					item.enabled = isEnabled;
			}
		}
	}
}
