// Stand-ins for Unity's Component, Behaviour and MonoBehaviour: the component model and coroutines.
// The engine stand-in (Engine.cs) calls the message methods.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool _awoken;

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject._transform; } }

        internal override string GetName() { return _gameObject.name; }
        internal override void SetName(string value) { _gameObject.name = value; }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        /// <summary>On this object or the nearest parent that has one.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                T found = t._gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                bool live = _gameObject != null && _gameObject.IsLive && _awoken;
                _enabled = value;
                if (live) Engine.SendLifecycle(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _started;
        [NonSerialized] readonly System.Collections.Generic.List<IEnumerator> _invokes = new System.Collections.Generic.List<IEnumerator>();

        /// <summary>
        /// Runs the routine at once up to its first yield; it then resumes from the frame loop.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.StartCoroutine(coroutine);
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, routine);
        }

        /// <summary>Calls the method by name after the delay, then every rate seconds (scaled time).</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            IEnumerator routine = Repeat(methodName, time, repeatRate);
            _invokes.Add(routine);
            StartCoroutine(routine);
        }

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            System.Reflection.MethodInfo method = Engine.FindMethod(GetType(), methodName, 0);
            yield return new WaitForSeconds(time);
            while (true)
            {
                Engine.Invoke(this, method, null);
                yield return new WaitForSeconds(repeatRate);
            }
        }

        public void CancelInvoke()
        {
            foreach (IEnumerator routine in _invokes) StopCoroutine(routine);
            _invokes.Clear();
        }
    }
}
