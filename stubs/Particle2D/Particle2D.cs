// Stand-ins for the 2D particle plug-in's players, in the world (Particle2DSystem) and in the UI
// (Particle2DUGUI). Nothing is drawn, and Play does nothing.
using UnityEngine;

public class Particle2DSystem : MonoBehaviour
{
    public void Play() { }
}

public class Particle2DUGUI : MonoBehaviour
{
    public void Play() { }
}
