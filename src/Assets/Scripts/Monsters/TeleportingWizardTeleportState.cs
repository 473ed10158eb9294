/*
 * Teleports the wizard to random points in the game field's teleport area and decides after each
 * jump whether to attack. Each Execute call starts DoTeleportSequence unless engaging shows that
 * one is already running. The sequence picks a point and tests it for overlapping colliders on
 * collisionCheckLayerMask. If the point is clear, it hides the wizard, moves it, shows it again
 * and runs ConsiderAttack. Jumps alternate between near the player and anywhere, because
 * closeTeleport flips on every pick. ConsiderAttack switches to state 2 when the player is in
 * range, and seen if required; otherwise it waits teleportCooldown before another jump can begin.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;

public class TeleportingWizardTeleportState : MonoBehaviour, AIState
{
    public TeleportingWizard owner;

    public WizardTeleportArea wizardTeleportArea;

    public bool requireLineOfSight;

    public float teleportCooldown = 2f;

    public float collisionCheckRadius = 0.4f;

    public LayerMask collisionCheckLayerMask = 256;

    public Transform appearEffect;

    public Transform disappearEffect;

    public float disappearDelay = 1f;

    public SpriteRenderer sprite;

    private bool stateActive;

    private bool engaging;

    private Vector3 teleportPosition = Vector3.zero;

    private Collider2D unwalkablePart;

    private TeleportingWizardTeleportTransitionCriteria stateTransition;

    public GameObject shadow;

    private GameObject spriteObj;

    public Transform teleFX;

    public Animator anim;

    public TeleportingWizardAttackState attackState;

    public bool closeTeleport;

    public Transform player;

    internal Transform transform;

    internal Collider2D collider2D;

    internal Rigidbody2D rigidbody2D;

    public int stateID
    {
        get
        {
            return 7;
        }
    }

    private void Awake()
    {
        transform = GetComponent<Transform>();
        collider2D = GetComponent<Collider2D>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        // Overwrites any inspector value with the GameField object's area, looked up once per
        // instance.
        wizardTeleportArea = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
        stateTransition = new TeleportingWizardTeleportTransitionCriteria(owner);
        player = GameObject.FindGameObjectWithTag("Player").transform;
        spriteObj = sprite.gameObject;
    }

    private void Update()
    {
        if (stateActive)
        {
            stateTransition.CheckTransitions();
        }
    }

    public void Enter()
    {
        stateActive = true;
        // The idle trigger is skipped while the attack state's attacking flag is still set.
        if (!attackState.attacking)
        {
            anim.SetTrigger("Idle");
        }
    }

    public void Execute()
    {
        // Each call does nothing while engaging is set, so repeated Execute calls never stack
        // sequences.
        TryTeleportSequence();
    }

    public void Exit()
    {
        stateActive = false;
        engaging = false;
        StopAllCoroutines();
    }

    private void TryTeleportSequence()
    {
        if (!engaging)
        {
            engaging = true;
            StartCoroutine("DoTeleportSequence");
        }
    }

    private IEnumerator DoTeleportSequence()
    {
        yield return StartCoroutine("FindTeleportPoint");
        yield return StartCoroutine("CheckTeleportPoint");
        yield return StartCoroutine("TryTeleport");
        engaging = false;
        // Runs after engaging resets and stops any coroutines on this component that are still
        // running.
        StopAllCoroutines();
    }

    private IEnumerator FindTeleportPoint()
    {
        teleportPosition.x = Random.Range(wizardTeleportArea.teleportArea.xMin, wizardTeleportArea.teleportArea.xMax);
        teleportPosition.y = Random.Range(wizardTeleportArea.teleportArea.yMin, wizardTeleportArea.teleportArea.yMax);
        // The z value is fixed at -1 for every picked point.
        teleportPosition.z = -1f;

        if (closeTeleport)
        {
            // In close mode, the point is redrawn until it lies within 3 units of the player, for
            // up to 30 redraws; after the 30th, the last sample is used even if it is farther
            // away.
            int i = 0;
            while (Vector3.Distance(teleportPosition, player.position) > 3f)
            {
                teleportPosition.x = Random.Range(wizardTeleportArea.teleportArea.xMin, wizardTeleportArea.teleportArea.xMax);
                teleportPosition.y = Random.Range(wizardTeleportArea.teleportArea.yMin, wizardTeleportArea.teleportArea.yMax);
                teleportPosition.z = -1f;
                i++;
                if (i >= 30)
                {
                    break;
                }
            }
        }

        // Flipping after each pick alternates close and unrestricted jumps on successive
        // sequences.
        closeTeleport = !closeTeleport;
        yield return null;
    }

    private IEnumerator CheckTeleportPoint()
    {
        // OverlapCircle returns null when no collider on the mask lies within collisionCheckRadius
        // of the point; any hit marks the point as blocked.
        unwalkablePart = Physics2D.OverlapCircle(teleportPosition, collisionCheckRadius, collisionCheckLayerMask);
        yield return null;
    }

    private IEnumerator TryTeleport()
    {
        if (unwalkablePart == null)
        {
            yield return StartCoroutine("DoDisappearEffect");
            transform.position = teleportPosition;
            yield return StartCoroutine("DoAppearEffect");
            yield return StartCoroutine("ConsiderAttack");
        }
        else
        {
            // A blocked point costs only one frame with no cooldown, so the next Execute starts a
            // new attempt right away.
            yield return null;
        }
    }

    private IEnumerator ConsiderAttack()
    {
        if (!owner.menuMonster)
        {
            // Distance is refreshed immediately because the wizard has just moved.
            owner.targetMod.UpdateDistanceImmediate();
            if (owner.targetMod.Distance < owner.attackMod.attackModeDistance)
            {
                if (requireLineOfSight)
                {
                    owner.losMod.StartTrackLOS();
                }
                // When sight is required, HaveSight is read on the same frame that tracking
                // starts.
                if ((requireLineOfSight && owner.losMod.HaveSight) || !requireLineOfSight)
                {
                    // Switches to state 2, the attack state's id, without waiting for the
                    // cooldown.
                    owner.logic.SwitchToState(2);
                }
                else
                {
                    yield return new WaitForSeconds(teleportCooldown);
                }
            }
            else
            {
                yield return new WaitForSeconds(teleportCooldown);
            }
        }
        else
        {
            // Menu monsters never attack; they only wait out the cooldown between jumps.
            yield return new WaitForSeconds(teleportCooldown);
        }
    }

    private IEnumerator DoDisappearEffect()
    {
        // The collider stays off for the whole hidden phase and comes back 0.3 seconds after
        // reappearing.
        collider2D.enabled = false;
        MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.teleportOutSound, transform);
        PoolBoss.SpawnInPool(teleFX, transform.position, Quaternion.identity);
        spriteObj.gameObject.SetActive(false);
        shadow.SetActive(false);
        // The wizard stays hidden for 0.3 seconds plus disappearDelay, for example 1.3 seconds
        // with the default of 1.
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForSeconds(disappearDelay);
    }

    private IEnumerator DoAppearEffect()
    {
        MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.teleportInSound, transform);
        spriteObj.gameObject.SetActive(true);
        shadow.SetActive(true);
        PoolBoss.SpawnInPool(teleFX, transform.position, Quaternion.identity);
        yield return new WaitForSeconds(0.3f);
        collider2D.enabled = true;
    }
}
