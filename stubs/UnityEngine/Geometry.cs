// Stand-in for the UnityEngine engine API: Rect, Ray and Bounds (real geometry; Bounds.IntersectRay serves
// the stand-in's raycasts).
using System;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		private Vector3 m_origin;
		private Vector3 m_direction;

		public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

		public Vector3 origin { get { return m_origin; } }
		public Vector3 direction { get { return m_direction; } }
	}

	public struct Bounds
	{
		private Vector3 m_center;
		private Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		public Vector3 center { get { return m_center; } }
		public Vector3 extents { get { return m_extents; } }
		public Vector3 min { get { return m_center - m_extents; } }
		public Vector3 max { get { return m_center + m_extents; } }

		public bool Intersects(Bounds other)
		{
			Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		/// <summary>
		/// Slab test. distance is the distance along the ray to the entry point, negative when the ray
		/// starts inside the box.
		/// </summary>
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			if (!Slab(o.x, d.x, lo.x, hi.x, ref tmin, ref tmax) || !Slab(o.y, d.y, lo.y, hi.y, ref tmin, ref tmax)
				|| !Slab(o.z, d.z, lo.z, hi.z, ref tmin, ref tmax) || tmax < 0f) {
				distance = 0f;
				return false;
			}
			distance = tmin;
			return true;
		}

		private static bool Slab(float o, float d, float lo, float hi, ref float tmin, ref float tmax)
		{
			if (Math.Abs(d) < 1E-12f)
				return o >= lo && o <= hi;
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			if (t1 > t2) {
				float t = t1;
				t1 = t2;
				t2 = t;
			}
			tmin = Math.Max(tmin, t1);
			tmax = Math.Min(tmax, t2);
			return tmin <= tmax;
		}
	}
}
