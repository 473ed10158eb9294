// Stand-in for Google Play Games (GooglePlayGames): a signed-in platform whose event increments are kept in memory, whose quests UI is closed by the user and which cannot capture video.
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames.BasicApi.Video;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		readonly IQuestsClient quests = new QuestsClient();
		readonly IEventsClient events = new EventsClient();
		readonly IVideoClient video = new VideoClient();

		static PlayGamesPlatform()
		{
			Engine.Resetting += () => instance = null;
		}

		PlayGamesPlatform()
		{
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Debug.Log("[GooglePlayGames] Google Play Games activated");
			return Instance;
		}

		public IQuestsClient Quests { get { return quests; } }

		public IEventsClient Events { get { return events; } }

		public IVideoClient Video { get { return video; } }
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus
	{
		Success = 1,
		SuccessWithStale = 2,
		LicenseCheckFailed = -1,
		InternalError = -2,
		NotAuthorized = -3,
		VersionUpdateRequired = -4,
		Timeout = -5
	}

	public static class CommonTypesUtil
	{
		public static bool StatusIsSuccess(ResponseStatus status)
		{
			return (int)status > 0;
		}
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}

	internal class EventsClient : IEventsClient
	{
		readonly Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

		public void IncrementEvent(string eventId, uint stepsToIncrement)
		{
			ulong count;
			counts.TryGetValue(eventId, out count);
			count += stepsToIncrement;
			counts[eventId] = count;
			Debug.Log("[GooglePlayGames] Google Play Games event " + eventId + " +" + stepsToIncrement + " (now " + count + ")");
		}
	}
}
