/*
 * Rolls a three-digit counter up to a target. ShowNumber starts a looping scoring sound and calls
 * AnimNumber every 0.2 s. Each call closes a quarter of the remaining gap and slides the changed
 * digit images into place. Once the target is reached, the repeat is cancelled, the sound stops,
 * and ShowPlace pops in the place mark and then starts the light pulsing. Each digit column needs
 * children named "0" to "9".
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 计数滚动数字
/// </summary>
public class ScoreNumber : MonoBehaviour
{
    public RectTransform _fanN1;
    public RectTransform _fanN2;
    public RectTransform _fanN3;
    public RectTransform _place;
    public AudioClip _scoringSound;
    private string _scoringSoundID;
    public AudioClip _placeSound;
    public Image _light;

    private int _targetFansNumber;
    private int _lastScore = 0;

    /// <summary>
    /// 展示数字计算
    /// </summary>
    /// <param name="number"></param>
    public void ShowNumber(int number)
    {
        _scoringSoundID = AudioManager.Instance.PlayMusic(_scoringSound, 1, true, false);

        _targetFansNumber = number;
        // Repeats by method name, so AnimNumber has to keep that name.
        InvokeRepeating("AnimNumber", 0.1f, 0.2f);
    }

    public void ShowPlace()
    {
        AudioManager.Instance.PlaySoundEffect(_placeSound);

        _place.GetComponent<Image>().enabled = true;
        // From() makes the mark shrink from scale 2 to its set scale.
        _place.DOScale(2,0.4f).From().SetEase(Ease.InSine).OnComplete(()=> 
        {
            ShowLight();
        });
    }

    public void ShowLight()
    {
        if (null == _light)
        {
            return;
        }

        _light.enabled = true;
        _light.DOColor(new Color(1,1,1,0.5f), 1)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo);
    }

    private void AnimNumber()
    {
        // Stops at or above the target, so a target of 0 or less ends on the first call.
        if (_lastScore >= _targetFansNumber)
        { 
            CancelInvoke();

            if (!string.IsNullOrEmpty(_scoringSoundID))
            {
                AudioManager.Instance.StopMusicByGUID(_scoringSoundID);
            }

            ShowPlace();
            return;
        }

        // Integer step of a quarter of the gap; from 0 toward 1000 it gives 250, then 437. When
        // fewer than 10 remain the value snaps to the target, which also avoids a zero step.
        int next = _lastScore + (_targetFansNumber - _lastScore)/4;

        if (_targetFansNumber - next < 10)
        {
            next = _targetFansNumber;
        }

        UpdateFansNumber(next);
    }

    private void UpdateFansNumber(int score)
    {
        //粉丝
        int lastOnes = _lastScore % 10;
        // Digits of the shown value are taken before it is overwritten, to find the images to
        // slide out.
        int lastTens= (_lastScore % 100 - lastOnes) / 10;
        int lastHundreds = (_lastScore % 1000 - lastTens * 10 - lastOnes) / 100;

        _lastScore = score;

        int ones = score % 10;
        int tens = (score % 100 - ones) / 10;
        // E.g. 437 gives ones 7, tens 3, hundreds 4; only the last three digits are shown.
        int hundreds = (score % 1000 - tens * 10 - ones) / 100;
        // 更新UI-粉丝
        RectTransform mRect1 = _fanN1.Find(string.Format("{0}", ones)).GetComponent<RectTransform>();
        RectTransform mRect2 = _fanN2.Find(string.Format("{0}", tens)).GetComponent<RectTransform>();
        RectTransform mRect3 = _fanN3.Find(string.Format("{0}", hundreds)).GetComponent<RectTransform>();

        RectTransform mRect1Last = _fanN1.Find(string.Format("{0}", lastOnes)).GetComponent<RectTransform>();
        RectTransform mRect2Last = _fanN2.Find(string.Format("{0}", lastTens)).GetComponent<RectTransform>();
        RectTransform mRect3Last = _fanN3.Find(string.Format("{0}", lastHundreds)).GetComponent<RectTransform>();

        mRect1.DOKill();
        mRect2.DOKill();
        mRect3.DOKill();
        mRect1Last.DOKill();
        mRect2Last.DOKill();
        mRect3Last.DOKill();

        RectTransform[] arrayLast = new RectTransform[3]
        {
            mRect1Last,mRect2Last,mRect3Last
        };

        RectTransform[] arrayNeed = new RectTransform[3]
        {
            mRect1,mRect2,mRect3
        };

        // 计分动画
        float time = 0.15f;
        for (int i = 0; i < arrayLast.Length; i++)
        {
            RectTransform last = arrayLast[i];
            RectTransform need = arrayNeed[i];
            // An unchanged digit keeps its image and is not animated.
            if (last == need)
            {
                continue;
            }

            float sizeY = need.sizeDelta.y;

            need.GetComponent<Image>().enabled = true;
            // The old digit slides from 0 down by its height and is then hidden; the new digit
            // starts one height above and slides to 0, both over 0.15 s.
            last.anchoredPosition = Vector2.zero;
            need.anchoredPosition = new Vector2(0, sizeY);

            last.DOAnchorPosY(-sizeY, time).OnComplete(() => {

                last.GetComponent<Image>().enabled = false;
            });

            need.DOAnchorPosY(0, time);
        }
    }
}
