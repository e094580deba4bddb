/*
 * Pauses the simulation on click and keeps the button clickable only while the simulation runs,
 * following SimulationPause's change event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that freezes the simulation.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class PauseButton : MonoBehaviour
    {
        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() => SimulationPause.Pause());
        }

        private void OnEnable()
        {
            SimulationPause.OnPauseChanged += Refresh;
            // Syncs at once, as pause changes made while disabled were not heard.
            Refresh(SimulationPause.IsPaused);
        }

        private void OnDisable()
        {
            SimulationPause.OnPauseChanged -= Refresh;
        }

        private void Refresh(bool paused)
        {
            button.interactable = !paused;
        }
    }
}
