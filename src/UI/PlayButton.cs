/*
 * Resumes the simulation on click and keeps the button clickable only while paused, following
 * SimulationPause's change event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that resumes a paused simulation.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class PlayButton : MonoBehaviour
    {
        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() => SimulationPause.Resume());
        }

        private void OnEnable()
        {
            SimulationPause.OnPauseChanged += Refresh;
            Refresh(SimulationPause.IsPaused);
        }

        private void OnDisable()
        {
            SimulationPause.OnPauseChanged -= Refresh;
        }

        private void Refresh(bool paused)
        {
            // This is the inverse of the pause button's rule, so with both enabled exactly one is
            // clickable.
            button.interactable = paused;
        }
    }
}
