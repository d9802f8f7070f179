/*
 * Handles two drag tools that shorten or lengthen a hair part by swapping which length sprite is
 * shown. OnCutAreaTrigger and OnGrowAreaTrigger filter the touched collider by name and share
 * OnAreaTrigger to highlight it. On release, CheckCutHair steps Long to Middle to Short and
 * CheckGrowHair steps Short to Middle to Long. Each saves the new length, animates the tool under
 * the part's view, cross-fades the sprites midway, raises _onActionDone and _onUpdateToolTarget,
 * then returns the tool through ReleaseTool. _currentHair is the state shared between the trigger
 * callbacks and the check methods.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToolHairCut : MonoBehaviour
{

    public HairHandler _hairHandler;

    public CallbackType.UnityEventV _onActionDone;
    public CallbackType.UnityEventV _onUpdateToolTarget;
    public CallbackType.UnityEventV _onDone;

    public RectTransform _hairCutToolView;

    public AudioClip _actionEffect;
    public ParticleSystem _actionDoneParticle;

    /// <summary>
    /// The hair sprite the tool currently hovers and highlights, or null.
    /// </summary>
    private SpriteRenderer _currentHair = null;

    void OnAreaTrigger(CollisionTriggerTool tool)
    {
        // Both public callers check CurrentCollider before this runs.
        SpriteRenderer sprite = tool.CurrentCollider.GetComponent<SpriteRenderer>();
        if (null == sprite)
        {
            return;
        }

        if (_currentHair == sprite)
        {
            return;
        }

        if (null != _currentHair)
        {
            SetTriggeringAnimShow(_currentHair, false);
        }
        _currentHair = sprite;
        SetTriggeringAnimShow(_currentHair, true);
    }

    public void OnCutAreaTrigger(CollisionTriggerTool tool)
    {
        if (!tool.CurrentCollider)
        {
            return;
        }
        // Short can't be cut further, so the cut tool never highlights it.
        if (tool.CurrentCollider.gameObject.name == "Short")
        {
            return;
        }
        OnAreaTrigger(tool);
    }

    public void OnGrowAreaTrigger(CollisionTriggerTool tool)
    {
        if (!tool.CurrentCollider)
        {
            return;
        }
        // Long can't grow further, so the grow tool ignores it.
        if (tool.CurrentCollider.gameObject.name == "Long")
        {
            return;
        }
        OnAreaTrigger(tool);
    }

    private void SetTriggeringAnimShow(SpriteRenderer hair, bool isShow)
    {
        // Resets to white and drops any pulse before possibly starting a new gray yoyo loop.
        hair.DOKill();
        hair.color = Color.white;
        if (!isShow)
        {
            return;
        }
        hair.DOColor(Color.gray, 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnAreaOutside()
    {
        if (null == _currentHair)
        {
            return;
        }
        SetTriggeringAnimShow(_currentHair, false);

        _currentHair = null;
    }

    void UpdateTriggerTool()
    {
        // Raised once a change has finished, just before the tool is released.
        _onUpdateToolTarget.Invoke();
    }

    public void CheckCutHair(UGUIDrag drag)
    {
        if (null == _currentHair)
        {
            ReleaseTool(drag);
            return;
        }

        SpriteRenderer hair = _currentHair;
        SpriteRenderer toHair;
        Transform hairParent = hair.transform.parent;
        string hairName = hair.gameObject.name;
        string hairParentName = hairParent.gameObject.name;
        // Picks the next shorter sibling. Dropping on Short, or on any other name, just releases
        // the tool.
        if (hairName == "Long")
        {
            toHair = hairParent.Find("Middle").GetComponent<SpriteRenderer>();
        }
        else if (hairName == "Middle")
        {
            toHair = hairParent.Find("Short").GetComponent<SpriteRenderer>();
        }
        else
        {
            ReleaseTool(drag);
            return;
        }

        // The new length is saved before the animation runs.
        _hairHandler.SaveLength(hairParentName, toHair.gameObject.name);

        OnAreaOutside();
        RectTransform target = drag.dragTarget;
        // The tool has an open-state Image on itself and a StateClose child. The loop toggles
        // between them so the tool appears to snip.
        Image stateOpen = target.GetComponent<Image>();
        Image stateClose = target.Find("StateClose").GetComponent<Image>();
        Vector3 pos = target.position;
        Vector3 scale = target.localScale;
        RectTransform targetParent = target.parent.GetComponent<RectTransform>();
        // The tool is reparented under the part's view, keeping its world position and scale. The
        // originals are restored in the last callback.
        target.SetParent(_hairCutToolView.Find(hairParentName));
        target.position = pos;
        target.localScale = scale;

        // 8 steps of 0.3 s each. Odd i shows the open image; even i shows the closed one and plays
        // the snip sound, giving 4 snips. At i = 8 / 2 = 4 the sprites swap, about 1.5 s in.
        int loop = 8;
        int switchIndex = loop/2;
        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < loop; i++)
        {
            bool isOpen = (0 != (i % 2));
            seq.AppendInterval(0.3f);
            seq.AppendCallback(() =>
           {
               stateOpen.enabled = isOpen;
               stateClose.enabled = !isOpen;
                if (!isOpen)
                {
                    AudioManager.Instance.PlaySoundEffect(_actionEffect);
                }
           });
          
            if (i == switchIndex)
            {
                seq.AppendCallback(() =>
                {
                    // The old sprite fades out over 1.5 s and is then hidden with its color reset
                    // to white, so it shows at full alpha if reactivated. The new one starts
                    // transparent, is activated when its fade starts and fades in over 0.5 s.
                    hair.color = Color.white;
                    hair.DOFade(0, 1.5f).OnComplete(() =>
                    {
                        hair.color = Color.white;
                        hair.gameObject.SetActive(false);
                    });
                    toHair.color = new Color(1, 1, 1, 0);
                    toHair.DOFade(1, 0.5f).OnStart(() =>
                    {
                        toHair.gameObject.SetActive(true);
                    });
                });
            }
           
        }
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            _onActionDone.Invoke();
            _actionDoneParticle.Play();
            AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
        });
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
       {
           UpdateTriggerTool();
           // The open state is restored before the tool goes back.
           stateOpen.enabled = true;
           stateClose.enabled = false;
           target.SetParent(targetParent);
           target.position = pos;
           target.localScale = scale;
           ReleaseTool(drag);
       });
    }

    /// <summary>
    /// Mirrors CheckCutHair in the growing direction, with a rocking rotation instead of the
    /// open/closed images.
    /// </summary>
    public void CheckGrowHair(UGUIDrag drag)
    {
        if (null == _currentHair)
        {
            ReleaseTool(drag);
            return;
        }

        SpriteRenderer hair = _currentHair;
        SpriteRenderer toHair;
        Transform hairParent = hair.transform.parent;
        string hairName = hair.gameObject.name;
        string hairParentName = hairParent.gameObject.name;
        
        if (hairName == "Short")
        {
            toHair = hairParent.Find("Middle").GetComponent<SpriteRenderer>();
        }
        else if (hairName == "Middle")
        {
            toHair = hairParent.Find("Long").GetComponent<SpriteRenderer>();
        }
        else
        {
            ReleaseTool(drag);
            return;
        }

        _hairHandler.SaveLength(hairParentName, toHair.gameObject.name);

        OnAreaOutside();
        RectTransform target = drag.dragTarget;
        Vector3 pos = target.position;
        Vector3 scale = target.localScale;
        RectTransform targetParent = target.parent.GetComponent<RectTransform>();
        target.SetParent(_hairCutToolView.Find(hairParentName));
        target.position = pos;
        target.localScale = scale;

        // 9 steps, each rocking -20° then +20° (0.4 s, net zero rotation). The sound plays on even
        // i, 5 times. With 9 / 2 = 4, the swap comes right after the fifth rock.
        int loop = 9;
        int switchIndex = loop / 2;
        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < loop; i++)
        {
            bool isOpen = (0 != (i % 2));
            seq.Append(target.DOLocalRotate(new Vector3(0, 0, -20), 0.2f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear));
            seq.Append(target.DOLocalRotate(new Vector3(0, 0, 20), 0.2f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear));
            seq.AppendCallback(() =>
            {
                if (!isOpen)
                {
                    AudioManager.Instance.PlaySoundEffect(_actionEffect);
                }
            });

            if (i == switchIndex)
            {
                seq.AppendCallback(() =>
                {
                    hair.color = Color.white;
                    hair.DOFade(0, 1.5f).OnComplete(() =>
                    {
                        hair.color = Color.white;
                        hair.gameObject.SetActive(false);
                    });

                    toHair.color = new Color(1, 1, 1, 0);
                    toHair.DOFade(1, 0.5f).OnStart(() =>
                    {
                        toHair.gameObject.SetActive(true);
                    });
                });
            }

        }
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            _onActionDone.Invoke();
            _actionDoneParticle.Play();
            AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
        });
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            UpdateTriggerTool();

            target.SetParent(targetParent);
            target.position = pos;
            target.localScale = scale;
            ReleaseTool(drag);
        });
    }

    /// <summary>
    /// Every exit path ends here: clears the highlight, sends the tool back and raises _onDone.
    /// </summary>
    private void ReleaseTool(UGUIDrag drag)
    {
        OnAreaOutside();
        drag.BackPosition();
        _onDone.Invoke();
    }

}
