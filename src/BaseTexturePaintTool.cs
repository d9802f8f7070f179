/*
 * Swaps the texture a ScribbleTool paints on, loading images from URLs built with _formatImage,
 * and reports paint completion through UnityEvents. A sidebar click closes the _canUpdateAndShow
 * gate and loads the chosen image. When that image has loaded, popup effects play, the painter
 * resets and index 1's image is reloaded, which opens the gate again. OnPaintFinish marks the
 * paint as complete and plays the drop effect; CheckPaintComplete later fires either the complete
 * or the not-complete event. The last loaded asset is held in _lastAsset and disposed when a
 * different asset replaces it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using DragonBones;
/// <summary>
/// 贴图绘制工具
/// </summary>
[RequireComponent(typeof(ScribbleTool))]
public class BaseTexturePaintTool : MonoBehaviour
{
    public enum PainterNameType
    {
        MAIN_PAINTER,
        TEMP_PAINTER
    }
    /// <summary>
    /// The asset currently shown on the tool. It stays cached until a different asset loads, and is
    /// then uncached and disposed.
    /// </summary>
    private ResManager.Asset _lastAsset;
    bool _isPaintComplete = false; // 绘制是否完成

    public GameObject _particlePopupDone; //气泡特效
    public AudioClip _soundPopupDone; // 气泡的音效
    [Space]
    public GameObject _dropToolParticle;// 拖到画布上使用效果
	public AudioClip _dropToolSound;// 拖到画布上使用音效
	/// <summary>
	/// Cleared on each sidebar click, so the drop particle and sound play at most once per texture
	/// change, whether DropToolEffect or OnPaintFinish triggers them.
	/// </summary>
	private bool _hasPlayDropToolEffectOnceAfterChange = false;//记录切换后播过一次拖拽效果播放，便于完成后播放拖拽完成效果
    public bool _isPlayRandomVOAfterDropTool;  // 拖动工具播放随机VO
    [SerializeField]
    protected UnityEvent _onTriggerChange = new UnityEvent();
    public UnityEvent OnTriggerChange { get { return this._onTriggerChange; } }

    public string _formatImage = "{0}.png"; //图片url格式

    // 完成绘制
    [SerializeField]
    protected UnityEvent _onPaintComplete = new UnityEvent();
    public UnityEvent OnPaintComplete { get { return this._onPaintComplete; } }

    [SerializeField]
    protected UnityEvent _onPaintNotComplete = new UnityEvent();
    public UnityEvent OnPaintNotComplete { get { return this._onPaintNotComplete; } }

    [SerializeField]
    protected UnityEvent _onPaintCompleteDelay = new UnityEvent();
    public UnityEvent OnPaintCompleteDelay { get { return this._onPaintCompleteDelay; } }

    [SerializeField]
    protected UnityEvent _onPaintFinishEvent = new UnityEvent();  // 绘制100%事件
    public UnityEvent OnPaintFinishEvent { get { return this._onPaintFinishEvent; } }

    int _currentIndex = 1; // 当前绘制部位
    public int _totalTextureCount = 1; //当前绘制总部位数

    /// <summary>
    /// Gate for texture changes. OnClickSidebarItem and UpdateTextureAndShow clear it; only
    /// DelayUpdateUniquePaintTexture sets it again.
    /// </summary>
    protected bool _canUpdateAndShow = true;// 可以更新纹理
    public bool _isAutoPlayRandomVO = true; 

    public ScribbleTool Tool
    {
        get { return GetComponent<ScribbleTool>(); }
    }

    // 拖动工具改变画布纹理触发的粒子系统
    public void DropToolEffect()
    {
		PaintCompleteEffect ();
    }
	/// <summary>
	/// When enabled, random VO plays on every call. The particle and sound play only once until the
	/// next sidebar click, and the sound plays only if a particle system was found and played.
	/// </summary>
	private void PaintCompleteEffect(){
		if (_isPlayRandomVOAfterDropTool)
			GameManager.Instance.PlayRandomSidebarSoundEffect ();
		if (_hasPlayDropToolEffectOnceAfterChange) {
			return;
		}
		_hasPlayDropToolEffectOnceAfterChange = true;
		if (PlayParticle (_dropToolParticle)) {
			PlaySoundEffect (_dropToolSound);
		}
	}
    /// <summary>
    /// Returns true only when obj carries a ParticleSystem or a Particle2DSystem and it was played;
    /// a ParticleSystem is checked first.
    /// </summary>
    protected bool PlayParticle(GameObject obj)
    {
        if (null == obj)
        {
            return false;
        }
        if (obj.GetComponent<ParticleSystem>())
        {
            obj.GetComponent<ParticleSystem>().Play();
			return true;
        }
        else if (obj.GetComponent<Particle2DSystem>())
        {
            obj.GetComponent<Particle2DSystem>().Play();
			return true;
        }
		return false;
    }

    
    protected void PlaySoundEffect(AudioClip soundEffect)
    {
        if (null == soundEffect)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect(soundEffect, 1.0f);
    }

    /// <summary>
    /// Reads the flag that OnPaintFinish sets and that ClearPainter or ResetPainter clears. When
    /// the paint is complete, the delayed event follows two seconds later.
    /// </summary>
    public void CheckPaintComplete()
    {
        if (!_isPaintComplete)
        {
            OnPaintNotComplete.Invoke();
        }
        else
        {
			OnPaintComplete.Invoke ();
            StartCoroutine(DelayCompleteCallback());
        }
    }
    System.Collections.IEnumerator DelayCompleteCallback()
    { 
        yield return new WaitForSeconds(2f);
        OnPaintCompleteDelay.Invoke();
    }

    /// <summary>
    /// Always loads index 1's image, whatever was picked. The gate opens before the load starts, so
    /// a new click can begin while that load is still pending.
    /// </summary>
    public System.Collections.IEnumerator DelayUpdateUniquePaintTexture(float delay = 0f,CallbackType.CallbackI callback = null)
    {
        yield return new WaitForSeconds(delay);
        _canUpdateAndShow = true;
        var index = 1;
        UpdateToolTexture(index,callback);
    }

    public void UpdateUniquePaintTexture(CallbackType.CallbackI callback = null)
    {
        StartCoroutine(DelayUpdateUniquePaintTexture(0f, callback));
    }

    /// <summary>
    /// Takes the same gate as a sidebar click, but its load callback only resets the painter. The
    /// gate stays closed until DelayUpdateUniquePaintTexture runs.
    /// </summary>
    void UpdateTextureAndShow(int index, float delay = 0f)
    {
        if (!_canUpdateAndShow)
        {
            return;
        }
        _canUpdateAndShow = false;
        UpdateToolTexture(index, (int doneIndex) =>
            {
                Tool.ResetPainter();
            });
    }
    protected virtual void SelectItem(int index)
    {
        UpdateToolTexture(index, (int doneIndex) =>
            {
                if (_isAutoPlayRandomVO)
                {
                    GameManager.Instance.PlayRandomSidebarSoundEffect();
                }
                if (PlayParticle(_particlePopupDone))
                {
                    PlaySoundEffect(_soundPopupDone);
                }
                OnDoneSidebarItemChanged(index);
            });
    }
    protected virtual void SelectReset()
    {
        UpdateToolTexture(0,(int doneIndex) =>
            {

                OnDoneSidebarItemChanged(0);
            });
    }

    /// <summary>
    /// Index 0 means reset and goes through SelectReset; any other index selects that image. Clicks
    /// that arrive while a change is in progress are dropped.
    /// </summary>
    public void OnClickSidebarItem(int index)
    {
        if (!_canUpdateAndShow)
        {
            return;
        }
		OnTriggerChange.Invoke ();
        _canUpdateAndShow = false;
        _hasPlayDropToolEffectOnceAfterChange = false;
        if (index == 0)
        {
            SelectReset();
        }
        else
        {
            SelectItem(index);
        }
    }

    /// <summary>
    /// Runs once the picked image has loaded: it clears the strokes, then starts the reload of
    /// index 1 that opens the gate again.
    /// </summary>
    protected virtual void OnDoneSidebarItemChanged(int index)
    {
        Tool.ResetPainter();
        StartCoroutine(DelayUpdateUniquePaintTexture());
    }
    public virtual void OnPaintPercentage(float percentage)
    {
    }

    public virtual void OnPaintFinish()
    {
        _isPaintComplete = true;
		Tool.ShowScribbleComplete ();
		PaintCompleteEffect ();
        OnPaintFinishEvent.Invoke();
    }

    /// <summary>
    /// If a change is still locked when a drag ends, the reload after 0.1 s opens the gate again.
    /// </summary>
    public void OnToolDragEnd()
    {
        if (!_canUpdateAndShow)
        {
            StartCoroutine(DelayUpdateUniquePaintTexture(0.1f));
        }
    }

    public void ClearPainter()
    {
        Tool.ClearPainter();
        _isPaintComplete = false;
    }
    public void ResetPainter()
    {
        Tool.ResetPainter();
        this._isPaintComplete = false;
    }
    /// <summary>
    /// Both load handlers pass the requested index to callback, so the caller is told even when no
    /// texture arrives. _currentIndex and _lastAsset change only when a texture was loaded.
    /// </summary>
    public void UpdateToolTextureByUrl(string url, int index, CallbackType.CallbackI callback = null)
    {
        ResManager.Asset asset = new ResManager.Asset(url);
        ResManager.Instance.LoadAsset(asset, (ResManager.Asset obj) =>
            {
                if (null != obj.texture)
                {
                    Tool.SetReplaceTexture(obj.texture);
                    // Reloading the same asset skips the dispose, so the texture that was just set
                    // is not released.
                    if (null != _lastAsset && _lastAsset != obj)
                    {
                        _lastAsset.cached = false;
                        ResManager.Instance.DisposeAsset(_lastAsset);
                    }

                    obj.cached = true;
                    _lastAsset = obj;
                    _currentIndex = index;
                }
                if (null != callback)
                {
                    callback(index);
                }
            }, (ResManager.Asset obj) =>
                {
                    if (null != callback)
                    {
                        callback(index);
                    }
                });
    }


    public void UpdateToolTexture(string key, CallbackType.CallbackI callback = null)
    {
        var url = string.Format(_formatImage, key);
        UpdateToolTextureByUrl(url, 0, callback);
    }

    /// <summary>
    /// With the default format, index 3 gives "3.png". Subclasses can override this to choose other
    /// URLs.
    /// </summary>
    protected virtual string GetUrlByIndex(int index)
    {
        return string.Format(_formatImage, index);
    }
    public void UpdateToolTexture(int index, CallbackType.CallbackI callback = null)
    {
        var url = GetUrlByIndex(index);
        UpdateToolTextureByUrl(url, index, callback);
    }
}
