/*
 * Coordinates the wax step. When the cream step finishes, OnCreamDone swaps the on-screen slots of
 * the cream and paper tools. ShowTip and HideTip control a bobbing pointer placed at a fixed spot.
 */
using UnityEngine;
using DG.Tweening;

public class ToolWax : MonoBehaviour {

    public ToolCream _toolCream;
    public ToolPaper _toolPaper;

    public Transform _tip;

    public void OnCreamDone() {

        var posTemp = _toolCream.GetComponent<RectTransform>().anchoredPosition;

        _toolCream.GetComponent<RectTransform>().anchoredPosition = _toolPaper.GetComponent<RectTransform>().anchoredPosition;
        _toolPaper.GetComponent<RectTransform>().anchoredPosition = posTemp;
    }

    //隐藏引导提示
    public void HideTip() {

        if (null == _tip) { return; }

        _tip.transform.DOKill();

        _tip.GetComponent<SpriteRenderer>().enabled = false;
    }

    //显示引导提示
    public void ShowTip() {

        if (null == _tip) { return; }

        _tip.transform.DOKill();

        // The pointer moves to this fixed spot, then runs the same endless yoyo bob used by the
        // other tools: 0.3 units every 0.6 s.
        _tip.transform.localPosition = new Vector3(-0.44f, -0.05f, 0);

        _tip.GetComponent<SpriteRenderer>().enabled = true;

        _tip.transform.DOLocalMoveY(0.3f, 0.6f).SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
    }
}
