/*
 * A breakable object that takes damage from weapon contacts, from the player while invulnerable,
 * or from other scripts through Damage. It swaps to a damaged sprite at half health and breaks at
 * zero. Start caches components and the current weapon stats, and the weapon-change event
 * refreshes those stats. A shared baseTime countdown limits how often hits count. Breaking fades
 * the sprite, disables the collider and spawns effects and items, then either schedules a timed
 * reset through Wait or removes the component. Re-enabling after Start, or a game reset while
 * active, restores everything through Respawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class BreakableScript : MonoBehaviour
{
	public int health;
	private int originalHealth;
	/// <summary>
	/// Set in Start to health divided by two, rounded up. A health of 5 gives 2.5, rounded to 3, so
	/// the damaged sprite shows once health reaches 3 or less.
	/// </summary>
	private int halfHealth;
	public bool death;
	/// <summary>
	/// Guards the break sequence so that further hits at or below zero health do not repeat it.
	/// Wait and Respawn clear it again.
	/// </summary>
	private bool deathChecked;

	public bool spriteChanged;

	public bool bSpawnItem = true;

	private SpriteRenderer sr;
	private BoxCollider2D bc2d;
	private CircleCollider2D cir2d;
	/// <summary>
	/// True when the object has no BoxCollider2D. Every enable and disable then targets the circle
	/// collider instead.
	/// </summary>
	private bool cirCollider;

	public Sprite damageSprite;
	private Sprite originalSprite;
	private bool dmgSprite;
	
	private int specialUrn;
	
	private GameEvents events;
	
	private WeaponStats ws;

	public Transform player;
	
	private float delay = .25f;
	
	/// <summary>
	/// Counts down in Update. A hit only counts once this reaches zero, and each hit resets it to
	/// delay, so contacts less than 0.25 s apart are ignored.
	/// </summary>
	private float baseTime;
	public Transform breakableFX;
	public Transform halfDmgFX;

    public Transform spawnFX;

    public Transform hitFX;
	
	public bool enemyDeath;
	
	private GameplayManager gm;

    public int backForce;

    public DeathSpawn ds;

    public float randomRespawnTimeMin;
    public float randomRespawnTimeMax;

    private bool started;

    [SoundGroup]
    public string deathSoundName;
    [SoundGroup]
    public string hitSoundName;
	
	//===========================================================
	
	private void Start()
	{
		gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
		
		player = GameObject.FindGameObjectWithTag("Player").transform;
		
		sr = GetComponent<SpriteRenderer>();
		bc2d = GetComponent<BoxCollider2D>();
		if (bc2d == null)
		{
			cir2d = GetComponent<CircleCollider2D>();
			cirCollider = true;
		}
		originalSprite = sr.sprite;
		originalHealth = health;
		
		events = GameObject.Find("Scripts").GetComponent<GameEvents>();

		if (damageSprite != null)
			dmgSprite = true;
		
		// Dividing by 2f keeps the half; an integer division would round 5 down to 2 instead of up
		// to 3.
		halfHealth = Mathf.CeilToInt(health / 2f);
		
		ws = GetWeaponStats();

        // OnEnable runs before Start on the first activation. Skipping Respawn until this is set
        // keeps it from using the renderer and colliders before they are cached.
        started = true;
	}

    //===========================================================

    private void OnEnable()
    {
        GameEvents.weaponChangeEvent += HandleWeaponChangeEvent;
        GameEvents.gameReset += HandlegameReset;

        if(started)
            Respawn();
    }

    //===========================================================

    private void OnDisable()
    {
        GameEvents.weaponChangeEvent -= HandleWeaponChangeEvent;
        GameEvents.gameReset -= HandlegameReset;
    }
	
	//===========================================================

	private void HandleWeaponChangeEvent(int specialAbility)
    {
        ws = GetWeaponStats();
    }

     //===========================================================

    private void HandlegameReset()
    {
        if (gameObject.activeSelf)
            Respawn();
    }
	
	//===========================================================
	
	private void Update()
	{
		baseTime -= Time.deltaTime;
	}

	//===========================================================
	
	private void OnCollisionEnter2D(Collision2D coll)
	{
		// Only the collider of the first contact point decides whether the hit came from the
		// weapon.
		if (baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon")
		{
			PoolBoss.SpawnInPool(hitFX, coll.contacts[0].point, Quaternion.identity);
			
			int dmg = 0;
			
			// Special ability 2 deals a fixed 20 instead of the weapon's own damage.
			if (ws.specialAbility == 2)
			{
				dmg = 20;
			}
			else
			{
                dmg = ws.Damage();
			}

			// Picks one of four rotations: 0, 90, 180 or 270 degrees.
			int angle = UnityEngine.Random.Range(0, 4) * 90;

			Transform hitEffect = PoolBoss.SpawnInPool(ws.hitEffect, coll.contacts[0].point, Quaternion.Euler(0,0,angle));
            

			if( ws.sizeUpEffect )
			{
				// Grows x and y by 5% of their current scale; z gets 1 added to it.
				hitEffect.localScale += new Vector3( hitEffect.localScale.x * .05f, hitEffect.localScale.y * .05f, 1.0f );
			}

			baseTime = delay;

			health -= dmg;
			
			CheckForDeath();

			// The hit sound plays only while the object is not yet broken. The break itself plays
			// the death sound in CheckForDeath.
			if ( !deathChecked )
			{
                MasterAudio.PlaySoundAndForget(hitSoundName);
			}
			// Pushes the player along the vector from this object to the colliding object, scaled
			// by backForce.
			player.GetComponent<Rigidbody2D>().AddForce((coll.transform.position - transform.position) * backForce);
		}
		else if (baseTime <= 0 && coll.contacts[0].collider.tag == "Player" && PowerUpManager.isInvulnerable)
		{
			PoolBoss.SpawnInPool(hitFX, coll.contacts[0].point, Quaternion.identity);
			int dmg = 1;
			
			baseTime = delay;
			
			health -= dmg;
			
			CheckForDeath();
			if ( !deathChecked )
            {
                MasterAudio.PlaySoundAndForget(hitSoundName);
			}
			player.GetComponent<Rigidbody2D>().AddForce((coll.transform.position - transform.position) * backForce);
		}
	}
	
	//===========================================================
	
	//for collisions done by indirect means. rays and whatnot, damage 
	//needs to be applied by an outside script.
	public void Damage(Vector3 contact, int dmg)
	{
		// Unlike contact hits, this path plays no hit sound. It also uses the gameplay manager's
		// projectile effect rather than the weapon's hit effect.
		PoolBoss.SpawnInPool(hitFX, contact, Quaternion.identity);
		
		baseTime = delay;

		health -= dmg;
		
		CheckForDeath();

        int angle = UnityEngine.Random.Range(0, 4) * 90;

		PoolBoss.SpawnInPool(gm.projHitEffect, contact, Quaternion.Euler(0,0,angle));
	}
	
	//===========================================================
	
	private void LerpAlpha()
	{
		sr.DOFade(0, .5f);
	}
	
	//===========================================================

	private void CheckForDeath()
	{
		// The sprite check runs first, so a single hit that takes health from full to zero still
		// swaps to the damaged sprite.
		CheckForDmgSprite();
		
		if (health <= 0)
		{
            MasterAudio.PlaySoundAndForget(deathSoundName);

			if (deathChecked == false)
			{
				// enemyDeath suppresses one BrokeObject report and is cleared at the same time.
				if (!enemyDeath)
				{
					events.BrokeObject(1, transform.position);
				}
				else
					enemyDeath = false;
				
				death = true;
				LerpAlpha();

                // A nonzero minimum respawn time selects the respawn path. Zero means the
                // component is removed after two seconds.
                if (randomRespawnTimeMin != 0)
                {
                    StartCoroutine(Wait(1f));
                }
                else
                    StartCoroutine(WaitAndDestroy());
				
                if (cirCollider)
                    cir2d.enabled = false;
                else
                    bc2d.enabled = false;

				PoolBoss.SpawnInPool(breakableFX, transform.position, Quaternion.identity);

                if (bSpawnItem)
                {
                    ds.OnDeath();
                }
				
				deathChecked = true;
			}
		}
	}
	
	//===========================================================

	private void CheckForDmgSprite()
	{
		// The swap happens at most once per life, because spriteChanged blocks repeats. Without a
		// damageSprite nothing happens here.
		if (health <= halfHealth && spriteChanged == false)
		{
			if (dmgSprite == true)
			{
				spriteChanged = true;
				sr.sprite = damageSprite;
				
				// With no dedicated half-damage effect, the break effect is reused.
				if (halfDmgFX != null)
				{
					PoolBoss.SpawnInPool(halfDmgFX, transform.position, Quaternion.identity);
				}
				else
				{
					PoolBoss.SpawnInPool(breakableFX, transform.position, Quaternion.identity);	
				}
			}
		}
	}
	
	//===========================================================

	//for scarabs and their respawn time, waits x seconds
	//then resets the breakable
	private IEnumerator Wait(float duration)
	{
		// Waits 1 s, then the random respawn time, then resets health, sprite and flags and fades
		// back in. The collider comes back 1.5 s after that. Unlike Respawn, this path leaves
		// death set.
		yield return new WaitForSeconds(duration);

        if (cirCollider)
            cir2d.enabled = false;
        else
            bc2d.enabled = false;

        yield return new WaitForSeconds(UnityEngine.Random.Range(randomRespawnTimeMin, randomRespawnTimeMax));

        PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);

        sr.sprite = originalSprite;
        // Alpha is forced to 1 first, then DOFade tweens it toward 1 over 0.1 s.
        sr.color = new Color(1, 1, 1, 1);
        health = originalHealth;
        deathChecked = false;
        spriteChanged = false;
        
        
        sr.DOFade(1, .1f);

		yield return new WaitForSeconds(1.50f);

        if (cirCollider)
            cir2d.enabled = true;
        else
            bc2d.enabled = true;
	}

    //===========================================================

    private void Respawn()
    {
        sr.sprite = originalSprite;
        sr.color = new Color(1, 1, 1, 1);
        health = originalHealth;
        deathChecked = false;
        spriteChanged = false;
        death = false;
        sr.DOFade(1, .1f);

        if (cirCollider)
            cir2d.enabled = true;
        else
            bc2d.enabled = true;
    }
	
	//===========================================================

	private IEnumerator WaitAndDestroy()
	{
		yield return new WaitForSeconds(2.0f);
		
		// Removes only this component; the game object and its renderer stay in the scene.
		Destroy(this);
	}
	
	//===========================================================

	//so whenever a projectile hits and they call this script to check which urn
	//they are hitting, it doesnt have to find the weaponstats script more than once
	//will reset on weapon change or when fired. Used in conjunction with Event
	private WeaponStats GetWeaponStats()
	{
		// Finds the object tagged Weapon on each call. It is called only from Start and from the
		// weapon-change handler.
		WeaponStats stats = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
		return stats;
	}
}
