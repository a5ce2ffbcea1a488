/*
 * Stand-in for Unity's physics and navigation (Unity itself is not rebuilt). Colliders are boxes and
 * Y-axis capsules on active objects; raycasts find the nearest hit, skip a collider that holds the
 * ray's origin and, without a mask, skip layer 2; the Host sends contact messages when two colliders
 * start to overlap. Rigidbody has no dynamics, and a NavMesh path is the straight segment.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;

        internal abstract Vector3 HalfExtents { get; }
        internal virtual float Radius { get { return 0f; } }
        internal Vector3 WorldCenter { get { return transform.position + transform.rotation * center; } }

        // Signed distance from a point to the collider: a box core grown by Radius.
        internal float Distance(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (point - WorldCenter);
            Vector3 half = HalfExtents;
            Vector3 q = new Vector3(Mathf.Abs(p.x) - half.x, Mathf.Abs(p.y) - half.y, Mathf.Abs(p.z) - half.z);
            Vector3 outside = new Vector3(System.MathF.Max(q.x, 0f), System.MathF.Max(q.y, 0f), System.MathF.Max(q.z, 0f));
            return outside.magnitude + Mathf.Min(System.MathF.Max(q.x, System.MathF.Max(q.y, q.z)), 0f) - Radius;
        }

        internal bool Raycast(Ray ray, float maxDistance, out float distance)
        {
            distance = 0f;
            if (Distance(ray.origin) <= 0f)
            {
                return false;
            }
            for (int i = 0; i < 200 && distance <= maxDistance; i++)
            {
                float step = Distance(ray.origin + ray.direction * distance);
                if (step < 1e-5f)
                {
                    return true;
                }
                distance += step;
            }
            return false;
        }

        internal Vector3 Normal(Vector3 point)
        {
            const float e = 1e-3f;
            return new Vector3(
                Distance(point + new Vector3(e, 0f, 0f)) - Distance(point - new Vector3(e, 0f, 0f)),
                Distance(point + new Vector3(0f, e, 0f)) - Distance(point - new Vector3(0f, e, 0f)),
                Distance(point + new Vector3(0f, 0f, e)) - Distance(point - new Vector3(0f, 0f, e))).normalized;
        }

        // Separating axis test of the two grown boxes.
        internal bool Overlaps(Collider other)
        {
            Vector3 between = other.WorldCenter - WorldCenter;
            List<Vector3> axes = new List<Vector3> { between };
            Vector3[] mine = Axes(), theirs = other.Axes();
            axes.AddRange(mine);
            axes.AddRange(theirs);
            foreach (Vector3 a in mine)
            {
                foreach (Vector3 b in theirs)
                {
                    axes.Add(Vector3.Cross(a, b));
                }
            }
            foreach (Vector3 axis in axes)
            {
                Vector3 l = axis.normalized;
                if (l != Vector3.zero && Mathf.Abs(Vector3.Dot(between, l)) >= Extent(l) + other.Extent(l))
                {
                    return false;
                }
            }
            return true;
        }

        private Vector3[] Axes()
        {
            return new Vector3[] { transform.right, transform.up, transform.forward };
        }

        private float Extent(Vector3 axis)
        {
            Vector3 half = HalfExtents;
            return half.x * Mathf.Abs(Vector3.Dot(transform.right, axis)) + half.y * Mathf.Abs(Vector3.Dot(transform.up, axis))
                + half.z * Mathf.Abs(Vector3.Dot(transform.forward, axis)) + Radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override Vector3 HalfExtents { get { return size * 0.5f; } }
    }

    public class CapsuleCollider : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;

        internal override Vector3 HalfExtents { get { return new Vector3(0f, System.MathF.Max(height * 0.5f - radius, 0f), 0f); } }
        internal override float Radius { get { return radius; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool freezeRotation;
        public bool useGravity = true;

        public Vector3 position { get { return transform.position; } }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once here, whereas Unity applies MovePosition during the next
            // physics step.
            transform.position = position;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
    }

    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (Collider collider in Host.Components<Collider>())
            {
                float distance;
                if ((layerMask & 1 << collider.gameObject.layer) != 0 && collider.Raycast(ray, nearest, out distance) && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo.collider = collider;
                    hitInfo.point = ray.origin + ray.direction * distance;
                    hitInfo.normal = collider.Normal(hitInfo.point);
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public bool updatePosition = true;
        public bool updateRotation = true;
        public Vector3 nextPosition;
        public Vector3 velocity;

        /// <summary>
        /// This is true whenever the agent is enabled. Unity reports whether the agent is actually
        /// placed on the navigation mesh.
        /// </summary>
        public bool isOnNavMesh { get { return enabled; } }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // areaMask is ignored, and the call always succeeds with a complete two-corner path.
            // Unity searches the baked mesh and can return false or a partial or invalid status.
            path.corners = new Vector3[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }
}
