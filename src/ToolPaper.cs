/*
 * Runs the wax-paper step. Dropping the tool on its area slides the tool onto the paper, swaps the
 * tool's image for the placed paper and hides the cream. The tool is then sent back and the wax
 * tip is shown. Clicking the placed paper afterwards plays a three-frame peel and fires the done
 * particle and sound. It then sets IsDone and ends the tool.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ToolPaper : CollisionTriggerHandler {
    public RectTransform _targetPaper;
    private bool _isDone;

    public ToolWax _toolWax;

    public GameObject _actionDoneParticle;
    public AudioClip _actionDoneSound;

    public AudioClip _actionDoneVO;

    public GameObject _cream;

    //事件Action处理
    [Space]
    [SerializeField]
    protected UnityEvent _onActionDone = new UnityEvent();

    public UnityEvent OnActionDone { get { return _onActionDone; } }

    public bool IsDone { get { return _isDone; } }

    protected override void ActionImmediately(CollisionTriggerTool tool) {
        base.ActionImmediately(tool);

        var collider = tool.CurrentCollider.GetComponent<BoxCollider2D>();
        if (!collider.enabled) { return; }

        collider.enabled = false;

        var drag = tool.GetComponent<UGUIDrag>();
        bool isReleaseAutoBack = drag.releaseAutoBack;

        drag.releaseAutoBack = false;
        drag.canDrag = false;

        var target = drag.dragTarget.GetComponent<RectTransform>();

        var scaleOld = target.localScale;
        // The paper's position is converted to world space and then into the dragged target's
        // parent space, so DOLocalMove lands on the paper whatever the two hierarchies are; z is
        // cleared to keep the tool in the UI plane.
        Vector3 worldPos = _targetPaper.transform.parent.transform.TransformPoint(_targetPaper.transform.localPosition);
        Vector3 posEnd = target.transform.parent.transform.InverseTransformPoint(worldPos);

        posEnd.z = 0;

        PlayTriggerParticle(_particleAreaTrigger);
        PlayTriggerSound();

        var seq = DOTween.Sequence();

        seq.Append(target.DOLocalMove(posEnd, 0.5f));
        seq.AppendCallback(() => {

            OnChangeAction();

            //打开图片
            _targetPaper.gameObject.SetActive(true);
            //关闭图片
            target.GetComponent<Image>().enabled = false;

            // Paper clicks stay blocked until the tool has been sent back a second later, so
            // OnClickPaper can't start while the tool is still sitting on the paper.
            _targetPaper.GetComponent<Image>().raycastTarget = false;

            _cream.SetActive(false);

            OnAreaTriggerCallback.Invoke();
        });
        seq.AppendInterval(1f); //延迟1秒 看到明显的转换
        seq.AppendCallback(() => {

            drag.canDrag = true;
            drag.releaseAutoBack = isReleaseAutoBack;

            drag.BackPosition();

            _toolWax.ShowTip();

            _targetPaper.GetComponent<Image>().raycastTarget = true;
        });
        seq.AppendInterval(1f);
        // The tool's image and raycast come back one more second after it was sent back, so the
        // tool reappears at its home position.
        seq.AppendCallback(() => {

            //显示图片
            target.GetComponent<Image>().enabled = true;

            var img = tool.GetComponent<Image>();
            img.raycastTarget = true;
        });
    }

    public void OnClickPaper(RectTransform btn) {

        _toolWax.HideTip();
        // Clicks on the paper are blocked while it finishes, so the finish runs once.
        btn.GetComponent<Image>().raycastTarget = false;

        // Step 1 to Step 3 are the peel frames: Step 2 shows for 0.7 s, then Step 3 fades out over
        // 1 s before the paper is hidden.
        var one = btn.Find("Step 1").GetComponent<Image>();
        var two = btn.Find("Step 2").GetComponent<Image>();
        var three = btn.Find("Step 3").GetComponent<Image>();

        var seq = DOTween.Sequence();
        seq.AppendCallback(() => {

			AudioManager.Instance.PlaySoundEffect(_actionDoneVO, 1f, 0);

			one.enabled = false;
            two.enabled = true;
        });
        seq.AppendInterval(0.7f);
        seq.AppendCallback(() => {
            two.enabled = false;
            three.enabled = true;

            PlayTriggerParticle(_actionDoneParticle);
            
            AudioManager.Instance.PlaySoundEffect(_actionDoneSound, 1f, 0);
        });
        seq.Append(three.DOFade(0, 1f));
        seq.AppendCallback(() => {
            btn.gameObject.SetActive(false);

            _isDone = true;

            OnActionDone.Invoke();

            // A CollisionTriggerTool must sit on this same object to signal the end of the tool.
            GetComponent<CollisionTriggerTool>().OnToolEnd.Invoke();
        });
    }
}
