using UnityEngine;

/// <summary>
/// Plain data holder with values set in the inspector. It has no behaviour of its own.
/// </summary>
[System.Serializable]
public class RewardData : MonoBehaviour {
	
	// name of the reward in text form
	public string rewardName;
	
	// category of the reward in int form
	public int rewardCategory;
	
	// analytics/informational
	public string rewardIcon;
	
	// What to spawn when descending
	public GameObject rewardObj;
	
	// Reward type as defined by the reward stringtype (code <-> m_gameString)
	public int rewardStrType;
	
	public int rewardKey;

	public int coinAmount;

	public int index;

}
