// Stand-ins for the Spine renderer components (namespace Spine.Unity): they hold a skeleton and an
// animation state, advanced by scaled time times timeScale, and draw nothing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>What both components hold: the skeleton and its animation state, made when first asked for.</summary>
    public class SkeletonComponent : MonoBehaviour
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

    public class SkeletonAnimation : SkeletonComponent { }

    public class SkeletonGraphic : SkeletonComponent { }

    /// <summary>Marks a field that names a Spine event in the Inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
        public SpineEvent(string startsWith = "", string dataField = "") { }
    }
}
