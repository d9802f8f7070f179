using UnityEngine;

/// <summary>
/// The locks of a tool: a purchase lock, and the mission-order lock.
/// </summary>
public class LockItemKit : MonoBehaviour
{
    public bool IsLock()
    {
        return false;
    }

    public void Unlock()
    {
    }

    public void SetToolLock(bool isLock)
    {
    }
}
