/*
 * Holds one touching rigidbody by welding it to this object with an unbreakable FixedJoint.
 * Trigger callbacks keep a set of candidate bodies, skipping colliders whose names start with a
 * listed prefix or that sit in this object's own hierarchy. ToggleGrip either attaches the first
 * live candidate or destroys the joint.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Robots
{
    [AddComponentMenu("EyeSim/Components/Gripper Component")]
    public class GripperComponent : MonoBehaviour
    {
        private readonly HashSet<Rigidbody> candidates = new HashSet<Rigidbody>();
        private Rigidbody heldBody;
        private FixedJoint joint;

        private static readonly HashSet<string> ignoreNames = new HashSet<string>
        {
            "floor", "wall", "arm(Clone)", "ArmVisual", "BasePlate", "SphereJoint(Clone)"
        };

        // Called by ManipulatorDriveController when it receives a gripper command
        public void ToggleGrip(bool close)
        {
            if (close) Grab();
            else Release();
        }

        private void Grab()
        {
            if (heldBody != null) return;

            // HashSet order is unspecified, so which of several touching bodies is held is not
            // determined; null entries are destroyed objects still in the set.
            foreach (var b in candidates)
            {
                if (b == null) continue;

                heldBody = b;
                break;
            }

            if (heldBody == null) return;

            joint = gameObject.AddComponent<FixedJoint>();
            joint.connectedBody = heldBody;
            joint.breakForce = Mathf.Infinity;
            joint.breakTorque = Mathf.Infinity;
        }

        private void Release()
        {
            if (joint != null) Destroy(joint);
            joint = null;
            heldBody = null;
        }

        private void OnTriggerEnter(Collider col)
        {
            if (ShouldIgnore(col)) return;

            Rigidbody rb = col.attachedRigidbody;
            if (rb != null && rb != GetComponent<Rigidbody>())
                candidates.Add(rb);
        }

        private void OnTriggerExit(Collider col)
        {
            // No ignore check is needed here, since ignored bodies were never added.
            Rigidbody rb = col.attachedRigidbody;
            if (rb != null) candidates.Remove(rb);
        }

        private bool ShouldIgnore(Collider col)
        {
            foreach (string name in ignoreNames)
                if (col.name.StartsWith(name)) return true;
            return col.transform.IsChildOf(transform.root);
        }
    }
}
