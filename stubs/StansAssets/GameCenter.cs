// Stand-in for Stan's IOS Native Game Center API (global namespace): Init signs a local player in on the next frame; achievement progress is kept in memory.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using UnityEngine;

public class GK_Player
{
	public string Id { get; private set; }
	public string Alias { get; private set; }

	public GK_Player(string id, string alias)
	{
		Id = id;
		Alias = alias;
	}
}

public static class GameCenterManager
{
	public static event Action<Result> OnAuthFinished;
	public static event Action<Result> OnAchievementsLoaded;

	static GK_Player player;
	static bool initStarted;
	static readonly Dictionary<string, float> progress = new Dictionary<string, float>();

	static GameCenterManager()
	{
		Engine.Resetting += () =>
		{
			OnAuthFinished = null;
			OnAchievementsLoaded = null;
			player = null;
			initStarted = false;
			progress.Clear();
		};
	}

	// The signed-in local player, null until Init has signed in.
	public static GK_Player Player
	{
		get { return player; }
	}

	public static void Init()
	{
		if (initStarted)
		{
			return;
		}
		initStarted = true;
		Debug.Log("[GameCenter]: signing in");
		Engine.Later(1, () =>
		{
			player = new GK_Player("G:local", "Local Player");
			Debug.Log("[GameCenter]: signed in as " + player.Alias);
			if (OnAuthFinished != null)
			{
				OnAuthFinished(new Result());
			}
		});
	}

	public static void LoadAchievements()
	{
		Debug.Log("[GameCenter]: loading achievements");
		Engine.Later(1, () =>
		{
			Result result = player != null ? new Result() : new Result(new Error(1, "The local player is not signed in"));
			Debug.Log("[GameCenter]: achievements " + (result.IsSucceeded ? "loaded (" + progress.Count + ")" : "not loaded: " + result.Error.Message));
			if (OnAchievementsLoaded != null)
			{
				OnAchievementsLoaded(result);
			}
		});
	}

	public static void SubmitAchievement(float percent, string achievementId)
	{
		float old;
		progress.TryGetValue(achievementId, out old);
		progress[achievementId] = Math.Max(old, Math.Min(percent, 100f));
		Debug.Log("[GameCenter]: achievement " + achievementId + " at " + progress[achievementId] + "%");
	}

	public static float GetAchievementProgress(string achievementId)
	{
		float value;
		progress.TryGetValue(achievementId, out value);
		return value;
	}
}
