/*
 * Runs the blusher stage of a makeup bench. Init locks every tool in _arrayToolObj through the
 * mission controller and unlocks one, and ToolActionDone unlocks the next tool each time one
 * finishes. Opening the color, pattern or sticker panel stops the other tools, swaps the sidebar
 * panel and highlights tab 0, 1 or 2. ShowBenchBar and OnClickClose open and close the bench and
 * raise the tip and done events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BlusherController : MonoBehaviour
{
    [Space]
    public MissionController _missionController;
    public BenchController _benchController;
    public SidebarController _sidebarController;

    [Space]
    public GameObject[] _arrayToolObj;
    /// <summary>
    /// Nothing in this class assigns this private field, so it stays 0 and Init unlocks only the
    /// first tool.
    /// </summary>
    int _benchToolUnlockIndex;

    [Space]
    public RectTransform _barItemColor;
    public RectTransform _barItemPattern;
    public RectTransform _barItemSticker;

    [Space]
    public ToolBlusher _toolColor;
    public BaseSpriteUpdateTool _toolPattern;
    public ToolDecorations _toolSticker;
    bool _isToolStickerSelected;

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
    /// Turns on the "Select" image of the background at selectIndex and the "Normal" image of all
    /// the others. Each background needs both children with an Image, or the lookup throws.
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

    public void Init()
    {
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
    /// OnHideTip fires before a hide starts. The caller's callback runs from the bench controller's
    /// completion callback, and the bool that callback receives is ignored.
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
        // ShowColorBar raises OnHideTip, so OnFirstTip is raised after it and the hide comes
        // before the tip.
        SetShowBenchBar(true, () =>
        {
            ShowColorBar();
            OnFirstTip.Invoke();
        });
    }

    public void OnClickClose()
    {
        StopToolColor();
        _toolColor.CheckPaintComplete();

        StopToolSticker();

        SetShowBenchBar(false, () =>
        {
            OnDone.Invoke();
        });
    }

    public void ShowColorBar()
    {
        OnHideTip.Invoke();

        StopToolColor();
        StopToolSticker();

        _sidebarController.SetShowBar(true, _barItemColor);
        UpdateToolSelectState(0);
    }

    public void StopToolColor()
    {
        _toolColor.SetToolEnabled(false);
    }

    public void ShowPatternBar()
    {
        OnHideTip.Invoke();

        StopToolColor();
        StopToolSticker();

        _sidebarController.SetShowBar(true, _barItemPattern);
        UpdateToolSelectState(1);
    }

    public void ShowStickerSidebar()
    {
        OnHideTip.Invoke();

        StopToolColor();

        _toolSticker.SetItemMovable(true);
        _isToolStickerSelected = true;

        _sidebarController.SetShowBar(true, _barItemSticker);
        UpdateToolSelectState(2);
    }

    /// <summary>
    /// The flag means SetItemMovable(false) is called only after ShowStickerSidebar made stickers
    /// movable. Clearing it turns a second stop into a no-op.
    /// </summary>
    public void StopToolSticker()
    {
        if (_isToolStickerSelected)
        {
            _toolSticker.SetItemMovable(false);
        }

        _isToolStickerSelected = false;
    }

    /// <summary>
    /// Unlocks the tool that follows the one reported done. With three tools, finishing index 1
    /// unlocks index 2. Finishing index 2 gives 3, which equals Length, so OnToolActionDone fires
    /// and index 2 is unlocked again. A tool not found in the array leaves toolIndex at 0 and
    /// re-unlocks the first tool.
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
