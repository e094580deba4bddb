/*
 * Base for robot commands. Execute marks the command started, and a subclass calls Complete when
 * its work ends, which raises OnCompleted with the success flag a single time. Subclasses list
 * their arguments in Parameters as name-value pairs built by Parameter.
 */
using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    public abstract class BaseRobotCommand : IRobotCommand
    {
        private bool completed;

        public abstract string Name { get; }
        /// <summary>
        /// Defaults to a shared empty array, so a command without arguments reports none.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<string, object>> Parameters => Array.Empty<KeyValuePair<string, object>>();
        public bool Started { get; private set; }

        public event Action<bool> OnCompleted;

        public virtual void Execute()
        {
            Started = true;
        }

        /// <summary>
        /// Raises OnCompleted; later calls do nothing.
        /// </summary>
        protected void Complete(bool success)
        {
            if (completed) return;
            completed = true;
            OnCompleted?.Invoke(success);
        }

        protected static KeyValuePair<string, object> Parameter(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }
    }
}
