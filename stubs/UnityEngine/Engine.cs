// Stand-in for Unity's engine (UnityEngine): the player loop. Lifecycle messages, frames on a fixed step, coroutines, Invoke,
// Destroy at the end of the frame, Instantiate by copying the object tree, scene loading answered by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Unscaled length of one frame (the loop does not follow the wall clock, so a run is repeatable).</summary>
		public static float FrameStep = 1f / 60f;
		/// <summary>Raised once a frame after Update and coroutines, before LateUpdate (tween stand-ins advance here).</summary>
		public static event Action FrameTick;
		/// <summary>Raised by Reset(): stand-ins clear their static state.</summary>
		public static event Action Resetting;
		/// <summary>Set by the host: builds the scene with the given build index (0 boot, 1 game) when the game asks for it.</summary>
		public static Action<int> SceneBuilder;
		/// <summary>Scene names in build order, for Application.LoadLevel(string).</summary>
		public static List<string> SceneNames = new List<string>();

		internal static int frame;
		internal static int ActiveSceneIndex;
		internal static bool BuildingAsset;
		private static int building;
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<GameObject> builtDuringBuild = new List<GameObject>();
		private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		private static readonly List<Object> pendingDestroys = new List<Object>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		/// <summary>Every live component, in the order it was made; the per-frame messages go to those whose type has the method.</summary>
		internal static readonly List<Component> components = new List<Component>();
		private static readonly Dictionary<string, List<KeyValuePair<MonoBehaviour, MethodInfo>>> receivers = new Dictionary<string, List<KeyValuePair<MonoBehaviour, MethodInfo>>>();
		private static int pendingScene = -1;
		private static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();

		private class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float at;
			public float repeat;
		}

		// ---------- running the loop ----------

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Step();
		}

		public static void Seconds(float s)
		{
			int n = Mathf.CeilToInt(s / FrameStep - 0.0001f);
			Frames(Math.Max(n, 1));
		}

		public static void Step()
		{
			frame++;
			Time.frameUnscaledDelta = FrameStep;
			Time.unscaledNow += FrameStep;
			Time.timeNow += FrameStep * Time.scale;
			RunStarts();
			int guard = 0;
			while (Time.fixedNow + Time.fixedStep <= Time.timeNow + 1e-6f && guard++ < 50)
			{
				Time.fixedNow += Time.fixedStep;
				Time.inFixed = true;
				try
				{
					CallOnAll("FixedUpdate");
					Physics2D.Step(Time.fixedStep);
				}
				finally
				{
					Time.inFixed = false;
				}
			}
			RunStarts();
			CallOnAll("Update");
			RunInvokes();
			ResumeCoroutines(false);
			RunLater();
			if (FrameTick != null)
				FrameTick();
			CallOnAll("LateUpdate");
			ResumeCoroutines(true);
			RunTimedDestroys();
			ProcessDestroys();
			Input.EndFrame();
			if (pendingScene >= 0)
			{
				int s = pendingScene;
				pendingScene = -1;
				LoadSceneNow(s);
			}
			AsyncOperation.Tick();
		}

		/// <summary>Clears every object, clock, input and stand-in state: a fresh engine, as at a new start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			components.Clear();
			receivers.Clear();
			builtDuringBuild.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			invokes.Clear();
			timedDestroys.Clear();
			pendingDestroys.Clear();
			later.Clear();
			pendingScene = -1;
			building = 0;
			BuildingAsset = false;
			frame = 0;
			ActiveSceneIndex = 0;
			Time.timeNow = Time.fixedNow = Time.unscaledNow = Time.frameUnscaledDelta = 0f;
			Time.scale = 1f;
			Time.fixedStep = 0.02f;
			Time.inFixed = false;
			Random.InitState(1);
			Input.ResetAll();
			Physics2D.ResetAll();
			AsyncOperation.ResetAll();
			Camera.ResetAll();
			PlayerPrefs.Reload();
			if (Resetting != null)
				Resetting();
		}

		// ---------- building scenes and prefabs ----------

		/// <summary>From here to EndBuild, new objects get no Awake/OnEnable: the builder wires them first, as a scene file does.</summary>
		public static void BeginBuild() { building++; }

		/// <summary>Awakes and enables, in creation order, every active object made since BeginBuild; Start runs on the next frame.</summary>
		public static void EndBuild()
		{
			if (--building > 0)
				return;
			building = 0;
			List<GameObject> made = new List<GameObject>(builtDuringBuild);
			builtDuringBuild.Clear();
			foreach (GameObject go in made)
				if (!go.isAsset && !go.destroyed && go.activeInHierarchy)
					foreach (Component c in new List<Component>(go.components))
						Activate(c);
		}

		/// <summary>Makes the object tree a prefab asset: never in the scene, never awake; Instantiate copies it into the scene.</summary>
		public static void MarkAsset(GameObject go)
		{
			go.isAsset = true;
			foreach (Transform t in go.transform.children)
				MarkAsset(t.gameObject);
		}

		public static bool IsAsset(GameObject go) { return go.isAsset; }

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (building > 0)
				builtDuringBuild.Add(go);
		}

		/// <summary>Every live object of the scene (not prefab assets), active or not, in creation order.</summary>
		public static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.isAsset && !go.destroyed)
					yield return go;
		}

		// ---------- lifecycle ----------

		internal static void Registered(Component c)
		{
			components.Add(c);
			receivers.Clear();
		}

		internal static void ComponentAdded(Component c)
		{
			Registered(c);
			GameObject go = c.gameObject;
			if (building > 0 || go.isAsset)
				return;
			if (go.activeInHierarchy)
				Activate(c);
		}

		private static readonly HashSet<Component> awoken = new HashSet<Component>();
		private static readonly HashSet<Component> enabledCalled = new HashSet<Component>();
		private static readonly HashSet<Component> started = new HashSet<Component>();

		private static void Activate(Component c)
		{
			if (c.destroyed || !(c is MonoBehaviour))
				return;
			MonoBehaviour mb = (MonoBehaviour)c;
			if (awoken.Add(c))
				CallMethod(mb, "Awake", null, false);
			if (c.destroyed || !mb.gameObject.activeInHierarchy)
				return;
			if (mb.enabledFlag && enabledCalled.Add(c))
				CallMethod(mb, "OnEnable", null, false);
			if (mb.enabledFlag && !started.Contains(c) && !pendingStart.Contains(mb))
				pendingStart.Add(mb);
		}

		private static void Deactivate(Component c)
		{
			if (!(c is MonoBehaviour))
				return;
			if (enabledCalled.Remove(c))
				CallMethod((MonoBehaviour)c, "OnDisable", null, false);
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			if (go.isAsset || building > 0)
				return;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go.transform, tree);
			foreach (GameObject g in tree)
			{
				if (g.activeInHierarchy != active)
					continue;
				foreach (Component c in new List<Component>(g.components))
				{
					if (active)
						Activate(c);
					else
					{
						Deactivate(c);
						if (c is MonoBehaviour)
							StopCoroutines((MonoBehaviour)c, x => true);
					}
				}
				Physics2D.ActiveChanged(g);
			}
		}

		private static void CollectTree(Transform t, List<GameObject> into)
		{
			into.Add(t.gameObject);
			foreach (Transform c in t.children)
				CollectTree(c, into);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is Collider2D && b.gameObject != null)
				Physics2D.ActiveChanged(b.gameObject);
			if (b.destroyed || b.gameObject == null || b.gameObject.isAsset || building > 0 || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabledFlag)
				Activate(b);
			else
				Deactivate(b);
		}

		private static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				List<MonoBehaviour> batch = new List<MonoBehaviour>(pendingStart);
				pendingStart.Clear();
				List<MonoBehaviour> notYet = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.destroyed || started.Contains(mb))
						continue;
					if (!mb.enabledFlag || !mb.gameObject.activeInHierarchy)
					{
						notYet.Add(mb);
						continue;
					}
					started.Add(mb);
					CallMethod(mb, "Start", null, false);
				}
				if (notYet.Count == batch.Count)
				{
					pendingStart.AddRange(notYet);
					break;
				}
				pendingStart.AddRange(notYet);
			}
		}

		private static void CallOnAll(string message)
		{
			List<KeyValuePair<MonoBehaviour, MethodInfo>> list;
			if (!receivers.TryGetValue(message, out list))
			{
				list = new List<KeyValuePair<MonoBehaviour, MethodInfo>>();
				foreach (Component c in components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					MethodInfo m = mb == null ? null : FindMethod(mb.GetType(), message);
					if (m != null && m.GetParameters().Length == 0)
						list.Add(new KeyValuePair<MonoBehaviour, MethodInfo>(mb, m));
				}
				receivers[message] = list;
			}
			foreach (KeyValuePair<MonoBehaviour, MethodInfo> r in list.ToArray())
			{
				MonoBehaviour mb = r.Key;
				if (mb.destroyed || !mb.enabledFlag || mb.gameObject.isAsset || !started.Contains(mb) || !mb.gameObject.activeInHierarchy)
					continue;
				Invoke(mb, r.Value, null, false, message);
			}
		}

		// ---------- messages ----------

		private static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methodCache.TryGetValue(type, out byName))
				methodCache[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (byName.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				if (found != null)
					break;
			}
			byName[name] = found;
			return found;
		}

		/// <summary>Calls a method by name with an optional argument, as Unity messages do; IEnumerator results start as coroutines unless asked for.</summary>
		internal static object CallMethod(MonoBehaviour target, string name, object arg, bool returnEnumerator)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			return m == null ? null : Invoke(target, m, arg, returnEnumerator, name);
		}

		private static object Invoke(MonoBehaviour target, MethodInfo m, object arg, bool returnEnumerator, string name)
		{
			object result;
			try
			{
				result = m.GetParameters().Length == 1 ? m.Invoke(target, new object[] { arg }) : m.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException, target);
				return null;
			}
			catch (ArgumentException e)
			{
				LogException(e, target);
				return null;
			}
			if (returnEnumerator)
				return result;
			if (result is IEnumerator)
				StartCoroutine(target, (IEnumerator)result, name);
			return result;
		}

		internal static bool HasMethod(MonoBehaviour target, string name) { return FindMethod(target.GetType(), name) != null; }

		internal static void LogException(Exception e, Object context)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + (context != null ? " (in " + context.GetType().Name + " on " + context.name + ")" : "") + "\n" + e.StackTrace);
		}

		/// <summary>Sends a message to every MonoBehaviour on the object; true when one of them has the method.</summary>
		public static bool Message(GameObject go, string methodName, object value)
		{
			bool any = false;
			if (go == null || go.destroyed)
				return false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || !HasMethod(mb, methodName))
					continue;
				any = true;
				CallMethod(mb, methodName, value, false);
			}
			return any;
		}

		// ---------- coroutines ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		private static void Advance(Coroutine co)
		{
			co.waitFor = null;
			co.resumeTime = -1f;
			co.resumeFrame = 0;
			co.atEndOfFrame = false;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e, co.owner);
					co.done = true;
					return;
				}
				if (co.done)
					return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
						co.done = true;
					continue;
				}
				object y = top.Current;
				if (y is CustomYieldInstruction)
				{
					if (!((CustomYieldInstruction)y).keepWaiting)
						continue;
					co.waitFor = y;
					return;
				}
				if (y is IEnumerator)
				{
					co.stack.Push((IEnumerator)y);
					continue;
				}
				if (y is Coroutine)
				{
					if (((Coroutine)y).done)
						continue;
					co.waitFor = y;
					return;
				}
				if (y is AsyncOperation)
				{
					co.waitFor = y;
					return;
				}
				if (y is WaitForSeconds)
				{
					co.resumeTime = Time.timeNow + ((WaitForSeconds)y).seconds;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					co.atEndOfFrame = true;
					return;
				}
				co.resumeFrame = frame + 1;
				return;
			}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.atEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (co.waitFor is Coroutine)
				return ((Coroutine)co.waitFor).done;
			if (co.waitFor is CustomYieldInstruction)
				return !((CustomYieldInstruction)co.waitFor).keepWaiting;
			if (co.waitFor is AsyncOperation)
				return ((AsyncOperation)co.waitFor).isDone;
			if (co.resumeTime >= 0f)
				return Time.timeNow >= co.resumeTime - 1e-5f;
			return frame >= co.resumeFrame;
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (Ready(co, endOfFrame))
					Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && which(co))
					co.done = true;
		}

		// ---------- answers of stand-in services ----------

		/// <summary>Runs a stand-in service's answer some frames later, as a native SDK calls back on a later frame.</summary>
		internal static void Later(int frames, Action step)
		{
			later.Add(new KeyValuePair<int, Action>(frame + frames, step));
		}

		private static void RunLater()
		{
			List<KeyValuePair<int, Action>> due = later.FindAll(s => s.Key <= frame);
			later.RemoveAll(s => s.Key <= frame);
			foreach (KeyValuePair<int, Action> step in due)
			{
				try
				{
					step.Value();
				}
				catch (Exception e)
				{
					LogException(e, null);
				}
			}
		}

		// ---------- Invoke ----------

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, at = Time.timeNow + time, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Exists(i => i.target == (object)target && i.method == method);
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.ToArray())
			{
				if (!invokes.Contains(i))
					continue;
				if (i.target.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				if (Time.timeNow + 1e-5f < i.at)
					continue;
				if (i.repeat > 0f)
					i.at += i.repeat;
				else
					invokes.Remove(i);
				CallMethod(i.target, i.method, null, false);
			}
		}

		// ---------- Destroy ----------

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!Object.Alive(obj))
				return;
			if (t > 0f)
				timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.timeNow + t));
			else if (!obj.destroyPending)
			{
				obj.destroyPending = true;
				pendingDestroys.Add(obj);
			}
		}

		private static void RunTimedDestroys()
		{
			foreach (KeyValuePair<Object, float> d in timedDestroys.ToArray())
				if (Time.timeNow >= d.Value)
				{
					timedDestroys.Remove(d);
					ScheduleDestroy(d.Key, 0f);
				}
		}

		private static void ProcessDestroys()
		{
			while (pendingDestroys.Count > 0)
			{
				Object[] batch = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj))
				return;
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go.transform, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (g.activeInHierarchy)
							Deactivate(c);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
						DestroyComponent(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				if (go.transform.parentInternal != null)
					go.transform.parentInternal.children.Remove(go.transform);
				Physics2D.ActiveChanged(go);
			}
			else if (obj is Component && !(obj is Transform))
			{
				Component c = (Component)obj;
				if (c.gameObject.activeInHierarchy)
					Deactivate(c);
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
				Physics2D.ActiveChanged(c.gameObject);
			}
			else
				obj.destroyed = true;
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (awoken.Contains(c))
					CallMethod(mb, "OnDestroy", null, false);
				StopCoroutines(mb, x => true);
				CancelInvokes(mb, null);
				pendingStart.Remove(mb);
			}
			awoken.Remove(c);
			enabledCalled.Remove(c);
			started.Remove(c);
			c.destroyed = true;
			components.Remove(c);
			receivers.Clear();
		}

		// ---------- Instantiate ----------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!Object.Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcRoot == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			building++;
			GameObject root;
			try
			{
				root = CloneTree(srcRoot, map);
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
			}
			finally
			{
				building--;
			}
			root.name = srcRoot.name + "(Clone)";
			Transform rt = root.transform;
			if (parent != null)
				rt.SetParent(parent, false);
			if (position.HasValue)
				rt.position = position.Value;
			if (rotation.HasValue)
				rt.rotation = rotation.Value;
			List<GameObject> made = new List<GameObject>();
			CollectTree(rt, made);
			foreach (GameObject g in made)
				builtDuringBuild.Remove(g);
			if (building == 0)
			{
				foreach (GameObject g in made)
					if (g.activeInHierarchy)
						foreach (Component c in new List<Component>(g.components))
							Activate(c);
			}
			else
				builtDuringBuild.AddRange(made);
			return original is GameObject ? (Object)root : (Object)map[original];
		}

		private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			bool asset = BuildingAsset;
			BuildingAsset = false;
			GameObject dst = new GameObject(src.name);
			BuildingAsset = asset;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.activeSelfFlag = src.activeSelfFlag;
			dst.sceneIndex = ActiveSceneIndex;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(dst);
				dst.components.Add(copy);
				Registered(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParent(dst.transform, false);
			}
			return dst;
		}

		private static bool IsStandIn(Type t) { return t.Assembly == typeof(Engine).Assembly; }

		private static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool standIn = IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!standIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					if (t == typeof(Component) || t == typeof(Behaviour) && f.Name != "enabledFlag")
						continue;
					object v;
					if (TryCopyValue(f.GetValue(src), f.FieldType, map, standIn, 0, out v))
						f.SetValue(dst, v);
				}
			}
		}

		private static bool TryCopyValue(object v, Type declared, Dictionary<object, object> map, bool standIn, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return true;
			if (v is Object)
			{
				object mapped;
				if (map.TryGetValue(v, out mapped))
					result = mapped;
				return true;
			}
			if (depth > 6)
				return standIn;
			if (v is Array)
			{
				Array a = (Array)v;
				if (a.Rank != 1)
					return standIn;
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCopyValue(a.GetValue(i), a.GetType().GetElementType(), map, standIn, depth + 1, out e))
						copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
				{
					object e;
					TryCopyValue(item, vt.GetGenericArguments()[0], map, standIn, depth + 1, out e);
					list.Add(e);
				}
				result = list;
				return true;
			}
			if (vt.IsValueType)
				return true;
			if (vt.IsSerializable && !typeof(Delegate).IsAssignableFrom(vt) && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				&& !(v is IDictionary) && !(v is ICollection))
			{
				object copy = Activator.CreateInstance(vt, true);
				foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsNotSerialized)
						continue;
					if (!standIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					object e;
					if (TryCopyValue(f.GetValue(v), f.FieldType, map, standIn, depth + 1, out e))
						f.SetValue(copy, e);
				}
				result = copy;
				return true;
			}
			return standIn;
		}

		// ---------- scenes ----------

		internal static void RequestScene(int index) { pendingScene = index; }

		/// <summary>Unloads the scene (objects kept by DontDestroyOnLoad stay) and has the host build the one asked for.</summary>
		public static void LoadSceneNow(int index)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.isAsset && !go.destroyed && go.transform.parentInternal == null && !go.keepOnLoad)
					DestroyNow(go);
			ActiveSceneIndex = index;
			Debug.Log("[Engine] loading scene " + index);
			BeginBuild();
			try
			{
				if (SceneBuilder != null)
					SceneBuilder(index);
			}
			finally
			{
				EndBuild();
			}
		}

		internal static int SceneIndexOf(string name)
		{
			int i = SceneNames.IndexOf(name);
			return i;
		}
	}
}
