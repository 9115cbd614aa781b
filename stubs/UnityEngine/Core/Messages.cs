// Stand-in for Unity's message dispatch: methods such as Awake or Update found by name (private too), cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!cache.TryGetValue(type, out methods)) {
				methods = new Dictionary<string, MethodInfo>();
				cache[type] = methods;
			}
			MethodInfo method;
			if (!methods.TryGetValue(name, out method)) {
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method != null) {
						break;
					}
				}
				methods[name] = method;
			}
			return method;
		}

		internal static bool Has(Component c, string name)
		{
			return Find(c.GetType(), name) != null;
		}

		// calls the message if the component has it; an exception is logged as Unity does, and the loop goes on
		internal static object Call(Component c, string name)
		{
			MethodInfo method = Find(c.GetType(), name);
			if (method == null) {
				return null;
			}
			try {
				return method.Invoke(c, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return null;
		}
	}
}
