namespace EyeSim.Robots
{
    /// <summary>
    /// A planar drive speed: linear in m/s (forward positive), angular in deg/s with the engine's
    /// sign (clockwise seen from above positive, the opposite of the programs' convention).
    /// </summary>
    public struct Speed2D
    {
        public readonly float linear;
        public readonly float angular;

        public Speed2D(float linear, float angular)
        {
            this.linear = linear;
            this.angular = angular;
        }
    }
}
