// Stand-in for the UnityEngine engine: the world of live objects, the lifecycle messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded ...), coroutines, end-of-frame destruction,
// scene loading and trigger overlaps. Driven one frame at a time by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<Object> s_pendingDestroy = new List<Object>();
		internal static int s_buildDepth;
		static List<MonoBehaviour> s_pendingAwake = new List<MonoBehaviour>();
		static HashSet<MonoBehaviour> s_pendingSet = new HashSet<MonoBehaviour>();
		static HashSet<long> s_overlaps = new HashSet<long>();
		internal static string s_pendingLevel;
		internal static AsyncOperation s_pendingOp;
		static Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Reset()
		{
			s_objects.Clear();
			s_pendingDestroy.Clear();
			s_pendingAwake.Clear();
			s_pendingSet.Clear();
			s_overlaps.Clear();
			s_pendingLevel = null;
			s_pendingOp = null;
			s_buildDepth = 0;
		}

		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static List<GameObject> AllObjects() { return new List<GameObject>(s_objects); }

		// ---- lifecycle state
		internal static bool IsLive(Behaviour b) { return b.enabled && !b.m_destroyed && b.gameObject.activeInHierarchy; }

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null) return;
			if (s_buildDepth > 0) { s_pendingAwake.Add(mb); s_pendingSet.Add(mb); return; }
			Refresh(mb);
		}
		internal static void FlushAwake()
		{
			if (s_buildDepth > 0) return;
			List<MonoBehaviour> list = new List<MonoBehaviour>(s_pendingAwake);
			s_pendingAwake.Clear();
			s_pendingSet.Clear();
			foreach (MonoBehaviour mb in list) Refresh(mb);
		}
		internal static void ActivationChanged(GameObject go)
		{
			foreach (Transform t in go.transform.SelfAndDescendants())
				foreach (Component c in new List<Component>(t.gameObject.m_components))
					if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour) Refresh((MonoBehaviour)b);
		}

		static void Refresh(MonoBehaviour mb)
		{
			if (s_pendingSet.Contains(mb) || mb.m_destroyed) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, "Awake", null);
				if (mb.m_destroyed) return;
			}
			bool live = mb.enabled && mb.gameObject.activeInHierarchy;
			if (live && !mb.m_enabledSent) { mb.m_enabledSent = true; Call(mb, "OnEnable", null); }
			else if (!live && mb.m_enabledSent)
			{
				mb.m_enabledSent = false;
				if (!mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
				Call(mb, "OnDisable", null);
			}
		}

		// ---- destruction
		internal static void DestroyGameObject(GameObject go)
		{
			List<Transform> all = new List<Transform>(go.transform.SelfAndDescendants());
			foreach (Transform t in all)
				foreach (Component c in new List<Component>(t.gameObject.m_components))
					if (c is MonoBehaviour) Retire((MonoBehaviour)c);
			if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
			foreach (Transform t in all)
			{
				t.gameObject.m_destroyed = true;
				foreach (Component c in t.gameObject.m_components) c.m_destroyed = true;
				s_objects.Remove(t.gameObject);
			}
		}
		internal static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour) Retire((MonoBehaviour)c);
			c.gameObject.m_components.Remove(c);
			c.m_destroyed = true;
		}
		static void Retire(MonoBehaviour mb)
		{
			s_pendingSet.Remove(mb);
			mb.StopAllCoroutines();
			if (mb.m_enabledSent) { mb.m_enabledSent = false; Call(mb, "OnDisable", null); }
			if (mb.m_awoken) Call(mb, "OnDestroy", null);
		}

		// ---- messages by reflection
		static MethodInfo Find(Type type, string name, int argCount)
		{
			(Type, string, int) key = (type, name, argCount);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethod) { found = m; break; }
			s_methods[key] = found;
			return found;
		}

		// Calls a message on one behaviour; returns false when it has no such method.
		internal static bool Call(MonoBehaviour mb, string name, object arg)
		{
			if (Host.EditMode && !mb.GetType().IsDefined(typeof(ExecuteInEditMode), true)) return false;
			MethodInfo m = arg != null ? Find(mb.GetType(), name, 1) : null;
			object[] args = null;
			if (m != null) args = new object[] { arg };
			else
			{
				m = Find(mb.GetType(), name, 0);
				if (m == null)
				{
					m = Find(mb.GetType(), name, 1);
					if (m == null) return false;
					Type p = m.GetParameters()[0].ParameterType;
					args = new object[] { p.IsValueType ? Activator.CreateInstance(p) : null };
				}
			}
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e) { Host.Report(e.InnerException); }
			catch (ArgumentException e) { Host.Report(e); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in new List<Component>(go.m_components))
				if (c is MonoBehaviour && !c.m_destroyed) received |= Call((MonoBehaviour)c, name, arg);
			return received;
		}

		// Every script in the world, in world order (objects as created, each with its components in order).
		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects)
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}
		// Those of them that get messages now: enabled, on an active object, and woken.
		static List<MonoBehaviour> Live(List<MonoBehaviour> scripts)
		{
			return scripts.FindAll(mb => IsLive(mb) && !s_pendingSet.Contains(mb));
		}

		internal static void SendToAll(string name, object arg)
		{
			foreach (MonoBehaviour mb in Live(Scripts()))
				if (!mb.m_destroyed && mb.gameObject.activeInHierarchy) Call(mb, name, arg);
		}

		// ---- one frame
		internal static void Frame()
		{
			// Start before the first Update: what a Start creates starts in the same frame
			List<MonoBehaviour> scripts = Scripts();
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Live(scripts))
				{
					if (mb.m_started || !IsLive(mb)) continue;
					mb.m_started = true;
					any = true;
					Call(mb, "Start", null);
				}
				if (!any) break;
				scripts = Scripts();
			}
			// nothing starts again this frame: the same started scripts get Update and LateUpdate
			List<MonoBehaviour> started = scripts.FindAll(mb => mb.m_started);
			foreach (MonoBehaviour mb in Live(started))
				if (IsLive(mb)) Call(mb, "Update", null);
			foreach (GameObject go in AllObjects())
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_coroutines.Count == 0 || !go.activeInHierarchy) continue;
					foreach (Coroutine co in mb.m_coroutines.ToArray())
						if (!co.m_done && co.m_frame != Time.frameCount && Ready(co)) Step(co);
					mb.m_coroutines.RemoveAll(co => co.m_done);
				}
			foreach (MonoBehaviour mb in Live(started))
				if (IsLive(mb)) Call(mb, "LateUpdate", null);
			Render();
			Overlaps();
			EndOfFrame();
		}

		// ---- rendering (nothing is drawn): each enabled camera, lowest depth first, sends the scripts on its
		// object OnPreCull and then OnRenderImage(source, destination), as the engine does for image effects
		static void Render()
		{
			// Nothing is rendered. Each OnRenderImage call gets a new blank RenderTexture the size
			// of the screen as its source, whereas Unity passes the image the camera has just
			// rendered.
			List<Camera> cameras = new List<Camera>(Camera.allCameras);
			cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
			foreach (Camera cam in cameras)
				foreach (string message in new[] { "OnPreCull", "OnRenderImage" })
					foreach (Component c in cam.gameObject.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						MethodInfo m = (object)mb != null && mb.m_started && IsLive(mb) ? Find(mb.GetType(), message, message == "OnPreCull" ? 0 : 2) : null;
						if (m == null) continue;
						try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32), cam.targetTexture }); }
						catch (TargetInvocationException e) { Host.Report(e.InnerException); }
					}
		}

		internal static void EndOfFrame()
		{
			// what these destroy in turn waits for the next end of frame
			Object[] due = s_pendingDestroy.ToArray();
			s_pendingDestroy.Clear();
			foreach (Object obj in due)
				if (obj) obj.DestroyNow();
			// what the new scene's Awake destroys is gone before its first Update, as in the engine
			if (s_pendingLevel != null) { LoadNow(); EndOfFrame(); }
		}

		// ---- coroutines
		static bool Ready(Coroutine co)
		{
			object wait = co.m_wait;
			if (wait is WaitForSeconds) return Time.time >= co.m_until;
			if (wait is Coroutine) return ((Coroutine)wait).m_done;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			return true;
		}
		internal static void Step(Coroutine co)
		{
			co.m_frame = Time.frameCount;
			while (co.m_stack.Count > 0 && !co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Host.Report(e); co.m_done = true; return; }
				if (!more) { co.m_stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator) { co.m_stack.Push((IEnumerator)cur); continue; }
				co.m_wait = cur;
				if (cur is WaitForSeconds) co.m_until = Time.time + ((WaitForSeconds)cur).m_seconds;
				return;
			}
			co.m_done = true;
		}

		// ---- triggers: OnTriggerEnter / OnCollisionEnter when two colliders' bounds start to overlap
		static void Overlaps()
		{
			// Here an overlap is only the colliders' bounds boxes meeting, with no Rigidbody
			// needed, and only the Enter messages are sent. Unity tests the real collider shapes
			// in its physics step, needs a Rigidbody on one of the pair, and also sends Stay and
			// Exit messages.
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in s_objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (c is Collider && ((Collider)c).enabled) colliders.Add((Collider)c);
			HashSet<long> now = new HashSet<long>();
			// each collider's bounds, taken once and again only after a message (it may move or destroy things)
			Bounds[] bounds = null;
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject) continue;
					if (bounds == null) bounds = colliders.ConvertAll(c => c.bounds).ToArray();
					if (!bounds[i].Intersects(bounds[j])) continue;
					long key = ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
					now.Add(key);
					if (s_overlaps.Contains(key)) continue;
					if (a.isTrigger || b.isTrigger)
					{
						if (a) Send(a.gameObject, "OnTriggerEnter", b);
						if (b && a) Send(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Send(a.gameObject, "OnCollisionEnter", new Collision(b.gameObject));
						Send(b.gameObject, "OnCollisionEnter", new Collision(a.gameObject));
					}
					bounds = null;
				}
			s_overlaps = now;
		}

		// ---- scenes
		internal static void LoadNow()
		{
			string level = s_pendingLevel;
			AsyncOperation op = s_pendingOp;
			s_pendingLevel = null;
			s_pendingOp = null;
			foreach (GameObject go in AllObjects())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_keepOnLoad && !go.m_isAsset) go.DestroyNow();
			bool first = Application.s_loadedLevel < 0 && Application.s_loadedLevelName == "";
			Application.s_loadedLevelName = level;
			Application.s_loadedLevel = Host.BuildList.IndexOf(level);
			Time.s_timeSinceLevelLoad = 0f;
			s_buildDepth++;
			try { if (Host.SceneBuilder != null) Host.SceneBuilder(level); }
			catch (Exception e) { Host.Report(e); }
			finally { s_buildDepth--; }
			FlushAwake();
			// the engine sends no OnLevelWasLoaded for the first scene the player starts with
			if (!first) SendToAll("OnLevelWasLoaded", Application.s_loadedLevel);
			if (op != null) op.m_done = true;
		}
	}

	/// <summary>
	/// This Collision holds only the other object. Unity's Collision also carries the contact
	/// points, the relative velocity, and the other collider and rigidbody.
	/// </summary>
	public class Collision
	{
		GameObject m_gameObject;
		public Collision(GameObject other) { m_gameObject = other; }
		public GameObject gameObject { get { return m_gameObject; } }
	}
}
