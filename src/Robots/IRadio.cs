namespace EyeSim.Robots
{
    /// <summary>
    /// A robot's radio: messages sent to the robot wait in its queue, oldest first, until read.
    /// </summary>
    public interface IRadio
    {
        // A message arrives for this robot.
        void Deliver(RadioMessage message);
        // Takes the oldest waiting message; false when none is waiting.
        bool TryReceive(out RadioMessage message);
    }
}
