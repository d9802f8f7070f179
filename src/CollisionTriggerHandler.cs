/*
 * Reacts when a CollisionTriggerTool reports that it is over this target, and _conditionType
 * chooses the reaction. It can fire the event at once, fire it with a scale pop that sends the
 * dragged tool back, or time how long the tool stays. The scale and timed modes disable the
 * target's BoxCollider2D once they finish, so the target cannot fire again until something enables
 * it. Subclasses add behaviour through the virtual hooks.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using DragonBones;
/// <summary>
/// 碰撞触发器回调
/// </summary>
public class CollisionTriggerHandler : MonoBehaviour
{
    public enum ConditionType
    {
        IMMEDIATELY_SCALE, // 立即触发，改变大小
        IMMEDIATELY, // 立即触发
        IN_AREA_TIME  // 时间触发

    }

    // 事件回调
	[SerializeField]
	protected UnityEvent _onAreaTriggerCallback = new UnityEvent ();
	public UnityEvent OnAreaTriggerCallback{ get { return this._onAreaTriggerCallback; } }

    public ConditionType _conditionType; // 触发类型
    public GameObject _particleAreaTrigger; // 进入触发的粒子特效
    public AudioClip _soundAreaTrigger; // 进入触发的音效
    public float _inAreaTargetTime = 0f; // 设置进入持续时间触发

    public virtual void OnAreaTrigger(CollisionTriggerTool tool)
    {
        if (null == tool.CurrentCollider)
        {
            return;
        }

        if (_conditionType == ConditionType.IMMEDIATELY_SCALE)
        {
            ActionImmediatelyScale(tool);
        }
        else if (_conditionType == ConditionType.IMMEDIATELY)
        {
            ActionImmediately(tool);
        }
        else if (_conditionType == ConditionType.IN_AREA_TIME)
        {
            ActionInAreaTime(tool);
        }
    }

    protected virtual void ActionImmediately(CollisionTriggerTool tool)
    {
        OnAreaTriggerCallback.Invoke();
    }

    

    /// <summary>
    /// Locks the drag and grows the tool by 2, then shrinks it to its start scale minus 1.1, so a
    /// scale of 2 becomes 4 and then 0.9. It then sends the tool back quickly and fires the event;
    /// one second later the saved drag settings are put back.
    /// </summary>
    private void ActionImmediatelyScale(CollisionTriggerTool tool)
    {
        BoxCollider2D targetCollider = tool.CurrentCollider.GetComponent<BoxCollider2D>();
        if (!targetCollider.enabled)
        {
            return;
        }
        // Disabling the collider first makes repeated trigger calls during the tween return early
        // at the check above.
        targetCollider.enabled = false;
        UGUIDrag drag = tool.GetComponent<UGUIDrag>();
        var releaseAutoBack = drag.releaseAutoBack;
        drag.releaseAutoBack = false;
        drag.canDrag = false;
        var originEffect = drag.backEffect;
        RectTransform toolTransform = drag.dragTarget.GetComponent<RectTransform>();
        var originScale = toolTransform.localScale;
        PlayTriggerParticle(_particleAreaTrigger);
        PlayTriggerSound();
        Sequence dropSequence = DOTween.Sequence();
        dropSequence.Append(toolTransform.DOScale(originScale + new Vector3(2, 2, 0), 0.3f));
        dropSequence.Append(toolTransform.DOScale(originScale - new Vector3(1.1f, 1.1f, 0), 0.1f));
        dropSequence.AppendCallback(() =>
        {
            OnChangeAction();
            drag.backEffect = UGUIDrag.DragBackEffect.TOP_LEFT_QUICK;
            // Passing null ends the drag from code, using the TOP_LEFT_QUICK return that was set
            // just before.
            drag.OnEndDrag(null);
            OnAreaTriggerCallback.Invoke();
        });
        dropSequence.AppendInterval(1);
        dropSequence.AppendCallback(() =>
        {
            drag.backEffect = originEffect;
            drag.canDrag = true;
            drag.releaseAutoBack = releaseAutoBack;
        });
    }

    protected virtual void OnChangeAction()
    {
		
    }

    /// <summary>
    /// An _inAreaTime of -1 means no timing is running. The first call starts the timer and fires
    /// the event; later calls run the while hook until more than _inAreaTargetTime seconds have
    /// passed.
    /// </summary>
    private void ActionInAreaTime(CollisionTriggerTool tool)
    {
        if (_inAreaTime == -1)
        {            
            _inAreaTime = Time.time;
            OnAreaTriggerCallback.Invoke();
            OnInAreaStart(tool);
        }
        else
        {
            OnInAreaWhile(tool);
            if ((Time.time - _inAreaTime) > _inAreaTargetTime)
            {   
                // If the collider is already disabled, the method returns before the reset, and
                // _inAreaTime keeps its start value.
                if(!tool.CurrentCollider.GetComponent<BoxCollider2D>().enabled)
                {
                    return;
                }
                tool.CurrentCollider.GetComponent<BoxCollider2D>().enabled = false;
                OnInAreaDone(tool);
                _inAreaTime = -1;
            }
        }
    }

    protected virtual void OnInAreaStart(CollisionTriggerTool tool)
    {

    }

    protected virtual void OnInAreaWhile(CollisionTriggerTool tool)
    {

    }

    protected virtual void OnInAreaDone(CollisionTriggerTool tool)
    {

    }

    protected void PlayTriggerParticle(GameObject obj)
    {
        if (null == obj)
        {
            return;
        }
        if (obj.GetComponent<ParticleSystem>())
        {
            obj.GetComponent<ParticleSystem>().Play();
        }
        else if (obj.GetComponent<Particle2DSystem>())
        {
            obj.GetComponent<Particle2DSystem>().Play();
        }
    }

    protected void PlayTriggerSound()
    {
        if (null == _soundAreaTrigger)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect(_soundAreaTrigger, 1.0f);
    }

    private float _inAreaTime = -1f;

    public void ShowTargetTip(SpriteRenderer tip)
    {
        if (tip.enabled)
        {
            return;
        }
        // Killing without completing stops any earlier bob, so the loops do not stack.
        tip.transform.DOKill(false);

        tip.enabled = true;
        //只移动本地坐标中的y 且无限循环
        tip.transform.DOLocalMoveY(0.3f, 0.6f).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }

    public void HideTargetTip(SpriteRenderer tip)
    {
        if (!tip.enabled)
        {
            return;
        }
        // The tween is killed without completing, so the tip keeps its current offset while
        // hidden.
        tip.transform.DOKill(false);
        tip.enabled = false;
    }
}
