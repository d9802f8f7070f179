/*
 * Runs the nail-filing step. When the dragged file lands on a nail collider, the file is pinned
 * over that nail inside a UI view and rubbed back and forth while a looping rub sound and dust
 * particles play. Partway through, the nail's broken sprite is swapped for the finished design.
 * Each finished nail raises _targetDoneCount: the last one fires the done particle, the done sound
 * and OnActionDone, and earlier ones fire OnActionDoneOne. ShowTip and HideTip control a bobbing
 * pointer over the next broken nail.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ToolNailfile : CollisionTriggerHandler {
    public AudioClip _doneOneSound;
    public GameObject[] _arrayTarget;
    /// <summary>
    /// Counts nails whose whole filing sequence has finished, which is what IsDone compares against
    /// the number of targets.
    /// </summary>
    private int _targetDoneCount;

    public Transform _tip;

    public GameObject _actionDoneParticle;
    public AudioClip _actionDoneSound;

    public RectTransform _targetView;
    public RectTransform[] _arrayTargetPos;

    public AudioClip _rubSound;
    private string _rubSoundID;

    public Particle2DSystem _nailPieceParticle;

    //事件Action处理
    [Space]
    [SerializeField]
    protected UnityEvent _onActionDone = new UnityEvent();

    [SerializeField]
    protected UnityEvent _onActionDoneOne = new UnityEvent();

    public UnityEvent OnActionDone { get { return _onActionDone; } }

    public UnityEvent OnActionDoneOne { get { return _onActionDoneOne; } }

    //工具是不是做完了
    private bool IsDone() {

        // This is an equality test, so the step is done only when the count reaches exactly the
        // number of targets.
        if (_targetDoneCount == _arrayTarget.Length) {
            return true;
        }

        return false;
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

        var found = false;

        // Killing earlier tweens first keeps repeated ShowTip calls from stacking bob loops on the
        // pointer.
        _tip.transform.DOKill();

        for (int i = 0; i < _arrayTarget.Length; ++i) {
            GameObject go = _arrayTarget[i];

            var broken = go.transform.Find("Broken");

            // Points at the first nail whose Broken child is still active; if none is, the method
            // returns with the bob stopped and the pointer's visibility unchanged.
            if (broken.gameObject.activeSelf) {
                _tip.transform.localPosition = go.transform.localPosition + new Vector3(0, 0.2f, 0);
                found = true;
                break;
            }
        }

        if (!found) { return; }

        _tip.GetComponent<SpriteRenderer>().enabled = true;

        _tip.transform.DOLocalMoveY(0.3f, 0.6f).SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
    }

    //立即行动
    protected override void ActionImmediately(CollisionTriggerTool tool) {

        var collider = tool.CurrentCollider.GetComponent<BoxCollider2D>();
        if (!collider.enabled) { return; }

        // Disabling the collider first makes a second trigger on the same nail return early at the
        // check above.
        collider.enabled = false;

        var colliderTransform = tool.CurrentCollider.transform;

        var nail = colliderTransform.parent;

        //显示删削效果
        _nailPieceParticle.transform.localPosition = nail.localPosition + new Vector3(0, -0.3f, 0);

        var brokenSR = nail.Find("Broken").GetComponent<SpriteRenderer>();
        var design = nail.Find("Design");
        var piece = design.Find("Base").GetComponent<SpriteRenderer>();
        var highlight = design.Find("Highlight").GetComponent<SpriteRenderer>();

        int index = 0;
        // A nail missing from _arrayTarget leaves index at 0, so the first hold position is used.
        for (int i = 0; i < _arrayTarget.Length; ++i) {
            if (nail == _arrayTarget[i].transform) {
                index = i;
                break;
            }
        }

        Vector2 posEnd = _arrayTargetPos[index].anchoredPosition;

        var drag = tool.GetComponent<UGUIDrag>();
        bool isReleaseAutoBack = drag.releaseAutoBack;

        drag.releaseAutoBack = false;
        drag.canDrag = false;

        var target = drag.dragTarget.GetComponent<RectTransform>();

        OnAreaTriggerCallback.Invoke();

        //记录缩放值
        var lastScale = target.localScale;

        var parentTemp = target.parent.GetComponent<RectTransform>();

        // Reparenting into _targetView can alter the scale, so the saved scale is written back
        // here and again when the old parent is restored.
        target.SetParent(_targetView);
        target.anchoredPosition = posEnd;
        //还原缩放值
        target.localScale = lastScale;

        var seq = DOTween.Sequence();
        

        seq.AppendCallback(() => {
            _rubSoundID = AudioManager.Instance.PlayMusic(_rubSound, 1f, true, false);
            _nailPieceParticle.Play();
        });
        // Four rounds of two 0.3 s relative moves, (-20,20) then (20,-20), give 2.4 s of rubbing
        // that ends where it started; the sprite swap is queued before the last round, about 1.8 s
        // in.
        for (int i = 0, maxi = 4; i < maxi; ++i) {

            if (i == maxi - 1) {

                seq.AppendCallback(() => {
                    //切换为修好的指甲
                    brokenSR.enabled = false;
                    piece.enabled = true;
                    highlight.enabled = true;
                });
            }

            seq.Append(target.DOAnchorPos(new Vector2(-20, 20), 0.3f).SetRelative())
                .Append(target.DOAnchorPos(new Vector2(20, -20), 0.3f).SetRelative());
        }

        // Restores the old parent, hides the nail's collider object, plays the nail's NailDone
        // particle and sound if present, and stops the looping rub sound by its ID.
        seq.AppendCallback(() => {

            target.SetParent(parentTemp);
            target.localScale = lastScale;

            //隐藏碰撞对象
            tool.CurrentCollider.gameObject.SetActive(false);

            var doneEffect = nail.Find("NailDone");
            if (null != doneEffect && null != doneEffect.GetComponent<ParticleSystem>()) {
                doneEffect.GetComponent<ParticleSystem>().Play();

                AudioManager.Instance.PlaySoundEffect(_doneOneSound, 1f, 0);
            }

            if (!string.IsNullOrEmpty(_rubSoundID)) {

                AudioManager.Instance.StopMusicByGUID(_rubSoundID);
            }
        });


        seq.AppendInterval(1f);
        seq.AppendCallback(() => {

            drag.canDrag = true;
            drag.releaseAutoBack = isReleaseAutoBack;

            var img = tool.GetComponent<Image>();
            img.raycastTarget = true;
           
            drag.BackPosition();

            // The count rises only here, after the 1 s pause, so IsDone ignores nails that are
            // still being filed.
            _targetDoneCount++;
            if (IsDone()) {

                PlayTriggerParticle(_actionDoneParticle);
                if(null != _actionDoneSound) {
					AudioManager.Instance.PlaySoundEffect(_actionDoneSound, 1f, 0);
                }

                OnActionDone.Invoke();

            } else {
                OnActionDoneOne.Invoke();
            }
        });

        // OnToolEnd fires 0.2 s after the done events and closes the chain.
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() => {
            tool.OnToolEnd.Invoke();
        });
    }
}
