using UnityEngine;

namespace EyeSim {
    /// <summary>
    /// Pause / play control for the running simulation. Attach to any GameObject in the
    /// simulator scene; expose <see cref="Pause"/>, <see cref="Play"/>, and <see cref="TogglePause"/>
    /// to UI buttons via the inspector's button event list.
    ///
    /// Pausing freezes Time.timeScale at 0, which stops all physics stepping and
    /// Time.deltaTime-driven updates.
    /// </summary>
    public class SimulationControls : MonoBehaviour {
        [Header("Keyboard shortcut")]
        [Tooltip("Optional. Set to None to disable. Editor-style pause/play toggle.")]
        [SerializeField] private KeyCode toggleKey = KeyCode.None;

        /// <summary>Reflects the current pause state. Safe to bind to UI "active" properties or query from code.</summary>
        public bool IsPaused => SimulationPause.IsPaused;

        public void Pause()         => SimulationPause.Pause();
        public void Play()          => SimulationPause.Resume();
        public void TogglePause()   => SimulationPause.Toggle();
        public void SetPaused(bool paused) {
            if (paused) SimulationPause.Pause();
            else        SimulationPause.Resume();
        }

        void Update() {
            // Uses the legacy Input class, which needs the legacy or both input handlers enabled
            // in player settings.
            if (toggleKey != KeyCode.None && Input.GetKeyDown(toggleKey)) {
                SimulationPause.Toggle();
            }
        }

        // Defensive: if this control component is removed/destroyed while the sim is paused,
        // restore normal time scale so the next world doesn't inherit a frozen state.
        void OnDestroy() {
            // Also resets the speed to 1x, not only the pause.
            if (SimulationPause.IsPaused) SimulationPause.ResetToRunning();
        }
    }

    /// <summary>
    /// Global pause state for the running simulation. A static utility rather than a
    /// singleton because the only state we hold is the boolean.
    /// </summary>
    public static class SimulationPause {
        // Backing field
        private static volatile bool paused;

        /// <summary>True while Time.timeScale is held at 0 by the pause controls.</summary>
        public static bool IsPaused {
            get => paused;
            private set => paused = value;
        }

        /// <summary>Fires when the pause state changes. Argument is the new value of IsPaused.</summary>
        public static event System.Action<bool> OnPauseChanged;

        /// <summary>True while the sim is running normally — i.e. not paused.</summary>
        public static bool SimulationRunning => !IsPaused;

        /// <summary>
        /// Pauses the simulation by holding Time.timeScale at 0.
        /// </summary>
        public static void Pause() {
            if (IsPaused) return;
            Time.timeScale = 0f;
            IsPaused = true;
            OnPauseChanged?.Invoke(true);
        }

        /// <summary>
        /// Resumes the simulation at the configured speed multiplier.
        /// </summary>
        public static void Resume() {
            if (!IsPaused) return;
            // Restores the chosen multiplier, e.g. 2 after ToggleFast, instead of always 1.
            Time.timeScale = SimulationSpeed.Multiplier;
            IsPaused = false;
            OnPauseChanged?.Invoke(false);
        }

        public static void Toggle() {
            if (IsPaused) Resume();
            else          Pause();
        }

        /// <summary>
        /// Force the simulation back to running, also restoring the speed to 1x, so a 2x
        /// setting or a stuck "Paused" state doesn't leak into what runs next.
        /// </summary>
        public static void ResetToRunning() {
            SimulationSpeed.ResetToNormal();
            Time.timeScale = 1f;
            // The event fires only if the pause state actually changed; speed listeners are
            // notified by ResetToNormal.
            if (IsPaused) {
                IsPaused = false;
                OnPauseChanged?.Invoke(false);
            }
        }

        // Defensive reset for Unity editor which keeps statics across play-mode sessions —
        // otherwise the next play may start in a paused state from the previous run.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void ResetStaticsOnStartup() {
            IsPaused = false;
            Time.timeScale = 1f;
            // Clearing the event drops subscribers left over from the last play session that may
            // point at destroyed objects.
            OnPauseChanged = null;
        }
    }

    /// <summary>
    /// Global sim speed multiplier (1x / 2x). Drives Time.timeScale while the sim is
    /// running; if the sim is paused, the value is remembered and re-applied on resume.
    /// Pause and speed are independent concerns — Toggle() doesn't change the multiplier.
    /// </summary>
    public static class SimulationSpeed {
        public const float FastMultiplier = 2f;

        /// <summary>
        /// The currently configured speed multiplier. Even when paused this still reflects
        /// the user's chosen speed; resume applies it.
        /// </summary>
        public static float Multiplier { get; private set; } = 1f;

        public static bool IsFast => !Mathf.Approximately(Multiplier, 1f);

        /// <summary>Fires when SetMultiplier is called with a different value. Argument is the new multiplier.</summary>
        public static event System.Action<float> OnSpeedChanged;

        public static void SetMultiplier(float multiplier) {
            // Values outside the range are clamped, e.g. 20 becomes 8 and 0 becomes 0.1, so this
            // path can never pause the simulation.
            multiplier = Mathf.Clamp(multiplier, 0.1f, 8f);
            if (Mathf.Approximately(Multiplier, multiplier)) return;
            Multiplier = multiplier;
            // While paused only the stored value changes; Resume applies it later.
            if (!SimulationPause.IsPaused) Time.timeScale = multiplier;
            OnSpeedChanged?.Invoke(multiplier);
        }

        /// <summary>
        /// Any non-1 speed, e.g. 0.5, toggles back to 1 rather than to 2.
        /// </summary>
        public static void ToggleFast() => SetMultiplier(IsFast ? 1f : FastMultiplier);

        public static void ResetToNormal() {
            if (Mathf.Approximately(Multiplier, 1f)) return;
            Multiplier = 1f;
            if (!SimulationPause.IsPaused) Time.timeScale = 1f;
            OnSpeedChanged?.Invoke(1f);
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void ResetStaticsOnStartup() {
            Multiplier = 1f;
            OnSpeedChanged = null;
        }
    }
}
