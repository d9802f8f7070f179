/*
 * Lets the player drag a dye tool onto a hair sprite and recolors that hair part. OnAreaTrigger
 * and OnAreaOutside track which hair sprite the dragged tool is over and pulse it gray. On
 * release, CheckDyeHair plays a brushing tween on the tool under the matching view. UpdateHair
 * then reloads the Short, Middle and Long sprites of that part with the selected color index and
 * records it in the hair handler. OnClickSidebarItem picks the color; index 0 resets all three
 * parts to index 0 and hides the tool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class ToolDye : MonoBehaviour
{

    public HairHandler _hairHandler;

    public string _formatImage = "{0}.png";

    public CallbackType.UnityEventV _onActionDone;
    public CallbackType.UnityEventV _onDone;

    public Transform _hair;
    public RectTransform _hairCutToolView;

    public AudioClip _actionEffect;
    public ParticleSystem _actionDoneParticle;

    /// <summary>
    /// One map per hair part (Back, Left, Right), keyed by length name. Each holds the asset
    /// currently shown so it can be released when replaced. Start fills the keys with null.
    /// </summary>
    Dictionary<string, ResManager.Asset> _lastAssetBack = new Dictionary<string, ResManager.Asset>();
    Dictionary<string, ResManager.Asset> _lastAssetLeft = new Dictionary<string, ResManager.Asset>();
    Dictionary<string, ResManager.Asset> _lastAssetRight = new Dictionary<string, ResManager.Asset>();

    private CollisionTriggerTool _tool;
    private bool _isEnabled = false;
    private SpriteRenderer _currentHair = null;

    /// <summary>
    /// Color index chosen in the sidebar; only the reset path sets it to 0.
    /// </summary>
    private int _targetImageIndex;

    // Use this for initialization
    void Start()
    {
        // Keys must exist before UpdateTargetSpriteByUrl indexes the maps, since reading a missing
        // key throws. The three length names match the child sprites under each part.
        _tool = transform.GetComponent<CollisionTriggerTool>();

        string[] arrayName = {
            "Long","Middle","Short"
        };
        for (int i = 0; i < arrayName.Length; i++)
        {
            string name = arrayName[i];
            _lastAssetBack.Add(name, null);
            _lastAssetLeft.Add(name, null);
            _lastAssetRight.Add(name, null);
        }
    }

    public void OnAreaTrigger(CollisionTriggerTool tool)
    {
        // Frames where the tool touches nothing, and colliders without a sprite, are ignored.
        if (!tool.CurrentCollider)
        {
            return;
        }
        SpriteRenderer sprite = tool.CurrentCollider.GetComponent<SpriteRenderer>();
        if (null == sprite)
        {
            return;
        }

        // Re-entering the same sprite does nothing, so its pulse isn't restarted. Switching to
        // another sprite stops the old pulse first.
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

    private void SetTriggeringAnimShow(SpriteRenderer hair, bool isShow)
    {
        // Killing existing tweens and restoring white before starting keeps pulses from stacking.
        // The pulse fades to gray and back every second with no end (-1 loops).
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
    /// <summary>
    /// Common end of every drop: clears the highlight, sends the tool back to its start and raises
    /// _onDone.
    /// </summary>
    private void ReleaseTool(UGUIDrag drag)
    {
        OnAreaOutside();
        drag.BackPosition();
        _onDone.Invoke();
    }

    public void CheckDyeHair(UGUIDrag drag)
    {
        if (null == _currentHair)
        {
            ReleaseTool(drag);
            return;
        }

        // The sprite and part name are captured before OnAreaOutside clears _currentHair.
        SpriteRenderer hair = _currentHair;
        Transform hairParent = hair.transform.parent;
        string hairParentName = hairParent.gameObject.name;

        OnAreaOutside();

        // The tool is reparented under the tool-view child named like the hair part, keeping its
        // world position and scale, so the anchored offsets below are relative to that part. These
        // values are restored at the end.
        RectTransform target = drag.dragTarget;
        Vector3 pos = target.position;
        Vector3 scale = target.localScale;
        RectTransform targetParent = target.parent.GetComponent<RectTransform>();
        target.SetParent(_hairCutToolView.Find(hairParentName));
        target.position = pos;
        target.localScale = scale;
        Vector2 resetPos = target.anchoredPosition;

        // Timeline: a 0.3 s wait, then a 0.5 s tilt to 30° while moving 20 px right. After that, 3
        // rounds of a sound plus 40 px up and back (1 s each), about 3.8 s before the hair
        // updates.
        int loop = 3;
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.3f);
        seq.Append(target.DOAnchorPos(resetPos + new Vector2(20, 0), 0.5f));
        seq.Join(target.DOLocalRotate(new Vector3(0, 0, 30), 0.5f));
        for (int i = 0; i < loop; i++)
        {
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(_actionEffect);
            });
            seq.Append(target.DOAnchorPos(resetPos + new Vector2(0, 40), 0.5f));
            seq.Append(target.DOAnchorPos(resetPos, 0.5f));
        }
        seq.AppendCallback(() => {
            // The finish effects and tool release run only after all three length sprites have
            // loaded or failed.
            UpdateHair(hairParent, _targetImageIndex, () =>
            {

                Sequence seqFinish = DOTween.Sequence();
                seqFinish.AppendInterval(0.1f);
                seqFinish.AppendCallback(() =>
                {
                    _onActionDone.Invoke();
                    _actionDoneParticle.Play();
                    AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
                });
                seqFinish.AppendInterval(0.1f);
                seqFinish.AppendCallback(() =>
                {
                    target.SetParent(targetParent);
                    target.position = pos;
                    target.localScale = scale;
                    ReleaseTool(drag);
                });
            });
        });
    }
    
    /// <summary>
    /// Loads Short, then Middle, then Long as a chain, each started in the previous one's callback,
    /// and calls callback after Long. The success flags are not checked, so a failed load still
    /// continues the chain. The color is saved right away, before any load completes.
    /// </summary>
    void UpdateHair(Transform hairParent, int index, CallbackType.CallbackV callback)
    {
        UpdateTargetSpriteByUrl(hairParent, "Short", index, (bool bArgu1) =>
        {
            UpdateTargetSpriteByUrl(hairParent, "Middle", index, (bool bArgu2) =>
            {
                UpdateTargetSpriteByUrl(hairParent, "Long", index, (bool bArgu3) =>
                {
                    callback();
                });
            });
        });
        _hairHandler.SaveColor(hairParent.gameObject.name, index);
    }


    /// <summary>
    /// 开启关闭染发工具
    /// </summary>
    /// <param name="isEnabled"></param>
    public void SetToolEnabled(bool isEnabled)
    {
        // Repeated calls with the same state do nothing. Enabled puts the tool at (180, -186) with
        // an endless 10 px bob over 0.6 s. Disabled moves it 1000 px right to x = 1180 and stops
        // the bob.
        if (isEnabled == _isEnabled)
        {
            return;
        }
        _isEnabled = isEnabled;
        Vector2 toolPos = new Vector2(180f, -186f);
        if (!isEnabled)
        {
            toolPos.x += 1000;
        }
        RectTransform rect = _tool.GetComponent<RectTransform>();
        rect.anchoredPosition = toolPos;

        rect.DOKill();
        if (isEnabled)
        {
            rect.DOAnchorPosY(toolPos.y + 10, 0.6f).SetLoops(-1, LoopType.Yoyo);
        }
    }


    /// <summary>
    /// Stops the bob but leaves the tool where it is.
    /// </summary>
    public void StopToolTipAnim()
    {
        RectTransform rect = _tool.GetComponent<RectTransform>();
        rect.DOKill();
    }

    void SelectReset()
    {
        // All three parts go back to index 0, not just one. The empty callback means nothing waits
        // for the loads.
        SetToolEnabled(false);
        _targetImageIndex = 0;

        string[] arrayName = { "Back","Left","Right" };
        for (int i = 0; i < arrayName.Length; i++)
        {
            // Relies on _hair having children named Back, Left and Right, the only names
            // GetDicLastAssetByName maps.
            Transform hair = _hair.Find(arrayName[i]);
            UpdateHair(hair, _targetImageIndex, () =>
            {
            });
        }

    }
    void SelectItem(int index)
    {
        SetToolEnabled(true);
        _targetImageIndex = index;
    }


    public void OnClickSidebarItem(int index)
    {
        // Index 0 means reset; any other index selects that color and shows the tool.
        if (0 == index)
        {
            SelectReset();
            return;
        }
        SelectItem(index);
    }

    string GetImagePath(string hairParentPartName, string hairPartName, int index)
    {
        // The part name fills {0}, the length name {1} and the index {2} of _formatImage. With the
        // default "{0}.png" and part Back, the result is "Back.png" for every length and index.
        return string.Format(_formatImage, hairParentPartName, hairPartName, index);
    }


    /// <summary>
    /// Maps a part name to its asset dictionary; any other name returns null.
    /// </summary>
    Dictionary<string, ResManager.Asset> GetDicLastAssetByName(string name)
    {
        if ("Back" == name)
        {
            return _lastAssetBack;
        }
        if ("Left" == name)
        {
            return _lastAssetLeft;
        }
        if ("Right" == name)
        {
            return _lastAssetRight;
        }
        return null;
    }

    public void UpdateTargetSpriteByUrl(Transform hairParent, string lengthName, int index, CallbackType.CallbackB callback = null)
    {
        // The previous asset is read before loading so it can be disposed once the new one
        // arrives.
        SpriteRenderer hair = hairParent.Find(lengthName).GetComponent<SpriteRenderer>();
        Dictionary<string, ResManager.Asset> dicLastAsset = GetDicLastAssetByName(hairParent.gameObject.name);
        ResManager.Asset lastAsset = dicLastAsset[lengthName];
        string url = GetImagePath(hairParent.gameObject.name, hair.gameObject.name, index);

        ResManager.Instance.LoadAsset(new ResManager.Asset(url), (ResManager.Asset obj) =>
        {
            bool isOK = false;
            // A loaded asset without a sprite reports false and leaves the old sprite and cache
            // entry in place.
            if (null != obj.sprite)
            {
                hair.sprite = obj.sprite;
                // The previous asset is uncached and disposed only if it is a different object, so
                // reloading the same asset keeps it. The new one is marked cached while it is
                // shown.
                if (null != lastAsset && lastAsset != obj)
                {
                    lastAsset.cached = false;
                    ResManager.Instance.DisposeAsset(lastAsset);
                }
                obj.cached = true;

                lastAsset = obj;
                dicLastAsset[lengthName] = obj;
                isOK = true;
            }

            if (null != callback)
            {
                callback(isOK);
            }
        }, (ResManager.Asset obj) =>
        {
            if (null != callback)
            {
                // On load failure the callback gets false, which still lets UpdateHair's chain
                // continue.
                callback(false);
            }
        });
    }
}
