// Stand-in for the engine's Application (UnityEngine): platform, paths, quit and the log event.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Platform comes from the operating system. RaiseLog sends each log to the threaded event at
    /// once, and to logMessageReceived on the main thread; FlushOtherThreadLogs delivers the queued
    /// logs from other threads.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, LinuxServer = 21, WindowsServer = 22, OSXServer = 23,
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;

        static string persistentPath;
        internal static volatile bool quitRequested;
        internal static int exitCode;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    // Unlike the engine's path, which is built from the company and product names,
                    // this one comes from PERSISTENT_DATA_PATH or the user's profile.
                    persistentPath = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "RobotSimulator");
                    try { Directory.CreateDirectory(persistentPath); } catch (Exception) { }
                }
                return persistentPath;
            }
        }

        public static void Quit() => Quit(0);
        /// <summary>
        /// Only records the code and sets quitRequested; unlike the engine's Quit, the process does
        /// not end in this call.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Application.exitCode = exitCode;
            quitRequested = true;
        }

        internal static bool AskWantsToQuit()
        {
            if (wantsToQuit == null) return true;
            foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                if (!f()) return false;
            return true;
        }
        internal static void RaiseQuitting() => quitting?.Invoke();

        // The thread that runs the scripts (set by the player); -1 until then, when any thread counts as main.
        internal static int mainThreadId = -1;
        static readonly System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)> otherThreadLogs =
            new System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)>();
        internal static bool OnMainThread => mainThreadId < 0 || Environment.CurrentManagedThreadId == mainThreadId;

        // logMessageReceivedThreaded at once; logMessageReceived on the main thread (other threads' logs are
        // handed over at the next frame).
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceivedThreaded?.Invoke(condition, stackTrace, type); }
            catch (Exception) { }
            if (!OnMainThread) { otherThreadLogs.Enqueue((condition, stackTrace, type)); return; }
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception) { }
        }

        internal static void FlushOtherThreadLogs()
        {
            while (otherThreadLogs.TryDequeue(out var l))
            {
                try { logMessageReceived?.Invoke(l.Item1, l.Item2, l.Item3); }
                catch (Exception) { }
            }
        }
    }
}
