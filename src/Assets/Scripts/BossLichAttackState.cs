/*
 * Runs the lich's attack phase: Enter starts the Attack coroutine, which plays one of three
 * patterns in a fixed rotation and then hands control to the Teleport state. While the state is
 * active, Update polls BossLichAttackTransitionCriteria every frame, so death or a lost target can
 * switch states mid-attack; Exit then stops the coroutine. The number of fireballs and every wait
 * scale with the got-hit state's healthStage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class BossLichAttackState : MonoBehaviour, AIState 
{

	public BossLich 				owner;
	public FireProjectileMod		fireProjectileMod;
	public float					PauseDuration = 1.5f;
	public Transform				burstFX;
	public Transform				FXlocation;
	private BossLichAttackTransitionCriteria 	stateTransition;
	private bool 									stateActive;
	public Animator					anim;
	public bool 					attacking;
	public float 					radiusX = 1f;
	public float 					radiusY = 1f;
	public int 						pointNumber = 8;
	public Transform 				fireballPrefab;
	public float 					fireballWaitTime = 0.5f;
	public float 					fireballWaitTime2 = 0.3f;
	/// <summary>
	/// Index of the next pattern; goes 0, 1, 2, then back to 0.
	/// </summary>
	private int 					attackNum;



	#region AIState interface
    public int stateID {
        get  { return EnemyState.Attack; }
    }
	#endregion

	//state interfaces
	internal Transform transform;
	internal Rigidbody2D rigidbody2D;
	
	void Awake()
	{
		//Cache parts that AI needs
		transform		= GetComponent<Transform>();		
		rigidbody2D		= GetComponent<Rigidbody2D>();	
		attackNum = 0;
		// Built here with owner, so owner must already be assigned when Awake runs.
		stateTransition = new BossLichAttackTransitionCriteria(owner);
	}

	void Update()
	{
		if (stateActive)
		{
			stateTransition.CheckTransitions();
		}
	}
	
	public void Enter()
	{
		stateActive = true;
		StartCoroutine("Attack");
	}
	
	public void Execute()
	{
	}
	
	public void Exit()
	{
		stateActive = false;
		owner.losMod.StopTrackLOS();
		// Stops the Attack coroutine, so an interrupted attack never reaches its own switch to
		// Teleport.
		StopAllCoroutines();
	}
    
    IEnumerator Attack()
    {

		attacking = true;
		//pause
		yield return new WaitForSeconds(PauseDuration/(0.9f + owner.gotHitState.healthStage/2));

		DLog.Log("Attack Number: " + attackNum);
     	
     	//cross with missiles
		if (attackNum == 0)
		{
			//sound
			MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.bossLichFireSound, transform);
			//anim	
			anim.SetTrigger("Attack");
			//setup points and centre
			int numPoints = pointNumber + owner.gotHitState.healthStage-1;
			// Read once, so the ring surrounds where the target stood when the pattern began.
			Vector3 centrePos = owner.targetMod.target.position;

			for (int pointNum = 0; pointNum < numPoints; pointNum++)
			{
				float amount = pointNum *1f / numPoints;
				// Even spacing around the circle; with sin for x and cos for y, the first point
				// sits straight above the centre and the rest step clockwise, e.g. 8 points are 45
				// degrees apart.
				float angle = amount * Mathf.PI * 2;
				
				float x = Mathf.Sin(angle) * radiusX;
				float y = Mathf.Cos(angle) * radiusY;

				Vector3 pos = new Vector3(x, y, 0) + centrePos;

				//spawn a fireball
				PoolBoss.SpawnInPool(fireballPrefab, pos, Quaternion.identity);
				//sound
				MasterAudio.PlaySound3DAtVector3AndForget(owner.sounds.bossLichFireballWarn, pos);

				//pause
				yield return new WaitForSeconds(fireballWaitTime/(0.9f + owner.gotHitState.healthStage/2));
			}
		}
		
		//missile burst
		else if (attackNum == 1)
		{
			DLog.Log("Random = 1");
		
			//isfiring bool to start misslilw fire!
			fireProjectileMod.isFiring = true;
			//Attack
			fireProjectileMod.Fire();
			//keep state alive while firing!
			while (fireProjectileMod.isFiring)
			{
				// The state stays here until fireProjectileMod clears isFiring.
				yield return null;
			}
		}
		//nova

		else
		{
			//setup points and centre
			int numPoints = pointNumber + owner.gotHitState.healthStage-1;

			for (int pointNum = 0; pointNum < numPoints; pointNum++)
			{
				//sound
				MasterAudio.PlaySound3DAtVector3AndForget(owner.sounds.bossLichFireballWarn, owner.targetMod.target.position);

				//spawn a fireball
				PoolBoss.SpawnInPool(fireballPrefab, owner.targetMod.target.position, Quaternion.identity);

				//pause
				yield return new WaitForSeconds(fireballWaitTime2/(0.9f + owner.gotHitState.healthStage/2));
			}

		}

		attackNum++;
		if (attackNum > 2)
		{
			attackNum = 0;
		}

		//pause
		yield return new WaitForSeconds(1f/(0.9f + owner.gotHitState.healthStage/2));
		owner.logic.SwitchToState(EnemyState.Teleport);
    }

    public void BurstParticles()
    {
      	PoolBoss.SpawnInPool(burstFX, FXlocation.position, Quaternion.identity);
    }
}
