using UnityEngine;

/// <summary>
/// The loading screen of the first launch: Loading's protocol with its own current instance, and the
/// result of the network check.
/// </summary>
public class LaunchLogic : Loading
{
    public static new LaunchLogic _current;

    public bool IsNetworkAvailable { get; set; }

    protected override void SetCurrent(Loading loading)
    {
        _current = (LaunchLogic)loading;
    }
}
