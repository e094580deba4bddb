/*
 * Answers a radio receive request. Execute takes a queued message at once if there is one;
 * otherwise a coroutine on the radio's own component polls each frame until one arrives. Both
 * paths end in Finish, which raises OnResult before Complete(true), so listeners already hold the
 * message when completion fires.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Answers with the oldest message in the robot's radio queue, waiting for one to arrive when the
    /// queue is empty.
    /// </summary>
    public class RadioReceiveCommand : BaseRobotCommand
    {
        private readonly IRadio radio;

        public override string Name => "RADIOReceive";

        public event Action<RadioMessage> OnResult;

        public RadioReceiveCommand(IRadio radio)
        {
            this.radio = radio;
        }

        public override void Execute()
        {
            base.Execute();
            if (radio.TryReceive(out RadioMessage message))
            {
                Finish(message);
                return;
            }

            ((MonoBehaviour)radio).StartCoroutine(WaitForMessage());
        }

        private IEnumerator WaitForMessage()
        {
            RadioMessage message = default;
            // WaitUntil runs the lambda once per frame, and a successful TryReceive writes the
            // message into the captured local.
            yield return new WaitUntil(() => radio.TryReceive(out message));
            Finish(message);
        }

        private void Finish(RadioMessage message)
        {
            OnResult?.Invoke(message);
            Complete(true);
        }
    }
}
