using EyeSim.Logging;
using EyeSim.Robots;

namespace EyeSim.UI
{
    /// <summary>
    /// Short confirmations of what the user just did, shown in the notification bar.
    /// </summary>
    public static class ActionToast
    {
        public static void Show(string message)
        {
            Notifier notifier = Notifier.Instance;
            if (notifier != null) notifier.Info(message);
        }

        /// <summary>
        /// The robot's name from its file, else its GameObject's name without the "(Clone)" that
        /// Instantiate appends.
        /// </summary>
        public static string DisplayName(Robot robot)
        {
            string name = string.IsNullOrEmpty(robot.name) ? robot.gameObject.name : robot.name;
            return name.Replace("(Clone)", "").Trim();
        }
    }
}
