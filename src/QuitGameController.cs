/*
 * Confirmation popup whose yes button closes it, then asks the plugin layer to quit the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitGameController : BasePopupScene
{


    protected override void Init()
    {
        base.Init();
    }

    public void OnClickYes()
    {
        Close();
        PluginManager.Instance.QuitGame();
    }
}
