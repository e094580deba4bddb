namespace EyeSim.Networking
{
    /// <summary>
    /// A robot that a program may connect to and control.
    /// </summary>
    public interface IControllable
    {
        void OnNewClient();
    }
}
