// Stand-in plumbing for the engine's physics scene (UnityEngine): finds the live colliders, bodies and joints
// of the scene, steps them, and raises the trigger messages. Internal only.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Trigger pairs that overlapped at the last step, with the objects to tell.
        private static readonly Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();

        private readonly struct Pair : System.IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) =>
                (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object obj) => obj is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        private sealed class Contact
        {
            public Collider a, b;
            public GameObject aObject, aBody, bObject, bBody;
        }

        /// Enabled colliders on active objects of the scene.
        internal static List<Collider> ActiveColliders()
        {
            List<Collider> result = new List<Collider>();
            foreach (GameObject go in SceneObjects.All)
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && !col.destroyed && col.enabled) result.Add(col);
            }
            return result;
        }

        internal static void Step(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Joint> joints = new List<Joint>();
            foreach (GameObject go in SceneObjects.All)
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c.destroyed) continue;
                    if (c is Rigidbody rb) bodies.Add(rb);
                    else if (c is Joint j) joints.Add(j);
                }
            }
            foreach (Joint j in joints)
                if (j != null) j.BeforeStep();
            foreach (Rigidbody rb in bodies)
                if (rb != null) rb.Integrate(dt);
            foreach (Joint j in joints)
                if (j != null) j.PhysicsStep(dt);
            UpdateTriggers();
        }

        private static bool Eligible(Collider c, out Rigidbody body)
        {
            body = c.attachedRigidbody;
            return body == null || body.detectCollisions;
        }

        /// Pairs of overlapping world bounds where one collider is a trigger and one has a Rigidbody raise
        /// OnTriggerEnter (new), OnTriggerStay (continuing) and OnTriggerExit (ended, or a collider gone).
        private static void UpdateTriggers()
        {
            List<Collider> colliders = ActiveColliders();
            if (contacts.Count == 0 && !colliders.Exists(c => c.isTrigger)) return;
            int n = colliders.Count;
            var bodies = new Rigidbody[n];
            var bounds = new Bounds[n];
            var ok = new bool[n];
            for (int i = 0; i < n; i++)
            {
                ok[i] = Eligible(colliders[i], out bodies[i]);
                if (ok[i]) bounds[i] = colliders[i].bounds;
            }

            var current = new Dictionary<Pair, Contact>();
            for (int i = 0; i < n; i++)
            {
                if (!ok[i] || !colliders[i].isTrigger) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || !ok[j]) continue;
                    if (colliders[j].isTrigger && j < i) continue; // that pair was met from j's side
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue; // one compound body
                    // Overlap is tested on the axis-aligned world bounds, so a rotated box or a
                    // sphere counts as touching wherever its bounds reach, where the engine tests
                    // the colliders' real shapes.
                    if (!Overlap(bounds[i], bounds[j])) continue;
                    Pair key = new Pair(colliders[i], colliders[j]);
                    if (current.ContainsKey(key)) continue;
                    current[key] = new Contact
                    {
                        a = colliders[i], b = colliders[j],
                        aObject = colliders[i].gameObject, aBody = bodies[i] != null ? bodies[i].gameObject : null,
                        bObject = colliders[j].gameObject, bBody = bodies[j] != null ? bodies[j].gameObject : null
                    };
                }
            }

            var ended = new List<Contact>();
            foreach (var entry in contacts)
                if (!current.ContainsKey(entry.Key)) ended.Add(entry.Value);
            var started = new List<Contact>();
            var staying = new List<Contact>();
            foreach (var entry in current)
                (contacts.ContainsKey(entry.Key) ? staying : started).Add(entry.Value);

            contacts.Clear();
            foreach (var entry in current) contacts[entry.Key] = entry.Value;

            foreach (Contact c in started) Tell(c, "OnTriggerEnter");
            foreach (Contact c in staying) Tell(c, "OnTriggerStay");
            foreach (Contact c in ended) Tell(c, "OnTriggerExit");
        }

        private static bool Overlap(Bounds p, Bounds q)
        {
            Vector3 pMin = p.min, pMax = p.max, qMin = q.min, qMax = q.max;
            return pMin.x < qMax.x && qMin.x < pMax.x && pMin.y < qMax.y && qMin.y < pMax.y && pMin.z < qMax.z && qMin.z < pMax.z;
        }

        // Both objects hear of the other collider, and so do their bodies' objects when they differ.
        private static void Tell(Contact c, string message)
        {
            Send(c.aObject, message, c.b);
            if (!ReferenceEquals(c.aBody, c.aObject)) Send(c.aBody, message, c.b);
            Send(c.bObject, message, c.a);
            if (!ReferenceEquals(c.bBody, c.bObject)) Send(c.bBody, message, c.a);
        }

        private static void Send(GameObject go, string message, Collider other)
        {
            if (go != null) MessageDispatch.Send(go, message, other);
        }

        /// Exact ray query over the scene's colliders, nearest first.
        internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction triggers)
        {
            var hits = new List<RaycastHit>();
            if (!(maxDistance >= 0f)) return hits;
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide
                               || (triggers == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
            foreach (Collider c in ActiveColliders())
            {
                if (c.isTrigger && !hitTriggers) continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.RaycastShape(origin, direction, maxDistance, out RaycastHit hit)) hits.Add(hit);
            }
            // Hits come back sorted nearest first here, where the engine gives RaycastAll and
            // RaycastNonAlloc results in no set order.
            hits.Sort((p, q) => p.distance.CompareTo(q.distance));
            return hits;
        }
    }
}
