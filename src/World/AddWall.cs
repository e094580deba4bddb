/*
 * Starts placing a new wall from WorldManager, but only while the mouse controller is available.
 * The serialized wall field is not used here.
 */
using EyeSim.Interactions;
using EyeSim.Interactions.Commands;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.World
{
    public class AddWall : MonoBehaviour
    {
        [SerializeField] private Wall wall;
        public void NewWall()
        {
            if (!MouseController.Instance.available) return;
            MouseController.Instance.StartInteraction(new PlaceNewWallInteraction(WorldManager.Instance.InstantiateWall()));
        }
    }
}
