// Stand-in for DOTween (DG.Tweening): the DO* shortcuts on Transform and SpriteRenderer (move, scale, rotate, colour, fade, jump, path, shake).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make(target, () => target.position, x => target.position = x, endValue, duration, LerpVector3);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, LerpVector3);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			Tweener t = DOTween.Make(target, () => target.localPosition.y, y =>
			{
				Vector3 p = target.localPosition;
				p.y = y;
				target.localPosition = p;
			}, endValue, duration, DOTween.LerpFloat);
			t.snapping = snapping;
			return t;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make(target, () => target.localScale, x => target.localScale = x, endValue, duration, LerpVector3);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		// RotateMode.Fast: each Euler angle takes the short way round.
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make(target, () => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration, (t, s, e, k) =>
				new Vector3(s.x + ShortAngle(e.x - s.x) * k, s.y + ShortAngle(e.y - s.y) * k, s.z + ShortAngle(e.z - s.z) * k));
		}

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return DOTween.Make(target, () => target.color, x => target.color = x, endValue, duration, (t, s, e, k) =>
				new Color(s.r + (e.r - s.r) * k, s.g + (e.g - s.g) * k, s.b + (e.b - s.b) * k, s.a + (e.a - s.a) * k));
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return DOTween.Make(target, () => target.color.a, a =>
			{
				Color c = target.color;
				c.a = a;
				target.color = c;
			}, endValue, duration, DOTween.LerpFloat);
		}

		// Moves to endValue while hopping numJumps times, each hop a parabola jumpPower high.
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			int jumps = numJumps < 1 ? 1 : numJumps;
			return DOTween.Make(target, () => target.position, x => target.position = x, endValue, duration, (t, s, e, k) =>
			{
				float phase = k * jumps;
				phase -= (float)Math.Floor(phase);
				if (k >= 1f)
					phase = 0f;
				return s + (e - s) * k + new Vector3(0f, jumpPower * 4f * phase * (1f - phase), 0f);
			});
		}

		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			return PathTween(target, false, path, duration, pathType, resolution);
		}

		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			return PathTween(target, true, path, duration, pathType, resolution);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Shake(target, false, duration, new Vector3(strength, strength, 0f), vibrato, snapping, fadeOut);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Shake(target, false, duration, strength, vibrato, snapping, fadeOut);
		}

		public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			return Shake(target, true, duration, new Vector3(strength, strength, strength), vibrato, false, fadeOut);
		}

		public static int DORestart(this Component target)
		{
			return DOTween.Restart(target);
		}

		private static Vector3 LerpVector3(Tweener t, Vector3 s, Vector3 e, float k)
		{
			Vector3 v = s + (e - s) * k;
			return t.snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
		}

		private static float ShortAngle(float delta)
		{
			delta %= 360f;
			if (delta > 180f)
				delta -= 360f;
			else if (delta < -180f)
				delta += 360f;
			return delta;
		}

		// Shakes around the value read at start-up: (vibrato * duration) random points inside +-strength, shrinking to nothing when
		// fadeOut, visited in straight lines at an even pace, back at the start value at the end.
		private static Tweener Shake(Transform target, bool scale, float duration, Vector3 strength, int vibrato, bool snapping, bool fadeOut)
		{
			Tweener t = new Tweener(target, duration);
			t.ease = Ease.Linear;
			t.snapping = snapping;
			Vector3[] points = null;
			t.startup = () =>
			{
				Vector3 origin = scale ? target.localScale : target.localPosition;
				int n = Math.Max(2, (int)(vibrato * duration));
				points = new Vector3[n + 1];
				points[0] = origin;
				points[n] = origin;
				for (int i = 1; i < n; i++)
				{
					float f = fadeOut ? (float)(n - i) / n : 1f;
					points[i] = origin + new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x * f, UnityEngine.Random.Range(-1f, 1f) * strength.y * f, UnityEngine.Random.Range(-1f, 1f) * strength.z * f);
				}
			};
			t.apply = k =>
			{
				float x = Mathf.Clamp01(k) * (points.Length - 1);
				int i = Math.Min((int)x, points.Length - 2);
				Vector3 v = LerpVector3(t, points[i], points[i + 1], x - i);
				if (scale)
					target.localScale = v;
				else
					target.localPosition = v;
			};
			DOTween.Add(t);
			return t;
		}

		// Follows the path from the value read at start-up through the waypoints at an even speed (the ease shapes the progress).
		private static Tweener PathTween(Transform target, bool local, Vector3[] path, float duration, PathType pathType, int resolution)
		{
			Tweener t = new Tweener(target, duration);
			List<Vector3> points = null;
			float[] lengths = null;
			t.startup = () =>
			{
				points = SamplePath(local ? target.localPosition : target.position, path, pathType, Math.Max(1, resolution));
				lengths = new float[points.Count];
				for (int i = 1; i < points.Count; i++)
					lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
			};
			t.apply = k =>
			{
				Vector3 v = points[points.Count - 1];
				float d = Mathf.Clamp01(k) * lengths[lengths.Length - 1];
				for (int i = 1; i < points.Count; i++)
				{
					if (d <= lengths[i])
					{
						float seg = lengths[i] - lengths[i - 1];
						v = seg > 0f ? points[i - 1] + (points[i] - points[i - 1]) * ((d - lengths[i - 1]) / seg) : points[i];
						break;
					}
				}
				if (local)
					target.localPosition = v;
				else
					target.position = v;
			};
			DOTween.Add(t);
			return t;
		}

		private static List<Vector3> SamplePath(Vector3 start, Vector3[] waypoints, PathType pathType, int resolution)
		{
			List<Vector3> all = new List<Vector3>();
			all.Add(start);
			all.AddRange(waypoints);
			List<Vector3> points = new List<Vector3>();
			points.Add(start);
			if (pathType == PathType.CubicBezier && waypoints.Length % 3 != 0)
			{
				Debug.LogWarning("[DOTween] CubicBezier paths need waypoints in groups of 3 (waypoint, IN control, OUT control): following them in straight lines");
				pathType = PathType.Linear;
			}
			if (pathType == PathType.CubicBezier)
			{
				// each group: waypoint, IN control point (on the previous waypoint), OUT control point (on this waypoint)
				Vector3 prev = start;
				for (int g = 0; g < waypoints.Length; g += 3)
				{
					Vector3 wp = waypoints[g], c1 = waypoints[g + 1], c2 = waypoints[g + 2];
					for (int s = 1; s <= resolution; s++)
					{
						float u = (float)s / resolution, v = 1f - u;
						points.Add(prev * (v * v * v) + c1 * (3f * v * v * u) + c2 * (3f * v * u * u) + wp * (u * u * u));
					}
					prev = wp;
				}
			}
			else if (pathType == PathType.CatmullRom)
			{
				for (int i = 0; i < all.Count - 1; i++)
				{
					Vector3 p1 = all[i], p2 = all[i + 1];
					Vector3 p0 = i > 0 ? all[i - 1] : p1 + (p1 - p2);
					Vector3 p3 = i + 2 < all.Count ? all[i + 2] : p2 + (p2 - p1);
					for (int s = 1; s <= resolution; s++)
					{
						float u = (float)s / resolution, u2 = u * u, u3 = u2 * u;
						points.Add(0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3));
					}
				}
			}
			else
				points.AddRange(waypoints);
			return points;
		}
	}
}
