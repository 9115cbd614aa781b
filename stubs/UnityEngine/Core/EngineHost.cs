// Stand-in for the part of Unity that runs the game: the host (the Player, tests) builds scenes, runs frames and resets the engine here.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		// set by the host: builds the named scene's root objects (called by Application.LoadLevel*)
		public static Action<string> SceneBuilder;

		// set by the host (optional): fills the placeholder prefab that Resources.Load makes for a path with no file,
		// as the prefab file would hold it; called once per path, before the game gets the placeholder
		public static Action<string, GameObject> PrefabBuilder;

		// set by the host (optional): called for each component added to a placeholder object (its fields filled), before
		// its Awake, so the host can add what the prefab or scene file holds beside it
		public static Action<Component> PlaceholderBuilder;

		// folder Resources.Load reads
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

		// a root object of the scene: components added while inactive, serialized fields filled, then activated (Awake, OnEnable)
		public static GameObject BuildSceneObject(string name, params Type[] components)
		{
			GameObject go = new GameObject(name, false, true);
			go.SetActiveQuietly(false);
			foreach (Type t in components) {
				go.AddComponent(t);
			}
			Placeholders.FillAll(go.components.ToArray());
			go.SetActive(true);
			return go;
		}

		// one frame: Time.deltaTime = 1/30 s times Time.timeScale
		public static void Step()
		{
			PlayerLoop.Frame();
		}

		// a tap (a touch on a button, a typed value): one frame in which the action runs after the Updates, as the event
		// system's, so that the frame's coroutines and end-of-frame work follow it; no action: a touch on the screen
		// outside any button, a MouseDown in that frame's OnGUI pass
		public static void Tap(Action action)
		{
			PlayerLoop.tap = action;
			PlayerLoop.touch = action == null;
			Step();
		}

		// frames until that much simulated time has passed
		public static void Run(float seconds)
		{
			double end = Time.clock + seconds - 1E-06;
			int limit = (int)(seconds * 30f * 10f) + 1;
			for (int i = 0; i < limit && Time.clock < end; i++) {
				Step();
			}
		}

		// frames, with a short real sleep, while a coroutine waits on a WaitUntil (outside work such as a request in flight);
		// false if it still waits after maxRealSeconds
		public static bool RunWhileWaiting(float maxRealSeconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (Coroutines.AnyWaitingUntil(false)) {
				if (watch.Elapsed.TotalSeconds > maxRealSeconds) {
					return false;
				}
				// up to one frame of real time for the outside work, so simulated time does not run ahead of it
				Stopwatch frame = Stopwatch.StartNew();
				while (Coroutines.AnyWaitingUntil(true) && frame.Elapsed.TotalSeconds < Time.FrameSeconds) {
					Thread.Sleep(1);
				}
				Step();
			}
			return true;
		}

		// destroys every object and clears scenes, time, coroutines, loaded resources and log listeners
		public static void Reset()
		{
			foreach (GameObject go in GameObject.SceneObjects()) {
				if ((object)go.transform.parent == null) {
					PlayerLoop.DestroyNow(go);
				}
			}
			GameObject.all.Clear();
			Coroutines.Clear();
			PlayerLoop.Reset();
			SceneLoader.Reset();
			Resources.Reset();
			Application.Reset();
			Time.Reset();
			Screen.Reset();
			AndroidJavaObject.calls.Clear();
			Random.generator = new System.Random(12345);
		}
	}
}
