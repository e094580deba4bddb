// Stand-in for the engine's CommandBuffer and CameraEvent (UnityEngine.Rendering): commands are held, never executed.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeDepthTexture = 0,
        AfterDepthTexture = 1,
        BeforeDepthNormalsTexture = 2,
        AfterDepthNormalsTexture = 3,
        BeforeGBuffer = 4,
        AfterGBuffer = 5,
        BeforeLighting = 6,
        AfterLighting = 7,
        BeforeFinalPass = 8,
        AfterFinalPass = 9,
        BeforeForwardOpaque = 10,
        AfterForwardOpaque = 11,
        BeforeImageEffectsOpaque = 12,
        AfterImageEffectsOpaque = 13,
        BeforeSkybox = 14,
        AfterSkybox = 15,
        BeforeForwardAlpha = 16,
        AfterForwardAlpha = 17,
        BeforeImageEffects = 18,
        AfterImageEffects = 19,
        AfterEverything = 20,
    }

    public class CommandBuffer
    {
        // One held DrawMesh call.
        internal struct DrawMeshCommand
        {
            public Mesh mesh;
            public Matrix4x4 matrix;
            public Material material;
            public int submeshIndex;
            public int shaderPass;
        }

        internal readonly List<DrawMeshCommand> drawMeshes = new List<DrawMeshCommand>();

        public string name { get; set; } = "";

        /// <summary>
        /// Records without checks; the engine throws ArgumentNullException on a null mesh.
        /// </summary>
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1)
        {
            drawMeshes.Add(new DrawMeshCommand
            {
                mesh = mesh, matrix = matrix, material = material, submeshIndex = submeshIndex, shaderPass = shaderPass,
            });
        }

        public void Clear() => drawMeshes.Clear();

        /// <summary>
        /// Only empties the list; in the engine Release frees the buffer itself.
        /// </summary>
        public void Release() => drawMeshes.Clear();
    }
}
