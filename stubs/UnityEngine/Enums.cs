// Stand-in for the UnityEngine engine API: the small enums (CameraClearFlags is with Camera), the script attributes and the GUI Event
// (plain values).
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	// No target restriction: src puts it on an enum declaration too (NavNode.NodeType).
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		private string m_componentMenu;

		public AddComponentMenu(string menuName) { m_componentMenu = menuName; }
	}

	/// <summary>
	/// The GUI event kinds. A global EventType (analytics stand-in) hides this one in src: write
	/// UnityEngine.EventType in full there.
	/// </summary>
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }

	/// <summary>
	/// A GUI event. The host fills current while it hands an event to OnGUI-style handlers.
	/// </summary>
	public class Event
	{
		public static Event current;

		public EventType type;
		public Vector2 mousePosition;
		public KeyCode keyCode;
		public int button;

		public void Use() { type = EventType.Used; }
	}
}
