using System;

using EyeSim.UI;
using EyeSim.Utils;

using UnityEngine;

namespace EyeSim.Logging
{
    /// <summary>
    /// Collects log output while capture is active and shows errors to the
    /// user. While captureDepth is greater than zero it registers
    /// interceptors that copy every log, warning and error into logCapture,
    /// and RaiseError can show that combined text in the error window
    /// </summary>
    public static class ErrorDisplay
    {
        /// <summary>
        /// Null until the first capture starts; RaiseError with displayLog passes whatever is left
        /// from the last capture.
        /// </summary>
        private static string logCapture;
        private static int captureDepth;
        private static int capturedErrors;

        /// <summary>
        /// Whether any error was reported while capture was active, including
        /// errors written straight to the Unity console without going through
        /// Logger
        /// </summary>
        public static bool HasCapturedErrors => capturedErrors > 0;

        public static int CapturedErrorCount => capturedErrors;
        public static string CapturedLog => logCapture;

        /// <summary>
        /// Begins accumulating log text. Nested begins are reference
        /// counted; the accumulator and interceptors are registered once at
        /// depth zero and removed when the last capture ends
        /// </summary>
        public static void StartCaptureLog()
        {
            if (captureDepth == 0)
            {
                logCapture = "";
                capturedErrors = 0;
                Logger.OnLogMessage += CaptureInfo;
                Logger.OnVerboseMessage += CaptureInfo;
                Logger.OnSuccessMessage += CaptureInfo;
                Logger.OnWarnMessage += CaptureWarning;
                Logger.OnErrorMessage += CaptureError;
                // Also listens to the Unity console so errors logged directly with Debug.LogError
                // are counted.
                Application.logMessageReceived += CaptureUnityLog;
            }
            captureDepth++;
        }

        /// <summary>
        /// Ends one level of capture, removing the interceptors once every
        /// level has ended
        /// </summary>
        public static void StopCapture()
        {
            // Extra stops are ignored so depth never goes negative and handlers are not removed
            // twice.
            if (captureDepth == 0)
            {
                return;
            }
            captureDepth--;
            if (captureDepth == 0)
            {
                Logger.OnLogMessage -= CaptureInfo;
                Logger.OnVerboseMessage -= CaptureInfo;
                Logger.OnSuccessMessage -= CaptureInfo;
                Logger.OnWarnMessage -= CaptureWarning;
                Logger.OnErrorMessage -= CaptureError;
                Application.logMessageReceived -= CaptureUnityLog;
            }
        }

        /// <summary>
        /// Logs an error and shows it in the user-visible error window,
        /// optionally including captured log output. Call it when the user
        /// needs to know, not merely to log a diagnostic
        /// 
        /// displayLog includes log messages captured since error capture was
        /// last started
        /// </summary>
        public static void RaiseError(string message, bool displayLog = false)
        {
            Logger.Error(message);
            Singleton<UIManager>.Instance?.errorWindow?.SetMessageAndShow(message, displayLog ? logCapture : null);
        }

        private static void CaptureInfo(string message)
        {
            logCapture = logCapture + message + Environment.NewLine;
        }

        private static void CaptureWarning(string message)
        {
            logCapture = logCapture + message + Environment.NewLine;
        }

        private static void CaptureUnityLog(string condition, string stackTrace, LogType type)
        {
            // Only error-level console messages are captured; plain Unity logs and warnings are
            // not.
            if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert)
            {
                return;
            }
            // Logger.Error already reached CaptureError through OnErrorMessage; skipping its echo
            // in the console stops the error being counted twice.
            if (Logger.IsForwardingError)
            {
                return;
            }
            CaptureError(condition);
        }

        private static void CaptureError(string message)
        {
            capturedErrors++;
            logCapture = logCapture + message + Environment.NewLine;
        }
    }
}
