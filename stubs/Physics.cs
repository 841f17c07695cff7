// Stand-in for the Unity engine's physics: box colliders, raycasts and a plain step (bodies drive
// on their wheel colliders and fall where no solid box lies below them, overlaps send trigger and
// collision messages). Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        /// <summary>
        /// The base class gives a zero-size box at the object's position, while Unity's
        /// Collider.bounds is the world box around the collider's real shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The world box around a local box, from the position, rotation and scale of each parent.
        /// </summary>
        internal static Bounds WorldBox(Transform transform, Vector3 center, Vector3 size)
        {
            Vector3 low = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 high = -low;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 local = center + new Vector3(
                    (corner & 1) == 0 ? -size.x / 2 : size.x / 2,
                    (corner & 2) == 0 ? -size.y / 2 : size.y / 2,
                    (corner & 4) == 0 ? -size.z / 2 : size.z / 2);
                Vector3 p = transform.TransformPoint(local);
                low = new Vector3(Math.Min(low.x, p.x), Math.Min(low.y, p.y), Math.Min(low.z, p.z));
                high = new Vector3(Math.Max(high.x, p.x), Math.Max(high.y, p.y), Math.Max(high.z, p.z));
            }
            return new Bounds((low + high) / 2f, high - low);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => WorldBox(transform, center, size);
    }

    public class Collision
    {
        public GameObject gameObject { get; }

        internal Collision(GameObject other)
        {
            gameObject = other;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform => collider.transform;
    }

    /// <summary>
    /// Drives on the wheel colliders below it: motor torque pushes along the forward axis in the
    /// ground plane, brake torque slows, the front wheels' steer angle turns it; off the ground it
    /// falls.
    /// </summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 centerOfMass;
        public Vector3 velocity;
        const float Gravity = 9.81f;

        /// <summary>
        /// Unity's wheel colliders move the body through suspension and tire friction. This step
        /// instead changes speed by the summed torque over wheel radius divided by mass, and turns
        /// the body by the front wheels' averaged steer angle. It also drops all sideways velocity
        /// every step.
        /// </summary>
        internal void Drive(float deltaTime)
        {
            List<WheelCollider> wheels = new List<WheelCollider>();
            CollectWheels(transform, wheels);
            Vector3 forward = Flat(transform.forward);
            float speed = Vector3.Dot(velocity, forward);
            float motor = 0, brake = 0, steer = 0, frontZ = 0, rearZ = 0;
            int front = 0;
            foreach (WheelCollider wheel in wheels)
            {
                motor += wheel.motorTorque / wheel.radius;
                brake += wheel.brakeTorque / wheel.radius;
                // World units along the body, so a scaled body keeps its wheel base.
                float z = Vector3.Dot(wheel.transform.position - transform.position, transform.forward);
                if (z > 0)
                {
                    steer += wheel.steerAngle;
                    frontZ += z;
                    front++;
                }
                else
                {
                    rearZ += z;
                }
            }
            speed += motor / mass * deltaTime;
            float slowing = brake / mass * deltaTime;
            speed = Math.Abs(speed) <= slowing ? 0 : speed - Math.Sign(speed) * slowing;
            int rear = wheels.Count - front;
            if (front > 0 && rear > 0)
            {
                float wheelBase = frontZ / front - rearZ / rear;
                double turn = speed * Math.Tan(steer / front * Math.PI / 180.0) / wheelBase * deltaTime * 180.0 / Math.PI;
                transform.rotation = Quaternion.AngleAxis((float)turn, Vector3.up) * transform.rotation;
            }
            // With no solid box straight below, the body falls; over a tile it keeps its height.
            float fall = Grounded() ? 0 : velocity.y - Gravity * deltaTime;
            velocity = Flat(transform.forward) * speed + new Vector3(0, fall, 0);
            transform.position += velocity * deltaTime;
            foreach (WheelCollider wheel in wheels)
            {
                wheel.rpm = speed / (2 * Mathf.PI * wheel.radius) * 60f;
                wheel.spin = (wheel.spin + wheel.rpm * 6f * deltaTime) % 360f;
            }
        }

        /// <summary>
        /// A ray straight down from the body meets a non-trigger box that is not its own.
        /// </summary>
        bool Grounded()
        {
            foreach (Collider collider in Engine.LiveComponents<Collider>())
            {
                if (!collider.isTrigger && collider.attachedRigidbody != this && Physics.Enter(collider.bounds, transform.position, new Vector3(0, -1, 0), out _))
                {
                    return true;
                }
            }
            return false;
        }

        static Vector3 Flat(Vector3 direction) => new Vector3(direction.x, 0, direction.z).normalized;

        static void CollectWheels(Transform transform, List<WheelCollider> wheels)
        {
            foreach (Transform child in transform)
            {
                WheelCollider wheel = child.GetComponent<WheelCollider>();
                if (wheel != null && child.gameObject.activeInHierarchy)
                {
                    wheels.Add(wheel);
                }
                CollectWheels(child, wheels);
            }
        }
    }

    public class WheelCollider : Component
    {
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public float radius = 0.5f;
        internal float spin;

        public float rpm { get; internal set; }

        /// <summary>
        /// The wheel's place, and the body's rotation turned by the steer angle and the spin.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            Transform body = transform.parent ?? transform;
            quat = body.rotation * Quaternion.Euler(spin, steerAngle, 0);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Unity's default: every layer but Ignore Raycast (2).
        /// </summary>
        const int DefaultRaycastLayers = ~(1 << 2);
        internal const float FixedDeltaTime = 0.02f;
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>
        /// The nearest collider on the mask's layers, skipping one whose box holds the origin.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float nearest = maxDistance;
            bool found = false;
            foreach (Collider collider in Engine.LiveComponents<Collider>())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                // Every collider is tested as its axis-aligned world box. A rotated box is
                // therefore hit over a larger region than Unity's exact shape test would give.
                Bounds box = collider.bounds;
                if (box.Contains(origin) || !Enter(box, origin, dir, out float distance) || distance > nearest)
                {
                    continue;
                }
                nearest = distance;
                found = true;
                hitInfo = new RaycastHit { collider = collider, point = origin + dir * distance };
            }
            return found;
        }

        /// <summary>
        /// Slab test: the distance along the ray at which it enters the box.
        /// </summary>
        internal static bool Enter(Bounds box, Vector3 origin, Vector3 dir, out float distance)
        {
            double near = 0, far = double.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] low = { box.min.x, box.min.y, box.min.z }, high = { box.max.x, box.max.y, box.max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-9)
                {
                    if (o[axis] < low[axis] || o[axis] > high[axis])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                double t1 = (low[axis] - o[axis]) / d[axis], t2 = (high[axis] - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = (float)near;
            return near <= far;
        }

        /// <summary>
        /// One physics step: bodies move, then overlaps where a side has a body send OnTrigger*
        /// (one side a trigger) to both objects, or OnCollision* to the bodies' objects.
        /// </summary>
        internal static void Simulate()
        {
            foreach (Rigidbody body in Engine.LiveComponents<Rigidbody>())
            {
                body.Drive(FixedDeltaTime);
            }
            List<Collider> colliders = new List<Collider>(Engine.LiveComponents<Collider>());
            Bounds[] boxes = new Bounds[colliders.Count];
            Rigidbody[] bodies = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                boxes[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            // No contact is resolved here, so overlapping bodies move through each other and only
            // receive messages, whereas Unity pushes them apart.
            for (int i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] == null)
                {
                    continue;
                }
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (bodies[j] == bodies[i] || (bodies[j] != null && j < i) || !boxes[i].Intersects(boxes[j]))
                    {
                        continue;
                    }
                    now.Add((colliders[i], colliders[j]));
                }
            }
            foreach ((Collider, Collider) pair in now)
            {
                Contact(pair.Item1, pair.Item2, touching.Contains(pair) ? "Stay" : "Enter");
            }
            foreach ((Collider, Collider) pair in touching)
            {
                if (!now.Contains(pair) && !pair.Item1.gameObject.destroyed && !pair.Item2.gameObject.destroyed)
                {
                    Contact(pair.Item1, pair.Item2, "Exit");
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.SendToObject(a.gameObject, "OnTrigger" + phase, b);
                Engine.SendToObject(b.gameObject, "OnTrigger" + phase, a);
                return;
            }
            Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
            if (bodyA != null)
            {
                // Only an object that carries a body gets OnCollision messages here, while Unity
                // also sends them to the static collider's object.
                Engine.SendToObject(bodyA.gameObject, "OnCollision" + phase, new Collision(b.gameObject));
            }
            if (bodyB != null)
            {
                Engine.SendToObject(bodyB.gameObject, "OnCollision" + phase, new Collision(a.gameObject));
            }
        }
    }
}
