// An enemy's shot: flies straight toward where its target was when it left, hurts the player it touches (naming its shooter, ownerNameKey, for the death screen) and despawns on that hit or at the end of its life.
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public Transform target;
	public bool flying = true;
	public float speed = 4f;
	public float lifeTime = 5f;
	public int ownerNameKey;
	public int damage = 1;

	private Vector3 heading;
	private bool aimed;
	private float age;

	void OnSpawned()
	{
		flying = true;
		aimed = false;
		age = 0f;
	}

	void Update()
	{
		age += Time.deltaTime;
		if (age >= lifeTime)
		{
			PoolBoss.Despawn(transform);
			return;
		}
		if (!flying)
		{
			return;
		}
		if (!aimed)
		{
			if (target == null)
			{
				return;
			}
			heading = target.position - transform.position;
			heading.z = 0f;
			heading = heading.normalized;
			aimed = true;
		}
		transform.position += heading * (speed * Time.deltaTime);
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (!flying || coll.transform.tag != "Player")
		{
			return;
		}
		if (!PlayerControl.blockButton && !PowerUpManager.isInvulnerable)
		{
			HealthScript health = coll.gameObject.GetComponent<HealthScript>();
			if (health != null)
			{
				health.Damage(damage);
			}
			PlayerHealth ph = coll.gameObject.GetComponent<PlayerHealth>();
			if (ph != null)
			{
				ph.hit = true;
				ph.projectileHit = true;
				ph.killNameKey = ownerNameKey;
			}
		}
		flying = false;
		PoolBoss.Despawn(transform);
	}
}
