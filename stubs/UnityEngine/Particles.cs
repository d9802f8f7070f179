// Stand-in for Unity's ParticleSystem: nothing is drawn; Play and Stop mark it playing or not.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        internal bool _playing;

        public void Play() { _playing = true; }

        public void Stop() { _playing = false; }
    }
}
