/*
 * Runs the cuticle-oil step. Each time OnInAreaDone runs over an oil patch, that patch's sprite
 * fades a little further. Once the patch is clear, its collider is destroyed and _targetDoneCount
 * rises, and the patch's NailDone effect plays. The last patch then fires the done particle, the
 * done sound and OnActionDone. Earlier patches fire OnActionDoneOne, and the guide tip moves to
 * the next patch whose Oil child is active.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class ToolOil : CollisionTriggerHandler {
    public AudioClip _doneOneSound;
    public GameObject[] _arrayTarget;
    private int _targetDoneCount;

    public Transform _tip;

    public GameObject _actionDoneParticle;
    public AudioClip _actionDoneSound;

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

        _tip.transform.DOKill();

        for (int i = 0; i < _arrayTarget.Length; ++i) {
            GameObject go = _arrayTarget[i];

            var oil = go.transform.Find("Oil");

            if (oil.gameObject.activeSelf) {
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

    //渐变消失
    private void FadeOutEffect(SpriteRenderer spriteRenderer) {

        // An already clear patch is ignored, so extra triggers after it has faded do nothing.
        float alpha = spriteRenderer.color.a;

        if (alpha == 0) {
            return;
        }

        // Starting from full opacity the steps go 1 → 0.8 → 0.6 → 0.4; 0.4 is below 0.5 and snaps
        // to 0, so three visits clear a patch.
        float toAlpha = alpha - 0.2f;

        if (toAlpha < 0.5f) {
            toAlpha = 0f;
        }

        spriteRenderer.DOFade(toAlpha, 0.4f)
            .OnComplete(() => {

                // Only the final fade removes the collider and deactivates the patch; a partial
                // fade re-enables the collider so the tool can trigger the patch again.
                if (toAlpha == 0f) {
                    DestroyImmediate(spriteRenderer.GetComponent<BoxCollider2D>(), true);

                    //将Collider对象设置为不可见 ！不能删除
                    spriteRenderer.gameObject.SetActive(false);

                    _targetDoneCount++;

                    // The tip is hidden here, and if patches remain, ShowTip moves it to the next
                    // patch with an active Oil child.
                    HideTip();

                    var doneEffect = spriteRenderer.transform.parent.Find("NailDone");
                    if (null != doneEffect && null != doneEffect.GetComponent<ParticleSystem>()) {
                        doneEffect.GetComponent<ParticleSystem>().Play();

                        AudioManager.Instance.PlaySoundEffect(_doneOneSound, 1f, 0);
                    }

                    if (IsDone()) {

                        PlayTriggerParticle(_actionDoneParticle);
                        if(null != _actionDoneSound) {
							AudioManager.Instance.PlaySoundEffect(_actionDoneSound, 1f, 0);
                        }
                        OnActionDone.Invoke();

                    } else {

                        ShowTip();

                        OnActionDoneOne.Invoke();
                    }
                } else {
                    spriteRenderer.GetComponent<BoxCollider2D>().enabled = true;
                }
            });
    }

    #region 需要先处理掉指甲的碰撞器冲突问题 然后才管放工具，工具的不离开区域的事件就会一闪而过
    /// <summary>
    /// All three in-area hooks skip the base handling once every patch is done, so no further fade
    /// can start after the step is complete.
    /// </summary>
    protected override void OnInAreaStart(CollisionTriggerTool tool) {

        //判断工具是不是已经使用完毕
        if (IsDone()) {
            return;
        }

        base.OnInAreaStart(tool);
    }

    protected override void OnInAreaWhile(CollisionTriggerTool tool) {

        //判断工具是不是已经使用完毕
        if (IsDone()) {
            return;
        }

        base.OnInAreaWhile(tool);
    }

    protected override void OnInAreaDone(CollisionTriggerTool tool) {

        //判断工具是不是已经使用完毕
        if (IsDone()) {
            return;
        }

        base.OnInAreaDone(tool);

        // The fade is queued after the base done handling and uses the SpriteRenderer on the
        // collider the tool is currently over.
        FadeOutEffect(tool.CurrentCollider.GetComponent<SpriteRenderer>());
    }
    #endregion
}
