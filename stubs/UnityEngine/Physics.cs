// Stands in for the Unity engine's physics, without a physics engine: rigidbodies fall under gravity onto the floor
// (y = EngineHost.FloorHeight), and ray and sphere casts test the enabled colliders' world bounds. Also the geometry values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 _direction;
        public Vector3 origin;
        public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + _direction * distance; }
        public override string ToString() { return "Origin: " + origin + ", Dir: " + _direction; }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }
        public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a) { }

        public float GetDistanceToPoint(Vector3 inPt) { return Vector3.Dot(normal, inPt) + distance; }
        public bool GetSide(Vector3 inPt) { return GetDistanceToPoint(inPt) > 0f; }
        public bool SameSide(Vector3 a, Vector3 b) { return GetSide(a) == GetSide(b); }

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

        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }
        public void Expand(float amount) { extents += new Vector3(amount, amount, amount) * 0.5f; }
        public void Expand(Vector3 amount) { extents += amount * 0.5f; }
        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
        public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public bool Intersects(Bounds other)
        {
            return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;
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
        public bool IntersectRay(Ray ray) { float d; Vector3 n; return Cast(ray, out d, out n); }
        public bool IntersectRay(Ray ray, out float distance) { Vector3 n; return Cast(ray, out distance, out n); }

        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the layers the scripts name.
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "3D Dynamic", "LanderexInput", "Gestures", "Player" };

        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < Names.Length ? Names[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        public PhysicMaterial material
        {
            get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); }
            set { sharedMaterial = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }

        // A unit box at the object, scaled with it.
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float enter;
            Vector3 normal;
            if (!bounds.Cast(ray, out enter, out normal) || enter > distance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(enter), normal = normal, distance = enter, collider = this };
            return true;
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            return Vector3.Min(Vector3.Max(position, b.min), b.max);
        }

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

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public override Bounds bounds { get { return WorldBox(center, new Vector3(radius * 2f, height, radius * 2f)); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        [NonSerialized] internal bool _onFloor;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void WakeUp() { _onFloor = false; }
        public void Sleep() { velocity = Vector3.zero; }
        public bool IsSleeping() { return _onFloor && velocity.sqrMagnitude < 1e-4f; }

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

        // One fixed step: gravity, drag, then the floor, which bounces the body back by its material's bounciness.
        internal void Step(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            if (drag > 0f) velocity *= Mathf.Max(0f, 1f - drag * dt);
            Vector3 p = transform.position + velocity * dt;
            float floor = EngineHost.FloorHeight + HalfHeight;
            if (p.y <= floor && velocity.y <= 0f)
            {
                p.y = floor;
                Collider c = GetComponent<Collider>();
                float bounce = c != null ? c.material.bounciness : 0f;
                float friction = c != null ? c.material.dynamicFriction : 0.6f;
                var impact = new Collision { relativeVelocity = new Vector3(0f, -velocity.y, 0f) };
                bool landing = -velocity.y > 0.5f;
                velocity.y = -velocity.y * bounce;
                if (velocity.y < 0.5f) velocity.y = 0f;
                float keep = Mathf.Max(0f, 1f - friction * dt);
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
        public const int IgnoreRaycastLayer = 4;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // The fixed step of the frame loop: every active, non-kinematic rigidbody.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody)))
                if (!body.isKinematic) body.Step(dt);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }
        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, distance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Cast(ray, 0f, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(ray, 0f, distance, layerMask); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), 0f, distance, layerMask);
        }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), radius, distance, layerMask);
        }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, radius, distance, layerMask);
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
        public float friction = 0.5f;
        public float density = 1f;
        public float pressure;
        public float collisionResponse;
        public float attachmentResponse = 0.2f;
        public float tearFactor;
        public Vector3 externalAcceleration;
        public Vector3 randomAcceleration;
        public void AttachToCollider(Collider collider, bool tearable = false, bool twoWayInteraction = false) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, float radius, ForceMode mode = ForceMode.Force) { }
    }

    public class ClothRenderer : Renderer
    {
        public bool pauseWhenNotVisible;
    }
}
