/*
 * Runs a slime boss encounter: an intro that picks a landing spot near the player and drops the
 * boss in, then a loop of jump, hover over the player, warn, drop and spawn smaller slimes.
 * OnSpawned resets per-spawn state and starts either the regular intro or the final-level intro.
 * Both intros end by starting JumpNowInitial. Damage restarts that loop through AfterHit and
 * speeds the timings up at each quarter of health lost. At death, CheckForDeath starts PlayOnce,
 * and the fade-out there ends in FadeDone, which despawns the parent. The child sprite moves in
 * local space under a parent whose position marks the landing point, so a drop is a tween of the
 * sprite's local position to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class BossSlimeAI : MonoBehaviour 
{
	public Transform rootSprite; //a reference to the root transform
	private Vector3 newPos;
	private Vector3 startPos;
	public Vector3 origSpritePos;
	public Vector3 origShadowPos;
	/// <summary>
	/// Candidate landing offsets from the player, tried in shuffled order by BossIntro; offsets[1]
	/// is logged there, so the array is expected to hold at least two entries.
	/// </summary>
	public Vector3[] offsets;
	public float dropTime = 0.5f;
	public float camShakeTime = 0.5f;
	public float explodeTime;
	public float vulnTime = 2.0f;
	public float jumpHoldTime = 0.5f;
	public float jumpHeight = 6.0f;
	public float airTime = 2.0f;
	public float warnTime = 0.5f;
	public float jumpTime = 0.5f;
	public Vector3 spawnOffset = new Vector3(0,-0.4f,0);
	public Vector3 fxOffset = Vector3.zero;
	/// <summary>
	/// Set only by FadeDone; the Flash and Explode loops run until it becomes true.
	/// </summary>
	bool spriteDead = false;
	bool firstJump = true;
	public float flashTime;
	public float solidTime;
	public BossSlimeCollision bsColl;
	public Transform subSpawnFX;
	public Transform slimeSpawn;
	public float waitB4Spawn = 0.3f;
	public float waitBTSpawn = 0.25f;
	/// <summary>
	/// Index into subSpawners and jumpTargs that keeps its value between SpawnSubSlimes calls, so
	/// each wave continues from where the previous one stopped and wraps to 0.
	/// </summary>
	int subSpawnIndex = 0;
	public Transform deathFX;
	public Transform chestPrefab;
	public Transform[] subSpawners;
	public Transform[] jumpTargs;
	/// <summary>
	/// Static, so the count is shared by every boss instance; SpawnSubSlimes stops once it reaches
	/// 16, and nothing here lowers it.
	/// </summary>
	public static int slimesSpawned = 0;
	float curTime;
	public Transform spawnTester;
	public Transform subTester;
	public Animator anim;
	public HealthScript healthscript;
	GameEvents events;
	bool deathChecked;
	public float timeAfterHit = 1f;
	Transform player;
	public UIinstantiate ui;
	public Damage damageScript;
	public DeathSpawn ds;
	public GameObject hitFX;
	public Transform hitFXpixel1;
	public Transform hitFXpixel2;
	public Transform hitFXpixel3;
	public Transform flashFX;
	public GameObject spawnFX;
	public bool hitWeapon;
	public bool hitInvuln;
	public GameObject shadow;

	public SpriteRenderer warningSprite;

	public AudioClip hitSound;
	public SpriteRenderer sr;
	string srSorting;
	/// <summary>
	/// A quarter of maxHP, computed once in Awake; each time health crosses another quarter,
	/// Aggression runs.
	/// </summary>
	float healthInterval;
	/// <summary>
	/// Next health threshold for Aggression. With maxHP 100 it starts at 75 and drops by 25 after
	/// each trigger.
	/// </summary>
	float levelHealth;
	/// <summary>
	/// Records that god mode was already on before an intro forced it on, so the intro does not
	/// switch it off afterward.
	/// </summary>
	bool preserveGodMode = false;
	/// <summary>
	/// Set by Damage so the next JumpNowInitial pass skips the vulnTime wait and jumps right away.
	/// </summary>
	bool fromHit = false;
	bool colliderStop;

	public CircleCollider2D cir2d;
	public CircleCollider2D trigger2d;

	public float alarmWait = 1f;
	public float alarmWait2 = 0.75f;

	public WizardTeleportArea gameField;
	float originalMusicVolume;
	public FollowCamera follow;
	public PlayerControl pc;
	public Transform deathFX1;
	public Transform deathFX2;
	public Transform deathFX3;
	public dfLabel bossIntroLabel;
	public dfTweenFloat bossLabelOut;
	EnemySpawner spawner;
	bool finalLevel = false;
	public bool startGameplay = false;
	public PlaylistController plc;
	public Transform bossLich;
	public Transform bossKnight;
	GameplayManager gm;
	public EnemySounds sounds;
	GameObject weapon;
	BoxCollider2D weaponBox;
	CircleCollider2D weaponCirc;
	EndlessSpawner endSpawner;
	HitByAbility hitAbility;
	public Transform slimeBreaker;
	float textScale;
	float origTextScale;
	dfLabel lastLabel;
	Dictionary<int, string> textStrings;
	string retrievedText;
	void Awake()
	{
		plc = GameObject.FindGameObjectWithTag("PLC").GetComponent<PlaylistController>();
		// Only one threshold is consumed per Damage call, so a single large hit past two quarters
		// triggers Aggression once.
		healthInterval = healthscript.maxHP / 4;
		levelHealth = healthscript.maxHP - healthInterval;
		hitAbility = GetComponent<HitByAbility>();



		sr = GetComponent<SpriteRenderer>( );
		srSorting = sr.sortingLayerName;

		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		player = GameObject.FindGameObjectWithTag("Player").transform;
		follow = Camera.main.GetComponent<FollowCamera>();


		events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();

		gm =GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
	}

	void OnSpawned()
	{
		if(AppOptions.endless)
		{
			endSpawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EndlessSpawner>();
			endSpawner.bossCount++;
			endSpawner.bossSpawns.Add(1);
			endSpawner.PlayBossSoundtrack();
		}

		EnemySpawner.okToEngage = false;
		// Warning starts tracking the shadow now, but the warning sprite stays hidden until
		// JumpNowInitial shows it before a drop.
		sr.enabled = false;
		warningSprite.enabled = false;
		StartCoroutine(Warning());
		origShadowPos = shadow.transform.localPosition;
		// Records the sprite's raised local offset before the drop tween moves it to zero; each
		// jump restores it to this offset.
		origSpritePos = transform.localPosition;
		cir2d.enabled = false;
		sr.enabled = true;

		healthscript.dead = false;
		// Clears the one-shot guard so CheckForDeath can run the death sequence again for this
		// spawn.
		deathChecked = false;

		pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
		bossIntroLabel = GameObject.FindGameObjectWithTag("BossLabel").GetComponent<dfLabel>();
		bossLabelOut = bossIntroLabel.GetComponent<dfTweenFloat>();

		weapon = GameObject.FindGameObjectWithTag("Weapon");
		weaponBox = weapon.GetComponent<BoxCollider2D>();
		// The weapon is expected to carry either a box or a circle collider; the intros switch off
		// whichever one was found.
		if(weaponBox == null)
		{
			weaponCirc = weapon.GetComponent<CircleCollider2D>();
		}

		if(spawner.finalLevel)
		{
			StartCoroutine(FinalBossIntro());


		}
		else
		{
			StartCoroutine(BossIntro());
		}

	}

	IEnumerator Warning()
	{
		while(true)
		{
			// Keeps the warning marker on the shadow every frame, so the marker follows the shadow
			// during the hover.
			warningSprite.transform.localPosition = shadow.transform.localPosition;
			yield return null;
		}
	}
	IEnumerator BossIntro()
	{
		// The boss cannot be hurt until the intro ends, after the first sub-slime wave.
		bsColl.isInvulnerable = true;

		if(!AppOptions.endless)
		{
			DLog.Log("Volumes before- PlayMaster: " + MasterAudio.PlaylistMasterVolume + " MasterVolume: " + MasterAudio.MasterVolumeLevel + " PLC_volume: " + plc._playlistVolume + " PLC volume: " + plc.PlaylistVolume);
			MasterAudio.FadeAllPlaylistsToVolume(0.0f, 1.0f);
			yield return new WaitForSeconds(1.5f);
			StartCoroutine("AlarmSound");
			yield return new WaitForSeconds(1.0f);
			MasterAudio.StopAllPlaylists();
			gm.swarmLabelUp = true;


			textStrings.TryGetValue(2330, out retrievedText);
			string introText = retrievedText;
			bossIntroLabel.Text = string.Empty;
			bossIntroLabel.IsVisible = true;
			bossIntroLabel.Opacity = 1.0f;
			StartCoroutine(Typewriter(introText));
			yield return new WaitForSeconds(1.0f);
			pc.controlsEnabled = false;
			if(weaponBox != null)
			{
				weaponBox.enabled = false;
			}
			else
			{
				weaponCirc.enabled = false;
			}


			// Remembers whether god mode was already on before forcing it, so the restore step
			// leaves a player-chosen setting in place.
			if(AppOptions.isGodMode == true)
			{
				preserveGodMode = true;
			}
			AppOptions.isGodMode = true;
			follow.tracking = false;
			yield return new WaitForSeconds(1.0f);
			StopCoroutine("AlarmSound");

		}
		else
		{
			StartCoroutine("AlarmSound");
			yield return new WaitForSeconds(2.5f);
			StopCoroutine("AlarmSound");
		}

		// Shuffles so the first offset tried changes per spawn. A tester is placed at player plus
		// offset plus spawnOffset and checked after 0.2 s; the loop stops at the first unblocked
		// spot.
		ShuffleArray(offsets);
		Transform tester = PoolBoss.SpawnInPool(spawnTester, player.position + offsets[0] + spawnOffset, Quaternion.identity);
		int i = 0;
		SpawnTester st = tester.GetComponent<SpawnTester>();
		DLog.Log("Offset 1: " + offsets[0] + " Offset 2: " + offsets[1]);
		while(true)
		{
			yield return new WaitForSeconds(0.2f);
			if(!st.blocked)
			{
				DLog.Log("Breaking because blocked");
				break;
			}
			else
			{
				i++;
				// Every offset was blocked, so the tester moves to the nearest entry of
				// spawner.safetySpawns that is within 999 units.
				if(i == offsets.Length)
				{
					DLog.Log("Can't find a safe spot");
					float shortestDist = 999f;
					int safestSpawn = 9;
					int j = 0;
					while(j < spawner.safetySpawns.Length)
					{
						float dist = Vector3.Distance(player.position, spawner.safetySpawns[j].position);
						if(dist < shortestDist)
						{
							shortestDist = dist;
							safestSpawn = j;
						}
						j++;
					}
					tester.position = spawner.safetySpawns[safestSpawn].position;

					break;
				}
				else
				{
					DLog.Log("Moving position");
					// Each blocked tester is despawned before the next one is spawned, so only one
					// tester exists at a time.
					PoolBoss.Despawn(tester);
					tester = PoolBoss.SpawnInPool(spawnTester, player.position + offsets[i] + spawnOffset, Quaternion.identity);
					st = tester.GetComponent<SpawnTester>();
				}
			}


		}
		// The parent becomes the landing point. The sprite keeps its raised local offset until the
		// drop tween brings it to local zero.
		transform.parent.position = tester.position;
		PoolBoss.Despawn(tester);
		if(!AppOptions.endless)
		{
			// CameraSafety runs only while the named CamMove tween pans, and stops the pan if the
			// camera reaches the follow bounds.
			StartCoroutine("CameraSafety");
			iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", new Vector3(transform.parent.position.x, transform.parent.position.y, Camera.main.transform.position.z), "time", 1f, "name", "CamMove"));
			yield return new WaitForSeconds(1.5f);
			StopCoroutine("CameraSafety");
			bossLabelOut.Play();
		}

		MasterAudio.PlaySoundAndForget(sounds.bossDropSound);

		shadow.SetActive(true);
		iTween.ScaleFrom(shadow, Vector3.zero, 0.5f);
		sr.enabled = true;
		sr.color = Color.white;
		DLog.Log("Dropping boss", Color.yellow);
		// Tweens the sprite's local position to zero over dropTime, so it falls onto the parent's
		// position.
		iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "time", dropTime, "islocal", true));
		StartCoroutine(DropBreaker(dropTime));
		yield return new WaitForSeconds(dropTime);


		anim.SetTrigger("Land");
		cir2d.enabled = true;	

		Hashtable ht = new Hashtable();
		ht.Add("x", 0.25f);
		ht.Add("y", 0.25f);
		ht.Add("time", camShakeTime);
		MasterAudio.PlaySoundAndForget(sounds.bossLandSound);
		iTween.ShakePosition(Camera.main.gameObject, ht);


		PoolBoss.SpawnInPool(spawnFX.transform, transform.position + fxOffset, Quaternion.identity);
		// Disabled after landing, so this trigger is active only during the fall.
		trigger2d.enabled = false;
		yield return new WaitForSeconds(waitB4Spawn);


		MasterAudio.PlaySoundAndForget(sounds.bossAnnounceSound);
		yield return new WaitForSeconds(0.5f);
		if(!AppOptions.endless)
		{
			plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
			MasterAudio.StartPlaylist("Slime Playlist");
			DLog.Log("Volumes after- PlayMaster: " + MasterAudio.PlaylistMasterVolume + " MasterVolume: " + MasterAudio.MasterVolumeLevel + " PLC_volume: " + plc._playlistVolume + " PLC volume: " + plc.PlaylistVolume);
			gm.swarmLabelUp = false;

			if(weaponBox != null)
			{
				weaponBox.enabled = true;
			}
			else
			{
				weaponCirc.enabled = true;
			}


			if(preserveGodMode == false)
			{
				AppOptions.isGodMode = false;
			}
		}

		// Player control, camera tracking, engagement and vulnerability come back only after the
		// first sub-slime wave and the camera's return pan.
		yield return StartCoroutine(SpawnSubSlimes());
		StartCoroutine("CameraSafety");
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", new Vector3(player.position.x, player.position.y, Camera.main.transform.position.z), "time", 1f, "name", "CamMove"));
		yield return new WaitForSeconds(1.25f);
		StopCoroutine("CameraSafety");
		pc.controlsEnabled = true;
		follow.tracking = true;
		EnemySpawner.okToEngage = true;
		bsColl.isInvulnerable = false;
		StartCoroutine(JumpNowInitial());


	}


	/// <summary>
	/// Final-level version of the intro: the boss drops at a fixed point under the FinalCam object,
	/// then the lich and knight bosses are spawned one after another, each waited on until it
	/// reports spawnDone, before the first sub-slime wave.
	/// </summary>
	IEnumerator FinalBossIntro()
	{
		MasterAudio.FadeAllPlaylistsToVolume(0.0f, 1.0f);
		Transform camPoint = GameObject.FindGameObjectWithTag("FinalCam").transform;
		Transform dropPoint = camPoint.Find("SlimePoint");
		Transform lichPoint = camPoint.Find("LichPoint");
		Transform knightPoint = camPoint.Find("KnightPoint");
		bsColl.isInvulnerable = true;
		yield return new WaitForSeconds(2.0f);
		StartCoroutine("FinalAlarmSound");
		yield return new WaitForSeconds(2.0f);


		textStrings.TryGetValue(2630, out retrievedText);
		string introText = retrievedText;
		bossIntroLabel.Text = string.Empty;
		bossIntroLabel.IsVisible = true;
		bossIntroLabel.Opacity = 1.0f;
		StartCoroutine(Typewriter(introText));
		yield return new WaitForSeconds(3.0f);
		StopCoroutine("FinalAlarmSound");
		pc.controlsEnabled = false;
		if(weaponBox != null)
		{
			weaponBox.enabled = false;
		}
		else
		{
			weaponCirc.enabled = false;
		}
		AppOptions.isGodMode = true;
		follow.tracking = false;
		yield return new WaitForSeconds(1.0f);
		StartCoroutine("CameraSafety");
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", new Vector3(camPoint.position.x, camPoint.position.y + 0.6f, Camera.main.transform.position.z), "time", 1f, "name", "CamMove"));
		yield return new WaitForSeconds(1.0f);
		StopCoroutine("CameraSafety");
		bossLabelOut.Play();
		transform.parent.position = dropPoint.position;

		shadow.SetActive(true);
		iTween.ScaleFrom(shadow, Vector3.zero, 0.5f);
		MasterAudio.PlaySoundAndForget(sounds.bossDropSound);
		sr.enabled = true;
		sr.color = Color.white;





		sr.enabled = true;
		StartCoroutine(DropBreaker(dropTime));
		iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "time", dropTime, "islocal", true));
		yield return new WaitForSeconds(dropTime);
		cir2d.enabled = true;
		anim.SetTrigger("Land");
		cir2d.enabled = true;	



		Hashtable ht = new Hashtable();
		ht.Add("x", 0.25f);
		ht.Add("y", 0.25f);
		ht.Add("time", camShakeTime);
		MasterAudio.PlaySoundAndForget(sounds.bossLandSound);
		iTween.ShakePosition(Camera.main.gameObject, ht);


		PoolBoss.SpawnInPool(spawnFX.transform, transform.position + fxOffset, Quaternion.identity);
		trigger2d.enabled = false;
		yield return new WaitForSeconds(camShakeTime);

		MasterAudio.PlaySoundAndForget(sounds.bossAnnounceSound);
		yield return new WaitForSeconds(waitB4Spawn);
		plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
		MasterAudio.StartPlaylist("Lich Playlist");
		Transform lich = PoolBoss.SpawnInPool(bossLich, lichPoint.position, Quaternion.identity);
		// Counts the extra bosses toward the spawner's enemy total, as SpawnSubSlimes does for
		// each slime.
		spawner.enemyNumbers++;
		BossLich bossLichScript = lich.GetComponent<BossLich>();
		while(bossLichScript.spawnDone == false)
		{
			yield return null;
		}

		Transform knight = PoolBoss.SpawnInPool(bossKnight, knightPoint.position, Quaternion.identity);
		spawner.enemyNumbers++;
		BossKnight bossKnightScript = knight.GetComponent<BossKnight>();
		while(bossKnightScript.spawnDone == false)
		{
			yield return null;
		}

		yield return StartCoroutine(SpawnSubSlimes());
		yield return new WaitForSeconds(1.0f);
		follow.tracking = true;
		pc.controlsEnabled = true;
		bsColl.isInvulnerable = false;
		if(weaponBox != null)
		{
			weaponBox.enabled = true;
		}
		else
		{
			weaponCirc.enabled = true;
		}
		if(preserveGodMode == false)
		{
			AppOptions.isGodMode = false;
		}
		bsColl.isInvulnerable = false;
		StartCoroutine(JumpNowInitial());

	}

	/// <summary>
	/// Spawns slimeBreaker at the landing point three quarters of the way through the given time;
	/// with dropTime 0.5 that is after 0.375 s.
	/// </summary>
	IEnumerator DropBreaker(float dropTime)
	{
		yield return new WaitForSeconds((dropTime/4) * 3);
		PoolBoss.SpawnInPool(slimeBreaker, transform.parent.position, Quaternion.identity);
	}

	/// <summary>
	/// Polls every 0.1 s rather than every frame; it never ends by itself, so callers stop it by
	/// name after each pan.
	/// </summary>
	IEnumerator CameraSafety()
	{
		while(true)
		{

			if(Camera.main.transform.position.x >= follow.xMax || Camera.main.transform.position.x <= follow.xMin)
			{
				iTween.StopByName("CamMove");
			}
			if(Camera.main.transform.position.y >= follow.yMax || Camera.main.transform.position.y <= follow.yMin)
			{
				iTween.StopByName("CamMove");
			}
			yield return new WaitForSeconds(0.1f);
		}
	}


	/// <summary>
	/// Tries up to four spawn points per wave. Each point is checked with a tester at its jump
	/// target, and the wave ends early if the collision script reports a hit or the shared cap of
	/// 16 is reached.
	/// </summary>
	IEnumerator SpawnSubSlimes()
	{
		for(int i = 0; i < 4; i++)
		{
			if(bsColl.hit || slimesSpawned >= 16)
			{
				break;
			}
			// jumpTargs is indexed with the same counter as subSpawners, so it needs at least as
			// many entries.
			Transform tester = PoolBoss.SpawnInPool(subTester, jumpTargs[subSpawnIndex].position, Quaternion.identity);
			yield return new WaitForSeconds(0.2f);
			if(!tester.GetComponent<SpawnTester>().blocked)
			{
				MasterAudio.PlaySound3DAtTransformAndForget(sounds.subSpawnSound, transform);
				Transform dfx = PoolBoss.SpawnInPool(subSpawnFX, subSpawners[subSpawnIndex].position, Quaternion.identity);
				// Mirrors the effect horizontally for the first two spawners only.
				if(subSpawnIndex <= 1)
				{
					dfx.localScale = new Vector3(-dfx.localScale.x, dfx.localScale.y,dfx.localScale.z);
				}
				yield return new WaitForSeconds(0.25f);
				Transform slime = PoolBoss.SpawnInPool(slimeSpawn, subSpawners[subSpawnIndex].position, Quaternion.identity);
				slimesSpawned++;
				spawner.enemyNumbers++;
				slime.GetComponent<spawnedSlimeAI>().initialJumpPos = jumpTargs[subSpawnIndex].position;
			}
			// A blocked point is skipped, but the index still advances, so the next wave does not
			// retry it first.
			PoolBoss.Despawn(tester);

			subSpawnIndex++;
			if(subSpawnIndex >= subSpawners.Length)
			{
				subSpawnIndex = 0;
			}
			yield return new WaitForSeconds(waitBTSpawn);
		}
	}	

	/// <summary>
	/// Fits the text into the label by measuring it at the current scale and shrinking the scale by
	/// width or height ratio, with height taking precedence when both overflow. Example: label 200
	/// wide, text 400 wide, font 32 at scale 1 gives ratio 0.5, font 16 and scale 0.5.
	/// </summary>
	public IEnumerator TestScale (string text, dfLabel dialog) 
	{

		// Caches the starting scale per label, so repeated calls on the same label measure from
		// that scale rather than from a scale already shrunk.
		if(origTextScale == 0 || dialog != lastLabel)
		{
			origTextScale = dialog.TextScale;
		}
		else{dialog.TextScale = origTextScale;}
		dialog.IsVisible = false;
		dialog.Text = text;
		using (var renderer = dialog.obtainRenderer(false))
		{
			Vector2 stringSize = renderer.MeasureString(text).RoundToInt();
			var stringSizeNoScaling = new Vector2(stringSize.x, stringSize.y);
			var ratio = 0f;
			if(stringSizeNoScaling.x > dialog.Size.x)
			{
				ratio = dialog.Size.x / stringSizeNoScaling.x;
			}
			if(stringSizeNoScaling.y > dialog.Size.y)
			{
				ratio = dialog.Size.y / stringSizeNoScaling.y;
			}

			if(ratio != 0)
			{
				// Flooring to a whole font size and recomputing the ratio makes the final scale
				// match an integer font size.
				var newFontSize = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * ratio);
				ratio = (float)newFontSize / (dialog.Font.FontSize * dialog.TextScale);
				dialog.TextScale = dialog.TextScale * ratio;

			}
		}
		DLog.Log("Final text scale: " + dialog.TextScale);
		textScale = dialog.TextScale;
		dialog.Text = string.Empty;
		// Fixes the computed scale so the label does not rescale while the text is typed in letter
		// by letter.
		dialog.TextScaleMode = dfTextScaleMode.None;
		dialog.IsVisible = true;
		dialog.TextScale = textScale;
		yield return null;
	}
	IEnumerator Typewriter(string text)
	{
		// The text is measured and the scale fixed before typing starts; each letter then plays a
		// sound and is appended every 0.1 s.
		yield return StartCoroutine(TestScale(text, bossIntroLabel));
		foreach (char letter in text.ToCharArray()) {
			MasterAudio.PlaySoundAndForget(sounds.typewriterSound);
			bossIntroLabel.Text += letter;
			yield return new WaitForSeconds(0.1f);
		}
		yield return null;
	}

	/// <summary>
	/// Main attack loop. Each pass waits vulnTime, or no time after a hit, then jumps above the
	/// player, hovers for airTime, shows the warning for warnTime, drops and spawns a wave. It
	/// exits when health reports death, and is stopped by StopAllCoroutines in Damage and
	/// CheckForDeath.
	/// </summary>
	IEnumerator JumpNowInitial()
	{
		while(true)
		{
			if(healthscript.dead)
			{
				yield break;
			}
			if(fromHit)
			{
				DLog.Log("From hit");
				fromHit = false;

			}
			else
			{
				DLog.Log("Waiting for vulnTime");
				yield return new WaitForSeconds(vulnTime);
			}
			curTime = 0;


			MasterAudio.PlaySound3DAtTransformAndForget(sounds.jumpSound, null);
			anim.SetTrigger("JumpNow");
			yield return new WaitForSeconds(jumpHoldTime);
			// Must come before SampleParabola, which tweens to the newPos stored here.
			ChangePosition();
			cir2d.enabled = false;

			yield return StartCoroutine(SampleParabola());
			// Snaps the sprite back to its raised offset under the root; the shadow was shrunk to
			// zero by SampleParabola and stays invisible until Drop scales it back up.
			transform.localPosition = origSpritePos;
			shadow.transform.localPosition = origShadowPos;

			// Moves the root onto the player every frame, so the raised sprite and the hidden
			// shadow hover over the player until the drop.
			StartCoroutine("TrackPosition");
			yield return new WaitForSeconds(airTime);
			StopCoroutine("TrackPosition");
			transform.localPosition = origSpritePos;
			shadow.transform.localPosition = origShadowPos;
			yield return new WaitForEndOfFrame();
			warningSprite.enabled = true;
			StartCoroutine("WarnSound");
			yield return new WaitForSeconds(warnTime);

			yield return StartCoroutine(Drop());
			anim.SetBool("Idle", true);
			yield return StartCoroutine(SpawnSubSlimes());

			yield return new WaitForSeconds(0.1f);
			anim.SetBool("Idle", false);


		}
	}

	/// <summary>
	/// Makes the boss invulnerable while falling. The warning and its sound stop halfway through
	/// the fall, and the slime breaker is spawned three quarters into the second half; with
	/// dropTime 0.5 that is 0.25 plus 0.1875 s.
	/// </summary>
	IEnumerator Drop()
	{
		// Freezes the root, so the landing happens where the player was when the hover ended.
		StopCoroutine("TrackPosition");
		bsColl.isInvulnerable = true;
		MasterAudio.PlaySoundAndForget(sounds.bossDropSound);
		anim.SetTrigger("Drop");
		iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "time", dropTime, "islocal", true));
		iTween.ScaleTo(shadow, Vector3.one, jumpTime/1.5f);
		yield return new WaitForSeconds(dropTime/2.0f);
		if(warningSprite.enabled)
		{
			warningSprite.enabled = false;
		}
		StopCoroutine("WarnSound");
		StartCoroutine(DropBreaker(dropTime/2));
		yield return new WaitForSeconds(dropTime/2.0f);
		anim.SetTrigger("Land");
		cir2d.enabled = true;	

		Hashtable ht = new Hashtable();
		ht.Add("x", 0.25f);
		ht.Add("y", 0.25f);
		ht.Add("time", camShakeTime);
		DLog.Log("Shaking camera");
		MasterAudio.PlaySoundAndForget(sounds.bossLandSound);
		PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);
		trigger2d.enabled = false;
		yield return new WaitForSeconds(camShakeTime);


		// Turns player control back on; the intros turn it off while they run.
		pc.controlsEnabled = true;
		bsColl.isInvulnerable = false;
		yield return new WaitForSeconds(0.5f);
		bsColl.isInvulnerable = false;

	}

	IEnumerator TrackPosition()
	{
		while(true)
		{

			rootSprite.position = player.position;
			yield return null;
		}
	}

	void ChangePosition()
	{
		startPos = transform.position;
		// The target keeps the sprite's own local z rather than the player's z, so only x and y
		// follow the player.
		newPos = new Vector3(player.position.x, player.position.y + jumpHeight, transform.localPosition.z);


	}

	/// <summary>
	/// Tweens the sprite in world space to newPos while the shadow slides to the player and shrinks
	/// to zero, then waits jumpTime. When health reports death it does nothing and ends at once.
	/// </summary>
	IEnumerator SampleParabola()
	{
		curTime = 0;
		if(!healthscript.dead)
		{


			iTween.MoveTo(gameObject, iTween.Hash("position", newPos, "time", jumpTime, "islocal", false));
			iTween.MoveTo(shadow, player.position, jumpTime);
			iTween.ScaleTo(shadow, Vector3.zero, jumpTime);
			yield return new WaitForSeconds(jumpTime);
		}



	}
	/// <summary>
	/// Death sequence. It spawns the chest, starts the flash and explosion loops, and fades the
	/// sprite over 4 s; the end of that fade calls FadeDone, which ends both loops and despawns.
	/// </summary>
	IEnumerator PlayOnce(string dead)
	{
		MasterAudio.FadeAllPlaylistsToVolume(0.0f, 1.0f);

		if(AppOptions.endless)
		{
			endSpawner.bossCount--;
			endSpawner.bossSpawns.Remove(1);
			DLog.Log("Engaging bullettime");
			BulletTime.engageBT = true;
			endSpawner.StopBossSoundtrack();
		}
		cir2d.enabled = false;
		Transform bossChest = PoolBoss.SpawnInPool(chestPrefab, transform.parent.position, Quaternion.identity);
		spawner.bossChest = bossChest;
		bossChest.GetComponent<SpriteRenderer>().color = Color.white;
		iTween.StopByName(sr.gameObject, "RepeatFlash");
		DLog.Log("Dying");
		anim.SetBool("Idle", false);
		anim.SetTrigger("Hit");
		StartCoroutine(Flash());
		StartCoroutine(Explode());
		iTween.StopByName(sr.gameObject, "RepeatFlash");
		DLog.Log("Starting Fade");
		iTween.FadeTo(gameObject, iTween.Hash( "alpha", 0f, "time", 4.0f, "oncompletetarget", gameObject, "oncomplete", "FadeDone", name, "FadeOut"));
		iTween.FadeTo(shadow , 0, 5.0f);






		yield return new WaitForSeconds(1.0f);
		MasterAudio.StopAllPlaylists();
		// On regular levels, each object tagged Enemy that has a Damage component receives 10
		// damage; in endless mode or on the final level, the music is reset instead.
		if(!AppOptions.endless && !spawner.finalLevel)
		{
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
			DLog.Log("Enemies.length: " + enemies.Length);
			for(int i = 0; i < enemies.Length; i++)
			{
				DLog.Log("Enemies loop: " + i);
				DLog.Log("Enemies name: " + enemies[i].gameObject.name);

				Damage d = enemies[i].GetComponent<Damage>();
				if(d !=null)
				{
					enemies[i].GetComponent<Damage>().ReceiveDamage(10, false);
				}
			}
		}
		else
		{
			GameObject.FindGameObjectWithTag("Scripts2").GetComponent<TileFadeOut>().ResetMusic();
		}

	}

	void RemoveDead()
	{
		DLog.Log("Trying to destroy");
		anim.StopPlayback();
		PoolBoss.Despawn(transform.parent);
	}

	/// <summary>
	/// Applies damage and checks for death first, so a killing hit gets no hit reaction. A
	/// surviving hit stops all coroutines, which also ends the jump loop, the warning tracker and
	/// any drop in progress, then restarts the loop after timeAfterHit.
	/// </summary>
	public void Damage(int dmg)
	{
		healthscript.Damage(dmg);
		CheckForDeath();
		if(healthscript.hp <= levelHealth)
		{
			Aggression();
			levelHealth -= healthInterval;
		}
		if(!healthscript.dead)
		{
			MasterAudio.PlaySoundAndForget(sounds.damageSound);
			anim.SetBool("Idle", false);
			anim.SetTrigger("Hit");
			StopAllCoroutines();
			fromHit = true;
			bsColl.isInvulnerable = true;
			// Clears the hit flag so the next SpawnSubSlimes wave is not cut short by this hit.
			bsColl.hit = false;
			StartCoroutine(AfterHit());

		}

	}

	IEnumerator AfterHit()
	{
		yield return new WaitForSeconds(timeAfterHit);
		StartCoroutine(JumpNowInitial());
	}
	public void DisableAfterAnim()
	{
		sr.enabled = false;

	}

	void CheckForDeath()
	{
		// The deathChecked guard keeps the death sequence from starting twice when later hits
		// arrive on a dead boss.
		if(healthscript.dead && !deathChecked)
		{
			deathChecked = true;


			MasterAudio.PlaySound3DAtTransformAndForget(sounds.deathSound, transform);
			events.BossKilled(1, transform.position);
			// Reports an extra ability kill when the killing hit came from an ability or happened
			// while the player was dashing.
			if(hitAbility.hitByAbility || PlayerControl.isDashing)
			{
				events.AbilityKill();
			}
			StopAllCoroutines();
			StartCoroutine(PlayOnce("Death"));
		}
	}

	IEnumerator Flash()
	{
		DLog.Log("Slime Boss flashing");
		while(!spriteDead)
		{
			sr.enabled = false;
			yield return new WaitForSeconds(flashTime);
			sr.enabled = true;
			yield return new WaitForSeconds(solidTime);
		}
	}
	IEnumerator Explode()
	{
		DLog.Log("Slime Boss exploding");
		while(!spriteDead)
		{
			MasterAudio.PlaySoundAndForget(sounds.bossExplodeSound);
			PoolBoss.SpawnInPool(deathFX, subSpawners[Random.Range(0, subSpawners.Length)].position, Quaternion.identity);
			yield return new WaitForSeconds(explodeTime);
		}
	}
	public void FadeDone()
	{
		spriteDead = true;

		PoolBoss.Despawn(transform.parent);
		DLog.Log("Done and despawned");
	}

	/// <summary>
	/// Each call shortens vulnTime, warnTime and timeAfterHit by 15% and dropTime by 10%, so the
	/// cuts compound. Example: vulnTime 2.0 becomes 1.7, then 1.445.
	/// </summary>
	public void Aggression()
	{
		DLog.Log("Increasing aggression");
		vulnTime = vulnTime - (vulnTime * 0.15f);
		warnTime = warnTime - (warnTime * 0.15f);
		timeAfterHit = timeAfterHit - (timeAfterHit * 0.15f);
		dropTime = dropTime - (dropTime *0.1f);

	}
	/// <summary>
	/// Walks from the last element down to index 1, swapping each element with a random index from
	/// 0 to i minus 1, since Unity's integer Random.Range excludes its upper bound.
	/// </summary>
	void ShuffleArray<Vector3>(Vector3[] arr)
	{
		for(int i = arr.Length - 1; i > 0; i--)
		{
			int randomIndex = Random.Range(0, i);
			Vector3 temp = arr[i];
			arr[i] = arr[randomIndex];
			arr[randomIndex] = temp;
		}
	}

	/// <summary>
	/// Repeats until stopped by name. The intros start and stop it as a string-named coroutine so
	/// StopCoroutine can find it.
	/// </summary>
	IEnumerator AlarmSound()
	{
		while(true)
		{
			MasterAudio.PlaySoundAndForget(sounds.bossAlarmSound);
			yield return new WaitForSeconds(alarmWait);
		}
	}

	IEnumerator FinalAlarmSound()
	{
		while(true)
		{
			MasterAudio.PlaySoundAndForget(sounds.finalAlarm);
			yield return new WaitForSeconds(alarmWait2);
		}
	}
	/// <summary>
	/// Uses alarmWait as its repeat interval. Drop stops it halfway through the fall.
	/// </summary>
	IEnumerator WarnSound()
	{
		while(true)
		{
			MasterAudio.PlaySoundAndForget(sounds.warnSound);
			yield return new WaitForSeconds(alarmWait);
		}

	}
}
