namespace EyeSim.Robots
{
    /// <summary>
    /// One radio message: the id of the robot that sent it and its raw bytes.
    /// </summary>
    public struct RadioMessage
    {
        public readonly int senderId;
        public readonly byte[] data;

        public RadioMessage(int senderId, byte[] data)
        {
            this.senderId = senderId;
            this.data = data;
        }
    }
}
