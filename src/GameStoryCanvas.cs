/*
 * Base class for story screens: it animates a skip button and pops speech bubbles whose text is
 * typed out with a looping typing sound. Init must run before ShowBtnSkip, because it stores the
 * position and scale each show resets to. ShowTalk and HideTalk share the last shown bubble, which
 * decides whether a bubble pops in from zero. The virtual talk and skip handlers are left for
 * subclasses to fill.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameStoryCanvas : MonoBehaviour
{
	public virtual void Init()
	{
		if(null != _btnSkip)
		{
			// The skip button's set position and scale, which every show starts from again.
			_btnSkipPos = _btnSkip.anchoredPosition;
			_btnSkipScale = _btnSkip.localScale;
			_btnSkip.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unlike Init, this needs the skip button to be set. It turns back on a KTButton that
	/// OnClickSkip turned off.
	/// </summary>
	protected void ShowBtnSkip()
	{
		_btnSkip.gameObject.SetActive(true);

		if(null != _btnSkip.GetComponent<KTButton>())
		{
			_btnSkip.GetComponent<KTButton>().enabled = true;
		}

		// The reset is needed because a hide leaves the button at y=100 and the pulse leaves its
		// scale anywhere between 1 and 1.2.
		_btnSkip.anchoredPosition = _btnSkipPos;
		_btnSkip.localScale = _btnSkipScale;
		float scale = _btnSkip.localScale.x;
		float posX = _btnSkip.anchoredPosition.x;
		// The button drops in from y=100 to its set position. It then pulses forever from its set
		// scale up to 0.2 more (1 → 1.2 → 1).
		_btnSkip.DOAnchorPos(new Vector2(posX, 100), 0.5f).From().SetEase(Ease.OutBack).OnComplete(() => _btnSkip.DOScale(scale + 0.2f, 1f).SetLoops(-1, LoopType.Yoyo));
		
		AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_BUTTON_MOVE_IN, 1f);
	}

	protected void HideBtnSkip()
	{
		// Killing stops the endless pulse, so the button can slide up and be deactivated.
		_btnSkip.DOKill();
		_btnSkip.DOAnchorPosY(100, 0.3f).SetEase(Ease.InBack).OnComplete(() => _btnSkip.gameObject.SetActive(false));
	}

	public virtual void OnShowTalk(string eventName)
	{
	}

	public virtual void OnHideTalk(string eventName)
	{
	}

	/// <summary>
	/// The text is cleared over 0.1 s and then typed at 0.04 s per character, so a 50-character
	/// line takes 2 s. The looping typing sound stops when the typing ends.
	/// </summary>
	protected void ShowTalk(RectTransform talk, string text, CallbackType.CallbackV callback = null)
	{
		talk.DOKill();
		Text t = talk.Find("Text").GetComponent<Text>();
		// A line still being typed has its typing killed below, so its typing sound stops here.
		AudioManager.Instance.StopMusicByGUID(_soundTypeID);
		_soundTypeID = AudioManager.Instance.PlayMusic("CommonAudio/talk_type", 1f, true, false);
		t.DOKill();
		t.DOText(string.Empty, 0.1f, false, ScrambleMode.None, null).OnComplete(() => t.DOText(text, 0.04f * text.Length).OnComplete(() =>{ 
			if(!string.IsNullOrEmpty(_soundTypeID))
			{
				AudioManager.Instance.StopMusicByGUID(_soundTypeID);
				_soundTypeID = null;
			}
		}));

		// Showing the same bubble again leaves its scale alone; a different bubble starts from
		// zero and pops up.
		if(_lastTalkTarget != talk)
		{
			talk.localScale = Vector3.zero;
		}
		_lastTalkTarget = talk;

		Sequence seq = DOTween.Sequence();
		seq.Append(talk.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		// The callback runs after the 0.5 s pop, which may come before the typing ends.
		if(null != callback)
		{
			seq.AppendCallback(() => callback());
		}
	}

	protected void HideTalk(RectTransform talk, CallbackType.CallbackV callback = null)
	{
		talk.DOKill();
		// Clearing the last target makes the next ShowTalk pop the bubble from zero again.
		_lastTalkTarget = null;
		Sequence seq = DOTween.Sequence();
		seq.Append(talk.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
		if(null != callback)
		{
			seq.AppendCallback(() => callback());
		}
	}
	public virtual void OnClickSkip()
	{
		// The KTButton is turned off here; ShowBtnSkip turns it back on.
		if(null != _btnSkip && null != _btnSkip.GetComponent<KTButton>())
		{
			_btnSkip.GetComponent<KTButton>().enabled = false;
		}
		
	}

	private CallbackType.CallbackV _storyFinishedCallback;

	public CallbackType.CallbackV StoryFinishedCallback { get { return _storyFinishedCallback; } set { _storyFinishedCallback = value; } }
	
	public RectTransform _btnSkip;

	private Vector2 _btnSkipPos;
	private Vector3 _btnSkipScale;
	private RectTransform _lastTalkTarget;
	/// <summary>
	/// GUID of the looping typing sound while it plays; null once the typing ends.
	/// </summary>
	private string _soundTypeID;
}
