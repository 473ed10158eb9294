/*
 * Kills the wizard: it disables the collider, spawns a death effect and starts PlayOnce. PlayOnce
 * plays the sound, pops score, pulses the death bool for one frame, and tweens scale and both
 * sprites' alpha to zero over 0.3 seconds. After a second it resets color and scale for pooling,
 * reports the kill and any ability kill, and triggers the death spawn unless the object is a menu
 * monster. Finally it despawns the object to the pool.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class TeleportingWizardDieState : MonoBehaviour, AIState
{
    public Transform spritePivot;

    private bool stateActive;

    public Animator anim;

    public CircleCollider2D cir2d;

    public Transform deathFX;

    public SpriteRenderer sr;

    public SpriteRenderer shadowSR;

    private HitByAbility hitAbility;

    private GameEvents events;

    private EnemySounds sounds;

    public DeathSpawn ds;

    internal Transform transform;

    public int stateID
    {
        get
        {
            return 5;
        }
    }

    private void Awake()
    {
        sounds = GetComponent<EnemySounds>();
        transform = GetComponent<Transform>();
        hitAbility = GetComponent<HitByAbility>();
        events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
    }

    public void Enter()
    {
        stateActive = true;
        Die();
    }

    public void Execute()
    {
    }

    public void Exit()
    {
        stateActive = false;
    }

    public void Die()
    {
        StopAllCoroutines();
        cir2d.enabled = false;
        PoolBoss.SpawnInPool(deathFX, spritePivot.position, Quaternion.identity);
        StartCoroutine(PlayOnce("Death"));
    }

    private IEnumerator PlayOnce(string dead)
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.deathSound);
        events.MonsterScorePop(7, transform.position);
        anim.SetBool(dead, true);
        transform.DOScale(Vector3.zero, 0.3f);
        sr.DOFade(0f, 0.3f);
        shadowSR.DOFade(0f, 0.3f);
        yield return null;
        anim.SetBool(dead, false);
        yield return new WaitForSeconds(1f);
        // The renderer stays disabled, but color and scale are restored so the next pooled spawn
        // starts visible at full size.
        sr.enabled = false;
        sr.color = Color.white;
        shadowSR.color = Color.white;
        transform.localScale = Vector3.one;
        DLog.LogWarning("Teleporting wiz die state");
        events.MonsterKill(7);
        // Counted as an ability kill if the wizard was hit by an ability or the player is dashing
        // at this moment.
        if (hitAbility.hitByAbility || PlayerControl.isDashing)
        {
            events.AbilityKill();
        }
        if (gameObject.GetComponent<IsMenuMonster>() == null)
        {
            ds.OnDeath();
        }
        PoolBoss.Despawn(transform);
    }
}
