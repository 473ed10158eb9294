/*
 * Root component of a melee ghost: Awake puts the attack, search, patrol and die states in a state
 * table and the got-hit state under event 1 in an event table, hands both to the AI logic and
 * starts in the attack state. Each pooled spawn resets the sprite, trail and collider and picks a
 * palette by max health. It then moves the ghost to a random ghost spawn point from the spawner,
 * spawns a spawn effect and returns the logic to attack. Menu ghosts run the same reset from
 * OnEnable.
 */
using UnityEngine;

public class Ghost : Enemy {

	public HealthMod healthMod;
	public DamageMod damageMod;
	public TargetMod targetMod;
	public AILogic logic;
	public GhostAttackState attackState;
	public GhostSearchState searchState;
	public GhostPatrolState patrolState;
	public GhostDieState dieState;
	public GhostGotHitState gotHitState;
	public SpriteRenderer sr;
	public CircleCollider2D cir2d;
	public GameObject trail;
	public HealthMod healthscript;
	private EnemySpawner spawner;
	public Transform spawnFX; 
	public bool menuMonster;
	public Texture2D[] paletteTexs;
	private EnemySounds sounds;
	[HideInInspector]
	public AITransitionTable stateTransitionTable;
	public AITransitionTable aiEventTransitionTable;
	
	void Awake()
	{
		sounds = GetComponent<EnemySounds>();
		SetupNormalStates();
		SetupEventStates();
		logic.SwitchToState(EnemyEnumHolder.GHOST_ATTACK_STATE);

	}

	void OnEnable()
	{
		if(menuMonster){
			OnSpawned();
		}
	}
	
	void OnSpawned()
	{
		if(!menuMonster && GameplayManager.inGame){
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(sounds.spawnSound, transform);
		}

		iTween.FadeTo(sr.gameObject, 0.6f, 0.1f);

		// The max health cast to int picks the palette: 2 uses entry 0, 3 uses entry 1, 1 uses
		// entry 2, and any other value keeps the current texture; a max of 2.5 truncates to 2.
		switch((int)healthscript.maxHealth)
		{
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
		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		transform.localScale = Vector3.one;
		// Int Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
		// picked; an empty array makes the indexing throw.
		transform.position = spawner.ghostSpawners[Random.Range(0, spawner.ghostSpawners.Length)].position;
		sr.enabled =  true;
		trail.SetActive(true);
		sr.color = Color.white;
		cir2d.enabled = true;
		PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);
		logic.SwitchToState(EnemyEnumHolder.GHOST_ATTACK_STATE);
	}
	
	void SetupNormalStates()
	{
		stateTransitionTable = new AITransitionTable();
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_ATTACK_STATE, attackState);
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_SEARCH_STATE, searchState);
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_PATROL_STATE, patrolState);
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_DIE_STATE, dieState);

		logic.dieState = dieState;
		logic.stateTransitionTable = stateTransitionTable;
	}

	void SetupEventStates()
	{
		aiEventTransitionTable = new AITransitionTable();
		aiEventTransitionTable.AddState(1, gotHitState);
		logic.eventTransitionTable = aiEventTransitionTable;
	}


}
