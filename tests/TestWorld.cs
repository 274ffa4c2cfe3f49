// Test helpers: a fresh start of the program for each test (engine world, saves and every static of the
// game's classes back to their first values), the title boot, and a restart that keeps the save folder;
// and what every test file builds its scenes from: objects, tap input, cameras, materials, the prefabs of
// items and sounds, the borough map, the save file's data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using SimpleJSON;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestWorld
{
	static readonly string s_dir = Path.Combine(Path.GetTempPath(), "heist-tests-" + Environment.ProcessId);
	static List<KeyValuePair<FieldInfo, object>> s_statics;

	// The save folder lasts as long as the test run.
	static TestWorld()
	{
		AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
		{
			try { if (Directory.Exists(s_dir)) Directory.Delete(s_dir, true); }
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
		};
	}

	public static void Fresh()
	{
		if (Directory.Exists(s_dir)) Directory.Delete(s_dir, true);
		Restart(false);
	}

	// The next start of the program: the save folder stays.
	public static void Restart(bool boot = true)
	{
		Host.Echo = false;
		Host.Reset(s_dir);
		Directory.CreateDirectory(s_dir);
		ResetStatics();
		Boot.Setup();
		if (boot) Title();
	}

	// A fresh program on its title scene.
	public static void FreshAtTitle()
	{
		Fresh();
		Title();
	}

	public static void Title()
	{
		Host.LoadScene("0_Title");
		Host.Run(1f);
	}

	public static string SaveFile { get { return Path.Combine(s_dir, "SaveFile"); } }
	// The data the last save wrote.
	public static JSONNode SavedData()
	{
		using (FileStream file = File.OpenRead(SaveFile)) return JSONNode.LoadFromStream(file)["data"];
	}

	static void ResetStatics()
	{
		if (s_statics == null)
		{
			s_statics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Assembly a in new[] { typeof(GameManager).Assembly })
				foreach (Type t in a.GetTypes())
				{
					if (t.Namespace == "UnityEngine" || t.ContainsGenericParameters) continue;
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral) s_statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
				}
		}
		foreach (KeyValuePair<FieldInfo, object> pair in s_statics)
		{
			object now = pair.Key.GetValue(null);
			if (now is IList && pair.Value is IList && !(now is Array) && ReferenceEquals(now, pair.Key.GetValue(null)) && pair.Key.IsInitOnly)
			{
				((IList)now).Clear();
				foreach (object o in (IList)pair.Value) ((IList)now).Add(o);
			}
			else if (now is IDictionary && pair.Value is IDictionary && pair.Key.IsInitOnly)
			{
				((IDictionary)now).Clear();
				foreach (DictionaryEntry e in (IDictionary)pair.Value) ((IDictionary)now).Add(e.Key, e.Value);
			}
			else if (!pair.Key.IsInitOnly) pair.Key.SetValue(null, Copy(pair.Value));
		}
	}

	// Collections are copied so that a test's changes don't reach the first values.
	static object Copy(object value)
	{
		if (value is Array) return ((Array)value).Clone();
		if (value is IList || value is IDictionary)
		{
			Type t = value.GetType();
			if (t.GetConstructor(new[] { t }) != null) return Activator.CreateInstance(t, value);
			ConstructorInfo c = t.GetConstructor(Type.EmptyTypes);
			if (c == null) return value;
			object copy = c.Invoke(null);
			if (value is IList) foreach (object o in (IList)value) ((IList)copy).Add(o);
			else foreach (DictionaryEntry e in (IDictionary)value) ((IDictionary)copy).Add(e.Key, e.Value);
			return copy;
		}
		return value;
	}

	// ---- what the player sees
	public static GameObject Popup()
	{
		foreach (Popup p in UnityEngine.Object.FindObjectsOfType<Popup>()) return p.gameObject;
		return null;
	}
	public static string Text(GameObject root, string child)
	{
		Transform t = root.transform.Find(child);
		return t == null ? null : t.GetComponent<TextMesh>().text;
	}

	// ---- scene objects, as a scene or a prefab holds them
	public static int GuiLayer { get { return LayerMask.NameToLayer("GUI"); } }

	// An object on this layer, under its parent (if it has one) at a local place.
	public static GameObject SceneObject(string name, GameObject parent, float x, float y, float z, int layer)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}
	// An object on the GUI layer, under its parent (if it has one) at a local place.
	public static GameObject GuiElement(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		return SceneObject(name, parent, x, y, z, GuiLayer);
	}
	// A GUI element with a mesh renderer.
	public static GameObject GuiMesh(string name, GameObject parent = null, float x = 0f, float y = 0f)
	{
		GameObject go = GuiElement(name, parent, x, y);
		go.AddComponent<MeshRenderer>();
		return go;
	}
	// A GUI text (a mesh renderer and a text mesh) at its parent's place.
	public static TextMesh GuiText(string name, GameObject parent)
	{
		return GuiMesh(name, parent).AddComponent<TextMesh>();
	}

	// An object under its parent, on its parent's layer, at a local place.
	public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}
	// A child with a mesh renderer.
	public static GameObject MeshChild(GameObject parent, string name, float x = 0f, float y = 0f)
	{
		GameObject go = Child(parent, name, x, y);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	// A serialized field (a private one too, of the class or a base class), as the scene's inspector holds it.
	public static void SetField(object target, string field, object value)
	{
		FindField(target, field).SetValue(target, value);
	}
	public static T GetField<T>(object target, string field)
	{
		return (T)FindField(target, field).GetValue(target);
	}
	static FieldInfo FindField(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo found = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (found != null) return found;
		}
		throw new ArgumentException(field);
	}

	// ---- input: the tap (left mouse, object selection) that starts the action, on a box collider for the tap to hit
	// unless the object has a collider already
	public static InputAction Tappable(GameObject go, Action action)
	{
		if (go.collider == null) go.AddComponent<BoxCollider>();
		InputAction input = go.AddComponent<InputAction>();
		input.m_objectSelection = true;
		input.m_leftMouse = true;
		input.m_touchType = InputAction.TouchType.TAP;
		input.m_action = action;
		return input;
	}
	// An action of this type on the object, started by a tap.
	public static T Tappable<T>(GameObject go) where T : Action
	{
		if (go.collider == null) go.AddComponent<BoxCollider>();
		T action = go.AddComponent<T>();
		Tappable(go, action);
		return action;
	}

	// ---- cameras and materials
	// The main camera (tagged MainCamera), under its holder if it has one.
	public static Camera MainCamera(GameObject holder)
	{
		GameObject go = holder != null ? Child(holder, "Main Camera") : new GameObject("Main Camera");
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}
	// The foreground camera, whose view the panels and their tabs line up with.
	public static Camera ForegroundCamera(int cullingMask)
	{
		Camera camera = new GameObject("FG_Camera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.cullingMask = cullingMask;
		return camera;
	}
	// A material known by its name (the code and the tests tell materials apart by name).
	public static Material NamedMaterial(string name)
	{
		Material material = new Material((Shader)null);
		material.name = name;
		return material;
	}

	// ---- engine assets that the code loads from Resources
	// An item's prefab under Prefabs/Items: a BaseItem of that name.
	public static void RegisterItemPrefab(string name)
	{
		GameObject item = new GameObject(name);
		item.AddComponent<BaseItem>().Name = name;
		Host.Register("Prefabs/Items/" + name, item);
	}
	// A sound's prefab under Prefabs/Audio: an AudioSource (with its clip, when a length is given) and a SetAudioClip.
	public static void RegisterSoundPrefab(string name, float clipLength = 0f, bool loop = false)
	{
		GameObject sound = new GameObject(name);
		AudioSource source = sound.AddComponent<AudioSource>();
		if (clipLength > 0f) source.clip = new AudioClip { name = name, length = clipLength };
		source.loop = loop;
		sound.AddComponent<SetAudioClip>().randomizeFrom = new AudioClip[0];
		Host.Register("Prefabs/Audio/" + name, sound);
	}

	// ---- the borough map of scene 2_Selection, as far as jail, bail and the missions need it: BROOKLYN (its levels
	// object holding these jobs) and its selectable object, tagged SELECT_BOROUGH
	public static BoroughSelect BoroughMap(params string[] jobs)
	{
		GameObject map = new GameObject("BoroughSelect");
		BoroughSelect select = map.AddComponent<BoroughSelect>();
		map.AddComponent<BoroughSelected>().boroughInfo = select;
		BoroughSelect.BoroughInfo brooklyn = new BoroughSelect.BoroughInfo();
		brooklyn.levelsObject = new GameObject("BROOKLYN");
		foreach (string job in jobs) Child(brooklyn.levelsObject, job);
		select.m_boroughLevelHolder = new List<BoroughSelect.BoroughInfo> { brooklyn };
		new GameObject("BROOKLYN").tag = "SELECT_BOROUGH";
		return select;
	}
}
