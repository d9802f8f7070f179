// Stand-in for the painter plug-in's PaintCompleteChecker: it lays the check points of its
// ScribbleCheckData over its object and removes each one that a stroke passes within a grid cell of.
using System.Collections.Generic;
using UnityEngine;

public class PaintCompleteChecker : MonoBehaviour
{
    public ScribbleCheckData checkData;

    List<Vector2> _remaining;
    bool _isDrawing;
    Vector2 _lastPoint;

    /// <summary>The share of the check points covered, 0 to 1; 0 when there are none.</summary>
    public float Progress
    {
        get
        {
            int total = checkData ? checkData.checkPoints.Count : 0;
            return total == 0 || _remaining == null ? 0f : 1f - (float)_remaining.Count / total;
        }
    }

    /// <summary>Continues the stroke to the screen point, covering the check points along the way.</summary>
    public void Drawing(Vector3 screenPos, Camera cam = null)
    {
        if (_remaining == null)
        {
            Reset();
        }
        if (_remaining.Count == 0)
        {
            return;
        }
        Vector2 point = RectTransformUtility.ScreenToLocal(transform, screenPos, cam);
        float cell = checkData.gridSize.x * 0.01f;
        Vector2 from = _isDrawing ? _lastPoint : point;
        _remaining.RemoveAll(p => DistanceToSegment(p, from, point) < cell);
        _lastPoint = point;
        _isDrawing = true;
    }

    public void EndDraw()
    {
        _isDrawing = false;
    }

    /// <summary>All the check points are uncovered again.</summary>
    public void Reset()
    {
        _remaining = checkData ? new List<Vector2>(checkData.checkPoints) : new List<Vector2>();
        _isDrawing = false;
    }

    static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
    {
        float dx = b.x - a.x, dy = b.y - a.y, length = dx * dx + dy * dy;
        float t = length > 0f ? Mathf.Clamp01(((p.x - a.x) * dx + (p.y - a.y) * dy) / length) : 0f;
        float ex = p.x - a.x - dx * t, ey = p.y - a.y - dy * t;
        return (float)System.Math.Sqrt(ex * ex + ey * ey);
    }
}
