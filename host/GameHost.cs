// The console host: does Unity's part for the game's scripts. It starts the engine stand-in, builds the scenes the game asks
// for (Scenes.cs), and runs typed commands that stand for what a player does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class GameHost
	{
		private static Dictionary<FieldInfo, object> staticSnapshot;
		private readonly TextWriter output;

		public GameHost(TextWriter output = null)
		{
			this.output = output ?? Console.Out;
		}

		/// <summary>A fresh start: a new engine, the game's static fields as at load, PlayerPrefs read back from the save folder.</summary>
		public void Start()
		{
			RestoreStatics();
			Engine.Reset();
			Application.QuitRequested = false;
			Engine.SceneNames.Clear();
			Engine.SceneNames.AddRange(Scenes.Names);
			Engine.SceneBuilder = Scenes.Build;
			Engine.LoadSceneNow(0);
		}

		/// <summary>Unity starts each run with the game's statics at their initial values; so does the host, and every test.</summary>
		private static void RestoreStatics()
		{
			Assembly game = typeof(Scenes).Assembly.GetReferencedAssemblies().Where(a => a.Name == "Game").Select(Assembly.Load).FirstOrDefault();
			if (game == null)
				return;
			if (staticSnapshot == null)
			{
				staticSnapshot = new Dictionary<FieldInfo, object>();
				// The game's types, and the closed generic bases they derive from (a Singleton<T>'s instance), events included.
				IEnumerable<Type> types = SafeTypes(game).Where(t => !t.IsGenericTypeDefinition);
				types = types.Concat(types.Select(t => t.BaseType).Where(b => b != null && b.IsConstructedGenericType && b.Assembly == game)).Distinct();
				foreach (Type t in types)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
						{
							try
							{
								staticSnapshot[f] = f.GetValue(null);
							}
							catch (TargetInvocationException)
							{
							}
						}
				}
				return;
			}
			foreach (KeyValuePair<FieldInfo, object> p in staticSnapshot)
				p.Key.SetValue(null, p.Value);
		}

		private static IEnumerable<Type> SafeTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		/// <summary>Runs commands until `quit`, the end of the input, or the game quits.</summary>
		public void Run(TextReader input)
		{
			string line;
			while (!Application.QuitRequested && (line = input.ReadLine()) != null)
				if (!Execute(line))
					return;
			Quit();
		}

		/// <summary>The app closes: Unity's last message to every active script.</summary>
		private static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
		}

		/// <summary>Unity's message to every active script (the app closes, loses or regains the focus).</summary>
		private static void SendToAll(string message, object value)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy)
					go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>One typed command; false on quit.</summary>
		public bool Execute(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return true;
			string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string cmd = a[0].ToLowerInvariant();
			try
			{
				switch (cmd)
				{
					case "frames":
						Engine.Frames(a.Length > 1 ? int.Parse(a[1]) : 1);
						break;
					case "seconds":
						Engine.Seconds(a.Length > 1 ? F(a[1]) : 1f);
						break;
					case "press":
						Press(string.Join(" ", a.Skip(1)));
						break;
					case "key":
						Input.SetKey(a[1], a.Length < 3 || a[2].ToLowerInvariant() != "up");
						break;
					case "axis":
						Input.SetAxis(a[1], F(a[2]));
						break;
					case "tilt":
						Input.SetAcceleration(new Vector3(F(a[1]), F(a[2]), a.Length > 3 ? F(a[3]) : -1f));
						break;
					case "touch":
						Touch(a);
						break;
					case "joystick":
						Input.SetJoystickNames(a.Length < 2 || a[1] == "none" ? new string[0] : new[] { string.Join(" ", a.Skip(1)) });
						break;
					case "prefs":
						foreach (KeyValuePair<string, string> p in PlayerPrefs.All())
							output.WriteLine("  " + p.Key + " = " + p.Value);
						break;
					case "slide":
						Slide(a[1], F(a[2]));
						break;
					case "show":
						Show(string.Join(" ", a.Skip(1)));
						break;
					case "select":
						Select(string.Join(" ", a.Skip(1).Take(a.Length - 2)), int.Parse(a[a.Length - 1]));
						break;
					case "focus":
						SendToAll("OnApplicationFocus", a.Length < 2 || a[1] != "out");
						break;
					case "quit":
						Quit();
						return false;
					default:
						output.WriteLine("Unknown command: " + cmd + " (frames N, seconds S, press NAME, select NAME INDEX, slide NAME V, key K down|up, axis NAME V, tilt X Y, touch X Y [up], joystick NAME|none, focus in|out, prefs, show NAME, quit)");
						break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				output.WriteLine("Bad command: " + line);
			}
			return true;
		}

		private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		private void Touch(string[] a)
		{
			bool up = a.Length > 3 && a[3] == "up";
			Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = new Vector2(F(a[1]), F(a[2])), phase = up ? TouchPhase.Ended : TouchPhase.Began, tapCount = 1 });
		}

		/// <summary>The active object with this name, else an inactive one (so `show` can report it).</summary>
		public static GameObject FindAny(string name)
		{
			GameObject go = GameObject.Find(name);
			return go ?? Engine.SceneObjects().FirstOrDefault(g => g.name == name);
		}

		/// <summary>A player's press of the control on the named object (a Daikon Forge control's Press()).</summary>
		public bool Press(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go == null)
			{
				output.WriteLine("Nothing active named '" + name + "' to press.");
				return false;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				MethodInfo press = c.GetType().GetMethod("Press", Type.EmptyTypes);
				if (press != null)
				{
					press.Invoke(c, null);
					return true;
				}
			}
			output.WriteLine("'" + name + "' has no control to press.");
			return false;
		}

		/// <summary>A player's pick of an item in the list (dfDropdown) on the named object.</summary>
		private void Select(string name, int index)
		{
			GameObject go = GameObject.Find(name);
			dfDropdown list = go != null ? go.GetComponent<dfDropdown>() : null;
			if (list == null || !list.IsPressable())
				output.WriteLine("No list shown named '" + name + "' to pick from.");
			else
				list.SelectedIndex = index;
		}

		/// <summary>A player's drag of the slider on the named object to a value.</summary>
		private void Slide(string name, float value)
		{
			GameObject go = GameObject.Find(name);
			dfSlider slider = go != null ? go.GetComponent<dfSlider>() : null;
			if (slider == null)
				output.WriteLine("No slider named '" + name + "'.");
			else if (slider.IsInteractive)
				slider.Value = value;
		}

		private void Show(string name)
		{
			GameObject go = FindAny(name);
			if (go == null)
			{
				output.WriteLine("No object named '" + name + "'.");
				return;
			}
			output.WriteLine(go.name + ": active=" + go.activeInHierarchy + " position=" + go.transform.position + " tag=" + go.tag);
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Transform)
					continue;
				Behaviour b = c as Behaviour;
				output.WriteLine("  " + c.GetType().Name + (b != null && !b.enabled ? " (disabled)" : ""));
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					object v = f.GetValue(c);
					if (v is UnityEngine.Object && !(v is Component) && !(v is GameObject))
						continue;
					output.WriteLine("    " + f.Name + " = " + Describe(v));
				}
				foreach (PropertyInfo p in c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (p.GetIndexParameters().Length == 0 && p.CanRead && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType.IsEnum))
						output.WriteLine("    " + p.Name + " = " + Describe(p.GetValue(c)));
			}
		}

		private static string Describe(object v)
		{
			if (v == null)
				return "null";
			if (v is UnityEngine.Object)
				return (UnityEngine.Object)v == null ? "null" : ((UnityEngine.Object)v).name;
			if (v is string)
				return "\"" + v + "\"";
			if (v is float)
				return ((float)v).ToString("0.###", CultureInfo.InvariantCulture);
			if (v is System.Collections.ICollection)
				return v.GetType().Name + "[" + ((System.Collections.ICollection)v).Count + "]";
			return v.ToString();
		}
	}
}
