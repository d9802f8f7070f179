/*
 * Zooms and moves a half-body model with DOTween to frame the whole figure, a helmet area or one
 * face part. Focusing a face part also opens a cover. The cover's mask area and frame grow from
 * nothing at a fixed point while the model moves, and then a close button pops in. Every focus
 * call skips its work when the model's x scale already equals the target, and the whole-model
 * focus hides all four covers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HalfModelHandler : MonoBehaviour
{
    public Transform _model;

    [Header("Cover")]
    public GameObject _coverEyebrow;
    public GameObject _coverEyeMakeup;
    public GameObject _coverBlusher;
    public GameObject _coverLip;

    // public
    public Transform GetModel()
    {
        return _model;
    }

    public void FocusModel()
    {
        // Target position and scale for the whole-model view.
        Vector3 modelToPos = new Vector3(-0.47f, -0.77f, 0);
        float modelToScale = 1f;
        // Exact float compare: a model already at scale 1 keeps its position and covers as they
        // are.
        if (_model.localScale.x == modelToScale)
            return;
		if (null != _coverEyebrow)
			_coverEyebrow.SetActive(false);
		if (null != _coverEyeMakeup)
			_coverEyeMakeup.SetActive(false);
		if (null != _coverBlusher)
			_coverBlusher.SetActive(false);
		if (null != _coverLip)
			_coverLip.SetActive(false);

		Sequence myScale= DOTween.Sequence();
		myScale.Append(_model.DOLocalMove(modelToPos, 1f));
		myScale.Join(_model.DOScale(new Vector3(modelToScale, modelToScale, 1f), 1f));
    }

    public void FocusHelmet(Vector3 modelToPos, float modelToScale)
    {
		if (_model.localScale.x == modelToScale)
            return;
		Sequence myScale= DOTween.Sequence();
		myScale.Append(_model.DOLocalMove(modelToPos, 1f));
        myScale.Join(_model.DOScale(new Vector3(modelToScale, modelToScale, 1f), 1f));
    }

    /// <summary>
    /// Area and frame start at maskPos with zero size and grow to their sizes during the same 1
    /// second as the model tween; Close then scales from 0 to 1 over 0.5 second with an OutBack
    /// overshoot.
    /// </summary>
    void FocusModelPart(GameObject cover, Vector2 maskPos, Vector3 modelToPos, float modelToScale, Vector2 areaSize, Vector2 frameSize)
    {
        // Only x scale is checked, so eyebrow, eye makeup and blusher, all at 1.3, return early
        // here when switching between them until another call changes the scale.
        if (_model.localScale.x == modelToScale)
            return;

        cover.SetActive(true);

        // The cover must hold Mask/Area, Mask/Frame and Close children.
        Transform maskRoot = cover.transform.Find("Mask");
        RectTransform area = maskRoot.Find("Area").GetComponent<RectTransform>();
        RectTransform frame = maskRoot.Find("Frame").GetComponent<RectTransform>();
        Transform maskClose = cover.transform.Find("Close");
        maskClose.localScale = Vector3.zero;

        area.anchoredPosition = maskPos;
		frame.anchoredPosition = maskPos;
		area.sizeDelta = Vector2.zero;
		frame.sizeDelta = Vector2.zero;

		Sequence myScale= DOTween.Sequence();
		myScale.Append(_model.DOLocalMove(modelToPos, 1f));
        myScale.Join(_model.DOScale(new Vector3(modelToScale, modelToScale, 1f), 1f));
		myScale.Join(area.DOSizeDelta(areaSize, 1f));
		myScale.Join(frame.DOSizeDelta(frameSize, 1f));
		myScale.Append(maskClose.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    // focus eyebrow
    public void FocusEyebrow()
    {
        if (null == _coverEyebrow)
            return;
        // The frame is 10 units larger than the area on each axis, e.g. 460x210 around 450x200.
        FocusModelPart(_coverEyebrow, new Vector2(0, 117f), new Vector3(0.02f, -2.52f, 0), 1.3f,
            new Vector2(450f, 200f), new Vector2(460, 210));
    }

    // focus eyemakeup
    public void FocusEyeMakeup()
    {
        if (null == _coverEyeMakeup)
            return;
        FocusModelPart(_coverEyeMakeup, new Vector2(0, 117f), new Vector3(0.02f, -2.07f, 0), 1.3f,
            new Vector2(450f, 230f), new Vector2(460, 240));
    }

    // focus Blusher
    public void FocusBlusher()
    {
        if (null == _coverBlusher)
            return;
        FocusModelPart(_coverBlusher, new Vector2(0, 117f), new Vector3(-0.23f, -1.15f, 0), 1.3f,
            new Vector2(450f, 230f), new Vector2(460, 240));
    }

    // focus Lip
    public void FocusLip()
    {
        if (null == _coverLip)
            return;
        FocusModelPart(_coverLip, new Vector2(0, 117f), new Vector3(0.08f, -0.71f, 0), 1.8f,
            new Vector2(450f, 230f), new Vector2(460, 240));
    }
}
