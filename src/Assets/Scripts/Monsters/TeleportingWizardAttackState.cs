/*
 * Plays the wizard's attack. Attack triggers the attack animation, waits PauseDuration, stops the
 * alert sound, and fires only if the shared ProjBoss is below maxProjectiles. It then waits again,
 * triggers AttackDone, and a second later switches the owner to state 7. With PauseDuration 1.5,
 * it fires at 1.5 s, finishes at 3 s and switches at 4 s. The teleport state reads attacking to
 * decide whether to trigger its idle animation.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;

public class TeleportingWizardAttackState : MonoBehaviour, AIState
{
    public TeleportingWizard owner;

    public FireProjectileMod fireProjectileMod;

    public float PauseDuration = 1.5f;

    private TeleportingWizardAttackTransitionCriteria stateTransition;

    private bool stateActive;

    public Animator anim;

    public bool attacking;

    private ProjBoss projBoss;

    internal Transform transform;

    internal Rigidbody2D rigidbody2D;

    public int stateID
    {
        get
        {
            return 2;
        }
    }

    private void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        stateTransition = new TeleportingWizardAttackTransitionCriteria(owner);
    }

    private void OnSpawned()
    {
        // Looked up on each spawn; Attack reads projectile counts from it.
        projBoss = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<ProjBoss>();

        DLog.Log("Projboss: " + projBoss.name);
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
        StartCoroutine("Attack");
    }

    public void Execute()
    {
    }

    public void Exit()
    {
        stateActive = false;
        // Stops the line-of-sight tracking that the teleport state's ConsiderAttack may have
        // started.
        owner.losMod.StopTrackLOS();
        StopAllCoroutines();
    }

    private IEnumerator Attack()
    {
        attacking = true;
        anim.SetTrigger("Attack");
        yield return new WaitForSeconds(PauseDuration);
        MasterAudio.StopSoundGroupOfTransform(transform, owner.sounds.alertSound);

        if (projBoss.activeProjectiles < projBoss.maxProjectiles)
        {
            fireProjectileMod.Fire();
        }

        yield return new WaitForSeconds(PauseDuration);
        DLog.Log("Attack done");
        anim.SetTrigger("AttackDone");
        attacking = false;
        yield return new WaitForSeconds(1f);
        owner.logic.SwitchToState(7);
    }

    /// <summary>
    /// Starts the alert sound on this transform, which Attack stops after the first pause.
    /// </summary>
    public void PlayAttackSound()
    {
        MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.alertSound, transform);
    }
}
