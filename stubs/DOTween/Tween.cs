// Stand-in for DOTween (DG.Tweening): one running tween (start value, end value, ease, id, OnComplete) and its settings extensions.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public class Tween
	{
		internal object target;
		internal object id;
		internal float duration;
		internal float elapsed;
		internal bool active = true;
		internal bool playing = true;
		internal bool started;
		internal bool completed;
		internal bool autoKill = true;
		internal bool recyclable;
		internal Ease ease = Ease.OutQuad;
		internal float amplitude = 1.70158f;
		internal float period;
		internal TweenCallback onComplete;
		// Reads the start value on the first update; a From() tween has it set already.
		internal Action startup;
		// Sets the tweened value for an eased position (0 = start, 1 = end).
		internal Action<float> apply;

		internal Tween(object target, float duration)
		{
			this.target = target;
			this.duration = duration;
		}

		// Moves the tween to the given elapsed time, sets the value and completes it at the end (DOTween's safe mode: a setter that
		// throws kills the tween with a warning; a callback that throws is logged).
		internal void Goto(float to)
		{
			try
			{
				if (!started)
				{
					started = true;
					if (startup != null)
						startup();
				}
				elapsed = to < duration ? to : duration;
				apply(duration > 0f ? EaseManager.Evaluate(ease, elapsed, duration, amplitude, period) : 1f);
			}
			catch (Exception e)
			{
				Debug.LogWarning("[DOTween] Target or field is missing/null, tween killed: " + e.Message);
				Kill();
				return;
			}
			if (elapsed < duration || completed)
				return;
			completed = true;
			if (onComplete != null)
			{
				try
				{
					onComplete();
				}
				catch (Exception e)
				{
					Debug.LogError("[DOTween] An error inside a tween callback was taken care of: " + e);
				}
			}
			if (autoKill)
				Kill();
		}

		internal bool Complete()
		{
			if (!active || completed)
				return false;
			Goto(duration);
			return true;
		}

		internal void Restart()
		{
			if (!active)
				return;
			completed = false;
			playing = true;
			if (started)
				Goto(0f);
		}

		internal void Kill()
		{
			active = false;
			DOTween.Remove(this);
		}
	}

	public class Tweener : Tween
	{
		internal AxisConstraint axis;
		internal bool snapping;
		// Turns a TO tween into a FROM tween: the current value becomes the end and the given end value is set at once.
		internal Action makeFrom;

		internal Tweener(object target, float duration) : base(target, duration)
		{
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetId<T>(this T t, object objectId) where T : Tween
		{
			if (t != null)
				t.id = objectId;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null)
				t.ease = ease;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
		{
			if (t != null)
			{
				t.ease = ease;
				t.amplitude = amplitude;
				t.period = period;
			}
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			if (t != null)
				t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween
		{
			if (t != null)
				t.recyclable = recyclable;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null)
				t.onComplete = action;
			return t;
		}

		public static Tweener From(this Tweener t)
		{
			if (t == null || !t.active || t.started || t.makeFrom == null)
				return t;
			t.started = true;
			t.makeFrom();
			return t;
		}

		public static Tweener SetOptions(this Tweener t, AxisConstraint axisConstraint, bool snapping = false)
		{
			if (t != null)
			{
				t.axis = axisConstraint;
				t.snapping = snapping;
			}
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active)
				t.playing = false;
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active)
				t.playing = true;
			return t;
		}
	}

	// Robert Penner's easing equations, as DOTween writes them: time and duration in, eased position (0..1, may overshoot) out.
	internal static class EaseManager
	{
		private const float TwoPi = (float)(Math.PI * 2);

		internal static float Evaluate(Ease ease, float time, float duration, float amplitude, float period)
		{
			float t = time / duration;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InExpo:
					return time == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
				case Ease.InCirc:
					return -((float)Math.Sqrt(1 - t * t) - 1);
				case Ease.OutElastic:
					if (time == 0f)
						return 0f;
					if (t >= 1f)
						return 1f;
					if (period == 0f)
						period = duration * 0.3f;
					float s0;
					if (amplitude < 1f)
					{
						amplitude = 1f;
						s0 = period / 4f;
					}
					else
						s0 = period / TwoPi * (float)Math.Asin(1 / amplitude);
					return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * duration - s0) * TwoPi / period) + 1f;
				default:
					// OutQuad, DOTween's default ease (also what Unset means)
					return -t * (t - 2);
			}
		}
	}
}
