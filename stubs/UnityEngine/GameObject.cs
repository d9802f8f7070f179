// Stand-in for Unity's GameObject: components, active state, Find and SendMessage. A placeholder (an
// object the stand-in made for a serialized field or a Resources path, and its copies) answers
// GetComponent for a concrete component it lacks with a new blank one: the scene content that is not
// written. That content has been in the scene since it loaded, so the new component has started.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isPlaceholder;
        internal bool _inScene = true;
        internal bool _dontDestroyOnLoad;

        public GameObject(string name) : this(name, false, true) { }

        /// <summary>A new root; one that is not inScene is a prefab asset.</summary>
        internal GameObject(string name, bool rectTransform, bool inScene)
        {
            this.name = name;
            _transform = rectTransform ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            _inScene = inScene;
            if (_inScene) Engine.Roots.Add(this);
        }

        public Transform transform { get { return _transform; } }

        public bool activeSelf { get { return _activeSelf; } }

        internal bool activeInHierarchy
        {
            get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        // In a scene (not a prefab asset), not destroyed, and active with all its parents.
        internal bool IsLive
        {
            get { return !_destroyed && activeInHierarchy && _transform.root.gameObject._inScene; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasLive = IsLive;
            if (!value && wasLive) Engine.BecomeInactive(this);
            _activeSelf = value;
            if (value && IsLive) Engine.BecomeLive(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponentNoPlaceholder(require.m_Type0) == null) AddComponent(require.m_Type0);
            }
            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform)) _transform.ReplaceWithRect();
                return _transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        internal Component GetComponentNoPlaceholder(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            Component found = GetComponentNoPlaceholder(typeof(T));
            if (found == null && _isPlaceholder && typeof(Component).IsAssignableFrom(typeof(T))
                && !typeof(T).IsAbstract)
            {
                found = Serialization.AddBlankComponent(this, typeof(T));
                Engine.StartNow(found);
            }
            return found == null ? default(T) : (T)(object)found;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        // go is active in the hierarchy, or inactive objects are included.
        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go._transform._children)
            {
                if (includeInactive || child._gameObject._activeSelf) CollectInChildren(child._gameObject, includeInactive, list);
            }
        }

        /// <summary>
        /// Calls the named method, whatever its access, on every active, enabled MonoBehaviour of this
        /// object; an error is logged when none has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                var behaviour = c as MonoBehaviour;
                if (behaviour == null || behaviour._destroyed || !behaviour.enabled || !IsLive) continue;
                MethodInfo method = Engine.FindMethod(c.GetType(), methodName, value == null ? -1 : 1);
                if (method == null) continue;
                received = true;
                object[] args = method.GetParameters().Length == 0 ? null
                    : new[] { ConvertArgument(value, method.GetParameters()[0].ParameterType) };
                Engine.Invoke(c, method, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
        }

        static object ConvertArgument(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Finds an active object by name, or by a path "a/b" that starts at an object named "a".
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in Engine.Roots.ToArray())
            {
                GameObject found = FindIn(root, parts);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindIn(GameObject go, string[] parts)
        {
            if (!go.activeInHierarchy || go._destroyed) return null;
            if (go.name == parts[0])
            {
                Transform t = go._transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            foreach (Transform child in go._transform._children)
            {
                GameObject found = FindIn(child.gameObject, parts);
                if (found != null) return found;
            }
            return null;
        }
    }
}
