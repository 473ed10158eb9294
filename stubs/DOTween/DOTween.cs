// Stand-in for DOTween (DG.Tweening): the static entry point (To, Complete, Kill, IsTweening ...); runs every tween on the engine clock.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Unset = 0,
		Linear = 1,
		OutQuad = 6,
		InExpo = 17,
		InCirc = 20,
		OutElastic = 24
	}

	public enum AxisConstraint
	{
		None = 0,
		Y = 4
	}

	public enum PathType
	{
		Linear = 0,
		CatmullRom = 1,
		CubicBezier = 2
	}

	public enum PathMode
	{
		Ignore = 0,
		Full3D = 1
	}

	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();
		private static bool hooked;

		public static void Init()
		{
			Hook();
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make(null, getter, setter, endValue, duration, LerpFloat);
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Make(null, getter, setter, endValue, duration, (t, s, e, k) =>
			{
				Vector2 v = s + (e - s) * k;
				if (t.axis == AxisConstraint.Y)
				{
					Vector2 now = getter();
					now.y = v.y;
					v = now;
				}
				return t.snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
			});
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Make(null, getter, setter, endValue, duration, (t, s, e, k) =>
			{
				Vector3 v = s + (e - s) * k;
				if (t.axis == AxisConstraint.Y)
				{
					Vector3 now = getter();
					now.y = v.y;
					v = now;
				}
				return t.snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
			});
		}

		public static Tweener From(Tweener t)
		{
			return t.From();
		}

		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			int n = 0;
			foreach (Tween t in Matching(targetOrId))
				if (t.Complete())
					n++;
			return n;
		}

		public static int CompleteAll(bool withCallbacks = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (t.Complete())
					n++;
			return n;
		}

		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween t in Matching(targetOrId))
				if (!alsoCheckIfIsPlaying || (t.playing && !t.completed))
					return true;
			return false;
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in Matching(targetOrId))
			{
				if (complete)
					t.Complete();
				t.Kill();
				n++;
			}
			return n;
		}

		public static int KillAll(bool complete = false)
		{
			int n = tweens.Count;
			foreach (Tween t in tweens.ToArray())
			{
				if (complete)
					t.Complete();
				t.Kill();
			}
			return n;
		}

		public static void Clear(bool destroy = false)
		{
			foreach (Tween t in tweens)
				t.active = false;
			tweens.Clear();
		}

		// Rewinds the tweens with this target or id to their start and plays them again (ShortcutExtensions.DORestart).
		internal static int Restart(object targetOrId)
		{
			int n = 0;
			foreach (Tween t in Matching(targetOrId))
			{
				t.Restart();
				n++;
			}
			return n;
		}

		internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<Tweener, T, T, float, T> lerp)
		{
			Tweener t = new Tweener(target, duration);
			T start = default(T);
			T end = endValue;
			t.startup = () => start = getter();
			t.makeFrom = () =>
			{
				end = getter();
				start = endValue;
				setter(start);
			};
			t.apply = k => setter(lerp(t, start, end, k));
			Add(t);
			return t;
		}

		internal static float LerpFloat(Tweener t, float s, float e, float k)
		{
			float v = s + (e - s) * k;
			return t.snapping ? Mathf.Round(v) : v;
		}

		internal static void Add(Tween t)
		{
			Hook();
			tweens.Add(t);
		}

		internal static void Remove(Tween t)
		{
			tweens.Remove(t);
		}

		private static List<Tween> Matching(object targetOrId)
		{
			List<Tween> found = new List<Tween>();
			if (targetOrId == null)
				return found;
			foreach (Tween t in tweens)
				if (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId)))
					found.Add(t);
			return found;
		}

		private static void Hook()
		{
			if (hooked)
				return;
			hooked = true;
			Engine.FrameTick += Update;
			Engine.Resetting += () => Clear(false);
		}

		private static void Update()
		{
			if (tweens.Count == 0)
				return;
			// The game's DOTween settings (read by DOTween.Init) run tweens independent of Time.timeScale: it tweens timeScale up from 0.
			float dt = Time.unscaledDeltaTime;
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || !t.playing || t.completed)
					continue;
				UnityEngine.Object unityTarget = t.target as UnityEngine.Object;
				if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
				{
					t.Kill();
					continue;
				}
				t.Goto(t.elapsed + dt);
			}
		}
	}
}
