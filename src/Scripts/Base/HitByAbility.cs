// Remembers whether the last hit this enemy took came from an ability (its death then counts as an ability kill).
using UnityEngine;

public class HitByAbility : MonoBehaviour
{
	public bool hitByAbility;

	void OnSpawned()
	{
		hitByAbility = false;
	}
}
