/*
 * Wanders the ranged knight between random points in the game field's teleport area at half speed.
 * Patrol spawns a pooled marker at a random spot and makes it the target. PatrolState keeps
 * pathfinding running until the path completes, then plays an idle animation, waits three seconds
 * and picks a new spot. If the knight still sits where it stood on entering, it is moved to a
 * random spot with a spawn effect at both ends. Exit restores speed and targets the player, and
 * the game field reference is looked up again on every level change.
 */
using UnityEngine;
using System.Collections;

public class KnightRangedPatrolState : MonoBehaviour, AIState
{
    public KnightRanged owner;

	private bool stateActive;

    private KnightRangedPatrolTransitionCriteria stateTransition;

    private Vector2 patrolTarget = Vector3.zero;

    private Transform target;

    public Animator anim;

    public Transform targetObj;

    public AIPathing aiPath;

	public float updatesPerSecond = 5f;

    private WizardTeleportArea gameField;

    public bool idling;

    private Vector3 pos;

	public int stateID
	{
		get
        {
			return 1;
		}
	}
	
	private void Awake()
    {
		stateTransition = new KnightRangedPatrolTransitionCriteria(owner);
        gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
    }
    private void OnEnable()
    {
        GameEvents.levelChangeTo += HandleLevelChange;
    }

    private void OnDisable()
    {
        GameEvents.levelChangeTo -= HandleLevelChange;
    }
    /// <summary>
    /// Re-resolves the GameField object after each level change, so PickSpot samples the new
    /// level's area.
    /// </summary>
    public void HandleLevelChange(int num)
    {
        gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
    }

    private void Update ()
	{
		if (stateActive)
        {
			stateTransition.CheckTransitions();
		}	
	}
	
	public void Enter()
    {
	    stateActive = true;
        // Halving here and doubling in Exit keeps speed unchanged only if every Enter is matched
        // by exactly one Exit; for example, 4 becomes 2 and then 4 again.
        aiPath.speed *= 0.5f;
        // Recorded once on Enter and never updated, so the check in PatrolState compares against
        // the entry position, not the last frame.
        pos = transform.position;
        Patrol();
    }
	
	public void Execute()
    {
	}

    public void Exit()
	{
		StopAllCoroutines();
		aiPath.speed *= 2f;
		owner.targetMod.target = GameObject.FindGameObjectWithTag("Player").transform;
		stateActive = false;
	}

	private void Patrol()
    {
        patrolTarget = PickSpot();
		target = PoolBoss.SpawnInPool(targetObj, patrolTarget, Quaternion.identity);
		owner.targetMod.target = target;
		StartCoroutine(PatrolState());
	}

	private IEnumerator PatrolState()
    {
        while (stateActive)
        {
            if (!aiPath.pathComplete)
            {
                if (!owner.pathFindMod.IsPathfinding)
                {
                    owner.pathFindMod.StartPathing();
                }
                yield return null;
            }
            else
            {
                idling = true;
                // Sets the Idle parameter to the current facing direction; RevertAnim sets it back
                // to -1 afterwards.
                anim.SetInteger("Idle", aiPath.direction);
                StartCoroutine(RevertAnim("Idle"));
                yield return new WaitForSeconds(3f);

                patrolTarget = PickSpot();
                target = PoolBoss.SpawnInPool(targetObj, patrolTarget, Quaternion.identity);
                owner.targetMod.target = target;
                idling = false;
                aiPath.pathComplete = false;

                // True only when the knight is exactly at its entry position after an idle, in
                // which case it is moved to a fresh random spot.
                if (pos == transform.position)
                {
                    DLog.LogWarning("Moving because I haven't moved");
                    PoolBoss.SpawnInPool(owner.spawnFX, transform.position, Quaternion.identity);
                    transform.position = PickSpot();
                    PoolBoss.SpawnInPool(owner.spawnFX, transform.position, Quaternion.identity);
                }
            }
        }
        yield break;
	}

    private IEnumerator RevertAnim(string animName)
    {
        // Waits until base layer 0 is out of any transition and the frame has ended before
        // clearing the parameter, so the idle animation has started before the reset.
        while (anim.IsInTransition(0))
        {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
        anim.SetInteger(animName, -1);
    }

    private Vector2 PickSpot()
    {
        Vector2 retreatSpot = Vector2.zero;
        retreatSpot.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
        retreatSpot.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
        return retreatSpot;
    }
}
