// Stand-in for iTween (global namespace): Hashtable-driven tweens of position, scale, rotation, colour and values on the engine clock.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	public enum EaseType
	{
		easeInOutQuad = 2,
		easeInQuart = 6,
		easeOutQuint = 10,
		easeInSine = 12,
		easeInOutSine = 14,
		easeOutExpo = 16,
		linear = 21
	}

	public enum LoopType
	{
		none = 0,
		pingPong = 2
	}

	public static class Defaults
	{
		public static EaseType easeType = EaseType.easeOutExpo;
	}

	private static readonly List<iTween> tweens = new List<iTween>();
	private static bool hooked;
	private static GameObject cameraFade;

	private readonly GameObject gameObject;
	private readonly Hashtable args;
	private readonly string type;
	private readonly string method;
	private readonly string name;
	private readonly float time;
	private readonly EaseType easeType;
	private readonly LoopType loopType;
	private readonly bool isLocal;
	private readonly bool useRealTime;
	private bool isRunning;
	private bool reverse;
	private bool disposed;
	private float runningTime;
	private float percentage;
	// Sets the tweened property for a percentage of the run (0..1); made by GenerateTargets when the tween starts.
	private Action<float> apply;

	private iTween(GameObject target, Hashtable args)
	{
		gameObject = target;
		this.args = args;
		type = (string)args["type"];
		method = (string)args["method"];
		name = args["name"] as string;
		time = args.Contains("time") ? (float)args["time"] : 1f;
		easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : Defaults.easeType;
		loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		isLocal = args.Contains("islocal") && (bool)args["islocal"];
		useRealTime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
	}

	// ---------- the calls the game makes ----------

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length - 1; i += 2)
			table.Add(args[i], args[i + 1]);
		return table;
	}

	// iTween warms itself up on the object here; nothing needs warming in this stand-in.
	public static void Init(GameObject target)
	{
		Hook();
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		args["type"] = "move";
		args["method"] = "to";
		Launch(target, args);
	}

	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		MoveFrom(target, Hash("position", position, "time", time));
	}

	// Puts the object at the given position now and moves it back to where it was.
	public static void MoveFrom(GameObject target, Hashtable args)
	{
		if (Missing(target, "MoveFrom"))
			return;
		args = CleanArgs(args);
		bool local = args.Contains("islocal") && (bool)args["islocal"];
		Transform tr = target.transform;
		Vector3 original = local ? tr.localPosition : tr.position;
		Vector3 from = ReadVector(args, "position", original, t => t.position);
		if (local)
			tr.localPosition = from;
		else
			tr.position = from;
		args["position"] = original;
		args["type"] = "move";
		args["method"] = "to";
		Launch(target, args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		args["type"] = "scale";
		args["method"] = "to";
		Launch(target, args);
	}

	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		ScaleFrom(target, Hash("scale", scale, "time", time));
	}

	// Gives the object the given scale now and scales it back to what it was.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		if (Missing(target, "ScaleFrom"))
			return;
		args = CleanArgs(args);
		Transform tr = target.transform;
		Vector3 original = tr.localScale;
		tr.localScale = ReadVector(args, "scale", original, t => t.localScale);
		args["scale"] = original;
		args["type"] = "scale";
		args["method"] = "to";
		Launch(target, args);
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time)
	{
		Hashtable args = CleanArgs(Hash("rotation", rotation, "time", time));
		args["type"] = "rotate";
		args["method"] = "to";
		Launch(target, args);
	}

	public static void ColorTo(GameObject target, Color color, float time)
	{
		ColorTo(target, Hash("color", color, "time", time));
	}

	// Tints the object's SpriteRenderer (or its renderer's material) and, unless "includechildren" is false, its children's.
	public static void ColorTo(GameObject target, Hashtable args)
	{
		if (Missing(target, "ColorTo"))
			return;
		args = CleanArgs(args);
		if (!args.Contains("includechildren") || (bool)args["includechildren"])
		{
			foreach (Transform child in target.transform)
			{
				Hashtable copy = (Hashtable)args.Clone();
				copy["ischild"] = true;
				ColorTo(child.gameObject, copy);
			}
		}
		if (!args.Contains("easetype"))
			args.Add("easetype", EaseType.linear);
		args["type"] = "color";
		args["method"] = "to";
		Launch(target, args);
	}

	public static void FadeTo(GameObject target, float alpha, float time)
	{
		FadeTo(target, Hash("alpha", alpha, "time", time));
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		if (args.Contains("amount"))
		{
			args["alpha"] = args["amount"];
			args.Remove("amount");
		}
		ColorTo(target, args);
	}

	public static void FadeFrom(GameObject target, float alpha, float time)
	{
		ColorFrom(target, CleanArgs(Hash("alpha", alpha, "time", time)));
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		ShakePosition(target, Hash("amount", amount, "time", time));
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		args["type"] = "shake";
		args["method"] = "position";
		Launch(target, args);
	}

	public static void ShakeScale(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		args["type"] = "shake";
		args["method"] = "scale";
		Launch(target, args);
	}

	// Runs a float from "from" to "to", handing each value to the "onupdate" callback.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
		{
			Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.  The supplied 'onupdate' callback must accept a single argument that is the same type as the supplied 'from' and 'to' properties!");
			return;
		}
		if (!(args["from"] is float) || !(args["to"] is float))
		{
			Debug.LogError("iTween Error: ValueTo() only works with interpolating floats in this stand-in!");
			return;
		}
		args["type"] = "value";
		args["method"] = "float";
		if (!args.Contains("easetype"))
			args.Add("easetype", EaseType.linear);
		Launch(target, args);
	}

	// Adds the full-screen fade object (transparent black) that CameraFadeTo fades.
	public static GameObject CameraFadeAdd()
	{
		if (cameraFade != null)
			return null;
		cameraFade = new GameObject("iTween Camera Fade");
		cameraFade.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
		return cameraFade;
	}

	public static void CameraFadeTo(Hashtable args)
	{
		if (cameraFade != null)
			FadeTo(cameraFade, args);
		else
			Debug.LogError("iTween Error: You must first add a camera fade object with CameraFadeAdd() before atttempting to use camera fading.");
	}

	public static void CameraFadeDestroy()
	{
		if (cameraFade != null)
			UnityEngine.Object.Destroy(cameraFade);
		cameraFade = null;
	}

	public static void Stop()
	{
		foreach (iTween t in tweens.ToArray())
			t.Dispose();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in tweens.ToArray())
			if (ReferenceEquals(t.gameObject, target))
				t.Dispose();
	}

	public static void StopByName(string name)
	{
		foreach (iTween t in tweens.ToArray())
			if (t.name == name)
				t.Dispose();
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween t in tweens.ToArray())
			if (ReferenceEquals(t.gameObject, target) && t.name == name)
				t.Dispose();
	}

	// ---------- running ----------

	private static void Hook()
	{
		if (hooked)
			return;
		hooked = true;
		Engine.FrameTick += Update;
		Engine.Resetting += () =>
		{
			tweens.Clear();
			cameraFade = null;
			Defaults.easeType = EaseType.easeOutExpo;
		};
	}

	private static bool Missing(GameObject target, string call)
	{
		if (target != null)
			return false;
		Debug.LogError("[iTween] " + call + " on a missing GameObject: ignored");
		return true;
	}

	private static void Launch(GameObject target, Hashtable args)
	{
		if (Missing(target, (string)args["type"] + " " + (string)args["method"]))
			return;
		Hook();
		tweens.Add(new iTween(target, args));
	}

	// Lower-case keys; ints and doubles become floats (as iTween's CleanArgs does).
	private static Hashtable CleanArgs(Hashtable args)
	{
		Hashtable clean = new Hashtable(args.Count);
		foreach (DictionaryEntry item in args)
		{
			object value = item.Value;
			if (value is int)
				value = (float)(int)value;
			else if (value is double)
				value = (float)(double)value;
			clean[item.Key.ToString().ToLower()] = value;
		}
		return clean;
	}

	private static void Update()
	{
		if (tweens.Count == 0)
			return;
		foreach (iTween t in tweens.ToArray())
		{
			if (t.disposed)
				continue;
			if (t.gameObject == null)
			{
				// the object went with its tween: nothing fires
				t.Dispose();
				continue;
			}
			if (!t.gameObject.activeInHierarchy)
				continue;
			try
			{
				t.Step();
			}
			catch (Exception e)
			{
				Debug.LogError("[iTween] " + t.type + " " + t.method + " on " + t.gameObject.name + " failed: " + e);
				t.Dispose();
			}
		}
	}

	// One frame of iTween's Update: start (first frame), then apply and advance, or complete once the run is over.
	private void Step()
	{
		if (!isRunning)
		{
			TweenStart();
			if (disposed)
				return;
		}
		if (reverse ? percentage > 0f : percentage < 1f)
		{
			apply(percentage);
			CallBack("onupdate");
			runningTime += useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
			float run = time > 0f ? runningTime / time : 1f;
			percentage = reverse ? 1f - run : run;
			return;
		}
		isRunning = false;
		percentage = percentage > 0.5f ? 1f : 0f;
		apply(percentage);
		if (type == "value")
			CallBack("onupdate");
		if (loopType == LoopType.none)
			Dispose();
		else
		{
			// pingPong: run back the other way from the next frame
			reverse = !reverse;
			runningTime = 0f;
			isRunning = true;
		}
		CallBack("oncomplete");
	}

	private void TweenStart()
	{
		ConflictCheck();
		if (disposed)
			return;
		GenerateTargets();
		isRunning = true;
	}

	// A newer tween of the same kind on the same object replaces a running one, unless it asks exactly the same (then it is dropped).
	private void ConflictCheck()
	{
		foreach (iTween item in tweens.ToArray())
		{
			if (!ReferenceEquals(item.gameObject, gameObject) || item.disposed)
				continue;
			if (item.type == "value")
				return;
			if (item == this || !item.isRunning || item.type != type)
				continue;
			if (item.method != method)
				return;
			if (item.args.Count != args.Count)
			{
				item.Dispose();
				return;
			}
			foreach (DictionaryEntry prop in args)
			{
				if (!item.args.Contains(prop.Key) || !Equals(item.args[prop.Key], prop.Value))
				{
					item.Dispose();
					return;
				}
			}
			Dispose();
			return;
		}
	}

	private void GenerateTargets()
	{
		Transform tr = gameObject.transform;
		if (type == "move")
		{
			Vector3 from = isLocal ? tr.localPosition : tr.position;
			Vector3 to = ReadVector(args, "position", from, t => t.position);
			apply = p =>
			{
				Vector3 v = from + (to - from) * Ease(easeType, p);
				if (isLocal)
					tr.localPosition = v;
				else
					tr.position = v;
			};
		}
		else if (type == "scale")
		{
			Vector3 from = tr.localScale;
			Vector3 to = ReadVector(args, "scale", from, t => t.localScale);
			apply = p => tr.localScale = from + (to - from) * Ease(easeType, p);
		}
		else if (type == "rotate")
		{
			Vector3 from = isLocal ? tr.localEulerAngles : tr.eulerAngles;
			Vector3 to = ReadVector(args, "rotation", from, t => t.eulerAngles);
			to = new Vector3(Clerp(from.x, to.x), Clerp(from.y, to.y), Clerp(from.z, to.z));
			apply = p =>
			{
				Quaternion q = Quaternion.Euler(from + (to - from) * Ease(easeType, p));
				if (isLocal)
					tr.localRotation = q;
				else
					tr.rotation = q;
			};
		}
		else if (type == "color")
			GenerateColorTargets();
		else if (type == "value")
		{
			float from = (float)args["from"], to = (float)args["to"];
			apply = p => args["onupdateparams"] = p >= 1f ? to : from + (to - from) * Ease(easeType, p);
		}
		else if (type == "shake")
		{
			bool scale = method == "scale";
			Vector3 root = scale ? tr.localScale : isLocal ? tr.localPosition : tr.position;
			Vector3 amount = ReadVector(args, "amount", Vector3.zero, t => t.position);
			apply = p =>
			{
				float d = 1f - p;
				Vector3 v = root + new Vector3(UnityEngine.Random.Range(-amount.x * d, amount.x * d), UnityEngine.Random.Range(-amount.y * d, amount.y * d), UnityEngine.Random.Range(-amount.z * d, amount.z * d));
				if (scale)
					tr.localScale = v;
				else if (isLocal)
					tr.localPosition = v;
				else
					tr.position = v;
			};
		}
	}

	private void GenerateColorTargets()
	{
		SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if (sprite == null && renderer == null)
		{
			// an empty holder: nothing to tint
			apply = p => { };
			return;
		}
		Color from = sprite != null ? sprite.color : renderer.material.color;
		Color to = args.Contains("color") ? (Color)args["color"] : from;
		if (args.Contains("alpha"))
			to.a = (float)args["alpha"];
		apply = p =>
		{
			float k = Ease(easeType, p);
			Color c = new Color(from.r + (to.r - from.r) * k, from.g + (to.g - from.g) * k, from.b + (to.b - from.b) * k, from.a + (to.a - from.a) * k);
			if (sprite != null)
				sprite.color = c;
			else
				renderer.material.color = c;
		};
	}

	// Gives the object (and its children unless told not to) the given colour/alpha now and tints it back to what it was.
	private static void ColorFrom(GameObject target, Hashtable args)
	{
		if (Missing(target, "ColorFrom"))
			return;
		if (!args.Contains("includechildren") || (bool)args["includechildren"])
		{
			foreach (Transform child in target.transform)
			{
				Hashtable copy = (Hashtable)args.Clone();
				copy["ischild"] = true;
				ColorFrom(child.gameObject, copy);
			}
		}
		if (!args.Contains("easetype"))
			args.Add("easetype", EaseType.linear);
		SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
		Renderer renderer = target.GetComponent<Renderer>();
		if (sprite != null || renderer != null)
		{
			Color original = sprite != null ? sprite.color : renderer.material.color;
			Color from = args.Contains("color") ? (Color)args["color"] : original;
			if (args.Contains("alpha"))
			{
				from.a = (float)args["alpha"];
				args.Remove("alpha");
			}
			if (sprite != null)
				sprite.color = from;
			else
				renderer.material.color = from;
			args["color"] = original;
		}
		args["type"] = "color";
		args["method"] = "to";
		Launch(target, args);
	}

	// Calls the "onupdate"/"oncomplete" handler: a method name sent to the *target object (or the tweened one), or an Action<object>.
	private void CallBack(string callbackType)
	{
		if (!args.Contains(callbackType) || args.Contains("ischild"))
			return;
		object handler = args[callbackType];
		object param = args[callbackType + "params"];
		if (handler is string)
		{
			GameObject receiver = args.Contains(callbackType + "target") ? args[callbackType + "target"] as GameObject : gameObject;
			if (receiver != null)
				receiver.SendMessage((string)handler, param, SendMessageOptions.DontRequireReceiver);
		}
		else if (handler is Action<object>)
			((Action<object>)handler)(param);
		else
		{
			Debug.LogError("iTween Error: Callback method references must be passed as a String!");
			Dispose();
		}
	}

	private void Dispose()
	{
		disposed = true;
		isRunning = false;
		tweens.Remove(this);
	}

	private static Vector3 ReadVector(Hashtable args, string key, Vector3 current, Func<Transform, Vector3> ofTransform)
	{
		if (args.Contains(key))
		{
			object value = args[key];
			if (value is Transform)
				return ofTransform((Transform)value);
			if (value is Vector2)
				return (Vector2)value;
			return (Vector3)value;
		}
		if (args.Contains("x"))
			current.x = (float)args["x"];
		if (args.Contains("y"))
			current.y = (float)args["y"];
		if (args.Contains("z"))
			current.z = (float)args["z"];
		return current;
	}

	// The end angle that is reached from start the short way round.
	private static float Clerp(float start, float end)
	{
		if (end - start < -180f)
			return start + (360f - start) + end;
		if (end - start > 180f)
			return start - ((360f - end) + start);
		return end;
	}

	// Robert Penner's easing equations (normalised: 0..1 in, 0..1 out).
	private static float Ease(EaseType ease, float p)
	{
		switch (ease)
		{
			case EaseType.easeInOutQuad:
				p *= 2f;
				if (p < 1f)
					return 0.5f * p * p;
				p--;
				return -0.5f * (p * (p - 2f) - 1f);
			case EaseType.easeInQuart:
				return p * p * p * p;
			case EaseType.easeOutQuint:
				p--;
				return p * p * p * p * p + 1f;
			case EaseType.easeInSine:
				return 1f - (float)Math.Cos(p * Math.PI / 2);
			case EaseType.easeInOutSine:
				return -0.5f * ((float)Math.Cos(Math.PI * p) - 1f);
			case EaseType.easeOutExpo:
				return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
			default:
				return p;
		}
	}
}
