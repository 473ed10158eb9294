// The game's logger: declared into namespace UnityEngine, as its callers expect; prints through Debug.
namespace UnityEngine
{
	public static class DLog
	{
		public static void Log(object message)
		{
			Debug.Log(message);
		}

		public static void Log(object message, Color color)
		{
			Debug.Log(message);
		}

		public static void LogWarning(object message)
		{
			Debug.LogWarning(message);
		}

		public static void LogError(object message)
		{
			Debug.LogError(message);
		}
	}
}
