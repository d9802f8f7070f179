// Stand-in for the sprite-mask renderer component that clips the sprites drawn with its materials.
// Nothing is drawn: it keeps its materials.
using UnityEngine;

public class SpriteMask : MonoBehaviour
{
    public Material[] maskMaterials = new Material[1];
}
