/*
 * A pooled projectile that reacts to trigger contacts. Breakables on layers 13 or 11 lose health.
 * Non-enemy shots damage enemies through Damage, AttackableMod or SubstituteHitDetector, and
 * bounce off bosses. Enemy shots bounce away from a weapon whose specialAbility is 1. OnSpawned
 * resets the visuals and flags each time the pool hands the shot out. KillParticle hides the shot
 * and despawns it two seconds later, and OnDespawned turns emission back on for the next use. The
 * deflected flag decides whether a hit ends straight away in KillParticle or leaves that to
 * FadeOut, which calls KillParticle itself once the fade ends.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PlayerBikeShot : MonoBehaviour
{
	public int damage = 1;
	public int addForce = 100;
	public float addTorque = 10f;
	/// <summary>
	/// Cleared on enemy hits and deflections so that later contacts are ignored while the shot
	/// fades or waits to despawn; OnSpawned sets it back.
	/// </summary>
	private bool collidable = true;
	public bool uiProj = false;
	private Vector3 uiScale;

	public bool isEnemyShot = false;
	public PlayerShotMoveScript moveScript;
	private ParticleSystem[] ps;
	public SpriteRenderer sr;
	public BoxCollider2D box;
	public Transform hitFX;

	/// <summary>
	/// True while the shot is bouncing away; it holds back the immediate KillParticle until FadeOut
	/// has finished.
	/// </summary>
	bool deflected = false;

	[SoundGroupAttribute]
	public string projHitSound;
	[SoundGroupAttribute]
	public string projDamageSound;
	[SoundGroupAttribute]
	public string projDeflectSound;

	public PlayerShotMoveScript shotMove;
	public Projectile proj;
	GameplayManager gm;
	public Transform hitFXUI;
	// Use this for initialization
	void Start()
	{
		uiScale = new Vector3(0.65f,0.65f,1f);
		ps = GetComponentsInChildren<ParticleSystem>();

		// Needs an object tagged "Scripts2"; its projHitEffect is the hit effect spawned on
		// impacts.
		gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
	}

	void OnSpawned(){
		deflected = false;

		// FadeOut leaves alpha at 0, so a reused shot must be made opaque again.
		transform.GetComponent<Renderer>().material.color = new Color(1,1,1,1);

		box.enabled = true;
		sr.enabled = true;
		collidable = true;

		if (isEnemyShot) {
			proj.flying = true;
		}
	}

	void OnDespawned(){
		for (int i = 0; i < ps.Length; i++) {
			// Undoes the emission stop from KillParticle so the next spawn emits again.
			ps[i].enableEmission = true;
		}
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}

	void LateUpdate()
	{
		if (uiProj) {
			// Runs in LateUpdate so the fixed 0.65 scale overrides any scale set earlier in the
			// frame.
			transform.localScale = uiScale;
		}
	}
	
	void OnTriggerEnter2D(Collider2D coll)
	{	
		if (collidable && coll != null && coll.transform.tag != "Player") {

			if (coll.gameObject.layer == 13 || coll.gameObject.layer == 11){
				MasterAudio.PlaySound3DAtTransformAndForget(projHitSound, transform);

				BreakableScript brk = coll.GetComponent<BreakableScript>();
				// Breakables don't clear collidable, but KillParticle turns off the box collider,
				// which stops any further contact.
				brk.health--;

				PoolBoss.SpawnInPool(brk.hitFX, transform.position, Quaternion.identity);
				PoolBoss.SpawnInPool(hitFX, transform.position, Quaternion.identity);

        // Random.Range with ints excludes the upper bound, so the result is 0–3 and the rotation
        // is 0, 90, 180 or 270 degrees.
        int randRot = (Random.Range(0,4))*90;
				PoolBoss.SpawnInPool(gm.projHitEffect, transform.position, Quaternion.Euler(0f,0f,randRot));

				StartCoroutine(KillParticle());
			}else if (coll.gameObject.tag == "Enemy" && !isEnemyShot) {
				DLog.Log ("Hit enemy", Color.magenta);

				collidable = false;
				Damage comp = coll.transform.GetComponent<Damage> ();
				// There are three outcomes: a Damage component that is not isDarknut, no Damage
				// component at all, or a Damage component flagged isDarknut.
				if (comp != null && !comp.isDarknut) {
					comp.ReceiveDamage (1, true);

					MasterAudio.PlaySound3DAtTransformAndForget (projDamageSound, transform);
					MasterAudio.PlaySound3DAtTransformAndForget (projHitSound, transform);

					int randRot = (Random.Range(0,4))*90;

					if (!uiProj) {
						PoolBoss.SpawnInPool (gm.projHitEffect, transform.position, Quaternion.Euler(0f,0f,randRot));
					} else {
						DLog.Log ("Spawning hit FX UI");
						PoolBoss.SpawnInPool (hitFXUI, transform.position, Quaternion.Euler(0f,0f,randRot));
					}

					// The push follows the shot-to-enemy line, so the enemy is pushed onward; with
					// addForce 100 the force has magnitude 100.
					Vector3 dir = coll.transform.position - transform.position;
					Rigidbody2D rigid = coll.gameObject.GetComponent<Rigidbody2D> ();
					if (rigid != null) {
						rigid.AddForce (dir.normalized * addForce);
					}
				} else if(comp == null){
					DLog.Log ("Looking for attackable");
  					AttackableMod hitMod = coll.gameObject.GetComponent<AttackableMod>();
					if (hitMod != null) {
						DLog.Log ("Attackable found");
						if(hitMod.isBoss){
							// The shot bounces off a boss. Rotation is unlocked, torque spins it,
							// and it is pushed back at 5× addForce (500 by default). It then fades
							// over 0.4 s.
							deflected = true;
							collidable = false;
							shotMove.flying = false;
							DLog.Log ("Is boss");
							MasterAudio.PlaySound3DAtTransformAndForget (projDeflectSound, transform);

							if(gameObject.GetComponent<Rigidbody2D>() != null){
								gameObject.GetComponent<Rigidbody2D>().fixedAngle = false;
								gameObject.GetComponent<Rigidbody2D>().AddTorque(addTorque);

								Vector3 dir = (coll.transform.position - transform.position) ;
								gameObject.GetComponent<Rigidbody2D>().AddForce(-dir.normalized * addForce * 5f);
							}

							StartCoroutine (FadeOut (0.4f));
						}
                        else {
	                       	MasterAudio.PlaySound3DAtTransformAndForget (projDamageSound, transform);
	                       	MasterAudio.PlaySound3DAtTransformAndForget (projHitSound, transform);
	                        hitMod.ProjectileHit(transform.position, true);
                        }

					} else {
						// Colliders with neither Damage nor AttackableMod fall back to a
						// SubstituteHitDetector in their children.
						coll.gameObject.GetComponentInChildren<SubstituteHitDetector>().ProjectileHit(transform.position);
						
						MasterAudio.PlaySound3DAtTransformAndForget (projDamageSound, transform);
						MasterAudio.PlaySound3DAtTransformAndForget (projHitSound, transform);
					}
				} else if(comp != null && comp.isDarknut){
					DLog.Log ("It's a darknut!");
					comp.ReceiveDamage(1, transform.position, true);
					MasterAudio.PlaySound3DAtTransformAndForget (projHitSound, transform);
				}

				// This extra hit effect spawns for every enemy outcome, including the boss bounce.
				if (!uiProj) {
					PoolBoss.SpawnInPool (hitFX, transform.position, Quaternion.identity);
				} else {
					PoolBoss.SpawnInPool (hitFXUI, transform.position, Quaternion.identity);
				}

				if(deflected == false){
					StartCoroutine (KillParticle ());
				}
			}else if(isEnemyShot && coll.gameObject.tag == "Weapon") {
				deflected = true;

				// Only a weapon with specialAbility 1 bounces the shot; for any other weapon the
				// shot keeps flying.
				if(coll.gameObject.GetComponent<WeaponStats>().specialAbility == 1){
					MasterAudio.PlaySound3DAtTransformAndForget (projDeflectSound, transform);
					collidable = false;
					proj.flying = false;
					DLog.Log("Deflected");
					
					GameObject.FindGameObjectWithTag("Base").GetComponent<QuestCompletionListener>().DeflectedProjectile();
					
					gameObject.GetComponent<Rigidbody2D>().fixedAngle = false;
					// This bounce is much harder than the boss bounce: with the defaults, torque
					// is 10×100 = 1000 and force is 100×10 = 1000, away from the weapon.
					gameObject.GetComponent<Rigidbody2D>().AddTorque(addTorque*100f);
					
					Vector3 dir = (coll.transform.position - transform.position) ;
					gameObject.GetComponent<Rigidbody2D>().AddForce(-dir.normalized * addForce * 10f);

				
					StartCoroutine (FadeOut (0.4f));
				}
			}
		}
	
	}
	
	/// <summary>
	/// After 0.25 s, alpha moves from its current value to 0. Because t grows by deltaTime/timer, a
	/// timer of 0.4 s at 60 fps takes about 24 frames.
	/// </summary>
	IEnumerator FadeOut(float timer){
		yield return new WaitForSeconds(0.25f);
		float alpha = GetComponent<Renderer>().material.color.a;
		for (float t = 0f; t < 1f;  ){
			Color newColor = new Color(1,1,1, Mathf.Lerp(alpha, 0f, t));
			transform.GetComponent<Renderer>().material.color = newColor;
			yield return null;
			t += Time.deltaTime / timer;
		}
		
		deflected = false;
		StartCoroutine (KillParticle ());
	}
	
	/// <summary>
	/// Emission, sprite and collider stop at once, and the despawn waits 2 s so particles already
	/// emitted can fade out.
	/// </summary>
	IEnumerator KillParticle(){
		for (int i = 0; i < ps.Length; i++) {
			ps[i].enableEmission = false;
		}
		box.enabled = false;
		sr.enabled = false;
		yield return new WaitForSeconds(2f);
		PoolBoss.Despawn(transform);
	}

}
