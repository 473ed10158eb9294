// The game's random quests (ids 90-101) and random rewards: picks, saves and reloads the random quest of a quest slot, its goal growing with how often that quest was completed.
using UnityEngine;

public class RandomQuestData : MonoBehaviour
{
	public Quest[] randomQuests;		// templates: questID, type, goalNumberForRandom, randString ("X" stands for the goal)
	public RewardData[] rewards;
	public int lowestID = 90;
	public int[] questCompletions;		// times done, by questID - lowestID (the listener counts ids 90-101)

	Quest[] slotQuests = new Quest[3];

	void Awake()
	{
		questCompletions = new int[12];
		int[] saved = UnlockManager.GetIntArray("RandQuestCompletions");
		System.Array.Copy(saved, questCompletions, Mathf.Min(saved.Length, questCompletions.Length));
	}

	// A new random quest for the slot, kept so LoadRandomQuest gives it back.
	public Quest ReturnRandomQuest(int slot)
	{
		Quest template = randomQuests[Random.Range(0, randomQuests.Length)];
		int goal = template.goalNumberForRandom * (questCompletions[template.questID - lowestID] + 1);
		UnlockManager.SetIntArray("RandQuest" + slot, System.Array.IndexOf(randomQuests, template), goal);
		return LoadRandomQuest(slot);
	}

	// The slot's saved random quest.
	public Quest LoadRandomQuest(int slot)
	{
		int[] saved = UnlockManager.GetIntArray("RandQuest" + slot);
		if (saved.Length < 2)
			return ReturnRandomQuest(slot);
		if (slotQuests[slot] != null)
			Destroy(slotQuests[slot].gameObject);
		Quest quest = Instantiate(randomQuests[saved[0]]);
		int goal = saved[1];
		switch (quest.type)
		{
			case questType.kill: quest.killGoal = goal; break;
			case questType.item: quest.itemGoal = goal; break;
			case questType.level: quest.levelGoal = goal; break;
			case questType.score: quest.scoreGoal = goal; break;
		}
		quest.isRandom = true;
		quest.randString = quest.randString.Replace("X", goal.ToString());
		slotQuests[slot] = quest;
		return quest;
	}

	public RewardData PickReward()
	{
		return rewards[Random.Range(0, rewards.Length)];
	}

	public void SaveQuestCompletions()
	{
		UnlockManager.SetIntArray("RandQuestCompletions", questCompletions);
	}
}
