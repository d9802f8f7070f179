/*
 * Confirmation popup whose yes button closes it and spawns a loading screen aimed at the map
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipToMapController : BasePopupScene
{


    protected override void Init()
    {
        base.Init();
    }

    public void OnClickYes()
    {
        Close();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        // The loading screen reads this field to know which scene to load next.
        loading._nextSceneName = "SceneMap";
    }
}
