/*
 * Sets up a gargoyle enemy's state machine and per-spawn look. Awake registers the attack, search,
 * patrol, pursue and die states in one table and the got-hit state in an event table, then hands
 * both to AILogic. OnSpawned, run on pool spawn or when the monstersEnabled event fires, picks a
 * palette and hit and death effects from maximum health. It resets visuals and, unless this is the
 * UI copy, switches to pursue, or to patrol for menu monsters. The player-death event only sets a
 * flag that the patrol criteria read.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Gargoyle : Enemy {
    public bool UIversion;
    public HealthMod healthMod;
    public AttackMod attackMod;
    public AttackableMod attackableMod;
    public TargetMod targetMod;
    public MoveToTargetMod moveToTargetMod;
    public SpriteRenderer sr;
    public CircleCollider2D cir2d;
    public Animator anim;
    public AILogic logic;
    public GameObject shadow;
    public GargoyleAttackState attackState;
    public GargoyleSearchState searchState;
    public GargoylePursueState pursueState;
    public GargoylePatrolState patrolState;
    public GargoyleDieState dieState;
    public GargoyleGotHitState gotHitState;

    public Transform spawnFX;
    public GameObject GargoyleHit1FX;
    public GameObject GargoyleHit2FX;
    public GameObject GargoyleHit3FX;
    public Transform GargoyleDie1FX;
    public Transform GargoyleDie2FX;
    public Transform GargoyleDie3FX;

    public HealthMod healthscript;

    /// <summary>
    /// Set by the player-death event. GargoylePatrolTransitionCriteria does nothing while it is
    /// true.
    /// </summary>
    internal bool playerDead = false;

    public bool menuMonster = false;

    public Texture2D[] paletteTexs;

    /// <summary>
    /// Built in Awake, so it is hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public AITransitionTable stateTransitionTable;
    public AITransitionTable aiEventTransitionTable;

    public EnemySounds sounds;

    /// <summary>
    /// Both tables must exist before OnSpawned calls logic.SwitchToState.
    /// </summary>
    void Awake() {
        SetupNormalStates();
        SetupEventStates();
    }
	
    /// <summary>
    /// Unsubscribing in OnDisable keeps a disabled or pooled instance from handling these events.
    /// </summary>
    void OnEnable(){
        GameEvents.playerDead += HandlePlayerDeath;
        GameEvents.monstersEnabled += HandleEnable;
    }

    void OnDisable(){
        GameEvents.playerDead -= HandlePlayerDeath;
        GameEvents.monstersEnabled -= HandleEnable;
    }

    public void HandlePlayerDeath(){
        playerDead = true;
    }

    public void HandleEnable(){
        OnSpawned();
    }

    void OnSpawned() {
        sr.color = Color.white;
        shadow.GetComponent<SpriteRenderer>().color = Color.white; 
        // maxHealth is cast to int to pick a tier. 2 uses palette 0 with FX set 1, 3 uses palette
        // 2 with set 2, and 1 uses palette 1 with set 3. Any other value keeps whatever the
        // previous spawn assigned.
        switch((int)healthscript.maxHealth){
            case 2:
                sr.material.SetTexture("_PaletteTex", paletteTexs[0]);
                attackableMod.hitFX = GargoyleHit1FX;
                dieState.deathFX = GargoyleDie1FX;
                break;
            case 3:
                sr.material.SetTexture("_PaletteTex", paletteTexs[2]);
                attackableMod.hitFX = GargoyleHit2FX;
                dieState.deathFX = GargoyleDie2FX;
                break;
            case 1:
                sr.material.SetTexture("_PaletteTex", paletteTexs[1]);
                attackableMod.hitFX = GargoyleHit3FX;
                dieState.deathFX = GargoyleDie3FX;
                break;
        }
        transform.localScale = Vector3.one;
        shadow.transform.localPosition = new Vector3(0, -.5f, 0);
        anim.SetTrigger("ResetToIdle");
        sr.enabled = true;
		sr.color = Color.white;
        cir2d.enabled = true;
        // The spawn effect plays for every spawn, including the UI copy and menu monsters; only
        // the spawn sound below is conditional.
        PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);
		anim.ResetTrigger("Hit");

        // The UI copy never enters a state. It only binds its health module to the HealthScript
        // found on itself or a child.
        if(!UIversion){
            if(!menuMonster)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(sounds.spawnSound, transform);
            }
            if(menuMonster){
                logic.SwitchToState(EnemyDefines.STATE_PATROL);
            }else{
                logic.SwitchToState(EnemyDefines.STATE_PURSUE);
            }
        }else{
            healthMod.hs = gameObject.GetComponentInChildren<HealthScript>();
        }

    }

    /// <summary>
    /// Runs every frame after Update, so for the UI copy it overrides the Vector3.one scale set in
    /// OnSpawned.
    /// </summary>
    void LateUpdate(){
        if (UIversion){
            transform.localScale = new Vector3(0.65f, 0.65f, 1f);
        }
    }
	
	void SetupNormalStates() {
        stateTransitionTable = new AITransitionTable();
		
        stateTransitionTable.AddState(EnemyDefines.STATE_ATTACK, attackState);
		stateTransitionTable.AddState(EnemyDefines.STATE_SEARCH, searchState);
        stateTransitionTable.AddState(EnemyDefines.STATE_PATROL, patrolState);
        stateTransitionTable.AddState(EnemyDefines.STATE_PURSUE, pursueState);
		stateTransitionTable.AddState(EnemyDefines.STATE_DIE, dieState);

        logic.dieState = dieState;
        logic.stateTransitionTable = stateTransitionTable;
    }
	
    void SetupEventStates() {
        aiEventTransitionTable = new AITransitionTable();

        // Event key 1 maps to the got-hit state; no other event is registered.
        aiEventTransitionTable.AddState(1, gotHitState);

        logic.eventTransitionTable = aiEventTransitionTable;
    }

    public void PlayWingSound(){
        MasterAudio.PlaySound3DAtTransformAndForget(sounds.gargMoveSound, transform);
    }
}
