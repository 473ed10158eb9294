/*
 * Takes a ghost out of play, either when it is killed or when it outlives the spawner's level
 * timer. On entry it disables the collider, spawns a death effect, fades and shrinks the sprite,
 * and a second later resets the sprite, scale and health for pool reuse, reports the kill and
 * despawns. The timer coroutine started at each spawn does the same reset and despawn with kill
 * code 0 if the ghost is not dead by the time it runs out. Menu monsters skip the score pop, kill
 * report and death spawn.
 */
using UnityEngine;
using System.Collections;

public class GhostDieState : MonoBehaviour, AIState {

	public Transform spritePivot;
	private bool stateActive;
	new internal Transform transform;
	private GameEvents events;
	private HitByAbility hitAbility;
	/// <summary>
	/// Static, so every ghost shares one value; each spawn clears it and each death sets it.
	/// </summary>
	public static bool dead;
	private bool isDead;
	public CircleCollider2D cir2d;
	public Animator anim;
	public Transform deathFX;
	public SpriteRenderer sr;
	public HealthMod healthMod;
	public GameObject trail;
	private EnemySounds sounds;
	public DeathSpawn ds;
	public int stateID
	{
		get { return EnemyEnumHolder.GHOST_DIE_STATE;}
	}

	void Awake()
	{
		transform = GetComponent<Transform>();
		dead = false;
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
		sounds = GetComponent<EnemySounds>();
		hitAbility = GetComponent<HitByAbility>();
	}

	void OnSpawned()
	{
		dead = false;
		isDead = false;
		StartCoroutine(GhostDeathTimer());
	}
	
	public void Enter()
	{
		stateActive = true;
		dead = true;
		isDead = true;
		Die();
		
	}
	
	public void Execute()
	{
		
	}
	
	public void Exit()
	{
		
	}
	
	private void Die()
	{
		// Ends the level-timer coroutine, so it cannot reset and despawn the ghost a second time.
		StopAllCoroutines();
		cir2d.enabled = false;
		PoolBoss.SpawnInPool(deathFX, new Vector3(transform.position.x, transform.position.y, 0f), Quaternion.identity);
		iTween.FadeTo(sr.gameObject, 0f, 0.15f);
		StartCoroutine(PlayOnce("Death"));
	}

	IEnumerator PlayOnce(string dead)
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(sounds.deathSound, null);
		if(gameObject.GetComponent<IsMenuMonster>() == null){
				events.MonsterScorePop(4, transform.position);
			}

				iTween.ScaleTo(gameObject, Vector3.zero, 0.15f);
			yield return new WaitForSeconds(1f);
			sr.enabled = false;
			trail.SetActive(false);
			iTween.StopByName("ResetPos");
			sr.color = Color.white;
			transform.localScale = Vector3.one;
			healthMod.currentHealth = healthMod.maxHealth;
		DLog.LogWarning("Ghost death hit");
		if(gameObject.GetComponent<IsMenuMonster>() == null){
			events.MonsterKill(4);
		}
		// The ability kill is reported when an ability hit the ghost or the player was dashing,
		// whether or not it is a menu monster.
		if(hitAbility.hitByAbility || PlayerControl.isDashing){
			events.AbilityKill();
		}
		if(gameObject.GetComponent<IsMenuMonster>() == null){
			ds.OnDeath();
		}
				PoolBoss.Despawn(transform);


	}

	IEnumerator GhostDeathTimer()
	{
		EnemySpawner es = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		float timer = es.levelTimer;
		// A testing spawner replaces the level timer with 60 seconds.
		if(es.bTestingEnemy){
			timer = 60f;
		}
		while(timer > 0f)
		{

			timer -= Time.deltaTime;
			yield return null;
		}
		if(!isDead){
			iTween.ScaleTo(gameObject, Vector3.zero, 0.15f);
			yield return new WaitForSeconds(1f);
			sr.enabled = false;
			trail.SetActive(false);
			iTween.StopByName("ResetPos");
			sr.color = Color.white;
			transform.localScale = Vector3.one;
			healthMod.currentHealth = healthMod.maxHealth;
			DLog.LogWarning("Ghost death time");
			events.MonsterKill(0);
			
			PoolBoss.Despawn(transform);
		}
	}
	
}
