/*
 * Counts tweezer pick-ups of the children under _messyParent. Each collision disables that child's
 * collider and plays a close-then-open sprite swap with sound, while the item falls and spins
 * before being hidden. Afterwards the count rises, the fraction done is reported, and once every
 * child is taken the done particle, sound and OnMessyDoneCallback fire. Only one pick-up animation
 * runs at a time.
 */
using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToolForceps : CollisionTriggerHandler
{
	public Transform _messyParent;
	private int _messyTotal;
	private int _messyCount;
	public Image _stateOpen;
	public Image _stateClose;
	public AudioClip _soundClose;
	public ParticleSystem _doneParticle;
	public AudioClip _soundDoneEffect;
	//防止过量问题
	private bool _isAnimating = false;
	[SerializeField]
	protected UnityEvent _onMessyDoneCallback = new UnityEvent ();
	public UnityEvent OnMessyDoneCallback{ get{ return _onMessyDoneCallback;} }
	//夹除污垢进度通知
	[SerializeField]
	protected UnityEventF _onCleanMessyPercentage = new UnityEventF ();
	public UnityEventF OnCleanMessyPercentage{ get{ return _onCleanMessyPercentage;} }

	private void Awake ()
	{
		// Total is fixed at Awake from the child count; children added later are not counted.
		_messyTotal = _messyParent.childCount;
	}

	public void UpdatePercentage ()
	{
		// Float division: 3 of 8 picked reports 0.375.
		OnCleanMessyPercentage.Invoke (_messyCount * 1.0f / _messyTotal);
	}
	//重写父类中的针对区别工具碰撞的方法
	protected override void ActionImmediately(CollisionTriggerTool tool)
	{
		//处于动画生成的过程中，这是必须的判断
		if (!tool.CurrentCollider.enabled) {
			return;
		}
		if (_isAnimating) {
			return;
		}
		_isAnimating = true;
		// Disabled before anything else so the same item can't trigger twice; the enabled check
		// above depends on this.
		tool.CurrentCollider.enabled = false;
		base.ActionImmediately (tool);
		var messy = tool.CurrentCollider.gameObject;
		var messyOriginLocalY = messy.transform.localPosition.y;
		var seq = DOTween.Sequence ();
		seq.AppendCallback (() => {
			AudioManager.Instance.PlaySoundEffect (_soundClose);
			_stateOpen.enabled = false;
			_stateClose.enabled = true;
		});
		seq.AppendInterval (0.4f);
		seq.AppendCallback (() => {
			_stateOpen.enabled = true;
			_stateClose.enabled = false;
		});
		seq.AppendInterval (0.3f);
		seq.AppendCallback (() => {
			// The count rises only after 0.4 + 0.3 seconds, while the item's own 2 second fall
			// keeps running.
			_messyCount++;
			UpdatePercentage ();
			CheckDone ();
			_isAnimating = false;
		});
		var seq2 = DOTween.Sequence ();
		// Falls 5 local units and rotates to 100 degrees on z over 2 seconds, then is hidden.
		seq2.Append (messy.transform.DOLocalMoveY (messyOriginLocalY - 5, 2.0f).SetEase (Ease.Linear));
		seq2.Join (messy.transform.DOLocalRotate (new Vector3 (0, 0, 100), 2.0f));
		seq2.OnComplete (() => {
			messy.SetActive (false);
		});
	}
	//检测是否完成
	private void CheckDone ()
	{
		// Returns until every counted child has been picked.
		if (_messyCount < _messyTotal) {
			return;
		}
		if (null != _doneParticle) {
			_doneParticle.Play ();
		}
		if (null != _soundDoneEffect) {
			AudioManager.Instance.PlaySoundEffect (_soundDoneEffect);
		}
		OnMessyDoneCallback.Invoke ();
	}
}
