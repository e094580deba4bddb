using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// The robot's radio: messages sent to it wait in the queue, oldest first, until the program
    /// reads them.
    /// </summary>
    public class RadioController : MonoBehaviour, IRadio
    {
        public Queue<RadioMessage> messageQueue = new Queue<RadioMessage>();

        public void Deliver(RadioMessage message)
        {
            messageQueue.Enqueue(message);
        }

        public bool TryReceive(out RadioMessage message)
        {
            return messageQueue.TryDequeue(out message);
        }
    }
}
