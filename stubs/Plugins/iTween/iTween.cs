// Stand-in for iTween: each tween is a component on its target that, after delay+time of simulated time, sets the final value and sends oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// The ease type is never read here, so values jump to the end without the curve the real
	/// iTween applies.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeOutQuart,
		easeOutQuint,
		easeInSine,
		easeInExpo,
		easeOutExpo,
		easeOutBounce,
		easeInOutBack,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	Hashtable args;
	Action finish;
	float delay;
	float time;
	float elapsed;
	bool looping;
	bool done;

	internal string tweenName;

	void Update()
	{
		if (done) {
			return;
		}
		// Time.deltaTime is always used, so an ignoretimescale argument has no effect, unlike in
		// the real iTween.
		elapsed += Time.deltaTime;
		// A looping tween never completes here: its final value is never set and oncomplete never
		// fires, while the real iTween keeps repeating the motion until it is stopped.
		if (looping || elapsed < delay + time) {
			return;
		}
		done = true;
		finish();
		Destroy(this);
		SendOnComplete();
	}

	void SendOnComplete()
	{
		if (!args.Contains("oncomplete")) {
			return;
		}
		GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
		if (receiver == null) {
			return;
		}
		string method = (string)args["oncomplete"];
		object parameter = args["oncompleteparams"];
		foreach (MonoBehaviour behaviour in receiver.GetComponents<MonoBehaviour>()) {
			MethodInfo info = FindMethod(behaviour.GetType(), method);
			if (info == null) {
				continue;
			}
			ParameterInfo[] parameters = info.GetParameters();
			object[] values = null;
			if (parameters.Length == 1) {
				values = new object[] { parameter != null || !parameters[0].HasDefaultValue ? parameter : parameters[0].DefaultValue };
			}
			try {
				info.Invoke(behaviour, values);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (MethodInfo info in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (info.Name == name && info.GetParameters().Length <= 1) {
					return info;
				}
			}
		}
		return null;
	}

	// ===============================================
	// 引数

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) {
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) {
			table.Add(args[i], args[i + 1]);
		}
		return table;
	}

	static Hashtable Clean(Hashtable args)
	{
		Hashtable cleaned = new Hashtable(args.Count);
		foreach (DictionaryEntry entry in args) {
			cleaned[((string)entry.Key).ToLower()] = entry.Value;
		}
		return cleaned;
	}

	static float Float(Hashtable args, string key, float defaultValue)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : defaultValue;
	}

	static Vector3 Vector(Hashtable args, string key, Vector3 current)
	{
		if (args.Contains(key)) {
			object value = args[key];
			Transform t = value as Transform;
			return t != null ? t.position : (Vector3)value;
		}
		return new Vector3(Float(args, "x", current.x), Float(args, "y", current.y), Float(args, "z", current.z));
	}

	static void Launch(GameObject target, Hashtable args, Action finish)
	{
		args = Clean(args);
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.finish = finish;
		tween.delay = Float(args, "delay", 0f);
		tween.time = Float(args, "time", 1f);
		tween.tweenName = (string)args["name"];
		object loop = args["looptype"];
		tween.looping = loop != null && loop.ToString() != LoopType.none.ToString();
	}

	// ===============================================
	// 位置

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		Transform t = target.transform;
		bool isLocal = a.Contains("islocal") && (bool)a["islocal"];
		Vector3 current = isLocal ? t.localPosition : t.position;
		Vector3 final = current;
		if (a.Contains("path")) {
			Vector3[] path = a["path"] as Vector3[];
			Transform[] transforms = a["path"] as Transform[];
			if (path != null && path.Length > 0) {
				final = path[path.Length - 1];
			} else if (transforms != null && transforms.Length > 0) {
				final = transforms[transforms.Length - 1].position;
			}
		} else if (a.Contains("position") || a.Contains("x") || a.Contains("y") || a.Contains("z")) {
			final = Vector(a, "position", current);
		}
		Launch(target, a, () => {
			if (isLocal) {
				t.localPosition = final;
			} else {
				t.position = final;
			}
		});
	}

	public static void MoveAdd(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		Transform t = target.transform;
		Vector3 amount = Vector(a, "amount", Vector3.zero);
		Launch(target, a, () => t.position = t.position + t.rotation * amount);
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		MoveAdd(target, args);
	}

	// ===============================================
	// 拡大率

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		Transform t = target.transform;
		Vector3 final = ScaleValue(a, t.localScale);
		Launch(target, a, () => t.localScale = final);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		Transform t = target.transform;
		Vector3 original = t.localScale;
		t.localScale = ScaleValue(a, original);
		Launch(target, a, () => t.localScale = original);
	}

	static Vector3 ScaleValue(Hashtable a, Vector3 current)
	{
		if (a.Contains("scale")) {
			Transform t = a["scale"] as Transform;
			return t != null ? t.localScale : (Vector3)a["scale"];
		}
		return new Vector3(Float(a, "x", current.x), Float(a, "y", current.y), Float(a, "z", current.z));
	}

	// ===============================================
	// 色

	public static void ColorTo(GameObject target, Color color, float time)
	{
		ColorTo(target, Hash("color", color, "time", time));
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		List<ColorHolder> holders = ColorHolders(target, a);
		List<Color> finals = holders.ConvertAll(h => ColorValue(a, h.Get()));
		Launch(target, a, () => SetColors(holders, finals));
	}

	public static void ColorFrom(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		List<ColorHolder> holders = ColorHolders(target, a);
		List<Color> originals = holders.ConvertAll(h => h.Get());
		SetColors(holders, holders.ConvertAll(h => ColorValue(a, h.Get())));
		Launch(target, a, () => SetColors(holders, originals));
	}

	public static void FadeTo(GameObject target, float alpha, float time)
	{
		FadeTo(target, Hash("alpha", alpha, "time", time));
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		ColorTo(target, FadeArgs(args));
	}

	public static void FadeFrom(GameObject target, Hashtable args)
	{
		ColorFrom(target, FadeArgs(args));
	}

	static Hashtable FadeArgs(Hashtable args)
	{
		Hashtable a = Clean(args);
		a["a"] = a.Contains("alpha") ? a["alpha"] : a["amount"];
		a.Remove("color");
		return a;
	}

	static Color ColorValue(Hashtable a, Color current)
	{
		Color c = a.Contains("color") ? (Color)a["color"] : current;
		return new Color(Float(a, "r", c.r), Float(a, "g", c.g), Float(a, "b", c.b), Float(a, "a", c.a));
	}

	static void SetColors(List<ColorHolder> holders, List<Color> colors)
	{
		for (int i = 0; i < holders.Count; i++) {
			holders[i].Set(colors[i]);
		}
	}

	class ColorHolder
	{
		public Func<Color> Get;
		public Action<Color> Set;
	}

	// 色を持つもの: SpriteRenderer の色、その他の Renderer のマテリアルの色 (includechildren が false でなければ子孫も)
	static List<ColorHolder> ColorHolders(GameObject target, Hashtable a)
	{
		bool includeChildren = !a.Contains("includechildren") || (bool)a["includechildren"];
		Renderer[] renderers = includeChildren ? target.GetComponentsInChildren<Renderer>(true) : target.GetComponents<Renderer>();
		List<ColorHolder> holders = new List<ColorHolder>();
		foreach (Renderer renderer in renderers) {
			SpriteRenderer sprite = renderer as SpriteRenderer;
			Renderer r = renderer;
			if (sprite != null) {
				holders.Add(new ColorHolder { Get = () => sprite.color, Set = c => sprite.color = c });
			} else if (r.material != null) {
				// Only renderers are colored here. The real iTween also tints lights and legacy
				// GUI text and textures.
				holders.Add(new ColorHolder { Get = () => r.material.GetColor("_Color"), Set = c => r.material.SetColor("_Color", c) });
			}
		}
		return holders;
	}

	// ===============================================
	// 揺れ (終われば元の位置・回転のまま)

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		ShakePosition(target, Hash("amount", amount, "time", time));
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		// The target is left untouched and the tween only waits out delay+time before oncomplete,
		// whereas the real iTween shakes it by the amount.
		Launch(target, args, () => { });
	}

	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, () => { });
	}

	// ===============================================
	// 停止

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.Cancel();
		}
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in FindObjectsOfType<iTween>()) {
			if (tween.tweenName == name) {
				tween.Cancel();
			}
		}
	}

	void Cancel()
	{
		done = true;
		Destroy(this);
	}
}
