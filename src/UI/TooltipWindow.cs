/*
 * Shows a Tooltip's message at its stored x and y, then activates and enables itself. It looks up
 * its RectTransform and child TMP_Text on the first SetActiveTooltip call.
 */
using TMPro;
using UnityEngine;

namespace EyeSim.UI
{
    public class TooltipWindow : MonoBehaviour
    {
        private bool initialized = false;
        private bool isOpen = false;
        private Tooltip activeTooltip;
        private RectTransform rectTransform;
        private TMP_Text textField;
      
        private void Initialize()
        {
            rectTransform = GetComponent<RectTransform>();
            textField = GetComponentInChildren<TMP_Text>();
            initialized = true;
        }

        public void SetActiveTooltip(Tooltip tooltip)
        {
            // Setup runs here rather than in Awake, so the first call works even on an object
            // never yet active.
            if (!initialized) { Initialize(); }

            activeTooltip = tooltip;
            isOpen = true;

            textField.text = tooltip.Message;
            rectTransform.anchoredPosition = new Vector2(tooltip.x, tooltip.y);
            gameObject.SetActive(true);
            enabled = true;
        }
    }
}
