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
    }
}
