// Engine-side physics step for the stand-in (no Unity counterpart): moves rigidbodies, then sends trigger and collision messages.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Unordered pair of colliders, compared by reference.
        readonly struct Pair
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
        }

        sealed class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair p, Pair q) =>
                (ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b)) || (ReferenceEquals(p.a, q.b) && ReferenceEquals(p.b, q.a));
            public int GetHashCode(Pair p) => RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
        }

        static readonly PairComparer comparer = new PairComparer();
        static HashSet<Pair> triggers = new HashSet<Pair>(comparer);  // trigger pairs overlapping now
        static HashSet<Pair> contacts = new HashSet<Pair>(comparer);  // solid pairs in contact now

        static PhysicsWorld() { EngineHost.OnReset += () => { triggers.Clear(); contacts.Clear(); }; }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (rb != null) rb.Simulate(dt);

            List<Collider> cols = Physics.Live();
            int n = cols.Count;
            var boxes = new Bounds[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++) { boxes[i] = cols[i].bounds; bodies[i] = cols[i].attachedRigidbody; }

            var nowTriggers = new HashSet<Pair>(comparer);
            var nowContacts = new HashSet<Pair>(comparer);
            var enters = new List<Pair>();
            var hits = new List<Pair>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || (ra != null && ReferenceEquals(ra, rb))) continue;
                    // Solids are only tested for overlap on their bounds (spheres exact) and
                    // reported, never pushed apart, unlike Unity, which also resolves the contact
                    // so bodies do not pass through each other.
                    if (!Overlap(a, boxes[i], b, boxes[j])) continue;
                    var p = new Pair(a, b);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (!HasBody(a, ra) && !HasBody(b, rb)) continue;
                        nowTriggers.Add(p);
                        if (!triggers.Contains(p)) enters.Add(p);
                    }
                    else if (Moving(ra) || Moving(rb) || contacts.Contains(p))
                    {
                        // A contact starts only while a non-kinematic body moves, and lasts while they overlap.
                        nowContacts.Add(p);
                        if (!contacts.Contains(p)) hits.Add(p);
                    }
                }

            var exits = new List<Pair>();
            foreach (Pair p in triggers) if (!nowTriggers.Contains(p)) exits.Add(p);
            triggers = nowTriggers;
            contacts = nowContacts;

            // Only these Exit and Enter messages are sent; Unity also sends OnTriggerStay,
            // OnCollisionStay and OnCollisionExit, which no receiver ever gets here.
            foreach (Pair p in exits) { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); }
            foreach (Pair p in enters) { Send(p.a, "OnTriggerEnter", p.b); Send(p.b, "OnTriggerEnter", p.a); }
            foreach (Pair p in hits)
            {
                Vector3 va = Velocity(p.a), vb = Velocity(p.b);
                Send(p.a, "OnCollisionEnter", new Collision(p.b, vb - va));
                Send(p.b, "OnCollisionEnter", new Collision(p.a, va - vb));
            }
        }

        static bool HasBody(Collider c, Rigidbody rb) => rb != null || c is CharacterController || c.GetComponent<CharacterController>() != null;
        static bool Moving(Rigidbody rb) => rb != null && !rb.isKinematic && rb.velocity.sqrMagnitude > 1e-8f;
        static Vector3 Velocity(Collider c) { Rigidbody rb = c != null ? c.attachedRigidbody : null; return rb != null ? rb.velocity : Vector3.zero; }

        static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            if (a.IsSphere(out Vector3 ca, out float r)) return Physics.SqrDistance(b, ca) <= r * r;
            if (b.IsSphere(out Vector3 cb, out r)) return ba.SqrDistance(cb) <= r * r;
            return ba.Intersects(bb);
        }

        // To the collider's object and, when its Rigidbody sits on a parent, to that object too;
        // destroyed receivers are skipped.
        static void Send(Collider self, string message, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = self != null ? self.attachedRigidbody : null;
            if (rb != null && !ReferenceEquals(rb.gameObject, go)) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
