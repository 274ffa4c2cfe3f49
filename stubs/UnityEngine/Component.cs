// Stand-in for the UnityEngine engine API: Component, Behaviour and MonoBehaviour (shortcuts, enabled state,
// coroutines; the lifecycle messages are called by World).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public override string name { get { return (object)m_gameObject != null ? m_gameObject.name : base.name; } set { if ((object)m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Animation animation { get { return m_gameObject.animation; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { m_gameObject.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			if (this is Transform) { m_gameObject.DestroyNow(); return; }
			World.DestroyComponent(this);
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				bool wasLive = World.IsLive(this);
				m_enabled = value;
				World.EnabledChanged(this, wasLive);
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal bool m_done;
		internal object m_wait;
		internal float m_until;
		internal int m_frame = -1;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_enabledSent;
		[NonSerialized] internal List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_owner = this;
			co.m_stack.Push(routine);
			m_coroutines.Add(co);
			World.Step(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName)
		{
			System.Reflection.MethodInfo m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines) co.m_done = true;
			m_coroutines.Clear();
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
