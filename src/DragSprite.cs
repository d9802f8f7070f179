/*
 * Drags an object so that it follows the pointer in world space through the main camera,
 * optionally clamped to a rectangle. Each pointer or drag event is forwarded to a UnityEvent.
 * _hasMove is reset on pointer down and on drag start, and set once the object strays past
 * _detectMoveDistance on either axis. End-drag and pointer-up receive that flag, so listeners can
 * tell a tap from a real drag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(BoxCollider2D))]
public class DragSprite : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler,IPointerUpHandler,IPointerDownHandler {
    private Vector3 _positionStart;
    private Vector3 _mouseOffset; //->緩存点击UI位置和中心点的偏差
    private float _zDistanceToCamera; //->UI到摄像机的距离
    private bool _hasMove;
    
    //paramaters begin
    public float _detectMoveDistance; //->移动判定距离
    /// <summary>
    /// Rect.zero means no limit; otherwise the bounds are in world coordinates.
    /// </summary>
    public Rect _rectLimit = Rect.zero;

    public bool _isCheckCollision = true;
    //parameters end

    [System.Serializable]
    public class DragSpriteEventWithBool : UnityEvent<bool> { };

    //--> UI List
    //->Drag Begin(Detect to begin drag.)
    //->On Drag
    //->Drag End(Detect whether has been moved sprite.)
    //->Pointer Down(Detect to touch started)
    //->Pointer Up(Detect whether has been moved sprite.)
    [SerializeField]
    protected UnityEvent _onBeginDragHandler = new UnityEvent();

    [SerializeField]
    protected UnityEvent _onDragHandler = new UnityEvent();

    [SerializeField]
    protected DragSpriteEventWithBool _onEndDragHandler = new DragSpriteEventWithBool();

    [SerializeField]
    protected UnityEvent _onPointerDownHandler = new UnityEvent();

    [SerializeField]
    protected DragSpriteEventWithBool _onPointerUpHandler = new DragSpriteEventWithBool();

    //UI Property
    public UnityEvent OnBeginDragHandler
    {
        get { return _onBeginDragHandler; }
    }

    public UnityEvent OnDragHandler
    {
        get { return _onDragHandler; }
    }

    public DragSpriteEventWithBool OnEndDragHandler
    {
        get { return _onEndDragHandler; }
    }

    public UnityEvent OnPointerDownHandler
    {
        get { return _onPointerDownHandler; }
    }

    public DragSpriteEventWithBool OnPointerUpHandler
    {
        get { return _onPointerUpHandler; }
    }

    #region mono method
    void Start () {

    }

    void Update () {

    }
    #endregion

    #region My Article
    public void OnBeginDrag(PointerEventData eventData) {
        _hasMove = false;
        _positionStart = this.transform.position; //-> 记录开始拖拽前的位置

        // The object's depth from the camera lets ScreenToWorldPoint map the pointer onto the
        // object's plane.
        _zDistanceToCamera = Mathf.Abs(_positionStart.z - Camera.main.transform.position.z);
        // Keeps the grab point: an object at (1,1) grabbed at world (1.2,0.9) gets offset
        // (-0.2,0.1), so it does not jump to centre under the pointer.
        _mouseOffset = _positionStart - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,_zDistanceToCamera));
        this.OnBeginDragHandler.Invoke();
    }

    public void OnDrag(PointerEventData eventData) {
        // Uses Input.mousePosition rather than eventData, so a second touch would make the
        // position ambiguous.
        if (Input.touchCount > 1) //->触控点个数大于1，直接跳过处理
            return;

        this.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,_zDistanceToCamera)) + _mouseOffset;
        //Limited item movement.
        if (Rect.zero != _rectLimit) {
            Vector3 limitPos = this.transform.position;
            if (limitPos.x < _rectLimit.xMin) {
                limitPos.x = _rectLimit.xMin;
            }
            if (limitPos.x > _rectLimit.xMax) {
                limitPos.x = _rectLimit.xMax;
            }
            if (limitPos.y < _rectLimit.yMin) {
                limitPos.y = _rectLimit.yMin;
            }
            if (limitPos.y > _rectLimit.yMax) {
                limitPos.y = _rectLimit.yMax;
            }
            this.transform.position = limitPos;
        }
        //->判断是否发生了移动
        if (Mathf.Abs(this.transform.position.x - _positionStart.x) > _detectMoveDistance || Mathf.Abs(this.transform.position.y - _positionStart.y) > _detectMoveDistance) {
            _hasMove = true;
        }
        

        this.OnDragHandler.Invoke();
    }
    
    public void OnEndDrag(PointerEventData eventData) {
        this.OnEndDragHandler.Invoke(_hasMove);
    }
    
    public void OnPointerDown(PointerEventData eventData) {
        // Resetting here makes a press without a drag report false on pointer up.
        _hasMove = false;
        this.OnPointerDownHandler.Invoke();
    }
    
    public void OnPointerUp(PointerEventData eventData) {
        this.OnPointerUpHandler.Invoke(_hasMove);
    }
    #endregion
}
