// Stand-ins for Unity's coroutine yields; Engine.cs resumes them.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>Waits the seconds in scaled time, and at least one frame.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal bool _stopped;
        internal bool _endOfFrame;
        internal int _yieldFrame;
        internal float _resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }
    }
}
