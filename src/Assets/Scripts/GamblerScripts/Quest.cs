using UnityEngine;
using System;

/// <summary>
/// Plain data component. The goal fields below are grouped by quest type, as their headings mark.
/// </summary>
[Serializable]
public class Quest : MonoBehaviour 
{
	public string questName;			// Mostly for identification and not player viewable															
	public int questID;					// Link to quest pane (1 - 42ish)
	public int stringID;				// Link to the quest translation string number text
	public int rewardKey;
	public int questLevel;				// This will be used to determine the maximum value of a quest
	public questType type;

	public int rewardStrType;			// Sets the reward to a translated string
	public int rewardCategory;			// Sets the text format for the reward; default = # Items

	public int goalNumberForRandom;		// Used to autogenerate a quest goal from rando number
	public bool isRandom;				// Tells us if we need to setup a linked random quest
	public string randString;
	public int randomRewardKey;
	public int questIndex;				// Used for accessing the translated Quest Description text
	public bool locked = false;
	/// <summary>
	/// Unity does not serialize DateTime, so this value is not saved with scenes or prefabs.
	/// </summary>
	public DateTime unlockDT;			
	// KILL QUESTS //
	public int killGoal;
	public int killIndex;				// Used for accessing translations
	// ITEM QUESTS //
	public int itemGoal;
	public int itemIndex;
	// SCORE QUESTS //
	public int scoreGoal;

	// PROGRESS QUESTS //
	public int levelGoal;
}
