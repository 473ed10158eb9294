// Stand-in for Unity's engine (UnityEngine): Input. The host sets keys, axes, touches, tilt and joysticks from typed commands;
// the game reads them. A key is "down" only on the frame after it was pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
		JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input
	{
		private static readonly HashSet<string> held = new HashSet<string>();
		private static readonly HashSet<string> downThisFrame = new HashSet<string>();
		private static readonly HashSet<string> upThisFrame = new HashSet<string>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly List<Touch> touchList = new List<Touch>();
		private static Vector3 accel = new Vector3(0f, 0f, -1f);
		private static string[] joysticks = new string[0];

		/// <summary>Unity's name of a key: "a", "escape", "up", "joystick button 0" ...</summary>
		public static string KeyName(KeyCode k)
		{
			if (k >= KeyCode.A && k <= KeyCode.Z)
				return ((char)k).ToString();
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9)
				return ((int)(k - KeyCode.Alpha0)).ToString();
			if (k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton13)
				return "joystick button " + (int)(k - KeyCode.JoystickButton0);
			switch (k)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				case KeyCode.Mouse0: return "mouse 0";
				case KeyCode.Mouse1: return "mouse 1";
				case KeyCode.Mouse2: return "mouse 2";
				default: return k.ToString().ToLowerInvariant();
			}
		}

		private static string Norm(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			KeyCode k;
			if (n.Length > 1 && Enum.TryParse(name.Trim(), true, out k))
				return KeyName(k);
			return n;
		}

		// ---------- set by the host ----------

		public static void SetKey(string name, bool down)
		{
			string n = Norm(name);
			if (down && held.Add(n))
				downThisFrame.Add(n);
			else if (!down && held.Remove(n))
				upThisFrame.Add(n);
		}
		public static void SetKey(KeyCode key, bool down) { SetKey(KeyName(key), down); }
		public static void SetAxis(string name, float value) { axes[name] = Mathf.Clamp(value, -1f, 1f); }
		public static void SetAcceleration(Vector3 a) { accel = a; }
		public static void SetJoystickNames(params string[] names) { joysticks = names ?? new string[0]; }
		public static void SetTouches(params Touch[] touches)
		{
			touchList.Clear();
			touchList.AddRange(touches);
		}

		internal static void EndFrame()
		{
			downThisFrame.Clear();
			upThisFrame.Clear();
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					touchList.RemoveAt(i--);
					continue;
				}
				if (t.phase == TouchPhase.Began)
					t.phase = TouchPhase.Stationary;
				touchList[i] = t;
			}
		}

		internal static void ResetAll()
		{
			held.Clear();
			downThisFrame.Clear();
			upThisFrame.Clear();
			axes.Clear();
			touchList.Clear();
			accel = new Vector3(0f, 0f, -1f);
			joysticks = new string[0];
		}

		// ---------- read by the game ----------

		public static bool GetKey(string name) { return held.Contains(Norm(name)); }
		public static bool GetKey(KeyCode key) { return held.Contains(KeyName(key)); }
		public static bool GetKeyDown(string name) { return downThisFrame.Contains(Norm(name)); }
		public static bool GetKeyDown(KeyCode key) { return downThisFrame.Contains(KeyName(key)); }
		public static bool GetKeyUp(string name) { return upThisFrame.Contains(Norm(name)); }
		public static bool GetKeyUp(KeyCode key) { return upThisFrame.Contains(KeyName(key)); }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static Vector3 acceleration { get { return accel; } }
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
	}
}
