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
	}
}
