using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// A propeller that pushes along its forward axis. Its speed is a percentage of its top rpm;
    /// the thrust follows the propeller law T = Ct·ρ·n²·D⁴ (n in revolutions a second), and it
    /// counts one encoder tick for every degree it turns.
    /// </summary>
    public class ThrusterComponent : RobotComponent
    {
        private const float ThrustCoefficient = 0.1f;
        private const float WaterDensity = 1000f;

        // Propeller diameter in metres and top speed in rpm.
        public float diameter;
        public float maxRPM;

        private float turnedDegrees;

        /// <summary>
        /// Commanded speed, -100 to 100 percent of maxRPM.
        /// </summary>
        public int Speed { get; set; }

        public int EncoderTicks => (int)turnedDegrees;

        private float RevolutionsPerSecond => Speed / 100f * maxRPM / 60f;

        /// <summary>
        /// Thrust in newtons along the thruster's forward axis; negative when reversing.
        /// </summary>
        public float Thrust
        {
            get
            {
                float n = RevolutionsPerSecond;
                return ThrustCoefficient * WaterDensity * n * Mathf.Abs(n) * Mathf.Pow(diameter, 4f);
            }
        }

        private void FixedUpdate()
        {
            turnedDegrees += RevolutionsPerSecond * 360f * Time.fixedDeltaTime;
        }
    }
}
