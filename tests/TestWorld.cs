// Test helpers: a fresh start of the program for each test (engine world, saves and every static of the
// game's classes back to their first values), the title boot, and a restart that keeps the save folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestWorld
{
	static readonly string s_dir = Path.Combine(Path.GetTempPath(), "heist-tests-" + Environment.ProcessId);
	static List<KeyValuePair<FieldInfo, object>> s_statics;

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

	public static void Title()
	{
		Host.LoadScene("0_Title");
		Host.Run(1f);
	}

	public static string SaveFile { get { return Path.Combine(s_dir, "SaveFile"); } }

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
}
