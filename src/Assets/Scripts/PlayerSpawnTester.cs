// A probe the spawners put at a candidate spawn point: blocked while the player stands within radius of it (read right after moving it).
using UnityEngine;

public class PlayerSpawnTester : MonoBehaviour
{
	public float radius = 2f;

	public bool blocked
	{
		get
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player == null)
			{
				return false;
			}
			Vector3 offset = player.transform.position - transform.position;
			return offset.x * offset.x + offset.y * offset.y < radius * radius;
		}
	}
}
