// Stand-in for Stan's Assets common code (SA.Common.Pattern, SA.Common.Models): the MonoBehaviour singleton base and the Result/Error answers of its services.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;

		static Singleton()
		{
			Engine.Resetting += () => instance = null;
		}

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				if (instance == null)
				{
					GameObject holder = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(holder);
					instance = holder.AddComponent<T>();
				}
				return instance;
			}
		}
	}
}

namespace SA.Common.Models
{
	public class Error
	{
		public int Code { get; private set; }
		public string Message { get; private set; }

		public Error(int code, string message)
		{
			Code = code;
			Message = message;
		}
	}

	public class Result
	{
		public Error Error { get; private set; }

		public Result()
		{
		}

		public Result(Error error)
		{
			Error = error;
		}

		public bool IsSucceeded
		{
			get { return Error == null; }
		}

		public bool IsFailed
		{
			get { return Error != null; }
		}
	}
}

namespace SA.Common.Util
{
	// Runs Stan's Assets' native answers at a later Engine.FrameTick, as its native side calls back on a later frame;
	// Engine.Resetting drops those still waiting.
	internal static class NativeCallbacks
	{
		static readonly List<KeyValuePair<int, Action>> steps = new List<KeyValuePair<int, Action>>();

		static NativeCallbacks()
		{
			Engine.FrameTick += Tick;
			Engine.Resetting += steps.Clear;
		}

		internal static void NextFrame(Action step)
		{
			steps.Add(new KeyValuePair<int, Action>(Time.frameCount + 1, step));
		}

		static void Tick()
		{
			List<KeyValuePair<int, Action>> due = steps.FindAll(s => s.Key <= Time.frameCount);
			steps.RemoveAll(s => s.Key <= Time.frameCount);
			foreach (KeyValuePair<int, Action> step in due)
			{
				try
				{
					step.Value();
				}
				catch (Exception e)
				{
					Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				}
			}
		}
	}
}
