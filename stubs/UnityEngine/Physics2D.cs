// Stand-in for the Unity engine (UnityEngine): 2D physics (circle colliders, overlap and ray queries, Rigidbody2D motion).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal override void OnAdded() => Physics2D.colliders.Add(this);

        // The world circle this collider covers, if it is one.
        internal virtual bool GetCircle(out Vector2 center, out float radius)
        {
            // The base collider covers no circle, and only CircleCollider2D overrides this, so the
            // queries here never find a collider of any other shape, unlike Unity.
            center = Vector2.zero;
            radius = 0f;
            return false;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public Vector2 offset { get; set; }

        // The radius grows with the larger of the object's x and y scale.
        internal override bool GetCircle(out Vector2 center, out float worldRadius)
        {
            Transform t = transform;
            center = offset == Vector2.zero ? t.position : t.TransformPoint(offset);
            Vector3 scale = t.lossyScale;
            worldRadius = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return true;
        }

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            radius = ((CircleCollider2D)source).radius;
            offset = ((CircleCollider2D)source).offset;
        }
    }

    // Moves its object after each FixedUpdate step: a pending MovePosition/MoveRotation, else by velocity.
    // No gravity, no collisions.
    public class Rigidbody2D : Component
    {
        Vector2? targetPosition;
        float? targetRotation;

        public Vector2 velocity { get; set; }

        // The z angle in degrees.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void MovePosition(Vector2 position) => targetPosition = position;
        public void MoveRotation(float angle) => targetRotation = angle;

        internal override void OnAdded() => Physics2D.bodies.Add(this);

        internal override void CopyFrom(Component source) => velocity = ((Rigidbody2D)source).velocity;

        internal void Step(float dt)
        {
            Vector3 p = transform.position;
            if (targetPosition.HasValue || velocity != Vector2.zero)
            {
                Vector2 to = targetPosition ?? (Vector2)p + velocity * dt;
                transform.position = new Vector3(to.x, to.y, p.z);
            }
            if (targetRotation.HasValue)
            {
                rotation = targetRotation.Value;
            }
            targetPosition = null;
            targetRotation = null;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // Queries see enabled colliders on active scene objects whose layer is in the mask.
    public static class Physics2D
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
        }

        internal static void Step(float dt)
        {
            bodies.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            foreach (Rigidbody2D body in bodies.ToArray())
            {
                if (!body.destroyed && !body.gameObject.isAsset && body.gameObject.activeInHierarchy)
                {
                    body.Step(dt);
                }
            }
        }

        static bool Usable(Collider2D c, int layerMask)
        {
            GameObject go = c.gameObject;
            return (layerMask & (1 << go.layer)) != 0 && !c.destroyed && c.enabled && !go.isAsset && go.activeInHierarchy;
        }

        /// <summary>
        /// The default mask of -1 takes in every layer, Ignore Raycast too; Unity's default for
        /// this query leaves that layer out.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in colliders)
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.GetCircle(out Vector2 center, out float r)
                    && (center - point).sqrMagnitude <= (radius + r) * (radius + r) && Usable(c, layerMask))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        // The circles the segment crosses, nearest first (creation order among equals); a ray starting
        // inside a circle hits it at distance 0. A zero direction tests the origin point alone.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in colliders)
            {
                if (!Usable(c, layerMask) || !c.GetCircle(out Vector2 center, out float r))
                {
                    continue;
                }
                Vector2 toCenter = center - origin;
                float t = 0f;
                if (toCenter.sqrMagnitude > r * r)
                {
                    float along = Vector2.Dot(toCenter, d);
                    float perp2 = toCenter.sqrMagnitude - along * along;
                    t = along - (float)Math.Sqrt(Math.Max(0f, r * r - perp2));
                    if (d == Vector2.zero || along < 0f || perp2 > r * r || t > distance)
                    {
                        continue;
                    }
                }
                hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance) != 0 ? a.distance.CompareTo(b.distance) : colliders.IndexOf(a.collider).CompareTo(colliders.IndexOf(b.collider)));
            return hits.ToArray();
        }
    }
}
