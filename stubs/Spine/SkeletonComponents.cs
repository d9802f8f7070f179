// Stand-ins for the Spine renderer components (namespace Spine.Unity): they hold a skeleton and an
// animation state, advanced by scaled time times timeScale, and draw nothing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [NonSerialized] AnimationState _state;
        [NonSerialized] Skeleton _skeleton;

        public float timeScale = 1f;

        public AnimationState AnimationState { get { return _state ?? (_state = new AnimationState(this)); } }

        public Skeleton Skeleton { get { return _skeleton ?? (_skeleton = new Skeleton()); } }

        void Update()
        {
            if (_state != null) _state.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        [NonSerialized] AnimationState _state;
        [NonSerialized] Skeleton _skeleton;

        public float timeScale = 1f;

        public AnimationState AnimationState { get { return _state ?? (_state = new AnimationState(this)); } }

        public Skeleton Skeleton { get { return _skeleton ?? (_skeleton = new Skeleton()); } }

        void Update()
        {
            if (_state != null) _state.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>Marks a field that names a Spine event in the Inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
        public SpineEvent(string startsWith = "", string dataField = "") { }
    }
}
