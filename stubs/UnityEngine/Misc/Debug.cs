// Stand-in for Unity's Debug, LogType and the log events: one line on standard output per message, and Application.logMessageReceived raised.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Write(LogType.Log, message == null ? "Null" : message.ToString(), "");
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message == null ? "Null" : message.ToString(), "");
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message == null ? "Null" : message.ToString(), "");
		}

		public static void LogException(Exception exception)
		{
			// the line names where it was thrown
			string stackTrace = exception.StackTrace ?? "";
			string where = stackTrace.Split('\n')[0].Trim();
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (where.Length > 0 ? " (" + where + ")" : ""), stackTrace);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		static void Write(LogType type, string text, string stackTrace)
		{
			Console.WriteLine("[" + type + "] " + text.Replace("\r", "").Replace("\n", " | "));
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
