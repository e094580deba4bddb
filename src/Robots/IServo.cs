namespace EyeSim.Robots
{
    /// <summary>
    /// Servos numbered from 0; an unknown servo is ignored.
    /// </summary>
    public interface IServo
    {
        // Value 0 to 255 across the servo's range.
        void SetServoPosition(int servo, int value);
        void SetServoRange(int servo, float minAngle, float maxAngle);
    }
}
