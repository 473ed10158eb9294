/*
 * Runs the ranged knight's death once the state machine enters this state. Die halts pathing,
 * disables the collider, spawns a pooled death effect and starts PlayOnce. PlayOnce triggers the
 * death spawn unless the object is a menu monster, plays the sound, pops score, and fades and
 * shrinks the sprite and shadow. After a second it restores color, scale and health, reports the
 * kill, and despawns the object to the pool. Because the object is pooled, every reset runs before
 * Despawn so the next spawn starts from full health, scale and color.
 */
using DG.Tweening;
using UnityEngine;

public class KnightRangedDieState : MonoBehaviour, AIState
{
    public AIPathing aiPath;

    public PathFindMod pathFindMod;

    public Transform spritePivot;

    public Transform deathFX;

    public CircleCollider2D cir2d;

    public Animator anim;

    public SpriteRenderer sr;

    public HealthMod healthMod;

    public GameObject shadow;

    public KnightRangedAttackState attackstate;

    private GameEvents events;

    private HitByAbility hitAbility;

    public DeathSpawn ds;

    private bool stateActive;

    internal Transform transform;

    private EnemySounds sounds;

    /// <summary>
    /// Static, so all ranged knights share one value: each Enter sets it and each Awake or
    /// OnSpawned clears it, and the most recent call wins.
    /// </summary>
    public static bool dead;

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
        dead = false;
        hitAbility = GetComponent<HitByAbility>();
        events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();
    }

    private void OnSpawned()
    {
        dead = false;
        // Restores the shadow alpha that PlayOnce fades to zero before despawning, since the
        // pooled object comes back with that faded shadow.
        shadow.GetComponent<SpriteRenderer>().DOFade(1f, 0.1f);
    }

    public void Enter()
    {
        stateActive = true;
        dead = true;
        Die();
    }

    public void Execute()
    {
    }

    public void Exit()
    {
    }

    private void Die()
    {
        StopAllCoroutines();
        // Marking the path complete and stopping pathfinding before disabling the collider keeps
        // the knight from moving or taking hits while the death plays out.
        aiPath.pathComplete = true;
        pathFindMod.StopPathing();
        cir2d.enabled = false;
        PoolBoss.SpawnInPool(deathFX, spritePivot.position, Quaternion.identity);
        StartCoroutine(PlayOnce("Death"));
    }

    /// <summary>
    /// The parameter names the animator bool to pulse and hides the static field dead inside this
    /// method.
    /// </summary>
    private System.Collections.IEnumerator PlayOnce(string dead)
    {
        if (gameObject.GetComponent<IsMenuMonster>() == null)
        {
            ds.OnDeath();
        }
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.deathSound);
        events.MonsterScorePop(6, transform.position);
        // Set true here and false one frame later, so the animator sees a single-frame pulse
        // rather than a bool that stays on.
        anim.SetBool(dead, true);
        // The three tweens share the id "Death" so DOTween.Complete("Death") can snap any of them
        // still running to their end values before despawn.
        sr.DOFade(0f, 0.2f).SetId("Death");
        SpriteRenderer shadowSR = shadow.GetComponent<SpriteRenderer>();
        shadowSR.DOFade(0f, 0.2f).SetId("Death");
        transform.DOScale(0f, 0.2f).SetId("Death");
        yield return null;
        anim.SetBool(dead, false);
        yield return new WaitForSeconds(1f);
        sr.enabled = false;
        sr.color = Color.white;
        transform.localScale = Vector3.one;
        attackstate.dashFX.SetActive(false);
        healthMod.currentHealth = healthMod.maxHealth;
        events.MonsterKill(6);
        // An ability kill is counted if the knight was flagged as hit by an ability or the player
        // is dashing at this moment, one second after death began.
        if (hitAbility.hitByAbility || PlayerControl.isDashing)
        {
            events.AbilityKill();
        }
        DOTween.Complete("Death");
        PoolBoss.Despawn(transform);
    }
}
