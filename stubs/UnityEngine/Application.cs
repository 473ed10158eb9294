// Stand-in for Unity's engine (UnityEngine): Application, Screen, SystemInfo, Debug (stdout), Resources (blank placeholders),
// ScriptableObject, scene loading (answered by the host through Engine.SceneBuilder) and PlayerPrefs saved to a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum TextAlignment { Left, Center, Right }

	public static class Application
	{
		/// <summary>This console run stands for the Linux player; the host may set another platform.</summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string identifier = "com.game.knight";
		public static int targetFrameRate = -1;
		public static bool isPlaying = true;
		public static string persistentDataPath { get { return PlayerPrefs.Folder; } }
		/// <summary>Set by Quit(); the host stops its loop when it sees it.</summary>
		public static bool QuitRequested;
		/// <summary>URLs the game asked to open, in order (nothing is opened here).</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static int loadedLevel { get { return Engine.ActiveSceneIndex; } }

		public static void LoadLevel(int index)
		{
			Debug.Log("[Engine] LoadLevel(" + index + ")");
			Engine.RequestScene(index);
		}
		public static void LoadLevel(string name)
		{
			int i = Engine.SceneIndexOf(name);
			Debug.Log("[Engine] LoadLevel(\"" + name + "\")");
			if (i < 0)
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			else
				Engine.RequestScene(i);
		}
		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
			Debug.Log("[Application] OpenURL " + url);
		}
		public static void Quit()
		{
			QuitRequested = true;
			Debug.Log("[Application] Quit");
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout;
	}

	public static class SystemInfo
	{
		public static string operatingSystem = "Linux (console host)";
	}

	public static class Debug
	{
		public static bool isDebugBuild = false;

		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { LogError(e); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public static class Resources
	{
		/// <summary>The art is not in the repo: a blank placeholder of the asked type, named by its path.</summary>
		public static T Load<T>(string path) where T : Object
		{
			T o = (T)Activator.CreateInstance(typeof(T), true);
			o.name = path;
			return o;
		}
		/// <summary>A sprite sheet's sub-sprites are art that is not here: none are found.</summary>
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
	}

	public class AsyncOperation : YieldInstruction
	{
		private static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		private readonly int scene;
		private int frames;
		public bool allowSceneActivation = true;
		public float progress { get; private set; }
		public bool isDone { get; private set; }

		internal AsyncOperation(int scene)
		{
			this.scene = scene;
			loading.Add(this);
		}

		internal static void ResetAll() { loading.Clear(); }

		/// <summary>Loads over a few frames: 0 -> 0.9 (loaded, waiting for activation) -> the scene is built, 1, done.</summary>
		internal static void Tick()
		{
			foreach (AsyncOperation op in loading.ToArray())
			{
				op.frames++;
				if (op.frames < 3)
					op.progress = 0.45f * op.frames;
				else if (op.allowSceneActivation)
				{
					loading.Remove(op);
					Engine.LoadSceneNow(op.scene);
					op.progress = 1f;
					op.isDone = true;
				}
			}
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
		private static bool loaded;

		/// <summary>Folder of the saved prefs: $GAME_DATA_DIR, or ./savedata under the working directory.</summary>
		public static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "savedata") : dir;
			}
		}
		private static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

		internal static void Reload()
		{
			values = new Dictionary<string, JsonElement>();
			loaded = true;
			if (File.Exists(FilePath))
				values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
		}

		private static void Ensure()
		{
			if (!loaded)
				Reload();
		}

		private static void Put(string key, object v)
		{
			Ensure();
			values[key] = JsonSerializer.SerializeToElement(v);
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}

		public static bool HasKey(string key) { Ensure(); return values.ContainsKey(key); }
		public static void DeleteKey(string key) { Ensure(); if (values.Remove(key)) Save(); }
		public static void DeleteAll() { Ensure(); values.Clear(); Save(); }
		public static void SetInt(string key, int value) { Put(key, value); }
		public static void SetFloat(string key, float value) { Put(key, value); }
		public static void SetString(string key, string value) { Put(key, value ?? ""); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			Ensure();
			JsonElement e;
			int i;
			return values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out i) ? i : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			Ensure();
			JsonElement e;
			return values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			Ensure();
			JsonElement e;
			return values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		/// <summary>Every key with its value, sorted by key (the host's `prefs` command prints these).</summary>
		public static SortedDictionary<string, string> All()
		{
			Ensure();
			SortedDictionary<string, string> all = new SortedDictionary<string, string>(StringComparer.Ordinal);
			foreach (KeyValuePair<string, JsonElement> p in values)
				all[p.Key] = p.Value.ToString();
			return all;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			Debug.Log("[Engine] LoadSceneAsync(" + sceneBuildIndex + ")");
			return new AsyncOperation(sceneBuildIndex);
		}
	}
}
