// The engine stand-in's serializer. Scene and prefab files are engine data that is not written, so a
// scene or prefab the stand-in builds gets blank content: each serialized field that references a
// UnityEngine.Object gets a placeholder (a child object named after the field holding the field's
// component type, or a blank asset named after the field), a [Serializable] class a new instance,
// arrays and lists an empty one, strings "". Instantiate copies a hierarchy with Unity's rules:
// serialized fields are copied, and references inside the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        const int MaxPlaceholderDepth = 16;
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsStubType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly && !type.Assembly.GetName().Name.StartsWith("System");
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSerializableType(Type type)
        {
            // Element types are checked recursively, so int[][] or List<int[]> count as
            // serializable and are copied, though Unity does not serialize nested arrays or lists.
            if (type.IsArray) return IsSerializableType(type.GetElementType());
            if (IsList(type)) return IsSerializableType(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && (IsStubType(type) || type.IsDefined(typeof(SerializableAttribute), false)))
                || IsSerializableClass(type);
        }

        /// <summary>
        /// The fields Unity serializes: public or [SerializeField], not static, readonly or
        /// [NonSerialized], of a serializable type. Every other field of an engine or library stand-in
        /// type is its state and is copied too.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
                    if (IsStubType(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType)))
                    {
                        yield return f;
                    }
                }
            }
        }

        #region Blank content
        /// <summary>Adds the component (and what it requires) to the object with blank content, then wakes it.</summary>
        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            Engine.SuspendAwake();
            var before = new List<Component>(go._components);
            Component component = go.AddComponent(type);
            foreach (Component added in go._components.ToArray())
            {
                if (!before.Contains(added)) Fill(added, go);
            }
            Engine.ResumeAwake();
            return component;
        }

        static void Fill(object target, GameObject owner)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (IsStubType(f.DeclaringType)) continue;
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (type == typeof(string))
                {
                    if (value == null) f.SetValue(target, "");
                }
                else if (type.IsArray)
                {
                    if (value == null) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsList(type))
                {
                    if (value == null) f.SetValue(target, Activator.CreateInstance(type));
                }
                else if (typeof(Object).IsAssignableFrom(type))
                {
                    if ((Object)value == null) f.SetValue(target, Placeholder(type, f.Name, owner));
                }
                else if (IsSerializableClass(type))
                {
                    if (value == null)
                    {
                        value = Activator.CreateInstance(type, true);
                        f.SetValue(target, value);
                    }
                    if (!IsStubType(type)) Fill(value, owner);
                }
            }
        }

        static Object Placeholder(Type type, string fieldName, GameObject owner)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return BlankAsset(type, fieldName);
            if (type.IsAbstract || Depth(owner._transform) >= MaxPlaceholderDepth) return null;
            if (!IsStubType(type))
            {
                // A game script that this object or a parent already holds stands for the field, so
                // that two scripts that reference each other do not make placeholders without end.
                for (Transform t = owner._transform; t != null; t = t._parent)
                {
                    Component existing = t._gameObject.GetComponentNoPlaceholder(type);
                    if (existing != null) return existing;
                }
            }
            GameObject child = NewChild(fieldName, owner._transform, true);
            child._isPlaceholder = true;
            if (type == typeof(GameObject)) return child;
            return child.GetComponentNoPlaceholder(type) ?? AddBlankComponent(child, type);
        }

        static int Depth(Transform t)
        {
            return t._parent == null ? 0 : 1 + Depth(t._parent);
        }

        static GameObject NewChild(string name, Transform parent, bool rectTransform)
        {
            var go = new GameObject(name, rectTransform, true);
            if (parent != null)
            {
                Engine.Roots.Remove(go);
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            return go;
        }

        /// <summary>A blank asset named after the field or path.</summary>
        internal static Object BlankAsset(Type type, string name)
        {
            if (type.IsAbstract || type.GetConstructor(FieldFlags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        #endregion

        #region Instantiate
        internal static Object Clone(Object original)
        {
            GameObject source = Object.GameObjectOf(original);
            if (source == null)
            {
                // Assets are copied with MemberwiseClone, so arrays, lists and [Serializable]
                // class instances stay shared with the original and non-serialized fields are
                // copied too; Unity's Instantiate of an asset goes through serialization and gives
                // the copy its own.
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Engine.SuspendAwake();
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyObjects(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            Engine.ResumeAwake();
            return map[original];
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = NewChild(source.name, parent, source._transform is RectTransform);
            copy._isPlaceholder = source._isPlaceholder;
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            map[source._transform] = copy._transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component._gameObject = copy;
                copy._components.Add(component);
                map[c] = component;
                Engine.ComponentAdded(component);
            }
            foreach (Transform child in source._transform._children) CopyObjects(child._gameObject, copy._transform, map);
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // Null comes back unchanged, so a null array, list or [Serializable] class field stays
            // null in the clone, while Unity's serializer stores none of these as null and gives
            // the clone an empty collection or a new instance.
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object obj)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (IsList(type))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
        #endregion
    }
}
