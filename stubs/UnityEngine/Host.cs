// The host's part of the engine stand-in (not engine API; used by example/ and tests/ only): the build list of
// scenes and the callback that fills a scene when it loads, assets registered under Resources paths, the frame
// loop, player input and a reset of the world between tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		public static List<string> BuildList = new List<string>();
		public static Action<string> SceneBuilder;
		internal static Dictionary<string, Object> Assets = new Dictionary<string, Object>();
		public static List<string> Log = new List<string>();
		public static List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested;
		// The editor's edit mode: only [ExecuteInEditMode] behaviours get messages; Application.isPlaying is false.
		public static bool EditMode;
		public static bool Echo = true;
		public static float FrameTime = 1f / 30f;
		// The engine's build setting behind Debug.isDebugBuild: a release player unless the host says otherwise.
		public static bool DebugBuild;
		// The device behind the Android bridge: the calls made through it, and its answers by "<class>.<member>".
		public static List<string> AndroidCalls = new List<string>();
		public static Dictionary<string, object> AndroidAnswers = new Dictionary<string, object>();

		internal static void Write(string line)
		{
			Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}
		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Write("Exception: " + e);
		}

		// Clears every object, asset, input and clock, back to a release build; saves go to the given folder from now on.
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in World.AllObjects()) if (go.transform.m_parent == null) go.DestroyNow();
			World.Reset();
			Assets.Clear();
			Log.Clear();
			Exceptions.Clear();
			AndroidCalls.Clear();
			AndroidAnswers.Clear();
			QuitRequested = EditMode = DebugBuild = false;
			Time.s_time = Time.s_deltaTime = Time.s_realtime = Time.s_timeSinceLevelLoad = 0f;
			Time.s_frameCount = 0;
			Time.timeScale = 1f;
			Input.EndFrame();
			Input.mousePosition = Vector3.zero;
			Input.touches = new Touch[0];
			Input.s_mouse = new bool[3];
			Input.s_buttons.Clear();
			Input.s_axes.Clear();
			Application.s_persistentDataPath = persistentDataPath;
			Application.s_loadedLevelName = "";
			Application.s_loadedLevel = -1;
			PlayerPrefs.Forget();
		}

		// Objects created inside build are woken (Awake, OnEnable) only when it ends, as when a scene loads:
		// the caller sets their inspector fields first.
		public static void Build(System.Action build)
		{
			World.s_buildDepth++;
			try { build(); }
			finally { World.s_buildDepth--; }
			World.FlushAwake();
		}

		// Marks an object as an asset (a prefab): it is not in the scene and never woken.
		public static GameObject Asset(GameObject go)
		{
			go.m_isAsset = true;
			return go;
		}
		public static void Register(string resourcePath, Object asset)
		{
			if (asset is GameObject) Asset((GameObject)asset);
			Assets[resourcePath] = asset;
		}

		// Points Application.dataPath (the project's data folder, where editor tools write) at a folder.
		public static void SetDataPath(string path) { Application.s_dataPath = path; }

		public static void LoadScene(string name)
		{
			Application.LoadLevelAsync(name);
			World.LoadNow();
		}

		public static void Step() { Step(FrameTime); }
		public static void Step(float dt)
		{
			Time.s_frameCount++;
			Time.s_realtime += dt;
			Time.s_deltaTime = dt * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			Time.s_timeSinceLevelLoad += Time.s_deltaTime;
			World.Frame();
			Input.EndFrame();
		}
		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds && !QuitRequested; t += FrameTime) Step();
		}
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			for (float t = 0f; t < maxSeconds && !QuitRequested; t += FrameTime)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		// ---- input
		public static void PressKey(KeyCode key)
		{
			Input.s_keysDown.Add(key);
			Step();
		}
		public static void PressButton(string name, bool down)
		{
			if (down) { Input.s_buttons.Add(name); Input.s_buttonsDown.Add(name); }
			else { Input.s_buttons.Remove(name); Input.s_buttonsUp.Add(name); }
		}
		public static void SetAxis(string name, float value) { Input.s_axes[name] = value; }

		public static void MouseDown(Vector3 screen) { Input.mousePosition = screen; Input.s_mouse[0] = true; Input.s_mouseDown[0] = true; Step(); }
		public static void MouseMove(Vector3 screen) { Input.mousePosition = screen; Step(); }
		public static void MouseUp(Vector3 screen) { Input.mousePosition = screen; Input.s_mouse[0] = false; Input.s_mouseUp[0] = true; Step(); }

		// The screen point of an object through the camera that sees its layer (the highest depth first).
		public static Vector3 ScreenPoint(GameObject go)
		{
			Camera best = null;
			foreach (Camera c in Camera.allCameras)
				if ((c.cullingMask & (1 << go.layer)) != 0 && c.gameObject.activeInHierarchy && (best == null || c.depth > best.depth)) best = c;
			if (best == null) throw new InvalidOperationException("No camera sees " + go.name);
			Collider col = go.GetComponent<Collider>();
			Vector3 p = best.WorldToScreenPoint((object)col != null ? col.bounds.center : go.transform.position);
			return new Vector3(p.x, p.y, 0f);
		}

		// Touches an object: the mouse goes down on it for one frame and up the next.
		public static void Tap(GameObject go)
		{
			Vector3 p = ScreenPoint(go);
			MouseDown(p);
			MouseUp(p);
		}
		// Drags across objects: down on the first, one frame over each of the others, up on the last.
		public static void Drag(params GameObject[] path)
		{
			MouseDown(ScreenPoint(path[0]));
			for (int i = 1; i < path.Length; i++) { MouseMove(ScreenPoint(path[i])); MouseMove(ScreenPoint(path[i])); }
			MouseUp(ScreenPoint(path[path.Length - 1]));
		}

		public static void PauseApplication(bool paused) { World.SendToAll("OnApplicationPause", paused); }
	}
}
