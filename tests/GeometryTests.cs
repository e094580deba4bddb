/*
 * Checks Geometry's box and segment tests against hand-worked points, and that a scale applied to
 * a gizmo shape takes effect when the shape is placed.
 */
using System.Collections.Generic;
using EyeSim;
using EyeSim.Gizmos;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GeometryTests
    {
        [Theory]
        [InlineData(5, 5, true)]
        [InlineData(11.5f, 5, true)]   // within the threshold of the right edge
        [InlineData(12.5f, 5, false)]
        [InlineData(5, -2.5f, false)]
        public void InsideGrowsTheBoxByTheThresholdWhateverTheCornerOrder(float x, float y, bool inside)
        {
            // The same box is given by its opposite corners in both orders; the cases put the
            // threshold above 1.5 and below 2.5.
            Assert.Equal(inside, Geometry.Inside(new Vector2(x, y), new Vector2(10, 10), new Vector2(0, 0)));
            Assert.Equal(inside, Geometry.Inside(new Vector2(x, y), new Vector2(0, 10), new Vector2(10, 0)));
        }

        [Theory]
        [InlineData(5, 1, 2, true)]
        [InlineData(5, 4, 2, false)]
        [InlineData(12, 0, 2, false)]
        [InlineData(5, 4, 4, true)]
        public void BetweenMeasuresTheDetourThroughThePoint(float x, float y, double threshold, bool between)
        {
            // Worked: (5, 1) detours by 2·√26 ≈ 10.2 against a length of 10, within 2; (5, 4) by
            // 2·√41 ≈ 12.8, beyond 2 but within 4; (12, 0) by 12 + 2 = 14.
            Assert.Equal(between, Geometry.Between(new Vector2(x, y), new Vector2(0, 0), new Vector2(10, 0), threshold));
        }

        [Fact]
        public void AScaledGizmoShapeIsDrawnScaledEvenAtScaleOneAtTheOrigin()
        {
            Quad quad = Quad.XZ * 0.25;
            quad.UpdatePosition(1, Vector3.zero);
            // Worked: even at scale 1 and the origin, the 0.25 factor puts the third corner at
            // (0.25, 0, 0.25).
            Assert.Equal(new Vector3(0.25f, 0f, 0.25f), quad.vertices[2]);
            Line line = new Line(new List<Vector3> { Vector3.zero, Vector3.up }) * 2;
            line.UpdatePosition(1, Vector3.zero);
            Assert.Equal(new Vector3(0f, 2f, 0f), line.vertices[1]);
        }
    }
}
