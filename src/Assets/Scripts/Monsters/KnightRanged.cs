/*
 * Ranged knight enemy that wires its AI. Awake builds two transition tables, one mapping state IDs
 * to the state components and one for event-driven states, hands both to the AILogic, and starts
 * in PURSUE. OnSpawned prepares the object for each use from the pool, and the monstersEnabled
 * event re-runs it. It picks a palette from max health, restores visuals, the collider and the
 * shadow, and then switches to PURSUE, or to PATROL for menu monsters. A player death event
 * latches playerDead, which the patrol criteria read.
 */
using UnityEngine;

public class KnightRanged : Enemy 
{
	internal EnemySounds sounds;

	//actuators
	public HealthMod healthMod;
	public AttackMod attackMod;
	public TargetMod targetMod;
	public LineOfSightMod losMod;
	public PathFindMod pathFindMod;

	//logic components
	public AILogic logic;	

	//define states
	public KnightRangedAttackState attackState;
	public KnightRangedSearchState searchState;	
	public KnightRangedPatrolState patrolState;
	public KnightRangedPursueState pursueState;
	public KnightRangedDieState dieState;
	public KnightRangedGotHitState gotHitState;	
	public KnightRangedEscapeState escapeState;

	//standard AI
	
	[HideInInspector]	
	public AITransitionTable stateTransitionTable;
	//special AI
	public AITransitionTable aiEventTransitionTable;
	
	//visualActuators
	public SpriteRenderer sr;
	public Animator anim;
	public CircleCollider2D cir2d;	
	private GameplayManager gm;
	//scriptCache
	public HealthMod healthscript;
	public GameObject shadow;

	public AIPathing aiPath;
	
	public Transform spawnFX;
	public bool menuMonster = false;
	/// <summary>
	/// Set by the player-death event or copied from the gameplay manager at spawn; nothing in this
	/// class clears it.
	/// </summary>
	internal bool playerDead;
	public Texture2D[] paletteTexs;
	
	void Awake(){
		
		sounds = GetComponent<EnemySounds>();
		SetupNormalStates();
		SetupEventStates();
		
		logic.SwitchToState((int)STATE.PURSUE);
	}
	
	void OnEnable () {
		GameEvents.playerDead += HandlePlayerDeath;
		GameEvents.monstersEnabled += HandleEnable;
	}
	
	void OnDisable() {
		GameEvents.playerDead -= HandlePlayerDeath;
		GameEvents.monstersEnabled -= HandleEnable;
	}
	
	/// <summary>
	/// Enabling monsters runs the same reset as a pool spawn.
	/// </summary>
	void HandleEnable(){
		OnSpawned();
	}
	
	public void HandlePlayerDeath(){
		Debug.Log("Dead player");

		playerDead = true;
	}
	
	void OnSpawned(){
		if (!menuMonster){
			// Menu monsters spawn silently.
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(sounds.spawnSound, this.transform);
		}
			
		gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
		if(gm.playerDead)
			playerDead = true;
		
		// Max health is truncated to an int and mapped to a palette: 2 gives index 0, 3 gives
		// index 1, 1 gives index 2. Any other value leaves the material's palette as it was.
		switch((int)healthscript.maxHealth){
		case 2:
			sr.material.SetTexture("_PaletteTex", paletteTexs[0]);
			break;
		case 3:
			sr.material.SetTexture("_PaletteTex", paletteTexs[1]);
			break;
		case 1:
			sr.material.SetTexture("_PaletteTex", paletteTexs[2]);
			break;
			
		}
		
		// Clearing Hit and resetting scale, color, renderer, shadow and collider undo what death
		// and hits left on this pooled object.
		anim.ResetTrigger("Hit");
		transform.localScale = Vector3.one;
		sr.enabled = true;
		sr.color = Color.white;
		shadow.SetActive(true);
		shadow.GetComponent<SpriteRenderer>().color = Color.white;
		cir2d.enabled = true;

		aiPath.CallRotate(Vector3.zero);
		PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);
		// Menu monsters patrol instead of chasing the player.
		if (!menuMonster){
			logic.SwitchToState((int)STATE.PURSUE);
		}	
		else{
			logic.SwitchToState((int)STATE.PATROL);
		
		}	
	}

	private void SetupNormalStates(){

		// Each state is registered under the STATE value its stateID returns, so SwitchToState
		// with that ID reaches that component.
		stateTransitionTable = new AITransitionTable();
		stateTransitionTable.AddState((int)STATE.ATTACK, attackState);
		stateTransitionTable.AddState((int)STATE.SEARCH, searchState);
		stateTransitionTable.AddState((int)STATE.PATROL, patrolState);
		stateTransitionTable.AddState((int)STATE.PURSUE, pursueState);
		
		stateTransitionTable.AddState((int)STATE.DIE, dieState);
		// The AILogic gets a direct reference to the die state in addition to the table entry.
		logic.dieState = this.dieState;
		stateTransitionTable.AddState((int)STATE.ESCAPE, escapeState);
		//NOTE: gotHit should never be set as the default state unless
		//the state transitions table also has an entry for GOT_HIT for	
		//the case where the gotHit (which is voluntarily blocked to		
		//prevent bouncing) is called when here.
		
		stateTransitionTable.AddState((int)STATE.GOT_HIT, gotHitState);

		logic.stateTransitionTable = stateTransitionTable;
	}
	
	private void SetupEventStates(){
		//this TT lists states that will be called by events. Like special
		//abilities.
		aiEventTransitionTable = new AITransitionTable();
		
		// The event table gets a single entry, with the gotHit state registered under the PATROL
		// ID.
		aiEventTransitionTable.AddState((int)STATE.PATROL, gotHitState);
		
		logic.eventTransitionTable = aiEventTransitionTable;
	}
}
