using System.Collections.Generic;
using EyeSim.Robots;
using EyeSim.Robots.Commands;
using UnityEngine;

namespace EyeSim.UI
{
    /// <summary>
    /// Lists the commands the robot has executed, one row each, newest last, and adds a row for
    /// each command it executes from then on.
    /// </summary>
    public class CommandsTab : MonoBehaviour
    {
        /// <summary>
        /// The same cap as the robot's own history; the oldest row goes first.
        /// </summary>
        private const int MaxRows = 256;

        [SerializeField] private CommandValueDisplay commandValueDisplayPrefab;

        private readonly Queue<CommandValueDisplay> rows = new Queue<CommandValueDisplay>();
        private Robot robot;

        public void Initialize(Robot robot)
        {
            this.robot = robot;

            foreach (IRobotCommand command in robot.ExecutedCommands)
                AddRow(command);
            robot.OnCommandExecuted += AddRow;
        }

        private void AddRow(IRobotCommand command)
        {
            CommandValueDisplay row = Instantiate(commandValueDisplayPrefab, transform);
            row.command = command;
            row.Initialize();

            rows.Enqueue(row);
            if (rows.Count > MaxRows) Destroy(rows.Dequeue().gameObject);
        }

        private void OnDestroy()
        {
            if (robot != null) robot.OnCommandExecuted -= AddRow;
        }
    }
}
