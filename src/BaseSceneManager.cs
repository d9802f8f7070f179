/*
 * Base for scene managers that preload resources through the required ResPreloadManager.
 * StartPreload runs the ActionBeforePreload hook first, then calls PreLoadComplete from the
 * preload callback; both hooks are empty here for subclasses to override. The class also plays the
 * background music or a delayed entry sound and toggles an optional click-blocking view.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ResPreloadManager))]
public class BaseSceneManager : MonoBehaviour
{
    public GameObject _blockView; //-> 点击屏蔽

    //->场景背景音乐
    public AudioClip _bgMusic;

    //->场景进入时的特效音
    public AudioClip _onEnterEffect;


    protected ResPreloadManager _preloadManager; //资源预加载管理类

    //分离预加载过程
    public virtual void StartPreload()
    {
        // _preloadManager stays null until StartPreload runs.
        _preloadManager = GetComponent<ResPreloadManager>();
        //开始预加载场景相关资源
        ActionBeforePreload();
        _preloadManager.StartPreload(delegate
        {
            PreLoadComplete();
        });
    }

    public virtual void ActionBeforePreload()
    {

    }

    //预加载完成之后的处理
    protected virtual void PreLoadComplete()
    {
        
    }

    //播放背景音乐
    public void PlayBackgroundMusic()
    {
        // Nothing plays when no clip is assigned or GameManager.DebugMute is set.
        if(_bgMusic && !GameManager.DebugMute)
        {
            AudioManager.Instance.PlayBgMusic (_bgMusic); //播放背景音乐
        }
    }

    //播放进入场景特效音
    public IEnumerator PlayOnEnterEffectByDelay(float delay)
    {
        // As an iterator, this only waits when it is run through StartCoroutine.
        yield return new WaitForSeconds(delay);
        if (_onEnterEffect)
        {
            AudioManager.Instance.PlaySoundEffect(_onEnterEffect);
        }
    }

	void OnDestroy ()
	{
      
    }

    public void ShowBlockView()
    {
        // The null check makes the blocking view optional.
        if (null == _blockView) return;
        _blockView.SetActive(true);
    }

    public void HideBlockView()
    {
        if (null == _blockView) return;
        _blockView.SetActive(false);
    }


}
