using UnityEngine;

/// <summary>
/// Keeps what is bought, by product (GameManager's product ids), and what a rewarded video unlocked,
/// by key, in PlayerPrefs.
/// </summary>
public class LockManager
{
    public enum SCENE_TYPE
    {
        NONE,
        HOME,
        OPENING,
        MAP,
        LEVEL_1,
        LEVEL_2,
        LEVEL_3,
        LEVEL_4,
        LEVEL_5,
        LEVEL_6,
        LEVEL_7,
    }

    public enum IAP_TYPE
    {
        FULL,
        NOADS,
        LEVELS,
        CHARACTERS,
        DECORATIONS,
    }

    private static LockManager _instance = null;

    public static LockManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LockManager();
            }
            return _instance;
        }
    }

    public string LockSceneKey(SCENE_TYPE sceneType)
    {
        return string.Format("LOCK_SCENE_{0}", sceneType);
    }

    public string ProductId(IAP_TYPE iapType)
    {
        switch (iapType)
        {
            case IAP_TYPE.FULL: return GameManager.Instance.KEY_FULL;
            case IAP_TYPE.NOADS: return GameManager.Instance.KEY_NOADS;
            case IAP_TYPE.LEVELS: return GameManager.Instance.KEY_LEVELS;
            case IAP_TYPE.CHARACTERS: return GameManager.Instance.KEY_CHARACTERS;
            default: return GameManager.Instance.KEY_DECORATIONS;
        }
    }

    public bool IsIapUnlocked(IAP_TYPE iapType)
    {
        return PlayerPrefs.GetInt(string.Format("IAP_{0}", ProductId(iapType)), 0) == 1;
    }

    public void SetIapUnlocked(IAP_TYPE iapType)
    {
        PlayerPrefs.SetInt(string.Format("IAP_{0}", ProductId(iapType)), 1);
        PlayerPrefs.Save();
    }

    public void SetVideoUnlocked(string key)
    {
        PlayerPrefs.SetInt(string.Format("VIDEO_{0}", key), 1);
        PlayerPrefs.Save();
    }

    public bool IsFullUnlocked()
    {
        return IsIapUnlocked(IAP_TYPE.FULL);
    }

    public bool IsNoAdsUnlocked()
    {
        return IsIapUnlocked(IAP_TYPE.NOADS) || IsFullUnlocked();
    }

    /// <summary>
    /// Levels items open with the levels or full purchase, or one by one through a rewarded video.
    /// </summary>
    public bool IsLevelsItemUnlocked(string key)
    {
        return IsItemUnlocked(IAP_TYPE.LEVELS, key);
    }

    /// <summary>
    /// An item sold in a product (levels or decorations) opens with that product or the full one, or
    /// alone through a rewarded video.
    /// </summary>
    public bool IsItemUnlocked(IAP_TYPE iapType, string key)
    {
        return IsIapUnlocked(iapType) || IsFullUnlocked()
            || PlayerPrefs.GetInt(string.Format("VIDEO_{0}", key), 0) == 1;
    }
}
