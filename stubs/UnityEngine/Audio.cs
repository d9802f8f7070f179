// Stand-ins for Unity's AudioClip and AudioSource. Sound is a device: Play prints one line with the
// clip's name (nothing when muted). No sound data is loaded, so every clip is blank and lasts 0 s.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get { return 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool _playing;
        [NonSerialized] float _startTime;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool mute { get; set; }

        /// <summary>Playing from Play until Stop, or until the clip's length has passed unless it loops.</summary>
        public bool isPlaying
        {
            get { return _playing && clip != null && (loop || Time.unscaledTime - _startTime < clip.length); }
        }

        public void Play()
        {
            if (clip == null) return;
            _playing = true;
            _startTime = Time.unscaledTime;
            if (!mute) Engine.Print("[sound] " + clip.name);
        }

        public void PlayOneShot(AudioClip oneShotClip, float volumeScale)
        {
            if (oneShotClip != null && !mute) Engine.Print("[sound] " + oneShotClip.name);
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}
