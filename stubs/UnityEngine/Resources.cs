// Stand-in for Unity's Resources. No assets are written, so a prefab path gives a blank placeholder
// prefab holding the asked component (filled like a scene), an asset path a blank asset named after
// the path; one path, one object.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (!Loaded.TryGetValue(path, out asset))
            {
                if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    var prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true, false);
                    prefab._isPlaceholder = true;
                    asset = prefab;
                }
                else
                {
                    asset = Serialization.BlankAsset(typeof(T), path);
                }
                Loaded[path] = asset;
            }
            var go = asset as GameObject;
            if (go != null && typeof(T) != typeof(GameObject)) return go.GetComponent<T>();
            return asset as T;
        }
    }
}
