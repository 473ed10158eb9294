// Stand-in for Google Play Games quests (GooglePlayGames.BasicApi.Quests): the account has no quests, so the quests UI is closed by the user and nothing can be accepted or claimed.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Quests
{
	public enum QuestUiResult
	{
		UserRequestsQuestAcceptance,
		UserRequestsMilestoneClaiming,
		BadInput,
		InternalError,
		UserCanceled,
		NotAuthorized,
		VersionUpdateRequired,
		Timeout,
		UiBusy
	}

	public enum QuestAcceptStatus
	{
		Success,
		BadInput,
		InternalError,
		NotAuthorized,
		Timeout,
		QuestNoLongerAvailable,
		QuestNotStarted
	}

	public enum QuestClaimMilestoneStatus
	{
		Success,
		BadInput,
		InternalError,
		NotAuthorized,
		Timeout,
		MilestoneAlreadyClaimed,
		MilestoneClaimFailed
	}

	public interface IQuest
	{
		string Name { get; }
	}

	public interface IQuestMilestone
	{
		byte[] CompletionRewardData { get; }
	}

	public interface IQuestsClient
	{
		void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback);
		void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback);
		void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback);
	}

	internal class QuestsClient : IQuestsClient
	{
		public void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback)
		{
			Debug.Log("[GooglePlayGames] Google Play Games quests UI shown (no quests) and closed by the user");
			callback(QuestUiResult.UserCanceled, null, null);
		}

		public void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback)
		{
			QuestAcceptStatus status = quest == null ? QuestAcceptStatus.BadInput : QuestAcceptStatus.QuestNoLongerAvailable;
			Debug.Log("[GooglePlayGames] Google Play Games quest accept: " + status);
			callback(status, quest);
		}

		public void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
		{
			QuestClaimMilestoneStatus status = milestone == null ? QuestClaimMilestoneStatus.BadInput : QuestClaimMilestoneStatus.MilestoneClaimFailed;
			Debug.Log("[GooglePlayGames] Google Play Games milestone claim: " + status);
			callback(status, null, milestone);
		}
	}
}
