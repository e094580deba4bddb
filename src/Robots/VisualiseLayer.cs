using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// The layer of what is drawn for the user only (trails, sensor beams): robot cameras and
    /// sensors leave it out.
    /// </summary>
    public static class VisualiseLayer
    {
        private const string LayerName = "Visualise";

        /// <summary>
        /// Every layer except the visualise layer.
        /// </summary>
        public static int RobotCameraMask => ~(1 << LayerMask.NameToLayer(LayerName));

        /// <summary>
        /// Moves the object and all its children, inactive ones too, onto the visualise layer.
        /// </summary>
        public static void Apply(GameObject gameObject)
        {
            int layer = LayerMask.NameToLayer(LayerName);
            foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = layer;
        }
    }
}
