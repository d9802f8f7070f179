using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the background music, fire-and-forget sound effects, and music entries that keep playing
/// (and loop by default) until stopped by their id or path. Mute silences all of them.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;

    AudioSource _bgMusicSource;
    AudioSource _soundEffectSource;
    Dictionary<string, AudioSource> _dicMusic = new Dictionary<string, AudioSource>();
    Dictionary<string, string> _dicMusicPath = new Dictionary<string, string>();
    bool _isMute = false;

    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _bgMusicSource = gameObject.AddComponent<AudioSource>();
        _bgMusicSource.loop = true;
        _soundEffectSource = gameObject.AddComponent<AudioSource>();
    }

    void Update()
    {
        // Finished or removed music entries are forgotten; their ids then stop nothing.
        foreach (string guid in new List<string>(_dicMusic.Keys))
        {
            AudioSource source = _dicMusic[guid];
            if (null == source || !source.isPlaying)
            {
                StopMusicByGUID(guid);
            }
        }
    }

    public bool IsMute
    {
        get
        {
            return _isMute;
        }

        set
        {
            _isMute = value;
            _bgMusicSource.mute = value;
            _soundEffectSource.mute = value;
            foreach (AudioSource source in _dicMusic.Values)
            {
                if (null != source)
                {
                    source.mute = value;
                }
            }
        }
    }

    /// <summary>
    /// With isContinue, the clip that is already playing goes on instead of starting again.
    /// </summary>
    public void PlayBgMusic(AudioClip clip, bool isContinue = true)
    {
        if (isContinue && _bgMusicSource.clip == clip && _bgMusicSource.isPlaying)
        {
            return;
        }
        _bgMusicSource.clip = clip;
        _bgMusicSource.Play();
    }

    public void PlaySoundEffect(AudioClip clip, float volume = 1f, float delay = 0f)
    {
        if (null == clip)
        {
            return;
        }
        if (delay > 0f)
        {
            StartCoroutine(PlaySoundEffectByDelay(clip, volume, delay));
            return;
        }
        _soundEffectSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// The path is a Resources path without extension, such as "CommonAudio/button_click".
    /// </summary>
    public void PlaySoundEffect(string resourcePath, float volume = 1f, float delay = 0f)
    {
        PlaySoundEffect(Resources.Load<AudioClip>(resourcePath), volume, delay);
    }

    IEnumerator PlaySoundEffectByDelay(AudioClip clip, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        _soundEffectSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Starts a music entry and returns its id for StopMusicByGUID. Unless dontDestroy is set, the
    /// entry ends with the scene.
    /// </summary>
    public string PlayMusic(AudioClip clip, float volume = 1f, bool isLoop = true, bool dontDestroy = false)
    {
        if (null == clip)
        {
            return null;
        }
        GameObject go = new GameObject("Music_" + clip.name);
        if (dontDestroy)
        {
            go.transform.SetParent(transform);
        }
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = isLoop;
        source.mute = _isMute;
        source.Play();

        string guid = Guid.NewGuid().ToString();
        _dicMusic[guid] = source;
        return guid;
    }

    /// <summary>
    /// Music started by path can also be stopped by that path.
    /// </summary>
    public string PlayMusic(string path, float volume = 1f, bool isLoop = true, bool dontDestroy = false)
    {
        string guid = PlayMusic(Resources.Load<AudioClip>(path), volume, isLoop, dontDestroy);
        if (null != guid)
        {
            _dicMusicPath[path] = guid;
        }
        return guid;
    }

    public void StopMusicByGUID(string guid)
    {
        AudioSource source;
        if (null == guid || !_dicMusic.TryGetValue(guid, out source))
        {
            return;
        }
        _dicMusic.Remove(guid);
        if (null != source)
        {
            source.Stop();
            Destroy(source.gameObject);
        }
    }

    public void StopMusicByPath(string path)
    {
        string guid;
        if (_dicMusicPath.TryGetValue(path, out guid))
        {
            _dicMusicPath.Remove(path);
            StopMusicByGUID(guid);
        }
    }
}
