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

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }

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
				m_enabled = value;
				World.EnabledChanged(this);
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

	/// <summary>
	/// Only isDone is offered; Unity's AsyncOperation also reports progress and priority.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone { get { return m_done; } }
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
		/// <summary>
		/// This is internal here, so game code cannot call it, while in Unity StopAllCoroutines is
		/// a public MonoBehaviour method.
		/// </summary>
		internal void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines) co.m_done = true;
			m_coroutines.Clear();
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
