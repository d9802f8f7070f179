// Stand-ins for Unity's Transform and RectTransform: the hierarchy (children in sibling order) and
// local and world position, rotation and scale. A RectTransform's anchoredPosition is its local
// position's x and y; size, anchors and pivot are kept as values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// In this stub the mapping is fixed: anchoredPosition always equals the local x and y and the
    /// anchors do not enter it. In Unity, anchoredPosition is the pivot's offset from the anchor
    /// reference point, so the two match only for some anchor and pivot settings.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition = Vector3.zero;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }

        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        internal Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        internal Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        internal Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        internal Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public int GetSiblingIndex() { return _parent == null ? Engine.Roots.IndexOf(_gameObject) : _parent._children.IndexOf(this); }

        public void SetAsLastSibling()
        {
            List<Transform> siblings = _parent == null ? null : _parent._children;
            // In this stub a root object keeps its place, since only a parent's children are
            // reordered. In Unity, SetAsLastSibling also moves a root object to the end of the
            // scene's root order.
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Add(this);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent == null ? point : _parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        /// <summary>
        /// Moves this under the new parent as its last child; world position, rotation and scale stay.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool inScene = root._gameObject._inScene;
            bool wasLive = _gameObject.IsLive;
            bool willBeLive = _gameObject._activeSelf && (newParent == null ? inScene : newParent._gameObject.IsLive);
            if (wasLive && !willBeLive) Engine.BecomeInactive(_gameObject);
            Detach();
            _parent = newParent;
            if (newParent != null) newParent._children.Add(this);
            else
            {
                _gameObject._inScene = inScene;
                if (inScene) Engine.Roots.Add(_gameObject);
            }
            if (!wasLive && willBeLive) Engine.BecomeLive(_gameObject);
            position = worldPosition;
            rotation = worldRotation;
            Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
            _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y),
                Divide(worldScale.z, parentScale.z));
        }

        internal void Detach()
        {
            if (_parent != null) _parent._children.Remove(this);
            else Engine.Roots.Remove(_gameObject);
            _parent = null;
        }

        /// <summary>
        /// A direct child by name, or a path "a/b"; inactive children are found too.
        /// </summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (!child._destroyed && child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        // Unity swaps the Transform for a RectTransform when one is added; links and values move over.
        internal void ReplaceWithRect()
        {
            var rect = new RectTransform();
            rect._gameObject = _gameObject;
            rect._parent = _parent;
            rect._children = _children;
            rect._localPosition = _localPosition;
            rect._localRotation = _localRotation;
            rect._localScale = _localScale;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = rect;
            foreach (Transform child in _children) child._parent = rect;
            _gameObject._components[_gameObject._components.IndexOf(this)] = rect;
            _gameObject._transform = rect;
            _destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 _sizeDelta = new Vector2(100f, 100f);
        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 _anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(_localPosition.x, _localPosition.y); }
            set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
        }

        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }

        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
    }
}
