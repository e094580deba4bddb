namespace EyeSim.Robots
{
    /// <summary>
    /// A drive steered by linear and angular speed. Set speeds hold until changed; Straight, Turn
    /// and Curve are moves that end by themselves, and starting one replaces the move or speed
    /// before it.
    /// </summary>
    public interface IVWDrive
    {
        // Linear m/s, angular deg/s, clockwise positive (see Speed2D).
        void VWSetSpeed(Speed2D speed);
        Speed2D VWGetSpeed();

        // x and y in mm, phi in degrees counter-clockwise, in the frame VWGetPosition reports.
        void VWSetPosition(Pose2D pose);
        Pose2D VWGetPosition();

        // Distance in m (negative drives backwards), speed in m/s.
        void VWStraight(float distance, float speed);
        // Angle in radians, counter-clockwise positive; speed in rad/s (not negative).
        void VWTurn(float angle, float speed);
        // A circular arc of this length in m that turns the heading by angle radians
        // (counter-clockwise positive), driven at speed m/s.
        void VWCurve(float distance, float angle, float speed);

        // What is left of the current move: m for Straight and Curve, radians for Turn; 0 when
        // no move is running.
        float VWRemain();
        // True when no Straight, Turn or Curve is running; false from the moment one starts.
        bool VWDone();
    }
}
