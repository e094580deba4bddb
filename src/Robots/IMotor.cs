namespace EyeSim.Robots
{
    /// <summary>
    /// Motors driven one by one, each with an encoder. Motor numbers start at 0; an unknown motor is
    /// ignored and reads 0.
    /// </summary>
    public interface IMotor
    {
        // Speed in percent of the motor's maximum, -100 to 100.
        void DriveMotor(int motor, int speed);
        // Encoder ticks counted since the robot was built, negative when turned backwards.
        int ReadEncoder(int motor);
    }
}
