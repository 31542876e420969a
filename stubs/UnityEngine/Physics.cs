// Stand-in for Unity's physics, plain by design: rigidbodies with gravity and impulses, bodies
// joined by FixedJoints moving as one, Limited ConfigurableJoints that keep a body within the
// distance it had from its connected body when the joint was made, box colliders that only raise
// trigger messages, and raycasts against those boxes. Not Unity code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum ConfigurableJointMotion { Locked, Limited, Free }
    public enum JointProjectionMode { None, PositionAndRotation }

    public class Rigidbody : Component
    {
        public float mass = 1f, sleepThreshold = 0.005f;
        public bool useGravity = true, isKinematic;
        public Vector3 velocity, angularVelocity, centerOfMass, inertiaTensor = Vector3.one;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Velocity changes at once here, with Force and Acceleration scaled by Time.deltaTime;
            // Unity collects the forces and applies them in its next physics step.
            if (mode == ForceMode.Force) velocity += force / mass * Time.deltaTime;
            else if (mode == ForceMode.Acceleration) velocity += force * Time.deltaTime;
            else if (mode == ForceMode.Impulse) velocity += force / mass;
            else velocity += force;
        }

        /// <summary>
        /// The mode is ignored and torque is divided by mass; Unity uses the inertia tensor and
        /// honours the mode. Simulate never applies angular velocity, so bodies never rotate in
        /// this stub.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += torque / mass * Time.deltaTime;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        /// <summary>
        /// breakForce and breakTorque are never checked in this stub, so a joint never breaks;
        /// Unity breaks a joint when the force or torque on it goes past these values.
        /// </summary>
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity, massScale = 1, connectedMassScale = 1;
        public bool enableCollision, enablePreprocessing = true, autoConfigureConnectedAnchor = true;
        public Vector3 axis, anchor;
    }

    public class FixedJoint : Joint { }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
        public JointProjectionMode projectionMode;
        public float projectionDistance;
        public bool configuredInWorldSpace;
        [NonSerialized] internal float limit = -1;
    }

    public class Collider : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;

        public override Bounds bounds
        {
            get
            {
                Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2;
                Quaternion r = transform.rotation;
                Vector3 a = r * new Vector3(half.x, 0, 0), b = r * new Vector3(0, half.y, 0), c = r * new Vector3(0, 0, half.z);
                var extents = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
                return new Bounds(transform.TransformPoint(center), extents * 2);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<int> ignoredLayers = new HashSet<int>();
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) ignoredLayers.Add(key);
            else ignoredLayers.Remove(key);
        }

        static bool Ignored(int a, int b) => ignoredLayers.Contains(Math.Min(a, b) * 32 + Math.Max(a, b));

        static IEnumerable<T> Live<T>() where T : Component =>
            Engine.objects.Where(g => !g.isAsset && g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());

        internal static void Simulate(float dt)
        {
            if (dt <= 0) return;
            var bodies = Live<Rigidbody>().ToList();
            var group = bodies.ToDictionary(b => b, b => b);
            Func<Rigidbody, Rigidbody> find = null;
            find = b => group[b] == b ? b : group[b] = find(group[b]);
            foreach (var body in bodies)
                foreach (var joint in body.GetComponents<FixedJoint>())
                    if (joint.connectedBody != null && group.ContainsKey(joint.connectedBody))
                        group[find(body)] = find(joint.connectedBody);

            var groups = bodies.GroupBy(find).ToDictionary(g => g.Key, g => g.ToList());
            var joints = bodies.SelectMany(b => b.GetComponents<ConfigurableJoint>().Select(j => (body: b, joint: j)))
                .Where(p => p.joint.xMotion == ConfigurableJointMotion.Limited && p.joint.connectedBody != null && group.ContainsKey(p.joint.connectedBody)).ToList();
            foreach (var (body, joint) in joints)
                if (joint.limit < 0) joint.limit = Vector3.Distance(body.transform.position, joint.connectedBody.transform.position);

            foreach (var members in groups.Values)
            {
                if (members.Any(b => b.isKinematic)) continue;
                float mass = members.Sum(b => b.mass);
                Vector3 velocity = members.Aggregate(Vector3.zero, (sum, b) => sum + b.velocity * b.mass) / mass;
                if (members.Any(b => b.useGravity)) velocity += gravity * dt;
                foreach (var body in members)
                {
                    body.velocity = velocity;
                    body.transform.position += velocity * dt;
                }
            }

            // The joints are projected in turn until each is within its limit: the free side (both,
            // by mass, when both are free) moves back and loses its velocity away from the other.
            for (int pass = 0; pass < 50; pass++)
            {
                bool moved = false;
                foreach (var (body, joint) in joints)
                {
                    List<Rigidbody> own = groups[find(body)], other = groups[find(joint.connectedBody)];
                    Vector3 offset = body.transform.position - joint.connectedBody.transform.position;
                    float stretch = offset.magnitude - joint.limit;
                    bool ownFree = !own.Any(b => b.isKinematic), otherFree = !other.Any(b => b.isKinematic);
                    if (stretch < 1e-4f || own == other || !(ownFree || otherFree)) continue;
                    float ownMass = own.Sum(b => b.mass), otherMass = other.Sum(b => b.mass);
                    float share = !otherFree ? 1 : !ownFree ? 0 : otherMass / (ownMass + otherMass);
                    Vector3 away = offset / offset.magnitude;
                    float separating = Math.Max(0, Vector3.Dot(own[0].velocity - other[0].velocity, away));
                    Move(own, -away * stretch * share, -away * separating * share);
                    Move(other, away * stretch * (1 - share), away * separating * (1 - share));
                    moved = true;
                }
                if (!moved) break;
            }

            var colliders = Live<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<Tuple<Collider, Collider>>();
            var boxes = colliders.Select(c => c.bounds).ToList();
            // Every overlapping pair on different objects gets OnTrigger messages, and overlapping
            // bodies are never pushed apart. Unity raises trigger messages only when one collider
            // is a trigger and a rigidbody is involved, and otherwise resolves the contact.
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].gameObject != colliders[j].gameObject && !Ignored(colliders[i].gameObject.layer, colliders[j].gameObject.layer) && Overlap(boxes[i], boxes[j]))
                        now.Add(Tuple.Create(colliders[i], colliders[j]));

            var previous = touching;
            touching = now;
            foreach (var pair in now) Notify(pair, previous.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in previous.Where(p => !now.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
                Notify(pair, "OnTriggerExit");
        }

        static void Move(List<Rigidbody> members, Vector3 shift, Vector3 velocityChange)
        {
            foreach (var body in members)
            {
                body.transform.position += shift;
                body.velocity += velocityChange;
            }
        }

        static void Notify(Tuple<Collider, Collider> pair, string message)
        {
            Engine.SendTrigger(pair.Item1.gameObject, message, pair.Item2);
            Engine.SendTrigger(pair.Item2.gameObject, message, pair.Item1);
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach (var c in Live<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                // The ray is tested against the world-aligned bounds, so a rotated box is hit
                // anywhere in its enlarged bounds; Unity tests the rotated box itself.
                Bounds box = c.bounds;
                float near = 0, far = maxDistance;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = Get(origin, axis), dir = Get(d, axis), min = Get(box.min, axis), max = Get(box.max, axis);
                    if (Math.Abs(dir) < 1e-6f)
                    {
                        hit = o > min && o < max;
                        continue;
                    }
                    float t1 = (min - o) / dir, t2 = (max - o) / dir;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit && near > 0 && near < hitInfo.distance)
                    hitInfo = new RaycastHit { point = origin + d * near, distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
