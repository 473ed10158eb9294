// A lobbed area shot: FireSelf sends it to where its target stands; where it lands it sets off its explosion (an aoeExplosion, which hurts the player inside it) and despawns.
using UnityEngine;

public class ProjectileAOE : MonoBehaviour
{
	public Transform target;
	public Transform explosion;
	public float flightTime = 1f;

	private Vector3 start;
	private Vector3 landing;
	private float progress;
	private bool inFlight;

	void OnSpawned()
	{
		inFlight = false;
	}

	public void FireSelf()
	{
		if (target == null)
		{
			return;
		}
		start = transform.position;
		landing = target.position;
		landing.z = start.z;
		progress = 0f;
		inFlight = true;
	}

	void Update()
	{
		if (!inFlight)
		{
			return;
		}
		progress += Time.deltaTime / flightTime;
		transform.position = Vector3.Lerp(start, landing, Mathf.Min(progress, 1f));
		if (progress >= 1f)
		{
			inFlight = false;
			if (explosion != null)
			{
				PoolBoss.SpawnInPool(explosion, landing, Quaternion.identity);
			}
			PoolBoss.Despawn(transform);
		}
	}
}
