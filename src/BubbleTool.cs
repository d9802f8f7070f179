/*
 * Lets the player paint bubbles onto a fixed grid of check points, either by moving a UI hand
 * picked up with a click or by dragging the tool itself. Only the tool held in the shared static
 * _currentTool reacts in Update. Each drag step turns the pointer into a world position, and
 * AddBubble turns that into bubbles on nearby uncovered check points. Covered points build up in
 * _listCheckPoint, from which Progress and the optional painter callbacks are derived.
 * RemoveBubble and ResetStatus undo that state, and Start must run before any bubble call because
 * it creates the dictionary and loads the points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;

/// <summary>
/// 教程 Bubble 用工具
/// </summary>
public class BubbleTool : BaseTool
{
    [Space,Header("Bubble Tool Setting")]
    public ScribbleCheckData _checkData;
    /// <summary>
    /// Count of check points taken when RefreshCheckData last ran; Progress divides by it.
    /// </summary>
    int _totalCheckPoint;
    public Image _hand;
    public Transform _bubblePrefab;
    public Transform _bubbleContainer;

    [Header("Sound Effect")]
    public AudioClip _soundAddBubble;
    public AudioClip _soundRemoveBubble;
    public string _soundPathAddBubble;
    public string _soundPathRemoveBubble;

    // bubble 域
    List<Vector2> _listBubbleAreaPoint;
    /// <summary>
    /// Bubbles currently shown, keyed by the check point's "x-y" text, so each point holds at most
    /// one bubble even if the data lists it twice.
    /// </summary>
    Dictionary<string, Transform> _dicBubble;
    // hand 操作相关
    Vector3 _cacheHandPos;
    /// <summary>
    /// Set once the held pointer has travelled more than 10 pixels from _mousePressPos; until then
    /// a press paints nothing.
    /// </summary>
    bool _isMouseMoved;
    Vector3 _mousePressPos;
    /// <summary>
    /// Check points that currently carry a bubble, kept in step with _dicBubble.
    /// </summary>
    List<Vector2> _listCheckPoint = new List<Vector2>();
    [Header("Particle Effect")]
    /// <summary>
    /// 拖动时用的粒子效果
    /// </summary>
    public ParticleSystem _particleDragging;
    [Header("Painter Checker")]
    public bool _usePainterChecker;
    [Range(0f, 1f)]
    public float _checkerTargetPercentage;
    /// <summary>
    /// Stops the finish callback from repeating; cleared only when every bubble is erased or on
    /// reset.
    /// </summary>
    bool _hasSendPainterFinishCallback;
    [Header("Random Offset / Scale")]
    public float _randomOffset = 0.25f;
    public float _randomScale = 0.5f;

    [SerializeField]
    protected CallbackType.UnityEventF _onPainterPercentageCallback = new CallbackType.UnityEventF();
    [SerializeField]
    protected CallbackType.UnityEventV _onPainterFinishCallback = new CallbackType.UnityEventV();

    public float Progress
    {
        get
        {
            // With no check points this returns 0 instead of dividing by zero; otherwise 30
            // covered of 120 gives 0.25.
            if (_totalCheckPoint == 0)
            {
                return 0;
            }
            return 1f * _listCheckPoint.Count / _totalCheckPoint;
        }
    }
    public float PaintPercentage
    {
        get
        {
            // Progress measured against the target share, e.g. Progress 0.25 with target 0.5 gives
            // 0.5; it goes past 1 once the target is passed, and a target of 0 reports 0.
            if (_checkerTargetPercentage == 0)
            {
                return 0;
            }
            return Progress / _checkerTargetPercentage;
        }
    }
    public int DicBubbleCount
    {
        get
        {
            return _dicBubble.Count;
        }
    }
    public CallbackType.UnityEventF OnPainterPercentageCallback { get { return _onPainterPercentageCallback; } }

    /// <summary>
    /// 刷完后触发
    /// </summary>
    public CallbackType.UnityEventV OnPainterFinishCallback { get { return _onPainterFinishCallback; } }



    protected override void Start()
    {
        base.Start();
        if (_hand != null)
        {
            // The hand returns to this position each time the tool is picked up.
            _cacheHandPos = _hand.transform.localPosition;
        }
        // 初始化check点
        RefreshCheckData();
        // 操作相关；
        _dicBubble = new Dictionary<string, Transform>();
    }

    /// <summary>
    /// Points to the list inside _checkData rather than a copy, and does not clear bubbles already
    /// drawn.
    /// </summary>
    public void RefreshCheckData()
    {
        _listBubbleAreaPoint = _checkData.checkPoints;
        _totalCheckPoint = _listBubbleAreaPoint.Count;
    }

    /// <summary>
    /// 点击，自动查找设置的hand生成client；
    /// </summary>
    protected override void OnClickTool()
    {
        base.OnClickTool();
        if (_hand == null)
        {
            return;
        }
        // Clicking a second tool hides the previous bubble tool first, while clicking the active
        // one just puts it down.
        if (this != _currentTool)
        {
            DisableCurrentBubbleTool();
            PlayRotateAnim();
            _currentTool = this;
            _hand.gameObject.SetActive(true);
            // Last sibling is required: Update moves the hand and paints only while it stays the
            // top child of its parent.
            _hand.transform.SetAsLastSibling();
            _hand.DOKill();
            _hand.transform.localPosition = _cacheHandPos;
            // Starts fully transparent so the 0.5 s fade-in runs from zero after any earlier tween
            // is killed.
            _hand.color = new Color(1, 1, 1, 0);
            _hand.DOFade(1, 0.5f);
            if (_spritePickup != null)
            {
                _imageDefault.sprite = _spritePickup;
            }
        }
        else
        {
            DisableCurrentBubbleTool();
        }
    }

    /// <summary>
    /// 拖图开始，启粒子；
    /// </summary>
    /// <param name="drag"></param>
    /// <param name="eventData"></param>
    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (_particleDragging)
        {
            _particleDragging.Play();
        }
        // 如果没有手，设为当前工具；
        if (_hand != null)
        {
            return;
        }
        // Without a hand, starting a drag is what makes this tool current so that Update begins
        // painting.
        _currentTool = this;
    }

    /// <summary>
    /// 无什么操作；
    /// </summary>
    /// <param name="drag"></param>
    /// <param name="eventData"></param>
    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
    }

    /// <summary>
    /// 拖图结束，停粒子；
    /// </summary>
    /// <param name="drag"></param>
    /// <param name="eventData"></param>
    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        if (_particleDragging)
        {
            _particleDragging.Stop();
        }
    }

    /// <summary>
    /// 关闭同类目前激活的道具 task：
    /// </summary>
    public static void DisableCurrentBubbleTool()
    {
        // Static, so it acts on whichever bubble tool is active, not necessarily the caller.
        if (_currentTool != null && _currentTool is BubbleTool)
        {
            _currentTool.ResetAnim();
            BubbleTool tool = _currentTool as BubbleTool;
            if (tool._hand != null)
            {
                tool._hand.DOKill();
                // The hand is deactivated only after the fade ends, and the callback captures the
                // tool it belongs to.
                tool._hand.DOFade(0, 0.5f).OnComplete(delegate ()
                {
                    tool._hand.gameObject.SetActive(false);
                });
            }
            _currentTool = null;
            // The sprite is restored only when a pickup sprite had replaced it.
            if (tool._spritePickup != null)
            {
                tool._imageDefault.sprite = tool._spriteDefault;
            }
        }
    }

    /// <summary>
    /// 重置；
    /// </summary>
    public override void ResetStatus()
    {
        ResetAnim();
        if (!string.IsNullOrEmpty(_soundPathDragging))
        {
            AudioManager.Instance.StopMusicByPath(_soundPathDragging);
        }
        if (_soundDragging && !string.IsNullOrEmpty(_draggingSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(_draggingSoundId);
        }
        _imageDefault.sprite = _spriteDefault;

        // With _isKeepStatus set, sounds and sprite are reset but bubbles, progress and the hand
        // stay as they are.
        if (!_isKeepStatus)
        {
            // Indexing by childCount works here because each child is destroyed only after its
            // 0.25 s shrink, so none leave the container during the loop.
            for (int i = 0; i < _bubbleContainer.childCount; i++)
            {
                RemoveBubbleAnim(_bubbleContainer.GetChild(i));
            }
            if (_hand != null)
            {
                _hand.DOKill();
                _hand.DOFade(0, 0.5f).OnComplete(delegate ()
                {
                    _hand.gameObject.SetActive(false);
                });
            }
            // Clears the current tool if it is any bubble tool, not only this one.
            if (_currentTool != null && _currentTool is BubbleTool)
            {
                _currentTool = null;
            }
            // The covered points go with the bubbles, so Progress starts again from 0 and the
            // finish callback can fire again.
            ClearBubbleData();
            _listCheckPoint.Clear();
            _hasSendPainterFinishCallback = false;
        }
    }
    
    public override void InitStatus()
    {
        // Does nothing, so the base setup is skipped.
        return;
    }

    /// <summary>
    /// 画气泡；
    /// </summary>
    public void AddBubble(Vector3 worldPos)
    {
        // The distance test below is done in the container's local space.
        Vector2 localPos = _bubbleContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < _listBubbleAreaPoint.Count; i++)
        {
            Vector2 area = _listBubbleAreaPoint[i];
            string key = area.x + "-" + area.y;
            // The catch radius is gridSize.x hundredths of a unit, e.g. gridSize.x 50 gives 0.5;
            // one call can fill several points and plays one sound per bubble.
            if (!_dicBubble.ContainsKey(key) && Vector2.Distance(localPos, area) < _checkData.gridSize.x * 0.01f)
            {
                Transform bubble = Instantiate(_bubblePrefab);
                bubble.parent = _bubbleContainer;
                bubble.localScale = Vector3.zero;
                float posX = area.x + UnityEngine.Random.Range(-_randomOffset, _randomOffset);
                float posY = area.y + UnityEngine.Random.Range(-_randomOffset, _randomOffset);
                // Z grows with the child count so later bubbles sit at a distinct depth from
                // earlier ones.
                bubble.localPosition = new Vector3(posX, posY, _bubbleContainer.childCount * 0.01f);
                // Grows from zero to the prefab's scale ±_randomScale over 0.3 s, e.g. prefab 1
                // and 0.5 gives a size between 0.5 and 1.5.
                bubble.DOScale(_bubblePrefab.localScale.x + UnityEngine.Random.Range(-_randomScale, _randomScale), 0.3f);
                _dicBubble[key] = bubble;
                _listCheckPoint.Add(area);
                if (_soundAddBubble)
                {
                    AudioManager.Instance.PlaySoundEffect(_soundAddBubble, 1, 0);
                }
                else if (!string.IsNullOrEmpty(_soundPathAddBubble))
                {
                    AudioManager.Instance.PlaySoundEffect(_soundPathAddBubble, 1, 0);
                }
            }
        }
    }

    /// <summary>
    /// 擦除点附近的气泡；
    /// </summary>
    /// <param name="worldPos"></param>
    /// <param name="radius"></param>
    public void RemoveBubble(Vector3 worldPos, float radius)
    {
        Vector2 localPos = _bubbleContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < _listBubbleAreaPoint.Count; i++)
        {
            Vector2 area = _listBubbleAreaPoint[i];
            string key = area.x + "-" + area.y;
            // Unlike AddBubble, the caller sets the radius; each erased point leaves both the
            // dictionary and the covered list.
            if (_dicBubble.ContainsKey(key) && Vector2.Distance(localPos, area) < radius)
            {
                RemoveBubbleAnim(_dicBubble[key]);
                _dicBubble.Remove(key);
                _listCheckPoint.Remove(area);
                if (_listCheckPoint.Count == 0)
                {
                    // The finish callback may fire again only after the canvas is fully erased.
                    _hasSendPainterFinishCallback = false;
                }
            }
        }
    }

    /// <summary>
    /// 给气泡添加、取消tip动画；
    /// </summary>
    /// <param name="isTip"></param>
    public void SetBubbleTip(bool isTip)
    {
        foreach (Transform trans in _dicBubble.Values)
        {
            SpriteRenderer spriteRdr = trans.GetComponent<SpriteRenderer>();
            if (isTip)
            {
               // Loops a pink tint back and forth forever until called with false; the prefab
               // needs a SpriteRenderer.
               spriteRdr.DOColor(new Color32(255, 176, 253, 255), 1f).SetEase(Ease.Linear)
                    .SetLoops(-1,LoopType.Yoyo);
            }
            else
            {
                spriteRdr.DOKill();
                spriteRdr.color = Color.white;
            }
        }
    }

    /// <summary>
    /// 是否有已画的泡泡了；
    /// </summary>
    /// <returns></returns>
    public bool HasBubble()
    {
        return _dicBubble.Count > 0;
    }

    #region Bubble Anim
    void RemoveBubbleAnim(Transform bubble)
    {
        if (_soundRemoveBubble)
        {
            AudioManager.Instance.PlaySoundEffect(_soundRemoveBubble, 1, 0);
        }
        else if (!string.IsNullOrEmpty(_soundPathRemoveBubble))
        {
            AudioManager.Instance.PlaySoundEffect(_soundPathRemoveBubble, 1, 0);
        }
        // Kills any looping tip tint first so it does not run on a bubble that is being destroyed.
        bubble.GetComponent<SpriteRenderer>().DOKill();
        bubble.DOScale(0, 0.25f).OnComplete(delegate ()
        {
            Destroy(bubble.gameObject);
        });
    }
    #endregion

    public void ClearBubbleData()
    {
        // Only drops the dictionary entries; the bubble objects themselves are not touched here.
        _dicBubble.Clear();
    }



    private void Update()
    {
        // Input is shared by all tools, so only the current one acts on it.
        if (_currentTool != this)
        {
            return;
        }

        // 鼠标按下记录Pos，设置为当前工具；
        if (Input.GetMouseButtonDown(0))
        {
            if (null == _hand)
            {
                _currentTool = this;
            }
            // Records the press position only while no move is in progress, so the 10-pixel
            // threshold is measured from where the press began.
            if (!_isMouseMoved)
            {
                _mousePressPos = Input.mousePosition;
            }
            _onToolStart.Invoke();
            // 使用专用音效则用音效库，否则用路径；
            if (_soundStartDrag)
            {
                AudioManager.Instance.PlaySoundEffect(_soundStartDrag, 1, 0);
            }
            else if (!string.IsNullOrEmpty(_soundPathStartDrag))
            {
                AudioManager.Instance.PlaySoundEffect(_soundPathStartDrag, 1, 0);
            }
        }
        // 鼠标持续按下， 操作相关；
        if (Input.GetMouseButton(0))
        {
            // 此鼠标至少为按下状态；
            if (!_isMouseMoved && Vector3.Distance(Input.mousePosition, _mousePressPos) > 10)
            {
                // Small jitters under 10 pixels count as a plain press and paint nothing.
                _isMouseMoved = true;
            }
            // 鼠标已经有被移动则操作，即暂时只有按下则无任何动作；   这个bool是必需的；
            if (_isMouseMoved)
            {
                // Menu 中拖泡泡到转盘，根据当前按下鼠标移动距离执行 AddBubble, 
                // task里面拖泡泡，遍历draggers，挨个添加bubble；
                Vector2 localPos;
                // The hand path runs only when the pointer maps into the hand's parent rectangle
                // through the main camera; otherwise the drag path below is used.
                if (_hand && RectTransformUtility.ScreenPointToLocalPointInRectangle(_hand.transform.parent as RectTransform, Input.mousePosition, Camera.main, out localPos))
                {
                    if (_hand.transform.GetSiblingIndex() == _hand.transform.parent.childCount - 1)
                    {
                        _hand.rectTransform.anchoredPosition = localPos;
                        AddBubble(_hand.transform.position);
                    }
                }
                else
                {
                    // bubbleTool 拖动中添加气泡
                    // 从drag中取一下；
                    Vector3 dragWorldPosition;
                    if (null == _hand && _drag)
                    {
                        // 为了对int的层级绘制水珠，拖动的face是上升的， dragger非，实际的trigger已经逐层移动；
                        // 若配有triggerPos，则以triggerPos为绘制点；
                        Transform dragTrans = _drag.triggerPos != null ? _drag.triggerPos : _drag.dragTarget;
                        // A trigger point, if set, is painted from instead of the dragged object's
                        // own position.
                        dragWorldPosition = dragTrans.position;
                    }
                    else
                    {
                        // With a hand outside its rectangle, or no drag component, the pointer is
                        // mapped to world space with the main camera.
                        dragWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    }

                    AddBubble(dragWorldPosition);
                    // 有绘制时，返回刷完百分比和完成；
                    if (_usePainterChecker && !_hasSendPainterFinishCallback)
                    {
                        // Percentage and finish callbacks are sent only from this drag path, not
                        // from the hand path above.
                        OnPainterPercentageCallback.Invoke(PaintPercentage);
                        // The finish signal needs the target share and fires once, until every
                        // bubble is erased.
                        if (Progress >= _checkerTargetPercentage)
                        {
                            _hasSendPainterFinishCallback = true;
                            OnPainterFinishCallback.Invoke();
                        }
                    }
                }
            }
        }
        // 鼠标抬起时，发生偏移则结束工具；
        if (Input.GetMouseButtonUp(0))
        {
            // A press released without moving keeps the tool current; a real drag ends it and
            // Update goes idle until the tool is picked again.
            if (_isMouseMoved)
            {
                _isMouseMoved = false;
                _onToolEnd.Invoke();
                _currentTool = null;
            }
        }
    }

}
