// Stand-in for the UnityEngine engine API: renderers, materials, shaders, textures, text meshes, GL,
// Graphics, QualitySettings and SystemInfo (plain: holds values, no drawing).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_enabled = true;
		private Material[] m_materials;
		// Instantiate copies the fields, so a clone still points at its original's array: the clone
		// takes its own copies of the materials on first access, as a renderer instances its materials.
		private Renderer m_materialsOwner;
		private bool m_hasBounds;
		private Bounds m_bounds;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

		private Material[] OwnMaterials()
		{
			if (m_materials == null)
				m_materials = new Material[0];
			if (m_materialsOwner != this) {
				Material[] copy = new Material[m_materials.Length];
				for (int i = 0; i < copy.Length; i++)
					copy[i] = m_materials[i] != null ? new Material(m_materials[i]) : null;
				m_materials = copy;
				m_materialsOwner = this;
			}
			return m_materials;
		}

		/// <summary>This renderer's own material, created on first access when none was set.</summary>
		public Material material
		{
			get
			{
				Material[] mats = OwnMaterials();
				if (mats.Length == 0)
					m_materials = mats = new Material[1];
				if (mats[0] == null)
					mats[0] = new Material((Shader)null) { name = "Default-Material" };
				return mats[0];
			}
			set
			{
				Material[] mats = m_materials == null || m_materials.Length == 0 ? new Material[1] : (Material[])m_materials.Clone();
				mats[0] = value;
				m_materials = mats;
				m_materialsOwner = this;
			}
		}

		public Material[] materials
		{
			set
			{
				m_materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_materialsOwner = this;
			}
		}

		/// <summary>
		/// World bounds: a box of the lossy scale at the position, unless the host set one (meshes and
		/// text are engine assets, so their real extent is the host's to give).
		/// </summary>
		public Bounds bounds
		{
			get
			{
				if (m_hasBounds)
					return m_bounds;
				return new Bounds(transform.position, Collider.Abs(transform.lossyScale));
			}
			set
			{
				m_bounds = value;
				m_hasBounds = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] m_positions = new Vector3[0];
		// Instantiate copies the fields: a clone takes its own array before writing.
		private LineRenderer m_positionsOwner;

		public void SetVertexCount(int count)
		{
			m_positions = new Vector3[Math.Max(0, count)];
			m_positionsOwner = this;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_positions.Length)
				throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds");
			if (m_positionsOwner != this) {
				m_positions = (Vector3[])m_positions.Clone();
				m_positionsOwner = this;
			}
			m_positions[index] = position;
		}
	}

	public class Material : Object
	{
		private Shader m_shader;
		private Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private Vector2 m_mainTextureOffset = Vector2.zero;
		private Vector2 m_mainTextureScale = Vector2.one;

		public Material(Shader shader) { m_shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			hideFlags = source.hideFlags;
			m_shader = source.m_shader;
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_mainTextureOffset = source.m_mainTextureOffset;
			m_mainTextureScale = source.m_mainTextureScale;
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return m_mainTextureOffset; } set { m_mainTextureOffset = value; } }
		public Vector2 mainTextureScale { get { return m_mainTextureScale; } set { m_mainTextureScale = value; } }

		/// <summary>"_Color"; white until set, as the shaders' default.</summary>
		public Color color
		{
			get { return m_vectors.ContainsKey("_Color") ? GetColor("_Color") : Color.white; }
			set { SetColor("_Color", value); }
		}

		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return m_floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetVector(string propertyName, Vector4 vector) { m_vectors[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { Vector4 v; return m_vectors.TryGetValue(propertyName, out v) ? v : new Vector4(0f, 0f, 0f, 0f); }
		public void SetColor(string propertyName, Color color) { m_vectors[propertyName] = color; }
		public Color GetColor(string propertyName) { return GetVector(propertyName); }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }

		/// <summary>Activates a pass for GL drawing: nothing is drawn here.</summary>
		public bool SetPass(int pass) { return true; }
	}

	public class Shader : Object
	{
		private static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		private static Dictionary<string, float> s_globalFloats = new Dictionary<string, float>();

		/// <summary>Every shader name is known: the same Shader object comes back for the same name.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader) || !shader) {
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalFloat(string propertyName, float value) { s_globalFloats[propertyName] = value; }
		public static float GetGlobalFloat(string propertyName) { float v; return s_globalFloats.TryGetValue(propertyName, out v) ? v : 0f; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		// RGBA, 4 bytes a pixel, rows from the bottom as in the engine; null while blank (transparent).
		private byte[] m_pixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>
		/// Packs the textures into this one (resized to a square power of two no larger than maximumAtlasSize,
		/// shelf by shelf, padding pixels apart; sources are scaled down by halves when they do not fit).
		/// Returns one UV rect (0..1) per texture, in input order.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int n = textures.Length;
			int[] px = new int[n], py = new int[n], pw = new int[n], ph = new int[n];
			int size = 1;
			float scale = 1f;
			bool packed = false;
			for (int halvings = 0; !packed && halvings < 32; halvings++, scale *= 0.5f) {
				for (int s = 1; !packed; s *= 2) {
					size = Math.Min(s, Math.Max(1, maximumAtlasSize));
					packed = TryPack(textures, padding, size, scale, px, py, pw, ph);
					if (size >= maximumAtlasSize)
						break;
				}
			}
			if (!packed) {
				Array.Clear(px, 0, n);
				Array.Clear(py, 0, n);
			}
			width = size;
			height = size;
			m_pixels = null;
			Rect[] rects = new Rect[n];
			for (int i = 0; i < n; i++) {
				rects[i] = new Rect(px[i] / (float)size, py[i] / (float)size, pw[i] / (float)size, ph[i] / (float)size);
				Texture2D src = textures[i];
				if (src == null || src.m_pixels == null)
					continue;
				if (m_pixels == null)
					m_pixels = new byte[size * size * 4];
				for (int y = 0; y < ph[i] && py[i] + y < size; y++) {
					for (int x = 0; x < pw[i] && px[i] + x < size; x++) {
						int sx = x * src.width / pw[i], sy = y * src.height / ph[i];
						Array.Copy(src.m_pixels, (sy * src.width + sx) * 4, m_pixels, ((py[i] + y) * size + px[i] + x) * 4, 4);
					}
				}
			}
			return rects;
		}

		private static bool TryPack(Texture2D[] textures, int padding, int size, float scale, int[] px, int[] py, int[] pw, int[] ph)
		{
			int n = textures.Length;
			int[] order = new int[n];
			for (int i = 0; i < n; i++) {
				order[i] = i;
				int w = textures[i] != null ? textures[i].width : 0, h = textures[i] != null ? textures[i].height : 0;
				pw[i] = w > 0 ? Math.Max(1, (int)(w * scale)) : 0;
				ph[i] = h > 0 ? Math.Max(1, (int)(h * scale)) : 0;
			}
			Array.Sort(order, (a, b) => ph[b] != ph[a] ? ph[b].CompareTo(ph[a]) : a.CompareTo(b));
			int cx = 0, cy = 0, rowHeight = 0;
			foreach (int i in order) {
				if (pw[i] > size || ph[i] > size)
					return false;
				if (cx + pw[i] > size) {
					cy += rowHeight + padding;
					cx = 0;
					rowHeight = 0;
				}
				if (cy + ph[i] > size)
					return false;
				px[i] = cx;
				py[i] = cy;
				cx += pw[i] + padding;
				rowHeight = Math.Max(rowHeight, ph[i]);
			}
			return true;
		}

		/// <summary>A real PNG (8-bit RGBA) of this texture's size and pixels.</summary>
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, width), h = Math.Max(1, height);
			byte[] raw = new byte[(w * 4 + 1) * h];
			if (m_pixels != null && m_pixels.Length == w * h * 4) {
				for (int row = 0; row < h; row++)
					Array.Copy(m_pixels, (h - 1 - row) * w * 4, raw, row * (w * 4 + 1) + 1, w * 4);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, w);
			WriteInt(header, 4, h);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);
			WriteChunk(png, "IDAT", data.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < data.Length + 8; i++) {
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(chunk, data.Length + 8, (int)~crc);
			stream.Write(chunk, 0, chunk.Length);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public class Font : Object
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public bool richText = true;
		public Font font;
	}

	/// <summary>Immediate-mode drawing: calls are accepted, nothing is drawn.</summary>
	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public static class SystemInfo
	{
		private static string s_deviceUniqueIdentifier;

		/// <summary>A stable id for this machine and user (hex SHA-1, as the engine gives on desktops).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_deviceUniqueIdentifier == null) {
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					s_deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_deviceUniqueIdentifier;
			}
		}

		/// <summary>The engine's null graphics device: no GPU here.</summary>
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }

		public static int processorCount { get { return Environment.ProcessorCount; } }
	}
}
