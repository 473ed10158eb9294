using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Boss enemy. Awake wires the state objects into logic. Each OnSpawned call hides the boss and
/// runs an intro coroutine, which ends by switching logic to Attack.
/// </summary>
public class BossLich : Enemy 
{
	#region Variables

	//references
	public AttackableMod			attackable;
	public HealthMod				healthMod;
	public AttackMod				attackMod;
	public TargetMod				targetMod;		
	public LineOfSightMod			losMod;	
	public AILogic					logic;
	public BossLichAttackState		attackState;
	public BossLichTeleportState	teleportState;
	public BossLichSearchState		searchState;
	public BossLichDieState			dieState;
	public BossLichGotHitState		gotHitState;
	public SpriteRenderer			sr;
	public Animator					anim;
	public CircleCollider2D			cir2d;
	public BoxCollider2D			box2d;
	public Transform				spawnFX;
	public HealthMod				healthscript;
	public GameObject				shadow;
	PlayerControl					pc;
	public GameObject				spriteObj;
	float							textScale;
	float							origTextScale;
	dfLabel							lastLabel;
	public Hover					hover;
	dfLabel							bossIntroLabel;
	dfTweenFloat					bossLabelOut;
	public UIindicator				pointer;
	public FollowCamera 			follow;
	public Transform				cameraPoint;
	public Vector3 					spawnOffset = new Vector3(0, -0.4f, 0);
	public Transform  				spawnTester;
	public Vector3[]				offsets;
	public Transform				player;
	public GameObject				teleFX;
	EnemySpawner					spawner;
	public bool						spawnDone;
	GameplayManager 				gm;
	internal EnemySounds 			sounds;
	private PlaylistController 		plc;
	private GameObject				weapon;
	private BoxCollider2D			weaponBox;
	private CircleCollider2D		weaponCirc;

	//timing
	public float 					afterTeleWaitTime = 1f;
	public float					alarmWait = 1f;

	EndlessSpawner					endSpawner;

	//dialog strings
	Dictionary<int,string>			textStrings;
	string 							retrievedText;

	//state machine
	[HideInInspector]
	public AITransitionTable 		stateTransitionTable;			
	public AITransitionTable 		aiEventTransitionTable;

	#endregion

	//variables
	void Awake () 
	{
		//variables
		plc = GameObject.FindGameObjectWithTag("PLC").GetComponent<PlaylistController>();
		sounds = GetComponent<EnemySounds>();

		//states
		SetupNormalStates();
		// Both tables must be assigned to logic here, before any SwitchToState call from the intro
		// or a state.
		SetupEventStates();
		//get spawner
		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		follow = Camera.main.GetComponent<FollowCamera>();//for console change only

		player = GameObject.FindGameObjectWithTag("Player").transform;

		gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
		
	}

	void OnSpawned()
	{
		if(AppOptions.endless)
		{
			endSpawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EndlessSpawner>();
			endSpawner.bossCount++;
			// BossLichDieState removes this same value 3 on death. Keep the two in step.
			endSpawner.bossSpawns.Add(3);
			endSpawner.PlayBossSoundtrack();
		}

		// Stays false for the whole intro. BossIntro sets it back to true just before the first
		// attack.
		EnemySpawner.okToEngage = false;

		weapon = GameObject.FindGameObjectWithTag("Weapon");
		weaponBox = weapon.GetComponent<BoxCollider2D>();

		// The weapon carries either a box or a circle collider. weaponCirc is only fetched when
		// there is no box, and every later enable or disable branches on weaponBox being null.
		if (weaponBox == null)
		{
			weaponCirc = weapon.GetComponent<CircleCollider2D>();
		}

		pointer.enablePointer = false;
		// The boss stays invisible and non-colliding until the intro reveals it.
		sr.enabled = false;
		box2d.enabled = false;
		cir2d.enabled = false;

		pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();

		textStrings 		= GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		bossIntroLabel = GameObject.FindGameObjectWithTag("BossLabel").GetComponent<dfLabel>();
		bossLabelOut = bossIntroLabel.GetComponent<dfTweenFloat>();

		//enemy pool will always spawn freshly
		if (spawner.finalLevel)
		{
			// The final level skips the alarm, the typed text and the safe-spot search. The boss
			// appears where it was spawned.
			StartCoroutine(FinalBossIntro());
		}
		else
		{
			StartCoroutine(BossIntro());
		}
	}
	
	//spawning of the lich boss
	IEnumerator BossIntro()
	{
		//disable player controls
		if (!AppOptions.endless)
		{
			MasterAudio.FadeAllPlaylistsToVolume(0f,1f);
			yield return new WaitForSeconds(1f);
			//alarm sound
			StartCoroutine("AlarmSound");
			yield return new WaitForSeconds(1f);
			gm.swarmLabelUp = true;
			textStrings.TryGetValue(2330, out retrievedText);
			string introText = retrievedText;
			bossIntroLabel.Text = string.Empty;
			bossIntroLabel.IsVisible = true;
			bossIntroLabel.Opacity = 1;
			yield return StartCoroutine(Typewriter(introText));
			//extra wait to read
			yield return new WaitForSeconds(1f);
			// Controls are locked only after the text has finished typing. In non-endless mode,
			// god mode and controls are restored together further down.
			pc.controlsEnabled = false;
			AppOptions.isGodMode = true;
				//disable weapon
		        if (weaponBox != null)
		        {
		            weaponBox.enabled = false;
		        }
		        else
		        {
		        	weaponCirc.enabled = false;
		        }
			follow.tracking = false; //for camera console only;
			yield return new WaitForSeconds(1f);
			// AlarmSound was started by name, so it can only be stopped by name.
			StopCoroutine("AlarmSound");
		}
		//endless mode
		else
		{
			StartCoroutine("AlarmSound");
			yield return new WaitForSeconds(2.5f);
			StopCoroutine("AlarmSound");
		}
		//move towards player and spawn self at safe spot
		//random no spawn positions
		ShuffleArray(offsets);

		// offsets were just shuffled, so candidate spots are tried in random order, starting with
		// offsets[0].
		Transform tester = PoolBoss.SpawnInPool(spawnTester, player.position + offsets[0] + spawnOffset, Quaternion.identity);
		int i = 0;
		SpawnTester st = tester.GetComponent<SpawnTester>();
		//wait for test if blocked..if no go then add another value to the offsets list and loop
		yield return new WaitForSeconds(0.1f);
		// Each candidate is checked one frame after it is placed. If every offset is blocked, the
		// loop gives up and the tester stays at the last tried offset, which is where the boss
		// then appears.
		while (true) 
		{
			//if currently blocked try a new position
			if (!st.blocked)
			{
				break;
			}
			i++;
			if (i == offsets.Length)
			{
				DLog.Log("Can't find a safe spot");
				break;
			}
			// Clear the flag before moving, so the next check reflects only the new position.
			st.blocked = false;
			tester.position = player.position + offsets[i] + spawnOffset;
			yield return new WaitForEndOfFrame();
		}

		//we should have a vector3 assigned from the above loop
		transform.position = tester.position;
		PoolBoss.Despawn(tester);

		if (!AppOptions.endless)
		{
			//move camera for now till look at fixed platform
			iTween.MoveTo(Camera.main.gameObject, 
			new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z), 1f );
			//need wait timer so can read
			yield return new WaitForSeconds(1f);
			bossLabelOut.Play();
		}


		//sound fx
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossTeleportInSound, transform);
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossTeleportSweet, transform);
		//breaker vol
		Transform breaker = PoolBoss.SpawnInPool(teleportState.breakerVol, tester.position, Quaternion.identity);
		//extend the radius of this
		breaker.GetComponent<CircleCollider2D>().radius *= 1.5f;
		//wait enough time for enemies to be turned into pickups
		yield return new WaitForSeconds(0.1f);
		//sounds	
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossTeleportInSound, transform);
		//teleport in
		teleportState.TeleportIn();
		//despawn breaker
		PoolBoss.Despawn(breaker);

		if (!AppOptions.endless)
		{
			// Music was faded to 0 at the start of the intro. Restore the saved level before the
			// boss playlist starts.
			plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
			//boss music start
			MasterAudio.StartPlaylist("Lich Playlist");

			//hun wait timing // intro dialog
			yield return new WaitForSeconds(afterTeleWaitTime);

			gm.swarmLabelUp = false;
			follow.tracking = true;
			//screen indicator on to locate boss
			pointer.enablePointer = true;
			//give control back to player
			pc.controlsEnabled = true;
			AppOptions.isGodMode = false;
		}

		// Set in both modes. This ends the lock set in OnSpawned.
		EnemySpawner.okToEngage = true;

		//enable weapon
        if (weaponBox != null)
        {
            weaponBox.enabled = true;
        }
        else
        {
        	weaponCirc.enabled = true;
        }

		logic.SwitchToState(EnemyState.Attack);

	}


	/// <summary>
	/// Spawns in place. spawnDone is raised before waiting, and the attack only starts once other
	/// code re-enables player controls.
	/// </summary>
	IEnumerator FinalBossIntro()
	{
		//breaker vol
		Transform breaker = PoolBoss.SpawnInPool(teleportState.breakerVol, transform.position, Quaternion.identity);
		//extend the radius of this
		breaker.GetComponent<CircleCollider2D>().radius *= 1.5f;
		//wait enough time for enemies to be turned into pickups
		yield return new WaitForSeconds(0.1f);
		//sounds	
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossTeleportInSound, transform);
		//teleport in
		teleportState.TeleportIn();
		//despawn breaker
		PoolBoss.Despawn(breaker);
		//hun wait timing // intro dialog
		yield return new WaitForSeconds(afterTeleWaitTime);
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossAnnounceSound, null);
		spawnDone = true;
		while(!pc.controlsEnabled)
		{
			yield return null;
		}
		//screen indicator on to locate boss
		pointer.enablePointer = true;
		logic.SwitchToState(EnemyState.Attack);
	}

	//testing the font size vs textwidth
	public IEnumerator TestScale(string text, dfLabel dialog)
	{
		//set the default scale
		if (origTextScale == 0f || dialog != lastLabel)
		{
			origTextScale = dialog.TextScale;
			lastLabel = dialog;
		}
		//else we need to set the original scale before beginning the test
		else
		{
			dialog.TextScale = origTextScale;
		}

		//use a standard test for all text
		dialog.IsVisible = false;

		//set the text so it can be measurefd
		dialog.Text = text;

		//obtain the font renderer
		using (var textRenderer = dialog.obtainRenderer())
		{
			//measure the render size of the text
			var renderSize = textRenderer.MeasureString(text).RoundToInt();
			Vector2 renderSize1 = new Vector2(renderSize.x, renderSize.y);
			//determine if the text overflows
			float textScaleRatio = 0f;

			// When both width and height overflow, the height ratio set below replaces the width
			// ratio.
			if (renderSize1.x > dialog.Size.x)
			{
				//we are width limited
				textScaleRatio = dialog.Size.x / renderSize1.x;
			}

			//test height
			if (renderSize1.y > dialog.Size.y)
			{
				//we are height limited
				textScaleRatio = dialog.Size.y / renderSize1.y;
			}

			//calculate the new text scale
			if (textScaleRatio != 0f)
			{
				// Snap to a whole font size. Example: size 20, scale 1, ratio 0.77 gives
				// floor(15.4) = 15, so the new scale is 15/20 = 0.75.
				var tempSize = Mathf.FloorToInt( dialog.Font.FontSize * dialog.TextScale * textScaleRatio);
				textScaleRatio = tempSize / (dialog.Font.FontSize * dialog.TextScale);
				dialog.TextScale = dialog.TextScale * textScaleRatio;
			}
		}

		DLog.Log("Final text scale: " + dialog.TextScale);

		//reset the dialog
		textScale = dialog.TextScale;
		// Cleared because Typewriter rebuilds the text one letter at a time. TextScaleMode None
		// keeps the measured scale fixed.
		dialog.Text = string.Empty;
		dialog.TextScaleMode = dfTextScaleMode.None;
		dialog.IsVisible = true;
		dialog.TextScale = textScale;

		yield return null;
	}

	/// <summary>
	/// Measures once, then types 0.1 s per character, so 40 characters take about 4 s.
	/// </summary>
	IEnumerator Typewriter(string text)
	{
		//TEST SCALE
		yield return StartCoroutine(TestScale(text, bossIntroLabel));

		foreach (char letter in text )
		{
			MasterAudio.PlaySoundAndForget(sounds.typewriterSound);
			bossIntroLabel.Text += letter;
			yield return new WaitForSeconds(0.1f);
		}
		yield return null;
	}
		
	//states
	void SetupNormalStates()
	{
		//Create a new transition table:
		stateTransitionTable 		 = new AITransitionTable();
            
		stateTransitionTable.AddState(EnemyState.Attack,		attackState);
		stateTransitionTable.AddState(EnemyState.Search,		searchState);
		stateTransitionTable.AddState(EnemyState.Teleport,		teleportState);
		stateTransitionTable.AddState(EnemyState.Die,			dieState);

		//Tell the logic which transition types to use on transition table
		logic.stateTransitionTable 	 = stateTransitionTable;
	}

	void SetupEventStates()
	{
		aiEventTransitionTable			= new AITransitionTable();
            
		aiEventTransitionTable.AddState(EnemyState.GotHit, 		gotHitState);

		logic.eventTransitionTable     = aiEventTransitionTable;
	}

	/// <summary>
	/// Random.Range with ints excludes its upper bound, so an element is never swapped with itself.
	/// The type parameter shadows UnityEngine.Vector3, so any array type works.
	/// </summary>
	private void ShuffleArray<Vector3>(Vector3[] arr) 
	{
	    for (var i = arr.Length - 1; i > 0; i--) 
	    {
	        var randomIndex = Random.Range(0, i);
	        var temp = arr[i];
	        arr[i] = arr[randomIndex];
	        arr[randomIndex] = temp;
	    }
	}

	/// <summary>
	/// Loops forever. Callers must stop it with StopCoroutine("AlarmSound").
	/// </summary>
	IEnumerator AlarmSound()
	{
		while(true)
		{
			MasterAudio.PlaySoundAndForget(sounds.bossAlarmSound);
			yield return new WaitForSeconds(alarmWait);
		}
	}
}
