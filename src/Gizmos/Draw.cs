/*
 * Issues immediate-mode GL draw calls for gizmo shapes, using whatever coordinates the vertices
 * already hold. RuntimeGizmo.OnRenderObject sets the line material pass and then calls the drawing
 * code, so these calls belong inside that render callback. Each method opens one primitive batch,
 * sets a single colour that applies to every vertex, emits the vertices and closes the batch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Gizmos
{
    public static class Draw
    {
        public static void Line(Line line, Color color)
        {
            GL.Begin(GL.LINES);
            GL.Color(color);

            GL.Vertex(line.vertices[0]);
            GL.Vertex(line.vertices[1]);

            GL.End();
        }
        /// <summary>
        /// Reads only the first two entries, so a list with fewer than two throws.
        /// </summary>
        public static void Line(List<Vector3> vertices, Color color)
        {
            GL.Begin(GL.LINES);
            GL.Color(color);

            GL.Vertex(vertices[0]);
            GL.Vertex(vertices[1]);

            GL.End();
        }
        public static void Quad(Quad quad, Color color)
        {
            GL.Begin(GL.QUADS);
            GL.Color(color);

            for (var i = 0; i < 4; i++)
            {
                GL.Vertex(quad.vertices[i]);
            }

            GL.End();
        }
        public static void Quad(List<Vector3> vertices, Color color)
        {
            GL.Begin(GL.QUADS);
            GL.Color(color);

            for (var i = 0; i < 4; i++)
            {
                GL.Vertex(vertices[i]);
            }

            GL.End();
        }

        public static void Triangle(List<Vector3> vertices, Color color)
        {
            GL.Begin(GL.TRIANGLES);
            GL.Color(color);

            for (var i = 0; i < 3; i++)
            {
                GL.Vertex(vertices[i]);
            }

            GL.End();
        }
        public static void Triangles(List<Vector3> vertices, Color color)
        {
            GL.Begin(GL.TRIANGLES);
            GL.Color(color);

            // Emits one triangle for every three entries, so the count must be a multiple of
            // three; a default Cone's 24 vertices give 8 triangles.
            for (var i = 0; i < vertices.Count; i += 3)
            {
                GL.Vertex(vertices[i]);
                GL.Vertex(vertices[i + 1]);
                GL.Vertex(vertices[i + 2]);
            }

            GL.End();
        }
    }
}
