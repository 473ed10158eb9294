/*
 * Plays the boss's death sequence once the state machine enters this state. Die starts bullet
 * time, plays sounds and disables the collider, and PlayOnce then does the bookkeeping: it updates
 * the spawner counts, raises kill events and spawns a chest. It then fades the death sprite while
 * Flash and Explode loop. The fade's completion callback sets spriteDead, which ends those loops,
 * and despawns the boss. The static dead flag is shared with the attack state, which checks it
 * before setting up an attack.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class BossKnightDieState : MonoBehaviour, AIState {
	public BossKnight owner;

	public Transform spritePivot;
	public Transform deathFX;
	public Transform deathFX2;

	public CircleCollider2D cir2d;
	public Animator anim;
	public SpriteRenderer sr;
	public HealthMod healthMod;

	public GameObject shadow;
	public GameObject spriteObj;

	public Transform[] deathFXSpawners;

	public float flashTime = 0.3f;
	public float solidTime = 0.3f;
	public float explodeTime = 0.5f;

	public Transform chestPrefab;

	public SpriteRenderer staffSR;
	public StaffSpin staffSpin;

	public SpriteRenderer deathSprite;

	public GameEvents events;

	private EndlessSpawner endSpawner;

	private HitByAbility hitAbility;

	public int stateID {
		get { return 5; }
	}
	private bool stateActive;
	internal Transform transform;
	/// <summary>
	/// Static, so it is shared by every instance. It is reset in Awake and OnSpawned and set in
	/// Enter.
	/// </summary>
	public static bool dead;
	private bool spriteDead;
	private EnemySpawner spawner;
	void Awake() {
		transform = GetComponent<Transform>();
		dead = false;
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
		hitAbility = GetComponent<HitByAbility>();
	}

	void OnSpawned() {
		if(AppOptions.endless) {
			endSpawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EndlessSpawner>();
		}
		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		spriteDead = false;
		dead = false;
	}

	public void Enter() {
		stateActive = true;
		dead = true;
		Die();
	}

	public void Execute() {

	}

	public void Exit() {
	}

	private void Die() {
		// Outside endless mode bullet time starts at once. In endless mode PlayOnce starts it only
		// after the spawner bookkeeping.
		if(!AppOptions.endless) {
			DLog.Log("Engaging bullet time");
			BulletTime.engageBT = true;
		}

		MasterAudio.PlaySound3DFollowTransformAndForget(owner.sounds.deathSound, transform);
		StopAllCoroutines();
		cir2d.enabled = false;
		StartCoroutine(PlayOnce("Death"));
	}

	/// <summary>
	/// The parameter is the animator bool name ("Death" from Die). It hides the static dead field
	/// within this method.
	/// </summary>
	IEnumerator PlayOnce(string dead) {
		if(AppOptions.endless) {
			endSpawner.bossCount--;
			endSpawner.bossSpawns.Remove(ENEMYID.BOSSKNIGHT);
			endSpawner.StopBossSoundtrack();
		}

		// This fades every playlist to silence over 1 second. The playlists are stopped outright
		// two seconds after the flash and explosion loops start.
		MasterAudio.FadeAllPlaylistsToVolume(0f, 1f);
		events.BossKilled(ENEMYID.BOSSKNIGHT, transform.position);

		// Credit goes to the ability-kill event if the killing blow was tagged by HitByAbility or
		// the player was dashing.
		if(hitAbility.hitByAbility || PlayerControl.isDashing) {
			events.AbilityKill();
		}

		

		DLog.Log("Dying");

		sr.enabled = false;
		deathSprite.enabled = true;
		staffSpin.StartSpin();
		staffSR.enabled = true;

		if(AppOptions.endless) {
			DLog.Log("Engaging bullettime");
			BulletTime.engageBT = true;
		}

		anim.SetBool(dead, true);

		Transform chest = PoolBoss.SpawnInPool(chestPrefab, transform.position, Quaternion.identity);
		spawner.bossChest = chest;
		chest.GetComponent<SpriteRenderer>().color = Color.white;

		PoolBoss.Spawn(deathFX2, transform.position, Quaternion.identity, transform);

		deathSprite.DOColor(Color.black, 1f);
		yield return new WaitForSeconds(1f);
		StartCoroutine(Flash());
		StartCoroutine(Explode());

		// After the 1 s darkening, this 4 s fade ends in FadeDone, so the flashes and explosions
		// run for about four seconds.
		deathSprite.DOFade(0f, 4f).OnComplete(FadeDone);
		shadow.GetComponent<SpriteRenderer>().DOFade(0f, 5f);

		anim.SetBool(dead, false);
		yield return new WaitForSeconds(1f);
		yield return new WaitForSeconds(1f);

		MasterAudio.StopAllPlaylists();
		// On a normal non-final level, every object tagged "Enemy" takes 10 damage. This requires
		// each one to carry a Damage component.
		if(!AppOptions.endless && !spawner.finalLevel) {
			GameObject[] allEnemies = GameObject.FindGameObjectsWithTag("Enemy");
			foreach(GameObject g in allEnemies) {
				g.GetComponent<Damage>().ReceiveDamage(10, false);
			}
		}
		else {
			GameObject.FindGameObjectWithTag("Scripts2").GetComponent<TileFadeOut>().ResetMusic();
		}
		
		yield return new WaitForSeconds(2.5f);
	}

	/// <summary>
	/// Setting spriteDead ends the Flash and Explode loops on their next pass, and the boss returns
	/// to the pool.
	/// </summary>
	public void FadeDone() {
		spriteDead = true;
		PoolBoss.Despawn(transform);
		DLog.Log("Done and despawned");
	}

	private IEnumerator Flash() {
		while(!spriteDead) {
			deathSprite.enabled = false;
			yield return new WaitForSeconds(flashTime);
			deathSprite.enabled = true;
			yield return new WaitForSeconds(solidTime);
		}
	}

	private IEnumerator Explode() {
		while(!spriteDead) {
			MasterAudio.PlaySound3DFollowTransformAndForget(owner.sounds.bossExplodeSound, transform);
			// The int overload of Random.Range excludes the maximum, so any spawner in the array
			// can be picked, but the array must not be empty.
			PoolBoss.SpawnInPool(deathFX, deathFXSpawners[UnityEngine.Random.Range(0, deathFXSpawners.Length)].position, Quaternion.identity);
			yield return new WaitForSeconds(explodeTime);
		}
	}
	
}
