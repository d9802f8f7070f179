/*
 * Checks that dragging a scribble brush across a row of ten check points reports painting progress
 * and fires the finish callback once the target is passed. The tool paints into a pair of render
 * texture painters and reports to the checker created beside it. The test then checks the canvas
 * pixels, resets the checker, and raises the target to the whole row to get a second finish.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PainterTests : GameTest
{
    [Fact]
    public void AScribbleStrokeCoversTheCheckPointsItPassesAndFinishesPastTheTarget()
    {
        UGUIDrag drag = Make<UGUIDrag>("Brush", null, new Vector3(-1f, -0.05f, 0f));
        var tool = drag.gameObject.AddComponent<ScribbleTool>();
        tool._scribbleMode = ScribbleTool.ScribbleMode.DragTool;
        tool._arrayPainter = new[] { Make<RenderTexturePainter>("Main", null, Vector3.zero), Make<RenderTexturePainter>("Temp", null, Vector3.zero) };
        // With i from 0 to 9, the points run from x = -0.9 to 0.9 in steps of 0.2 along y = 0, so
        // each point is a tenth of the row.
        PaintCompleteChecker checker = Checker(tool, null, Vector3.zero, 0.5f, Enumerable.Range(0, 10).Select(i => new Vector2(-0.9f + 0.2f * i, 0f)).ToArray());
        var reported = new List<float>();
        var finished = new List<float>();
        tool.OnPainterPercentageCallback.AddListener(reported.Add);
        tool.OnPainterFinishCallback.AddListener(finished.Add);
        EngineRunner.RunFrames(1);

        // Up onto the row, halfway along it, then past its middle: six of the ten points lie within a cell.
        Drag(drag.gameObject, Screen(new Vector2(-1f, -0.05f)), Screen(new Vector2(-1f, 0f)), Screen(new Vector2(-0.5f, 0f)), Screen(new Vector2(0f, 0f)));

        // One value is reported per drag event, in order, and compared within the tolerance of
        // FloatComparer.
        Assert.Equal(new[] { 0f, 0.2f, 0.6f, 1.2f }, reported.ToArray(), new FloatComparer());
        // Finish fires only once in the first stroke, carrying 0.6, the fraction covered when it
        // first passes the 0.5 given to Checker.
        Assert.Equal(new[] { 0.6f }, finished.ToArray(), new FloatComparer());
        // A pixel on the stroke's path is painted nearly opaque, while one 100 pixels further
        // right, past where the drag stopped, stays fully clear.
        Assert.True(CanvasPixel(tool._arrayPainter[0], 206, 251).a > 0.9f);
        Assert.Equal(0f, CanvasPixel(tool._arrayPainter[0], 306, 251).a);

        tool.ResetPainterChecker();
        Assert.Equal(0f, checker.Progress);

        // A target of the whole row finishes once every point is covered.
        tool._checkerTargetPercentage = 1f;
        EngineRunner.RunSeconds(0.5f);
        Drag(drag.gameObject, Screen(new Vector2(-1f, -0.05f)), Screen(new Vector2(-1f, 0f)), Screen(new Vector2(1f, 0f)));
        // The list keeps the first finish, so after the reset exactly one more finish is added, at
        // the full row.
        Assert.Equal(new[] { 0.6f, 1f }, finished.ToArray(), new FloatComparer());
        AssertNoError();
    }

    /// <summary>
    /// Floats are taken as equal when they differ by less than 1e-4; GetHashCode returns a constant
    /// so that values equal within tolerance never land in different buckets.
    /// </summary>
    class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4f; }

        public int GetHashCode(float f) { return 0; }
    }
}
