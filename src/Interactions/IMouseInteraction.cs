using System;
using UnityEngine;

namespace EyeSim.Interactions
{
    /// <summary>
    /// A task the mouse carries out in the scene, such as dragging or placing something. The
    /// MouseController runs one at a time: it sets the camera, calls Begin, then Update each frame
    /// and Click on the mouse until Click reports completion, or Cancel.
    /// </summary>
    public interface IMouseInteraction
    {
        /// <summary>False when the interaction cannot start; it is then dropped.</summary>
        bool Begin();
        void Update();
        /// <summary>True when the click completes the interaction.</summary>
        bool Click();
        void Cancel();

        /// <summary>Whether Update is called each frame.</summary>
        bool hasUpdate { get; }
        MouseController.InteractionType interactionType { get; }
        /// <summary>Whether the scene camera controls stay on while the interaction runs.</summary>
        bool cameraEnabled { get; }
        Camera camera { get; set; }

        event Action onCancel;
        event Action onComplete;
    }
}
