// Stand-in for the UnityEngine engine API: GameObject (active state, tag, layer, Find, components,
// SendMessage / BroadcastMessage / SendMessageUpwards by reflection).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_keepOnLoad;
		internal bool m_isAsset;
		Transform m_transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			World.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				Transform root = m_transform;
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.gameObject.m_activeSelf) return false;
					root = t;
				}
				return !m_destroyed && !root.gameObject.m_isAsset;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			World.ActivationChanged(this);
		}

		// ---- components
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			World.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (c is T) list.Add((T)c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public Component[] GetComponentsInChildren(Type type)
		{
			return Array.FindAll(GetComponentsInChildren<Component>(false), c => type.IsInstanceOfType(c));
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !go.m_activeSelf) return;
			foreach (Component c in go.m_components)
				if (c is T) list.Add((T)c);
			foreach (Transform child in go.m_transform.m_children)
				Collect(child.gameObject, includeInactive, list);
		}

		// ---- finding
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split(new char[] { '/' }, 2);
				foreach (GameObject go in World.s_objects)
				{
					if (go.m_transform.m_parent != null || go.name != parts[0]) continue;
					Transform t = parts.Length > 1 ? go.m_transform.Find(parts[1]) : go.m_transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in World.s_objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// A tag that no object carries gives an empty array here (and null from
		/// FindGameObjectWithTag). Unity throws a UnityException when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in World.s_objects)
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			// Every primitive gets only a MeshRenderer and a BoxCollider here. Unity also adds a
			// MeshFilter with the shape's mesh, and picks a collider for the shape: a sphere gets
			// a SphereCollider and a capsule a CapsuleCollider.
			go.AddComponent<BoxCollider>();
			return go;
		}

		// ---- messages (a receiver is required, as by default)
		public void SendMessage(string methodName)
		{
			if (!activeInHierarchy) return;
			if (!World.Send(this, methodName, null)) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Transform t in m_transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy) received |= World.Send(t.gameObject, methodName, null);
			if (!received) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
				received |= World.Send(t.gameObject, methodName, null);
			if (!received) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			World.DestroyGameObject(this);
		}
	}
}
