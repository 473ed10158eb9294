// The game's weapon data (on each weapon prefab): damage range, orbit, hit effects, special ability and store entry.
using UnityEngine;

public class WeaponStats : MonoBehaviour
{
	public int minDamage = 1;
	public int maxDamage = 1;
	public float stunDuration;
	public float radius;
	public float reachOffset;
	public float defaultSpin;
	public Vector3 offset;
	public Transform hitEffect;
	public bool sizeUpEffect;
	public int specialAbility;
	public int costInCoins;
	public int nameKey;
	public int descriptionKey;
	public string spriteName;

	// A hit's damage: from minDamage to maxDamage, both included.
	public int Damage()
	{
		return Random.Range(minDamage, maxDamage + 1);
	}
}
