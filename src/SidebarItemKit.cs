using UnityEngine;

/// <summary>
/// A sidebar's item list.
/// </summary>
public class SidebarItemKit : MonoBehaviour
{
    public void InitItem(CallbackType.CallbackV onReady)
    {
        onReady();
    }

    public void UnlockAll()
    {
    }
}
