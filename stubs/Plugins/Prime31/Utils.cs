// Stand-in for Prime31's Utils: logObject writes an object (lists item by item) to the log.
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			IEnumerable items = obj as IEnumerable;
			if (items != null && !(obj is string)) {
				foreach (object item in items) {
					Debug.Log(item);
				}
				return;
			}
			Debug.Log(obj);
		}
	}
}
