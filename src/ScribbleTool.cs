/*
 * Drives painting on a set of RenderTexturePainter canvases, either from polled mouse input
 * (MoveFinger, handled in Update) or from a dragged UI tool (DragTool, handled by the UGUIDrag
 * overrides), with behaviour chosen by ScribbleType. Slot 0 of _arrayPainter is the main canvas
 * and slot 1 a temporary stroke canvas; ReplaceErase also treats any further slots as erase
 * frames. A stroke runs in three steps: setup (StartDragPaint or the press branch of Update),
 * repeated Drawing calls at screen positions, then end actions that commit the stroke or restore
 * the painters' flags. An optional PaintCompleteChecker follows the same positions and reports
 * progress. Once it reaches its target, it runs the end actions early and drawing stops for the
 * rest of the stroke. The static _currentTool decides which ScribbleTool answers input.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class ScribbleTool : BaseTool
{
    /// <summary>
    /// MoveFinger polls the mouse in Update and can move a finger image with the pointer; DragTool
    /// paints only from the UGUIDrag callbacks, and Update ignores it.
    /// </summary>
    public enum ScribbleMode
    {
        MoveFinger,
        DragTool,
    }

    /// <summary>
    /// In StartDragPaint, Scribble sets painters to draw, Erase and CutShape set them to erase, and
    /// DrawLine keeps each painter's flag. Replace and ReplaceErase use slots 0 and 1 as a main and
    /// temp pair that is merged at stroke end. In drag mode CutShape draws only once, when the drag
    /// ends.
    /// </summary>
    public enum ScribbleType
    {
        Scribble,
        Erase,
        Replace,
        ReplaceErase,
        DrawLine,
        CutShape,
    }

    [Space]
    [Header("Tool Type")]
    public ScribbleMode _scribbleMode;
    public ScribbleType _scribbleType;

    /// <summary>
    /// Slot 0 is the main canvas and slot 1 the temporary canvas. The Replace code indexes both
    /// without checks, so the array needs at least two entries. ReplaceErase treats every entry
    /// from index 2 on as an erase frame.
    /// </summary>
    public RenderTexturePainter[] _arrayPainter;

    [SerializeField]
    private RenderTexturePainter _mainPainter;

    [SerializeField]
    private RenderTexturePainter _tempPainter;

    [Header("Use Pen Texture")]
    public bool _usePenTexture;

    public Texture _penTexture;

    [Header("Replace Erase Texture")]
    public Texture2D _replaceEraseTexture;

    [Header("Replace Texture")]
    public bool _useLastTexture;

    public Texture2D _lastTexture;

    /// <summary>
    /// True once the pointer has moved more than 10 pixels from the press point. It gates finger
    /// following, the looped dragging sound and the whole release branch of Update, and
    /// ClearPainter uses it to end a stroke that is still running.
    /// </summary>
    [Header("Use Finger Move")]
    private bool _isFingerMoved;

    public Image _finger;

    public bool _isHideFingerInMove;

    /// <summary>
    /// Finger's local position, captured in InitTool; ShowFinger puts the finger back there each
    /// time it is shown with animation.
    /// </summary>
    private Vector3 _cacheFingerPos;
    /// <summary>
    /// Screen position of the latest press that began with no moved stroke in progress; the
    /// 10-pixel move threshold is measured from it.
    /// </summary>
    private Vector3 _mousePressPos;

    /// <summary>
    /// Lets a subclass suspend all pointer handling in Update for as long as it stays true.
    /// </summary>
    protected bool _isStopFingerTouch;

    [Header("Particle Effect")]
    public ParticleSystem _particleDragging;

    [Header("Painter Checker")]
    public bool _usePainterChecker;

    public PaintCompleteChecker _painterChecker;

    /// <summary>
    /// Coverage fraction at which the stroke counts as done. Reported progress is divided by it, so
    /// 1.0 in the percentage callback means the target was reached.
    /// </summary>
    [Range(0f, 1f)]
    public float _checkerTargetPercentage;

    /// <summary>
    /// Set when the finish callback fires and cleared only by ResetPainterChecker. The finish
    /// callback therefore fires once per checker reset, and later drag strokes are ignored until
    /// then.
    /// </summary>
    private bool _hasSendPainterCheckCallback;
    /// <summary>
    /// True when the checker has already run the end actions for the current stroke, so that
    /// release handling does not run them a second time; each stroke start clears it.
    /// </summary>
    private bool _hasDoEndDrawActions;
    // The running canvas fade, which a new ResetStatus stops before it starts its own.
    private IEnumerator _fadeOutPaintCanvas;

    [Header("Click Item Callback")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent _onCutShapeCallback = new UnityEngine.Events.UnityEvent();

    public UnityEngine.Events.UnityEvent OnCutShapeCallback { get { return _onCutShapeCallback; } }

    /// <summary>
    /// Brush scale applied by InitPainter; zero or a negative value leaves each painter's own scale
    /// unchanged.
    /// </summary>
    public float _penScale = 1f;

    /// <summary>
    /// Setting this property also writes slot 0 of _arrayPainter, keeping the field and the array
    /// in step; the array must already exist.
    /// </summary>
    public RenderTexturePainter MainPainter
    {
        get { return _mainPainter; }
        set
        {
            _mainPainter = value;
            _arrayPainter[0] = value;
        }
    }

    /// <summary>
    /// Setting this property also writes slot 1 of _arrayPainter, so the array must already have at
    /// least two slots.
    /// </summary>
    public RenderTexturePainter TempPainter
    {
        get { return _tempPainter; }
        set
        {
            _tempPainter = value;
            _arrayPainter[1] = value;
        }
    }

    /// <summary>
    /// The percentage callback receives checker progress divided by _checkerTargetPercentage; the
    /// finish callback receives the raw progress, once, when the target is reached.
    /// </summary>
    [SerializeField]
    protected CallbackType.UnityEventF _onPainterPercentageCallback = new CallbackType.UnityEventF();
    [SerializeField]
    protected CallbackType.UnityEventF _onPainterFinishCallback = new CallbackType.UnityEventF();

    public CallbackType.UnityEventF OnPainterPercentageCallback
    {
        get { return _onPainterPercentageCallback; }
    }

    public CallbackType.UnityEventF OnPainterFinishCallback
    {
        get { return _onPainterFinishCallback; }
    }

    //--------------------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        // StartCoroutine runs InitTool's setup at once, up to its first yield, so the painter
        // array and the finger position are ready before Start returns.
        StartCoroutine(InitTool());
    }
    
    public IEnumerator InitTool()
    {
        // When both serialized painters are set, the array is rebuilt with exactly those two, so
        // any inspector entries from index 2 on are dropped. Otherwise the serialized array is
        // kept as it is.
        if (null != _mainPainter && null != _tempPainter)
        {
            _arrayPainter = new RenderTexturePainter[2] { _mainPainter, _tempPainter };
        }

        if (ScribbleMode.MoveFinger == _scribbleMode && null != _finger)
        {
            _cacheFingerPos = _finger.transform.localPosition;
        }

        yield return new WaitForEndOfFrame();
    }
    
    protected override void OnClickTool()
    {
        base.OnClickTool();

        ClickAction();
    }

    public void TriggerClickTool()
    {
        OnClickTool();
    }

    /// <summary>
    /// A click on a MoveFinger tool toggles it. Selecting it plays the rotate animation,
    /// initializes painters and shows the finger. Clicking it again while it is current deselects
    /// it and fades the finger out.
    /// </summary>
    protected virtual void ClickAction()
    {
        if (ScribbleMode.DragTool == _scribbleMode)
        {
            return;
        }

        // This also runs when the current tool is this one, so a second click resets this tool's
        // animation before deselecting it.
        if (null != _currentTool && _currentTool is ScribbleTool)
        {
            _currentTool.ResetAnim();
        }

        if (this != _currentTool)
        {
            PlayRotateAnim();

            _currentTool = this;

            // Replace and ReplaceErase painters are not initialized here; their setup runs at
            // stroke start, which is also where source textures and blend factors are set.
            if (ScribbleType.Replace == _scribbleType || ScribbleType.ReplaceErase == _scribbleType)
            {

            }
            else
            {
                foreach (var painter in _arrayPainter)
                {
                    InitPainter(painter);
                }
            }

            ShowFinger();
        }
        else
        {
            _currentTool = null;
            HideFinger(null, true);
        }
    }

    /// <summary>
    /// With doAnim, the finger jumps back to its cached start position and fades from transparent
    /// to opaque over 0.5 s. DOKill first stops a running hide fade, whose completion would
    /// otherwise deactivate the finger.
    /// </summary>
    protected void ShowFinger(bool doAnim = true)
    {
        if (null == _finger)
        {
            return;
        }

        _finger.gameObject.SetActive(true);
        // Re-enables the Image that Update disables during a drag when _isHideFingerInMove is set.
        if (_isHideFingerInMove)
        {
            _finger.enabled = true;
        }
        // Drawing in Update follows the finger only while it is the last sibling, so moving it to
        // the end lets it paint.
        _finger.transform.SetAsLastSibling();

        if (doAnim)
        {
            _finger.transform.localPosition = _cacheFingerPos;
        
            _finger.DOKill();
            _finger.color = new Color(1, 1, 1, 0);
            _finger.DOFade(1, 0.5f);
        }
    }

    protected delegate void HideFingerCallback();
    
    /// <summary>
    /// The callback runs after the finger is deactivated: at the end of a 0.5 s fade with doAnim,
    /// or at once without it. If there is no finger, the method returns early and the callback
    /// never runs.
    /// </summary>
    protected void HideFinger(HideFingerCallback callback = null, bool doAnim = true)
    {
        if (null == _finger)
        {
            return;
        }

        if (doAnim)
        {
            _finger.DOKill();
            _finger.DOFade(0, 0.5f).OnComplete (() =>
                                               {
                _finger.gameObject.SetActive(false);
                if (null != callback)
                {
                    callback();
                }
            });
        }
        else
        {
            _finger.gameObject.SetActive(false);
            if (null != callback)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Deselects whichever ScribbleTool is current, resetting its animation if it is a MoveFinger
    /// tool and fading its finger out. It then clears _currentTool even when the current tool is
    /// not a ScribbleTool.
    /// </summary>
    public static void DisableCurrentScribbleTool()
    {
        if (null != _currentTool && _currentTool is ScribbleTool)
        {
            var scribble = _currentTool as ScribbleTool;
            if (ScribbleMode.MoveFinger == scribble._scribbleMode)
            {
                scribble.ResetAnim();
            }

            var finger = scribble._finger;
            if (null != finger) //关闭手指
            {
                finger.DOKill();
                finger.DOFade(0, 0.5f).OnComplete (() =>
                {
                    finger.gameObject.SetActive(false);
                });
            }
        }

        _currentTool = null;
    }

    /// <summary>
    /// Replace resets only the main painter; every other type resets the canvas of each painter in
    /// the array.
    /// </summary>
    public void ResetPainter()
    {
        if (ScribbleType.Replace == _scribbleType)
        {
            _arrayPainter[0].ResetPainter();
            return;
        }

        foreach (var painter in _arrayPainter)
        {
            painter.ResetCanvas();
        }
    }

    /// <summary>
    /// 动画完成时调用
    /// </summary>
    public void ShowScribbleComplete()
    {
        // As in ResetPainter, Replace forwards only to the main painter.
        if (ScribbleType.Replace == _scribbleType)
        {
            _arrayPainter[0].ShowScribbleComplete();
            return;
        }

        foreach (var painter in _arrayPainter)
        {
            painter.ShowScribbleComplete();
        }
    }

    public void ClearPainter()
    {
        foreach (var painter in _arrayPainter)
        {
            painter.ClearCanvas();
        }

        // Clearing during a moved finger stroke also ends that stroke on each painter and clears
        // again. It resets the moved flag so that the next press starts a fresh stroke.
        if (ScribbleMode.MoveFinger == _scribbleMode && _isFingerMoved)
        {
            _isFingerMoved = false;

            foreach (var painter in _arrayPainter)
            {
                painter.EndDraw();
                painter.ClearCanvas();
            }
        }
    }
    
    /// <summary>
    /// Sets the erase flag on every painter in the array, erase frames included.
    /// </summary>
    public void ResetPainterStatus(bool isEraser)
    {
        foreach (var painter in _arrayPainter)
        {
            painter.isErase = isEraser;
        }
    }

    /// <summary>
    /// Fades painters one after another, not together. Each initialized painter steps canvasAlpha
    /// down by 0.02 per frame: i = 0, 2, …, 98 gives 1, 0.98, …, 0.02 over 50 frames. The painter
    /// is then disposed. Uninitialized painters are skipped.
    /// </summary>
    protected IEnumerator FadeOutPaintCanvas()
    {
        foreach (var painter in _arrayPainter)
        {
            if (painter.isInited)
            {
                for(int i = 0; i < 100; i+=2)
                {
                    painter.canvasAlpha = 1 - i * 0.01f;
                    yield return new WaitForEndOfFrame();
                }

                painter.Dispose();
            }
        }
    }

    public override void ResetStatus()
    {
        base.ResetStatus();

        // Unless the tool keeps its status or is an Erase tool, its canvases fade out and are
        // disposed; in every case the current scribble tool is then disabled.
        if (!_isKeepStatus && _scribbleType != ScribbleType.Erase)
        {
            // A fade that is already running is stopped, so two fades never overlap.
            if (_fadeOutPaintCanvas != null)
            {
                StopCoroutine(_fadeOutPaintCanvas);
            }
            _fadeOutPaintCanvas = FadeOutPaintCanvas();
            StartCoroutine(_fadeOutPaintCanvas);
        }

        // This acts on whichever tool is current, which need not be this one.
        DisableCurrentScribbleTool();
    }

    public override void InitStatus()
    {
    }

    /// <summary>
    /// Init runs only once per painter. The pen texture and brush scale are reapplied on every
    /// call, and they override the painter's values only when set (a non-null texture, a positive
    /// scale).
    /// </summary>
    protected void InitPainter(RenderTexturePainter painter, string texturePath = null)
    {
        if (!painter.isInited)
        {
            painter.Init();
        }

        painter.penTex = _penTexture != null ? _penTexture : painter.penTex;
        painter.brushScale = _penScale > 0 ? _penScale : painter.brushScale;
    }

    public void SetInitPainterSpriteRenderer(string path)
    {
        // The painter is read from slot 0 when this method is called; the loaded sprite goes to
        // that painter's SpriteRenderer when the asset load calls back.
        var mainPainter = _arrayPainter[0];
        ResManager.Instance.LoadAsset(new ResManager.Asset(path), (ResManager.Asset obj) =>
        {
            mainPainter.GetComponent<SpriteRenderer>().sprite = obj.sprite;
        });
    }

    /// <summary>
    /// Indexes the array directly, so an index outside it throws IndexOutOfRangeException.
    /// </summary>
    public RenderTexturePainter getRenderTexturePainterByIndex(int index)
    {
        return _arrayPainter[index];
    }

    #region Drag
    
    /// <summary>
    /// Only for Replace: gives the main and temp painters the same source texture. It also resets
    /// the checker, so progress and the one-time finish callback start over for the new texture.
    /// </summary>
    public void SetReplaceTexture(Texture2D texture)
    {
        if (ScribbleType.Replace != _scribbleType)
        {
            return;
        }

        var mainPainter = _arrayPainter[0];
        var tempPainter = _arrayPainter[1];

        InitPainter(mainPainter);
        InitPainter(tempPainter);

        mainPainter.sourceTexture = texture;
        tempPainter.sourceTexture = texture;

        ResetPainterChecker();
    }
      
    /// <summary>
    /// Stored only when _useLastTexture is set. Stroke start then passes it to SetReplaceTexture,
    /// which itself acts only for Replace.
    /// </summary>
    public void SetBackupTexture(Texture2D texture)
    {
        if (!_useLastTexture)
        {
            return;
        }

        _lastTexture = texture;
    }
    
    /// <summary>
    /// Prepares painters for a drag stroke. For Replace and ReplaceErase, the main canvas switches
    /// to erasing and the temp canvas takes the source texture (_replaceEraseTexture for
    /// ReplaceErase); the end actions later merge the temp canvas into the main one. For other
    /// types, each painter is initialized and its erase flag set by type.
    /// </summary>
    public void StartDragPaint()
    {
        if (_particleDragging)
        {
            _particleDragging.Play();
        }

        // Makes this tool current, which DisableCurrentScribbleTool and Update rely on.
        _currentTool = this;

        if (ScribbleType.Replace == _scribbleType || ScribbleType.ReplaceErase == _scribbleType)
        {
            if (_useLastTexture && null != _lastTexture)
            {
                SetReplaceTexture(_lastTexture);
            }

            var mainPainter = _arrayPainter[0];
            var tempPainter = _arrayPainter[1];

            InitPainter(mainPainter);
            InitPainter(tempPainter);

            if (ScribbleType.ReplaceErase == _scribbleType)
            {
                tempPainter.sourceTexture = _replaceEraseTexture;
            }
            else
            {
                tempPainter.sourceTexture = mainPainter.sourceTexture;
            }

            mainPainter.isErase = true;
            
            // Alpha blending (SrcAlpha / OneMinusSrcAlpha) is set while the stroke runs; the end
            // actions switch the same material to One / Zero before the merge.
            tempPainter.canvasMat.SetFloat("_BlendSrc", (float)BlendMode.SrcAlpha);
            tempPainter.canvasMat.SetFloat("_BlendDst", (float)BlendMode.OneMinusSrcAlpha);

            // 擦除框颜色
            if (ScribbleType.ReplaceErase == _scribbleType)
            {
                // Erase frames are the painters at index 2 and above. Each is initialized and set
                // to erase for the stroke, and the end actions set them back to drawing.
                for (int i = 2; i < _arrayPainter.Length; i++)
                {
                    var eraseFrame = _arrayPainter[i];
                    InitPainter(eraseFrame);
                    eraseFrame.isErase = true;
                }
            }
        }
        else
        {
            foreach (var painter in _arrayPainter)
            {
                InitPainter(painter);

                // DrawLine keeps the painter's current flag.
                var isErase = painter.isErase;
                if (ScribbleType.Scribble == _scribbleType)
                {
                    isErase = false;
                }
                else if (ScribbleType.Erase == _scribbleType || ScribbleType.CutShape == _scribbleType)
                {
                    isErase = true;
                }

                painter.isErase = isErase;
            }
        }

        // Clearing this lets the end actions run for the new stroke.
        _hasDoEndDrawActions = false;
    }

    public void DoingDragPaint(Transform paintTool)
    {
        // Converts the tool's world position to screen space with Camera.main and draws there on
        // every painter. With _usePenTexture, each painter's vector-graphic flag is turned off for
        // the call and then restored.
        Vector3 dragScreenPos = UnityEngine.Camera.main.WorldToScreenPoint(paintTool.position);
        foreach (var painter in _arrayPainter)
        {
            var useVectorGraphic = painter.useVectorGraphic;
            if (_usePenTexture)
            {
                painter.useVectorGraphic = false;
            }
            painter.Drawing(dragScreenPos, null);
            if (_usePenTexture)
            {
                painter.useVectorGraphic = useVectorGraphic;
            }
        }

        // Update painter checker
        UpdatePainterCheckOnDrawing(dragScreenPos);
    }

    /// <summary>
    /// Reports progress left over from earlier strokes at the start of a drag, before
    /// StartDragPaint, so listeners see the current percentage at once; a negative Progress is not
    /// reported.
    /// </summary>
    private void UpdatePainterCheckOnBeginDrag ()
    {
        if ( !_painterChecker )
        {
            return;
        }

        if ( _painterChecker.Progress >= 0 )
        {
            OnPainterPercentageCallback.Invoke( _painterChecker.Progress / _checkerTargetPercentage );
        }
    }

    /// <summary>
    /// Example: with a target of 0.8 and a Progress of 0.4, the percentage callback gets 0.5. Every
    /// call reports the percentage, but the finish step below runs only on the first call that
    /// reaches the target.
    /// </summary>
    private void UpdatePainterCheckOnDrawing(Vector3 toPos)
    {
        if ( !_painterChecker )
        {
            return;
        }

        _painterChecker.Drawing(toPos, null);

        // Update the percentage.
        if ( _painterChecker.Progress >= 0 )
        {
            OnPainterPercentageCallback.Invoke( _painterChecker.Progress / _checkerTargetPercentage );
        }

        // Check the overflow, and do finish action.
        if ( !_hasSendPainterCheckCallback && _painterChecker.Progress >= _checkerTargetPercentage )
        {
            // Replace turns on isShowSource for the main painter, and the finish callback gets the
            // raw Progress after the end actions have run.
            _hasSendPainterCheckCallback = true;

            if ( ScribbleType.Replace == _scribbleType )
            {
                _arrayPainter[0].isShowSource = true;
            }

            // Marking the end actions as done before running them stops EndDragPaint and the
            // release branch of Update from running them again for this stroke. It also stops
            // Update from drawing while the button is still held.
            _hasDoEndDrawActions = true;
            DoEndDrawActions();

            OnPainterFinishCallback.Invoke( _painterChecker.Progress );
        }
    }

    /// <summary>
    /// Reset the painter.
    /// </summary>
    public void ResetPainterChecker ()
    {
        if ( !_painterChecker )
        {
            return;
        }

        _painterChecker.Reset();
        // Clearing the sent flag re-enables the drag drawing that OnDragTool stopped after the
        // finish callback.
        _hasSendPainterCheckCallback = false;
    }

    /// <summary>
    /// Ends a drag stroke: the checker's stroke ends, the end actions run unless the checker
    /// already ran them, and _onToolEnd always fires.
    /// </summary>
    public void EndDragPaint()
    {
        if ( _painterChecker )
        {
            _painterChecker.EndDraw();
        }

        if ( !_hasDoEndDrawActions )
        {
            DoEndDrawActions();
            _hasDoEndDrawActions = false;
        }

        _onToolEnd.Invoke();
    }
    #endregion

    #region UGUIDrag
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (ScribbleMode.DragTool != _scribbleMode)
        {
            return;
        }
        
        // Progress is reported before StartDragPaint initializes the painters; tools that are not
        // DragTool get only the base handling.
        UpdatePainterCheckOnBeginDrag();
        
        StartDragPaint();
    }

    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        // _drag is held by the base class; without it there is no position to paint at.
        if (ScribbleMode.DragTool != _scribbleMode || null == _drag)
        {
            return;
        }

        // CutShape paints nothing while dragging; its single draw happens in DoEndDrawActions when
        // the drag ends.
        if (ScribbleType.CutShape == _scribbleType)
        {
            return;
        }

        // Whether the painter completed.
        if ( _painterChecker && _hasSendPainterCheckCallback )
        {
            return;
        }

        // Paints at triggerPos when it is set, otherwise at the dragged object itself.
        Transform accTrans = _drag.triggerPos != null ? _drag.triggerPos : _drag.dragTarget;
        DoingDragPaint(accTrans);
    }

    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The cut-shape callback fires before the base handling, in either scribble mode, and
        // before any end actions.
        if (ScribbleType.CutShape == _scribbleType)
        {
            OnCutShapeCallback.Invoke();
        }

        base.OnDragToolEnd(drag, eventData);
        if (ScribbleMode.DragTool != _scribbleMode)
        {
            return;
        }

        EndDragPaint();
    }

    /// <summary>
    /// Finger tools go to DoEndFingerMoveAction. Drag tools end every painter's stroke, then either
    /// merge the temp canvas into the main one for Replace-like types or set the erase flags back
    /// for Erase and CutShape.
    /// </summary>
    private void DoEndDrawActions()
    {
        if (ScribbleMode.DragTool != _scribbleMode)
        {
            DoEndFingerMoveAction();
        }
        else
        {
            if (ScribbleType.CutShape == _scribbleType)
            {
                // CutShape draws once at the drop point with vector graphics off and the last
                // Drawing argument true. Afterwards each painter's flag is left true, whatever its
                // earlier value.
                Transform accTrans = _drag.triggerPos != null ? _drag.triggerPos : _drag.dragTarget;
                Vector3 dragScreenPos = UnityEngine.Camera.main.WorldToScreenPoint(accTrans.position);
                foreach (var painter in _arrayPainter)
                {
                    painter.useVectorGraphic = false;
                    painter.Drawing(dragScreenPos, null, true);
                    painter.useVectorGraphic = true;
                }
            }

            foreach (var painter in _arrayPainter)
            {
                painter.EndDraw();
            }

            if (ScribbleType.Replace == _scribbleType || ScribbleType.ReplaceErase == _scribbleType)
            {
                var mainPainter = _arrayPainter[0];
                var tempPainter = _arrayPainter[1];

                // The temp canvas material's blend factors change from alpha blending to One /
                // Zero. The main painter, set back to drawing, then calls ClickDraw at the temp
                // painter's screen position with its own render texture and that material. The
                // temp canvas is cleared afterwards for the next stroke.
                tempPainter.canvasMat.SetFloat("_BlendSrc", (float)BlendMode.One);
                tempPainter.canvasMat.SetFloat("_BlendDst", (float)BlendMode.Zero);

                mainPainter.isErase = false;
                mainPainter.ClickDraw(
                    UnityEngine.Camera.main.WorldToScreenPoint(tempPainter.transform.position),
                    UnityEngine.Camera.main,
                    mainPainter.renderTexture,
                    1.0f,
                    tempPainter.canvasMat,
                    null
                    );

                tempPainter.ClearCanvas();

                // 擦除框颜色
                if (ScribbleType.ReplaceErase == _scribbleType)
                {
                    for (int i = 2; i < _arrayPainter.Length; i++)
                    {
                        var eraseFrame = _arrayPainter[i];
                        eraseFrame.isErase = false;
                    }
                }
            }
            else if (ScribbleType.Erase == _scribbleType || ScribbleType.CutShape == _scribbleType)
            {
                foreach (var painter in _arrayPainter)
                {
                    // Erase ends with every painter drawing again. CutShape flips each flag, so
                    // painters that StartDragPaint set to erase go back to drawing.
                    var isErase = !painter.isErase;
                    if (ScribbleType.Scribble == _scribbleType)
                    {
                        isErase = true;
                    }
                    else if (ScribbleType.Erase == _scribbleType)
                    {
                        isErase = false;
                    }

                    painter.isErase = isErase;
                }
            }
        }
    }

    /// <summary>
    /// Stops the dragging particles when the drag tool's tween is over, not at release.
    /// </summary>
    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        
        if (_particleDragging)
        {
            _particleDragging.Stop();
        }
    }

    #endregion

    /// <summary>
    /// Empty hooks for subclasses. Update calls them after the press setup, on each held frame that
    /// draws, and at the end of a moved release.
    /// </summary>
    protected virtual void MouseButtonDownAction()
    {
    }

    protected virtual void MouseButtonMovingAction()
    {
    }

    protected virtual void MouseButtonUpAction()
    {
    }

    /// <summary>
    /// Finger-mode counterpart of the drag end actions. It ends every painter's stroke; for Replace
    /// and ReplaceErase it also merges the temp canvas into the main one and sets the erase frames
    /// back to drawing. Other types keep their erase flags.
    /// </summary>
    private void DoEndFingerMoveAction()
    {
        foreach (var painter in _arrayPainter)
        {
            painter.EndDraw();
        }

        if (ScribbleType.Replace == _scribbleType || ScribbleType.ReplaceErase == _scribbleType)
        {
            var mainPainter = _arrayPainter[0];
            var tempPainter = _arrayPainter[1];

            tempPainter.canvasMat.SetFloat("_BlendSrc", (float)BlendMode.One);
            tempPainter.canvasMat.SetFloat("_BlendDst", (float)BlendMode.Zero);

            mainPainter.isErase = false;
            mainPainter.ClickDraw(
                UnityEngine.Camera.main.WorldToScreenPoint(tempPainter.transform.position),
                UnityEngine.Camera.main,
                mainPainter.renderTexture,
                1.0f,
                tempPainter.canvasMat,
                null
                );

            tempPainter.ClearCanvas();

            // 擦除框颜色
            if (ScribbleType.ReplaceErase == _scribbleType)
            {
                for (int i = 2; i < _arrayPainter.Length; i++)
                {
                    var eraseFrame = _arrayPainter[i];
                    eraseFrame.isErase = false;
                }
            }
        }
    }

    /// <summary>
    /// Polls the left mouse button, only for the current MoveFinger tool, in three phases per
    /// frame: a press sets up the stroke, a hold draws, and a release after movement closes it.
    /// </summary>
    private void Update()
    {
        if (ScribbleMode.DragTool == _scribbleMode)
        {
            return;
        }

        if (_currentTool != this)
        {
            return;
        }

        //如果是拖动手指的
        if (_isStopFingerTouch)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (InputUtil.CheckMouseOnUI())
            {
                // Returning here also skips the hold and release checks for this frame.
                return;
            }

            // Setup runs only when no moved stroke is in progress.
            if (!_isFingerMoved)
            {
                _mousePressPos = Input.mousePosition;

                // DrawLine stamps one dot at the press point on each non-null painter, using that
                // painter's own brush scale.
                if (ScribbleType.DrawLine == _scribbleType)
                {
                    for (int i = 0; i < _arrayPainter.Length; ++i)
                    {
                        var painter = _arrayPainter[i];
                        if (!painter)
                            continue;

                        painter.ClickDraw(
                            _mousePressPos,
                            null,
                            null,
                            painter.brushScale,
                            null,
                            null
                        );
                    }
                }
                else if ((ScribbleType.Replace == _scribbleType || ScribbleType.ReplaceErase == _scribbleType))
                {
                    // Same Replace setup as in StartDragPaint.
                    if (_useLastTexture && null != _lastTexture)
                    {
                        SetReplaceTexture(_lastTexture);
                    }

                    var mainPainter = _arrayPainter[0];
                    var tempPainter = _arrayPainter[1];

                    InitPainter(mainPainter);
                    InitPainter(tempPainter);

                    if (ScribbleType.ReplaceErase == _scribbleType)
                    {
                        tempPainter.sourceTexture = _replaceEraseTexture;
                    }
                    else
                    {
                        tempPainter.sourceTexture = mainPainter.sourceTexture;
                    }

                    mainPainter.isErase = true;
                    tempPainter.canvasMat.SetFloat("_BlendSrc", (float)BlendMode.SrcAlpha);
                    tempPainter.canvasMat.SetFloat("_BlendDst", (float)BlendMode.OneMinusSrcAlpha);

                    // 擦除框颜色
                    if (ScribbleType.ReplaceErase == _scribbleType)
                    {
                        for (int i = 2; i < _arrayPainter.Length; i++)
                        {
                            var eraseFrame = _arrayPainter[i];
                            InitPainter(eraseFrame);
                            eraseFrame.isErase = true;
                        }
                    }
                }
            }

            // Cleared on every press, so a stroke that the checker finished earlier can draw
            // again.
            _hasDoEndDrawActions = false;

            MouseButtonDownAction();

            _onToolStart.Invoke();

            // A clip takes priority over a sound path.
            if (_soundStartDrag)
            {
                AudioManager.Instance.PlaySoundEffect(_soundStartDrag, 1.0f, 0.0f);
            }
            else if (!string.IsNullOrEmpty(_soundPathStartDrag))
            {
                AudioManager.Instance.PlaySoundEffect(_soundPathStartDrag, 1.0f, 0.0f);
            }
        }

        // Held frames draw only until the checker has run the end actions for this stroke.
        if (Input.GetMouseButton(0) && !_hasDoEndDrawActions)
        {
            // Example: for a press at (100, 100), the point (106, 108) is exactly 10 pixels away,
            // which is not over the threshold; the point (107, 108) is about 10.6 pixels away,
            // which marks the stroke as moved.
            if (!_isFingerMoved &&
                ( Vector3.Distance(Input.mousePosition, _mousePressPos) > 10f))
            {
                _isFingerMoved = true;
            }

            //拖动手指时隐藏手指图片
            if (null != _finger && _isHideFingerInMove)
            {
                _finger.DOKill();
                _finger.enabled = false;
            }

            // The looped dragging sound starts once per stroke; its id marks it as playing until
            // the release stops it.
            if (_isFingerMoved && string.IsNullOrEmpty(_draggingSoundId))
            {
                if (_soundDragging)
                {
                    _draggingSoundId = AudioManager.Instance.PlayMusic(_soundDragging, 1.0f, true, false);
                }
                else if (!string.IsNullOrEmpty(_soundPathDragging))
                {
                    _draggingSoundId = AudioManager.Instance.PlayMusic(_soundPathDragging, 1.0f, true, false);
                }
            }

            // Before the move threshold, or when there is no finger, the else branch paints
            // straight at the mouse position. After the threshold, the finger follows the mouse
            // and painting uses the finger's screen position.
            if (_isFingerMoved && _finger)
            {
                Vector2 pos;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_finger.transform.parent as RectTransform, Input.mousePosition, Camera.main, out pos))
                {
                    // Only a finger that is the last child of its parent follows the mouse and
                    // paints; otherwise this frame draws nothing.
                    if (_finger.transform.GetSiblingIndex() == _finger.transform.parent.childCount - 1)
                    {
                        _finger.rectTransform.anchoredPosition = pos;

                        Vector3 newPos = UnityEngine.Camera.main.WorldToScreenPoint(_finger.transform.position);

                        foreach (var painter in _arrayPainter)
                        {
                            painter.Drawing(
                                newPos,
                                null,
                                false
                                );
                        }

                        UpdatePainterCheckOnDrawing(newPos);
                    }
                }
            }
            else
            {
                Vector3 newPos = Input.mousePosition;

                foreach (var painter in _arrayPainter)
                {
                    painter.Drawing(
                        newPos,
                        null,
                        false
                        );
                }

                UpdatePainterCheckOnDrawing(newPos);
            }

            MouseButtonMovingAction();
        }

        // A release before the move threshold does nothing here: no end actions, no end sound and
        // no _onToolEnd.
        if (Input.GetMouseButtonUp(0) && _isFingerMoved)
        {
            if (!string.IsNullOrEmpty(_draggingSoundId))
            {
                AudioManager.Instance.StopMusicByGUID(_draggingSoundId);
                _draggingSoundId = null;
            }

            //如果是拖动手指的
            if (_isFingerMoved)
            {
                if (_soundEndDrag)
                {
                    AudioManager.Instance.PlaySoundEffect(_soundEndDrag, 1.0f, 0.0f);
                }
                else if (!string.IsNullOrEmpty(_soundPathEndDrag))
                {
                    AudioManager.Instance.PlaySoundEffect(_soundPathEndDrag, 1.0f, 0.0f);
                }

                // Cleared before the end actions so that the next press sets up a fresh stroke.
                _isFingerMoved = false;

                if ( _painterChecker )
                {
                    _painterChecker.EndDraw();
                }

                if ( !_hasDoEndDrawActions )
                {
                    DoEndFingerMoveAction();
                    _hasDoEndDrawActions = false;
                }

                MouseButtonUpAction();

                _onToolEnd.Invoke();
            }
        }
    }
}
