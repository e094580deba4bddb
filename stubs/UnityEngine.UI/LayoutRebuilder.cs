// Stand-in for the engine's LayoutRebuilder (UnityEngine.UI): there is no layout pass here, so a rebuild does nothing.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
