/*
 * Provides the shared start and end of a gizmo drag. The start position and rotation are captured
 * when the interaction is constructed, and subclasses move the transform in Update. Click commits
 * the move as a MoveCommand that carries the start and end position and rotation, then raises
 * onComplete.
 */
using System;
using EyeSim.Interactions;
using EyeSim.Interactions.Commands;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.Gizmos.Interactions
{
    public abstract class MoveTransformInteraction : IMouseInteraction
    {
        protected readonly TransformGizmo transformGizmo;
        protected readonly Transform transform;
        private readonly Vector3 initialPosition;
        private Quaternion initialOrientation;

        protected MoveTransformInteraction(TransformGizmo transformGizmo)
        {
            this.transformGizmo = transformGizmo;
            this.transform = transformGizmo.transform;
            initialPosition = transform.position;
            initialOrientation = transform.rotation;
        }

        public abstract void Update();

        public virtual bool Begin()
        {
            return true;
        }

        public bool Click()
        {
            transformGizmo.Ungrabbed();
            CommandManager.Dispatch(new MoveCommand(transform, initialPosition, transform.position, initialOrientation, transform.rotation, false));
            onComplete?.Invoke();
            return true;
        }

        /// <summary>
        /// Puts the transform back at its start position and releases the grabbed handle; no
        /// command is dispatched.
        /// </summary>
        public void Cancel()
        {
            transformGizmo.Ungrabbed();
            transform.position = initialPosition;
        }

        public bool hasUpdate => true;
        public MouseController.InteractionType interactionType => MouseController.InteractionType.HoldUntilComplete;
        public bool cameraEnabled => true;
        /// <summary>
        /// The subclasses' Raycast reads this, so it must be set before Begin.
        /// </summary>
        public Camera camera { get; set; }
        public event Action onCancel;
        public event Action onComplete;
    }
}
