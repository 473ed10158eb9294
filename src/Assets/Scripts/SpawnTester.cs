// A probe a boss puts at a candidate landing spot: blocked turns true when anything solid overlaps it there (the caller clears it before each new spot).
using UnityEngine;

public class SpawnTester : MonoBehaviour
{
	public bool blocked;

	void OnSpawned()
	{
		blocked = false;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		Check(other);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		Check(other);
	}

	private void Check(Collider2D other)
	{
		if (!other.isTrigger)
		{
			blocked = true;
		}
	}
}
