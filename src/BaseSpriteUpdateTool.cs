/*
 * Swaps a SpriteRenderer's sprite when a sidebar item is chosen, loading the sprite through
 * ResManager and reporting when it is done. OnClickSidebarItem plays the change particle, then
 * sends index 0 to SelectReset and any other index to SelectItem. Both go through UpdateToolSprite
 * and UpdateToolSpriteByUrl, which keep one cached asset in _lastAsset and fire
 * OnTriggerChangeDone with the index after the load succeeds or fails.
 */
using DG.Tweening;
using UnityEngine;

public class BaseSpriteUpdateTool : CollisionTriggerHandler
{
	[SerializeField]
	protected CallbackType.UnityEventI _onTriggerChangeDone = new CallbackType.UnityEventI();

	public SpriteRenderer _target;

	/// <summary>
	/// "{0}" is replaced by the index or key, so index 3 gives "3.png".
	/// </summary>
	public string _formatImage = "{0}.png";

	public bool _isAutoPlayRandomVO = true;

	public GameObject _particleChange;

	private ResManager.Asset _lastAsset;

	public CallbackType.UnityEventI OnTriggerChangeDone { get { return _onTriggerChangeDone; } }

	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	protected override void OnChangeAction ()
	{
		base.OnChangeAction ();
		_target.enabled = true;
	}

	/// <summary>
	/// Returns true only when a ParticleSystem or Particle2DSystem was found and played, and the
	/// caller plays the shine sound only in that case.
	/// </summary>
	private bool PlayParticle(GameObject obj)
	{
		if (null == obj) {
			return false;
		}
		if (obj.GetComponent<ParticleSystem> ()) {
			obj.GetComponent<ParticleSystem> ().Play ();
			return true;
		} else if (obj.GetComponent<Particle2DSystem> ()) {
			obj.GetComponent<Particle2DSystem> ().Play ();
			return true;
		}
		return false;
	}

	protected virtual void SelectItem (int index)
	{
		UpdateToolSprite (index, (int doneIndex) => {
			if(_isAutoPlayRandomVO)
			{
				GameManager.Instance.PlayRandomSidebarSoundEffect(-1);
			}
			OnTriggerChangeDone.Invoke(doneIndex);
		});
	}

	protected virtual void SelectReset ()
	{
		UpdateToolSprite (0, (int doneIndex) => {
			OnTriggerChangeDone.Invoke(doneIndex);
		});
	}

	public void OnClickSidebarItem (int index)
	{
		if (PlayParticle (_particleChange)) {
			AudioManager.Instance.PlaySoundEffect (GameResPath.SFX_SHINY, 1f, 0f);
		}
		if (index == 0) {
			SelectReset ();
		} else {
			SelectItem (index);
		}
	}

	public void UpdateToolSprite (string key, CallbackType.CallbackI callback = null)
	{
		string url = string.Format (_formatImage, key);
		// A sprite loaded by key always reports index 0 to the callback.
		UpdateToolSpriteByUrl (url, 0, callback);
	}

	public void UpdateToolSprite (int index, CallbackType.CallbackI callback = null)
	{
		UpdateToolSpriteByUrl (GetUrlByIndex(index), index, callback);
	}

	protected virtual string GetUrlByIndex (int index)
	{
		return string.Format (_formatImage, index);
	}

	public void UpdateToolSpriteByUrl (string url, int index, CallbackType.CallbackI callback = null)
	{
		ResManager.Instance.LoadAsset (new ResManager.Asset (url, ResManager.AssetType.Sprite),
			(ResManager.Asset obj) => {
					// A load that returns no sprite leaves the current sprite shown, but the
					// callback still runs.
					if (null != obj.sprite) {
						// The previous asset is released only when a different one arrives, so
						// reloading the same asset keeps it cached.
						if (null != _lastAsset && _lastAsset != obj) {

							_lastAsset.cached = false;
							ResManager.Instance.DisposeAsset (_lastAsset);
						}
						obj.cached = true;
						_lastAsset = obj;
						_target.enabled = true;
						_target.sprite = obj.sprite;
					}
					if (null != callback) {
						callback.Invoke (index);
					}
				}, (ResManager.Asset obj) => {
					// On failure the renderer is hidden, and the callback still runs, so
					// completion is reported either way.
					_target.enabled = false;
					if (null != callback) {
						callback.Invoke (index);
					}
				});
	}
}
