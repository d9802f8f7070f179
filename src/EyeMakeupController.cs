/*
 * Runs the eye makeup stage of a bench. Init prepares the eyeshadow texture and locks every tool
 * in _arrayToolObj but one, and ToolActionDone unlocks the next tool each time one finishes.
 * Switching between the color, pattern, sticker and eyelash tabs (0 to 3) stops the other tools,
 * swaps the sidebar panel and highlights the tab. The eyeshadow tool is driven through its
 * ScribbleTool and Image components, and _isToolColorSelected records whether it needs stopping.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EyeMakeupController : MonoBehaviour
{
    [Space]
    public MissionController _missionController;
    public BenchController _benchController;
    public SidebarController _sidebarController;

    [Space]
    public GameObject[] _arrayToolObj;
    /// <summary>
    /// Nothing in this class assigns this private field, so Init unlocks the first tool.
    /// </summary>
    int _benchToolUnlockIndex;

    [Space]
    public RectTransform _barItemColor;
    public RectTransform _barItemPattern;
    public RectTransform _barItemSticker;
    public RectTransform _barItemEyelash;

    [Space]
    public ToolEyeshadow _toolColor;
    bool _isToolColorSelected;
    public BaseSpriteUpdateTool _toolPattern;
    public ToolDecorations _toolSticker;
    bool _isToolStickerSelected;
    public ToolEyelash _toolEyelash;

    [Space]
    public RectTransform[] _arrayToolBackground;

    [SerializeField] protected UnityEvent _onFirstTip = new UnityEvent();
    [SerializeField] protected UnityEvent _onHideTip = new UnityEvent();
    [SerializeField] protected UnityEvent _onToolActionDone = new UnityEvent();
    [SerializeField] protected UnityEvent _onDone = new UnityEvent();

    public UnityEvent OnFirstTip
    {
        get { return _onFirstTip; }
    }

    public UnityEvent OnHideTip
    {
        get { return _onHideTip; }
    }

    public UnityEvent OnToolActionDone
    {
        get { return _onToolActionDone; }
    }

    public UnityEvent OnDone
    {
        get { return _onDone; }
    }

    /// <summary>
    /// Only the background at selectIndex shows its "Select" child image and the rest show
    /// "Normal". A missing child makes the lookup throw.
    /// </summary>
    void UpdateToolSelectState(int selectIndex)
    {
        for (int i = 0; i < _arrayToolBackground.Length; i++)
        {
            RectTransform bg = _arrayToolBackground[i];
            bg.Find("Normal").GetComponent<Image>().enabled = selectIndex == i ? false : true;
            bg.Find("Select").GetComponent<Image>().enabled = selectIndex == i ? true : false;
        }
    }

    /// <summary>
    /// The callback passed to UpdateUniquePaintTexture stores the index it receives as the
    /// eyeshadow tool's mark index, which OnPaintFinish later reports.
    /// </summary>
    public void Init()
    {
        _isToolColorSelected = false;
        _toolColor.UpdateUniquePaintTexture((int index) =>
        {
            _toolColor.SetMarkIndex(index);
        });

        LockBenchTool();
        UnlockBenchTool(_benchToolUnlockIndex);
    }

    void LockBenchTool()
    {
        for (int i = 0; i < _arrayToolObj.Length; i++)
        {
            RectTransform tool = _arrayToolObj[i].GetComponent<RectTransform>();
            _missionController.LockBenchTool(tool);
        }
    }

    void UnlockBenchTool(int index)
    {
        if (index >= _arrayToolObj.Length) { return; }

        RectTransform tool = _arrayToolObj[index].GetComponent<RectTransform>();
        _missionController.UnlockBenchTool(tool);
    }

    /// <summary>
    /// OnHideTip fires before a hide starts. The callback runs from the bench controller's
    /// completion callback, and its bool argument is ignored.
    /// </summary>
    void SetShowBenchBar(bool isShow, CallbackType.CallbackV callback)
    {
        if (!isShow)
        {
            OnHideTip.Invoke();
        }

        _benchController.SetShowBenchWithCallback(isShow, (bool argIsShow) =>
        {
            callback();
        });
    }

    public void ShowBenchBar()
    {
        SetShowBenchBar(true, () =>
        {
            // Clicks the scribble tool before ShowColorBar marks the color tool selected, so a
            // later StopToolColor issues the matching click.
            _toolColor.GetComponent<ScribbleTool>().TriggerClickTool();
            ShowColorBar();
            OnFirstTip.Invoke();
        });
    }

    /// <summary>
    /// Each paint tool is stopped before it checks whether its painting is complete. Then stickers
    /// are frozen and the bench hides before OnDone fires.
    /// </summary>
    public void OnClickClose()
    {
        StopToolColor();
        _toolColor.CheckPaintComplete();

        StopToolEyelash();
        _toolEyelash.CheckPaintComplete();

        StopToolSticker();

        SetShowBenchBar(false, () =>
        {
            OnDone.Invoke();
        });
    }

    public void ShowColorBar()
    {
        OnHideTip.Invoke();
        StopToolEyelash();
        StopToolSticker();

        // The tool's own Image stops taking raycasts while the color tab is active, and
        // StopToolColor turns them back on.
        _toolColor.GetComponent<Image>().raycastTarget = false;
        _isToolColorSelected = true;

        _sidebarController.SetShowBar(true, _barItemColor);
        UpdateToolSelectState(0);
    }

    /// <summary>
    /// The flag limits the TriggerClickTool call to times when ShowColorBar has marked the tool
    /// selected. Clearing it makes repeat stops skip the click.
    /// </summary>
    public void StopToolColor()
    {
        if (_isToolColorSelected)
        {
            _toolColor.GetComponent<ScribbleTool>().TriggerClickTool();
        }

        _isToolColorSelected = false;
        _toolColor.GetComponent<Image>().raycastTarget = true;
    }

    public void ShowPatternBar()
    {
        OnHideTip.Invoke();
        StopToolColor();
        StopToolEyelash();
        StopToolSticker();

        _sidebarController.SetShowBar(true, _barItemPattern);
        UpdateToolSelectState(1);
    }

    public void ShowStickerSidebar()
    {
        OnHideTip.Invoke();

        StopToolColor();
        StopToolEyelash();

        _toolSticker.SetItemMovable(true);
        _isToolStickerSelected = true;

        _sidebarController.SetShowBar(true, _barItemSticker);
        UpdateToolSelectState(2);
    }

    /// <summary>
    /// SetItemMovable(false) runs only if ShowStickerSidebar enabled movement, and the flag is
    /// cleared either way.
    /// </summary>
    public void StopToolSticker()
    {
        if (_isToolStickerSelected)
        {
            _toolSticker.SetItemMovable(false);
        }

        _isToolStickerSelected = false;
    }

    public void ShowEyelashBar()
    {
        OnHideTip.Invoke();
        StopToolColor();
        StopToolSticker();

        _sidebarController.SetShowBar(true, _barItemEyelash);
        UpdateToolSelectState(3);
    }

    public void StopToolEyelash()
    {
        _toolEyelash.SetToolEnabled(false);
    }

    /// <summary>
    /// With four tools, finishing index 3 gives 4, which equals Length, so OnToolActionDone fires
    /// and index 3 is unlocked again. An unknown tool leaves toolIndex at 0 and re-unlocks the
    /// first tool.
    /// </summary>
    public void ToolActionDone(GameObject tool)
    {
        int toolIndex = 0;

        // find same tool in array then set index to next one
        for (int i = 0; i < _arrayToolObj.Length; i++)
        {
            if (tool == _arrayToolObj[i])
            {
                toolIndex = i + 1;
                break;
            }
        }

        if (toolIndex == _arrayToolObj.Length)
        {
            OnToolActionDone.Invoke();
            toolIndex = _arrayToolObj.Length - 1;
        }

        UnlockBenchTool(toolIndex);
    }
}
