// Stand-in for the rest of Unity's runtime the game touches (Event, WWW URL escaping, AndroidJavaObject, MissingReferenceException, CrashReporting): no device, calls are recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		Layout = 8,
		Repaint = 7
	}

	// the current GUI event: that of the OnGUI pass running (Repaint, or MouseDown for the host's touch), else a layout event
	public class Event
	{
		internal static Event pass;

		public EventType type = EventType.Layout;

		public static Event current
		{
			get { return pass ?? new Event(); }
		}
	}

	public class WWW
	{
		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString(s.Replace("+", " "));
		}
	}

	// no Java here: the calls are recorded
	public class AndroidJavaObject
	{
		public static readonly List<string> calls = new List<string>();

		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			calls.Add(className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}

namespace UnityEngine.CrashLog
{
	// Stand-in for Unity's CrashReporting: no crash service here; the initialisation is accepted
	public static class CrashReporting
	{
		public static void Init(string projectId, string version, string userId)
		{
		}
	}
}

namespace UnityEngine.Assertions
{
	// Stand-in for Unity's Assertions namespace: the game imports it and calls nothing from it
	static class Unused
	{
	}
}

namespace UnityEngine.SceneManagement
{
	// Stand-in for Unity's SceneManagement namespace: the game imports it and calls nothing from it (the game's own SceneManager is used)
	static class Unused
	{
	}
}
