// Stand-in for the UnityEngine engine API: Time, Application, Screen, Debug, PlayerPrefs (kept in a file under
// persistentDataPath), Resources (text assets read from Resources/ beside the assemblies, blank placeholders
// for missing art and prefabs), LayerMask over a fixed table of layer names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_time, s_deltaTime, s_realtime, s_timeSinceLevelLoad;
		internal static int s_frameCount;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static float timeSinceLevelLoad { get { return s_timeSinceLevelLoad; } }
		public static int frameCount { get { return s_frameCount; } }
	}

	public enum SystemLanguage { English }

	public static class Application
	{
		internal static string s_loadedLevelName = "";
		internal static int s_loadedLevel = -1;
		internal static string s_persistentDataPath;
		internal static string s_dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static int levelCount { get { return Host.BuildList.Count; } }
		public static bool isPlaying { get { return !Host.EditMode; } }
		public static string dataPath { get { return s_dataPath; } }
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
					s_persistentDataPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA")
						?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "HeistGame");
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			if (!Host.BuildList.Contains(name)) { Debug.LogError("Level '" + name + "' is not in the build list"); return null; }
			AsyncOperation op = new AsyncOperation();
			World.s_pendingLevel = name;
			World.s_pendingOp = op;
			return op;
		}
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(Host.BuildList[index]); }

		public static void Quit()
		{
			World.SendToAll("OnApplicationQuit", null);
			Host.QuitRequested = true;
		}
		/// <summary>
		/// This only logs the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is a fixed 1280 by 720 in writable fields, while in Unity Screen.width and
		/// Screen.height are read-only and report the real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return Host.DebugBuild; } }
		public static void Log(object message) { Host.Write("" + message); }
		public static void LogWarning(object message) { Host.Write("Warning: " + message); }
		public static void LogError(object message) { Host.Write("Error: " + message); }
		/// <summary>
		/// Neither method draws anything; Unity shows these lines in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, int>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.LastIndexOf('\t');
						int v;
						if (tab > 0 && int.TryParse(line.Substring(tab + 1), out v)) s_values[line.Substring(0, tab)] = v;
					}
				return s_values;
			}
		}
		static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Values) lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}
		internal static void Forget() { s_values = null; }

		public static int GetInt(string key) { int v; return Values.TryGetValue(key, out v) ? v : 0; }
		/// <summary>
		/// Each SetInt rewrites the whole file at once, where Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return m_bytes; } }
	}

	public static class Resources
	{
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				// an asset has its file's type in its extension; a file without one is not imported
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && Path.HasExtension(f)) return f;
			return null;
		}

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (Host.Assets.TryGetValue(path, out asset)) return asset;
			string file = FindFile(path);
			if (file != null && (type == null || type == typeof(TextAsset) || type == typeof(Object)))
				return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			if (type == typeof(TextAsset)) return null;
			if (type == null)
			{
				if (path.StartsWith("Prefabs")) type = typeof(GameObject);
				else if (path.StartsWith("Materials")) type = typeof(Material);
				else if (path.StartsWith("Audio")) type = typeof(AudioClip);
				else type = typeof(Texture2D);
			}
			// missing art and unregistered prefabs: a blank placeholder named after its path
			string name = path.Substring(path.LastIndexOf('/') + 1);
			// Unity's Resources.Load returns null when no asset is found; this stub builds one
			// instead and caches it under its path in Host.Assets, so "Audio/Step" with no type
			// gives an AudioClip named "Step", and every later load of that path returns that same
			// object.
			Object placeholder;
			if (type == typeof(GameObject)) placeholder = Host.Asset(new GameObject(name));
			else if (type == typeof(Material)) placeholder = new Material(Shader.Find("Diffuse"));
			else if (type == typeof(Texture2D) || type == typeof(Texture)) placeholder = new Texture2D(4, 4);
			else placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			Host.Assets[path] = placeholder;
			return placeholder;
		}

		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> list = new List<Object>();
			string prefix = path.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, Object> pair in Host.Assets)
				if (pair.Key.StartsWith(prefix) && type.IsInstanceOfType(pair.Value)) list.Add(pair.Value);
			return list.ToArray();
		}
	}

	public struct LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "GUI", "FG", "NavNodes", "Robbers" };
		int m_mask;
		public LayerMask(int mask) { m_mask = mask; }
		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask(mask); }
		public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
	}
}
