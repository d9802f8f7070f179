/*
 * Drives voice-over for a Spine animation. HandleEvent matches an animation event against the
 * show-talk and hide-talk names and sets flags. The show name, hide name and clip at the same
 * index belong together. Update then acts on those flags: it fires the show callback, plays the
 * clip through AudioManager and times it. When the clip's length has passed, or its hide event
 * arrives first, DoVOFinishAction stops the clip, may pause the animation, and queues the hide
 * callback for the next unpaused frame.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;

public class BaseSpineEventHandler : MonoBehaviour
{
	[Header("Match Event And VO")]
	[SpineEvent("", "")]
	public string[] _arrayShowTalkEventName;

	[SpineEvent("", "")]
	public string[] _arrayHideTalkEventName;

	public AudioClip[] _arrayVO;

	private bool _hasTriggerEventCallback;

	/// <summary>
	/// True only while a clip is being timed; only then can a hide event end the talk early.
	/// </summary>
	private bool _hasTriggerBeforeEventVOFinishCallback;

	private bool _hasTriggerEventVOFinishCallback;

	private string _lastEventName;

	private string _nextEventName;

	private AudioClip _nextVO;

	private float _voLength;

	private float _waitPlayVoCount;

	private bool _isPauseAnim;

	private string _voID;

	[Header("Event Callback")]
	[SerializeField]
	protected CallbackType.UnityEventS _onShowTalkCallback = new CallbackType.UnityEventS();

	[SerializeField]
	protected CallbackType.UnityEventS _onHideTalkCallback = new CallbackType.UnityEventS();

	public bool _isAutoPauseInTalk = true;

	public bool _isAutoPauseVO = true;

	public CallbackType.UnityEventS OnShowTalkCallback
	{
		get
		{
			return _onShowTalkCallback;
		}
	}

	public CallbackType.UnityEventS OnHideTalkCallback
	{
		get
		{
			return _onHideTalkCallback;
		}
	}

	public bool IsAnimPaused
	{
		get
		{
			return _isPauseAnim;
		}
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		// While paused nothing advances, so with auto-pause on, the queued hide callback fires
		// only after ResumeAnim.
		if (_isPauseAnim)
		{
			return;
		}
		if (_hasTriggerEventVOFinishCallback)
		{
			_hasTriggerEventVOFinishCallback = false;
			OnHideTalkCallback.Invoke(_lastEventName);
		}
		if (_hasTriggerEventCallback)
		{
			_hasTriggerEventCallback = false;
			OnShowTalkCallback.Invoke(_nextEventName);
			_voLength = _nextVO.length;
			_waitPlayVoCount = 0f;
			StopVO();
			_voID = AudioManager.Instance.PlayMusic(_nextVO, 1f, false, false);
			_hasTriggerBeforeEventVOFinishCallback = true;
			_lastEventName = _nextEventName;
		}
		else if (_hasTriggerBeforeEventVOFinishCallback)
		{
			// A clip of zero length is never timed out, so only a matching hide event ends it.
			if (!(_voLength <= 0f))
			{
				if (_waitPlayVoCount < _voLength)
				{
					// Time.deltaTime is scaled, so a timeScale of 0 halts the count too; a 2.5 s
					// clip needs about 150 frames at 60 fps.
					_waitPlayVoCount += Time.deltaTime;
				}
				else
				{
					DoVOFinishAction();
				}
			}
		}
	}

	private void StopVO()
	{
		if (!string.IsNullOrEmpty(_voID))
		{
			// With auto-stop off the clip keeps playing, but its id is still dropped, so it can no
			// longer be stopped here.
			if (_isAutoPauseVO)
			{
				AudioManager.Instance.StopMusicByGUID(_voID);
			}
			_voID = null;
		}
	}

	private void DoVOFinishAction()
	{
		StopVO();
		_waitPlayVoCount = 0f;
		_voLength = 0f;
		if (_isAutoPauseInTalk)
		{
			PauseAnim();
		}
		_hasTriggerBeforeEventVOFinishCallback = false;
		_hasTriggerEventVOFinishCallback = true;
	}

	protected virtual void HandleEvent(TrackEntry trackEntry, Event e)
	{
		for (int i = 0; i < _arrayShowTalkEventName.Length; i++)
		{
			string showEventName = _arrayShowTalkEventName[i];
			if (string.IsNullOrEmpty(showEventName))
			{
				continue;
			}
			// The first show match that has a non-null clip wins; a hide name is only checked
			// where the show name at that index differs.
			if (showEventName != e.Data.Name)
			{
				if (_arrayHideTalkEventName == null || i >= _arrayHideTalkEventName.Length)
				{
					continue;
				}
				string hideEventName = _arrayHideTalkEventName[i];
				if (!string.IsNullOrEmpty(hideEventName) && hideEventName == e.Data.Name && _hasTriggerBeforeEventVOFinishCallback)
				{
					DoVOFinishAction();
				}
			}
			else
			{
				if (i >= _arrayVO.Length)
				{
					continue;
				}
				AudioClip audioClip = _arrayVO[i];
				if (!(null == audioClip))
				{
					_hasTriggerEventCallback = true;
					_nextVO = audioClip;
					_nextEventName = e.Data.Name;
					break;
				}
			}
		}
	}

	public virtual void PauseAnim()
	{
		_isPauseAnim = true;
	}

	public virtual void ResumeAnim()
	{
		_isPauseAnim = false;
	}

	public virtual void StopAnim()
	{
		PauseAnim();
		StopVO();
	}

	/// <summary>
	/// Clears pending flags and names only; a playing clip, the timer values and the pause state
	/// are kept.
	/// </summary>
	public virtual void CleanEvents()
	{
		_hasTriggerEventCallback = false;
		_hasTriggerBeforeEventVOFinishCallback = false;
		_hasTriggerEventVOFinishCallback = false;
		_lastEventName = string.Empty;
		_nextEventName = string.Empty;
	}
}
