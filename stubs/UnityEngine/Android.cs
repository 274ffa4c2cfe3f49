// Stand-in for the UnityEngine engine API: the Android bridge (device stand-in: no phone here; calls are
// accepted and noted in Host.AndroidCalls, bridge-object results come back as further bridge objects, every other
// result as the device's answer in Host.AndroidAnswers ("<class>.<member>") or else its default).
using System;

namespace UnityEngine
{
#pragma warning disable CS8981 // the engine's own lower-case name
	public struct jvalue
	{
	}
#pragma warning restore CS8981

	public class AndroidJavaObject : IDisposable
	{
		private string m_className;

		public AndroidJavaObject(string className, params object[] args) { m_className = className; }

		public void Call(string methodName, params object[] args) { Note(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { Note(methodName, args); return Result<ReturnType>(methodName); }
		public void CallStatic(string methodName, params object[] args) { Note(methodName, args); }
		public FieldType Get<FieldType>(string fieldName) { return Result<FieldType>(fieldName); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Result<FieldType>(fieldName); }

		/// <summary>
		/// GetRawClass and GetRawObject always give IntPtr.Zero here, unlike Unity, where they
		/// return the JNI references behind the Java class and object.
		/// </summary>
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public IntPtr GetRawObject() { return IntPtr.Zero; }

		public void Dispose() { }

		private void Note(string methodName, object[] args) { Host.AndroidCalls.Add(m_className + "." + methodName + "(" + string.Join(",", args) + ")"); }

		private T Result<T>(string member)
		{
			object answer;
			if (Host.AndroidAnswers.TryGetValue(m_className + "." + member, out answer))
				return (T)answer;
			if (typeof(T) == typeof(AndroidJavaClass))
				return (T)(object)new AndroidJavaClass("java.lang.Class");
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("java.lang.Object");
			if (typeof(T) == typeof(string))
				return (T)(object)"";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }

		public static jvalue[] CreateJNIArgArray(object[] args) { return new jvalue[args.Length]; }
	}

	public static class AndroidJNI
	{
		/// <summary>
		/// This calls nothing and always returns IntPtr.Zero, unlike Unity, which invokes the Java
		/// method through JNI.
		/// </summary>
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
	}
}
