/*
 * Attack state for the ranged knight. Execute starts one attack sequence at a time, run by
 * DoAttack as chained coroutines. SetupAttack locks transitions, winds up and faces the player;
 * FireProjectile fires totalShots shots; Retreat dashes to a random spot within a distance band
 * from the player; Recover idles; End re-checks transitions. While the attack is locked, during a
 * retreat, or for the whole attack when pursueAfterSetup is false, Update skips the transition
 * check. Exit stops everything and restores attack distance and speed.
 */
using UnityEngine;
using System.Collections;

public class KnightRangedAttackState : MonoBehaviour, AIState 
{
	public KnightRanged owner;
	public FireProjectileMod fireProjectileMod;
	private Transform projectile;
	
	public int stateID{
		get {return (int)STATE.ATTACK;}
	}
	
	private float cachedAttackModeDistance = 0;
	public float RetreatSpeed = 2f;
	public float RetreatDistance = 2f;
	public float retreatTime = 2f;
	/// <summary>
	/// Seconds spent idling after the retreat before transitions are checked again.
	/// </summary>
	public float RecoverDuration = 1.5f;			//how long for revover before pursuing
	/// <summary>
	/// Seconds of wind-up; also the duration of the scale shake.
	/// </summary>
	public float setupTime = 2f;					//how long before shooting

	bool stateActive = false;
	bool attacking = false;
	public int shots = 0;
	public int totalShots;
	public CircleCollider2D spawnBreaker;
    public Animator anim;
	public AIPathing aiPath;
	public bool firing = false;
	/// <summary>
	/// Set at the start of wind-up and cleared only after the last shot. Update checks no
	/// transitions in between.
	/// </summary>
	bool attackLocked;
	public float shotTimer = 0;
	/// <summary>
	/// When false, Update never checks transitions while an attack sequence is running.
	/// </summary>
	public bool pursueAfterSetup = true;
	public float retreatMultiplier = 5f;

	public float maxRetreatDistance;
	public float minRetreatDistance;
    KnightRangedAttackTransitionCriteria stateTransition;
	int fireDirection;
	public FlipArt flip;
	public Transform targetObj;
	Transform target;
	bool retreating = false;
	float originalSpeed;

	Transform player;
	internal new Transform transform;
	internal new Rigidbody2D rigidbody2D;
	private WizardTeleportArea gameField;
	
	public GameObject dashFX;
	private int storedDirection;
	public float soundWaitTime;
	private void Awake() {
		
		transform = GetComponent<Transform>();
		rigidbody2D = GetComponent<Rigidbody2D>();
		player = GameObject.FindGameObjectWithTag("Player").transform;
		stateTransition = new KnightRangedAttackTransitionCriteria(owner);
		cachedAttackModeDistance = owner.attackMod.attackModeDistance;
		// Stored as its reciprocal and used as the wait after the retreat path, so the default 2
		// becomes a 0.5 second pause.
		RetreatSpeed = 1f / RetreatSpeed;
	}
	
	void OnSpawned(){
		
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
	}
	
	void Update( ){
				
		if(stateActive){
			
			// The order matters: any of these three guards returning early keeps the knight in
			// ATTACK until the sequence reaches End or Exit is called.
			if(!pursueAfterSetup && attacking)	//if we are going to stay in attack mode
				return;
			
			if(retreating)
				return;
			
			if(!attackLocked){

				stateTransition.CheckTransitions(); //main off switch !!
			}

		}

	}

	public void Enter( ){
		stateActive = true;
		owner.losMod.StartTrackLOS();
	}

	public void Execute( ){
		
		// Execute can be called repeatedly; Attack's attacking flag makes only the first call
		// start a sequence.
		Attack();
	}

	public void Exit( ){
		attacking = false;
		stateActive = false;
		this.StopAllCoroutines();
		owner.losMod.StopTrackLOS();
		ResetAttackModeDistance();
		if(retreating){
			retreating = false;
			aiPath.speed = originalSpeed;
		}
	}
	
	void Attack(){
		if(!attacking){
			attacking = true;
			// Clears leftover coroutines such as RevertAnim before the new sequence starts.
			StopAllCoroutines();
			StartCoroutine("DoAttack");
		}
	}
	
	IEnumerator DoAttack(){
		// Each phase is started by name and awaited, so the five phases run strictly one after
		// another.
		yield return StartCoroutine("SetupAttack");
		yield return StartCoroutine("FireProjectile");
		yield return StartCoroutine("Retreat");
		yield return StartCoroutine("Recover");
		yield return StartCoroutine("End");
	}

	//wind up to attack
	IEnumerator SetupAttack(){
		
		yield return new WaitForEndOfFrame();
		
		// Locking happens after the end-of-frame wait, so Update can still check transitions in
		// the frame the attack starts.
		attackLocked = true;
		rigidbody2D.velocity = Vector2.zero;
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.alertSound, null);
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.alertSound2, null);
		iTween.ShakeScale(gameObject, iTween.Hash("x", 0.15f, "y", 0.15f, "time", setupTime,"name", "ShakeAttack"));
		//find direction to cache it		
		aiPath.CallRotate(player.position);
		
		// fireDirection keeps the absolute direction. storedDirection keeps the signed value that
		// drives the Charge, Shoot and target setup for the whole volley.
		fireDirection = Mathf.Abs(aiPath.direction);
		
		storedDirection = aiPath.direction;
		//player anims
		anim.enabled = false;
		yield return new WaitForEndOfFrame();
		anim.enabled = true;
		flip.Rectify();
		// Flipping stays disabled from here until AnimateFiring finishes the volley.
		flip.disableFlip = true;
		anim.SetInteger("Charge", storedDirection);
		StartCoroutine(RevertAnim("Charge"));
		yield return new WaitForSeconds(setupTime); 
	}
	
	IEnumerator ChargeSound(){
		while(true){
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.alertSound, this.transform);
			yield return new WaitForSeconds(soundWaitTime);
		}
	}
	
	IEnumerator RevertAnim(string animName){
		while(anim.IsInTransition(0)){
			yield return null;
		}
		yield return new WaitForEndOfFrame();
			
		anim.SetInteger(animName, -1);
	}
	
	IEnumerator FireProjectile(){
		
		firing = true;
		
		yield return StartCoroutine(AnimateFiring(storedDirection));

	}
	
	/// <summary>
	/// shots is incremented before the check, so totalShots 3 fires on counts 1, 2 and 3. The
	/// fourth pass resets the counter, ends firing and unlocks transitions.
	/// </summary>
	IEnumerator AnimateFiring(int dir){
		
		while(firing){
			
			shots++;
			
			if(shots <= totalShots){
				
				// SetupTargets is given the direction cached during wind-up. FireShot is the only
				// place here that calls Fire.
				fireProjectileMod.SetupTargets(storedDirection);
				
				anim.SetInteger("Shoot", storedDirection);
				StartCoroutine(RevertAnim("Shoot"));
				yield return new WaitForSeconds(shotTimer);
			}
			else{
				shots = 0;
				firing = false;
				attackLocked = false;
				flip.disableFlip = false;
				yield return null;
			}
		}
	}
	
	public void FireShot(){
		fireProjectileMod.Fire();
	}
	
	IEnumerator Retreat(){
	
		retreating = true;
		//the distance in player direction should be maxRetreatDistance + some amount
		//if this is too close, new spot should be picked
		Vector2 targetPoint = PickSpot();
		
		// Random points are drawn until one lies between minRetreatDistance and maxRetreatDistance
		// from the player.
		while(Vector3.Distance(player.position, targetPoint) > maxRetreatDistance ||
			Vector3.Distance(player.position, targetPoint) < minRetreatDistance){
			targetPoint = PickSpot();
		}

		// The speed before the boost is saved so both the end of Retreat and Exit can restore it.
		originalSpeed = aiPath.speed;
		aiPath.speed *= retreatMultiplier;
		target = PoolBoss.SpawnInPool(targetObj, targetPoint, Quaternion.identity);
		owner.targetMod.target = target;
		
		// Clearing pathComplete makes Path treat the new marker as an unfinished path.
		aiPath.pathComplete = false; //this is the key to interrupting pathing
		
		if(!owner.pathFindMod.IsPathfinding){
			owner.pathFindMod.StopPathing();
		}
		yield return StartCoroutine(Path());
		
		yield return new WaitForSeconds(RetreatSpeed);
		retreating = false;
		aiPath.speed = originalSpeed;
	}

	IEnumerator BreakerEnable(){
		Debug.LogWarning("Enabled breaker: " + transform.name);
		spawnBreaker.enabled = true;
		yield return new WaitForSeconds(0.1f);
		spawnBreaker.enabled = false;
	}
	
	/// <summary>
	/// Paths toward the retreat marker until the path completes or retreatTime seconds pass.
	/// Afterwards the target is reset to the player and pathfinding is stopped.
	/// </summary>
	IEnumerator Path(){
		
		//run this for fixed amount of time
		
		float timer = retreatTime; 
		float checkPosTimer = 0;		
		
		Vector3 pos = transform.position;
		while(!aiPath.pathComplete && timer >= 0.0f){
			
			timer -= Time.deltaTime;
			
			if(transform.position == pos){
				//checking for deadlock
				
				checkPosTimer+= Time.deltaTime;
				// After two seconds without moving, the breaker collider is pulsed.
				if(checkPosTimer >= 2.0f){
					StartCoroutine(BreakerEnable());
				}
			}
			else{
				pos = transform.position;
				checkPosTimer = 0;
			}
			
			// Pathfinding is restarted on any frame where it has stopped, so the retreat keeps
			// going until the timer or path completion ends the loop.
			if(!owner.pathFindMod.IsPathfinding){
				owner.pathFindMod.StartPathing();
			}
			yield return null;
		}	
		
		owner.targetMod.target = player;
		owner.pathFindMod.StopPathing();
	}
	
	IEnumerator Recover(){
		rigidbody2D.velocity = Vector2.zero;
		
		// The idle pose faces the direction left by the retreat, not the firing direction.
		fireDirection = Mathf.Abs(aiPath.direction);

		anim.enabled = false;
		yield return new WaitForEndOfFrame();
		anim.enabled = true;
		anim.SetInteger("Idle", fireDirection);
		StartCoroutine(RevertAnim("Idle"));
		yield return new WaitForSeconds(RecoverDuration); 
	}

    IEnumerator End(){	
		ResetAttackModeDistance();
		// the states will jump around on their own here, too.		
 		// Don't call base.Execute() as that will also modify
		// the pathfindmod state which will mess stuff up
        attacking = false;
		
		StopAllCoroutines();
        stateTransition.CheckTransitions();
		
        yield return null;
	}

    void IncreaseAttackModeDistance(){
        owner.attackMod.attackModeDistance *=  6;
	}

	void ResetAttackModeDistance(){
        // Restores the value cached in Awake; Exit and End both call this.
        owner.attackMod.attackModeDistance = cachedAttackModeDistance;
	}

	private Vector2 PickSpot(){ 
		Vector2 spot = Vector2.zero;
		spot.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
		spot.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
		
		return spot;
	}	
}
