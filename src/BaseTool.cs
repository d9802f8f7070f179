/*
 * A UI tool that can be clicked or dragged, sharing pointer gestures between its own UGUIDrag and
 * an enclosing PageView. Start caches the image's default pose and sprites and subscribes to the
 * UGUIDrag callbacks, which then drive OnDragToolBegin, OnDragTool, OnDragToolEnd and
 * OnDragToolTweenOver to swap sprites, fade the shadow, play sounds and voice lines, and raise the
 * UnityEvents. The EventSystem handlers OnBeginDrag, OnDrag and OnEndDrag use _isDown and
 * _isDragTool to decide whether a gesture scrolls the page or moves the tool. While _isDragTool is
 * set, IsRaycastLocationValid makes this graphic fail raycasts. Clicks unlock a locked item, or
 * else play the jump animation and raise OnToolClick.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BaseTool : MonoBehaviour, IPointerClickHandler, 
	IBeginDragHandler, IDragHandler, IEndDragHandler, ICanvasRaycastFilter
{
	public bool _isKeepStatus = false;  //是否完成一次拖动工具后保持第二次拖动的状态值

	#region Sprite 配置

	[Header("Tool")]
	public Image _imageDefault;
	public Image _imageShadow;

	public Sprite _spritePickup;
	/// <summary>
	/// Captured from _imageDefault in Start, and restored in OnDragToolTweenOver when a pickup
	/// sprite was used.
	/// </summary>
	protected Sprite _spriteDefault;

	[Header("Bottle")]
	public Image _bottleImageDefault;
	public Image _bottleImageShadow;

	public Sprite _bottleSpriteSelected;
	protected Sprite _bottleSpriteDefault;        

	#endregion

	#region 边缘翻转配置
	[Header("Edge Flip")]
	public bool _isCanEdgeFlip;
	#endregion

	#region 边界限制配置
	[Header("Drag Area Restrict")]
	public bool _isRestrict;
	#endregion
	
	#region 音效资源配置

	[Header("Sound AudioClip")]
	public AudioClip _soundClick;
	public AudioClip _soundStartDrag;
	public AudioClip _soundDragging;
	public AudioClip _soundEndDrag;
	public bool _setSoundPath;
	public string _soundPathClick;
	public string _soundPathStartDrag;
	public string _soundPathDragging;
	public string _soundPathEndDrag;

	#endregion

	#region 语音文件配置
	[Header("VO AudioClip")]
	public bool _hasVO;
	/// <summary>
	/// Each voice flag makes its clip play at most once per instance, because nothing in this class
	/// clears it.
	/// </summary>
	protected bool _hasPlayVOTouchBegin;
	public AudioClip _voTouchBegin;
	protected bool _hasPlayVODone;
	public AudioClip _voDone;
	#endregion

	#region 提示配置
	[Header("Tips")]
	public bool _hasTip;
	public GameObject _tipDragDestroy;
	public GameObject _tipDragging;
	#endregion

	#region 动画配置
	[Header("Click Anim")]
	public bool _isClickAnimEnabled = true;
	public float _jumpHeight = 25f;
	public float _rotateAngle = 15f;
	#endregion

	#region 边界限制
	/// <summary>
	/// Distance in screen pixels from the left or right screen edge. FlipTool compares it with
	/// Input.mousePosition.x.
	/// </summary>
	public float _edgeDistance = 20f;
	/// <summary>
	/// Spans x from -3.84 to 3.84 and y from -3 to 5 in world units. DragAreaRestrict clamps the
	/// drag target into this area.
	/// </summary>
	public Rect _dragArea = new Rect(-3.84f, -3f, 7.68f, 8f);
	#endregion

	#region 事件回调

	#region
	[SerializeField]
	protected UnityEvent _onToolPreStart = new UnityEvent ();
	[SerializeField]
	protected UnityEvent _onToolStart = new UnityEvent ();
	[SerializeField]
	protected UnityEvent _onToolEnd = new UnityEvent ();
	[SerializeField]
	protected UnityEvent _onToolClick = new UnityEvent ();
	#endregion

	public UnityEvent OnToolPreStart { get { return _onToolPreStart; } }
	public UnityEvent OnToolStart { get { return _onToolStart; } }
	public UnityEvent OnToolEnd { get { return _onToolEnd; } }
	public UnityEvent OnToolClick { get { return _onToolClick; } }

	#endregion

	#region 私有变量
	public bool _autoPlaySoundEffect = true;
	protected Vector3 _cacheScale = Vector3.zero;
	protected Vector3 _cacheDefaultPosition = Vector3.zero;
	protected Vector3 _cacheDefaultRotation = Vector3.zero;
	protected UGUIDrag _drag;
	protected PageView _pageView;
	/// <summary>
	/// GUID returned by PlayMusic for the looping dragging sound. StopDraggingSound stops it and
	/// clears it to null.
	/// </summary>
	protected string _draggingSoundId;

	//锁相关
	protected Image _imageLock;

	//分组管理
	BaseTool _groupTool = null;

	#region 言语
	//当次是在拖动操作中
	protected bool _isDragTool = false;
	/// <summary>
	/// Set by OnBeginDrag and checked by OnDrag. It is cleared by OnEndDrag only when a PageView is
	/// present, and by SetDragEnabled(false).
	/// </summary>
	protected bool _isDown = false;
	#endregion

    #endregion

	#region 静态变量

	public static BaseTool _currentTool = null;

	#endregion

	#region 访问器

	public UGUIDrag Drag { get { return _drag; } }

	#region 锁访问器

	public Image ImageLock { get { return _imageLock; } set { _imageLock = value; } }

	#endregion

	public BaseTool GroupTool { get { return _groupTool; } set { _groupTool = value; } }

	/// <summary>
	/// Suppresses the end-drag sound for one drag end and then resets itself. It is only read when
	/// _autoPlaySoundEffect is true.
	/// </summary>
	bool _isSkipEndDragSoundOnce = false;
	public bool IsSkipEndDragSoundOnce { get { return _isSkipEndDragSoundOnce; } set { _isSkipEndDragSoundOnce = value; } }

	#endregion

	protected virtual void Start()
	{
		if (_imageDefault)
		{
			_cacheDefaultPosition = _imageDefault.rectTransform.anchoredPosition;
			_cacheScale = _imageDefault.transform.localScale;
			_cacheDefaultRotation = _imageDefault.transform.localEulerAngles;
            _spriteDefault = _imageDefault.sprite;
		}

		if (_bottleImageDefault)
		{
			_bottleSpriteDefault = _bottleImageDefault.sprite;
		}
		
		_pageView = GetComponentInParent<PageView>(); //是否是page页工具
		
		_drag = GetComponent<UGUIDrag>();      //Handle自身是否有接受拖动事件的组件

		// Without a UGUIDrag, none of the tool-drag callbacks run, and OnDrag forwards all
		// movement to the PageView.
		if (_drag)
		{
			_drag.DragValidCheckEvent += DragValidCheck;
			_drag.OnBeginDragAction += OnDragToolBegin;
			_drag.OnDragAction += OnDragTool;
			_drag.OnEndDragAction += OnDragToolEnd;
			_drag.OnTweenOverAction += OnDragToolTweenOver;
		}
	}
    //拽动道具，方向垂直屏幕向上
    protected virtual bool DragValidCheck(PointerEventData eventData)
    {
        // The angle runs from the current position back to the press point and is negated, so
        // straight up gives 90, up-left at 45 degrees gives 45, and straight right gives -180.
        // With the window 30 to 150 and delta.y > 0, only a pull within 60 degrees of vertical
        // that is still moving up passes.
        float angle = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * 180 / Mathf.PI;
        if (eventData.delta.y > 0 && angle > 30 && angle < 150)// y方向有位移并且实际移动的角度在上方60度范围内
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// 初始化工具的状态
	/// </summary>
	public virtual void InitStatus()
	{
	}

	/// <summary>
	/// 拖拽tool之前复原状态，主要用于侧边栏的tool
	/// </summary>
	public virtual void ResetStatus()
	{
		if (_bottleSpriteSelected)
		{
			// Needs _bottleImageDefault to be assigned whenever _bottleSpriteSelected is set.
			_bottleImageDefault.sprite = _bottleSpriteDefault;
		}
	}

	protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
	{
		// PreStart fires before any visual or sound change, and OnToolStart fires at the end,
		// after them.
		_onToolPreStart.Invoke ();

		if (_tipDragDestroy)
		{
			// The tip is destroyed on the first drag start, so it never reappears.
			Destroy(_tipDragDestroy);
		}
		if (_tipDragging)
		{
			_tipDragging.SetActive(true);
		}

		if (_spritePickup)
		{
			_imageDefault.sprite = _spritePickup;
			_imageDefault.SetNativeSize();
		}

		if (_imageShadow)
		{
			// DOKill stops any running shadow tween, such as the jump flicker, so the fade-out is
			// not overridden.
			_imageShadow.DOKill();
			_imageShadow.DOFade(0, 0.1f);
		}

		if (_bottleSpriteSelected && _bottleImageDefault.sprite != _bottleSpriteSelected)
		{
			_bottleImageDefault.sprite = _bottleSpriteSelected;
		}
		_isDragTool = true;

        if (_autoPlaySoundEffect) {
			// For each sound a clip takes precedence over its path string, and an empty path plays
			// nothing.
			if (_soundStartDrag) {
				AudioManager.Instance.PlaySoundEffect (_soundStartDrag);
			} else if(!string.IsNullOrEmpty(_soundPathStartDrag)) {
				AudioManager.Instance.PlaySoundEffect (_soundPathStartDrag);
			}
			if (_soundDragging) {
				// The dragging sound runs as looping music so that its GUID can stop it at drag
				// end.
				_draggingSoundId = AudioManager.Instance.PlayMusic (_soundDragging, 1, true, false);
			} else if(!string.IsNullOrEmpty(_soundPathDragging)) {
				_draggingSoundId = AudioManager.Instance.PlayMusic (_soundPathDragging, 1, true, false);
			}
		}

		if (_voTouchBegin && !_hasPlayVOTouchBegin)
		{
			AudioManager.Instance.PlaySoundEffect(_voTouchBegin);
			_hasPlayVOTouchBegin = true;
		}

		_onToolStart.Invoke ();
	}

	protected virtual void OnDragTool(UGUIDrag drag, PointerEventData eventData)
	{
		DragAreaRestrict();

		FlipTool();
	}

	/// <summary>
	/// 拖拽范围限制
	/// </summary>
	protected virtual void DragAreaRestrict()
	{
		if (_isRestrict && _isDragTool)
		{
			// Each axis is clamped on its own, and the result is written back. For example, x = 5
			// becomes 3.84 with the default area, and y stays as it is if it is already inside the
			// area.
			var position = _drag.dragTargetWorldPos;

			if (position.x < _dragArea.xMin)
			{
				position.x = _dragArea.xMin;
			}
			else if (position.x > _dragArea.xMax)
			{
				position.x = _dragArea.xMax;
			}

			if (position.y < _dragArea.yMin)
			{
				position.y = _dragArea.yMin;
			}
			else if (position.y > _dragArea.yMax)
			{
				position.y = _dragArea.yMax;
			}

			_drag.dragTargetWorldPos = position;
		}
	}

	protected virtual void FlipTool()
	{
		if (_isCanEdgeFlip)
		{
			if (Input.mousePosition.x < _edgeDistance)
			{
				// Near the left edge the image is mirrored by negating the cached x scale. Near
				// the right edge the cached scale is restored, and in between the current facing
				// is kept.
				_imageDefault.transform.localScale = new Vector3(-_cacheScale.x, _cacheScale.y, _cacheScale.z);
			}
			else if (Input.mousePosition.x > Screen.width - _edgeDistance)
			{
				_imageDefault.transform.localScale = _cacheScale;
			}
		}
	}

	protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
	{
		if (_tipDragging)
		{
			_tipDragging.SetActive(false);
		}

		// The flag stays true after release until OnDragToolTweenOver clears it, so raycasts on
		// this graphic stay blocked while the tool tweens back.
		_isDragTool = true;
		if (_pageView)
		{
			// Re-settles the PageView on its current page after the tool is released.
			_pageView.GotoPage(_pageView.currentPage, true);
		}
		if (_autoPlaySoundEffect)
		{
			if (!_isSkipEndDragSoundOnce)
			{
				if (_soundEndDrag) {
					AudioManager.Instance.PlaySoundEffect (_soundEndDrag);
				} else if(!string.IsNullOrEmpty (_soundPathEndDrag)) {
					AudioManager.Instance.PlaySoundEffect (_soundPathEndDrag);
				}
			}
			else
			{
				IsSkipEndDragSoundOnce = false;
			}

			// The dragging sound is stopped only under _autoPlaySoundEffect, the same condition
			// under which it was started.
			StopDraggingSound ();
		}

		if (_voDone && !_hasPlayVODone)
		{
			AudioManager.Instance.PlaySoundEffect(_voDone);
			_hasPlayVODone = true;
		}
	}

	public void StopDraggingSound()
	{
		if (!string.IsNullOrEmpty (_draggingSoundId)) {
			AudioManager.Instance.StopMusicByGUID (_draggingSoundId);
			_draggingSoundId = null;
		}
	}

	protected virtual void OnDragToolTweenOver(UGUIDrag drag)
	{
		if (_spritePickup)
		{
			_imageDefault.sprite = _spriteDefault;
			_imageDefault.SetNativeSize();
		}

		if (_imageShadow)
		{
			_imageShadow.DOFade(1, 0.5f);
		}
		if(_bottleSpriteSelected)
		{
			_bottleImageDefault.sprite = _bottleSpriteDefault;
		}
		_isDragTool = false; 
	}

	public virtual void OnPointerClick(PointerEventData eventData)
	{
        // If a locked LockItemKit is present, the click only unlocks it and returns, with no
        // animation, sound or click event.
        if (null != _drag)
        {
            //处理有锁玩具的情况，解锁判断
            if (_drag.GetComponent<LockItemKit>())
            {
                if (_drag.GetComponent<LockItemKit>().IsLock())
                {
                    _drag.GetComponent<LockItemKit>().Unlock();
                    return;
                }
            }

        }

		// Counts as a click when no drag is active. It also counts when a drag is active but the
		// last frame moved under 1.1 pixels and the total drift from the press point is under 12
		// pixels, so an 8-pixel drift still counts as a click.
		if (!eventData.dragging || (eventData.delta.magnitude < 1.1f && Vector2.Distance(eventData.pressPosition, eventData.position) < 12f))
		{
			// PlayJumpAnim disables the UGUIDrag until the jump ends, so clicks during a jump do
			// not restart it.
			if (_drag && _drag.enabled && _isClickAnimEnabled)
			{
				PlayJumpAnim();
			}
			if (_soundClick)
			{
				AudioManager.Instance.PlaySoundEffect(_soundClick);
			}
			else if(!string.IsNullOrEmpty(_soundPathClick))
			{
				AudioManager.Instance.PlaySoundEffect(_soundPathClick);
			}
			OnClickTool();
		}
		if (_pageView)
		{
			// The PageView gets OnEndDrag on every click, whether or not the click test passed.
			_pageView.OnEndDrag(eventData);
		}
		if (_bottleSpriteSelected)
		{
			_bottleImageDefault.sprite = _bottleSpriteSelected;
		}
	}

	protected virtual void OnClickTool()
	{
		_onToolClick.Invoke ();
	}

    /// <summary>
    /// 工具开始被拖动到的时候所传入的参数是pointerPress，而不是pointerDrag
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnBeginDrag(PointerEventData eventData)
	{
		// Ignores a second begin until _isDown is cleared.
		if(_isDown)
		{
			return;
		}
		_isDown = true;
		
		if(_pageView)
		{
			_pageView.OnBeginDrag(eventData);
		}
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		if(!_isDown)
		{
			return;
		}
		if(!_drag)
		{
			// With no UGUIDrag, every movement scrolls the page and the tool-drag flag is cleared.
			_isDragTool = false;
			if(_pageView)
			{
				_pageView.OnDrag(eventData);
			}
			return;
		}
        float angle = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * 180 / Mathf.PI;
		// Upward pulls belong to the tool's own drag, so the page is not scrolled and the tool-drag
		// flag is kept.
		if (eventData.delta.y > 0 && angle > 30 && angle < 150) // y方向有位移并且实际移动的角度在上方60度范围内
		{
			// Upward pulls are left to the tool's own drag, so the page is not scrolled and the
			// tool-drag flag is kept.
			return;
		}
		// The page scrolls only while UGUIDrag has not taken the gesture, and after that
		// _isDragTool mirrors drag.isDragging.
		if (!_drag.isDragging && _pageView)
		{
			_pageView.OnDrag(eventData);
		}
		_isDragTool = _drag.isDragging;
	}

    /// <summary>
    /// 工具开始拖动到移动边界reset时拖动对象为该脚本对象所在物体，而非工具拖拽托盘等父级UI容器结构
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnEndDrag(PointerEventData eventData)
	{
		if(_pageView)
		{
			// After a tool drag the page is re-settled; otherwise the page finishes its own drag.
			if(_isDragTool)
			{
				_pageView.GotoPage(_pageView.currentPage, true);
			}else{
				_pageView.OnEndDrag(eventData);
			}
			_isDown = false;
		}
	}

	public virtual void PlayJumpAnim()
	{
		if (_drag)
		{
			// Dragging and this component stay disabled for the four 0.1-second steps, and
			// OnComplete enables both again.
			_drag.enabled = false;
		}
		enabled = false;

		// With a cached y of 0 and _jumpHeight of 25, the image moves to 25, 0, 12.5 and then 0.
		float heightY = _cacheDefaultPosition.y;
		var aniSeq = DOTween.Sequence();
		aniSeq.Append(_imageDefault.rectTransform.DOLocalMoveY(heightY + _jumpHeight, 0.1f));
		aniSeq.Append(_imageDefault.rectTransform.DOLocalMoveY(heightY, 0.1f));
		aniSeq.Append(_imageDefault.rectTransform.DOLocalMoveY(heightY + _jumpHeight / 2, 0.1f));
		aniSeq.Append(_imageDefault.rectTransform.DOLocalMoveY(heightY, 0.1f));
		aniSeq.OnComplete(() =>
		  {
			if (_drag)
			{
				_drag.enabled = true;
			}
			enabled = true;
		});
		aniSeq.Play();

		if (_imageShadow)
		{
			var aniShadowSeq = DOTween.Sequence();
			// The shadow dips to 0.2 alpha and returns to 1 in step with each hop.
			aniShadowSeq.Append(_imageShadow.DOFade(0.2f, 0.1f));
			aniShadowSeq.Append(_imageShadow.DOFade(1f, 0.1f));
			aniShadowSeq.Append(_imageShadow.DOFade(0.2f, 0.1f));
			aniShadowSeq.Append(_imageShadow.DOFade(1f, 0.1f));
			aniShadowSeq.Play();
		}
	}

	public virtual void PlayRotateAnim()
	{
		if (null == _imageDefault)
		{
			return;
		}

		// DOKill cancels any earlier tween on the transform, including an endless rotate loop,
		// before the new one starts.
		_imageDefault.rectTransform.DOKill();
		_imageDefault.rectTransform.DOAnchorPosY(_cacheDefaultPosition.y + _jumpHeight, 0.5f);
		_imageDefault.rectTransform.DOLocalRotate(new Vector3(0, 0, _rotateAngle), 0.25f).OnComplete(
			() => {
				// After tilting to +_rotateAngle in 0.25 seconds, the image swings between the two
				// angles every 0.5 seconds without end, until DOKill stops it, for example in
				// ResetAnim.
				_imageDefault.rectTransform.DOLocalRotate(new Vector3(0, 0, -_rotateAngle), 0.5f).SetEase(Ease.Linear)
					.SetLoops(-1, LoopType.Yoyo);
			});

		if (_imageShadow)
		{
			_imageShadow.DOKill();
			_imageShadow.DOFade(0, 0.5f);
		}
	}
	
    public virtual void ResetAnim()
	{
		if (null == _imageDefault)
		{
			return;
		}

		_imageDefault.rectTransform.DOKill();
		// Tweens position, rotation and scale back to the values cached in Start.
		_imageDefault.rectTransform.DOAnchorPos(_cacheDefaultPosition, 0.5f);
		_imageDefault.rectTransform.DOLocalRotate(_cacheDefaultRotation, 0.25f);
        _imageDefault.rectTransform.DOScale(_cacheScale, 0.5f); // 新增changeType类型类工具，需要额外重置由该类型工具引起的缩放改变值

		if (_imageShadow)
		{
            _imageShadow.DOKill();
            _imageShadow.DOFade(1, 0.5f);
		}
	}

	public virtual void SetTouchEnabled(bool isEnabled)
	{
		// Needs a Graphic on the same GameObject. SetTouchEnabled and GetTouchEnabled use it to
		// switch pointer hits on or off.
		GetComponent<Graphic>().raycastTarget = isEnabled;
	}

	public bool GetTouchEnabled()
	{
		return GetComponent<Graphic>().raycastTarget;
	}

	/// <summary>
	/// 设置工具是否可拖动
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public virtual void SetDragEnabled(bool isEnabled)
	{
		if(!isEnabled)
		{
			// _isDown is cleared even when there is no UGUIDrag, so OnDrag ignores movement until
			// the next begin.
			_isDown = false;
		}
		if (!_drag)
		{
			return;
		}
		_drag.canDrag = isEnabled;
	}


	/// <summary>
	/// 工具开始被拖动时 raycastTarget 的返回值确定的相关规则：
	/// true: target的光投射碰撞块仍然会检测到 eventData，基本发生在点击事件中
	/// false: target的光投射碰撞块无法检测到 eventData 标识为START(不是RAYCAST)，基本发生在拖动事件中
	/// </summary>
	/// <param name="sp"></param>
	/// <param name="eventCamera"></param>
	/// <returns></returns>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		// While the tool-drag flag is set, this graphic fails raycasts, so pointer hits go to
		// whatever lies beneath it.
		return !_isDragTool;
	}


	//取消拖拽
	public void CancelDrag()
	{
		// Needs _drag to be assigned. After cancelling, canDrag stays false until
		// SetDragEnabled(true) is called.
		if (_drag.isDragging)
		{
			SetDragEnabled(false);
			_drag.BackPosition();
		}
	}


}
