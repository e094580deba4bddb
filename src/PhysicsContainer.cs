using System.Linq;
using UnityEngine;

namespace EyeSim
{
    /// <summary>
    /// Container for storing physics settings for an object so that they can be
    /// changed during placement without altering the underlying object settings
    /// </summary>
    public class PhysicsContainer
    {
        public readonly Rigidbody rigidbody;
        public readonly Collider[] colliders;
        private bool defaultKinematic;
        private bool defaultGravity;
        private bool[] defaultTriggers;

        public PhysicsContainer(Rigidbody rigidbody)
        {
            this.rigidbody = rigidbody;
            defaultKinematic = rigidbody.isKinematic;
            defaultGravity = rigidbody.useGravity;
            // Only colliders on the Rigidbody's own GameObject are captured. Child colliders are
            // not toggled.
            colliders = rigidbody.GetComponents<Collider>();
            defaultTriggers = colliders.Select(collider => collider.isTrigger).ToArray();
        }

        /// <summary>Reset physics to original specified values.</summary>
        public void SetDefault()
        {
            rigidbody.isKinematic = defaultKinematic;
            rigidbody.useGravity = defaultGravity;
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].isTrigger = defaultTriggers[i];
            }
        }

        /// <summary>Renders the object unable to respond to physical interactions.</summary>
        public void SetNonPhysical()
        {
            // Gravity is left as it is. Being kinematic alone stops movement, and colliders set as
            // triggers no longer block other bodies.
            rigidbody.isKinematic = true;
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].isTrigger = true;
            }
        }

        /// <summary>
        /// Changes the default properties that are returned to when <see cref="SetDefault"/> is called.
        /// </summary>
        /// <param name="kinematic">State of kinematic behaviour.</param>
        /// <param name="gravity">State of gravity behaviour.</param>
        public void ModifyDefaultProperties(bool kinematic, bool gravity = true)
        {
            defaultKinematic = kinematic;
            defaultGravity = gravity;
            for (int i = 0; i < colliders.Length; i++)
            {
                // Every collider's default trigger state is tied to kinematic, so a kinematic
                // default also makes the colliders triggers when SetDefault runs.
                defaultTriggers[i] = kinematic;
            }
        }
    }
}
