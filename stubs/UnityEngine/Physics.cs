// Stand-in for Unity's physics (UnityEngine): colliders as world boxes, casts, triggers, character controller, rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedAbove = 2 }
    public enum ForceMode { Impulse }
    public enum RigidbodyConstraints { FreezeAll = 126 }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        internal virtual Bounds Local() { return new Bounds(); }
        // The local box taken through position, rotation and scale, as an axis-aligned world box.
        public Bounds bounds
        {
            get
            {
                Bounds l = Local(); Matrix4x4 m = transform.localToWorldMatrix; Vector3 e = Vector3.zero;
                for (int r = 0; r < 3; r++) e[r] = Mathf.Abs(m[r, 0]) * l.extents.x + Mathf.Abs(m[r, 1]) * l.extents.y + Mathf.Abs(m[r, 2]) * l.extents.z;
                return new Bounds(m.MultiplyPoint3x4(l.center), e * 2f);
            }
        }
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
    }
    public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; internal override Bounds Local() { return new Bounds(center, size); } }
    /// <summary>
    /// Unity's SphereCollider is a true sphere whose radius scales by the largest scale axis; this
    /// stub makes it a cube of side 2 × radius that Collider.bounds turns through the full
    /// transform, so casts and overlaps also hit its corners and a non-uniform scale stretches it.
    /// </summary>
    public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; internal override Bounds Local() { return new Bounds(center, Vector3.one * radius * 2f); } }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds Local()
        {
            var f = GetComponent<MeshFilter>();
            var mesh = sharedMesh ?? (f == null ? null : f.sharedMesh);
            return mesh == null ? new Bounds() : mesh.bounds;
        }
    }

    public class ControllerColliderHit { public Collider collider; }

    public class CharacterController : Collider
    {
        public Vector3 center; public float height = 2f, radius = 0.5f;
        public CollisionFlags collisionFlags; public bool isGrounded;
        /// <summary>
        /// Unity's CharacterController is a capsule that stays upright whatever the object's
        /// rotation; this stub uses a box that Collider.bounds turns with the transform.
        /// </summary>
        internal override Bounds Local() { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }
        public CollisionFlags Move(Vector3 motion)
        {
            var hits = new List<ControllerColliderHit>();
            // Unlike Unity's Move, which sweeps a capsule and uses step offset, slope limit and
            // skin width, this moves the box along y, then x, then z through Slide. A blocked axis
            // stops flush against the box it hit, and nothing climbs steps or slides along slopes.
            collisionFlags = Physics.Slide(this, motion, hits, out motion);
            isGrounded = (collisionFlags & CollisionFlags.Below) != 0;
            foreach (var h in hits) SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity; public bool isKinematic, useGravity = true; public float mass = 1f;
        public RigidbodyConstraints constraints;
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force / mass; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal; public float distance; public Collider collider;
        public Transform transform { get { return collider == null ? null : (collider.attachedRigidbody ?? (Component)collider).transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return SphereCast(origin, 0f, direction, out hit, distance, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) { return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask); }

        // A sphere cast is a ray against each box grown by the radius; a cast starting inside a box does not hit it.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds; b.extents += Vector3.one * radius;
                float near = float.MinValue, far = float.MaxValue; int axis = -1;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (d[i] == 0f) { if (origin[i] <= b.min[i] || origin[i] >= b.max[i]) near = float.MaxValue; continue; }
                    float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > near) { near = t1; axis = i; }
                    far = Mathf.Min(far, t2);
                }
                if (axis < 0 || near > far || near < 0f || near > distance || near >= hit.distance) continue;
                Vector3 n = Vector3.zero; n[axis] = -Mathf.Sign(d[axis]);
                hit = new RaycastHit { point = origin + d * near - n * radius, normal = n, distance = near, collider = c };
            }
            if (hit.collider == null) hit = new RaycastHit();
            return hit.collider != null;
        }

        internal static List<Collider> Colliders()
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed).ToList();
        }

        // Boxes that only touch (to a small tolerance) do not overlap.
        static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++) if (a.min[i] >= b.max[i] - 1e-4f || a.max[i] <= b.min[i] + 1e-4f) return false;
            return true;
        }

        // Moves a body along y, then x, then z, stopping at non-trigger colliders (not its own or its children's).
        // Returns the flags; `blocked` has 1 on each axis that was stopped.
        internal static CollisionFlags Slide(Collider self, Vector3 motion, List<ControllerColliderHit> hits, out Vector3 blocked)
        {
            var flags = CollisionFlags.None; blocked = Vector3.zero;
            Transform t = self.transform, owner = self is CharacterController ? t : (self.attachedRigidbody ?? (Component)self).transform;
            var others = Colliders().Where(c => !c.isTrigger && !c.transform.IsChildOf(owner) && !GetIgnoreLayerCollision(c.gameObject.layer, self.gameObject.layer)).ToList();
            foreach (int i in new[] { 1, 0, 2 })
            {
                float d = motion[i];
                if (d == 0f) continue;
                var before = self.bounds;
                var step = Vector3.zero; step[i] = d;
                t.position += step;
                var b = self.bounds;
                float push = 0f; Collider hitCol = null;
                foreach (var o in others)
                {
                    Bounds ob = o.bounds;
                    if (Overlap(before, ob) || !Overlap(b, ob)) continue;
                    float p = d > 0f ? ob.min[i] - b.max[i] : ob.max[i] - b.min[i];
                    if (Mathf.Abs(p) > Mathf.Abs(push)) { push = p; hitCol = o; }
                    if (hits != null && !hits.Any(h => h.collider == o)) hits.Add(new ControllerColliderHit { collider = o });
                }
                if (hitCol == null) continue;
                step = Vector3.zero; step[i] = push;
                t.position += step;
                blocked[i] = 1f;
                flags |= i != 1 ? CollisionFlags.Sides : d < 0f ? CollisionFlags.Below : CollisionFlags.Above;
            }
            return flags;
        }

        static HashSet<int> ignored;
        // ProjectSettings/Physics.txt: one "layer layer" line for each pair that does not collide.
        public static bool GetIgnoreLayerCollision(int a, int b)
        {
            if (ignored == null)
                ignored = new HashSet<int>(System.IO.File.ReadAllLines(System.IO.Path.Combine(System.AppContext.BaseDirectory, "ProjectSettings", "Physics.txt"))
                    .Where(l => !l.StartsWith("#")).Select(l => l.Split(' ').Select(int.Parse).ToArray()).SelectMany(p => new[] { p[0] * 32 + p[1], p[1] * 32 + p[0] }));
            return ignored.Contains(a * 32 + b);
        }

        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() { Engine.physicsStep += Step; }
#pragma warning restore CA2255

        // One physics step: rigidbodies move, then trigger messages go to each side of each trigger pair.
        public static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var r in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                if (r.isKinematic || r.destroyed) continue;
                if (r.useGravity) r.velocity += gravity * dt;
                for (int i = 0; i < 3; i++) if (((int)r.constraints & (2 << i)) != 0) r.velocity[i] = 0f;
                var self = r.GetComponents(typeof(Collider)).Cast<Collider>().FirstOrDefault(c => c.enabled && !c.isTrigger);
                if (self == null) { r.transform.position += r.velocity * dt; continue; }
                Vector3 blocked;
                Slide(self, r.velocity * dt, null, out blocked);
                for (int i = 0; i < 3; i++) if (blocked[i] != 0f) r.velocity[i] = 0f;
            }
            var all = Colliders();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (var a in all)
                foreach (var b in all)
                {
                    if (a == b || a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController) || ra != null && ra == rb) continue;
                    if (Overlap(a.bounds, b.bounds)) now.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            foreach (var p in now) Send(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in touching) if (!now.Contains(p)) Send(p, "OnTriggerExit");
            touching = now;
        }

        static void Send(KeyValuePair<Collider, Collider> p, string message)
        {
            p.Key.gameObject.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
            var r = p.Key.attachedRigidbody;
            if (r != null && r.gameObject != p.Key.gameObject) r.gameObject.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
