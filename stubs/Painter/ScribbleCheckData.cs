// Stand-in for the painter plug-in's ScribbleCheckData asset: check points in the local units of the
// object they cover, one a grid cell of gridSize pixels (100 to a unit).
using System.Collections.Generic;
using UnityEngine;

public class ScribbleCheckData : ScriptableObject
{
    public List<Vector2> checkPoints = new List<Vector2>();
    public Vector2 gridSize;
}
