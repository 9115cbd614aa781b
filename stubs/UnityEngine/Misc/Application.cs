// Stand-in for Unity's Application: data folder, URLs opened (recorded), frame rate, quit flag, log event and the scene loading calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static string dataPath;

		// URLs the game asked to open, in order (no browser here)
		public static readonly List<string> openedURLs = new List<string>();

		public static bool quitRequested;

		public static int targetFrameRate = -1;

		public static bool isPlaying
		{
			get { return true; }
		}

		// a folder under the user's data folder; the host may set another before the game reads it
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) {
					dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Moefan");
				}
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		public static string loadedLevelName
		{
			get { return SceneLoader.loadedName; }
		}

		public static int loadedLevel
		{
			get { return SceneLoader.IndexOf(SceneLoader.loadedName); }
		}

		public static void LoadLevel(string name)
		{
			SceneLoader.Load(name, false);
		}

		public static void LoadLevel(int index)
		{
			SceneLoader.Load(SceneLoader.NameOf(index), false);
		}

		public static void LoadLevelAdditive(string name)
		{
			SceneLoader.Load(name, true);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return SceneLoader.LoadAsync(name);
		}

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			quitRequested = true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) {
				handler(condition, stackTrace, type);
			}
		}

		internal static void Reset()
		{
			logMessageReceived = null;
			openedURLs.Clear();
			quitRequested = false;
			targetFrameRate = -1;
		}
	}

	// Stand-in for Unity's AsyncOperation: a scene load that progresses over frames and waits for allowSceneActivation.
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;

		public bool allowSceneActivation = true;

		public float progress { get; internal set; }

		public bool isDone { get; internal set; }
	}

	// loads scenes: the host builds them (EngineHost.SceneBuilder); a load asked for during a frame happens at its end
	static class SceneLoader
	{
		internal static string loadedName = "";
		static readonly List<string> names = new List<string>();
		static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		static readonly List<KeyValuePair<string, bool>> pending = new List<KeyValuePair<string, bool>>();

		internal static int IndexOf(string name)
		{
			if (!names.Contains(name)) {
				names.Add(name);
			}
			return names.IndexOf(name);
		}

		internal static string NameOf(int index)
		{
			return names[index];
		}

		internal static void Load(string name, bool additive)
		{
			pending.Add(new KeyValuePair<string, bool>(name, additive));
			if (!PlayerLoop.inFrame) {
				LoadPending();
			}
		}

		static bool loading;

		internal static void LoadPending()
		{
			// a load asked for while a scene is being built waits for that build to end
			if (loading) {
				return;
			}
			loading = true;
			try {
				LoadAll();
			} finally {
				loading = false;
			}
		}

		static void LoadAll()
		{
			while (pending.Count > 0) {
				KeyValuePair<string, bool> next = pending[0];
				pending.RemoveAt(0);
				if (!next.Value) {
					foreach (GameObject go in GameObject.SceneObjects()) {
						if ((object)go.transform.parent == null && !go.keptOnLoad) {
							PlayerLoop.DestroyNow(go);
						}
					}
					loadedName = next.Key;
				}
				IndexOf(next.Key);
				if (EngineHost.SceneBuilder != null) {
					EngineHost.SceneBuilder(next.Key);
				}
			}
		}

		internal static AsyncOperation LoadAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			op.sceneName = name;
			operations.Add(op);
			return op;
		}

		// each frame an async load goes a step on; it stops at 0.9 until allowSceneActivation
		internal static void UpdateOperations()
		{
			foreach (AsyncOperation op in new List<AsyncOperation>(operations)) {
				op.progress = Math.Min(0.9f, op.progress + 0.3f);
				if (op.progress >= 0.9f && op.allowSceneActivation) {
					operations.Remove(op);
					Load(op.sceneName, false);
					op.progress = 1f;
					op.isDone = true;
				}
			}
		}

		internal static void Reset()
		{
			loadedName = "";
			operations.Clear();
			pending.Clear();
			loading = false;
		}
	}
}
