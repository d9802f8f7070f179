/*
 * Tracks a shower cleaning step: the pipe image shows while the shower is held, cleaning progress
 * comes from the last bubble tool's paint percentage, and passing 45% clean swaps messy hair for
 * wet hair once. When cleaning finishes it plays effects and raises OnToolDone. If
 * SetCheckCleanConditioner has armed it, it also raises OnCleanConditionerDone one time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ToolShower : MonoBehaviour
{
    [SerializeField]
    protected CallbackType.UnityEventF _onCleanPercentage = new CallbackType.UnityEventF();
    public CallbackType.UnityEventF OnCleanPercentage { get { return _onCleanPercentage; } }

    public CallbackType.UnityEventV OnToolDone;
    public CallbackType.UnityEventV OnCleanConditionerDone;

    public Image _pipe;

    public Transform _messyHair;
    public Transform _wetHair;

    private BubbleTool _lastUsedBubbleTool;
    private bool _isWet = false;

    private bool _isCheckCleanConditioner = false;

    public ParticleSystem _toolDoneParticle;

    public AudioClip _doneVO;
    private bool _hasPlayDoneVO = false;

    public void OnUseShower(bool isPickup)
    {
        if (isPickup)
        {
            _pipe.enabled = true;
        }
        else
        {
            // The pipe stays visible for 0.5 s after the shower is put down.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(0.5f);
            mySequence.AppendCallback(delegate{
                _pipe.enabled = false;
            });
        }
    }

    public void SetUsedBubbleTool(BubbleTool tool)
    {
        _lastUsedBubbleTool = tool;
    }

    public void SetCheckCleanConditioner()
    {
        _isCheckCleanConditioner = true;
    }

    public void OnCleanPercentageCallback(float percentageTotal)
    {
        // Nothing is reported until SetUsedBubbleTool has given a tool.
        if (null == _lastUsedBubbleTool)
        {
            return;
        }

        // Progress comes from the last bubble tool, not from percentageTotal: a PaintPercentage of
        // 0.5 gives 0.5, which is past 0.45 and starts the wet-hair swap.
        float targetPercentage = 1 - _lastUsedBubbleTool.PaintPercentage;

        if (!_isWet && targetPercentage > 0.45f)
        {
            _isWet = true;
            AnimMessyToWet();
        }

        OnCleanPercentage.Invoke(targetPercentage);
    }

    public void OnCleanDoneCallback()
    {
        _toolDoneParticle.Play();

        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
        // The done voice line plays once per instance; the particles and sound play on every call.
        if (null != _doneVO && !_hasPlayDoneVO)
        {
            _hasPlayDoneVO = true;
            AudioManager.Instance.PlaySoundEffect(_doneVO);
        }

        OnToolDone.Invoke();

        if (!_isCheckCleanConditioner)
        {
            return;
        }
        // Disarmed before raising, so each SetCheckCleanConditioner yields one
        // OnCleanConditionerDone.
        _isCheckCleanConditioner = false;
        OnCleanConditionerDone.Invoke();
    }

    /// <summary>
    /// Builds one sequence: all wet sprites are made transparent and fade in together over 1.5 s,
    /// the first appended and the rest joined to it; after 0.5 s all messy sprites are made opaque
    /// and fade out together over 1.5 s, about 3.5 s in all. Alpha is set when the sequence is
    /// built, not when each fade starts.
    /// </summary>
    private void AnimMessyToWet()
    {
        _messyHair.gameObject.SetActive(true);
        _wetHair.gameObject.SetActive(true);

        Sequence mySequence = DOTween.Sequence();
        for (int i = 0; i < _wetHair.childCount; ++i)
        {
            SpriteRenderer sprite = _wetHair.GetChild(i).GetComponent<SpriteRenderer>();
            Color color = sprite.color;
            sprite.color = new Color(color.r, color.g, color.b, 0);
            
            if (i == 0)
            {
                mySequence.Append(sprite.DOFade(1f, 1.5f).SetEase(Ease.Linear));
            }
            else
            {
                mySequence.Join(sprite.DOFade(1f, 1.5f).SetEase(Ease.Linear));
            }
        }

        mySequence.AppendInterval(0.5f);
        for (int i = 0; i < _messyHair.childCount; ++i)
        {
            SpriteRenderer sprite = _messyHair.GetChild(i).GetComponent<SpriteRenderer>();
            Color color = sprite.color;
            sprite.color = new Color(color.r, color.g, color.b, 1);

            if (i == 0)
            {
                mySequence.Append(sprite.DOFade(0f, 1.5f).SetEase(Ease.Linear));
            }
            else
            {
                mySequence.Join(sprite.DOFade(0f, 1.5f).SetEase(Ease.Linear));
            }
        }
    }
}
