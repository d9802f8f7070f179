// Stand-ins for the 2D particle plug-in's players, in the world (Particle2DSystem) and in the UI
// (Particle2DUGUI). Nothing is drawn: Play marks them playing.
using UnityEngine;

public class Particle2DSystem : MonoBehaviour
{
    internal bool _playing;

    public void Play() { _playing = true; }
}

public class Particle2DUGUI : MonoBehaviour
{
    internal bool _playing;

    public void Play() { _playing = true; }
}
