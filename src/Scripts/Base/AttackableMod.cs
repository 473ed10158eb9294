/*
 * Resolves each way an enemy can be damaged: weapon collisions, contact with the player while
 * PowerUpManager.isInvulnerable is set, projectiles, and direct calls from other scripts. The
 * damaging paths subtract health through healthMod and play pooled effects, a red flash, the Hit
 * animation and sounds. Most also start BeStunned, which sends a hit event to the AILogic and
 * later reverts or switches its state, together with a knockback coroutine. All paths share the
 * hit and stunned flags, Invulnerable and the baseTime throttle. Start must run first to find the
 * GameplayManager, and OnSpawned to pick up the owner's sounds.
 */
using UnityEngine;
using System.Collections;

public class AttackableMod : MonoBehaviour
{
    public HealthMod healthMod;
	public AILogic logic;
	public PathFindMod aipath;
	/// <summary>
	/// Set true by every damaging path and cleared by whichever finishes first: the end of
	/// BeStunned or a knockback coroutine.
	/// </summary>
	internal bool hit;
	public bool Invulnerable { get; private set; }

    /// <summary>
    /// State passed to logic.SwitchToState after a stun when revertAfterStunned is false.
    /// </summary>
    public int postStunnedState = 7;
    public GameObject hitFX;
    public GameObject invulnHitFX;
	private AttackableMod cachedAttackableMod;
	public bool stunned;
	public bool revertAfterStunned = true;
	public float hitDelay = 0.1f;
	/// <summary>
	/// Throttle that Update counts down. The Weapon and player-contact branches accept a hit only
	/// at or below 0 and then reset it to hitDelay. ExternalHit and ExternalDamage reset it without
	/// checking it, and shield hits on an invulnerable enemy leave it unchanged.
	/// </summary>
	private float baseTime = 0.1f;
	public int addForce = 100;
    public int addForceInvuln = 500;
    public SpriteRenderer sr;
    public Animator anim;
    public FlipArt flip;
    /// <summary>
    /// Reset in OnSpawned. The flash checks pick RepeatFlashing only while it is false.
    /// </summary>
    private bool aboutToDie = false;
    public bool isGhost;
    public bool isBoss;

    public bool flashRed;
    public GameObject spriteObj;
    public HealthMod healthScript;
    public FlashRed redScript;
    private WeaponStats weaponStats;
    private GameplayManager gm;
    public GameObject owner;
    private EnemySounds sounds;
    public HitByAbility hitAbility;

    void Start()
    {
        // Supplies the projHitEffect and invulnHitEffect prefabs used by the projectile, external
        // and player-contact paths.
        gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
    }

    void OnEnable()
    {
        // Paired with OnDisable, so each enable adds exactly one handler. Without the removal, a
        // re-enabled object would be called once for every past enable.
        GameEvents.weaponChangeEvent += HandleWeaponChange;
    }

    void OnDisable()
    {
        GameEvents.weaponChangeEvent -= HandleWeaponChange;
    }

    void HandleWeaponChange(int num)
    {
        // The event's number is ignored. The cached WeaponStats is re-read from the object tagged
        // Weapon, so the flash checks use the current weapon's minDamage.
        weaponStats = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
    }

	void Update()
	{
		baseTime -= Time.deltaTime;
	}

    public void OnSpawned()
    {
        aboutToDie = false;
        // Until this runs, sounds is null and every sound call below is skipped by its null check.
        sounds = owner.GetComponent<EnemySounds>();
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

    public void RegisterHit(float damage, float stunDuration, bool ability = false)
    {
        // A boss takes exactly 1 per call here, in RegisterHitFromWeapon and in
        // RegisterHitFromProjectile; for example, a 3.5 hit becomes 1. ExternalDamage has no such
        // clamp.
        if(isBoss)
        {
            damage = 1;
        }

		if (!Invulnerable)
		{
			hit = true;
			healthMod.RegisterDamage(damage);
            UpdateAbilityHit(ability);
            if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);

			// A running stun is stopped by name so its end step never fires. The new stun then
			// runs its full duration from this hit, so repeated hits extend the stun.
			if (stunned)
			{
				StopCoroutine("BeStunned");
			}
			StartCoroutine("BeStunned", stunDuration);
		}
    }

    /// <summary>
    /// Applies damage only. It ignores Invulnerable and isBoss and starts no stun, sound or
    /// knockback, so hit stays true until another path's coroutine clears it.
    /// </summary>
    public void RegisterHitUI(float damage)
    {
        hit = true;
        healthMod.RegisterDamage(damage);
    }

	public void RegisterHitFromWeapon(WeaponStats ws)
	{
		if (!Invulnerable)
		{
			hit = true;
            float dmg = ws.Damage();

            // The clamp comes after ws.Damage(), so for bosses the weapon's value is computed and
            // then replaced.
            if(isBoss)
            {
                dmg = 1;
            }

            healthMod.RegisterDamage(dmg);
            if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
			if (stunned)
			{
				StopCoroutine("BeStunned");
			}
			StartCoroutine("BeStunned", ws.stunDuration);
		}
	}

    public void RegisterHitFromProjectile(int dmg, bool ability = false)
    {
        DLog.Log("Register hit from projectile");
        if (!Invulnerable)
        {
            hit = true;

            if(isBoss)
            {
                dmg = 1;
            }

            healthMod.RegisterDamage(dmg);
            UpdateAbilityHit(ability);
            if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
            if (stunned)
            {
                StopCoroutine("BeStunned");
            }
            // Projectiles always stun for a fixed 0.5 s.
            StartCoroutine("BeStunned", 0.5f);
        }
    }

	/// <summary>
	/// Halts pathing and re-enables flipping, marks the enemy stunned, sends LogicEvent.HIT and
	/// then waits. Afterwards, a living enemy returns to its previous AI state or goes to
	/// postStunnedState, while a dead one is left alone. hit and stunned are cleared either way.
	/// </summary>
	IEnumerator BeStunned(float stunDuration)
	{
        if(aipath != null)
        {
            aipath.StopPathing();
        }

        if(flip != null && flip.disableFlip) {
            flip.disableFlip = false;
        }

		stunned = true;
		logic.RegisterEvent(LogicEvent.HIT);
		yield return new WaitForSeconds(stunDuration);
        if (healthMod.Alive)
        {
            if (revertAfterStunned)
            {
                logic.Revert();
            }
            else
            {
                logic.SwitchToState(postStunnedState);
            }
        }
		hit = false;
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
		// Only the first contact is inspected. Weapon hits wait for the throttle to expire; shield
		// hits on an invulnerable enemy also wait but don't reset baseTime, so once it expires
		// they repeat on every collision.
		if (baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon")
		{
			if (!Invulnerable)
			{
				hit = true;
				baseTime = hitDelay;
				PoolBoss.SpawnInPool(hitFX.transform, coll.contacts[0].point, Quaternion.identity);

				WeaponStats ws = coll.contacts[0].collider.gameObject.GetComponent<WeaponStats>();
				// The Invulnerable check above has already passed, so this call always applies the
				// damage, plays the damage sound and starts the weapon's stun.
				RegisterHitFromWeapon(ws);

				// Random.Range with ints excludes the upper bound, so the rotation is 0, 90, 180
				// or 270 degrees.
				int randRot = Random.Range(0, 4) * 90;

                Transform colEffect = PoolBoss.SpawnInPool(ws.hitEffect, coll.contacts[0].point, Quaternion.Euler(0, 0, randRot));

                if (ws.sizeUpEffect)
                {
                    // Grows x and y by 5% and z by 1, so a (1, 1, 1) effect becomes (1.05, 1.05,
                    // 2).
                    colEffect.localScale += new Vector3(colEffect.localScale.x * 0.05f, colEffect.localScale.y * 0.05f, 1);
                }

                if (flashRed)
	            {
                    // Do a blink, then set it to do the last a bit longer / end on color
                    if(healthScript.currentHealth - ws.minDamage <= 0 && !aboutToDie)
                    {
                        redScript.RepeatFlashing(spriteObj);
                    }
                    // Otherwise, it's a normal blink
                    else if(!redScript.flashing)
                    {
                        redScript.BlinkRed(spriteObj);
                    }
	            }

                // The Hit animation and damage sound play only while the enemy survives. The sound
                // restarts after everything playing on this transform is stopped.
                if (healthMod.currentHealth > 0)
                {
                    anim.SetTrigger("Hit");
                                        DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
                    if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
                }

				StartCoroutine("DoKnockback", coll);
			}
			else
			{
				DLog.Log("Hit invulnerable enemy");
                if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.shieldHitSound);
                PoolBoss.SpawnInPool(invulnHitFX.transform, coll.contacts[0].point, Quaternion.identity);

                // Instead of the enemy moving, the colliding body is pushed away from it with the
                // larger addForceInvuln.
                Rigidbody2D rb = coll.gameObject.GetComponent<Rigidbody2D>();
                if (rb != null) {
                    rb.AddForce((coll.transform.position - transform.position).normalized * addForceInvuln);
                }
			}
		}
        else if (baseTime <= 0 && coll.contacts[0].collider.tag == "Player" && PowerUpManager.isInvulnerable)
        {
            if (!Invulnerable)
            {
                DLog.Log("Damage from invulerability");
                hit = true;
                baseTime = hitDelay;
                PoolBoss.SpawnInPool(hitFX.transform, coll.contacts[0].point, Quaternion.identity);
                healthMod.RegisterDamage(1);
                int randRot = Random.Range(0, 4) * 90;
                PoolBoss.SpawnInPool(gm.invulnHitEffect, coll.contacts[0].point, Quaternion.Euler(0, 0, randRot));

                if (flashRed)
                {
                    // Do a blink, then set it to do the last a bit longer / end on color
                    if (healthScript.currentHealth - 1 <= 0 && !aboutToDie)
                    {
                        redScript.RepeatFlashing(spriteObj);
                    }
                    // Otherwise, it's a normal blink
                    else if (!redScript.flashing)
                    {
                        redScript.BlinkRed(spriteObj);
                    }
                }

                if (healthMod.currentHealth > 0)
                {
                    anim.SetTrigger("Hit");
                                        DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
                    if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
                }

                StartCoroutine("DoKnockback", coll);
            }
            else
            {
                DLog.Log("Hit invulnerable enemy with your own invulnerability");
                if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.shieldHitSound);
                PoolBoss.SpawnInPool(invulnHitFX.transform, coll.contacts[0].point, Quaternion.identity);

                Rigidbody2D rb = coll.gameObject.GetComponent<Rigidbody2D>();
                if (rb != null)
                {
                    rb.AddForce((coll.transform.position - transform.position).normalized * addForceInvuln);
                }
            }
        }
	}

	public void ProjectileHit(Vector3 pos, bool ability = false)
	{
        // Looks up WeaponStats if no weapon-change event has fired since enable. Only its
        // minDamage is read, for the flash choice.
        if(weaponStats == null)
        {
            weaponStats = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
        }

		// Ghosts ignore projectiles entirely. For others, the hit effect, Hit animation and
		// knockback run even when invulnerable; only the damage, flash and stun need
		// vulnerability.
		if (!isGhost) {
			PoolBoss.SpawnInPool(hitFX.transform, transform.position, Quaternion.identity);

			if (!Invulnerable) {
				hit = true;
                healthMod.RegisterDamage(1);
                UpdateAbilityHit(ability);

                int randRot = Random.Range(0, 4) * 90;
                PoolBoss.SpawnInPool(gm.projHitEffect, pos, Quaternion.Euler(0, 0, randRot));

                if (flashRed) {
                    if(healthScript.currentHealth - weaponStats.minDamage <= 0 && !aboutToDie) {
                        redScript.RepeatFlashing(spriteObj);
                    }
                    else if(!redScript.flashing) {
                        redScript.BlinkRed(spriteObj);
                    }
                }

				if (stunned) {
					StopCoroutine("BeStunned");
				}
				StartCoroutine("BeStunned", 0.5f);
			}

			if (healthMod.currentHealth > 0) {
				anim.SetTrigger("Hit");
				DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
                if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
			}

			StartCoroutine("ProjKnockback", pos);
		}
	}

    /// <summary>
    /// Works like the Weapon branch of OnCollisionEnter2D, for a collision passed in by another
    /// script. It has no player-contact branch.
    /// </summary>
    public void CollisionReplacement(Collision2D coll)
    {
        if (baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon")
        {
            if (!Invulnerable)
            {
                hit = true;
                baseTime = hitDelay;
                PoolBoss.SpawnInPool(hitFX.transform, coll.contacts[0].point, Quaternion.identity);

                WeaponStats ws = coll.contacts[0].collider.gameObject.GetComponent<WeaponStats>();
                RegisterHitFromWeapon(ws);

                int randRot = Random.Range(0, 4) * 90;

                Transform colEffect = PoolBoss.SpawnInPool(ws.hitEffect, coll.contacts[0].point, Quaternion.Euler(0, 0, randRot));

                if (ws.sizeUpEffect)
                {
                    colEffect.localScale += new Vector3(colEffect.localScale.x * 0.05f, colEffect.localScale.y * 0.05f, 1);
                }

                if (flashRed)
                {
                    // Do a blink, then set it to do the last a bit longer / end on color
                    if (healthScript.currentHealth - ws.minDamage <= 0 && !aboutToDie)
                    {
                        redScript.RepeatFlashing(spriteObj);
                    }
                    // Otherwise, it's a normal blink
                    else if (!redScript.flashing)
                    {
                        redScript.BlinkRed(spriteObj);
                    }
                }

                if (healthMod.currentHealth > 0)
                {
                    anim.SetTrigger("Hit");
                    DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
                    if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
                }

                StartCoroutine("DoKnockback", coll);
            }
            else
            {
                DLog.Log("Hit invulnerable enemy");
                if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.shieldHitSound);
                PoolBoss.SpawnInPool(invulnHitFX.transform, coll.contacts[0].point, Quaternion.identity);

                Rigidbody2D rb = coll.gameObject.GetComponent<Rigidbody2D>();
                if (rb != null)
                {
                    rb.AddForce((coll.transform.position - transform.position).normalized * addForceInvuln);
                }
            }
        }
    }

	/// <summary>
	/// Deals 1 damage, with the effects and knockback centred on the other collider's position.
	/// </summary>
	public void ExternalHit(Collider2D coll, bool ability = false)
	{
		if (!Invulnerable) {
			hit = true;
			baseTime = hitDelay;
			PoolBoss.SpawnInPool(hitFX.transform, coll.transform.position, Quaternion.identity);

			hit = true;
            healthMod.RegisterDamage(1);
            UpdateAbilityHit(ability);

            int randRot = Random.Range(0, 4) * 90;
            PoolBoss.SpawnInPool(gm.projHitEffect, coll.transform.position, Quaternion.Euler(0, 0, randRot));

            // WeaponStats is needed only for the flash check, so it is looked up only when
            // flashRed is set.
            if(flashRed && weaponStats == null)
            {
                weaponStats = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
            }

            if (flashRed) {
                if(healthScript.currentHealth - weaponStats.minDamage <= 0 && !aboutToDie) {
                    redScript.RepeatFlashing(spriteObj);
                }
                else if(!redScript.flashing) {
                    redScript.BlinkRed(spriteObj);
                }
            }

			if (stunned) {
				StopCoroutine("BeStunned");
			}
			StartCoroutine("BeStunned", 0.5f);

			if (healthMod.currentHealth > 0) {
				anim.SetTrigger("Hit");
				DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
                if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
			}

			StartCoroutine("ProjKnockback", coll.transform.position);
		}
		else
		{
			DLog.Log("Hit invulnerable enemy");
            if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.shieldHitSound);
            PoolBoss.SpawnInPool(invulnHitFX.transform, coll.transform.position, Quaternion.identity);

			// When this enemy is invulnerable, the other collider's body is pushed away instead.
			Rigidbody2D rb = coll.gameObject.GetComponent<Rigidbody2D>();
			if (rb != null)
			{
				rb.AddForce((coll.transform.position - transform.position).normalized * addForceInvuln);
			}
		}
	}

    // Don't use unless you really need to, kinda loses its impact
    public void ExternalDamage(int dmg, Vector3 pos, bool ability = false)
    {
        // Demo mode lets damage through even when the enemy is invulnerable.
        if (!Invulnerable || AppOptions.demoMode)
        {
            DLog.Log("Damaging enemy... with ability? " + ability);
            hit = true;
            baseTime = hitDelay;
            PoolBoss.SpawnInPool(hitFX.transform, pos, Quaternion.identity);

            hit = true;
            DLog.Log(gameObject.name + " HealthMod health b4: " + healthMod.currentHealth);
            healthMod.RegisterDamage(dmg);
            DLog.Log(gameObject.name + " HealthMod health after: " + healthMod.currentHealth);
            UpdateAbilityHit(ability);

            int randRot = Random.Range(0, 4) * 90;
            PoolBoss.SpawnInPool(gm.projHitEffect, pos, Quaternion.Euler(0, 0, randRot));

            if (flashRed)
            {
                // Health is already reduced, so dmg is subtracted a second time: with 4 health and
                // dmg 2, 2 - 2 = 0 picks RepeatFlashing.
                if (healthScript.currentHealth - dmg <= 0 && !aboutToDie)
                {
                    redScript.RepeatFlashing(spriteObj);
                }
                else if (!redScript.flashing)
                {
                    redScript.BlinkRed(spriteObj);
                }
            }

            if (stunned)
            {
                StopCoroutine("BeStunned");
            }
            StartCoroutine("BeStunned", 0.5f);

            if (healthMod.currentHealth > 0)
            {
                anim.SetTrigger("Hit");
                DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
                if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
            }

            StartCoroutine("DoKnockbackFromCenter");
        }
        else
        {
            DLog.Log("Hit invulnerable enemy");
            if(sounds != null) DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.shieldHitSound);
            PoolBoss.SpawnInPool(invulnHitFX.transform, pos, Quaternion.identity);

            // Even an invulnerable enemy is knocked back, in a random direction.
            StartCoroutine("DoKnockbackFromCenter");
        }
    }

	/// <summary>
	/// Pushes this enemy away from the other collider with addForce, then clears hit after 0.25 s.
	/// Overlapping knockbacks aren't stopped, so the first one to finish clears the flag.
	/// </summary>
	IEnumerator DoKnockback(Collision2D coll)
	{
		Vector3 dir = transform.position - coll.transform.position;
        Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
        if (rb2d != null)
        {
            rb2d.AddForce(dir.normalized * addForce);
        }
		yield return new WaitForSeconds(0.25f);
		hit = false;
	}

    IEnumerator DoKnockbackFromCenter()
    {
        // insideUnitCircle gives a random 2D point with z 0. After normalizing, the push is always
        // addForce strong; a zero vector normalizes to zero and gives no push.
        Vector3 dir = Random.insideUnitCircle;
        Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
        if (rb2d != null)
        {
            rb2d.AddForce(dir.normalized * addForce);
        }
        yield return new WaitForSeconds(0.25f);
        hit = false;
    }

	/// <summary>
	/// Same push as DoKnockback, but away from a point instead of a collision.
	/// </summary>
	IEnumerator ProjKnockback(Vector3 coll)
	{
		Vector3 dir = transform.position - coll;
        Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
        if (rb2d != null)
        {
            rb2d.AddForce(dir.normalized * addForce);
        }
		yield return new WaitForSeconds(0.25f);
		hit = false;
	}

    public void SRDisable()
    {
        sr.enabled = false;
    }

    /// <summary>
    /// Fetches HitByAbility on first use and records whether the latest damage came from an
    /// ability. Each call overwrites the previous value.
    /// </summary>
    private void UpdateAbilityHit(bool ability)
    {
        if(hitAbility == null)
        {
            hitAbility = GetComponent<HitByAbility>();
        }

        hitAbility.hitByAbility = ability;
    }
}
