/*
 * Sends the ranged knight to a random point in the game field's teleport area that lies inside a
 * distance band from the player, at boosted speed. Escape picks the point, spawns a pooled marker
 * there and makes it the target module's target. Path keeps pathfinding running until the path
 * completes or retreatTime runs out, then targets the player again. While escaping is true, Update
 * skips the transition checks, so the state cannot leave on its own until Escape finishes. Exit
 * undoes the speed, flip and breaker changes if it interrupts an escape.
 */
using System.Collections;
using UnityEngine;

public class KnightRangedEscapeState : MonoBehaviour, AIState
{
    public KnightRanged owner;

    public KnightRangedAttackState attackState;

    public AIPathing aiPath;

    public FlipArt flip;

    private Transform player;

    private WizardTeleportArea gameField;

    private bool stateActive;

    private KnightRangedEscapeTransitionCriteria stateTransition;

    private float originalSpeed;

    private bool escaping;

    private Transform target;

    public Transform targetObj;

    private CircleCollider2D spawnBreaker;

    public float retreatTime = 2f;

    public int stateID
    {
        get
        {
            return 8;
        }
    }

    private void Awake()
    {
        stateTransition = new KnightRangedEscapeTransitionCriteria(owner);
        player = GameObject.FindGameObjectWithTag("Player").transform;
        spawnBreaker = attackState.spawnBreaker;
    }

    private void OnSpawned()
    {
        // Captured on each spawn so that Escape and Exit can undo the retreat multiplier applied
        // in Escape.
        originalSpeed = aiPath.speed;
        gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
    }

    private void Update()
    {
        if (stateActive && !escaping)
        {
            stateTransition.CheckTransitions();
        }
    }

    public void Enter()
    {
        aiPath.pathComplete = true;
        StopAllCoroutines();
        stateActive = true;
        StopAllCoroutines();
        StartCoroutine(Escape());
    }

    public void Execute()
    {
    }

    public void Exit()
    {
        flip.enabled = true;
        stateActive = false;
        StopAllCoroutines();
        if (escaping)
        {
            escaping = false;
            aiPath.speed = originalSpeed;
            flip.directionFlip = false;
            spawnBreaker.enabled = false;
        }
    }

    private IEnumerator Escape()
    {
        flip.directionFlip = true;
        escaping = true;
        Vector2 targetPoint = PickSpot();
        // Rejection sampling: points are redrawn until the distance to the player lies between
        // minRetreatDistance and maxRetreatDistance, with no attempt limit, so the teleport area
        // must contain points inside that band.
        while (Vector3.Distance(player.position, targetPoint) > attackState.maxRetreatDistance || Vector3.Distance(player.position, targetPoint) < attackState.minRetreatDistance)
        {
            targetPoint = PickSpot();
        }
        // The boosted speed lasts until the end of Escape or until Exit, both of which restore
        // originalSpeed.
        aiPath.speed *= attackState.retreatMultiplier;
        target = PoolBoss.SpawnInPool(targetObj, targetPoint, Quaternion.identity);
        owner.targetMod.target = target;
        aiPath.CallRotate(target.position);
        aiPath.pathComplete = false;
        yield return StartCoroutine(Path());
        // After arriving or timing out, the knight waits RetreatSpeed seconds before escaping
        // clears and transitions can run again.
        yield return new WaitForSeconds(attackState.RetreatSpeed);
        escaping = false;
        aiPath.speed = originalSpeed;
        flip.directionFlip = false;
    }

    private Vector2 PickSpot()
    {
        Vector2 retreatSpot = Vector2.zero;
        retreatSpot.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
        retreatSpot.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
        return retreatSpot;
    }

    private IEnumerator Path()
    {
        // Path gives up after about retreatTime seconds even if the path is unfinished; with the
        // default of 2, Path ends after roughly two seconds of frames.
        float timer = retreatTime;
        float checkPosTimer = 0f;
        Vector3 pos = transform.position;
        while (!aiPath.pathComplete && timer >= 0f)
        {
            timer -= Time.deltaTime;
            // Exact equality, so only frames with no movement at all count toward the one-second
            // stuck timer.
            if (transform.position == pos)
            {
                checkPosTimer += Time.deltaTime;
                // checkPosTimer is not reset in this branch, so while the knight stays still past
                // one second, BreakerEnable starts again on each frame.
                if (checkPosTimer >= 1f)
                {
                    StartCoroutine(BreakerEnable());
                }
            }
            else
            {
                pos = transform.position;
                checkPosTimer = 0f;
            }
            if (!owner.pathFindMod.IsPathfinding)
            {
                owner.pathFindMod.StartPathing();
            }
            yield return null;
        }
        owner.targetMod.target = player;
        owner.pathFindMod.StopPathing();
    }

    /// <summary>
    /// Pulses the attack state's spawnBreaker collider on for 0.1 seconds.
    /// </summary>
    private IEnumerator BreakerEnable()
    {
        DLog.LogWarning("Enabled breaker: " + transform.name);
        spawnBreaker.enabled = true;
        yield return new WaitForSeconds(0.1f);
        spawnBreaker.enabled = false;
    }
}
