/*
 * Changes the styled hairdo with a steam effect and voice lines. SelectItem saves the choice,
 * starts smoke and steam, and hands off to the base class after 1 s. CheckShowStyle stops the
 * smoke and plays a voice line after 2 s, and right away switches to the styled hair if it is
 * hidden. SelectReset saves style 0 and shows the clean hair.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToolHairStyle : BaseSpriteUpdateTool
{
    public HairHandler _hairHandler;
    public CallbackType.UnityEventV _onStartChangeHair;
    public CallbackType.UnityEventV _onEndChangeHair;

    public GameObject _cleanHair;
    public GameObject _styleHair;

    public ParticleSystem _smokeLeft;
    public ParticleSystem _smokeRight;

    public AudioClip[] _arrayChangeVO;
    public AudioClip _steamSound;
    /// <summary>
    /// Cycles through _arrayChangeVO, wrapping to 0 past the end.
    /// </summary>
    private int _currentChangeVOIndex = 0;
    private bool _hasChangedOnce = false;

    void PlayChangeVO(int changeIndex)
    {
        // Only change counts 1, 3 and 5 play a voice line.
        if (!(1 == changeIndex || 3 == changeIndex || 5 == changeIndex))
        {
            return;
        }
        if (_currentChangeVOIndex >= _arrayChangeVO.Length)
        {
            _currentChangeVOIndex = 0;
        }
        AudioManager.Instance.PlaySoundEffect(_arrayChangeVO[_currentChangeVOIndex]);
        _currentChangeVOIndex += 1;
    }

    public void CheckShowStyle(int changeIndex)
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(2.0f);
        seq.AppendCallback(() =>
        {
            _smokeLeft.Stop();
            _smokeRight.Stop();
            PlayChangeVO(changeIndex);
            _onEndChangeHair.Invoke();
        });

        if (!_styleHair.activeSelf)
        {
            ShowStyleHair(true);

            return;

        }
       
    }

    protected override void SelectItem(int index)
    {
        _hasChangedOnce = true;
        _hairHandler.SaveStyle(index);
        _onStartChangeHair.Invoke();

        _smokeLeft.Play();
        _smokeRight.Play();
        AudioManager.Instance.PlaySoundEffect(_steamSound);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(1.0f);
        seq.AppendCallback(() =>
        {
            base.SelectItem(index);
        });
    }

    protected override void SelectReset()
    {
        _hairHandler.SaveStyle(0);
        ShowStyleHair(false);
    }

    public void ShowStyleHair(bool isShow)
    {
        if (isShow )
        {
            // The styled hair can't be shown until a style has been picked at least once; hiding
            // is always allowed.
            if (!_hasChangedOnce)
            {
                return;
            }
        }
        _styleHair.SetActive(isShow);
        _cleanHair.SetActive(!isShow);
    }

    public bool IsStyleShowing()
    {
        return _styleHair.activeSelf;
    }
}
