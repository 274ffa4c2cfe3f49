// Stand-in for the UnityEngine engine API: cameras with their projection, colliders with axis-aligned bounds,
// and raycasts against those bounds with layer masks. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;

		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		/// <summary>
		/// Both sizes always come from the screen here, even with targetTexture set; Unity uses the
		/// render texture's size then. So aspect and the projections follow the screen.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		public void CopyFrom(Camera other)
		{
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane; depth = other.depth; cullingMask = other.cullingMask;
			backgroundColor = other.backgroundColor; clearFlags = other.clearFlags;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}
		/// <summary>
		/// Renders nothing in this stub; Unity renders the camera's view once with the replacement
		/// shader.
		/// </summary>
		public void RenderWithShader(Shader shader, string replacementTag) { }

		float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z);
			if (h == 0f) h = 1e-6f;
			return new Vector3(0.5f + local.x / (h * aspect) * 0.5f, 0.5f + local.y / h * 0.5f, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			float h = HalfHeight(position.z);
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			if (orthographic)
				return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(transform.position, (far - transform.position).normalized);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Abs(transform.lossyScale);
				// Rotation is ignored: the box keeps its scaled size on the world axes, while
				// Unity's bounds enclose the rotated box. A unit box turned 45 degrees about y has
				// an x extent of 0.5 here against about 0.71 in Unity. Raycasts test only these
				// boxes, not the collider's real shape.
				return new Bounds(transform.TransformPoint(center), new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Abs(transform.lossyScale);
				float d = 2f * radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
				return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
			}
		}
	}

	public class MeshCollider : Collider
	{
		public override Bounds bounds { get { Renderer r = renderer; return (object)r != null ? r.bounds : base.bounds; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return (object)collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				float d;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (!c.bounds.IntersectRay(ray, out d) || d < 0f || d > distance) continue;
				RaycastHit hit = new RaycastHit();
				hit.collider = c;
				hit.distance = d;
				hit.point = ray.origin + ray.direction * d;
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
