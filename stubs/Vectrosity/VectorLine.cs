// Stand-in for the Vectrosity line-drawing library (VectorLine and its enums). A renderer, so a plain
// stand-in: a line keeps its points, material, widths, flags and a GameObject (vectorObject, named after
// the line, with a MeshRenderer holding the line's material); drawing does nothing, so the camera, texture
// scale, joins and colour it is given are not kept.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public enum Joins { Weld = 1, None }

	public enum EndCap { Both = 2, None = 4 }

	public class VectorLine
	{
		// ---- library-wide settings
		private static HashSet<string> m_endCaps = new HashSet<string>();

		// Defaults for the static MakeLine, set by SetLineParameters.
		private static Material m_defaultMaterial;
		private static float m_defaultWidth = 1.0f;
		private static int m_defaultDepth;
		private static LineType m_defaultLineType = LineType.Continuous;

		// ---- the line
		public Vector2[] points2;
		public Vector3[] points3;
		public int depth;
		public int drawEnd;
		public bool continuousTexture;
		public bool smoothWidth;

		private GameObject m_vectorObject;
		private Material m_material;
		private float[] m_widths;
		private LineType m_lineType;
		private bool m_active = true;
		private int m_layer;
		private string m_endCap;

		public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType, Joins joins)
		{
			points2 = points;
			Setup(name, material, width, lineType);
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
		{
			points3 = points;
			Setup(name, material, width, lineType);
		}

		private void Setup(string name, Material material, float width, LineType lineType)
		{
			m_lineType = lineType;
			m_vectorObject = new GameObject(name);
			m_vectorObject.AddComponent<MeshRenderer>();
			this.material = material;
			m_layer = m_vectorObject.layer;
			m_widths = new float[SegmentCount()];
			for (int i = 0; i < m_widths.Length; i++)
				m_widths[i] = width;
			drawEnd = PointCount() - 1;
		}

		public GameObject vectorObject { get { return m_vectorObject; } }

		public Material material
		{
			get { return m_material; }
			set
			{
				m_material = value;
				if (m_vectorObject != null && value != null && m_vectorObject.renderer != null)
					m_vectorObject.renderer.material = value;
			}
		}

		// Turning a line off hides its renderer; the object itself stays.
		public bool active
		{
			get { return m_active; }
			set
			{
				m_active = value;
				if (m_vectorObject != null && m_vectorObject.renderer != null)
					m_vectorObject.renderer.enabled = value;
			}
		}

		public int layer
		{
			get { return m_layer; }
			set
			{
				m_layer = value;
				if (m_vectorObject != null)
					m_vectorObject.layer = value;
			}
		}

		// The name of an end cap registered with SetEndCap.
		public string endCap
		{
			get { return m_endCap; }
			set
			{
				if (!string.IsNullOrEmpty(value) && !m_endCaps.Contains(value))
					Debug.LogError("End cap \"" + value + "\" is not set up");
				m_endCap = value;
			}
		}

		private int PointCount()
		{
			if (points2 != null) return points2.Length;
			if (points3 != null) return points3.Length;
			return 0;
		}

		private int SegmentCount()
		{
			int n = PointCount();
			if (m_lineType == LineType.Discrete)
				return n / 2;
			return n > 0 ? n - 1 : 0;
		}

		// ---- library-wide calls
		public static void SetCamera(Camera thisCamera)
		{
		}

		public static void SetCamera3D(Camera thisCamera)
		{
		}

		public static void SetEndCap(string name, EndCap capType, Material material, params Texture2D[] textures)
		{
			if (capType == EndCap.None)
			{
				m_endCaps.Remove(name);
				return;
			}
			m_endCaps.Add(name);
		}

		public static void SetLineParameters(Color color, Material material, float width, float capLength, int depth, LineType lineType, Joins joins)
		{
			m_defaultMaterial = material;
			m_defaultWidth = width;
			m_defaultDepth = depth;
			m_defaultLineType = lineType;
		}

		// Makes a line with the settings given to SetLineParameters.
		public static VectorLine MakeLine(string name, Vector3[] points)
		{
			VectorLine line = new VectorLine(name, points, m_defaultMaterial, m_defaultWidth, m_defaultLineType, Joins.None);
			line.depth = m_defaultDepth;
			return line;
		}

		// Destroys the line's object and clears the reference.
		public static void Destroy(ref VectorLine line)
		{
			if (line == null)
				return;
			if (line.m_vectorObject != null)
				Object.Destroy(line.m_vectorObject);
			line.m_vectorObject = null;
			line = null;
		}

		// ---- the line's calls
		// Sets the points round a circle at origin (in the x/y plane): a continuous line closes on its
		// first point; a discrete line uses its points in pairs, one pair per segment.
		public void MakeCircle(Vector3 origin, float radius)
		{
			int n = PointCount();
			if (n < 2)
				return;
			bool discrete = m_lineType == LineType.Discrete;
			int segments = discrete ? n / 2 : n - 1;
			float step = 2f * Mathf.PI / segments;
			for (int s = 0; s < segments; s++)
			{
				Vector3 a = origin + new Vector3(Mathf.Cos(step * s), Mathf.Sin(step * s), 0f) * radius;
				Vector3 b = origin + new Vector3(Mathf.Cos(step * (s + 1)), Mathf.Sin(step * (s + 1)), 0f) * radius;
				if (discrete)
				{
					SetPoint(s * 2, a);
					SetPoint(s * 2 + 1, b);
				}
				else
				{
					SetPoint(s, a);
					if (s == segments - 1)
						SetPoint(s + 1, SegmentStart(0));
				}
			}
		}

		public void MakeCircle(Vector2 origin, float radius)
		{
			MakeCircle(new Vector3(origin.x, origin.y, 0f), radius);
		}

		private void SetPoint(int i, Vector3 p)
		{
			if (points2 != null)
				points2[i] = new Vector2(p.x, p.y);
			else
				points3[i] = p;
		}

		private Vector3 SegmentStart(int i)
		{
			if (points2 != null)
				return new Vector3(points2[i].x, points2[i].y, 0f);
			return points3[i];
		}

		// Changes the number of points, keeping the ones that fit.
		public void Resize(int newCount)
		{
			if (points2 != null)
				System.Array.Resize(ref points2, newCount);
			else
			{
				if (points3 == null) points3 = new Vector3[0];
				System.Array.Resize(ref points3, newCount);
			}
			ResizeWidths();
		}

		// Takes the given array as the line's points.
		public void Resize(Vector3[] newPoints)
		{
			points3 = newPoints;
			points2 = null;
			ResizeWidths();
		}

		private void ResizeWidths()
		{
			float width = m_widths.Length > 0 ? m_widths[0] : m_defaultWidth;
			int old = m_widths.Length;
			System.Array.Resize(ref m_widths, SegmentCount());
			for (int i = old; i < m_widths.Length; i++)
				m_widths[i] = width;
			if (drawEnd > PointCount() - 1)
				drawEnd = PointCount() - 1;
		}

		// One width per segment.
		public void SetWidths(float[] lineWidths)
		{
			if (lineWidths == null || lineWidths.Length != SegmentCount())
			{
				Debug.LogError("SetWidths: the array must have one width per line segment (" + SegmentCount() + ")");
				return;
			}
			m_widths = (float[])lineWidths.Clone();
		}

		public void SetTextureScale(float textureScale)
		{
		}

		public void SetTextureScale(float textureScale, float offset)
		{
		}

		// Drawing is the renderer's work: nothing is drawn here.
		public void Draw()
		{
		}

		public void Draw3D()
		{
		}

		public void Draw3DAuto()
		{
		}
	}
}
