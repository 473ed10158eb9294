// The test bot (AppOptions.enableBot): each frame it picks the enemy nearest the knight, and PlayerControl steers the knight to targetPoint so the orbiting sword meets it.
using UnityEngine;

public class TestingBot : MonoBehaviour
{
	public static Transform enemyTarget;
	public static Vector3 targetPoint;

	void Update()
	{
		if (!AppOptions.enableBotStat)
		{
			enemyTarget = null;
			return;
		}
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null)
			return;
		Vector3 from = player.transform.position;
		Transform nearest = null;
		float best = float.MaxValue;
		foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
		{
			float d = Vector3.Distance(from, enemy.transform.position);
			if (d < best)
			{
				best = d;
				nearest = enemy.transform;
			}
		}
		enemyTarget = nearest;
		if (nearest != null)
			targetPoint = nearest.position;
	}
}
