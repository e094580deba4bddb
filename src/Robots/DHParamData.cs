namespace EyeSim.Robots
{
    /// <summary>
    /// One Denavit-Hartenberg parameter of a limb as the robot file gives it: initial(low|high).
    /// Lengths are in millimetres and angles in degrees.
    /// </summary>
    public class DHParamData
    {
        public float Initial { get; set; }
        public float RangeLow { get; set; }
        public float RangeHigh { get; set; }
    }
}
