using UnityEngine;
using EyeSim.OS;
using EyeSim.Interactions;
using EyeSim.Robots;
using EyeSim.API.RoBIOS;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using EyeSim.Networking;
using EyeSim.Logging;
using EyeSim.Import;

namespace EyeSim
{
    // Handles application-wide tasks on startup, such as input assignment and OS handling
    public class ApplicationManager : EyeSim.Utils.Singleton<ApplicationManager>
    {
        // Simplified enum to represent supported operating systems
        public enum OperatingSystem
        {
            Windows,
            OSX,
            Linux
        }

        // Reference to operating system-specific functions
        IOperatingSystemHandler osHandler = null;

        // Reference to retrieve current operating system
        public OperatingSystem OS { get; private set; }

        // Defines inputs for the application
        [Header ("Input")]

        // Stores input asset configuration
        [SerializeField] UnityEngine.InputSystem.InputActionAsset inputAsset;
        // Reference to currently controlled robot
        [SerializeField] Robots.Robot robot;

        // Simulated EyeSim server on port 34721
        Server server = new Server ();

        // Awake is called when the program starts but before the first frame
        protected override void Awake()
        {
            // Set only instance of the singleton
            base.Awake ();

            // Check the running operating system
            switch (Application.platform)
            {
                // Assign Windows handler
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    OS = OperatingSystem.Windows;
                    osHandler = new WindowsOSHandler ();
                    break;

                // Assign Mac handler
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    OS = OperatingSystem.OSX;
                    osHandler = new MacOSHandler ();
                    break;

                // Assign Linux handler
                case RuntimePlatform.LinuxEditor:
                case RuntimePlatform.LinuxPlayer:
                    OS = OperatingSystem.Linux;
                    osHandler = new LinuxOSHandler ();
                    break;

                // On unsupported operating systems
                default:
                    Debug.Log ("Unsupported operating system");
                    Application.Quit ();
                    break;
            }

            // Send input asset to the static input manager
            InputManager.LoadActionAsset (inputAsset);

            // Load in configuration
            Settings.Load ();
        }

        // Returns the path of an existing .sim file passed on the command line, if any.
        public static bool TryGetStartupSimPath(out string simPath)
        {
            simPath = null;
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {
                // Index 0 is the executable path, so scanning starts at 1. The first argument that
                // both ends in .sim (any case) and exists on disk wins; later ones are ignored.
                if (args[i].EndsWith(".sim", StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(args[i]))
                {
                    simPath = args[i];
                    return true;
                }
            }
            return false;
        }

        // Start is called on the frame when a script is enabled just before any of the Update methods are called the first time
        void Start()
        {
            // Start listening for robot programs
            server.Start ();

            // If the simulator was started with a .sim file on the command line, load it now
            if (TryGetStartupSimPath(out string startupSimPath)) {
                StartCoroutine(LoadSimAfterStart(startupSimPath));
            }
        }

        // Defers the .sim load by one frame so map controls and other components have
        // finished Awake/Start before robots are spawned into the scene.
        IEnumerator LoadSimAfterStart(string path) {
            // Waiting one frame lets every other component's Start run before the import spawns
            // robots.
            yield return null;
            ImportWrapper.ImportSim(path, silent: true);
        }

        private void OnApplicationQuit()
        {
            // Stops the listener so the port is released when the player or editor play mode
            // exits.
            server.Stop();
        }

        // Update is called once per frame
        void Update()
        {
            // Process incoming simulated API calls from the MessageQueue. While the simulation
            // is paused, commands are left queued rather than drained.
            int drainBudget = SimulationPause.SimulationRunning ? server.MessageQueue.Count : 0;
            for (int drained = 0; drained < drainBudget && server.MessageQueue.TryDequeue(out ControlMessage controlMessage); drained++) {
                // Register the program's connection with its target robot on arrival so
                // terminal output is directed at it.
                if (controlMessage.robot != null
                    && controlMessage.robot.ProgramClient != controlMessage.tcpClient) {
                    // Messages without a robot skip this; reassigning only on change keeps a
                    // repeated command from resetting LCDClosedByUser every frame.
                    controlMessage.robot.ProgramClient = controlMessage.tcpClient;
                    // A robot whose program just connected is not waiting on a closed LCD view.
                    controlMessage.robot.LCDClosedByUser = false;
                }

                switch (RoBIOSCommandAPI.Interpret (controlMessage, out var commandToEnqueue)) {
                    case RoBIOSCommandAPI.Outcome.Ignore:
                        break;
                    case RoBIOSCommandAPI.Outcome.Execute:
                        // Enqueue dereferences controlMessage.robot, so this outcome relies on the
                        // interpreter only returning it for messages that carry a robot.
                        controlMessage.robot.AddCommand (commandToEnqueue);
                        break;
                    case RoBIOSCommandAPI.Outcome.Reject:
                        try {
                            // Tells the sending program the command was refused; a write failure
                            // here must not abort the rest of the drain loop.
                            Server.WritePacket(controlMessage.tcpClient, Packet.InvalidCommand);
                        }
                        catch {
                            // Sender may have already disconnected; drop silently.
                        }
                        break;
                }
            }

            // Release robots whose program sent Disconnect or vanished. A disconnected robot
            // keeps its motion; see Robot.StopRobot(false).
            while (server.DisconnectedRobots.TryDequeue(out Robots.Robot disconnectedRobot)) {
                Debug.Log($"[AppManager] Program disconnected — releasing robot {disconnectedRobot.name} (motion preserved)");
                disconnectedRobot.StopRobot(false);
            }

            // Honour sim load requests that arrived from the command line. A scene rebuild,
            // so it runs here on the Unity thread.
            while (server.LoadSimQueue.TryDequeue(out string simFile)) {
                Debug.Log($"[AppManager] CLI requested sim load: {simFile}");
                // Each queued request triggers a full import, so two requests in one frame load
                // both, the last one winning.
                ImportWrapper.ImportSim(simFile, silent: true);
            }
        }

        public void SetNextControlRobot (Robots.Robot robot)
        {
            this.robot = robot;
        }

        public void LaunchProgram (string path)
        {
            // Awake leaves the handler null on an unsupported platform, since Application.Quit
            // does not return immediately.
            if (osHandler == null)
            {
                Debug.LogError ("[ApplicationManager] No OS handler available to launch: " + path);
                return;
            }
            osHandler.LaunchProgram (path);
        }

        // Opens a terminal window. On unsupported platforms this is surfaced through the
        // simulation's own error display.
        public void OpenTerminal ()
        {
            if (osHandler == null)
            {
                ErrorDisplay.RaiseError("Open Terminal is not supported on this platform.", false);
                return;
            }
            osHandler.OpenTerminal ();
        }

        // Coroutine entrypoint
        public void LaunchProgramsSequentially(List<(Robot, string)> programs)
        {
            StartCoroutine(LaunchSequentialCoroutine(programs));
        }

        // Step all programs, wait a few seconds for first connection
        private IEnumerator LaunchSequentialCoroutine(List<(Robot, string)> programs)
        {
            // Let the scene settle for two frames before launching
            yield return null;
            // Two frames are yielded so components created during the first one can finish their
            // own setup before any program connects.
            yield return null;

            List<string> failedPrograms = new ();

            foreach (var (targetRobot, programPath) in programs)
            {
                // ── 1. Hand the connection callback to THIS robot BEFORE we start the
                //       process, so the callback is wired before a connection can arrive.
                Robot.SelectedRobot = targetRobot;
                bool connected = false;
                // Captures connected by reference; the handler fires for every client, so it only
                // counts the robot it was created for.
                void OnRobotConnected(Robot connectedRobot) {
                    if (connectedRobot == targetRobot) // our own connection
                        connected = true;
                }
                server.OnClientConnected += OnRobotConnected;

                // ── 2. Start the process
                Debug.Log($"[AppManager] Launching '{programPath}' for robot '{targetRobot.name}'");
                // osHandler is not null-checked here, unlike LaunchProgram above.
                targetRobot.LaunchedProcess = osHandler.LaunchProgram(programPath);

                if (targetRobot.LaunchedProcess == null) {
                    Debug.LogError($"[AppManager] OS handler returned null — '{programPath}' could not be started. See errors above.");
                    failedPrograms.Add($"{Path.GetFileName(programPath)} — could not be started");
                    // The handler is removed on every path so later launches do not keep flipping
                    // this iteration's flag.
                    server.OnClientConnected -= OnRobotConnected;
                    continue;
                }

                int launchedPid = -1;
                // Reading Id can throw if the process has already ended; -1 then marks an unknown
                // PID in the logs.
                try { launchedPid = targetRobot.LaunchedProcess.Id; } catch { }
                Debug.Log($"[AppManager] Process PID {launchedPid} started. " +
                          "Waiting up to 10 s for TCP connection on 127.0.0.1:34721...");

                // ── 3. Wait up to 10 s for the process to connect, checking periodically
                //       whether the process has already exited.
                float timeout    = 10f;
                float elapsed    = 0f;
                float checkEvery = 2f;       // log a heartbeat every 2 s
                float nextCheck  = checkEvery;
                bool  earlyExit  = false;    // true when we detected exit before connection

                // Unscaled time keeps the 10 s limit real-time even when paused (timeScale 0) or
                // at 2x speed.
                while (!connected && timeout > 0f) {
                    yield return null;
                    timeout -= Time.unscaledDeltaTime;
                    elapsed += Time.unscaledDeltaTime;

                    // Exit is polled only every 2 s, e.g. at 2, 4, 6, 8 s elapsed, so an early
                    // crash is noticed within about 2 s.
                    if (elapsed >= nextCheck) {
                        bool exited = false;
                        int  exitCode = -1;
                        try {
                            exited   = targetRobot.LaunchedProcess.HasExited;
                        } catch { /* process object may have been collected */ }

                        if (exited) {
                            try { exitCode = targetRobot.LaunchedProcess.ExitCode; } catch { }
                            Debug.LogError($"[AppManager] PID {launchedPid} exited early with code {exitCode} before connecting. " +
                                           "The program crashed, wasn't executable, or WSL failed to run it.");
                            earlyExit = true;
                            break;
                        }

                        Debug.Log($"[AppManager] Still waiting for PID {launchedPid} ({elapsed:F1}s elapsed, {timeout:F1}s remaining)...");
                        nextCheck += checkEvery;
                    }
                }

                // Unsubscribed before the next program starts, which is why programs launch
                // strictly one after another.
                server.OnClientConnected -= OnRobotConnected;

                if (connected) {
                    Debug.Log($"[AppManager] Robot '{targetRobot.name}' (PID {launchedPid}) connected successfully after {elapsed:F1}s.");
                } else if (!earlyExit) {
                    // Distinguish the common failure modes so the warning is actionable.
                    bool stillRunning = true;
                    int exitCode = -1;
                    // Defaults to still running if the process cannot be queried, which picks the
                    // connection-focused explanation.
                    try { stillRunning = !targetRobot.LaunchedProcess.HasExited; } catch { }
                    try { exitCode = targetRobot.LaunchedProcess.ExitCode; } catch { }

                    string reason = stillRunning
                        ? $"Process PID {launchedPid} is still running but never sent a connection. "
                          + "Check: (1) The program calls a RoBIOS function such as VWSetSpeed()/LCDPrintf(), which is what triggers the TCP handshake. "
                          + "(2) On Windows, that the EyeSim WSL distribution is version 1 ('wsl -l -v' should show EyeSim with VERSION 1) — a WSL2 distribution cannot reach 127.0.0.1 on the Windows host. "
                          + "(3) No firewall is blocking port 34721."
                        : $"Process exited with code {exitCode} before connecting.";

                    Debug.LogWarning($"[AppManager] Timed out waiting for '{programPath}'. {reason}");
                    failedPrograms.Add($"{Path.GetFileName(programPath)} — {(stillRunning ? "started but never connected" : $"exited with code {exitCode} before connecting")}");
                } else {
                    failedPrograms.Add($"{Path.GetFileName(programPath)} — exited before connecting");
                }
            }

            // Surface the failures in-game, not just as Console text.
            if (failedPrograms.Count > 0)
            {
                // The separator plus the leading "  - " in the message gives each failure its own
                // bulleted line.
                string details = string.Join("\n  - ", failedPrograms);
                ErrorDisplay.RaiseError(
                    $"{failedPrograms.Count} robot program(s) did not start:\n\n  - {details}\n\n" +
                    "Check the Console for the full output. Common causes: the program was not compiled for this platform, " +
                    "or it never calls a RoBIOS function (which is what opens the connection).", false);
            }
        }
    }
}
