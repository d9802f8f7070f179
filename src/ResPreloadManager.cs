using CallbackType;
using UnityEngine;

/// <summary>
/// Loads the scene's ResPreloadKits before the scene starts, then calls back once.
/// </summary>
public class ResPreloadManager : MonoBehaviour
{
    public void StartPreload(CallbackV callback = null)
    {
        ResPreloadKit[] arrayKit = GetComponentsInChildren<ResPreloadKit>(true);
        int remaining = arrayKit.Length;
        // With nothing to load the scene starts at once.
        if (remaining == 0)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        foreach (ResPreloadKit kit in arrayKit)
        {
            kit.Preload(delegate
            {
                remaining -= 1;
                if (remaining == 0 && callback != null)
                {
                    callback();
                }
            });
        }
    }
}
