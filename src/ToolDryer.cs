/*
 * Drives a hair dryer tool. While the tool's collider stays in an area, OnAreaTrigger builds up
 * time and reports overall progress; each time a strand's target time passes, the next wet strand
 * cross-fades into its clean one. Strands are the children of _wetHair and _cleanHair, matched by
 * index. OnToolDone fires once, after the last strand. OnUseShower shows a pulsing air image while
 * the dryer is held.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToolDryer : MonoBehaviour
{
    public CallbackType.UnityEventF OnToolProgressUpdate;
    public CallbackType.UnityEventV OnToolDone;

    //-----------------------------------
    public Image _air;

    public Transform _wetHair;
    public Transform _cleanHair;
    public ParticleSystem _toolDoneParticle;
    /// <summary>
    /// Seconds each strand needs in the area; with 2 s and 5 strands, full progress takes 10 s.
    /// </summary>
    public float _inAreaTargetTime;

    //-----------------------------------

    float _inAreaTime = -1f;
    float _lastTime;
    /// <summary>
    /// Index of the next strand to turn clean.
    /// </summary>
    int _cleanHairIndex = 0;
    bool _isAllDone = false;

    /// <summary>
    /// Seconds counted across all strands; it is never reset, so progress keeps rising strand to
    /// strand.
    /// </summary>
    float _countTime;
    float _totalTime;

    //-----------------------------------

    void Start()
    {
        _countTime = 0;
        // Computed once at start from the clean strand count.
        _totalTime = _inAreaTargetTime * _cleanHair.childCount;
    }

    public void OnUseShower(bool isPickup)
    {
        _air.DOKill();
        _air.enabled = isPickup;
        if (isPickup)
        {
            _air.color = Color.white;
            // Fades from white to transparent and back each second until the next call kills it.
            _air.DOFade(0f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
    }


    //유저가 해당 에어리어 안에 드라이기 있으면호출되는거
    public void OnAreaTrigger(CollisionTriggerTool tool)
    {

        // Calls without a current collider are ignored.
        if (!tool.CurrentCollider)
        {
            return;
        }

        if (_isAllDone)
        {
            return;
        }

        // -1 means no timing has started yet; the first call only records the start, as the time
        // counted so far, and time counts from the next call on.
        if (_inAreaTime == -1)
        {
            _inAreaTime = _countTime;
            _lastTime = Time.time;
        }
        else
        {
            // Only time between calls counts, at most one frame's worth, so progress moves only
            // while the dryer stays in the area and not while it was away.
            _countTime += Mathf.Min(Time.time - _lastTime, Time.deltaTime);
            _lastTime = Time.time;
            // For example, 6 s counted of a 10 s total reports 0.6.
            float nProgress = Mathf.Clamp01(_countTime / _totalTime);
            OnToolProgressUpdate.Invoke(nProgress);

            // Each strand needs its own full target time in the area, counted from when its timing
            // started.
            if (_countTime - _inAreaTime > _inAreaTargetTime)
            {
                AnimWetToClean(_cleanHairIndex);
                _cleanHairIndex++;

                if (_cleanHairIndex < _cleanHair.childCount)
                {
                    // The next call only restarts the timing, so each strand's first call adds no
                    // time.
                    _inAreaTime = -1;
                }
                else
                {
                    if (!_isAllDone)
                    {
                        _isAllDone = true;
                        // _isAllDone makes every later OnAreaTrigger call return early, so this
                        // fires once.
                        OnToolDone.Invoke();
                    }
                    //All Done
                }
            }
        }
    }

    //-----------------------------------  Animation

    void ResetHairState()
    {
        // Makes every clean strand's "Long" sprite transparent and every wet sprite opaque before
        // the first strand animates.
        _wetHair.gameObject.SetActive(true);
        _cleanHair.gameObject.SetActive(true);
        for (int i = 0; i < _cleanHair.childCount; ++i)
        {
            SpriteRenderer sr = _cleanHair.GetChild(i).Find("Long").GetComponent<SpriteRenderer>();
            Color col = sr.color;
            sr.color = new Color(col.r, col.g, col.b, 0f);
        }
        for (int i = 0; i < _wetHair.childCount; ++i)
        {
            SpriteRenderer sr = _wetHair.GetChild(i).GetComponent<SpriteRenderer>();
            Color col = sr.color;
            sr.color = new Color(col.r, col.g, col.b, 1f);
        }
    }

    void AnimWetToClean(int hairIndex)
    {
        // The index must be valid in both the clean and wet lists.
        if (hairIndex < 0 || hairIndex >= _cleanHair.childCount || hairIndex >= _wetHair.childCount)
        {
            return;
        }

        if (hairIndex == 0)
        {
            ResetHairState();
        }

        Sequence seq = DOTween.Sequence();

        SpriteRenderer sr = _cleanHair.GetChild(hairIndex).Find("Long").GetComponent<SpriteRenderer>();
        if (null != sr)
        {
            Color col = sr.color;
            sr.color = new Color(col.r, col.g, col.b, 0f);
            seq.Append(sr.DOFade(1f, 1.3f).SetEase(Ease.Linear));
        }

        SpriteRenderer srWet = _wetHair.GetChild(hairIndex).GetComponent<SpriteRenderer>();
        if (null != srWet)
        {
            Color col = srWet.color;
            srWet.color = new Color(col.r, col.g, col.b, 1f);

            // The wet fade-out starts together with the clean fade-in, so the sequence lasts 1.5
            // s, the longer of the two.
            seq.Join(srWet.DOFade(0f, 1.5f).SetEase(Ease.Linear));
        }

        if (hairIndex == _cleanHair.childCount - 1)
        {
            // Appended after the joined fades, so the particle and sound play at 1.5 s, for the
            // last strand only.
            seq.AppendCallback(() =>
            {
                _toolDoneParticle.Play();
                AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY, 1f, 0f);
            });
        }
    }
}
