/*
 * A spawned slime enemy. OnSpawned resets its health, sound flags and collider, then starts
 * JumpNowInitial: a first hop toward initialJumpPos, then a loop that picks a parabolic jump or a
 * ground move at random while the HealthScript reports it alive. Animation events drive the
 * timing: AnimDone releases the wait after jump prep, and the jump and land sound methods toggle
 * each other's flags. Hits from weapons, from an invulnerable player or from the Damage script's
 * flag (polled in Update) go through Damage, which restarts the behaviour. Update notices death
 * once and hands off to PlayOnce, which reports the kill and despawns to the pool.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class spawnedSlimeAI : MonoBehaviour
{
	public float jumpSpeed = .1f;
	public float waitTime = .5f;
	public float moveSpeedMin = 1.25f;
	public float moveSpeedMax = 2.0f;
	public float constMoveSpeed = 2.0f;
	public float moveSpeedMult = 0.0f;

	/// <summary>
	/// Cooldown between counted hits. baseTime is set to this on each hit, so contacts within 1 s
	/// of a hit are ignored.
	/// </summary>
	private float delay = 1.0f;
	private Vector3 newPos;
	private Vector3 startPos;

	/// <summary>
	/// While true, the next JumpNowInitial hops to initialJumpPos instead of a chosen spot. It is
	/// cleared after that hop, so later restarts use ChangePosition.
	/// </summary>
	public bool initialJump = true;
	/// <summary>
	/// Used in two ways: added to the player's position as a jump target in ChangePosition, and
	/// added step by step to a blocked target in CheckSafety.
	/// </summary>
	public Vector3[] offsets;
	public Vector3 initialJumpPos;
	public float h = 0.5f;
	private float baseTime;
	/// <summary>
	/// Runs from 0 toward jumpTime during an arc and advances by deltaTime times (1 + jumpSpeed).
	/// With jumpSpeed 0.1, an arc lasts about 1 / 1.1 ≈ 0.91 s.
	/// </summary>
	private float curTime;
	private float jumpTime = 1.0f;
	/// <summary>
	/// The first jump uses the ForceJump trigger. OnSpawned does not reset this flag, so a reused
	/// pooled slime goes through JumpPrep instead.
	/// </summary>
	private bool firstJump = true;
	
	public Animator anim;
	public HealthScript healthscript;
	private GameEvents events;
	private bool deathChecked;
	private Transform player;
	private bool safe;
	
	public UIinstantiate ui;
	public Damage damageScript;
	public DeathSpawn ds;
	public GameObject hitFX;
	public Transform hitFXpixel1;
	public Transform hitFXpixel2;
	public Transform hitFXpixel3;
	public Transform flashFX;
	
	public GameObject spawnFX;
	public bool hitWeapon;
	public bool hitInvuln;
	
	public GameObject shadow;
	public AudioClip hitSound;
	
	public SpriteRenderer sr;
	/// <summary>
	/// Saved so the sorting layer can be restored after jumps move the sprite to the Top layer.
	/// </summary>
	private string srSorting;
	public float soundWaitTime = 0.25f;
	
	public CircleCollider2D cir2d;
	
	/// <summary>
	/// When set, JumpNowInitial skips its opening wait. OnSpawned and Damage set it; JumpNowInitial
	/// clears it.
	/// </summary>
	private bool fromHit;
	/// <summary>
	/// Once a collision with a blocker, enemy or breakable restarts the behaviour, more such
	/// collisions are ignored until a jump finishes in JumpNowInitial.
	/// </summary>
	private bool colliderStop;
	/// <summary>
	/// Set by the AnimDone animation event and cleared after each wait on it, so every jump waits
	/// for its own prep animation.
	/// </summary>
	private bool animDone;
	public WizardTeleportArea gameField;

	public UIindicator pointer;

	public Transform deathFX1;
	public Transform deathFX2;
	public Transform deathFX3;

	public Texture2D slimeTexture;
	
	public EnemySounds sounds;
	private bool moving;
	private bool moveSoundPlaying;
	private bool waitingForSound;
	
	private bool jumpSoundPlaying;
	private bool landSoundPlaying;
	
	private HitByAbility hitAbility;

	//===========================================================
	
	private void Start()
	{
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
		sr = GetComponent<SpriteRenderer>();
		srSorting = sr.sortingLayerName;
		
		player = GameObject.FindGameObjectWithTag("Player").transform;
		
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
		
		hitAbility = GetComponent<HitByAbility>();
	}
	
	//===========================================================

	private void OnSpawned()
	{
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.spawnSound, transform);
		sr.material.SetTexture("_PaletteTex", slimeTexture);
		
		// The collider stays off until the first arc lands; SampleParabola turns it back on.
		cir2d.enabled = false;
		
		transform.localScale = Vector3.one;
		
		anim.SetTrigger("ResetToIdle");
		
		Debug.Log("Initial jump prep");
		sr.enabled = true;

		healthscript = GetComponent<HealthScript>();
		healthscript.hp = healthscript.maxHP;
		healthscript.dead = false;
		
		deathChecked = false;
		
		fromHit = true;
		
		waitingForSound = false;
		jumpSoundPlaying = false;
		landSoundPlaying = false;
		moveSoundPlaying = false;
		
		StartCoroutine(JumpNowInitial());
	}

	//===========================================================
	
	private IEnumerator JumpNowInitial()
	{
		transform.localScale = Vector3.one;
		
		// A restart that arrives after death exits at once.
		if (healthscript.dead == true)
			yield break;
		
		//if we were knocked by player, dont wait
		if (fromHit == true)
			fromHit = false;
		else
			yield return new WaitForSeconds(waitTime);
		
		curTime = 0.0f;

		if (firstJump)
		{
			anim.SetTrigger("ForceJump");
			firstJump = false;
		}
		else
		{
			//set the animator trigger Jump
			anim.SetTrigger("JumpPrep");
		}
		
		// Waits to the end of the frame after setting the trigger, before choosing where to jump.
		yield return new WaitForEndOfFrame();
		
		//if its the first jump do a little hop before hand
		if (initialJump == true)
		{
			newPos = initialJumpPos;
			startPos = transform.position;
			
			// CheckSafety may move newPos through the offsets, and the jump then goes to that
			// adjusted newPos.
			CheckSafety();
			
			if (safe == false)
				initialJumpPos = Vector2.zero;
			
			initialJump = false;
		}
		//choose a random direction to jump into
		else
		{
			//wait until the aniamtion for prep jump is done
			while (animDone == false)
			{
				yield return null;
			}
			
			animDone = false;
			anim.SetTrigger("Jump");
			
			ChangePosition();
		}
		
		// SampleParabola resets curTime itself, so the arc always starts from zero.
		yield return StartCoroutine(SampleParabola(startPos, newPos, h, curTime));
		yield return new WaitForSeconds(waitTime);

		colliderStop = false;
		
		// While engagement is not allowed, the loop only yields each frame and does not act.
		while (healthscript.dead == false)
		{
			if (EnemySpawner.okToEngage == false)
			{
				yield return null;
			}
			else
			{
				//wait a bit between jump or move patterns
				yield return new WaitForSeconds(waitTime);
				
				//decide between jump or move state
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					curTime = 0.0f;

					Debug.Log("Set jump prep");
					
					//set the animator trigger Jump
					anim.SetTrigger("JumpPrep");
					
					//wait until the aniamtion for prep jump is done
					while (animDone == false)
					{
						yield return null;
					}
					
					animDone = false;
					anim.SetTrigger("Jump");

					ChangePosition();
					yield return StartCoroutine(SampleParabola(startPos, newPos, h, curTime));
				}
				else
				{
					//move in any direction and decide on another spot
					yield return StartCoroutine(MovementAfterJump());
				}
			}
		}

		yield break;
	}

	//===========================================================
	
	//used for stun timer
	private void Update()
	{
		baseTime -= Time.deltaTime;
		
		// Damage that other scripts record through the Damage component is picked up here once per
		// frame and then cleared.
		if (damageScript.hit == true)
		{
			damageScript.hit = false;
			Damage(damageScript.dmgValue);
		}
		
		if (healthscript.dead == true && deathChecked == false)
		{
			deathChecked = true;
			// Stops the jump and move coroutines so they cannot move the slime during its death
			// animation.
			StopAllCoroutines();
			cir2d.enabled = false;
			
			// maxHP 1, 2 or 3 selects a matching death effect. Any other value spawns none.
			switch (healthscript.maxHP)
			{
				case 1:
					PoolBoss.SpawnInPool(deathFX1, transform.position, Quaternion.identity);
					break;
				
				case 2:
					PoolBoss.SpawnInPool(deathFX2, transform.position, Quaternion.identity);
					break;
				
				case 3:
					PoolBoss.SpawnInPool(deathFX3, transform.position, Quaternion.identity);
					break;
				
				default:
					break;
			}
			
			pointer.OnDeath();
			
			StartCoroutine(PlayOnce("Death"));
		}
	}
	
	//===========================================================

	private void ChangePosition()
	{
		startPos = transform.position;

		//mostly random position, but check for a good offset position to jump to
		if (UnityEngine.Random.Range(0, 4) == 0)
		{
			newPos = player.position + offsets[UnityEngine.Random.Range(0, offsets.Length)];
		}
		else
		{
		
			//grab a random point within the screens bounds
			newPos.x = UnityEngine.Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
			newPos.y = UnityEngine.Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
			newPos.z = -1;
			
			//send a raycast to the point chosen and see if it hits anything
			Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(newPos));
			RaycastHit2D hit = Physics2D.GetRayIntersection(ray, 1000);

			if (hit != false)
			{
				if (hit.transform.gameObject.layer == 10 
					|| hit.transform.gameObject.layer == 9
					|| hit.transform.gameObject.layer == 11)
				{
					//choose a new point
					ChangePosition();
				}
			}
		}
	}

	//===========================================================

	private void CheckSafety()
	{
		safe = false;
		
		// Each blocked hit on layer 10, 11, 13 or 20 adds the next offset on top of earlier ones.
		// With offsets (1,0) and (0,1), the target moves by (1,0) and then (1,1) in total. If
		// every offset has been tried, the loop exits with safe still false.
		int i = 0;

		while (safe == false)
		{
			//send a raycast to the point chosen and see if it hits anything
			Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(newPos));
			RaycastHit2D hit = Physics2D.GetRayIntersection(ray, 1000);

			if (hit != false)
			{
				int layer;
				layer = hit.transform.gameObject.layer;
				
				if (layer == 10 
					|| layer == 11
					|| layer == 13
					|| layer == 20)
				{
					//choose a new position
					newPos = newPos + offsets[i];

					i++;
					
					if (i >= offsets.Length)
					{
						Debug.Log("Checked all offsets and nothing safe");
						break;
					}
				}
				else
				{
					if (i > 5)
						Debug.Log("Safe on i: " + i);
					
					safe = true;
				}
			}
			//didnt hit anything, probably not a bad point
			else
			{
				if (i > 5)
					Debug.Log("Safe on i: " + i);
				
				safe = true;
			}
		}
	}
	//===========================================================
	
	//keep moving in a certain direction
	private IEnumerator MovementAfterJump()
	{
		//again make sure the monster is still alive, it can get knocked around
		//by the player when idle
		if (healthscript.dead == false)
		{
			//if they were hit, we need to disable the animation it did
			//to return them to its idle state before moving
			anim.SetTrigger("ResetToIdle");
			
			Vector3 dir = Vector3.zero;
			
			// The square root of sqrMagnitude is the distance. Within 10 units the slime heads
			// toward the player at 1.5 times the gap; otherwise it repeats the last jump's
			// direction.
			if (Mathf.Sqrt((transform.position - player.position).sqrMagnitude) <= 10)
			{
				dir = player.position - transform.position;
				dir *= 1.5f;
			}
			else
			{
				//choose a random direction to move
				dir = newPos - startPos;
			}
			
			Debug.DrawRay(transform.position, dir, Color.green, 5.0f);
				
			// MoveToPoint translates by its second argument each frame, so dir * 0.75 sets the
			// direction and speed. constMoveSpeed sets how many seconds the move lasts.
			yield return StartCoroutine(MoveToPoint(newPos, dir * 0.75f, constMoveSpeed));
				
			yield return new WaitForSeconds(waitTime);
			
			//50% chance to move again before looking for another jump	
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				//second random move before the next jump
				dir = UnityEngine.Random.insideUnitCircle;
				dir.Normalize();
				dir *= UnityEngine.Random.Range(2.0f, 3.0f);
			
				yield return StartCoroutine(MoveToPoint(transform.position, dir, UnityEngine.Random.Range(moveSpeedMin, moveSpeedMax)));
			}
		}
	}
	
	//===========================================================
	
	/*| A to B |
	 * start = A
	 * end = B
	 * height = initial height of the arc
	 * t = 0->1 value representing position along arc
	 */
	 
	private IEnumerator SampleParabola(Vector3 start, Vector3 end, float height, float t)
	{
		sr.sortingLayerName = "Top";
		curTime = 0.0f;
		
		if (healthscript.dead == false)
		{
			while (curTime < jumpTime)
			{
				// Maps curTime 0..1 onto -1..1. The height factor 1 - p² is therefore 0 at both
				// ends and 1 in the middle. For example, curTime 0.5 gives p = 0 and the full
				// height h.
				float parabolicT = curTime * 2.0f - 1.0f;
				cir2d.enabled = false;
				
				// When start and end are within 0.1 in y, the arc height is simply added to y.
				if (Mathf.Abs(start.y - end.y) < 0.1f)
				{
					//start and end are roughly level, pretend they are - simpler solution
					Vector3 travelDirection = end - start;
					
					Vector3 result = start + curTime * travelDirection;
					result.y += (-parabolicT * parabolicT + 1.0f) * height;
					
					shadow.transform.position = new Vector3(transform.position.x, result.y, -1);
					
					// Keeps the shadow at least 0.05 below the slime in local space.
					if (shadow.transform.localPosition.y > -0.05f)
						shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -0.05f, -1);
					
					transform.position = result;
				}
				else
				{
					//start and end not level, gets more complicated
					Vector3 travelDirection = end - start;
					// For uneven ends, two cross products give an up vector perpendicular to the
					// travel direction. It is flipped when the end lies above the start, so the
					// arc bulges upward either way.
					Vector3 levelDirection = end - new Vector3(start.x, end.y, start.z);
					Vector3 right = Vector3.Cross(travelDirection, levelDirection);
					Vector3 up = Vector3.Cross(right, travelDirection);
					if (end.y > start.y) up = -up;
					
					Vector3 result = start + curTime * (travelDirection);
					
					shadow.transform.position = new Vector3(transform.position.x, result.y, -1);
					
					if (shadow.transform.localPosition.y > -0.05f)
						shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -0.05f, -1);
					//set height
					result += ((-parabolicT * parabolicT + 1.0f) * height * up.normalized);
				
					transform.position = result;
				}
						
				curTime += Time.deltaTime * (1 + jumpSpeed);
				
				// Fires on every frame of the last 0.25 of the arc, not only once.
				if (jumpTime - curTime < 0.25f)
				{
					anim.SetTrigger("JumpHoldDone");
				}

				yield return null;
			}
			
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.landSound, null);
			
			yield return new WaitForSeconds(0.1f);
			
			if (shadow.transform.localPosition.y != -0.05f)
				shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -0.05f, -1);
			
			//set back to a normal collider
			cir2d.enabled = true;
			//set back to regular sorting layer
			sr.sortingLayerName = srSorting;
		}
	}
	
	//===========================================================

	private IEnumerator Wait(float duration)
	{
		float timer = 0.0f;
		
		while (timer < duration)
		{
			// Counts time by adding deltaTime after each frame until the duration has passed.
			yield return null;

			timer += Time.deltaTime;
		}
	}
	
	//===========================================================

	private IEnumerator PlayOnce(string dead)
	{
		MasterAudio.PlaySoundAndForget(sounds.deathSound);

		// Lowers the boss's count of live spawned slimes by one for each death.
		BossSlimeAI.slimesSpawned--;

		events.MonsterScorePop(1, transform.position);
		anim.StopPlayback();
		anim.SetBool(dead, true);
		
		// Keeps the Death bool true for one frame before clearing it, so the animator can register
		// it.
		yield return null;
		
		ds.OnDeath();

		anim.SetBool(dead, false);

		yield return new WaitForSeconds(1f);
		
		sr.enabled = false;
		transform.localScale = new Vector3(1, 1, 1);
		
		events.MonsterKill(1);
		
		// Counts as an ability kill if an ability hit it or the player was dashing at the moment
		// it despawns.
		if (hitAbility.hitByAbility || PlayerControl.isDashing)
			events.AbilityKill();

		PoolBoss.Despawn(transform);
	}
	
	//===========================================================

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (colliderStop == false)
		{
			// Bumping into a blocker, enemy or breakable cancels the current move and restarts
			// with a new target. fromHit is not set here, so the restart waits waitTime first.
			if (coll.gameObject.tag == "Blocker" || coll.gameObject.tag == "Enemy" || coll.gameObject.tag == "Breakable")
			{
				colliderStop = true;
				StopAllCoroutines();
				StartCoroutine(JumpNowInitial());
			}
		}
		
		if (baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon")
		{
			baseTime = delay;
			
			PoolBoss.SpawnInPool(flashFX, transform.position, Quaternion.identity);
			
			switch (healthscript.maxHP)
			{
				case 1:
					PoolBoss.SpawnInPool(hitFXpixel1, coll.contacts[0].point, Quaternion.identity);
					break;
				
				case 2:
					PoolBoss.SpawnInPool(hitFXpixel2, coll.contacts[0].point, Quaternion.identity);
					break;
				
				case 3:
					PoolBoss.SpawnInPool(hitFXpixel3, coll.contacts[0].point, Quaternion.identity);
					break;
				
				default:
					break;
			}
			

			int dmg;
			// Damage comes from the WeaponStats on the object whose collider made the first
			// contact.
			WeaponStats ws = coll.contacts[0].collider.gameObject.GetComponent<WeaponStats>();
			
			dmg = ws.Damage();
			
			hitWeapon = true;
			
			Damage(dmg);
		}
		else if (baseTime <= 0 && coll.contacts[0].collider.tag == "Player" && PowerUpManager.isInvulnerable)
		{
			switch (healthscript.maxHP)
			{
				case 1:
					PoolBoss.SpawnInPool(hitFXpixel1, coll.contacts[0].point, Quaternion.identity);
					break;
				
				case 2:
					PoolBoss.SpawnInPool(hitFXpixel2, coll.contacts[0].point, Quaternion.identity);
					break;
				
				case 3:
					PoolBoss.SpawnInPool(hitFXpixel3, coll.contacts[0].point, Quaternion.identity);
					break;
				
				default:
					break;
			}
				
			baseTime = delay;
			hitInvuln = true;
			Damage(1);
		}
	}
	
	//===========================================================
	
	private void RemoveDead()
	{
		Debug.Log("Trying to destroy");
		anim.StopPlayback();

		PoolBoss.Despawn(transform);
	}
	
	//===========================================================
	
	public void Damage(int dmg)
	{
		healthscript.Damage(dmg);
		
		// A surviving slime plays its hit reaction and restarts at once, because fromHit skips the
		// wait. A fatal hit is left to Update's death check.
		if (healthscript.dead == false)
		{
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.damageSound, null);
			
			anim.SetTrigger("Hit");
			StopAllCoroutines();
			fromHit = true;
			StartCoroutine(JumpNowInitial());
		}
	}
	
	//===========================================================

	private IEnumerator MoveToPoint(Vector3 start, Vector3 end, float time)
	{
		moving = true;
		
		////////////////////
		//	Variables	  //
		////////////////////
		
		float i = 0.0f;
		// With rate = 1 / time, the loop runs for roughly time seconds. For example, time 2 gives
		// rate 0.5 and about two seconds of movement.
		float rate = 1.0f / time;
		float mod = 0.1f;
		
		////////////////////
		//		Lerp	  //
		////////////////////
		
		while (i < 1.0f)
		{
			// The speed factor oscillates between 0.1 and 0.75 over time, so the movement surges
			// and slows.
			mod = PingPong((Time.time) * 4, 0.1f, 0.75f);
		
			i += Time.deltaTime * rate;
			transform.Translate(end * Time.deltaTime * mod * (1 + moveSpeedMult));
			
			yield return null;
		}
		
		moving = false;
	}
	
	//===========================================================
	
	public void PlayMoveSound()
	{
		// Called from an animation event; the sound plays only while MoveToPoint is running.
		if (moving)
			MasterAudio.PlaySound3DFollowTransform(sounds.slimeMoveSound, transform);
	}
	
	//===========================================================
	
	private IEnumerator ChainSounds()
	{
		while (true)
		{
			yield return StartCoroutine(MasterAudio.PlaySound3DFollowTransformAndWaitUntilFinished(sounds.slimeMoveSound, transform));
			
			yield return new WaitForSeconds(soundWaitTime);
		}
	}
	
	//===========================================================
	
	//after first animationevent call, wait a bit of time then turn off
	//so the next call doesnt trigger a playsound
	public void MoveSoundPlayed()
	{
		// Only the first call starts the cooldown. Later calls within soundWaitTime are ignored
		// while waitingForSound is set.
		if (waitingForSound == false)
			StartCoroutine(MovingSounds());
	}
	
	//===========================================================

	private IEnumerator MovingSounds()
	{
		waitingForSound = true;
		yield return new WaitForSeconds(soundWaitTime);
	
		moveSoundPlaying = false;
		waitingForSound = false;
	}
	
	//===========================================================
	
	public void PlayJumpSound()
	{
		// Clearing the other flag lets jump and land sounds alternate, each playing once until the
		// other event fires.
		landSoundPlaying = false;
	
		if (jumpSoundPlaying == false)
		{
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.jumpSound, null);
			
			jumpSoundPlaying = true;
		}
	}
	
	//===========================================================
	
	public void PlayLandSound()
	{
		jumpSoundPlaying = false;
	
		if (landSoundPlaying == false)
		{
			landSoundPlaying = true;
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.landSound, null);
		}
	}
	
	//===========================================================

	//kind of lerpping between two values forever. Used to add variation between
	//the speed values
	private float PingPong(float aValue, float aMin, float aMax)
	{
		// Mathf.PingPong bounces between 0 and the range length, and aMin shifts it up. With 0.1
		// and 0.75, a value of 0.3 gives 0.3 + 0.1 = 0.4, and a value of 0.8 bounces back to 0.5 +
		// 0.1 = 0.6.
		return Mathf.PingPong(aValue, aMax - aMin) + aMin;
	}
	
	//===========================================================

	public void DisableAfterAnim()
	{
		sr.enabled = false;
	}
	
	//===========================================================

	//so we know they are done jumping and can move to the next step
	public void AnimDone()
	{
		// Animation event that releases the animDone waits in JumpNowInitial.
		animDone = true;
	}
}
