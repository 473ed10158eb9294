/*
 * Handles weapon hits on an enemy: it passes damage to its HealthMod, starts a stun window in its
 * AILogic and adds a knockback. Collisions with a Weapon-tagged collider are throttled by a
 * countdown timer, then go through RegisterHitFromWeapon, which starts the BeStunned coroutine.
 * Invulnerability, set indefinitely or by a timed coroutine, blocks only the damage and the stun.
 */
using UnityEngine;
using System.Collections;

public class AttackableModBackup : MonoBehaviour
{
    public HealthMod healthMod;
	public AILogic logic;
	public bool Invulnerable { get; private set; }

    public int postStunnedState;
    public GameObject hitFX;
	private AttackableMod cachedAttackableMod;
	public bool stunned;
	public bool revertAfterStunned = true;
	public float hitDelay = 0.1f;
	/// <summary>
	/// Countdown for the hit throttle. Update lowers it each frame, and a weapon collision counts
	/// only once it reaches 0, which resets it to hitDelay. With hitDelay 0.1 at 60 fps, about six
	/// frames pass before the next hit registers.
	/// </summary>
	private float baseTime = 0.1f;
	public int addForce = 100;

	void Update()
	{
		baseTime -= Time.deltaTime;
	}

	// Make it Inviulnerable indefinitely
	public void GoInvulnerable()
	{
		Invulnerable = true;
	}

	public void StopInvulnerable()
	{
		Invulnerable = false;
	}

	public void RegisterHit(float damage, float stunDuration)
	{
		if (!Invulnerable)
		{
			healthMod.RegisterDamage(damage);
			if (stunned)
			{
				// Stopping the running stun by name means its end step never runs, so the stun
				// lasts the full duration again from this hit.
				StopCoroutine("BeStunned");
			}
			StartCoroutine("BeStunned", stunDuration);
		}
	}

	public void RegisterHitFromWeapon(WeaponStats ws)
	{
		if (!Invulnerable)
		{
			healthMod.RegisterDamage(ws.Damage());
			if (stunned)
			{
				StopCoroutine("BeStunned");
			}
			StartCoroutine("BeStunned", ws.stunDuration);
		}
	}

	IEnumerator BeStunned(float stunDuration)
	{
		stunned = true;
		logic.RegisterEvent(LogicEvent.HIT);
		yield return new WaitForSeconds(stunDuration);
		if (revertAfterStunned)
		{
			logic.Revert();
			
		}
		else
		{
			logic.SwitchToState(postStunnedState);
		}
		stunned = false;
	}

	// Temporarily make yourself invulnerable
	public void GoInvulnerableForSeconds(float time)
	{
		StartCoroutine("InvulnerabilityTimer", time);
	}

	IEnumerator InvulnerabilityTimer(float time)
	{
		GoInvulnerable();
		yield return new WaitForSeconds(time);
		StopInvulnerable();
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon")
		{
			DLog.Log("Hit");
			baseTime = hitDelay;
			PoolBoss.SpawnInPool(hitFX.transform, coll.contacts[0].point, Quaternion.identity);

			WeaponStats ws = coll.contacts[0].collider.gameObject.GetComponent<WeaponStats>();
			RegisterHitFromWeapon(ws);

			StartCoroutine("DoKnockback", coll);
		}
	}

	IEnumerator DoKnockback(Collision2D coll)
	{
		Vector3 dir = transform.position - coll.transform.position;
        Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
        if (rb2d != null)
        {
            rb2d.AddForce(dir.normalized * addForce);
        }
		yield return new WaitForSeconds(0.25f);
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}
}
