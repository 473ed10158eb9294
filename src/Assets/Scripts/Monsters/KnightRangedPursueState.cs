/*
 * Chases the player by keeping pathfinding running while active, and unsticks the knight when it
 * stops moving. Path watches the position each frame while pathfinding runs. After one second
 * without movement, it pulses the attack state's spawnBreaker collider for 0.1 seconds. Every
 * second pulse also nudges the knight by up to 0.25 units on each axis. The pulse count i is reset
 * on spawn.
 */
using UnityEngine;
using System.Collections;

public class KnightRangedPursueState : MonoBehaviour, AIState
{
    public KnightRanged owner;

	public float activePursuitRange = 16f;

    private bool stateActive;

    private KnightRangedPursueTransitionCriteria stateTransition;

    private CircleCollider2D spawnBreaker;

    private int i;

	public int stateID
	{
		get
        {
			return 3;
		}
	}
	
	private void Awake()
    {
		// Stored squared, for example 16 becomes 256; Awake runs once per instance, so pooled
		// respawns do not square it again.
		activePursuitRange *= activePursuitRange;
		stateTransition = new KnightRangedPursueTransitionCriteria(owner);
        spawnBreaker = owner.attackState.spawnBreaker;
    }

	private void Update ()
	{
        // When the player dies, stateActive is cleared first and one final check runs, so the
        // criteria can choose the next state and the block below is skipped.
        if (owner.playerDead && stateActive)
        {
            stateActive = false;
            stateTransition.CheckTransitions();
        }

        if (stateActive)
        {
            stateTransition.CheckTransitions();
        }
	}

    private void OnSpawned()
    {
        i = 0;
    }

	public void Enter()
    {
        stateActive = true;
        // Path and StartPathing run only if IsPathfinding reads false after this StopPathing call.
        owner.pathFindMod.StopPathing();

        if (!owner.pathFindMod.IsPathfinding)
        {
            StartCoroutine(Path());
            owner.pathFindMod.StartPathing();
        }
    }
	
	public void Execute()
    {
	}

	public void Exit()
	{
        stateActive = false;
        owner.pathFindMod.StopPathing();
        StopAllCoroutines();
	}

    private IEnumerator Path()
    {
        float checkPosTimer = 0f;
        Vector3 pos = transform.position;
        
        if (!owner.pathFindMod.IsPathfinding)
        {
            owner.pathFindMod.StartPathing();
        }

        // The loop runs for as long as pathfinding stays active; Exit also stops the coroutine
        // outright.
        while (owner.pathFindMod.IsPathfinding)
        {
            if (pos == transform.position)
            {
                checkPosTimer += Time.deltaTime;
                if (checkPosTimer >= 1f)
                {
                    DLog.LogWarning("Same position, spawning breaker");
                    StartCoroutine(BreakerEnable());
                    checkPosTimer = 0f;
                }
            }
            else
            {
                pos = transform.position;
                checkPosTimer = 0f;
            }
            yield return null;
        }
    }

    private IEnumerator BreakerEnable()
    {
        i++;
        spawnBreaker.enabled = true;
        yield return new WaitForSeconds(0.1f);
        spawnBreaker.enabled = false;
        // On every second pulse, the knight is nudged randomly; for example, i goes 1, then 2,
        // which triggers the nudge and resets i to 0.
        if (i >= 2)
        {
            transform.position = new Vector3(transform.position.x + Random.Range(-0.25f, 0.25f), transform.position.y + Random.Range(-0.25f, 0.25f), transform.position.z);
            i = 0;
        }
    }
}
