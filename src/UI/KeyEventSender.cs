using EyeSim.Networking;
using EyeSim.Robots;
using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// One of the LCD's menu buttons: a click presses its key for the robot's program. KEYRead and
    /// KEYStatus read the pending key mask, and a key event packet tells a program waiting for a key.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class KeyEventSender : MonoBehaviour
    {
        public Robot targetRobot;

        [UnityEngine.Tooltip("Key number 1-4; key n is bit n-1 of the key mask.")]
        [SerializeField] private int key = 1;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(SendKey);
        }

        private void SendKey()
        {
            // The scene LCD's buttons belong to no robot.
            if (targetRobot == null) return;

            int mask = 1 << (key - 1);
            targetRobot.PendingKeyMask |= mask;
            Server.Instance?.SendKeyEvent(targetRobot, mask);
        }
    }
}
