using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class BossLichDieState : MonoBehaviour, AIState {
	
	public 	BossLich				owner;
	public 	SpriteRenderer			deathSprite;
	public 	Transform				spritePivot;
	public 	Transform				deathFX;
	public 	Transform				deathFX2;
	public 	CircleCollider2D		cir2d;
	public 	Animator				anim;
	public 	SpriteRenderer			sr;
	public 	HealthMod				healthMod;
	public	GameObject				shadow;
	public 	GameObject				spriteObj;
	private 	GameEvents				events;
	public	float					flashTime = 0.3f;
	public	float					solidTime = 0.3f;
	public	float					explodeTime = 0.5f;
	private	HitByAbility			hitAbility;
	private EndlessSpawner 			endSpawner;
	private bool					stateActive;
	public	Transform[]				deathFXSpawners;
	public Transform				chestPrefab;
	public GameObject				staffFX;
	public SpriteRenderer			staffSR;
	public SpriteRenderer			deathBack;
	public StaffSpin				staffSpin;
	internal Transform transform;
	/// <summary>
	/// Static, so it is shared by every instance. Awake and OnSpawned reset it.
	/// </summary>
	public static bool				dead = false;
	private	bool					spriteDead;
	
	private EnemySpawner 			spawner;

	#region AIState interface
	public int stateID
	{
		get  { return EnemyState.Die; }
	}
	#endregion

	void Awake()
	{
		transform = GetComponent<Transform>();
		dead = false;
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
		hitAbility = GetComponent<HitByAbility>();
	}

	void OnSpawned()
	{
		if (AppOptions.endless)
		{
			endSpawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EndlessSpawner>();
		}

		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();

		spriteDead = false;

		dead = false;
	}

	public void Enter()
	{
		stateActive = true;
		dead = true;
		Die();
	}
	
	public void Execute()
	{
	}
	
	public void Exit()
	{
	}

	void Die()
	{
		if (!AppOptions.endless)
		{
			DLog.Log("Engaging bullet time");
			//start slowmo
			BulletTime.engageBT = true;
		}

		//sound
		MasterAudio.PlaySound3DFollowTransformAndForget(owner.sounds.deathSound, transform);

		// Ends any earlier death sequence before PlayOnce starts a new one.
		StopAllCoroutines();

		events.BossKilled(EnemyType.Lich, transform.position);

		if (hitAbility.hitByAbility || PlayerControl.isDashing)
		{
			events.AbilityKill();
		}

		//circ off
		cir2d.enabled = false;

		StartCoroutine(PlayOnce("Death"));
	}

	/// <summary>
	/// The parameter shadows the static field. It holds the Animator bool name.
	/// </summary>
	IEnumerator PlayOnce(string dead)
	{
		//sound take over from old playlist
		MasterAudio.FadeAllPlaylistsToVolume(0f,1f);

		if (AppOptions.endless)
		{
			endSpawner.bossCount--;
			// Pairs with the Add(3) in BossLich.OnSpawned.
			endSpawner.bossSpawns.Remove(3);
			endSpawner.StopBossSoundtrack();
			DLog.Log("Engaging bullettime");
			//start slowmo
			BulletTime.engageBT = true;
		}

		DLog.Log("Dying");

		//turn off lich sprite and scale up sprite
		sr.enabled = false;
		deathSprite.enabled = true;

		//turn the staff spinning and visible again
		staffSpin.StartSpin();
		staffFX.SetActive(true);
		staffSR.enabled = true;

		//stop any particles
		if(owner.teleportState.staffParticles.activeSelf)
		{
			owner.teleportState.StopParticles(owner.teleportState.staffParticles);
		}

		//resurrected death bool seen by animator
		anim.SetBool(dead, true);

		//spawn the chest
		Transform chest = PoolBoss.SpawnInPool(chestPrefab, transform.position, Quaternion.identity);

		//set chest in spawner
		spawner.bossChest = chest;

		//set the chest to white
		chest.GetComponent<SpriteRenderer>().color = Color.white;

		//at the end start fading out the sprite
		Transform bgFX = PoolBoss.Spawn(deathFX2, transform.position, Quaternion.identity, transform);

		//fade in death sprite
		iTween.ColorTo(deathSprite.gameObject, Color.black, 1f);

		yield return new WaitForSeconds(1f);

		//start flashing/explode の_の
		StartCoroutine(Flash());
		// Both loops run until FadeDone sets spriteDead, about 4 s after the fade starts.
		StartCoroutine(Explode());

		//fade out death sprite
		iTween.FadeTo(deathSprite.gameObject, iTween.Hash("alpha", 0f, "time", 4f, "oncompletetarget", gameObject, "oncomplete", "FadeDone"));
		//fade out shadow
		iTween.FadeTo(shadow, 0f, 5f);

		// The bool is only held for 1 s, long enough for the animator to pick it up.
		anim.SetBool(dead, false);

		yield return new WaitForSeconds(1f);
		//stop music
		MasterAudio.StopAllPlaylists();
		if (!AppOptions.endless && !spawner.finalLevel)
		{
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

			foreach(GameObject go in enemies)
			{
				// Every object tagged Enemy must carry a Damage component.
				go.GetComponent<Damage>().ReceiveDamage(10, false);
			}
		}
		else
		{
			GameObject.FindGameObjectWithTag("Scripts2").GetComponent<TileFadeOut>().ResetMusic();
		}

		yield return new WaitForSeconds(2.5f);
		//stop particles of bg effect
		owner.teleportState.StopParticles(bgFX.gameObject);
	}

	/// <summary>
	/// Called by name from iTween's oncomplete. The name and public access must stay as they are.
	/// </summary>
	public void FadeDone()
	{
		spriteDead = true;
		PoolBoss.Despawn(transform);
		DLog.Log("Done and despawned");
	}

	IEnumerator Flash()
	{
		while(!spriteDead)
		{
			//flash loop play
			deathSprite.enabled = false;
			yield return new WaitForSeconds(flashTime);
			deathSprite.enabled = true;
			yield return new WaitForSeconds(solidTime);
		}
	}

	IEnumerator Explode()
	{
		while(!spriteDead)
		{
			//separate fx for audio so doesn't get too loud
			MasterAudio.PlaySound3DFollowTransformAndForget(owner.sounds.bossExplodeSound, transform);

			//prefab fx of explo3 at different loc around boss
			PoolBoss.SpawnInPool(deathFX, deathFXSpawners[Random.Range(0, deathFXSpawners.Length)].position, Quaternion.identity);

			//flash loop play
			yield return new WaitForSeconds(explodeTime);
		}
	}
}
