namespace EyeSim.Robots
{
    /// <summary>
    /// Settings of the UR5 arm drive.
    /// </summary>
    public static class UR5Drive
    {
        /// <summary>
        /// Multiplier of the arm's joint speeds; a .sim sets it through revolute_speed_scale.
        /// </summary>
        public static float RevoluteSpeedScale { get; set; } = 1f;
    }
}
