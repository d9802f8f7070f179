/*
 * Scrollable level map. Init fits the view's vertical travel to what the screen shows, puts the
 * player marker on its saved walk point and tints each level by progress. StartScrollAnim then
 * pans across the map, reveals the next level and turns touch on. A drag pans the view and throws
 * it on release, while a short drag or a pointer-up is tested against each level's "Spot" rect. A
 * tap on an unlocked level blocks input, walks the player along the walk points to that level's
 * entry, zooms in and loads the level scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class MapScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler
{

    #region UnityEvent相关属性
    [SerializeField]
    protected CallbackType.UnityEventV _onClickShop = new CallbackType.UnityEventV();
    public CallbackType.UnityEventV OnClickShop
    {
        get
        {
            return _onClickShop;
        }
    }
    #endregion

    public CanvasScaler _canvasScaler;
    public RectTransform _view;
    /// <summary>
    /// Level nodes in map order. Each needs a child "Spot" with a child "Color" holding an Image,
    /// which the tint, tap and effect code look up by name.
    /// </summary>
    public RectTransform[] _arrayLevel;

    /// <summary>
    /// 触摸开始时位置
    /// </summary>
    private Vector3 _touchPosBegin = Vector3.zero;
    /// <summary>
    /// View position captured at drag start; drag offsets are added to it.
    /// </summary>
    private Vector2 _markViewPos;
    /// <summary>
    /// Set once a drag has moved the view more than 30 units; on release it decides between a throw
    /// and a tap test.
    /// </summary>
    private bool _isActionMove = false;
    /// <summary>
    /// 是否拖拽移动
    /// </summary>
    private bool _isDragging = false;
    /// <summary>
    /// 滑动上下限
    /// </summary>
    private float _topLimit = 0;
    /// <summary>
    /// _topLimit is the lower (negative) bound and _bottomLimit the upper one; CheckValuePosY keeps
    /// the view's y between them.
    /// </summary>
    private float _bottomLimit = 0;
    /// <summary>
    /// Same bounds for the view while zoomed by _focusScale, used only by ChangeScene.
    /// </summary>
    private float _focusTopLimit = 0;
    private float _focusBottomLimit = 0;

    /// <summary>
    /// 触摸是否有生效
    /// </summary>
    private bool _isTouchEnabled = true;
    /// <summary>
    /// 是否进入中
    /// </summary>
    private bool _enteringLevel = false;

    /// <summary>
    /// 滑动触摸的灵敏度-缩放参数
    /// </summary>
    private float _moveScale = 100;
    /// <summary>
    /// Scale the view zooms to before a level loads; it also widens the focus limits.
    /// </summary>
    private float _focusScale = 2;

    #region 粒子表现
    public ParticleSystem _tapParticle;
    public AudioClip _tapSoundEffect;
    public ParticleSystem _showEntryParticle;
    public ParticleSystem _tipEntryParticle;
    public RectTransform _walkPoint;
    public RectTransform _player;
    public RectTransform _tip;

    /// <summary>
    /// Kept so PlayTipEntryParticle can kill the previous endless loop before starting or stopping
    /// one.
    /// </summary>
    private Sequence _tipEntrySequence;
    #endregion

    public enum LEVEL_STATE
    { 
        LOCK = 0,
        READY,
        PASSED,
    }

    /// <summary>
    /// Anchored positions of the _walkPoint children in child order, rebuilt on each Init.
    /// </summary>
    private List<Vector2> _listWalkPoint = new List<Vector2>();
    /// <summary>
    /// Walk-point index for each level, read as _arrayWalkPointEntry[levelIndex - 1] in
    /// WalkToEntry; e.g. level 3 maps to walk point 4.
    /// </summary>
    private int[] _arrayWalkPointEntry = new int[7] 
    { 
        0,2,4,5,7,9,12
    };
    
    /// <summary>
    /// 高亮Level索引
    /// </summary>
    private int _hlEntryIndex = -1;
    /// <summary>
    /// Walk point the player marker stands on; loaded from GameManager.MapPlayerIndex in Init and
    /// updated when a walk finishes.
    /// </summary>
    private int _playerIndex = -1;

    /// <summary>
    /// Input gate shared by every pointer handler: it refuses while a level is being entered, while
    /// touch is off, or while more than one finger is down.
    /// </summary>
    private bool CheckTouchEnabled()
    {
        if (_enteringLevel)
        {
            return false;
        }

        if (!_isTouchEnabled)
        { 
            return false;
        }

        if (Input.touchCount > 1)
        {
            return false;
        }

        return true;
    }

    public void Init()
    {
        // Touch stays off until the final callback of StartScrollAnim turns it on.
        _isTouchEnabled = false;
        _enteringLevel = false;

        Vector2 size = _canvasScaler.referenceResolution;
        float viewH = _view.sizeDelta.y;
        float halfViewH = viewH / 2;
        //实际裁切尺寸
        float halfCutY = (size.x / Screen.width * Screen.height) / 2;

        //上下限
        _bottomLimit = halfViewH - halfCutY;
        // Continuing the example, a 3000-unit view gives _bottomLimit 1500 - 960 = 540 and
        // _topLimit -540.
        _topLimit = -halfViewH + halfCutY;
        // Focus limits use the view height multiplied by _focusScale; with scale 2 the example
        // gives 2040 and -2040.
        _focusBottomLimit = halfViewH*_focusScale - halfCutY;
        _focusTopLimit = -halfViewH*_focusScale + halfCutY;
        _view.anchoredPosition = new Vector2(0, _topLimit);

        // The saved index has to be a valid walk-point index, since it indexes _listWalkPoint
        // directly.
        _playerIndex = GameManager.Instance.MapPlayerIndex;
        _listWalkPoint.Clear();
        for (int i = 0; i < _walkPoint.childCount; i++)
        {
            _listWalkPoint.Add(_walkPoint.GetChild(i).GetComponent<RectTransform>().anchoredPosition);
        }
        _player.anchoredPosition = _listWalkPoint[_playerIndex];

        //更新level状态
        _hlEntryIndex = -1;
        // Levels before PassLevelIndex become PASSED. The one at PassLevelIndex is recorded as the
        // highlight but left LOCK here, and StartScrollAnim fades it to READY. If PassLevelIndex
        // is past the last level, no highlight is set.
        for (int i = 0; i < _arrayLevel.Length; i++)
        {
            LEVEL_STATE levelState = LEVEL_STATE.LOCK;
            if (i < GameManager.Instance.PassLevelIndex)
            {
                levelState = LEVEL_STATE.PASSED;
            }
            else if (i == GameManager.Instance.PassLevelIndex)
            {
                _hlEntryIndex = i;
            }

            EnableLevel(i, levelState);
        }
    }

    public void StartScrollAnim(CallbackType.CallbackV callback = null)
    {
        // The default target is _bottomLimit; levels 1 to 7 replace it with fixed y positions,
        // which are then clamped to the limits.
        float toY = _bottomLimit;
        //跳转位置
        if (GameManager.Instance.CurrentLevelIndex == 1)
        { 
            toY = 401;
        }
        else if (GameManager.Instance.CurrentLevelIndex == 2)
        { 
            toY = 507;
        }
        else if (GameManager.Instance.CurrentLevelIndex == 3)
        { 
            toY = 195;
        }
        else if (GameManager.Instance.CurrentLevelIndex == 4)
        { 
            toY = 0;
        }
        else if (GameManager.Instance.CurrentLevelIndex == 5)
        { 
            toY = -184;
        }
        else if (GameManager.Instance.CurrentLevelIndex == 6)
        { 
            toY = -304;
        }
        else if(GameManager.Instance.CurrentLevelIndex == 7)
        { 
            toY = -510;
        }

        // Both legs move at 300 units per second; time2 is taken after clamping, so it follows
        // the distance moved.
        float time1 = Mathf.Abs(_bottomLimit - _topLimit) / 300f;
        // Clamp toY into [_topLimit, _bottomLimit]. E.g. with limits ±540 and level 4 (toY 0),
        // time1 = 1080 / 300 = 3.6 s and time2 = 540 / 300 = 1.8 s.
        if (toY > _bottomLimit)
        { 
            toY = _bottomLimit;
        }

        if (toY < _topLimit)
        { 
            toY = _topLimit;
        }
        float time2 = Mathf.Abs(toY - _bottomLimit) / 300f;


        Sequence seq = DOTween.Sequence();
        // Pan from the start position set in Init to _bottomLimit, hold one second, then pan to
        // the level's target.
        seq.Append(_view.DOAnchorPosY(_bottomLimit, time1).SetEase(Ease.Linear)); 
        seq.AppendInterval(1); 
        seq.Append(_view.DOAnchorPosY(toY,time2).SetEase(Ease.Linear));
        // The highlight steps run only when Init found a level at PassLevelIndex.
        if (_hlEntryIndex >= 0 && _hlEntryIndex < _arrayLevel.Length)
        {
            RectTransform level = _arrayLevel[_hlEntryIndex];
            // Fade the highlighted level to READY over one second with the reveal particle; two
            // seconds later, start the pointer tip and its looping particle.
            seq.AppendCallback(() =>
            {
                EnableLevel(_hlEntryIndex, LEVEL_STATE.READY, 1);
                PlayShowEntryParticle(level);
            });
            seq.AppendInterval(2);
            seq.AppendCallback(() =>
            {
                ShowTipEntry(level);
                PlayTipEntryParticle(level, true);
            });
        }
        // Last step of the sequence: the caller's callback runs, and only then is touch turned on.
        seq.AppendCallback(() =>
        {
            if (null != callback)
            {
                callback();
            }

            _isTouchEnabled = true;
        });
    }

    #region 拖拽滑动
    /// <summary>
    /// 开始拖拽 //按下的时候调用的方法 
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!CheckTouchEnabled())
        {
            return;
        }

        _isDragging = true;
        _isActionMove = false;
        // Stops any running pan or throw tween so it does not fight the drag.
        _view.DOKill();
        _markViewPos = _view.anchoredPosition;
        // Pointer positions come from Input.mousePosition mapped to world space, not from
        // eventData.
        _touchPosBegin = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));

    }


    /// <summary>
    /// 拖拽 拖动的时候调用的方法
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!CheckTouchEnabled())
        {
            return;
        }

        Vector3 touchPosNow = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
        // World-space y movement times _moveScale is added to the start position and clamped; e.g.
        // a 0.5 world-unit move shifts the view 50 units.
        float toY = CheckValuePosY(_markViewPos.y + (touchPosNow.y - _touchPosBegin.y) * _moveScale);
        _view.anchoredPosition = new Vector2(0, toY);
        // Past 30 units the gesture counts as a drag, so release throws the view instead of
        // testing a tap.
        if (Mathf.Abs(_view.anchoredPosition.y - _markViewPos.y) > 30)
        { 
            _isActionMove = true;
        }
    }

    /// <summary>
    /// 拖拽结束 结束拖拽的时候调用的方法
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!CheckTouchEnabled())
        {
            return;
        }

        _isDragging = false;
        Vector3 endPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
        if (_isActionMove)
        {
            _isActionMove = false;
            // The throw target uses twice the total drag offset, clamped, and eases out over 1.5
            // s.
            float toY = CheckValuePosY(_markViewPos.y + (endPos.y - _touchPosBegin.y) * _moveScale * 2);
            //惯性拖拽
            _view.DOAnchorPosY(toY, 1.5f).SetEase(Ease.OutSine);

            return;
        }

        // A short drag is treated as a tap; a hit blocks further touch while the level is entered.
        if (CheckTapEntry(endPos))
        {
            _isTouchEnabled = false;
        }
    }

    private float CheckValuePosY(float toY)
    {
        if (toY > _bottomLimit)
        {
            return _bottomLimit;
        }

        if (toY < _topLimit)
        { 
            return _topLimit;
        }

        return toY;
    }

    /// <summary>
    /// Scans levels in order and acts on the first whose Spot contains the point and whose index is
    /// below CurrentLevelIndex.
    /// </summary>
    private bool CheckTapEntry(Vector3 touchPoint)
    {
        //#点击Level
        for (int i = 0; i < _arrayLevel.Length; i++)
        {
            RectTransform level = _arrayLevel[i];
            RectTransform tapArea = level.Find("Spot").GetComponent<RectTransform>();
            if (!CheckHitTapArea(tapArea ,touchPoint))
            {
                continue;
            }

            //未解锁的关卡不跳转
            if (i >= GameManager.Instance.CurrentLevelIndex)
            {
                continue;
            }

            //跳转动画
            HideTip();
            AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_ITEM_SELECT);
            // From here on every pointer handler is blocked through CheckTouchEnabled.
            _enteringLevel = true;
            // Level numbers passed on are 1-based: array index 2 becomes level 3.
            int levelIndex = i+1;
            WalkToEntry(levelIndex,()=> 
            { 
                ChangeScene(levelIndex); 
            });
            return true;
        }

        return false;
    }

    /// <summary>
    /// 检查触摸点是否在点击区域内
    /// </summary>
    /// <param name="tapArea"></param>
    /// <param name="touchPoint"></param>
    /// <returns></returns>
    private bool CheckHitTapArea(RectTransform tapArea, Vector3 touchPoint)
    {
        Vector2 tapAreaSize = tapArea.sizeDelta;
        float tapAreaHalfW = tapAreaSize.x / 2f;
        float tapAreaHalfH = tapAreaSize.y / 2.0f;

        // Maps the world point into the Spot's local space and tests it against a box of the
        // rect's size centred on the local origin, that is, the pivot.
        Vector3 localPoint = tapArea.transform.InverseTransformPoint(touchPoint);
        float localX = localPoint.x;
        float localY = localPoint.y;
        
        if (localX < -tapAreaHalfW || localX > tapAreaHalfW ||
            localY < -tapAreaHalfH || localY > tapAreaHalfH)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Zooms the view onto a set position per level, then either loads that level's scene or, for
    /// index 100, raises OnClickShop and zooms back.
    /// </summary>
    private void ChangeScene(int levelIndex)
    {
        Vector3 oldScale = _view.localScale;
        Vector2 oldPos = _view.anchoredPosition;
        Vector2 toPos = oldPos;
        if (levelIndex == 1)
        {
            toPos = new Vector2(-4,882);
        }
        else if (levelIndex == 2)
        { 
            toPos = new Vector2(373, 937);
        }
        else if (levelIndex == 3)
        {
            toPos = new Vector2(295, 328);
        }
        else if (levelIndex == 4)
        {
            toPos = new Vector2(-381, -38);
        }
        else if (levelIndex == 5)
        {
            toPos = new Vector2(262, -382);
        }
        else if (levelIndex == 6)
        {
            toPos = new Vector2(-48, -748);
        }
        else if (levelIndex == 7)
        {
            toPos = new Vector2(96, -1236);
        }

        // Clamp y to the focus limits, which allow for the view being scaled by _focusScale.
        if (toPos.y > _focusBottomLimit)
        { 
            toPos.y = _focusBottomLimit;
        }

        if (toPos.y < _focusTopLimit)
        { 
            toPos.y = _focusTopLimit;
        }

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(()=> 
        {
            _tapParticle.Play();
            AudioManager.Instance.PlaySoundEffect(_tapSoundEffect);
        });

        // Move and scale run together over two seconds because of Join.
        seq.Append(_view.DOAnchorPos(toPos, 2));
        seq.Join(_view.DOScale(new Vector3(_focusScale, _focusScale, 1), 2));

        if (levelIndex == 100)
        { 
            seq.AppendCallback(() => 
            {
                OnClickShop.Invoke();
            });

            seq.Append(_view.DOAnchorPos(oldPos, 2));
            seq.Join(_view.DOScale(oldScale, 2));
            seq.AppendCallback(() =>
            {
                _isTouchEnabled = true;
            });
        }
        else
        {
            // After a one-second hold, spawns the LoadingCustom prefab and names the next scene;
            // e.g. level 3 gives SceneLevel3.
            seq.AppendInterval(1);
            seq.AppendCallback(() =>
            {
                Loading loadingCanvas = GameObject.Instantiate(Resources.Load<Loading>("LoadingCustom"));
                loadingCanvas._nextSceneName = string.Format("SceneLevel{0}", levelIndex);
            });
        }
    }
    #endregion

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!CheckTouchEnabled())
        {
            return;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!CheckTouchEnabled())
        {
            return;
        }

        // During a drag the release is handled by OnEndDrag, so a tap is not tested twice.
        if (_isDragging)
        {
            return;
        }

        Vector3 endPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
        if (CheckTapEntry(endPos))
        {
            _isTouchEnabled = false;
        }
    }

    /// <summary>
    /// 开关关卡
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <param name="levelState"></param>
    /// <param name="fadeTime"></param>
    private void EnableLevel(int levelIndex, LEVEL_STATE levelState, float fadeTime = 0)
    {
        // Out-of-range indices are ignored, which also covers the -1 no-highlight value.
        if (levelIndex < 0 || levelIndex >= _arrayLevel.Length)
        { 
            return;
        }

        RectTransform level = _arrayLevel[levelIndex];
        // LOCK, READY and PASSED each get a fixed tint for the Spot/Color image.
        Color color = Color.white;
        if (levelState == LEVEL_STATE.LOCK)
        {
            color = new Color32(143, 143, 143, 255);
        }
        else if (levelState == LEVEL_STATE.READY)
        {
            color = new Color32(100, 63, 251, 255);
        }
        else if (levelState == LEVEL_STATE.PASSED)
        {
            color = new Color32(251, 63, 129, 255);
        }

        Image mark = level.Find("Spot").Find("Color").GetComponent<Image>();
        // A fadeTime of 0, as Init passes, sets the tint at once; any other value tweens it, as
        // StartScrollAnim does with 1 second.
        if (fadeTime == 0)
        {
            mark.color = color;
        }
        else
        {
            mark.DOColor(color, fadeTime);
        }
    }

    private void PlayShowEntryParticle(RectTransform level)
    {
        RectTransform tapArea = level.Find("Spot").GetComponent<RectTransform>();
        // Moves the shared particle to the Spot's world position before playing it.
        _showEntryParticle.GetComponent<RectTransform>().position = tapArea.position;
        _showEntryParticle.Play();

        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
    }

    private void PlayTipEntryParticle(RectTransform level, bool isPlay)
    {
        // Killing the old loop first keeps only one tip loop alive; with isPlay false the call
        // only stops it, which is how WalkToEntry calls it with a null level.
        if (null != _tipEntrySequence)
        {
            _tipEntrySequence.Kill();
        }

        if (!isPlay)
        {
            return;
        }

        RectTransform tapArea = level.Find("Spot").GetComponent<RectTransform>();
        _tipEntryParticle.GetComponent<RectTransform>().position = tapArea.position;

        _tipEntrySequence = DOTween.Sequence();
        _tipEntrySequence.AppendCallback(()=> 
        { 
            _tipEntryParticle.Play();
            AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
        });
        _tipEntrySequence.AppendInterval(4);
        // Each loop plays the particle and sound, then waits four seconds; -1 repeats until the
        // sequence is killed.
        _tipEntrySequence.SetLoops(-1);
    }

    private void ShowTipEntry(RectTransform level)
    {
        RectTransform tapArea = level.Find("Spot").GetComponent<RectTransform>();

        _tip.GetComponent<Image>().enabled = true;
        // Killing earlier tweens keeps repeated calls from stacking bobbing tweens.
        _tip.DOKill();
        // Places the tip at a world offset from the Spot, then bobs it by (20, -20) units from
        // that anchored position and back every 0.5 s.
        Vector3 pos = tapArea.position + new Vector3(0.2f, -0.15f, 0);
        _tip.position = pos;
        Vector2 oldPos = _tip.anchoredPosition;
        _tip.DOAnchorPos(oldPos + new Vector2(20,-20), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    private void HideTip()
    {
        _tip.GetComponent<Image>().enabled = false;
        _tip.DOKill();
    }

    /// <summary>
    /// Walks the player marker point by point from _playerIndex to the level's entry walk point,
    /// then runs the callback.
    /// </summary>
    private void WalkToEntry(int levelIndex,CallbackType.CallbackV callback)
    {
        int entryIndex = _arrayWalkPointEntry[levelIndex-1];
        // If the entry point is beyond the walk points found, no walk happens and the callback
        // runs at once.
        if (entryIndex >= _listWalkPoint.Count)
        {
            callback();
            return;
        }

        PlayTipEntryParticle(null, false);
        // Saved before the walk starts, so the next Init places the player at the destination.
        GameManager.Instance.MapPlayerIndex = entryIndex;

        float v = 300;
        int fromIndex = _playerIndex;
        int toIndex = entryIndex;

        Vector2 fromPos = _player.anchoredPosition;
        Sequence seq = DOTween.Sequence();
        //反向
        if (fromIndex > toIndex)
        {
            // A backward walk visits fromIndex-1 down to toIndex; each leg lasts its length / 300,
            // e.g. a 150-unit leg takes 0.5 s.
            for (int index = fromIndex-1; index >= toIndex; index--)
            { 
                Vector2 toPos = _listWalkPoint[index];
                Vector2 offset = toPos - fromPos;
                fromPos = toPos;
                float dur = Mathf.Sqrt(Mathf.Pow(offset.x, 2) + Mathf.Pow(offset.y, 2)) / v;
                seq.Append(_player.DOAnchorPos(toPos, dur).SetEase(Ease.Linear));
            }
            
        }
        else if (fromIndex < toIndex)
        {
            // A forward walk visits fromIndex+1 up to toIndex; equal indices add no legs and go
            // straight to the callback.
            for (int index = fromIndex + 1; index <= toIndex; index++)
            {
                Vector2 toPos = _listWalkPoint[index];
                Vector2 offset = toPos - fromPos;
                fromPos = toPos;
                float dur = Mathf.Sqrt(Mathf.Pow(offset.x, 2) + Mathf.Pow(offset.y, 2)) / v;
                seq.Append(_player.DOAnchorPos(toPos, dur).SetEase(Ease.Linear));
            }
        }

        seq.AppendCallback(()=> 
        {
            _playerIndex = entryIndex;
            if (null != callback)
            {
                callback();
            }
        });
    }
}
