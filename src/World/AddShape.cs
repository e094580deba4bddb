/*
 * Creates a shape from the assigned prefab and starts an interaction to place it, but only while
 * the mouse controller is available.
 */
using EyeSim.Interactions;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.World
{
    public class AddShape : MonoBehaviour
    {
        [SerializeField] private Shape shape;
        public void NewShape()
        {
            if (!MouseController.Instance.available) return;
            MouseController.Instance.StartInteraction(new PlaceNewShapeInteraction(WorldManager.Instance.InstantiateShape(shape)));
        }
    }
}
