/*
 * Builds a teleporting wizard enemy as a state machine. Awake makes a normal transition table
 * (Attack, Search, Teleport, Die) and an event table (GotHit), keyed by TeleportingWizardStateType
 * values, and hands both to logic. OnSpawned resets visuals, palette and collider for reuse and,
 * unless uiVersion is set, starts WaitAndSwitch to enter Teleport once engagement is allowed.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class TeleportingWizard : Enemy {

	public bool uiVersion;

	public HealthMod healthMod;
	public AttackMod attackMod;
	public TargetMod targetMod;
	public LineOfSightMod losMod;

	public AILogic logic;

	public TeleportingWizardAttackState attackState;
	public TeleportingWizardTeleportState teleportState;
	public TeleportingWizardSearchState searchState;
	public TeleportingWizardDieState dieState;
	public TeleportingWizardGotHitState gotHitState;

	public SpriteRenderer sr;
	public Animator anim;

	public CircleCollider2D cir2d;

	public Transform spawnFX;
	public GameObject shadow;
	public GameObject spriteObj;

	public ReSkinAnimation reskinScript;

	public HealthMod healthscript;

	public bool menuMonster;

	public Texture2D[] paletteTexs;

	internal EnemySounds sounds;
	
	[HideInInspector] public AITransitionTable stateTransitionTable;
	public AITransitionTable aiEventTransitionTable;
	
	void Awake () {
		sounds = GetComponent <EnemySounds>();
		// Built in Awake, which runs before OnEnable, so logic has its tables before OnSpawned can
		// switch state.
		SetupNormalStates();
		SetupEventStates();
	}

	void OnEnable () {
		// Only menu monsters initialise on enable.
		if (menuMonster) { OnSpawned(); }
	}

	void OnSpawned ()
	{
		if (!menuMonster) {
			MasterAudio.PlaySound3DAtTransformAndForget( sounds.spawnSound, transform );
		}
        iTween.FadeTo(shadow, 1, 0.1f);
        iTween.FadeTo(spriteObj, 1, 0.1f);
		// Palette by max health: 2 uses index 0, 3 uses index 2, 1 uses index 1; other values keep
		// the current texture.
		switch ((int)healthscript.maxHealth) {
			case 2 : sr.material.SetTexture("_PaletteTex", paletteTexs[0]); break;
			case 3 : sr.material.SetTexture("_PaletteTex", paletteTexs[2]); break;
			case 1 : sr.material.SetTexture("_PaletteTex", paletteTexs[1]); break;
		}
		transform.localScale = Vector3.one;
		sr.enabled = true;
		sr.color = Color.white;
		cir2d.enabled = true;
		PoolBoss.SpawnInPool( spawnFX, transform.position, Quaternion.identity );
		anim.ResetTrigger("Hit");

		if (!uiVersion) {
			StartCoroutine( WaitAndSwitch() );
		}
	}

    /// <summary>
    /// Runs every frame after Update, so UI copies stay at 0.65 scale even though OnSpawned sets
    /// Vector3.one.
    /// </summary>
    private void LateUpdate()
    {
        if (uiVersion) {
            transform.localScale  = new Vector3(0.65f, 0.65f, 1);
        }
    }

    /// <summary>
    /// Waits for okToEngage, then one more second, before entering Teleport.
    /// </summary>
    private IEnumerator WaitAndSwitch ()
	{
		while (!EnemySpawner.okToEngage) { yield return null; }
		yield return new WaitForSeconds(1f);
		logic.SwitchToState((int)TeleportingWizardStateType.Teleport);
	}

	private void SetupNormalStates ()
	{
		stateTransitionTable = new AITransitionTable();

		stateTransitionTable.AddState((int)TeleportingWizardStateType.Attack, attackState);
		stateTransitionTable.AddState((int)TeleportingWizardStateType.Search, searchState);
		stateTransitionTable.AddState((int)TeleportingWizardStateType.Teleport, teleportState);
		stateTransitionTable.AddState((int)TeleportingWizardStateType.Die, dieState);

		logic.dieState = dieState;
		logic.stateTransitionTable = stateTransitionTable;
	}

	private void SetupEventStates ()
	{
		aiEventTransitionTable = new AITransitionTable();

		aiEventTransitionTable.AddState((int)TeleportingWizardStateType.GotHit, gotHitState);

		logic.eventTransitionTable = aiEventTransitionTable;
	}
}
