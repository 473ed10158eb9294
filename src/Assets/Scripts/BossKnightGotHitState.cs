/*
 * Handles the boss being hit: it plays a voice line, stops pathfinding and turns on
 * invulnerability. It also tracks healthStage, a counter that goes up as health falls and that the
 * attack state uses to speed up its timings.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BossKnightGotHitState : MonoBehaviour, AIState {
	public BossKnight owner;
	public float invulnTime = 1f;

	public int healthStage;
	public int hpInterval;

	private BossKnightGotHitTransitionCriteria stateTransition;
	public AttackableMod attackable;
	private bool stateActive;

	public int stateID {
		get { return 6; }
	}

	// Use this for initialization
	void Awake() {
		stateTransition = new BossKnightGotHitTransitionCriteria(owner);
		// This is one third of max health, rounded. For example, 100 gives 33.
		hpInterval = Mathf.RoundToInt((owner.healthMod.maxHealth / 3f));
		healthStage = 1;
	}

	void Update() {
		if(stateActive) {
			stateTransition.CheckTransitions();
		}
	}

	public void Enter() {
		MasterAudio.PlaySoundAndForget(owner.sounds.bossKnightVoice);

		stateActive = true;
		owner.pathFindMod.StopPathing();
		attackable.GoInvulnerable();
	}

	public void Execute() {
		// The stage goes up at most once per call. With max 100 at stage 1 the threshold is 67;
		// health at 60 raises the stage to 2, and the next threshold is 34.
		if(owner.healthMod.currentHealth <= (owner.healthMod.maxHealth - (hpInterval * healthStage))) {
			healthStage++;
		}
	}

	public void Exit() {
		stateActive = false;
	}
}
