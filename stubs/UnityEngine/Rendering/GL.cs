// Stand-in for the engine's GL immediate-mode drawing (UnityEngine): every call does nothing, as nothing is drawn.
namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int QUADS = 7;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
    }
}
