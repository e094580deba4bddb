/*
 * Formats each message with an optional clock prefix, raises the matching event for subscribers
 * such as ErrorDisplay's capture, then writes a differently tagged copy to the Unity console.
 * Events fire before the console write, so subscribers always see the text first. Error also
 * marks, on the current thread, that its own Debug.LogError call is in progress.
 */
using System;

using UnityEngine;

namespace EyeSim.Logging
{
    /// <summary>
    /// Emits log text to the Unity console, and lets other systems observe
    /// it through events
    /// </summary>
    public static class Logger
    {
        public static bool timestamp = true;

        [ThreadStatic] private static bool forwardingError;

        public static event Action<string> OnLogMessage;
        public static event Action<string> OnVerboseMessage;
        public static event Action<string> OnSuccessMessage;
        public static event Action<string> OnWarnMessage;
        public static event Action<string> OnErrorMessage;

        /// <summary>
        /// With the flag on, a message at 14:05:09 starts "[14:05:09]"; with it off this is empty
        /// and the message keeps its leading space.
        /// </summary>
        private static string Timestamp => timestamp ? $"[{DateTime.Now.TimeOfDay:hh\\:mm\\:ss}]" : "";

        public static void Info(string text)
        {
            OnLogMessage?.Invoke($"{Timestamp} [INFO]: {text}");
            Debug.Log($"{Timestamp} INFO: {text}");
        }

        public static void Verbose(string text)
        {
            OnVerboseMessage?.Invoke($"{Timestamp} [INFO]: {text}");
            Debug.Log($"{Timestamp} INFO: {text}");
        }

        public static void Success(string text)
        {
            OnSuccessMessage?.Invoke($"{Timestamp} {text}");
            Debug.Log($"{Timestamp} OK: {text}");
        }

        public static void Warn(string text)
        {
            OnWarnMessage?.Invoke($"{Timestamp} [WARN]: {text}");
            Debug.LogWarning($"{Timestamp} WARN: {text}");
        }

        public static void Error(string text)
        {
            OnErrorMessage?.Invoke($"{Timestamp} [ERROR]: {text}");
            // Set around LogError so that ErrorDisplay can skip the console callback this call
            // raises and not count the error twice; finally clears it even if LogError throws.
            // ThreadStatic keeps errors from other threads from being skipped.
            forwardingError = true;
            try
            {
                Debug.LogError($"{Timestamp} ERROR: {text}");
            }
            finally
            {
                forwardingError = false;
            }
        }

        public static bool IsForwardingError => forwardingError;
    }
}
