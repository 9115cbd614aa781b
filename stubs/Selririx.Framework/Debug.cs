// Replacement for the maker's log wrapper Selririx.Debug (game files under Selririx.* reach it as Debug, with or without `using UnityEngine`): hands each log on to UnityEngine.Debug.
using System;

namespace Selririx
{
	public static class Debug
	{
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void LogException(Exception exception, UnityEngine.Object context)
		{
			UnityEngine.Debug.LogException(exception, context);
		}
	}
}
