using System;
using UnityEngine.Events;

// The callback delegates and the serializable events that the scripts share.
namespace CallbackType
{
    public delegate void CallbackV();

    public delegate void CallbackB(bool b);

    public delegate void CallbackI(int i);

    [Serializable]
    public class UnityEventV : UnityEvent
    {
    }

    [Serializable]
    public class UnityEventI : UnityEvent<int>
    {
    }

    [Serializable]
    public class UnityEventF : UnityEvent<float>
    {
    }

    [Serializable]
    public class UnityEventS : UnityEvent<string>
    {
    }
}
