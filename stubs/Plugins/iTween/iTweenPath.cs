// Stand-in for iTween's path component (iTweenPath): named node lists that iTween.MoveTo can follow.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable()
	{
		paths[pathName.ToLower()] = this;
	}

	void OnDisable()
	{
		iTweenPath registered;
		if (paths.TryGetValue(pathName.ToLower(), out registered) && registered == this) {
			paths.Remove(pathName.ToLower());
		}
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && paths.TryGetValue(requestedName.ToLower(), out path) && path != null) {
			return path.nodes.ToArray();
		}
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
