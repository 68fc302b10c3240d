// Stand-in for Unity's physics queries (UnityEngine.Physics, Ray, RaycastHit, Plane, Bounds, LayerMask and
// the colliders): no simulation, only ray tests against the world bounds of the enabled colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }

        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public float distance { get { return m_Distance; } }
    }

    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        /// <summary>The plane through inPoint, facing inNormal.</summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        /// <summary>Distance along the ray to the plane; false when the ray points away from it or runs parallel.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Math.Abs(vdot) < 1E-06f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    /// <summary>An axis-aligned box.</summary>
    [Serializable]
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } }
        public Vector3 extents { get { return m_Extents; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
            hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
            m_Extents = (hi - lo) * 0.5f;
            m_Center = lo + m_Extents;
        }

        /// <summary>Slab test; distance is where the ray enters the box (0 when it starts inside).</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            float[] los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z }, os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1E-8f)
                {
                    if (os[i] < los[i] || os[i] > his[i]) return false;
                    continue;
                }
                float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMax < 0f || tMin > tMax) return false;
            distance = Math.Max(tMin, 0f);
            return true;
        }
    }

    public struct LayerMask
    {
        /// <summary>The fixed layer table of this stand-in: index = layer number.</summary>
        private static readonly string[] layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Interactables"
        };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layerNames, layerName);
        }
    }

    public static class Physics
    {
        /// <summary>Every enabled collider of an active GameObject in layerMask that the ray meets within maxDistance, in no order.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider collider in go.GetComponents<Collider>())
                {
                    float distance;
                    if (collider.enabled && collider.bounds.IntersectRay(ray, out distance) && distance <= maxDistance)
                    {
                        hits.Add(new RaycastHit { m_Collider = collider, m_Distance = distance });
                    }
                }
            }
            return hits.ToArray();
        }

        /// <summary>The closest hit of the ray, if any.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in RaycastAll(new Ray(origin, direction), maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }

    /// <summary>A collider: its world bounds are what the ray tests meet.</summary>
    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>The box of the collider in its own space, before the transform.</summary>
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }

        /// <summary>The world-space box around the collider: its local box through the transform (position, rotation, scale).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 e = local.extents;
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    /// <summary>A collider of a mesh; its box here is the unit box.</summary>
    public class MeshCollider : Collider
    {
    }
}
