// Stand-in for the UnityEngine engine API: Animation, AnimationState and AnimationClip (plain: a played
// clip counts as playing for its length in Time.time, scaled by its speed; nothing moves).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>Seconds. Settable here because clips are engine assets that the host describes.</summary>
		public float length { get; set; }
	}

	public class AnimationState
	{
		private AnimationClip m_clip;
		private string m_name;
		private float m_speed = 1f;
		private float m_time;
		private float m_timeSetAt;
		private bool m_playing;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_clip = clip;
			m_name = name;
		}

		/// <summary>The same clip and speed for another Animation (an Instantiate copy), not playing.</summary>
		internal AnimationState Copy()
		{
			AnimationState copy = (AnimationState)MemberwiseClone();
			copy.Stop();
			return copy;
		}

		public AnimationClip clip { get { return m_clip; } }
		public string name { get { return m_name; } }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }

		private float Now() { return m_playing ? m_time + (Time.time - m_timeSetAt) * m_speed : m_time; }

		public float time
		{
			get { return Now(); }
			set
			{
				m_time = value;
				m_timeSetAt = Time.time;
			}
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				m_time = Now();
				m_timeSetAt = Time.time;
				m_speed = value;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>Playing until the time runs past the clip's end (or its start, played backwards); then it stops and rewinds.</summary>
		internal bool playing
		{
			get
			{
				if (!m_playing)
					return false;
				float t = Now();
				if ((m_speed >= 0f && t >= length) || (m_speed < 0f && t <= 0f)) {
					Stop();
					return false;
				}
				return true;
			}
		}

		internal void Play()
		{
			if (playing)
				return;
			m_timeSetAt = Time.time;
			m_playing = true;
		}

		internal void Stop()
		{
			m_playing = false;
			m_time = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_states = new List<AnimationState>();
		// Instantiate copies the fields: a clone takes its own states on first use.
		private Animation m_statesOwner;
		private AnimationClip m_clip;

		private List<AnimationState> States
		{
			get
			{
				if (m_statesOwner != this) {
					List<AnimationState> copy = new List<AnimationState>();
					foreach (AnimationState state in m_states)
						copy.Add(state.Copy());
					m_states = copy;
					m_statesOwner = this;
				}
				return m_states;
			}
		}

		/// <summary>The default clip; setting one that the animation does not hold adds it under its name.</summary>
		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> states = States;
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(clip, newName));
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in States) {
					if (state.name == name)
						return state;
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				bool any = false;
				foreach (AnimationState state in States)
					any |= state.playing;
				return any;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.playing;
		}

		public bool Play() { return m_clip != null && Play(m_clip.name); }

		/// <summary>Stops the other states and plays this one; one already playing goes on without rewinding.</summary>
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
				return false;
			foreach (AnimationState state in States) {
				if (state != target)
					state.Stop();
			}
			target.Play();
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in States)
				state.Stop();
		}

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
	}
}
