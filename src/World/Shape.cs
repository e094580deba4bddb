using UnityEngine;
using UnityEngine.EventSystems;

namespace EyeSim.World
{
    /// <summary>
    /// A placeable piece of the environment, such as a block; objects cannot be placed into it.
    /// </summary>
    public class Shape : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            EnvironmentSelection.Select(this);
        }
    }
}
