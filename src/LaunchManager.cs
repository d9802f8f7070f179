/*
 * Spawns the loading screen aimed at SceneHome and marks the network available once the plugin
 * reports a network check, whatever the message.
 */
using UnityEngine;

public class LaunchManager : MonoBehaviour {
    public GameObject _loadingPrefab;

    void Start()
    {
        GameObject loadingGo = Instantiate(_loadingPrefab);
        LaunchLogic logicController = loadingGo.GetComponent<LaunchLogic>();
        logicController._nextSceneName = "SceneHome";
        PluginManager.Instance.AddNetworkCheckCallBack((string msg) =>
        {
            logicController.IsNetworkAvailable = true;
        });
    }

    void Update()
    {
            
    }
}
