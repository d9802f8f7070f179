// Stand-in for Unity's ParticleSystem: nothing is drawn, and Play and Stop do nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public void Play() { }

        public void Stop() { }
    }
}
