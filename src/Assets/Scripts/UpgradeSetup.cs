/*
 * Inspector data for one gold reward: sprite name, nameKey and coin amount.
 */
using UnityEngine;

public class GoldRewardAmount : MonoBehaviour {

    public string spriteName = "coins";
    public int nameKey;
    public int amount;

}
