using UnityEngine;

namespace EyeSim
{
    public static class Colors
    {
        // Converts byte to a floating point value
        public static float HexToFloat (byte value)
        {
            // Maps 0–255 onto 0–1, e.g. 204 gives 0.8.
            return value / 255f;
        }

        // Default palette colors
        public static readonly Color Error = new Color(139f/255f, 0f/255f, 3f/255f); // #8B0003
        public static readonly Color Warning = new Color(255f/255f, 204f/255f, 0f/255f); // #FFCC00
        public static readonly Color Info = new Color(65f/255f, 105f/255f, 225f/255f); // #4169E1
        public static readonly Color Success = new Color(75f/255f, 181f/255f, 67f/255f); // #4BB543
    }
}
