// Stand-in for Unity's social and analytics services (UnityEngine.Social, UnityEngine.SocialPlatforms, UnityEngine.Analytics):
// a local player signs in; reported scores and achievement progress are kept in memory and logged; analytics events are logged.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
		DateTime lastReportedDate { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		private class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public string userName { get { return "LocalPlayer"; } }
			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("[Social] local player signed in");
				if (callback != null)
					callback(true);
			}
		}

		private class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public DateTime lastReportedDate { get; set; }
		}

		private static LocalUser user = new LocalUser();
		/// <summary>Scores reported, per leaderboard id, in order.</summary>
		public static readonly Dictionary<string, List<long>> Scores = new Dictionary<string, List<long>>();
		private static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

		static Social()
		{
			Engine.Resetting += () =>
			{
				user = new LocalUser();
				Scores.Clear();
				achievements.Clear();
			};
		}

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!Scores.ContainsKey(board))
				Scores[board] = new List<long>();
			Scores[board].Add(score);
			Debug.Log("[Social] ReportScore " + score + " to " + board);
			if (callback != null)
				callback(user.authenticated);
		}

		public static void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			Achievement a;
			if (!achievements.TryGetValue(achievementId, out a))
				achievements[achievementId] = a = new Achievement { id = achievementId };
			a.percentCompleted = Math.Max(a.percentCompleted, progress);
			a.lastReportedDate = DateTime.UtcNow;
			Debug.Log("[Social] ReportProgress " + achievementId + " " + progress + "%");
			if (callback != null)
				callback(user.authenticated);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>(achievements.Values);
			if (callback != null)
				callback(list.ToArray());
		}

		public static void ShowLeaderboardUI() { Debug.Log("[Social] ShowLeaderboardUI"); }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>Names of the events logged, in order.</summary>
		public static readonly List<string> Events = new List<string>();

		static Analytics() { Engine.Resetting += () => Events.Clear(); }

		public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
		{
			Events.Add(name);
			string args = "";
			if (data != null)
				foreach (KeyValuePair<string, object> p in data)
					args += " " + p.Key + "=" + p.Value;
			Debug.Log("[Analytics] " + name + args);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Events.Add("transaction:" + productId);
			Debug.Log("[Analytics] transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>Three game files import UnityEngine.UI and use nothing from it; a namespace needs one type to exist.</summary>
	internal static class ImportedNamespace { }
}

namespace UnityEngine
{
	/// <summary>3D collider, named only by the Moments demo's trigger handler.</summary>
	public class Collider : Component
	{
		public bool isTrigger;
	}
}
