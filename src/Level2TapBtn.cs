/*
 * Runs one timed tap prompt. Update counts time until SetTap is called, then waits for OnTap
 * before reporting a success; if the timer passes _timeMax first, it reports a miss. Both outcomes
 * go through ShowTip, which hides this button's image and pops a tip prefab loaded from Resources
 * at the same anchored position under the grandparent's "Tip" child. When the tip has floated up,
 * ShowTip destroys the tip, calls IsDoneCallback with true or false, then destroys this button.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Level2TapBtn : MonoBehaviour
{
	CallbackType.CallbackB _isDoneCallback;
	public CallbackType.CallbackB IsDoneCallback
	{
		get {
			return _isDoneCallback;
		}
		set {
			_isDoneCallback = value;
		}
	}
	
	public GameObject _tapParticlePrefab;
	Particle2DUGUI _tapParticle;

    bool _hasTap;
    bool _hasTapAnimDone;

    bool _hasShowTip;

    float _timeCount;
    /// <summary>
    /// Timeout in seconds. The timer stops once SetTap has been called, so a tapped button can no
    /// longer miss.
    /// </summary>
    float _timeMax = 2.2f;

    /// <summary>
    /// Static, so every button instance shares this count; ShowSuccess uses it to voice only one
    /// success in four.
    /// </summary>
    static int _successSoundCount = 0;

    void Start()
    {
        InitTapParticle();
    }

    void Update()
    {
        if (_hasShowTip)
        {
            return;
        }

        // Between SetTap and OnTap nothing happens here, so the success tip waits for the tap
        // animation however long it takes.
        if (_hasTap)
        {
            if (_hasTapAnimDone)
            {
                ShowSuccess();
            }
        } else
        {
            _timeCount += Time.deltaTime;
            
            if (_timeCount > _timeMax)
            {
                ShowMiss();
            }
        }
    }

    public void SetTap()
    {
        _hasTap = true;
        _tapParticle.Play();
    }

    public void OnTap()
    {
        _hasTapAnimDone = true;
    }

    private void ShowSuccess()
    {
        bool isMute = true;

        // Trace: at counts 0 and 4 the voice plays (4 is reset to 0, then incremented to 1); at
        // counts 1 to 3 it stays muted.
        if (_successSoundCount % 4 == 0)
        {
            isMute = false;
            _successSoundCount = 0;
        }
        _successSoundCount++;

        string[] tipArray = {"GoodJob", "Great", "Perfect"};
        int index = UnityEngine.Random.Range(0, tipArray.Length);

        ShowTip(tipArray[index], delegate() {
            // IsDoneCallback is invoked with no null check, so it must be assigned before the tip
            // finishes.
            IsDoneCallback(true);
        }, isMute);
    }

    private void ShowMiss()
    {
        ShowTip("Miss", delegate() {
            IsDoneCallback(false);
        });
    }

    void InitTapParticle()
    {
        Particle2DUGUI tapParticle = Instantiate(_tapParticlePrefab).GetComponent<Particle2DUGUI>();
        tapParticle.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>().parent.parent.Find("Tip"));

        tapParticle.transform.localPosition = Vector3.zero;
        tapParticle.GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
        tapParticle.GetComponent<RectTransform>().localScale = Vector3.one;
        _tapParticle = tapParticle;
    }

    void ShowTip(string tipName, CallbackType.CallbackV callback, bool isMute = false)
    {
        // Only one tip ever shows; this also stops Update from calling ShowSuccess or ShowMiss
        // again.
        if (_hasShowTip)
        {
            return;
        }
        _hasShowTip = true;
        GetComponent<Image>().enabled = false;

        RectTransform tip = Instantiate(Resources.Load<RectTransform>(string.Format("Level7/TipButton/{0}", tipName)));
        Vector3 tipScale = tip.localScale;
        tip.SetParent(GetComponent<RectTransform>().parent.parent.Find("Tip"));

        tip.transform.localPosition = Vector3.zero;
        tip.anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
        tip.localScale = Vector3.zero;

        if (!isMute)
        {
            AudioClip clip = Resources.Load<AudioClip>(string.Format("Level7/TapVO/{0}", tipName));
            AudioManager.Instance.PlaySoundEffect(clip, 1.0f, 0.0f);
        }

        tip.DOScale(tipScale, 0.5f).SetEase(Ease.OutBack);
        tip.DOAnchorPosY(140, 1).SetRelative().OnComplete(delegate {

            // The tip is destroyed before the callback runs and this button only afterwards, so
            // the callback still sees this object alive.
            DestroyImmediate(tip.gameObject, true);
            callback();

            DestroyImmediate(gameObject, true);
        });
    }
}
