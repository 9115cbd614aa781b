// Stand-in for Unity's player loop: Awake/OnEnable on activation, Start before the first Update, Update, the host's tap, coroutines, OnGUI, Destroy at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	static class PlayerLoop
	{
		class PendingDestroy
		{
			internal Object target;
			internal double time;
		}

		static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();

		internal static bool inFrame;

		// the host's tap for the next frame: run after the Updates, as the event system's, before the frame's coroutines;
		// a touch on the screen outside any button is seen by the frame's OnGUI pass
		internal static Action tap;
		internal static bool touch;

		internal static void Reset()
		{
			pendingDestroys.Clear();
			inFrame = false;
			tap = null;
			touch = false;
		}

		// a component was added: Awake and OnEnable if its object is active
		internal static void Added(Component c)
		{
			if (c.gameObject.activeInHierarchy) {
				Wake(c);
			}
		}

		static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || c.destroyed) {
				return;
			}
			if (!mb.awoken) {
				mb.awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) {
				Messages.Call(mb, "OnEnable");
			}
		}

		// the object's activeInHierarchy may have changed (SetActive, SetParent): wake or put to sleep its tree
		internal static void ActiveChanged(GameObject go, bool before)
		{
			bool after = go.activeInHierarchy;
			if (before == after) {
				return;
			}
			Walk(go, after, true);
		}

		// the root's own flag has just changed; below it, objects switched off themselves are left alone
		static void Walk(GameObject go, bool activating, bool root)
		{
			if (!root && !go.activeSelf) {
				return;
			}
			foreach (Component c in new List<Component>(go.components)) {
				if (activating) {
					Wake(c);
				} else {
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && mb.awoken) {
						Coroutines.StopAll(mb);
						if (mb.enabled) {
							Messages.Call(mb, "OnDisable");
						}
					}
				}
			}
			foreach (Transform child in new List<Transform>(go.transform.children)) {
				Walk(child.gameObject, activating, false);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || (object)mb.gameObject == null || !mb.gameObject.activeInHierarchy) {
				return;
			}
			if (!mb.awoken) {
				Wake(mb);
				return;
			}
			Messages.Call(mb, mb.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			PendingDestroy p = new PendingDestroy();
			p.target = obj;
			p.time = Time.clock + delay;
			pendingDestroys.Add(p);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null) {
				if (go.activeInHierarchy) {
					Walk(go, false, true);
				}
				Tear(go);
				if ((object)go.transform.parent != null) {
					go.transform.parent.children.Remove(go.transform);
				}
				return;
			}
			Component c = obj as Component;
			if ((object)c != null) {
				if (c is Transform) {
					DestroyNow(c.gameObject);
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.awoken) {
					Coroutines.StopAll(mb);
					if (mb.enabled && mb.gameObject.activeInHierarchy) {
						Messages.Call(mb, "OnDisable");
					}
					Messages.Call(mb, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			obj.destroyed = true;
		}

		static void Tear(GameObject go)
		{
			foreach (Transform child in new List<Transform>(go.transform.children)) {
				Tear(child.gameObject);
			}
			foreach (Component c in new List<Component>(go.components)) {
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.awoken) {
					Messages.Call(mb, "OnDestroy");
				}
			}
			foreach (Component c in go.components) {
				c.destroyed = true;
			}
			go.destroyed = true;
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.SceneObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go.components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && mb.enabled && mb.awoken) {
						list.Add(mb);
					}
				}
			}
			return list;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		internal static void StartPending()
		{
			for (int pass = 0; pass < 10; pass++) {
				bool any = false;
				foreach (MonoBehaviour mb in Running()) {
					if (mb.started || !Runs(mb)) {
						continue;
					}
					mb.started = true;
					any = true;
					object r = Messages.Call(mb, "Start");
					if (r is System.Collections.IEnumerator) {
						mb.StartCoroutine((System.Collections.IEnumerator)r);
					}
				}
				if (!any) {
					break;
				}
			}
		}

		// one frame
		internal static void Frame()
		{
			inFrame = true;
			try {
				Time.Advance();
				SceneLoader.UpdateOperations();
				StartPending();
				// Unity also calls FixedUpdate and LateUpdate every frame, but this loop never
				// calls them.
				List<MonoBehaviour> running = Running();
				foreach (MonoBehaviour mb in running) {
					if (mb.started && Runs(mb)) {
						Messages.Call(mb, "Update");
					}
				}
				if (tap != null) {
					Action action = tap;
					tap = null;
					action();
				}
				Coroutines.Resume(false);
				// the OnGUI pass (nothing drawn): a MouseDown for the host's touch, else a Repaint
				Event.pass = new Event();
				Event.pass.type = touch ? EventType.MouseDown : EventType.Repaint;
				touch = false;
				// Unity calls OnGUI several times a frame, with a Layout event before each other
				// event, but this stub calls it once per frame and sends no Layout event.
				foreach (MonoBehaviour mb in running) {
					if (mb.started && Runs(mb)) {
						Messages.Call(mb, "OnGUI");
					}
				}
				Event.pass = null;
				Coroutines.Resume(true);
				foreach (PendingDestroy p in new List<PendingDestroy>(pendingDestroys)) {
					if (p.time <= Time.clock + 1E-06) {
						pendingDestroys.Remove(p);
						DestroyNow(p.target);
					}
				}
			} finally {
				inFrame = false;
			}
			SceneLoader.LoadPending();
		}
	}
}
