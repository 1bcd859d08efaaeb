// Stand-in for the Unity engine, not the engine: physics with no solver or gravity, mass 1, axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force, Impulse, Acceleration
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionZ = 8, FreezeRotation = 112
    }

    public enum QueryTriggerInteraction
    {
        Ignore
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        public RigidbodyConstraints constraints;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode) => velocity += Change(force, mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode) => AddForce(rotation * new Vector3(x, y, z), mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode) => angularVelocity += Change(rotation * new Vector3(x, y, z), mode);
        /// <summary>
        /// Moves at once, whereas Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => this.position = position;

        // Pushes away from the point lowered by upwardsModifier, fading to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            // With a radius of 0 nothing is applied here, since fade is -infinity, or NaN at the
            // centre; Unity then applies the force at any distance.
            var fade = 1 - Vector3.Distance(position, explosionPosition) / explosionRadius;
            if (fade > 0)
                AddForce((position - explosionPosition - upwardsModifier * Vector3.down).normalized * explosionForce * fade, mode);
        }

        static Vector3 Change(Vector3 force, ForceMode mode) => mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;

        internal void Step(float dt)
        {
            if (constraints.HasFlag(RigidbodyConstraints.FreezePositionX))
                velocity.x = 0;
            if (constraints.HasFlag(RigidbodyConstraints.FreezePositionZ))
                velocity.z = 0;
            if (constraints.HasFlag(RigidbodyConstraints.FreezeRotation))
                angularVelocity = Vector3.zero;
            position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0)
                rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * rotation;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
    }

    public class Collision
    {
        public Vector3 impulse;
        public Collider collider;
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            SphereCast(origin, 0, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        // The nearest box, grown by the radius, that the ray enters from outside.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // Growing a box by the radius keeps square corners, so near a box's edges this reports
            // hits that a real sphere would pass by.
            var d = direction.normalized;
            hitInfo = new RaycastHit { distance = Solid(layerMask).Select(c => Box(c, radius)).Select(b => Enter(origin, d, b.min, b.max)).DefaultIfEmpty(float.PositiveInfinity).Min() };
            return hitInfo.distance <= maxDistance;
        }

        // The box is taken axis-aligned, as the colliders are.
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Solid(layerMask).Any(c => Overlap(Box(c), (center - halfExtents, center + halfExtents)));

        // Bodies move, then colliders that start or stop overlapping are told.
        internal static void Step()
        {
            foreach (var body in Engine.Active<Rigidbody>())
                body.Step(Time.fixedDeltaTime);
            var all = Engine.Active<BoxCollider>();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if (Overlap(Box(all[i]), Box(all[j])))
                        now.Add((all[i], all[j]));
            // Only Enter and Exit are sent; Unity also sends the Stay messages every step while
            // two colliders keep touching.
            foreach (var (a, b) in now.Except(touching))
                Contact(a, b, "Enter");
            foreach (var (a, b) in touching.Except(now))
                Contact(a, b, "Exit");
            touching = now;
        }

        static void Contact(BoxCollider a, BoxCollider b, string phase)
        {
            Tell(a, b, phase);
            Tell(b, a, phase);
        }

        // OnTrigger* when either is a trigger, else OnCollision*; to the collider's object and its body's.
        static void Tell(Collider self, Collider other, string phase)
        {
            // Any two overlapping boxes are told, even ones with no Rigidbody, which Unity leaves
            // silent. The impulse here is the bodies' relative velocity, not the impulse a solver
            // applied.
            var trigger = self.isTrigger || other.isTrigger;
            object arg = trigger ? other : new Collision { collider = other, impulse = Velocity(self) - Velocity(other) };
            var body = self.GetComponentInParent<Rigidbody>()?.gameObject;
            foreach (var o in new[] { self.gameObject, body }.Where(o => o != null).Distinct())
                foreach (var behaviour in o.components.OfType<MonoBehaviour>().ToArray())
                    Engine.Send(behaviour, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
        }

        static Vector3 Velocity(Collider c) => c.GetComponentInParent<Rigidbody>()?.velocity ?? Vector3.zero;

        static IEnumerable<BoxCollider> Solid(int layerMask) => Engine.Active<BoxCollider>().Where(c => !c.isTrigger && (layerMask & 1 << c.gameObject.layer) != 0);

        static (Vector3 min, Vector3 max) Box(BoxCollider c, float grow = 0)
        {
            var half = c.size * 0.5f + new Vector3(grow, grow, grow);
            var middle = c.transform.TransformPoint(c.center);
            return (middle - half, middle + half);
        }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            Enumerable.Range(0, 3).All(i => a.min[i] < b.max[i] && b.min[i] < a.max[i]);

        static float Enter(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float a = (min[i] - origin[i]) / direction[i], b = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near >= 0 && near <= far ? near : float.PositiveInfinity;
        }
    }

    public struct LayerMask
    {
        static string[] layers;

        public static int NameToLayer(string layerName) => Array.IndexOf(layers ??= Read(), layerName);

        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);

        // From ProjectSettings/TagManager.asset.
        static string[] Read() =>
            File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.StartsWith("  -")).Select(l => l.Substring(3).Trim()).ToArray();
    }
}
