/*
 * Tracks a breakable trap's health and runs its death. A weapon hit through OnCollisionEnter2D
 * counts only when the weapon's specialAbility is above 3 and the baseTime cooldown has run out;
 * otherwise a block effect spawns. Damage() applies projectile hits the same way but without the
 * cooldown check. CheckForDeath disables colliders, plays effects, and notifies DeathSpawn and
 * GameEvents. It also sets death, so Update starts the 2-second despawn. Setup restores health,
 * alpha and colliders for reuse, and weapon change events keep breakCollider in step with the
 * current ability.
 */
using UnityEngine;
using System.Collections;

using DarkTonic.MasterAudio;

public class TrapBreakableScript : MonoBehaviour {

	[SoundGroup]
	public string hitSound;
	
	[SoundGroup]
	public string deathSound;

	[SoundGroup]
	public string spawnSound;

	float baseTime;

	float delay = 0.25f;
	
	public int health;
	
	int halfHealth;
	
	public bool death;
	
	bool deathChecked;
	
	public bool spriteChanged;
	
	BoxCollider2D bc2d;

	public Sprite damageSprite;
	
	bool dmgSprite;
	
	GameEvents events;
	
	public GameObject hitFX;
	
	public GameObject deathFX;

	public BoxCollider2D breakCollider;

	public BoxCollider2D damageBox;

	WeaponStats ws;

	public Transform blockFX;

	public GameObject rootObject;

	public bool fadeOnDeath = true;
	
	public Transform despawnTransform;

	public BombTrapScript bombscript;

	public TrapTimeOut timeOut;

	public bool isBombTrap;
	
	public DeathSpawn ds;
	
	GameplayManager gm;
	
	void Start () {

		gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
		
		bc2d = GetComponent<BoxCollider2D>();
		
		events = GameObject.Find("Scripts").GetComponent<GameEvents>();
		
		if (damageSprite != null){
			
			dmgSprite = true;
			
		}
		
		halfHealth = Mathf.CeilToInt(health/2);

		ws = GetWeaponStats();

		// breakCollider is on only when specialAbility is above 3; Setup and
		// HandleWeaponChangeEvent apply the same rule.
		if(ws.specialAbility > 3 && breakCollider != null){

			breakCollider.enabled = true;
			
		}else if(breakCollider != null){

			breakCollider.enabled = false;

		}
	}

	public void Setup() {

		if(ws == null){

			ws = GetWeaponStats();

		}

		if(ws.specialAbility > 3 && breakCollider != null){
			
			breakCollider.enabled = true;
			
		}else if(breakCollider != null){
			
			breakCollider.enabled = false;
			
		}

		if (fadeOnDeath && !isBombTrap) {

			iTween.FadeTo(rootObject, 1f, 1f);

		} else if (isBombTrap) {

			// Bomb traps fade only the root object back to full alpha, leaving its children
			// untouched.
			iTween.FadeTo(rootObject, iTween.Hash("alpha", 1f, "time", 1f, "includechildren", false));
		
		}
		
		health = 3;
		
		deathChecked = false;

		if(damageBox != null){
			
			damageBox.enabled = true;

		}
	}

	void OnEnable() {
	
		GameEvents.weaponChangeEvent += HandleWeaponChangeEvent;

		// The spawn sound plays only while GameplayManager.inGame is set.
		if(GameplayManager.inGame){

			MasterAudio.PlaySound3DAtTransformAndForget(spawnSound, transform);

		}
	
	}

	void OnDisable() {
	
		GameEvents.weaponChangeEvent -= HandleWeaponChangeEvent;


	}

	WeaponStats GetWeaponStats(){
		
		WeaponStats wstats = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
		
		return wstats;
		
	}

	void HandleWeaponChangeEvent(int specialAbility){

		DLog.Log("Weapon changed says trap script and ability: " + specialAbility);

		if(specialAbility > 3 && breakCollider != null){
			
			breakCollider.enabled = true;
			
		}else if(breakCollider != null){
			
			breakCollider.enabled = false;
			
		}

		ws = GetWeaponStats();

	}
	
	
	void Update () {
		
		// A counted hit sets baseTime to delay, so weapon collisions register at most once every
		// 0.25 seconds.
		baseTime -= Time.deltaTime;
		
		if ( death == true ) {
			
			// CheckForDeath sets death, and clearing it here means WaitAndDestroy starts only
			// once.
			death = false;
			
			StartCoroutine(WaitAndDestroy ());
			
		}
		
	}
	
	void OnCollisionEnter2D(Collision2D coll){

		if(baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon") {

			if(ws.specialAbility > 3){
		
			DLog.Log("Hit the trap");
			
			PoolBoss.SpawnInPool(hitFX.transform, coll.contacts[0].point, Quaternion.identity);

				int dmg = ws.Damage();
				
			baseTime = delay;
				// Ability 5 removes 20 health per hit no matter what ws.Damage() returned, so a
				// trap with 20 or less health dies at once.
				if(ws.specialAbility == 5){
			
					health -= 20;
				
				}else{
			
					health -= dmg;
				
				}
				
				MasterAudio.PlaySound3DAtTransformAndForget(hitSound, transform);
				
				// Random.Range with ints excludes 4, which gives 0, 90, 180 or 270 degrees.
				int rotCalc = Random.Range(0, 4) * 90;

				Transform hitEffectClone = PoolBoss.SpawnInPool(ws.hitEffect,coll.contacts[0].point, Quaternion.Euler(0f, 0f, (float)rotCalc));

				if(ws.sizeUpEffect){

					// Grows the effect by 5% in x and y, and adds 1 to z.
					hitEffectClone.transform.localScale += new Vector3(hitEffectClone.localScale.x*.05f, hitEffectClone.localScale.y*.05f ,1);

				}
				
				if (health <= 0) {

					CheckForDeath();
					
				}

			}else{

				PoolBoss.SpawnInPool(blockFX, coll.contacts[0].point, Quaternion.identity);

			}
			
		}
		
	}
	
	public void Damage(int dmg, Vector3 pos) {
		
		PoolBoss.SpawnInPool(hitFX.transform, pos, Quaternion.identity);
		
		baseTime = delay;

		if(ws.specialAbility == 5){

			health -= 20;

		}else{

			health -= dmg;

		}
		
		int rotCalc = Random.Range(0, 4) * 90;

		PoolBoss.SpawnInPool(gm.projHitEffect, pos, Quaternion.Euler(0f,0f, (float) rotCalc));

		if (health <= 0) {

			CheckForDeath();

		}
	}

	void CheckForDeath(){

		// deathChecked keeps the death steps to one run per life, even when later hits push health
		// further below zero; Setup clears it.
		if (!deathChecked) {

			if(breakCollider != null){
				
				breakCollider.enabled = false;
				
			}

			death = true;

			MasterAudio.PlaySound3DAtTransformAndForget(deathSound, transform);
			
			bc2d.enabled = false;

			if(fadeOnDeath){

				// TrapTimeOut fades the sprite out and then deactivates the object.
				timeOut.DisableTrap();

			}

			PoolBoss.SpawnInPool(deathFX.transform, transform.position, Quaternion.identity);
			
			deathChecked = true;
			
			ds.OnDeath();

			events.TrapKilled(1, transform.position);
			
			if (damageBox != null){
				
				damageBox.enabled = false;
				
			}

			if (isBombTrap) {

				bombscript.box.enabled = false;

			}

		}
		
	}

	
	IEnumerator WaitAndDestroy(){
		
		yield return new WaitForSeconds(2f);

		PoolBoss.Despawn(despawnTransform);
		
	}
	
}
