// Stands in for the Unity engine's physics, without a physics engine: rigidbodies fall under gravity onto the floor
// (y = 0), and ray and sphere casts test the enabled colliders' world bounds. Also the geometry values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 _direction;
        public Vector3 origin;
        public Vector3 direction { get { return _direction; } }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + _direction * distance; }
        public override string ToString() { return "Origin: " + origin + ", Dir: " + _direction; }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a) { }

        public float GetDistanceToPoint(Vector3 inPt) { return Vector3.Dot(normal, inPt) + distance; }
        public bool GetSide(Vector3 inPt) { return GetDistanceToPoint(inPt) > 0f; }

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float from = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(along, 0f)) { enter = 0f; return false; }
            enter = from / along;
            return enter > 0f;
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }
        public void Expand(float amount) { extents += new Vector3(amount, amount, amount) * 0.5f; }
        internal void Encapsulate(Vector3 point)
        {
            Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
            extents = (hi - lo) * 0.5f;
            center = lo + extents;
        }

        // Slab test of a ray against the box: the distance and the normal of the face it enters by.
        internal bool Cast(Ray ray, out float enter, out Vector3 normal)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            normal = -ray.direction;
            Vector3 lo = min, hi = max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo[axis] || o > hi[axis]) { enter = 0f; return false; }
                    continue;
                }
                float t1 = (lo[axis] - o) / d, t2 = (hi[axis] - o) / d;
                float sign = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; sign = 1f; }
                if (t1 > tMin) { tMin = t1; normal = Vector3.zero; normal[axis] = sign; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) { enter = 0f; return false; }
            }
            enter = tMin;
            return true;
        }

        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider { get; internal set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the layers the scripts name.
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "3D Dynamic", "LanderexInput", "Gestures", "Player" };

        public int value;
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName); }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        private PhysicMaterial _material;

        public PhysicMaterial material { get { return _material ?? (_material = new PhysicMaterial()); } set { _material = value; } }

        // A unit box at the object, scaled with it.
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        // The world box around a local box of this object (center and size in its own space).
        internal Bounds WorldBox(Vector3 localCenter, Vector3 localSize)
        {
            var b = new Bounds(transform.TransformPoint(localCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(transform.TransformPoint(localCenter + Vector3.Scale(corner, localSize)));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return WorldBox(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        [NonSerialized] internal bool _onFloor;

        // A unit mass: a force acts over one fixed step.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
        }
        public void WakeUp() { _onFloor = false; }

        float HalfHeight
        {
            get
            {
                Collider c = GetComponent<Collider>();
                if (c != null) return c.bounds.extents.y;
                Renderer r = GetComponent<Renderer>();
                return r != null ? r.bounds.extents.y : 0f;
            }
        }

        // One fixed step: gravity, then the floor, which bounces the body back by its material's bounciness.
        internal void Step(float dt)
        {
            velocity += Physics.gravity * dt;
            Vector3 p = transform.position + velocity * dt;
            float floor = HalfHeight;
            if (p.y <= floor && velocity.y <= 0f)
            {
                p.y = floor;
                Collider c = GetComponent<Collider>();
                float bounce = c != null ? c.material.bounciness : 0f;
                var impact = new Collision { relativeVelocity = new Vector3(0f, -velocity.y, 0f) };
                bool landing = -velocity.y > 0.5f;
                velocity.y = -velocity.y * bounce;
                if (velocity.y < 0.5f) velocity.y = 0f;
                float keep = Mathf.Max(0f, 1f - 0.6f * dt);   // Unity's default dynamic friction
                velocity.x *= keep;
                velocity.z *= keep;
                transform.position = p;
                if (landing || !_onFloor) gameObject.SendMessage("OnCollisionEnter", impact, SendMessageOptions.DontRequireReceiver);
                _onFloor = true;
                return;
            }
            _onFloor = false;
            transform.position = p;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // The fixed step of the frame loop: every active, non-kinematic rigidbody.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody)))
                if (!body.isKinematic) body.Step(dt);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Cast(new Ray(origin, direction), 0f, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(ray, 0f, distance, layerMask); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), radius, distance, layerMask);
        }

        // The enabled colliders on the mask whose bounds, grown by the radius, the ray meets within the distance, nearest first.
        static RaycastHit[] Cast(Ray ray, float radius, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                b.Expand(radius * 2f);
                if (b.Contains(ray.origin)) continue;   // as Unity: a cast doesn't see the colliders it starts in
                float enter;
                Vector3 normal;
                if (!b.Cast(ray, out enter, out normal) || enter > distance) continue;
                hits.Add(new RaycastHit { point = ray.GetPoint(enter) - normal * radius, normal = normal, distance = enter, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    // Unity 4's cloth: no simulation here; it keeps its settings.
    public class InteractiveCloth : Component
    {
        public bool enabled = true;
        public Mesh mesh;
        public float thickness = 0.2f;
        public void AttachToCollider(Collider collider, bool tearable = false, bool twoWayInteraction = false) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, float radius, ForceMode mode = ForceMode.Force) { }
    }

    public class ClothRenderer : Renderer { }
}
