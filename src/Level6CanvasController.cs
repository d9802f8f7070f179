/*
 * Drives the level's dress-up loop. Init records the girl's starting pose and the cover's open
 * width, then hides the sales bag and the choice buttons. ShowBarAnim opens the sidebar and then
 * allows a cloth click. OnClickCloth blocks further clicks and runs ChangeCloth, a timed DOTween
 * sequence. In that sequence a bag flies from the clicked item to the salesperson and is passed to
 * the girl. The girl walks off while the view scrolls, the cover closes and reopens around the
 * outfit change, and she walks back. The like and dislike buttons then pulse; each reopens the
 * sidebar and allows the next click.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class Level6CanvasController : GameUICanvas
{
	[Space]
	public Transform _view;
    public SidebarController _sidebarController;
    public RectTransform _itemClothContainer;
    
    public SkeletonAnimation _spineGirl;
    /// <summary>
    /// Captured in Init so the return walk and the final scale reset can restore the girl's
    /// original pose.
    /// </summary>
    Vector3 _markGirlPos;
    Vector3 _markGirlScale;

    public SkeletonAnimation _spineSales;

    public AudioClip _walkSoundEffect;
    string _walkSoundID;

    public Transform _cover;
    /// <summary>
    /// Open width of the cover, restored after ChangeCloth closes it to an X scale of 1.
    /// </summary>
    float _coverScaleX;

    public Transform _bag;
    /// <summary>
    /// Goes true only from sidebar-open callbacks and false on each accepted click, so two
    /// ChangeCloth sequences never overlap.
    /// </summary>
    bool _isCanClickCloth;
    /// <summary>
    /// Start point for the flying bag, in UI space; set by OnClickCloth or MarkBagFromPos.
    /// </summary>
    RectTransform _targetItem;

    public RectTransform _tip;

    public ParticleSystem _changeParticle;
    public AudioClip _changeSoundEffect;
    public AudioClip _coverSound;

    public RectTransform[] _arrayBtnChoose;

    public ParticleSystem _likeParticle;

    public AudioClip _likeSound;
    public AudioClip _likeVO;
    public AudioClip _dislikeVO;

    /// <summary>
    /// Makes the first like show the next button, and later likes skip it.
    /// </summary>
    bool _isDone;

    public override void Init()
    {
        base.Init();

        _markGirlPos = _spineGirl.transform.localPosition;
        _markGirlScale = _spineGirl.transform.localScale;

        _coverScaleX = _cover.localScale.x;
		
        _spineGirl.GetComponent<ModelClothHandler>().InitModelSkin();

        _spineGirl.AnimationState.SetAnimation(0, "lv1_huxi", true);
        _spineSales.AnimationState.SetAnimation(0, "huxi", true);

        SetShowSalesBag(false);

        _btnNext.gameObject.SetActive(false);
        SetBtnsChooseShow(false);
    }
    
    public void UnlockDecorations()
    {
        // With no items in the container there is nothing to unlock, so the kit is not looked up.
        if (_itemClothContainer.childCount == 0)
        {
            return;
        }
        SidebarItemKit itemKit = _itemClothContainer.GetComponent<SidebarItemKit>();
        itemKit.UnlockAll();
    }

    private void SetBtnsChooseShow(bool isShow)
    {
        for (int i = 0; i < _arrayBtnChoose.Length; ++i)
        {
            RectTransform rect = _arrayBtnChoose [i];
            if (!isShow)
            {
                rect.gameObject.SetActive(false);
            } else
            {
                rect.gameObject.SetActive(true);
                // Killing old tweens before resetting the scale stops repeated shows from stacking
                // pulse loops. Each button then pulses between 1 and 1.2 every 0.4 s.
                rect.DOKill();
                rect.localScale = Vector3.one;
                rect.DOScale(new Vector3(1.2f, 1.2f, 1), 0.4f).SetLoops(-1, LoopType.Yoyo);
            }

        }
    }

    public void StopBtnsChooseAnim()
    {
        for (int i = 0; i < _arrayBtnChoose.Length; ++i)
        {
            RectTransform rect = _arrayBtnChoose [i];
            // Stops the pulse wherever it is, without resetting the scale.
            rect.DOKill();
        }
    }

    public void ShowBarAnim()
    {
        _sidebarController.SetShowBar(true, _itemClothContainer, delegate(bool isShow) {
            
            _isCanClickCloth = true;
            ShowTip();
        });
    }

    public void SetShowBar(bool isShow)
    {
        _sidebarController.SetShowBarSimple(isShow);
    }
        
    void ShowTip()
    {
        _tip.GetComponent<Image>().enabled = true;
        _tip.DOKill();

        // The tip is put back at a fixed position and scale 1 on each show, then pulses up to 1.1
        // and back.
        _tip.anchoredPosition = new Vector2(-141, -373);
        _tip.localScale = Vector3.one;
        _tip.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    void HideTip()
    {
        _tip.GetComponent<Image>().enabled = false;
        _tip.DOKill();
    }

    void SetShowSalesBag(bool isShow)
    {
        string attachName = "shopping-bag";
        if (isShow)
        {
            // Slot and attachment share the name "shopping-bag"; a null attachment clears the
            // slot.
            _spineSales.Skeleton.SetAttachment(attachName, attachName);
        } else
        {
            _spineSales.Skeleton.SetAttachment(attachName, null);
        }
    }

    void SetShowGirlBag(bool isShow)
    {
        string attachName = "shopping-bag";
        if (isShow)
        {
            _spineGirl.Skeleton.SetAttachment(attachName, attachName);
        } else
        {
            _spineGirl.Skeleton.SetAttachment(attachName, null);
        }
    }

    void ChangeCloth(int clothIndex)
    {
        HideTip();

        Sequence mySequence = DOTween.Sequence ();
        mySequence.AppendCallback (delegate {
            
            // The item's UI-space position is taken to world space and then into the bag's parent
            // space, so the sprite bag starts right over the clicked item; z is flattened to 0.
            Vector3 tmpPos = _targetItem.parent.transform.TransformPoint(_targetItem.transform.localPosition);
            Vector3 bagPos = _bag.parent.transform.InverseTransformPoint(tmpPos);
            bagPos.z = 0;
            _bag.localPosition = bagPos;
            _bag.GetComponent<SpriteRenderer>().enabled = true;
        });
        mySequence.AppendInterval (0.1f);
        mySequence.Append(_bag.DOLocalMove(new Vector3(1.31f, -0.41f, 0), 1f));
        mySequence.AppendCallback(delegate {
            
            SetShowBar(false);
            _bag.GetComponent<SpriteRenderer>().enabled = false;
            // The bag is hidden and parked, so the next ChangeCloth can place it again.
            _bag.localPosition = new Vector3(0f, -3.19f, 0f);
            
            SetShowSalesBag(true);
            
            // The salesperson's one-shot animation hands back to the looping idle when it
            // completes.
            _spineSales.AnimationState.SetAnimation(0, "animation", false).Complete += delegate (TrackEntry trackEntry) {
                
                _spineSales.AnimationState.SetAnimation(0, "huxi", true);
            };
        });
        mySequence.AppendInterval (1);
        mySequence.AppendCallback (delegate {
            
            SetShowSalesBag(false);
            SetShowGirlBag(true);
            
            _spineGirl.AnimationState.SetAnimation(0, "lv1_0", false).Complete += delegate (TrackEntry trackEntry) {
                
                _spineGirl.AnimationState.SetAnimation(0, "lv1_huxi", true);
            };
        });
        mySequence.AppendInterval (2);
        mySequence.AppendCallback(delegate {
            
            _spineGirl.AnimationState.SetAnimation(0, "walk", true);
            // The looping walk sound's ID is kept so the callback after the walk can stop it.
            _walkSoundID = AudioManager.Instance.PlayMusic(_walkSoundEffect, 1f, true);
        });
        // Append followed by Join runs the walk, the shrink to 0.4 and the view scroll together
        // over the same 5 s.
        mySequence.Append (_spineGirl.transform.DOLocalMove(new Vector3(-8.56f, -2.72f, 0f), 5f).SetEase(Ease.Linear));
        mySequence.Join (_spineGirl.transform.DOScale(new Vector3(0.4f, 0.4f, 1), 5f).SetEase(Ease.Linear));
        mySequence.Join (_view.DOLocalMoveX(7.68f, 5f).SetEase(Ease.Linear));
        mySequence.AppendCallback (delegate {
            
            if (_walkSoundID != null)
            {
                AudioManager.Instance.StopMusicByGUID(_walkSoundID);
            }
            
            _spineGirl.AnimationState.SetAnimation(0, "lv1_huxi", true);
            AudioManager.Instance.PlaySoundEffect(_coverSound, 1f, 0.0f);
        });
        mySequence.Append (_cover.DOScaleX(1f, 2f));
        mySequence.AppendCallback (delegate {
            
            SetShowGirlBag(false);

            Vector3 tmpScale = _spineGirl.transform.localScale;
            // The X scale is negated so she faces back the other way. Trace with a start scale of
            // (1,1,1): after the walk-off it is (0.4,0.4), and here it becomes (-0.4,0.4).
            _spineGirl.transform.localScale = new Vector3(-tmpScale.x, tmpScale.y, tmpScale.z);
            _spineGirl.GetComponent<ModelClothHandler>().SetClothByIndex(clothIndex);
        });
        mySequence.AppendCallback (delegate {
            
            AudioManager.Instance.PlaySoundEffect(_coverSound, 1f, 0.0f);
            // This reopen tween is started from a callback and is not part of the sequence. The
            // sequence therefore moves on after the 1 s interval while the 2 s reopen is still
            // running.
            _cover.DOScaleX(_coverScaleX, 2f);
        });
        mySequence.AppendInterval (1f);
        mySequence.AppendCallback (delegate {
            
            _changeParticle.Play();
            AudioManager.Instance.PlaySoundEffect(_changeSoundEffect, 1f, 0.0f);
        });
        mySequence.AppendInterval (1f);
        mySequence.AppendCallback (delegate {
            
            PlayRandomVO();
        });
        mySequence.AppendInterval (1.5f);
        mySequence.AppendCallback (delegate {
            
            _spineGirl.AnimationState.SetAnimation(0, "walk", true);
            _walkSoundID = AudioManager.Instance.PlayMusic(_walkSoundEffect, 1f, true);
        });
        mySequence.Append (_spineGirl.transform.DOLocalMove(_markGirlPos, 5f).SetEase(Ease.Linear));
        // The target keeps the negated X so she still faces the return direction; from the trace
        // above she grows from (-0.4,0.4) to (-1,1) and is then snapped to (1,1).
        mySequence.Join (_spineGirl.transform.DOScale(new Vector3(-_markGirlScale.x, _markGirlScale.y, _markGirlScale.z), 5f).SetEase(Ease.Linear));
        mySequence.Join (_view.DOLocalMoveX(0f, 5f).SetEase(Ease.Linear));
        mySequence.AppendCallback (delegate {
            
            if (_walkSoundID != null)
            {
                AudioManager.Instance.StopMusicByGUID(_walkSoundID);
            }
            
            _spineGirl.AnimationState.SetAnimation(0, "lv1_huxi", true);
            _spineGirl.transform.localScale = _markGirlScale;

			// The whole sequence lasts about 19.6 s (0.1 + 1 + 1 + 2 + 5 + 2 + 1 + 1 + 1.5 + 5)
			// before the choice buttons appear.
			SetBtnsChooseShow(true);
        });
    }

    public void OnClickLike()
    {
        SetBtnsChooseShow(false);

        Sequence mySequence = DOTween.Sequence ();
        mySequence.AppendCallback (delegate {
            AudioManager.Instance.PlaySoundEffect(_likeVO, 1f, 0.0f);
        });
        mySequence.AppendInterval (1);
        mySequence.AppendCallback (delegate {
            _likeParticle.Play();
            AudioManager.Instance.PlaySoundEffect(_likeSound, 1f, 0.0f);
        });
        mySequence.AppendInterval (1);
        mySequence.AppendCallback (delegate {
            
            if (!_isDone)
            {
                _isDone = true;
                ShowBtnNext();
            }

            // The sidebar reopens on every like; clicks are only allowed again once it reports
            // back.
            _sidebarController.SetShowBarSimpleWithCallback(true, delegate(bool isShow) {

                _isCanClickCloth = true;
            });
        });
    }

    public void OnClickDisLike()
    {
        SetBtnsChooseShow(false);

        Sequence mySequence = DOTween.Sequence ();
        mySequence.AppendCallback (delegate {
            AudioManager.Instance.PlaySoundEffect(_dislikeVO, 1f, 0.0f);
        });
        mySequence.AppendInterval (1);
        mySequence.AppendCallback (delegate {
            
            _sidebarController.SetShowBarSimpleWithCallback(true, delegate(bool isShow) {
                
                _isCanClickCloth = true;
            });
        });
    }

    //mark for bag from pos
    public void MarkBagFromPos(RectTransform item)
    {
        // Overrides the bag's start point; OnClickCloth sets its own start point, which replaces
        // this one.
        _targetItem = item;
    }

    public void OnClickCloth(int index)
    {
        if (!_isCanClickCloth)
        {
            return;
        }
        // The index is 1-based: index 1 takes child 0. The index itself goes unchanged to
        // SetClothByIndex as the cloth number.
        _targetItem = _itemClothContainer.GetChild(index-1).GetComponent<RectTransform>();

        _isCanClickCloth = false;
        ChangeCloth(index);
    }

    private void PlayRandomVO()
    {
        GameManager.Instance.PlayRandomSidebarSoundEffect(-1);
    }
}
