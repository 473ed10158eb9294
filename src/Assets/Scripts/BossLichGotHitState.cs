/*
 * Tracks the lich's health stage while it reacts to a hit: Enter makes it invulnerable, Update
 * polls the death check each frame while active, and Execute raises healthStage, which the attack
 * state reads.
 */
using UnityEngine;

public class BossLichGotHitState : MonoBehaviour, AIState 
{	
	public	BossLich										owner;
	public	AttackableMod									attackable;
	public	GameObject										stunnedLandingEffect;
	private BossLichGotHitTransitionCriteria 				stateTransition;
	private bool 											stateActive;
	public Animator											anim;
	public int 												healthStage;
	public int 												hpInterval;


	#region AIState interface
    public int stateID {
        get  { return EnemyState.Stunned; }
    }
	#endregion

	//state interfaces
	
	void Awake()
	{
		stateTransition = new BossLichGotHitTransitionCriteria(owner);
		hpInterval = Mathf.RoundToInt(owner.healthMod.maxHealth / 3f);
		healthStage = 1;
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
		//show stunned landing effect
		ShowStunnedLandingEffect();
		owner.attackable.GoInvulnerable();
	}
	
	public void Execute()
	{
		// With maxHealth 300, hpInterval is 100: stage 1 becomes 2 at 200 health or less, and 2
		// becomes 3 at 100 or less; each call raises at most one stage.
		if (owner.healthMod.currentHealth <= owner.healthMod.maxHealth - (hpInterval * healthStage))
		{
			healthStage++;
		}
	}
	
	public void Exit()
	{
		//anim to idlestief
		anim.SetTrigger("Idle");

		stateActive = false;
	}

	void ShowStunnedLandingEffect()
	{
	}
}
