/*
 * Hooks a toolbar button to SimulationSpeed.ToggleFast and recolours its graphic from the
 * speed-changed event while enabled. The starting colour captured in Awake is restored whenever
 * fast mode is off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that toggles fast-forward and tints itself while it is engaged.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class FastForwardButton : MonoBehaviour
    {
        [UnityEngine.Tooltip("Tint while fast-forward is engaged.")]
        [SerializeField] private Color activeColor = new Color(0.3f, 0.62f, 1f, 1f);

        private Button button;
        private Graphic target;
        private Color normalColor;

        private void Awake()
        {
            button = GetComponent<Button>();
            // Falls back to a Graphic on the same object when the button has no target graphic;
            // with neither, Refresh skips colouring.
            target = button.targetGraphic != null ? button.targetGraphic : GetComponent<Graphic>();
            if (target != null)
            {
                normalColor = target.color;
            }
            button.onClick.AddListener(() => SimulationSpeed.ToggleFast());
        }

        private void OnEnable()
        {
            SimulationSpeed.OnSpeedChanged += Refresh;
            // Applies the current state at once, since speed changes made while disabled were not
            // heard.
            Refresh(SimulationSpeed.Multiplier);
        }

        private void OnDisable()
        {
            SimulationSpeed.OnSpeedChanged -= Refresh;
        }

        private void Refresh(float multiplier)
        {
            if (target == null)
            {
                return;
            }
            target.color = SimulationSpeed.IsFast ? activeColor : normalColor;
        }
    }
}
