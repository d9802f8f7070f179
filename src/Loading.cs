using CallbackType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The loading screen between scenes (prefab Resources/LoadingCustom). It survives the scene change,
/// loads _nextSceneName, raises OnLoadEnd once its progress bar is full, and Remove fades it out.
/// </summary>
public class Loading : MonoBehaviour
{
    // Set from Awake until the screen is removed; null means no loading screen is showing.
    public static Loading _current;

    public string _nextSceneName;

    public Image _background;
    public Image _progressBar;
    public float _loadTime = 1f;
    public float _fadeTime = 0.3f;

    public event CallbackV OnLoadEnd;
    public event CallbackV OnRemoved;

    public bool IsLoadingProgressEnded { get; private set; }

    void Awake()
    {
        SetCurrent(this);
        DontDestroyOnLoad(gameObject);
    }

    // _nextSceneName is assigned after Instantiate, so it is read here and not in Awake.
    void Start()
    {
        SceneManager.LoadScene(_nextSceneName);
        _progressBar.fillAmount = 0f;
        _progressBar.DOFillAmount(1f, _loadTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            IsLoadingProgressEnded = true;
            if (OnLoadEnd != null)
            {
                OnLoadEnd();
            }
        });
    }

    /// <summary>
    /// Fades the screen out; then it is no longer current, OnRemoved is raised and it is destroyed.
    /// </summary>
    public void Remove()
    {
        _background.DOFade(0f, _fadeTime).OnComplete(() =>
        {
            SetCurrent(null);
            if (OnRemoved != null)
            {
                OnRemoved();
            }
            Destroy(gameObject);
        });
    }

    protected virtual void SetCurrent(Loading loading)
    {
        _current = loading;
    }
}
