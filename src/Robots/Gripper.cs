/*
 * Keeps a set of the objects inside the gripper's trigger volume and, when the gripper closes,
 * holds one of them that has a Rigidbody and is not part of its own robot by linking it with a
 * FixedJoint. When the gripper opens, it releases that link. The trigger callbacks fill the set
 * and ToggleGrip reads it, while heldObject remembers the object until the next open.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EyeSim.Robots
{
    public class Gripper : MonoBehaviour
    {
        /// <summary>
        /// Filled by the trigger callbacks and read only when the gripper closes; a HashSet, so
        /// repeated Enter/Stay calls for one object keep a single entry.
        /// </summary>
        private readonly HashSet<GameObject> collisions = new();

        public bool isOpen;
        private GameObject heldObject;

        public void ToggleGrip(bool close)
        {
            if (!close)
            {
                isOpen = true;

                var joint = GetComponent<FixedJoint>();
                // A zero break force lets any force break the joint, which lets go of the
                // connected body.
                if (joint != null)
                    joint.breakForce = 0f;

                if (heldObject != null)
                {
                    var rb = heldObject.GetComponentInChildren<Rigidbody>();
                    if (rb != null)
                        rb.detectCollisions = true;

                    heldObject = null;
                }
            }
            else
            {
                // Destroyed objects compare equal to null in Unity, so objects destroyed while
                // inside the trigger are dropped before filtering.
                collisions.RemoveWhere(c => c == null);
                var candidates = collisions.Where(IsGrabbable).ToList();

                isOpen = false;
                if (candidates.Count > 0)
                {
                    var joint = GetComponent<FixedJoint>();
                    if (joint == null)
                        joint = gameObject.AddComponent<FixedJoint>();

                    heldObject = candidates.First();

                    var rb = heldObject.GetComponentInChildren<Rigidbody>();
                    if (rb != null)
                    {
                        // The held body stops colliding while it is carried, and the infinite
                        // break force keeps the joint from breaking.
                        rb.detectCollisions = false;

                        joint.breakForce = Mathf.Infinity;
                        joint.connectedBody = rb;
                    }
                }
            }
        }

        private bool IsGrabbable(GameObject candidate)
        {
            if (candidate == null)
                return false;

            // Parts of the gripper's own robot aren't something to grab — without this, closing the
            // gripper could lock onto the robot itself.
            if (candidate.transform.IsChildOf(transform.root))
                return false;

            return candidate.GetComponentInChildren<Rigidbody>() != null;
        }

        private void OnTriggerEnter(Collider col)
        {
            collisions.Add(col.gameObject);
        }

        private void OnTriggerStay(Collider col)
        {
            collisions.Add(col.gameObject);
        }

        private void OnTriggerExit(Collider col)
        {
            collisions.Remove(col.gameObject);
        }
    }
}
