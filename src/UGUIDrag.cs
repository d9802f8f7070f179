using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags its target with the pointer, in world space. A release sends the target back to where the
/// drag began when releaseAutoBack is set, or when the release is forced (OnEndDrag(null)). While a
/// drag with sendHoverEvent goes on, the colliders under the trigger point are sent to this object.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum DragBackEffect
    {
        NONE,
        IMMEDIATELY,
        TWEEN_MOVE,
        TOP_LEFT_QUICK
    }

    public delegate bool DragValidCheck(PointerEventData eventData);

    public event DragValidCheck DragValidCheckEvent;
    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenOverAction;

    public RectTransform dragTarget;
    public Transform triggerPos;
    public bool canDrag = true;
    public bool releaseAutoBack = true;
    public DragBackEffect backEffect = DragBackEffect.TWEEN_MOVE;
    public float backDuration = 0.3f;
    public bool sendHoverEvent;
    public string onHoverMethodName = "OnHover";
    public string onHoverOutMethodName = "OnHoverOut";

    private bool _isDragging;
    private bool _isBacking;
    // Set when the player let go while the game held the target (canDrag and releaseAutoBack off);
    // the game's own release, OnEndDrag(null), then still sends the target back.
    private bool _isHeldRelease;
    private Vector3 _originLocalPosition;
    private Vector3 _pointerOffset;

    public bool isDragging { get { return _isDragging; } }

    public Vector3 dragTargetWorldPos
    {
        get { return dragTarget.position; }
        set { dragTarget.position = value; }
    }

    void Awake()
    {
        if (!dragTarget)
        {
            dragTarget = transform as RectTransform;
        }
    }

    private Vector3 PointerWorldPos(Vector2 screenPos)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(screenPos);
        pos.z = dragTarget.position.z;
        return pos;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!canDrag || _isDragging)
        {
            return;
        }
        if (DragValidCheckEvent != null && !DragValidCheckEvent(eventData))
        {
            return;
        }
        if (!_isBacking)
        {
            _originLocalPosition = dragTarget.localPosition;
        }
        dragTarget.DOKill();
        _isBacking = false;
        _isDragging = true;
        _pointerOffset = dragTarget.position - PointerWorldPos(eventData.position);
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isDragging || !canDrag)
        {
            return;
        }
        dragTargetWorldPos = PointerWorldPos(eventData.position) + _pointerOffset;
        if (OnDragAction != null)
        {
            OnDragAction(this, eventData);
        }
    }

    /// <summary>
    /// Hover is checked every frame of a drag, so a tool held still over a target keeps reporting it.
    /// </summary>
    void Update()
    {
        if (_isDragging && sendHoverEvent)
        {
            SendHoverEvent();
        }
    }

    private void SendHoverEvent()
    {
        Transform trigger = triggerPos != null ? triggerPos : dragTarget;
        Collider2D[] colliders = Physics2D.OverlapPointAll(trigger.position);
        if (colliders.Length > 0)
        {
            gameObject.SendMessage(onHoverMethodName, colliders, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            gameObject.SendMessage(onHoverOutMethodName, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Ends the drag. eventData is null when the game forces the release; the target then goes back
    /// by backEffect even while releaseAutoBack is off, and also when the player let go first while
    /// the game held it.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_isDragging)
        {
            if (eventData == null && _isHeldRelease)
            {
                BackPosition();
            }
            return;
        }
        _isDragging = false;
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
        if (releaseAutoBack || eventData == null)
        {
            BackPosition();
        }
        else if (!canDrag)
        {
            _isHeldRelease = true;
        }
    }

    /// <summary>
    /// Sends the target back to where the drag began, by backEffect, then raises OnTweenOverAction.
    /// </summary>
    public void BackPosition()
    {
        _isHeldRelease = false;
        dragTarget.DOKill();
        if (backEffect == DragBackEffect.NONE || backEffect == DragBackEffect.IMMEDIATELY)
        {
            if (backEffect == DragBackEffect.IMMEDIATELY)
            {
                dragTarget.localPosition = _originLocalPosition;
            }
            OnBackOver();
            return;
        }
        _isBacking = true;
        float duration = backEffect == DragBackEffect.TOP_LEFT_QUICK ? backDuration / 2 : backDuration;
        dragTarget.DOLocalMove(_originLocalPosition, duration).OnComplete(OnBackOver);
    }

    private void OnBackOver()
    {
        _isBacking = false;
        if (OnTweenOverAction != null)
        {
            OnTweenOverAction(this);
        }
    }
}
