namespace EyeSim.Robots
{
    /// <summary>
    /// Distance sensors, numbered as the robot file numbers them (the group that
    /// PSDController.AddSensor gets), which is the number programs ask for.
    /// </summary>
    public interface IProximity
    {
        // Distance in metres to what is in front of the sensor; 0 for an unknown sensor.
        float GetDistance(int id);
    }
}
