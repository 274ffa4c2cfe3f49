// Stand-in for the UnityEngine engine API: the small enums (CameraClearFlags is with Camera), the script attributes and the GUI Event
// (plain values).
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum FontStyle { Bold = 1 }

	public enum PrimitiveType { Quad = 5 }

	public enum RenderTextureFormat { ARGB32 = 0 }

	public enum TextureFormat { ARGB32 = 5 }

	// No target restriction: src puts it on an enum declaration too (NavNode.NodeType).
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	/// <summary>
	/// The GUI event kinds. A global EventType (analytics stand-in) hides this one in src: write
	/// UnityEngine.EventType in full there.
	/// </summary>
	public enum EventType { MouseDown = 0, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5 }

	/// <summary>A GUI event, as handed to the editor's HandleEvent.</summary>
	public class Event
	{
		public EventType type;
		public Vector2 mousePosition;
		public KeyCode keyCode;
		public int button;
	}
}
