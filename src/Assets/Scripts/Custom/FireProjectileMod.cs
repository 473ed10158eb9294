/*
 * Fires pooled projectiles at the target held by targetMod whenever Fire is called, through a
 * coroutine that first waits for the end of the frame. Once SetupTargets has run, shots alternate
 * between two points picked by direction and aim at a marker spawned a fixed offset away;
 * otherwise a single shot goes straight at the target, or an arc burst runs when arcFire is set.
 * AOE firing is checked separately, after an optional 1.5 second pause. The arc burst waits on the
 * shared fire flag, which ArcFire or a one-second SafetyFire fallback raises, and clears isFiring
 * when done. OnSpawned must run first, because every shot plays sounds from the cached
 * EnemySounds.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class FireProjectileMod : MonoBehaviour
{
    /// <summary>
    /// When true, FireShot pauses 1.5 seconds after the directional or direct shot and before the
    /// AOE check.
    /// </summary>
    public bool isStationary = true;
    public TargetMod targetMod;

    public Transform projectilePrefab;
    public Transform projectileFirePoint;
    
    /// <summary>
    /// Base delay between arc shots and after the exit animation, divided by a factor that grows
    /// with gotHitState.healthStage.
    /// </summary>
    public float arcFireWaitTime = 0.25f;

    public bool isAOE;
    public bool directionTargets;
    public bool isFiring;
    /// <summary>
    /// OnSpawned fetches gotHitState only when this is true, and ArcFiringRoutine reads that
    /// component for its delays, so arc firing depends on it.
    /// </summary>
    public bool respectHealthStage;
    public Animator anim;
    /// <summary>
    /// Offset from the chosen shot point to where the marker for a directional shot is spawned; set
    /// by SetupTargets.
    /// </summary>
    Vector2 target;
    public Transform shotTargetObject;

    public Transform pointUp1;
    public Transform pointUp2;
    public Transform pointUpRight1;
    public Transform pointUpRight2;
    public Transform pointRight1;
    public Transform pointRight2;
    public Transform pointDownRight1;
    public Transform pointDownRight2;
    public Transform pointDown1;
    public Transform pointDown2;
    public Transform pointDownLeft1;
    public Transform pointDownLeft2;
    public Transform pointLeft1;
    public Transform pointLeft2;
    public Transform pointUpLeft1;
    public Transform pointUpLeft2;

    Transform shotPoint1;
    Transform shotPoint2;
    /// <summary>
    /// Picks which of shotPoint1 and shotPoint2 the next directional shot uses; it flips after
    /// every such shot.
    /// </summary>
    bool switchPoint;
    /// <summary>
    /// Set by SetupTargets and not cleared anywhere in this class, so after the first call every
    /// shot takes the directional path.
    /// </summary>
    bool setupTargs;
    
    public bool arcFire;
    public Transform targetObj;
    /// <summary>
    /// Angles in degrees added to the aim angle, one projectile per entry; an entry of 0 aims
    /// straight at the target.
    /// </summary>
    public int[] arcOffsets;
    /// <summary>
    /// Raised by ArcFire or SafetyFire to release the waiting arc burst, and lowered again by the
    /// burst itself.
    /// </summary>
    bool fire;

    BossLichGotHitState gotHitState;

    EnemySounds sounds;
    public bool secondFireSound;

    public int nameKey;

    ProjectileAOE aoeProjectile;

    /// <summary>
    /// Runs on each pool spawn and resets the firing flags, so a reused object starts with no
    /// pending burst.
    /// </summary>
    void OnSpawned()
    {
        sounds = GetComponent<EnemySounds>();
        if (sounds == null)
        {
            DLog.LogWarning("Tried to get sounds but failed");
        }
        fire = false;
        isFiring = false;
        if (respectHealthStage)
        {
            gotHitState = GetComponent<BossLichGotHitState>();
        }
    }

    public void Fire()
    {
        StartCoroutine(FireShot());
    }

    /// <summary>
    /// Maps a direction code to a marker offset of 3 units per axis and a matching pair of spawn
    /// points; for example 5 gives (0, -3), so the marker lands 3 units below the shot point. Codes
    /// outside 1 to 9 leave the previous choice in place.
    /// </summary>
    public void SetupTargets(int dir)
    {
        setupTargs = true;
        switch (dir)
        {
            case 8:
                target = new Vector2(3, 3);
                shotPoint1 = pointUpRight1;
                shotPoint2 = pointUpRight2;
                break;
            case 2:
                target = new Vector2(-3, 0);
                shotPoint1 = pointLeft1;
                shotPoint2 = pointLeft2;
                break;
            case 3:
                target = new Vector2(-3, 0);
                shotPoint1 = pointLeft1;
                shotPoint2 = pointLeft2;
                break;
            case 4:
                target = new Vector2(-3, -3);
                shotPoint1 = pointDownLeft1;
                shotPoint2 = pointDownLeft2;
                break;
            case 5:
                target = new Vector2(0, -3);
                shotPoint1 = pointDown1;
                shotPoint2 = pointDown2;
                break;
            case 6:
                target = new Vector2(3, -3);
                shotPoint1 = pointDownRight1;
                shotPoint2 = pointDownRight2;
                break;
            case 7:
                target = new Vector2(3, 0);
                shotPoint1 = pointRight1;
                shotPoint2 = pointRight2;
                break;
            case 1:
                target = new Vector2(-3, 3);
                shotPoint1 = pointUpLeft1;
                shotPoint2 = pointUpLeft2;
                break;
            case 9:
                target = new Vector2(0, 3);
                shotPoint1 = pointUp1;
                shotPoint2 = pointUp2;
                break;
        }
    }

    IEnumerator FireShot()
    {
        yield return new WaitForEndOfFrame();

        if (targetMod.target != null)
        {
            if (setupTargs)
            {
                // With switchPoint false the first shot uses shotPoint2; each shot flips the flag,
                // so shots alternate between the two points.
                if (switchPoint)
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound, transform); 
                    if (secondFireSound)
                    {
                        MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound2, transform);            
                    }

                    switchPoint = !switchPoint;
                    Transform projSpawn;
                    projSpawn = PoolBoss.SpawnInPool(projectilePrefab, shotPoint1.position, Quaternion.identity);
                    Transform targObject;
                    // The marker sits at the shot point plus target, so the projectile flies in
                    // the fixed direction rather than at targetMod.target.
                    targObject = PoolBoss.SpawnInPool(shotTargetObject, (Vector2)shotPoint1.position + target, Quaternion.identity);
                    projSpawn.GetComponent<Projectile>().target = targObject;
                    projSpawn.GetComponent<Projectile>().ownerNameKey = nameKey;

                }
                else
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound, transform); 
                    if (secondFireSound)
                    {
                        MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound2, transform);            
                    }

                    switchPoint = !switchPoint;
                    Transform projSpawn;
                    projSpawn = PoolBoss.SpawnInPool(projectilePrefab, shotPoint2.position, Quaternion.identity);
                    Transform targObject;
                    targObject = PoolBoss.SpawnInPool(shotTargetObject, (Vector2)shotPoint2.position + target, Quaternion.identity);
                    projSpawn.GetComponent<Projectile>().target = targObject;
                    projSpawn.GetComponent<Projectile>().ownerNameKey = nameKey;
                }
            }
            else if (!isAOE)
            {
                if (!arcFire)
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound, transform); 
                    if (secondFireSound)
                    {
                        MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound2, transform);            
                    }

                    Transform projSpawn;
                    projSpawn = PoolBoss.SpawnInPool(projectilePrefab, projectileFirePoint.position, Quaternion.identity);
                    projSpawn.GetComponent<Projectile>().target = targetMod.target;
                    projSpawn.GetComponent<Projectile>().ownerNameKey = nameKey;
                }
                else
                {
                    DLog.Log("Arc firing");
                    StartCoroutine(ArcFiringRoutine());
                }
            }

            // This pause also delays the AOE spawn below, which sits outside the if-else chain
            // above, so an AOE shot also fires when a direction is set up.
            if (isStationary)
            {
                yield return new WaitForSeconds(1.5f);
            }


            if (isAOE)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound, transform); 
                if (secondFireSound)
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound2, transform);            
                }

                Transform projSpawn;
                projSpawn = PoolBoss.SpawnInPool(projectilePrefab, projectileFirePoint.position, Quaternion.identity);
                // The AOE projectile is kept in a field and launched with FireSelf instead of
                // being given an owner key.
                aoeProjectile = projSpawn.GetComponent<ProjectileAOE>();
                aoeProjectile.target = targetMod.target;
                aoeProjectile.FireSelf();
            }
        }
        else
        {
            DLog.Log(gameObject.name + "--- FireProjectileMod: No target available");
        }
    }

    /// <summary>
    /// Returns the unnormalized vector from this object to targ.
    /// </summary>
    private Vector2 GetDirection(Transform targ)
    {
        Vector2 dir = targ.position - transform.position;

        return dir;
    }

    /// <summary>
    /// Plays the windup, waits for fire, spawns one projectile per arcOffsets entry, then plays the
    /// exit animation and clears isFiring.
    /// </summary>
    IEnumerator ArcFiringRoutine()
    {
        DLog.Log("Arc firing routine");
        //First, animate preburst
        anim.SetBool("ProjAttack", true);
        yield return new WaitForSeconds(0.1f);
        anim.SetBool("ProjAttack", false);
        DLog.Log("Proj attack starting");

        // Started by name so the StopCoroutine call below can cancel it once fire is raised
        // another way.
        StartCoroutine("SafetyFire");

        while (!fire)
        {
            yield return null;
        }
        StopCoroutine("SafetyFire");

        //Then burst attack, set fire to true through other method
        DLog.Log("Firing true?");

        // Cleared right away so the next burst waits for a new signal.
        fire = false;

        // dir points from the target back to this object; the negative radius below flips it, so
        // with an offset of 0 the marker lands on the target's x and y.
        Vector3 dir = (this.transform.position - targetMod.target.position).normalized;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        DLog.Log("Angle: " + angle);
        float radius = -1 * Vector3.Distance(targetMod.target.position, this.transform.position);


        // In half of the bursts the array is reversed in place, and because it is a field the new
        // order carries into later bursts, so sweeps run in either direction.
        if(Random.Range(0,2) == 1)
        {
            System.Array.Reverse(arcOffsets);
        }

        foreach (int offset in arcOffsets)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound, transform); 
            if (secondFireSound)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(sounds.fireProjSound2, transform);            
            }

            // Marker on a circle around this object whose radius is the target distance: x is
            // position.x plus radius times cos(angle + offset), y likewise with sin, and z is 0;
            // an offset of 90 turns the aim point a quarter turn about this object.
            Transform targObj = PoolBoss.SpawnInPool(targetObj, new Vector3(radius * Mathf.Cos((angle + offset) * Mathf.PI / 180.0f) + this.transform.position.x, radius * Mathf.Sin((angle + offset) * Mathf.PI / 180.0f) + this.transform.position.y, 0.0f), Quaternion.identity);
            Transform projectilePrefabSpawn = PoolBoss.SpawnInPool(projectilePrefab, projectileFirePoint.position, Quaternion.identity);

            projectilePrefabSpawn.GetComponent<Projectile>().target = targObj;
            projectilePrefabSpawn.GetComponent<Projectile>().ownerNameKey = nameKey;

            // With arcFireWaitTime 0.25 and a healthStage / 2 term of 0 the gap is 0.25 / 0.9 ≈
            // 0.28 s; a term of 1 cuts it to 0.25 / 1.9 ≈ 0.13 s.
            yield return new WaitForSeconds(arcFireWaitTime / (0.9f + (gotHitState.healthStage / 2)));
        }

        //Then, exit animation
        anim.SetBool("EndProj", true);
        yield return new WaitForSeconds(0.1f);
        anim.SetBool("EndProj", false);

        yield return new WaitForSeconds(arcFireWaitTime / (0.9f + (gotHitState.healthStage / 2)));

        //comlete the attack
        isFiring = false;
    }

    /// <summary>
    /// Fallback that raises fire after one second, so the burst still happens if ArcFire is never
    /// called.
    /// </summary>
    IEnumerator SafetyFire()
    {
        yield return new WaitForSeconds(1);
        if(!fire)
        {
            fire = true;
        }
    }

    /// <summary>
    /// Called from outside this class to release the waiting burst; it also triggers BurstParticles
    /// on BossLichAttackState, so that component must be on this object.
    /// </summary>
    public void ArcFire()
    {
        fire = true;

        GetComponent<BossLichAttackState>().BurstParticles();
    }
}
