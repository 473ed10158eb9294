/*
 * Sets up a knight enemy. On Awake it registers its Attack, Search, Patrol, Pursue and Die states
 * in one transition table and its got-hit state in an event table, then hands both to the shared
 * AILogic. Each monstersEnabled event resets the knight's look, plays spawn effects and does one
 * of two things: it holds the AI until EnemySpawner.okToEngage turns true, or, for menu monsters,
 * it starts patrolling at once. Update swaps between the circle and box colliders based on the
 * current sprite and mirrors the box offset to match the facing. With uiVersion set, the AI and
 * collider handling are skipped and the scale is pinned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class Knight : Enemy
 {
    /// <summary>
    /// When true, Awake and OnSpawned leave the AI alone, Update skips collider swapping and
    /// LateUpdate forces a 0.65 scale.
    /// </summary>
    public bool uiVersion;

    public HealthMod healthMod;
    public AttackMod attackMod;
    public TargetMod targetMod;
    public LineOfSightMod losMod;
    public PathFindMod pathFindMod;
    public AttackableMod attackableMod;

    public AILogic logic;
    public KnightAttackState attackState;
    public KnightSearchState searchState;
    public KnightPatrolState patrolState;
	public KnightPursueState pursueState;
    public KnightDieState dieState;
    public KnightGotHitState gotHitState;

    public AITransitionTable stateTransitionTable;
    public AITransitionTable aiEventTransitionTable;

    public SpriteRenderer sr;

    public Animator anim;

    public CircleCollider2D cir2d;

    public GameObject shadow;
    public Transform spawnFX;
    public HealthMod healthscript;

    public BoxCollider2D box2d;
    /// <summary>
    /// The inspector offset of box2d, cached in Awake as the left-facing value that Update mirrors
    /// when the knight faces right.
    /// </summary>
    private Vector2 boxOffset;

    public FlipArt flip;
    public List<Sprite> boxSprites;

    public bool menuMonster;
    /// <summary>
    /// Set by the playerDead event and cleared on spawn; the patrol and pursue criteria read it to
    /// keep the knight out of Pursue and Attack.
    /// </summary>
    internal bool playerDead;

    public Texture2D[] paletteTexs;

    internal EnemySounds sounds;

	void Awake()
	{

        // Both tables are built and assigned to logic before the first SwitchToState call below.
        SetupNormalStates();
        SetupEventStates();
        sounds = GetComponent<EnemySounds>();

        if (!uiVersion)
        {
            boxOffset = box2d.offset;
            logic.SwitchToState(StateType.Pursue);
        }
	}

	void OnEnable()
	{
        // These subscriptions are paired with OnDisable, so a disabled knight ignores both events,
        // and every enabled knight reruns OnSpawned on each monstersEnabled event.
        GameEvents.playerDead += HandlePlayerDeath;
        GameEvents.monstersEnabled += HandleEnable;
	}

	private void OnDisable()
	{
        GameEvents.playerDead -= HandlePlayerDeath;
        GameEvents.monstersEnabled -= HandleEnable;
    }

    private void HandleEnable()
    {
        OnSpawned();
    }

	public void HandlePlayerDeath()
	{
        playerDead = true;
	}

    private void OnSpawned()
    {
        if (!menuMonster)
        {
            MasterAudio.PlaySound3DAtTransform(sounds.spawnSound, this.transform);
        }

        playerDead = false;

        // Max health picks the palette: 2 uses paletteTexs[0], 3 uses [1] and 1 uses [2]. The cast
        // truncates, so 2.5 reads as 2, and any other value keeps the current texture.
        switch ((int)healthscript.maxHealth)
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

        transform.localScale = Vector3.one;

        shadow.SetActive(true);
        sr.enabled = true;
        sr.color = Color.white;

        cir2d.enabled = true;

        PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);

        // Clears any Hit trigger left over from an earlier life.
        anim.ResetTrigger("Hit");

        if (!uiVersion)
        {
            if (!menuMonster)
            {
                // The AI stays off until the spawner allows engagement; WaitForEngage polls every
                // frame and then switches to Pursue.
                logic.enabled = false;
                StartCoroutine(WaitForEngage());
            }
            else
            {
                logic.SwitchToState(StateType.Patrol);
            }
        }
    }

    private void LateUpdate()
    {
        if (uiVersion)
        {
            transform.localScale = new Vector3(0.65f, 0.65f, 1f);
        }
    }

    private IEnumerator WaitForEngage()
	{
        while (!EnemySpawner.okToEngage)
        {
            yield return null;
        }

        logic.enabled = true;
        logic.SwitchToState(StateType.Pursue);
	}

    private void Update()
    {
        if (!uiVersion)
        {
            // The box collider is used only while the sprite is one of boxSprites and the knight
            // is alive; otherwise the circle is used, and a dead knight has neither.
            if (boxSprites.Contains(sr.sprite) && !dieState.deadPublic)
            {
                cir2d.enabled = false;
                box2d.enabled = true;

                if (flip.facingRight)
                {
                    // Facing right negates the cached x offset, so (0.3, -0.1) becomes (-0.3,
                    // -0.1).
                    var temp = new Vector2(-boxOffset.x, boxOffset.y);
                    box2d.offset = temp;
                }
                else
                {
                    box2d.offset = boxOffset;
                }
            }
            else
            {
                box2d.enabled = false;
                if (!dieState.deadPublic)
                {
                   cir2d.enabled = true;
                }
                else
                {
                    cir2d.enabled = false;
                }
                
            }
        } 
    }

    private void SetupNormalStates()
	{
		stateTransitionTable = new AITransitionTable();

        stateTransitionTable.AddState((int)StateType.Attack, attackState);
        stateTransitionTable.AddState((int)StateType.Search, searchState);
        stateTransitionTable.AddState((int)StateType.Patrol, patrolState);
		stateTransitionTable.AddState((int)StateType.Pursue, pursueState);
		stateTransitionTable.AddState((int)StateType.Die, dieState);


		logic.dieState = dieState;
		logic.stateTransitionTable = stateTransitionTable;
	}

    private void SetupEventStates()
    {
        aiEventTransitionTable = new AITransitionTable();

        // Got-hit is keyed by AIEventType in its own table, not by StateType alongside the normal
        // states.
        aiEventTransitionTable.AddState((int)AIEventType.GotHit, gotHitState);

        logic.eventTransitionTable = aiEventTransitionTable;
    }
}
