// Stand-in for Unity's UnityEngine.Object: names, fake null after Destroy, Instantiate, Destroy and
// DontDestroyOnLoad. Part of the engine stand-in; nothing here renders.
using System;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj._destroyed;
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Compares references only, so a destroyed object does not Equals(null) here, while
            // Unity's Equals applies the same destroyed-means-null test as ==.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal Object CloneAsset()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Serialization.Clone(original);
        }

        /// <summary>The live components of the type in the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new System.Collections.Generic.List<T>();
            foreach (GameObject root in Engine.Roots.ToArray()) found.AddRange(root.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        /// <summary>A copy placed at the world position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = GameObjectOf(copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>The object itself when it is a GameObject, a component's GameObject, else null.</summary>
        internal static GameObject GameObjectOf(Object obj)
        {
            return obj as GameObject ?? (obj as Component)?._gameObject;
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and the object is destroyed either way, whereas
            // Unity refuses to destroy an asset unless it is true.
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
        }
    }

    /// <summary>A data asset.</summary>
    public class ScriptableObject : Object { }
}
