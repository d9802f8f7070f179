// Stand-in for the Spine runtime's animation state (namespace Spine). Skeleton data is art that is not
// written, so every animation lasts a nominal 1 s: SetAnimation prints one line and returns an entry
// whose Complete fires at the end of each pass, on a later frame; an entry that was replaced stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; internal set; }
    }

    /// <summary>An event keyed in an animation; the skeleton data raises them, so this stand-in never does.</summary>
    public class Event
    {
        public Event(float time, EventData data)
        {
            Data = data;
        }

        public EventData Data { get; internal set; }
    }

    public class TrackEntry
    {
        internal readonly AnimationState _state;
        internal readonly int _trackIndex;
        internal readonly bool _loop;
        internal float _trackTime;
        int _passes;

        internal TrackEntry(AnimationState state, int trackIndex, bool loop)
        {
            _state = state;
            _trackIndex = trackIndex;
            _loop = loop;
        }

        public event TrackEntryDelegate Complete;

        public float TimeScale { get; set; } = 1f;

        public float AnimationEnd { get { return 1f; } }

        public float TrackTime
        {
            get { return _trackTime; }
            set { _trackTime = value; }
        }

        internal void Update(float delta)
        {
            _trackTime += delta * TimeScale;
            while (_state.IsCurrent(this) && _trackTime >= (_passes + 1) * AnimationEnd && (_loop || _passes == 0))
            {
                _passes++;
                try
                {
                    if (Complete != null) Complete(this);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }
    }

    public class AnimationState
    {
        readonly UnityEngine.Object _owner;
        readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(UnityEngine.Object owner)
        {
            _owner = owner;
        }

        // Events are keyed in the skeleton data, which is not written, so nothing here raises them.
#pragma warning disable 67
        public event TrackEntryEventDelegate Event;
#pragma warning restore 67

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // A skeleton whose object is gone shows nothing, so only a live one prints.
            if (_owner) Engine.Print(string.Format("[spine] {0}: {1}{2}", _owner.name, animationName, loop ? " (loop)" : ""));
            var entry = new TrackEntry(this, trackIndex, loop);
            _tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            _tracks.Remove(trackIndex);
            return new TrackEntry(this, trackIndex, false);
        }

        internal bool IsCurrent(TrackEntry entry)
        {
            TrackEntry current;
            return _tracks.TryGetValue(entry._trackIndex, out current) && current == entry;
        }

        internal void Update(float delta)
        {
            foreach (TrackEntry entry in new List<TrackEntry>(_tracks.Values)) entry.Update(delta);
        }
    }
}
