/*
 * Runs a pooled slime enemy. Each monstersEnabled event calls OnSpawned, which resets health,
 * collider, palette and sound flags and starts JumpNowInitial. That coroutine waits for
 * EnemySpawner.okToEngage, then alternates tweened jumps with crawls: ChangePosition picks the
 * target, SampleParabola and JumpComplete animate and land the jump, and MovementAfterJump and
 * MoveToPoint do the crawl. A hit that leaves the slime alive stops all coroutines and restarts
 * JumpNowInitial; collisions with obstacles restart it too. Update handles death once: it stops
 * coroutines, disables the collider and runs PlayOnce, which reports the kill and despawns to
 * PoolBoss.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class SlimeAI : MonoBehaviour {

	/// <summary>
	/// Added to 1 in MoveToPoint as a multiplier on crawl distance; 0 leaves movement unscaled.
	/// </summary>
	public float moveSpeedMult;

	/// <summary>
	/// Target of the current jump, set by ChangePosition; MovementAfterJump also uses it for the
	/// crawl direction when the player is far away.
	/// </summary>
	Vector3 newPos;
	Vector3 startPos;
	/// <summary>
	/// Player-relative landing points used by ChangePosition's 25% branch.
	/// </summary>
	public Vector3[] offsets;

	/// <summary>
	/// Collision-hit cooldown: Update subtracts deltaTime every frame, and a contact hit is
	/// accepted only at or below zero, then reset to delay, so at most one contact hit lands per
	/// second.
	/// </summary>
	private float baseTime;
	private float curTime;

	public Animator anim;

	/// <summary>
	/// Base tween duration in seconds for a jump; SampleParabola randomises it to 80–120%, so 2
	/// gives 1.6–2.4 s.
	/// </summary>
	public float speed = 2;
	
	/// <summary>
	/// Pause in seconds between actions in JumpNowInitial and after each crawl.
	/// </summary>
	public float waitTime = 0.5f;
	
	/// <summary>
	/// Duration range in seconds for the optional random drift at the end of MovementAfterJump.
	/// </summary>
	public float moveSpeedMin = 1.25f;
	public float moveSpeedMax = 2f;
	/// <summary>
	/// Duration in seconds of the crawl that follows a jump.
	/// </summary>
	public float constMoveSpeed = 2f;

	public HealthScript healthscript;

	GameEvents events;

	/// <summary>
	/// Makes Update's death handling run once per life; OnSpawned clears it.
	/// </summary>
	bool deathChecked;

	Transform player;

	public UIinstantiate ui;

	public Damage damageScript;
	public DeathSpawn ds;
	public GameObject hitFX;
	
	public Transform hitFXpixel1;
	public Transform hitFXpixel2;
	public Transform hitFXpixel3;

	public GameObject spawnFX;

	public bool hitWeapon;
	public bool hitInvuln;

	/// <summary>
	/// Value copied into baseTime after each accepted contact hit.
	/// </summary>
	private float delay = 1f;

	public GameObject shadow;
	public AudioClip hitSound;

    public SpriteRenderer sr;

	/// <summary>
	/// Set by AnimDone; JumpNowInitial waits on it after triggering JumpPrep and clears it before
	/// jumping.
	/// </summary>
	private bool animDone;

	private bool aboutToDie;
	/// <summary>
	/// Set by Damage so the restarted JumpNowInitial waits a full second instead of waitTime.
	/// </summary>
	private bool fromHit;

	public float h = 0.5f;

	private bool firstJump = true;

    /// <summary>
    /// Set when a collision restarts the behaviour; while true, further blocker, enemy or breakable
    /// contacts are ignored, and JumpNowInitial clears it after its first jump and pause.
    /// </summary>
    private bool colliderStop;

	public Transform invulnHitEffect;

	public WizardTeleportArea gameField;

	private float jumpTime = 1f;

	private bool moving;

	private bool jumpSoundPlaying;

	private bool landSoundPlaying;

	private HitByAbility hitAbility;

	public UIindicator pointer;

	public Transform deathFX1;
	public Transform deathFX2;
	public Transform deathFX3;

	/// <summary>
	/// Sorting layer restored on landing; SampleParabola moves the sprite to "Top" while airborne.
	/// </summary>
	private string srSorting = "Breakables";

	/// <summary>
	/// Menu slimes ignore the player when picking targets, crawl toward random field points and
	/// play no spawn sound.
	/// </summary>
	public bool menuMonster;

	public FlashRed redScript;

	/// <summary>
	/// Maximum distance of a jump chosen by ChangePosition's random-point branch.
	/// </summary>
	public float jumpDistance = 1.25f;

	public EnemySounds sounds;

	public Texture2D[] paletteTexs;

	private bool moveSoundPlaying;

	public float soundWaitTime = 0.25f;

	private bool waitingForSound;

	/// <summary>
	/// Set by JumpComplete; SampleParabola's loop runs until it is true.
	/// </summary>
	public bool arrived;

	void Start () {
		hitAbility = GetComponent<HitByAbility>();
	}
	
	/// <summary>
	/// The global monstersEnabled event re-initialises this slime only while it is enabled;
	/// OnDisable unsubscribes so inactive pooled instances don't react.
	/// </summary>
	void OnEnable () {
		GameEvents.monstersEnabled += HandleEnable;
	}
	
	void OnDisable () {
		GameEvents.monstersEnabled -= HandleEnable;
	}
	
	void HandleEnable ()
	{
		OnSpawned();
	}

	/// <summary>
	/// Resets all per-life state because the object is reused from the PoolBoss pool; scene objects
	/// are looked up by tag on each spawn.
	/// </summary>
	void OnSpawned ()
	{
		arrived = false;
		iTween.Init(gameObject);
		iTween.Init(shadow);
        aboutToDie = false;
        gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
		animDone = false;
		transform.localScale = Vector3.one;
		anim.SetTrigger("ResetToIdle");
        sr.enabled = true;
		healthscript = GetComponent<HealthScript>();
		healthscript.hp = healthscript.maxHP;
		healthscript.dead = false;
		GetComponent<CircleCollider2D>().enabled = true;
		deathChecked = false;
		iTween.ColorTo(gameObject, Color.white, 0.5f);
		iTween.ColorTo(shadow, Color.white, 0.5f);
		
		// Palette by max HP: 1 uses index 0, 2 uses index 2, 3 uses index 1; any other value keeps
		// the material's current texture.
		switch (healthscript.maxHP)
		{
		
		case 1:
			sr.material.SetTexture("_PaletteTex", paletteTexs[0]);
			break;
		case 2:
			sr.material.SetTexture("_PaletteTex", paletteTexs[2]);
			break;
		case 3:
			sr.material.SetTexture("_PaletteTex", paletteTexs[1]);			
			break;
		}

		PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);
		if (!menuMonster) {
			MasterAudio.PlaySound3DAtTransformAndForget( sounds.spawnSound, transform );
		}
		waitingForSound = false;
		jumpSoundPlaying = false;
		landSoundPlaying = false;
		moveSoundPlaying = false;
		// Comes last so the coroutine sees the freshly reset dead and animDone values.
		StartCoroutine(JumpNowInitial());
	}
	
	IEnumerator JumpNowInitial()
	{
		transform.localScale = Vector3.one;
		// Holds the slime idle until the spawner allows engagement.
		while (!EnemySpawner.okToEngage)
		{
			yield return null;
		}
		if (healthscript.dead) { yield break; }
		if (fromHit)
		{
			yield return new WaitForSeconds(1f);
			fromHit = false;
		}
		else
		{
			yield return new WaitForSeconds(waitTime);
		}
		curTime = 0f;
		anim.SetTrigger("JumpPrep");
		// Waits for AnimDone to mark the end of JumpPrep before launching.
		while (!animDone)
		{
			yield return null;
		}
		animDone = false;
		anim.SetTrigger("Jump");
		ChangePosition();
		yield return StartCoroutine(SampleParabola(startPos, newPos, h, curTime));
		yield return new WaitForSeconds(waitTime);
        colliderStop = false;
		// After the opening jump, each cycle waits waitTime, then picks with equal odds between
		// another jump and a crawl.
		while (!healthscript.dead)
		{
			yield return new WaitForSeconds(waitTime);
			if (Random.Range(0, 2) == 0)
			{
				curTime = 0f;
				anim.SetTrigger("JumpPrep");
				while (!animDone)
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
				yield return StartCoroutine(MovementAfterJump());
			}
		}
	}

	void Update () {

        baseTime -= Time.deltaTime;
		
		// Damage from the Damage component is applied here, and the flag is cleared so it is
		// applied only once.
		if (damageScript.hit)
		{
			damageScript.hit = false;
			Damage(damageScript.dmgValue);
		}
		
		if (healthscript.dead && !deathChecked)
		{
			deathChecked = true;
			// Stops jumping, crawling and sound coroutines so nothing moves the dying slime; the
			// collider is disabled so it takes no further hits.
			StopAllCoroutines();
			DLog.Log("Disabling cir col");
			GetComponent<CircleCollider2D>().enabled = false;
			// Same max-HP mapping as the palette: 1 uses deathFX1, 2 uses deathFX3, 3 uses
			// deathFX2.
			switch (healthscript.maxHP)
			{
			case 1:
				PoolBoss.SpawnInPool(deathFX1, transform.position, Quaternion.identity);
				break;
			case 2:
				PoolBoss.SpawnInPool(deathFX3, transform.position, Quaternion.identity);
				break;
			case 3:
				PoolBoss.SpawnInPool(deathFX2, transform.position, Quaternion.identity);
				break;
			}
			iTween.ColorTo(gameObject, Color.clear, 0.3f);
			iTween.ColorTo(shadow, Color.clear, 0.3f);
			pointer.OnDeath();
			DLog.Log("Slime dead");
			StartCoroutine(PlayOnce("Death"));
			
		}
	}

	/// <summary>
	/// Records startPos and chooses newPos for the next jump, trying three options in order.
	/// </summary>
	private void ChangePosition ()
	{
		startPos = transform.position;
		// Lands straight on the player only when the slime is not a menu slime, has more than 1
		// max HP and the player's rigidbody is at rest, and then only on a 50% roll.
		if (!menuMonster && player.GetComponent<Rigidbody2D>().velocity == Vector2.zero && Random.Range(0, 2) == 0 && healthscript.maxHP > 1)
		{
			newPos = player.position;
		}
		else if (Random.Range(0, 4) == 0 && !menuMonster)
		{
			// Otherwise a 25% roll lands at a random offset around the player.
			newPos = player.position + offsets[Random.Range(0, offsets.Length)];
		}
		else
		{
            // Fallback: a random point in the teleport area, resampled around the current position
            // until it is within jumpDistance; with 1.25, each sample has a length of up to 2.5,
            // so those beyond 1.25 are drawn again.
            newPos.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
            newPos.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
            newPos.z = -1;

		    while( Vector3.Distance( transform.position, newPos ) > jumpDistance) {
		        Vector3 vec = (Vector3)Random.insideUnitCircle * jumpDistance * Random.Range(1f, 2f);
		        newPos = transform.position + vec;
		    }

            // Turns newPos into a camera ray; if it hits a 2D collider on layer 9, 10 or 11, the
            // whole choice is redone by recursion.
            Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(newPos));
            RaycastHit2D hit = Physics2D.GetRayIntersection(ray, 1000);

            if (hit)
            {
                if (hit.transform.gameObject.layer == 10 || hit.transform.gameObject.layer == 9 || hit.transform.gameObject.layer == 11)
                {
                    ChangePosition();
                    return;
                }
            }
		}
	}

    /// <summary>
    /// Uniform random point inside the game field's teleport area, at z = -1.
    /// </summary>
    private Vector3 RandomPosition()
    {
        Vector3 pos = Vector3.zero;
        pos.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
        pos.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
        pos.z = -1;
        return pos;
    }
	
	/// <summary>
	/// Crawl phase: one slide in a direction chosen by distance to the player, a pause, then a 50%
	/// chance of a short random drift.
	/// </summary>
	IEnumerator MovementAfterJump()
	{
		if (!healthscript.dead)
		{
			anim.SetTrigger("ResetToIdle");
			Vector3 dir = Vector3.zero;
            // Within 10 units, a non-menu slime slides toward the player with the offset scaled by
            // 1.5; a menu slime heads for a random field point; otherwise the slime repeats the
            // last jump's direction.
            if (!menuMonster && Mathf.Sqrt((transform.position - player.position).sqrMagnitude) <= 10f)
			{
                dir = player.position - transform.position;
                dir *= 1.5f;
			}
            else if (menuMonster) {
                dir = RandomPosition() - transform.position;
            }
            else {
                dir = newPos - startPos;
            }

            Debug.DrawRay(transform.position, dir, Color.green, 5f);
            // MoveToPoint treats its second argument as a velocity, so dir * 0.75 is the
            // per-second displacement before the ping-pong factor.
            yield return StartCoroutine(MoveToPoint(newPos, dir * 0.75f, constMoveSpeed));
			yield return new WaitForSeconds(waitTime);
			if (Random.Range(0, 2) == 0)
			{
                // Random direction scaled to length 2–3, moved for moveSpeedMin to moveSpeedMax
                // seconds.
                dir = Random.insideUnitCircle;
                dir.Normalize();
                dir *= Random.Range(2f, 3f);
				yield return StartCoroutine(MoveToPoint(transform.position, dir, Random.Range(moveSpeedMin, moveSpeedMax)));
			}
		}
	}
	
	/// <summary>
	/// DOJump moves the body while this loop drives the shadow each frame until JumpComplete sets
	/// arrived.
	/// </summary>
	IEnumerator SampleParabola(Vector3 start, Vector3 end, float height, float t)
	{
		bool landingAnim = false;
        float totalDist = Vector3.Distance(start, end);
        end = new Vector3(end.x, end.y, -1);
        // While airborne, the sprite draws on "Top" and the collider is off; JumpComplete restores
        // both.
        sr.sortingLayerName = "Top";
		GetComponent<CircleCollider2D>().enabled = false;
		Vector3 endShadow = end + new Vector3(0, -0.05f, -1);
		arrived = false;

		// With speed 2 this is 1.6–2.4 s, and distPercent below counts down from 1 to 0 over that
		// time.
		float jumpSpeed = Random.Range(speed * 0.8f, speed * 1.2f);
		float speedRemaining = jumpSpeed;

		Vector2 shadowScale = shadow.transform.localScale;
        if (!healthscript.dead)
        {
			transform.DOJump( end, Random.Range(0.2f, 0.35f), 1, jumpSpeed ).OnComplete(OnJumpComplete);
			
			while(!arrived)
			{
				speedRemaining -= Time.deltaTime;
				speedRemaining = Mathf.Clamp(speedRemaining, 0f, 10f);
				float distPercent = speedRemaining/jumpSpeed;
				
				// The shadow follows the body's x and moves along a straight line from the start y
				// to the landing y in step with x progress; if start and end x are equal,
				// InverseLerp gives 0 and the shadow stays at the start y.
				shadow.transform.position = new Vector2(transform.position.x, Mathf.Lerp(start.y, endShadow.y,
				                                                                         Mathf.InverseLerp(start.x, endShadow.x,
				                                                                                           transform.position.x)));
				// The shadow shrinks to 0.3 at the halfway point and grows back: distPercent 0.75
				// gives Lerp(0.3, original, 0.5), and 0.25 gives Lerp(original, 0.3, 0.5).
				if (distPercent <= 0.5f)
				{
					shadow.transform.localScale = new Vector2(Mathf.Lerp(shadowScale.x, 0.3f, distPercent * 2), Mathf.Lerp(shadowScale.y, 0.3f, distPercent * 2));
				}
				else
				{
					shadow.transform.localScale = new Vector2(Mathf.Lerp(0.3f, shadowScale.x, (distPercent - 0.5f) * 2), Mathf.Lerp(0.3f, shadowScale.y, (distPercent - 0.5f) * 2));
				}
				// Once 70% of the duration has passed, the landing sound and JumpHoldDone fire,
				// once per jump.
				if (distPercent < 0.3f && !landingAnim)
				{
					landingAnim = true;
					MasterAudio.PlaySound3DAtTransformAndForget(sounds.landSound);
					anim.SetTrigger ("JumpHoldDone");
				}
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// A coroutine can't start on an inactive object, so nothing runs if the slime was deactivated
	/// mid-tween.
	/// </summary>
	private void OnJumpComplete ()
	{
		if (gameObject.activeInHierarchy) {
			StartCoroutine(JumpComplete());
		}
	}

	/// <summary>
	/// Setting arrived ends SampleParabola's loop; the shadow is snapped under the body again after
	/// 0.1 s, and then the sorting layer is restored.
	/// </summary>
	IEnumerator JumpComplete ()
	{
		arrived = true;
		GetComponent<CircleCollider2D>().enabled = true;
		shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -0.05f, -1f);
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.landSound);
		anim.SetTrigger ("JumpHoldDone");
		yield return new WaitForSeconds(0.1f);
		if (shadow.transform.localPosition.y != -0.05f)
		{
			shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -0.05f, -1f);
		}
		GetComponent<CircleCollider2D>().enabled = true;
		sr.sortingLayerName = srSorting;
	}

	IEnumerator Wait(float duration)
	{
		for(float timer = 0; timer < duration; timer += Time.deltaTime)
			yield return null;
	}

	/// <summary>
	/// Death sequence: sound, a score popup outside the tutorial, the named animator bool held for
	/// one frame, then ds.OnDeath. After 1 s the sprite hides, the kill is reported (plus an
	/// ability kill if hit by an ability or while the player dashes) and the object returns to the
	/// pool.
	/// </summary>
	IEnumerator PlayOnce (string dead)
	{
		
		MasterAudio.PlaySoundAndForget( sounds.deathSound );
		if (!Tutorial.inTutorial)
		{
			events.MonsterScorePop(1, transform.position);
		}
		
		anim.StopPlayback();
		anim.SetBool(dead, true);
		yield return null;
		ds.OnDeath ();
		anim.SetBool(dead, false);
		
		yield return new WaitForSeconds(1f);
		sr.enabled = false;
		transform.localScale = new Vector3(1, 1, 1);
		events.MonsterKill(1);
		if (hitAbility.hitByAbility || PlayerControl.isDashing)
		{
			events.AbilityKill();
		}
		
		PoolBoss.Despawn(transform);
	}
	
	
    /// <summary>
    /// Contact with a blocker, enemy or breakable aborts the current jump or crawl and restarts
    /// from JumpNowInitial.
    /// </summary>
    void OnCollisionEnter2D (Collision2D coll) {
        if (!colliderStop)
        {
            if (coll.gameObject.tag == "Blocker" || coll.gameObject.tag == "Enemy" || coll.gameObject.tag == "Breakable")
            {
                    colliderStop = true;
                    StopAllCoroutines();
                    StartCoroutine(JumpNowInitial());
            }
        }

        // A weapon contact deals the weapon's damage under the baseTime cooldown, then spawns the
        // weapon's hit effect rotated by a random multiple of 90°.
        if (baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon") {
		
			baseTime = delay;

            switch (healthscript.maxHP)
            {
                case 1:
                    PoolBoss.SpawnInPool(hitFXpixel1, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 2:
                    PoolBoss.SpawnInPool(hitFXpixel3, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 3:
                    PoolBoss.SpawnInPool(hitFXpixel2, coll.contacts[0].point, Quaternion.identity);
                    break;
            }

			WeaponStats weap = coll.contacts[0].collider.gameObject.GetComponent<WeaponStats>();

            int weapDmg = weap.Damage();

            hitWeapon = true;
            Damage(weapDmg);
			MasterAudio.PlaySound3DAndForget( sounds.damageSound );
			int rotation = Random.Range(0, 4) * 90;
			Transform rotEffect = PoolBoss.SpawnInPool(weap.hitEffect, coll.contacts[0].point, Quaternion.Euler(0, 0, rotation));
			if (weap.sizeUpEffect)
			{
				// Enlarges the weapon effect by 5% of its current x and y scale.
				rotEffect.transform.localScale += new Vector3(rotEffect.localScale.x * 0.05f, rotEffect.localScale.y * 0.05f, 1);				
			}
		}
        else if (baseTime <= 0 && coll.contacts[0].collider.tag == "Player" && PowerUpManager.isInvulnerable)
		{
            // Touching a player who is invulnerable deals 1 damage under the same cooldown.
            switch (healthscript.maxHP)
            {
                case 1:
                    PoolBoss.SpawnInPool(hitFXpixel1, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 2:
                    PoolBoss.SpawnInPool(hitFXpixel3, coll.contacts[0].point, Quaternion.identity);
                    break;
                case 3:
                    PoolBoss.SpawnInPool(hitFXpixel2, coll.contacts[0].point, Quaternion.identity);
                    break;
            }

            baseTime = delay;

			hitInvuln = true;
			Damage(1);
			int rotation = Random.Range(0, 4) * 90;
			if (invulnHitEffect != null)
			{
				PoolBoss.SpawnInPool(invulnHitEffect, coll.contacts[0].point, Quaternion.Euler(0, 0, rotation));
			}
		}
	}
	
	void RemoveDead ()
	{
		DLog.Log("Trying to destroy");
		anim.StopPlayback();
		PoolBoss.Despawn(transform);
	}
	
	/// <summary>
	/// Applies damage through HealthScript; if the slime survives, it plays hit feedback and
	/// restarts its behaviour with the next jump delayed by one second.
	/// </summary>
	public void Damage(int dmg)
	{
		healthscript.Damage(dmg);

		if (!healthscript.dead)
		{
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.damageSound, transform);
            anim.SetTrigger("Hit");

            if (healthscript.hp - dmg <= 0)
            {
                aboutToDie = true;
                redScript.RepeatFlashing(gameObject);
            }
            else
            {
                redScript.BlinkRed(gameObject);
            }

            StopAllCoroutines();
            fromHit = true;
            StartCoroutine(JumpNowInitial());
        }
    }

    /// <summary>
    /// Slides for time seconds: i rises by deltaTime/time to 1, and each frame the body moves end ×
    /// deltaTime × mod × (1 + moveSpeedMult). mod ping-pongs between 0.1 and 0.75 (period 0.325 s,
    /// mean about 0.425), so 2 s moves about 0.85 × end.
    /// </summary>
    IEnumerator MoveToPoint(Vector3 start, Vector3 end, float time)
	{
		moving = true;
		
		float i = 0.0f;
		float rate = 1.0f/time;
		float mod = 0.1f;
		// Started by name so StopCoroutine with the same string can end it.
		StartCoroutine("ChainSounds");
		while (i < 1.0f)
		{
			mod = PingPong(Time.time * 4, 0.1f, 0.75f);
			i += Time.deltaTime * rate;
			transform.Translate(end * Time.deltaTime * mod * (1 + moveSpeedMult));
			yield return null;
		}
		StopCoroutine("ChainSounds");
		moving = false;
	}

	public void PlayMoveSound ()
	{
		if (moving)
		{
			MasterAudio.PlaySound3DFollowTransform(sounds.slimeMoveSound, transform);
		}
	}
	
	/// <summary>
	/// Loops the move sound, waiting until each play finishes plus soundWaitTime.
	/// </summary>
	IEnumerator ChainSounds ()
	{
		while (true)
		{
			yield return StartCoroutine( MasterAudio.PlaySound3DFollowTransformAndWaitUntilFinished(sounds.slimeMoveSound, transform) );
			yield return new WaitForSeconds(soundWaitTime);
		}
	}

    /// <summary>
    /// While a MovingSounds wait is pending, further calls start nothing.
    /// </summary>
    public void MoveSoundPlayed()
    {
			if (!waitingForSound)
			{
				StartCoroutine(MovingSounds());
			}
    }

    IEnumerator MovingSounds ()
	{
		waitingForSound = true;
		yield return new WaitForSeconds(soundWaitTime);
		moveSoundPlaying = false;
		waitingForSound = false;
	}

	/// <summary>
	/// Jump and land sounds alternate: each plays once, then stays muted until the other is called.
	/// </summary>
	public void PlayJumpSound ()
	{
		landSoundPlaying = false;
		if (!jumpSoundPlaying)
		{
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.jumpSound, transform);
			jumpSoundPlaying = true;
		}
	}

	public void PlayLandSound ()
	{
		jumpSoundPlaying = false;
		if (!landSoundPlaying)
		{
			landSoundPlaying = true;
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.landSound, transform);
		}
	}

	/// <summary>
	/// Maps aValue onto a value bouncing between aMin and aMax.
	/// </summary>
	float PingPong(float aValue, float aMin, float aMax) {
		return Mathf.PingPong(aValue, aMax - aMin) + aMin;
	}

    public void DisableAfterAnim()
    {
        sr.enabled = false;
    }

    /// <summary>
    /// Tells JumpNowInitial that JumpPrep has finished.
    /// </summary>
    public void AnimDone()
	{
		animDone = true;
	}
}
