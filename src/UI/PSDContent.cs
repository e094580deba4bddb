/*
 * Fills a sensor section with one value display per PSD sensor given, each created from the prefab
 * under this object.
 */
using System.Collections.Generic;
using EyeSim.Robots;
using UnityEngine;

namespace EyeSim.UI
{
    public class PSDContent : MonoBehaviour
    {
        [SerializeField]
        private PSDValueDisplay psdDisplayPrefab;

        private readonly List<PSDValueDisplay> psdDisplays = new();
        
        public void Initialize(IEnumerable<PSDComponent> psds)
        {
            foreach (PSDComponent psd in psds)
            {
                PSDValueDisplay psdDisplay = Instantiate(psdDisplayPrefab, transform);
                psdDisplay.Initialize(psd);
                psdDisplays.Add(psdDisplay);
            }

            // Shown only after filling; with no sensors the section still becomes active, just
            // empty.
            gameObject.SetActive(true);
        }
    }
}
