/*
 * Removes the pimple children of _pimpleParent one by one. Each collision disables that pimple's
 * collider, plays a sound and shrinks the pimple to zero over 0.5 seconds, then hides it, counts
 * it and reports the fraction done. When the count reaches the child total, the done event,
 * particle and sound fire together, and the all-done voice follows one second later. Several
 * pimples can shrink at the same time.
 */
using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToolPimples : CollisionTriggerHandler
{
	public Transform _pimpleParent;
	private int _pimpleTotal;
	private int _pimpleCount;
	public AudioClip _soundPimple;
	public ParticleSystem _doneParticle;
	public AudioClip _soundDoneEffect;
	public AudioClip _allDoneVO;
	[SerializeField]
	protected UnityEvent _onPimplesDoneCallback = new UnityEvent ();
	public UnityEvent OnPimplesDoneCallback{ get{ return _onPimplesDoneCallback;} }
	//去除痘痘的进度通知
	[SerializeField]
	protected UnityEventF _onCleanPimplePercentage = new UnityEventF ();
	public UnityEventF OnCleanPimplePercentage{ get{ return _onCleanPimplePercentage;} }

	private void Awake ()
	{
		// Total is read once at Awake from the child count.
		_pimpleTotal = _pimpleParent.childCount;
	}

	public void UpdatePercentage ()
	{
		// Float division: 2 of 5 removed reports 0.4.
		OnCleanPimplePercentage.Invoke(_pimpleCount * 1.0f / _pimpleTotal);
	}
	//重写父类中的针对区别工具碰撞的方法
	protected override void ActionImmediately(CollisionTriggerTool tool)
	{
		//处于动画生成的过程中，这是必须的判断
		if (!tool.CurrentCollider.enabled) {
			return;
		}
		base.ActionImmediately (tool);
		// Collider off so the still-shrinking pimple can't trigger again; the check above skips
		// it.
		tool.CurrentCollider.enabled = false;
		var pimple = tool.CurrentCollider.gameObject;
		var seq = DOTween.Sequence ();
		seq.AppendCallback (() => {
			AudioManager.Instance.PlaySoundEffect (_soundPimple);
		});
		seq.Append (pimple.transform.DOScale (Vector3.zero, 0.5f).SetEase (Ease.Linear));
		seq.OnComplete (() => {
			pimple.SetActive (false);
			// Counted only after the shrink completes, so progress lags the touch by 0.5 seconds.
			_pimpleCount++;
			UpdatePercentage ();
			CheckDone ();
		});
	}
	//检测是否完成
	private void CheckDone ()
	{
		if (_pimpleCount < _pimpleTotal) {
			return;
		}
		var seq = DOTween.Sequence ();
		seq.AppendCallback (() => {
			OnPimplesDoneCallback.Invoke ();
			if (null != _doneParticle) {
				_doneParticle.Play ();
			}
			if (null != _soundDoneEffect) {
				AudioManager.Instance.PlaySoundEffect (_soundDoneEffect);
			}
		});
		// A one-second gap separates the done effects from the voice.
		seq.AppendInterval (1);
		seq.AppendCallback (() => {
			if (null != _allDoneVO) {
				AudioManager.Instance.PlaySoundEffect (_allDoneVO);
			}
		});
	}
}
