/*
 * Moves a ghost back and forth along a straight line from its spawn point, swaying across the line
 * on a sine wave, and handles contact. Touching the player deals damage. A weapon or projectile
 * hit after the cooldown has run out registers damage, knocks the ghost away from the player and
 * then returns it to its path. OnSpawned takes the spawn side from the position, and the side
 * fixes the far end, the animator trigger and the trail texture. The hit flag pauses movement and
 * transition checks from a hit until the knockback ends.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;

public class GhostAttackState : MonoBehaviour, AIState {

	public Ghost owner;
	public float waveAmplitude = 1f;
	new internal Transform transform;

	public float speed = 0.25f;
	public float frequency = 5f;
	public float horizontalDistance = 16f;
	public float verticalDistance = 8f;
	/// <summary>
	/// Minimum seconds between registered hits; basetime counts down from it in Update, and a hit
	/// counts only once basetime is zero or below.
	/// </summary>
	public float hitDelay = 0.10f;
	public GhostAttackState.SpawnSide spawnSide;
	public FlipArt flipArt;
	private bool stateActive;
	private float waveTime = 0f;
	private float rate;
	private float basetime;
	public AttackableMod attackable;
	private Transform player;
	public bool hit = false;
	public Transform hitFX;
	
	public Vector3 startPos;
	public Vector3 endPos;
	public Vector3 currentPos;
	private GhostAttackTransitionCriteria stateTransition;
	public int stateID
	{
		get { return EnemyEnumHolder.GHOST_ATTACK_STATE; }
	}
	public Animator anim;
	public int direction;
	public SpriteRenderer sr;
	public ParticleSystem ghostTrail;
	public Texture fxLeft, fxRight, fxUp, fxDown, fxHit;
	private Material fxMaterial;
	private EnemySounds sounds;

	public enum SpawnSide{
		Top = 0,
		Bottom = 1,
		Left = 2,
		Right = 3
	}

	void Awake () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
		transform = GetComponent<Transform>();

		stateTransition = new GhostAttackTransitionCriteria(owner);

		// Doubled once, so the default 5 gives a sine argument of waveTime*10*PI, about five full
		// sway cycles over one leg.
		frequency *= 2f;
		fxMaterial = ghostTrail.GetComponent<Renderer>().material;
		sounds = GetComponent<EnemySounds>();
	}

	void OnSpawned()
	{
		hit = false;
		waveTime = 0f;
		startPos = transform.position;
		currentPos = startPos;
		flipArt.staticPosition = endPos;
		basetime = hitDelay;
		StartCoroutine(RollingFade());

		// Checked in order: x below -6 means Left, x above 5.5 means Right, otherwise y above 3
		// means Top, else Bottom; a spawn at (-7, 4) counts as Left.
		if(transform.position.x < -6.0f){
			spawnSide = SpawnSide.Left;
		}else if(transform.position.x > 5.5f){
			spawnSide = SpawnSide.Right;
		}else if (transform.position.y > 3.0f){
			spawnSide = SpawnSide.Top;
		}else{
			spawnSide = SpawnSide.Bottom;
		}

		StartCoroutine(GhostSounds());

		DetermineEndPos();
	}

	void OnEnable()
	{
		if(owner.menuMonster){
			OnSpawned();
		}
	}

	void Update () {
		if (stateActive && !hit)
			stateTransition.CheckTransitions();

		basetime -= Time.deltaTime;
	}

	IEnumerator RollingFade()
	{
		while(!hit || owner.healthMod.currentHealth > 0)
		{
			float newA = Mathf.PingPong (Time.time,0.5f);
			sr.color = new Color(1f,1f,1f, 1f-newA);
			yield return null;
		}
	}

	void OnTriggerEnter2D(Collider2D hitCollider)
	{
		if(hitCollider.tag == "Player")
		{
			DealDamage(hitCollider);
		}
		else if(hitCollider.tag == "Weapon" && basetime <= 0 || hitCollider.tag == "Projectile" && basetime <= 0)
		{
			MasterAudio.StopAllSoundsOfTransform(transform);
			DLog.Log(hitCollider.tag);
			basetime = hitDelay;
			hit = true;
			StopAllCoroutines();
			PoolBoss.SpawnInPool(hitFX, transform.position, Quaternion.identity);
			if(hitCollider.tag == "Weapon")
			{
				WeaponStats weapon = hitCollider.gameObject.GetComponent<WeaponStats>();
				attackable.RegisterHitFromWeapon(weapon);
			}
			else
			{
				attackable.RegisterHitFromProjectile(1,false);
			}

			if(owner.healthMod.currentHealth > 0)
			{
				DLog.Log("Hit");
				anim.SetTrigger("Hit");
				MasterAudio.PlaySound3DAtTransform(sounds.damageSound, null);
			}

			StartCoroutine(DoKnockback(hitCollider.transform));
		}
	}

	IEnumerator DoKnockback(Transform coll)
	{
		DLog.Log("Ghost knockback");
		Vector3 dir = (transform.position - player.position).normalized;
		dir = transform.position + dir;
		sr.color = Color.white;
		iTween.MoveTo(gameObject, iTween.Hash("position", dir,
		                                      "time", 0.75f,
			                                  "easetype", iTween.EaseType.easeOutQuint));
		iTween.FadeTo(sr.gameObject, 0f, 0.75f);
		yield return new WaitForSeconds(1f);
		iTween.FadeTo(sr.gameObject, 1f, 0.75f);
		// Named so the die state can stop this return tween with StopByName; it heads back to
		// currentPos, the last point reached on the path.
		iTween.MoveTo(gameObject, iTween.Hash("name", "ResetPos",
		                                      "position", currentPos,
		                                      "time", 0.5f));
		ResumeAnimation();
		yield return new WaitForSeconds(0.5f);
		// Clearing hit 1.5 seconds after the knockback began lets Execute move the ghost again and
		// Update resume transition checks.
		hit = false;
	}
	
	public void Enter()
	{
		
	}
	
	public void Execute()
	{
		if(!hit){
			MoveSineWave();
		}
	}
	
	public void Exit()
	{
		
	}

	private void DealDamage(Collider2D targetToDamage)
	{
		targetToDamage.GetComponent<HealthMod>().RegisterDamage(owner.damageMod.damage, transform);
	}

	/// <summary>
	/// Sets the far end by shifting the start toward the opposite side; a Right spawn at (7,0) with
	/// the default 16 ends at (-9,0). Direction codes 1 to 4 mean down, up, left and right, and
	/// ResumeAnimation and Reverse switch on them.
	/// </summary>
	private void DetermineEndPos()
	{
		endPos = startPos;

		switch(spawnSide){
		case SpawnSide.Top:
			anim.SetTrigger("Down");
			direction = 1;
			endPos.y -= verticalDistance;
			fxMaterial.mainTexture = fxDown;
			break;
		case SpawnSide.Bottom:
			anim.SetTrigger("Up");
			direction = 2;
			endPos.y += verticalDistance;
			fxMaterial.mainTexture = fxUp;
			break;
		case SpawnSide.Right:
			anim.SetTrigger("Left");
			direction = 3;
			endPos.x -= horizontalDistance;
			fxMaterial.mainTexture = fxLeft;
			break;
		case SpawnSide.Left:
			anim.SetTrigger("Right");
			direction = 4;
			endPos.x += horizontalDistance;
			fxMaterial.mainTexture = fxRight;
			break;
		}
	}
	
	public void ResumeAnimation()
	{
		switch(direction){
		case 1:
			anim.SetTrigger("Down");
			fxMaterial.mainTexture = fxDown;
			break;
		case 2:
			anim.SetTrigger("Up");
			fxMaterial.mainTexture = fxUp;
			break;
		case 3:
			anim.SetTrigger("Left");
			fxMaterial.mainTexture = fxLeft;
			break;
		case 4:
			anim.SetTrigger("Right");
			fxMaterial.mainTexture = fxRight;
			break;
		}
	}

	private void MoveSineWave()
	{
		// waveTime grows by speed per second, so at the default 0.25 a leg takes about four
		// seconds; Lerp clamps t to 1.
		waveTime += Time.deltaTime * speed;
		currentPos = Vector3.Lerp(startPos, endPos, waveTime);

		if(spawnSide == SpawnSide.Top || spawnSide == SpawnSide.Bottom)
		{
			currentPos.x +=  (waveAmplitude * Mathf.Sin (waveTime * frequency * Mathf.PI));
		}

		if (spawnSide == SpawnSide.Left || spawnSide == SpawnSide.Right)
		{
			currentPos.y += (waveAmplitude * Mathf.Sin(waveTime * frequency * Mathf.PI));
		}
		transform.position = currentPos;

		if((currentPos - endPos).sqrMagnitude < 0.5f){
			Reverse();
		}
	}

	private void Reverse()
	{
		switch(direction){
		case 1:
			direction = 2;
			anim.SetTrigger("Up");
			fxMaterial.mainTexture = fxUp;
			break;
		case 2:
			direction = 1;
			anim.SetTrigger("Down");
			fxMaterial.mainTexture = fxDown;
			break;
		case 3:
			direction = 4;
			anim.SetTrigger("Right");
			fxMaterial.mainTexture = fxRight;
			break;
		case 4:
			direction = 3;
			anim.SetTrigger("Left");
			fxMaterial.mainTexture = fxLeft;
			break;
		}

		// Swaps the two ends without a temporary: with start (7,0) and end (-9,0), end becomes
		// (-2,0), then start becomes (-9,0), then end becomes (7,0).
		endPos += startPos;
		startPos = endPos - startPos;
		endPos -= startPos;
		waveTime = 0f;
		flipArt.staticPosition = endPos;
	}


	IEnumerator GhostSounds()
	{
		while(owner.healthscript.Alive)
		{
			// Int Random.Range excludes its upper bound, so the pause is 5 to 9 whole seconds.
			int rand = Random.Range(5,10);
			yield return new WaitForSeconds(rand);
			if(!hit)
			{
				MasterAudio.PlaySound3DAtTransform(sounds.ghostAmbientSound, transform);
			}

		}
		yield return null;
	}
}	
