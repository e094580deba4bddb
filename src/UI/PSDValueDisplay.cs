/*
 * Shows one PSD sensor's name and its forward distance to three decimals, so 0.25 reads 0.250.
 * While the component is enabled it rewrites the number on each newDistance event, subscribing in
 * OnEnable and unsubscribing in OnDisable.
 */
using EyeSim.Robots;
using TMPro;
using UnityEngine;

namespace EyeSim.UI
{
    public class PSDValueDisplay : MonoBehaviour
    {
        private PSDComponent psd;

        [SerializeField]
        private TextMeshProUGUI label;
        
        [SerializeField]
        private TextMeshProUGUI value;

        public void Initialize(PSDComponent psd)
        {
            this.psd = psd;

            label.text = psd.Name;
            value.text = psd.ForwardDistance.ToString("F3");
        }

        private void SetValue(float value)
        {
            this.value.text = value.ToString("F3");
        }

        private void OnEnable()
        {
            psd.newDistance += SetValue;
        }

        private void OnDisable()
        {
            psd.newDistance -= SetValue;
        }
    }
}
