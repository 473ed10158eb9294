/*
 * Drives a ranged ghost that sweeps back and forth between its spawn point and a point a set
 * distance away, weaving sideways on a sine wave. While the state is active, a coroutine fires a
 * projectile whenever the target is farther than fireDistance and freezes the sweep for the second
 * around each shot. Touching the player deals damage. Weapon hits, limited by hitDelay, knock the
 * ghost away and fade it out for the weapon's stun duration, and its collider stays off until it
 * has faded back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Monster stays at range and fires at player
 */

public class GhostRangedAttackState : MonoBehaviour, AIState 
{   
    public GhostRanged owner;
    public SpawnSide spawnSide;
    /// <summary>
    /// The sideways sweep is in world units; speed is the fraction of a leg covered per second, so
    /// 0.25 gives a 4-second leg.
    /// </summary>
    public float waveAmplitude = 1f;
    public float speed = 0.25f;
    public float frequency = 5f;

    public float horizontalDistance = 16f;
    public float verticalDistance = 8f;

    public float fireDistance = 5f;
    public float fireCooldown = 1f;

    public FlipArt flipArt;
    public FireProjectileMod fireProjectileMod;

    /// <summary>
    /// The minimum number of seconds between accepted weapon hits; basetime counts down from this
    /// value.
    /// </summary>
    public float hitDelay = 0.1f;

    private bool stateActive;
    private float waveTime;
    private float rate;
    private float basetime;

    public GameObject hitFX;

    public AttackableMod attackable;

    public SpriteRenderer sr;

    private bool firing;
    private Vector3 startPos, endPos, currentPos;

    private GhostRangedAttackTransitionCriteria stateTransition;

    internal Transform transform;
    internal CircleCollider2D collider;

    public enum SpawnSide
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public int stateID { get { return (int)StateType.Attack; } }

    /*
     * Monobehaviour methods
     */

    private void Awake()
    {
        collider = GetComponent<CircleCollider2D>();
        transform = GetComponent<Transform>();

        stateTransition = new GhostRangedAttackTransitionCriteria(owner);

        // Roughly doubling to account for 2pi formula
        frequency *= 2f;
    }

    private void OnEnable()
    {
        // Each leg starts wherever the ghost is when it is enabled.
        startPos = transform.position;

        DetermineEndPos();

        flipArt.staticPosition = endPos;

        // A fresh enable ignores weapon hits for the first hitDelay seconds.
        basetime = hitDelay;
    }

    private void Update()
    {
        basetime -= Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D hitCollider)
    {
        if (hitCollider.tag == "Player")
        {
            DealDamage(hitCollider);
        }
        else if (hitCollider.tag == "Weapon")
        {
            // Hits that arrive while basetime is still positive are dropped, so with hitDelay 0.1
            // at most one weapon hit counts per 0.1 s.
            if (basetime > 0f) { return; }

            DLog.Log("Hit with weapon");

            basetime = hitDelay;

            var stats = hitCollider.gameObject.GetComponent<WeaponStats>();

            var stunDuration = stats.stunDuration;

            StartCoroutine(DoKnockback(hitCollider.transform, stunDuration));
        }
    }

    private IEnumerator DoKnockback(Transform coll, float stunDuration)
    {
        // The knockback offset equals the vector from the weapon to the ghost, so over one second
        // the ghost moves its own distance from the weapon further away.
        var dir = transform.position - coll.transform.position;

        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + dir, "time", 1f));

        // With the collider off, Enter and Execute skip firing, and no further hits register until
        // the fade-in finishes.
        collider.enabled = false;


        StartCoroutine(FadeOut(0.75f));

        yield return new WaitForSeconds(stunDuration);

        StartCoroutine(FadeIn(1f));

        yield return new WaitForSeconds(1f);

        collider.enabled = true;
    }

    private IEnumerator FadeOut(float timer)
    {
        float alpha = sr.material.color.a;
        // t advances by deltaTime/timer, so the loop lasts about timer seconds; the RGB is reset
        // to white on each step.
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / (timer))
        {
            Color newColor = new Color(1f, 1f, 1f, Mathf.Lerp(alpha, 0f, t));
            sr.material.color = newColor;
            yield return null;
        }
    }

    private IEnumerator FadeIn(float timer)
    {
        float alpha = sr.material.color.a;
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / (timer))
        {
            Color newColor = new Color(1f, 1f, 1f, Mathf.Lerp(alpha, 1f, t));
            sr.material.color = newColor;
            yield return null;
        }
    }

    /*
     * AIState methods
     */

    public void Enter()
    {
        stateActive = true;

        if (collider.enabled)
        {
            // Started by name; Exit's StopAllCoroutines ends it along with any knockback or fade
            // still running.
            StartCoroutine("TryFireProjectile");
        }
    }

    public void Execute()
    {
        MoveSineWave();

        if (collider.enabled)
        {
            TryFireProjectile();
        }
    }

    public void Exit()
    {
        stateActive = false;
        StopAllCoroutines();
    }
    /*
     * Class methods
     */

    private IEnumerator TryFireProjectile()
    {
        // On each pass with the target beyond fireDistance, it sets firing (which freezes
        // MoveSineWave), fires halfway through a one-second hold, then waits fireCooldown. A
        // closer target is rechecked on the next frame.
        while (stateActive)
        {
            if (owner.targetMod.Distance > fireDistance)
            {
                firing = true;

                yield return new WaitForSeconds(0.5f);

                fireProjectileMod.Fire();

                yield return new WaitForSeconds(0.5f);

                firing = false;

                yield return new WaitForSeconds(fireCooldown);
            }

            yield return null;
        }
    }

    private void DealDamage(Collider2D targetToDamage)
    {
        targetToDamage.GetComponent<HealthMod>().RegisterDamage((float)owner.damageMod.damage);
    }

    private void DetermineEndPos()
    {
        // Moves the endpoint away from the spawn side; a Top spawn at (0, 10) with
        // verticalDistance 8 heads to (0, 2).
        endPos = startPos;

        switch (spawnSide)
        {
            case SpawnSide.Top :
                endPos.y -= verticalDistance;
                break;
            case SpawnSide.Bottom:
                endPos.y += verticalDistance;
                break;
            case SpawnSide.Right:
                endPos.x -= horizontalDistance;
                break;
            case SpawnSide.Left:
                endPos.x += horizontalDistance;
                break;
        }
    }

    private void MoveSineWave()
    {
        if (firing)
        {
            return;
        }

        waveTime += Time.deltaTime * speed;
        
        // waveTime is also the Lerp factor, and Lerp clamps it at 1, so the ghost never passes
        // endPos.
        currentPos = Vector3.Lerp(startPos, endPos, waveTime);

        if (spawnSide == SpawnSide.Top || spawnSide == SpawnSide.Bottom)
        {
            // Awake doubled frequency to 10, so sin(waveTime·10π) gives 5 full sideways cycles per
            // leg and is back at zero at each end.
            currentPos.x += waveAmplitude * Mathf.Sin(waveTime * frequency * Mathf.PI);
        }
        if (spawnSide == SpawnSide.Left || spawnSide == SpawnSide.Right)
        {
            currentPos.y += waveAmplitude * Mathf.Sin(waveTime * frequency * Mathf.PI);
        }

        transform.localPosition = currentPos;

        // Reverses once the ghost is within about 0.71 units of endPos (squared distance 0.5).
        if ((currentPos - endPos).sqrMagnitude < 0.5f)
        {
            Reverse();
        }
    }

    private void Reverse()
    {
        // Swaps startPos and endPos without a temporary: start (2, 1) and end (2, -7) give end (4,
        // -6), then start (2, -7), then end (2, 1).
        endPos += startPos;

        startPos = endPos - startPos;

        endPos -= startPos;

        waveTime = 0f;

        flipArt.staticPosition = endPos;
    }

}
