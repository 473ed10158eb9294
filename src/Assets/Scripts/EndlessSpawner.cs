/*
 * Runs endless-mode enemy spawning as a coroutine loop. Each pass picks one kind of spawn: queued
 * newly unlocked types, a boss, a surge, or normal spawns. Each enemy is placed at a point found
 * by moving a pooled tester object between spawn transforms until it is not blocked. Kill events
 * raise enemiesKilled, and once the quota is met LevelCheck starts WaitForLevelChange. That
 * advances the level, retunes wave sizes, caps, kill quota and enemy tier, and sets one-shot flags
 * (store, boss, trap, surge) that later passes consume. Start and StopAndReset set the starting
 * state and StartEndless launches the loop; a death event stops every coroutine until a soft
 * respawn runs StartEndless again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class EndlessSpawner : MonoBehaviour {
	public bool enableSpawning = true;

	/// <summary>
	/// Current level, starting at 1. WaitForLevelChange increments it and StopAndReset sets it back
	/// to 1; most difficulty thresholds below compare against it.
	/// </summary>
	public int levelNumber = 1;
    public int worldToStartWith = 1;
	public bool resetLevels = true;

	public int changeLevelTime = 5;
	public LevelLabel levelLabel;
	/// <summary>
	/// When above zero, EndlessRound replays hijackLevel - 1 level changes before spawning
	/// anything. StartEndless sets it to 15 in mode 3 and to 0 otherwise.
	/// </summary>
	public int hijackLevel;
	public float safetyWait = 5f;
    
	/// <summary>
	/// Base delay between spawns. Each level change cuts it by 10%, so 3 becomes 2.7 and then 2.43.
	/// </summary>
	public float interSpawnTime = 3f;
	/// <summary>
	/// Base pause between loop passes. It is randomized by plus or minus a third at use and also
	/// shrinks 10% per level.
	/// </summary>
	public float evaluationPause = 5f;
    
	/// <summary>
	/// Kills needed to start a level change. It grows by one on even levels up to 16, and
	/// StopAndReset restores it from originalEnemiesToKill.
	/// </summary>
	public int enemiesToKill = 8;
    /// <summary>
    /// Number of distinct enemy types picked for a surge. It rises by one every 8 levels and stops
    /// at 6.
    /// </summary>
    private int surgeLevel = 2;
	public EndlessData EndlessData;
    public SpawnLevel EndlessLevel;
	public int initialWaveSize = 3;
	public float timeUntilWave = 120f;

    //changes every x levels
    public int bossEveryLevels = 6;
    public int storeEveryLevels = 3;
    public int trapsEveryLevels = 6;
    public int changeEveryLevels = 10;
    public int maxUpEveryLevels = 5;
    public int wavesStartLvl = 10;
    public int startRandWaveSize = 3;
    public Transform spawnFX;
    public Transform trapSpawner;
    public bool bLevelChanged = false;
    private float originalBossChance = .1f;
    /// <summary>
    /// Starts at 6 so the first boss roll after level 5 is not blocked by the "more than 5 rounds
    /// since last boss" test.
    /// </summary>
    private int roundsSinceBoss = 6;
    private float originalSurgeChance = .25f;

	public EnemySpawner spawner;
	public float levelTimer;

	private bool bReadyToIncrement = false;
    private bool bWaitingForKill = false;

	private bool bWaitingForPercent = false;
	private float globalTimer;

	public float closeSpawnDistance = 1;
    public float closeSpawnBossDist = 2;
    public float midSpawnDistance = 2;

	/// <summary>
	/// Live enemy count used to hold the loop. Each spawn adds one, and kill events subtract one
	/// unless they report num 9.
	/// </summary>
	public int enemyNumbers;
	/// <summary>
	/// Cap on live enemies. EndlessRound sets it to 4 on every start, it gains one every
	/// maxUpEveryLevels levels, and it is clamped at 25.
	/// </summary>
	public int maxEnemyNumber = 1;
	public bool finalLevel = false;

	public bool spawnBreak = false;

	public Transform[] safetySpawns;
	private int originalLevel = 0;

	public TileFadeOut levelChange;


	public storeTrigger store;
	public Transform firstStoreSpawn;
	public Transform firstStoreTarg;
	public Transform trapStoreTarg;

    public static bool okToEngage = false;

	private bool zeroEnemies = false;

    /// <summary>
    /// Tier from 0 to 5 that selects the weighting case in PickEnemySub. Level thresholds raise it
    /// by at most one step per level change.
    /// </summary>
    private int enemyLevel = 0;
	#region CornChip

	private int waveTime = 0;
    public bool endlessSpawn = false;
    private List<GameObject> spawnWave;
    /// <summary>
    /// True after Start or StopAndReset; it makes the first normal pass place four enemies at
    /// startPos[0..3].
    /// </summary>
    private bool firstSpawn = false;
    public Transform[] startPos;
    private bool timerStarted = false;
    public int enemiesKilled = 0;
    private int originalEnemiesToKill;

    private bool storeSpawn = false;
    public bool bossSpawn = false;
    private bool trapSpawn = false;
    private bool surgeSpawn = false;
    public bool tripSurgeSpawn = false;
    private bool changeLevel = false;
    private int lastBossLevel;
    private int waveSize;
    private bool waveSpawn = false;
    /// <summary>
    /// Level at which the last surge fired. A new surge can only roll more than 3 levels later.
    /// </summary>
    private int lastSurge = 0;
    private float timeLastWave = 0;
    public bool randomWaveSpawn = false;
    /// <summary>
    /// Enemy types unlocked so far, in fullEnemyList order starting with enemyLvl0. PickEnemySub
    /// draws from slices of it, and the later, newest entries get most of the weight.
    /// </summary>
    public List<GameObject> allowedEnemies;
    /// <summary>
    /// Newly unlocked types waiting to be spawned ahead of any random pick.
    /// </summary>
    public List<GameObject> unspawnedEnemies;
    private bool enemyPicked = false;

    public bool waitingForLevel = false;

    private GameObject lastSpawn;

    private bool pickSomethingElse = false;

    private GameObject enemy;
    /// <summary>
    /// Incremented by SpawnCheck when the current enemy equals lastSpawn; at 2, PickEnemy rerolls
    /// for a different type.
    /// </summary>
    private int sameSpawn = 0;

    /// <summary>
    /// Index in fullEnemyList of the newest unlocked type. It is also the top index whose per-type
    /// cap gets raised.
    /// </summary>
    private int enemyID = 0;

    private int randomWaveSize = 0;
    /// <summary>
    /// Per-type live caps cloned from EndlessData.maxEnemies at each loop start, so raising them
    /// never changes the array held by EndlessData.
    /// </summary>
    public int[] maxEnemiesCopy;

    bool playerDead = false;

    public float bossChance, surgeChance;

    /// <summary>
    /// Boss ids read by EndlessBossSoundtrack; values 1 to 3 select a playlist, and an empty list
    /// ends boss music in StopSoundtrack.
    /// </summary>
    public List<int> bossSpawns;
    private bool bossSoundPlaying = false;
    private PlaylistController plc;
    private TileFadeOut tileFade;

    public GameObject[] surgeEnemies;
    /// <summary>
    /// While above zero the loop spawns nothing. StopAndReset clears it.
    /// </summary>
    public int bossCount = 0;
    private bool waitingOnDeath = false;
    private bool restarting = false;

    public AchievementManager am;
    #endregion

    /// <summary>
    /// Lets a boss roll pass while a replay is active; it is set after the replay and cleared when
    /// a boss is chosen.
    /// </summary>
    bool advancedBossSkip = false;

    /// <summary>
    /// StopAllCoroutines must run before PauseSpawn starts, or the new wait would be stopped with
    /// the spawn loop, trap and music coroutines.
    /// </summary>
    void PauseSpawning()
    {
        StopAllCoroutines();

        waitingOnDeath = true;

        StartCoroutine("PauseSpawn");
    }

    /// <summary>
    /// Stopping by name only affects coroutines started by name, which is how PauseSpawning starts
    /// PauseSpawn.
    /// </summary>
    public void StopPause()
    {
        StopCoroutine("PauseSpawn");
    }

    /// <summary>
    /// Polls each frame until HandlesoftRes clears waitingOnDeath, then relaunches the loop through
    /// StartEndless. Level progress is kept, but boss and surge chances and hijackLevel are set
    /// again.
    /// </summary>
    IEnumerator PauseSpawn()
    {
        DLog.Log("Endless: Pause spawn");
        while(waitingOnDeath)
        {
            yield return null;
        }
        DLog.Log("Endless: Pause spawn done");
        restarting = true;
        StartEndless();
    }

	/// <summary>
	/// Caches the TileFadeOut and PlaylistController found by tag for music handling and replaces
	/// bossSpawns with an empty list before the loop starts.
	/// </summary>
	public void StartEndless()
    {
        DLog.Log("Start endless");
        tileFade = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<TileFadeOut>();
        plc = GameObject.FindGameObjectWithTag("PLC").GetComponent<PlaylistController>();
        bossSpawns = new List<int>();
        surgeChance = originalSurgeChance;
        bossChance = originalBossChance;
        if(AppOptions.mode == 3)
        {
            hijackLevel = 15;
        }
        else
        {
            hijackLevel = 0;
        }
        StartCoroutine(EndlessRound());
	}

	IEnumerator EndlessRound()
    {
        waitingForLevel = false;
        // Cloned on every start, so per-type caps raised by earlier level changes go back to the
        // EndlessData values after a restart.
        maxEnemiesCopy = (int[])EndlessData.maxEnemies.Clone();
        maxEnemyNumber = 4;
        DLog.Log("Starting endless rounds");

        if(hijackLevel > 0)
        {
            DLog.Log("Levels are hijacked, about to for loop");
            // Forcing enemiesKilled to the quota and clearing waitingForLevel lets each LevelCheck
            // start WaitForLevelChange. With hijackLevel above zero its wait loop is skipped, so
            // every level change finishes before StartCoroutine returns; hijackLevel 15 gives 14
            // passes, taking level 1 to 15.
            for(int i = hijackLevel; i > 1; i--)
            {
                DLog.Log("Level number: " + levelNumber + " and i: " + i);
                enemiesKilled = enemiesToKill;
                waitingForLevel = false;
                LevelCheck();   
            }
            DLog.Log("Marking advancedBossSkip to true");
            advancedBossSkip = true;
            // Clears any boss flag and kill count left by the replay so the first real level
            // starts from zero kills.
            bossSpawn = false;
            enemiesKilled = 0;
            if(levelNumber > 9 && AppOptions.mode != 3){
				int next = TileFadeOut.currentEnviron;
				// Rerolls until the environment differs from the current one; the int
				// Random.Range(1, 4) yields 1, 2 or 3.
				while (next == TileFadeOut.currentEnviron) {
					next = Random.Range(1, 4);
				}
				spawner.levelChange.ChangeLevelTo(next);
				// Clearing bLevelChanged holds the loop at its first check until the environment
				// change reports done.
				spawner.bLevelChanged = false;
            } 
        }
        hijackLevel = 0;
        

		while (true)
        {
			// Holds the loop while at the live cap, during a pending level change, until the
			// environment change finishes, or while a boss is alive. Holding only yields one frame
			// and then falls through to the store check and evaluation pause.
			if ( enemyNumbers >= maxEnemyNumber || waitingForLevel || !spawner.bLevelChanged || bossCount > 0)
            {
				yield return null;
			}
            else
            {
				if(waveSpawn && !bossSpawn)
                {
                    DLog.Log("Wave spawn engaged");
                    waveSpawn = false;
                    for(int i = 0; i < waveSize; i++)
                    {
                        enemy = PickEnemy();
                        Vector3 spawnPoint = Vector3.zero;
                        // Enemies carrying IsGhost use ghost spawn points; all others use a point
                        // near the player.
                        if(enemy.GetComponent<IsGhost>() == null)
                        {
                            spawnPoint = PickCloseSpawnPoint();
                        }
                        else
                        {
                            spawnPoint = PickSafeSpawnPoint(true);
                        }
                        Transform spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);
                        enemyNumbers++;
                        DLog.Log("Spawned " + spawned.name + " as a wave spawn");
                    }
                    SpawnCheck();
                }
                else if(unspawnedEnemies.Count > 0 && !bossSpawn)
                {
                    // The int range excludes its top, so waveCnt is waveSize - 1 or waveSize;
                    // waveSize 3 gives 2 or 3 copies of the first queued type.
                    int waveCnt = Random.Range(waveSize - 1, waveSize + 1);
                    DLog.Log("Spawning wave of size " + waveCnt + " based on unspawned enemies list");
                    for(int i = 0; i < waveCnt; i++)
                    {
                        //Dont' decrement here to ensure full wave spawning
                        enemy = unspawnedEnemies[0];
                        Vector3 spawnPoint = Vector3.zero;
						if(enemy.GetComponent<IsGhost>() == null)
						{
							spawnPoint = PickCloseSpawnPoint();
						}
						else
						{
							spawnPoint = PickSafeSpawnPoint(true);
						}
                        Transform spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);
                        enemyNumbers++;
                        DLog.Log("Spawned " + spawned.name + " as an unspawned wave");
                    }
                    SpawnCheck();
                    // Clearing drops every queued type, not only the one just spawned.
                    unspawnedEnemies.Clear();
                }
                else if(bossSpawn)
                {
                    DLog.Log("Boss spawn engaged");
                    bossSpawn = false;
                    enemy = EndlessData.bossList[0];
					// The first boss is always bossList[0].
					Vector3 spawnPoint = PickMidSpawnPoint();
					Transform spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);

                    // Above level 19 a second random boss spawns with roughly a two-in-three
                    // chance, and above level 39 another always follows, for up to three bosses.
                    if(levelNumber > 19 && Random.Range(0f, 1f) > .33f)
                    {
                        bossSpawn = false;
                        enemy = EndlessData.bossList[Random.Range(0, EndlessData.bossList.Count)];
                        spawnPoint = PickMidSpawnPoint();
                        spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);
                    }

                    if(levelNumber > 39)
                    {
                        bossSpawn = false;
                        enemy = EndlessData.bossList[Random.Range(0, EndlessData.bossList.Count)];
                        spawnPoint = PickMidSpawnPoint();
                        spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);
                    }
				}
                else if(surgeSpawn)
                {
                    DLog.Log("surge spawn engaged");
                    surgeSpawn = false;
                    // Picks surgeLevel types through PickEnemy, which drains the unspawned queue
                    // first, then spawns floor(waveSize * 2 / surgeLevel) of each. With waveSize 4
                    // and surgeLevel 3 that is 8 / 3 = 2 each, 6 in total.
                    surgeEnemies = new GameObject[surgeLevel];
                    for(int i = 0; i < surgeEnemies.Length; i++)
                    {
                        surgeEnemies[i] = PickEnemy();
                    }
                    for(int i = 0; i < surgeEnemies.Length; i++)
                    {
                        for(int j = 0; j < Mathf.FloorToInt(waveSize * 2 / surgeLevel); j++)
                        {
                            Vector3 spawnPoint = Vector3.zero;
                            if(surgeEnemies[i].GetComponent<IsGhost>() == null)
                            {
                                spawnPoint = PickCloseSpawnPoint();
                            }
                            else
                            {
                                spawnPoint = PickSafeSpawnPoint(true);
                            }
                            Transform spawned = PoolBoss.SpawnInPool(surgeEnemies[i].transform, spawnPoint, Quaternion.identity);
                            enemyNumbers++;
                            DLog.Log("Spawned " + spawned.name + " as a wave spawn");
                            // Spacing shrinks as surgeLevel grows: 3 / 3 gives 1 second. The live
                            // cap is not rechecked between these spawns, so a surge can take
                            // enemyNumbers past maxEnemyNumber.
                            yield return new WaitForSeconds(interSpawnTime / surgeLevel);
                        }
                    }
                }
				else {
                    DLog.Log("Spawning enemy normally");
					// The normal loop below runs spawnNumber + 1 times, so a cap of 4 with 2 alive
					// spawns 3.
					int spawnNumber = maxEnemyNumber - enemyNumbers;

					if (firstSpawn) {

                        // Places exactly four enemies at startPos[0] to startPos[3] regardless of
                        // the cap, so startPos needs at least four entries.
                        for(int i = 0; i <= 3;  i++)
                        {
                            enemy = PickEnemy();
                            Transform spawned = PoolBoss.SpawnInPool(enemy.transform, startPos[i].position, Quaternion.identity);
                            enemyNumbers += 1;
						}
                        SpawnCheck();
					}
                    else if((Random.Range(0, 5) == 1 && levelNumber > 9) || randomWaveSpawn)
                    {
                        randomWaveSpawn = false;
                        DLog.Log("Random wave spawn");
                        enemy = PickEnemy();
                        if(enemy.GetComponent<IsGhost>() == null)
                        {
                            // The upper bound is rerolled on every check as randomWaveSize - 1 or
                            // randomWaveSize, so the copy count varies within that range.
                            for(int i = 0; i <= Random.Range(randomWaveSize - 1, randomWaveSize + 1); i++)
                            {
                                Vector3 spawnPoint = PickCloseSpawnPoint();
                                Transform spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);
                                enemyNumbers++;
                                DLog.Log("Spawning " + spawned.name + " from random wave");
                            }
                            SpawnCheck();
                        }
                        else
                        {
                            // A ghost pick spawns enemyLevel + 2 copies at ghost points, for
                            // example 5 at tier 3.
                            for(int i = 0; i <= enemyLevel + 1; i++)
                            {
                                Vector3 spawnPoint = PickSafeSpawnPoint(true);
                                Transform spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);
                                DLog.Log("Spawned " + spawned.name + " as a ghost");
                                enemyNumbers += 1;
                            }
                            SpawnCheck();
                        }
                    }
					else {

						for (int i = 0; i <= spawnNumber; i++) {
							enemy = PickEnemy();
                            
                            SpawnCheck();
                            
							Vector3 spawnPoint = PickSafeSpawnPoint(enemy.GetComponent<IsGhost>() != null ? true : false);
							Transform spawned = PoolBoss.SpawnInPool(enemy.transform, spawnPoint, Quaternion.identity);
							enemyNumbers += 1;

							// randWait is 1, 2 or 3, so the wait is interSpawnTime, two thirds of
							// it, or four thirds of it: 3, 2 or 4 seconds for a base of 3.
							int randWait = Random.Range (1, 4);

							if (randWait == 1) {
								yield return new WaitForSeconds (interSpawnTime);
							}

							if (randWait == 2) {
								yield return new WaitForSeconds (interSpawnTime - interSpawnTime / 3);
							}

							if (randWait == 3) {
								yield return new WaitForSeconds (interSpawnTime + interSpawnTime / 3);
							}
						}
					}

				
					// The trap flag is consumed only on a normal pass and is left set while
					// tripSurgeSpawn is true. The environment picks the tag of a random trap
					// group, and TrapSpawner runs as a separate coroutine.
					if (trapSpawn && !tripSurgeSpawn) {
                        DLog.Log("Trap spawn engaged");
						trapSpawn = false;

						switch (TileFadeOut.currentEnviron) {
							case 1:
								StartCoroutine(TrapSpawner(EndlessData.forestTraps[Random.Range(0, EndlessData.forestTraps.Count)]));
								break;

							case 2:
                            StartCoroutine(TrapSpawner(EndlessData.townTraps[Random.Range(0, EndlessData.townTraps.Count)]));
								break;

							case 3:
                                StartCoroutine(TrapSpawner(EndlessData.dungeonTraps[Random.Range(0, EndlessData.dungeonTraps.Count)]));
								break;

							case 4:
                                StartCoroutine(TrapSpawner(EndlessData.throneTraps[Random.Range(0, EndlessData.throneTraps.Count)]));
								break;     

						}

					}
					firstSpawn = false;
					// Normal passes wait interSpawnTime here on top of the evaluation pause below.
					yield return new WaitForSeconds (interSpawnTime);
				}
            }

			// Sits outside the hold check, so a pending store spawns even while the loop is held.
			// It walks from a random start transform toward a random end transform of the current
			// environment.
			if (storeSpawn) {
                DLog.Log("Spawning store");
				storeSpawn = false;

				Transform storeSpawned = PoolBoss.SpawnInPool (EndlessData.storeNPC.transform,
					                         spawner.storeSpawnerStarts [Random.Range (0, spawner.storeSpawnerStarts.Length)].position,
					                         Quaternion.identity);
				storeSpawned.GetComponent<TargetMod> ().target = 
					spawner.storeSpawnerEnds [Random.Range (0, spawner.storeSpawnerEnds.Length)];
			}

			// The float range includes both ends, so a pause of 5 gives a wait between about 3.33
			// and 6.67 seconds.
			yield return new WaitForSeconds (Random.Range(evaluationPause - evaluationPause / 3, 
				evaluationPause + evaluationPause / 3));
        }
	}

    /// <summary>
    /// Only counts repeats; PickEnemy reads and resets the counter.
    /// </summary>
    private void SpawnCheck()
    {
        if(enemy == lastSpawn)
        {
            sameSpawn++;
        }
    }
    void LevelCheck()
    {
        DLog.Log("EndlessSpawner: LevelCheck() start");
        // Runs on each counted kill and during the replay. A level change starts only when the
        // quota is met, none is pending, and the player is not dead.
        if (enemiesKilled >= enemiesToKill && !waitingForLevel && !playerDead)
        {
            StartCoroutine(WaitForLevelChange());
        }
        DLog.Log("EndlessSpawner: LevelCheck() end");
    }
    /// <summary>
    /// Setting waitingForLevel blocks duplicate starts and holds the spawn loop. Outside a replay
    /// it waits until 0 &lt; enemyNumbers &lt; floor(maxEnemyNumber / 2); with a cap of 5 that
    /// means exactly one enemy left alive.
    /// </summary>
    IEnumerator WaitForLevelChange()
    {
        DLog.Log("EndlessSpawner: Setting waiting for level to true");
        waitingForLevel = true;
        while ((enemyNumbers >= Mathf.FloorToInt(maxEnemyNumber / 2) || enemyNumbers == 0) && hijackLevel == 0)
        {
            DLog.Log("Enemy numbers: " + enemyNumbers + " needs to be less or equal to: " + Mathf.FloorToInt(maxEnemyNumber / 2) );
            yield return null;
        }
        DLog.Log("EndlessSpawner: Updating level. Current level: " + levelNumber);
        // The label is given the new number before levelNumber itself is incremented.
        spawner.levelLabel.UpdateLevel(levelNumber + 1, false, true);
        levelNumber++;
        am.EndlessCheevos(levelNumber);
        evaluationPause -= evaluationPause * 0.1f;
        interSpawnTime -= interSpawnTime * 0.1f;

        enemiesKilled = 0;

        // On odd levels from 3, raises the per-type cap of every unlocked index from 0 to enemyID,
        // then unlocks the next fullEnemyList entry into both lists. At level 3, index 0's cap
        // rises and index 1 unlocks. Caps keep rising after the list is exhausted.
        if(levelNumber > 2 && levelNumber % 2 == 1)
        {
            for(int i = enemyID; i >= 0; i--)
            {
                maxEnemiesCopy[i]++;
            }
            if(enemyID < (EndlessData.fullEnemyList.Count - 1))
            {
                enemyID++;
                DLog.Log("Enemy id: " + enemyID + " List count: " + EndlessData.fullEnemyList.Count);
                allowedEnemies.Add(EndlessData.fullEnemyList[enemyID]);
                unspawnedEnemies.Add(EndlessData.fullEnemyList[enemyID]);
            }
        }
        // The else-if chain moves at most one tier per level change, at levels 3, 4, 10, 20 and
        // 30. Tiers 2 to 5 each also add one to waveSize.
        if (levelNumber > 2 && enemyLevel == 0)
        {
            DLog.Log("Bumping enemy level to 1");
            enemyLevel = 1;
        }
        else if (levelNumber > 3 && enemyLevel == 1)
        {
            DLog.Log("Bumping enemy level to 2");
            enemyLevel = 2;
            waveSize += 1;
        }
        else if((levelNumber > 9 && enemyLevel == 2))
        {
            DLog.Log("Bumping enemy level to 3");
            enemyLevel = 3;
            waveSize += 1;
        }
        else if(levelNumber > 19 && enemyLevel == 3)
        {
            DLog.Log("Bumping enemy level to 4");
            enemyLevel = 4;
            waveSize += 1;
        }
        else if(levelNumber > 29 && enemyLevel == 4)
        {
            DLog.Log("Bumping enemy level to 5");
            enemyLevel = 5;
            waveSize += 1;
        }
        if (levelNumber > 0 && levelNumber % 8 == 0)
        {
            if(surgeLevel < 6)
            {
                surgeLevel++;
            }
        }
        if(waveSize > 10)
        {
            waveSize = 10;
        }
        // Both branches add one, so the quota grows on every even level. From 8 it reaches the cap
        // of 16 at level 16.
        if (levelNumber > 10 && levelNumber % 4 == 0)
        {
            enemiesToKill += 1;
        }
        else if (levelNumber % 2 == 0)
        {
            enemiesToKill += 1;
        }

        if(enemiesToKill > 16)
        {
            enemiesToKill = 16; 
        }

        if (levelNumber > 0 && levelNumber % maxUpEveryLevels == 0)
		{
			maxEnemyNumber += 1;
		}
        if(maxEnemyNumber > 25)
        {
            maxEnemyNumber = 25;
        }
        if (levelNumber > 0 && levelNumber % storeEveryLevels == 0)
        {
            storeSpawn = true;
        }
        DLog.Log("advancedBossSkip is: " + advancedBossSkip);
        // Needs level above 5, more than 5 level changes since the last boss, and a roll at or
        // below bossChance, and no replay in progress unless advancedBossSkip is set. After a
        // boss, six failed checks take roundsSinceBoss to 6 and bossChance to 0.7, so the seventh
        // level has a 70% roll.
        if(levelNumber > 5 && roundsSinceBoss > 5 && Random.Range(0f, 1f) <= bossChance && (advancedBossSkip || hijackLevel == 0))
        {
            DLog.Log("Setting boss to true", Color.magenta);
            bossSpawn = true;
            roundsSinceBoss = 0;
            advancedBossSkip = false;
            bossChance = originalBossChance;
        }
        else
        {
            roundsSinceBoss++;
            DLog.Log("incrementing boss chance");
            bossChance += .1f;
        }
        if (levelNumber > 10 && levelNumber % trapsEveryLevels == 0)
        {
            trapSpawn = true;
        }
        if(levelNumber > wavesStartLvl && levelNumber % 2 == 0)
        {
            randomWaveSize++;
        }
        if(randomWaveSize > 10)
        {
            randomWaveSize = 10;
        }
        // A surge rolls only after level 5, with no boss or wave pending, and more than 3 levels
        // after the last surge. A miss adds 0.15; a hit does not lower surgeChance, which stays
        // raised until StartEndless or StopAndReset.
        if(levelNumber > 5 && !bossSpawn && !waveSpawn && (levelNumber - lastSurge) > 3)
        {
            DLog.Log("SURGE spawn", Color.magenta);
            float surge = Random.Range(0f, 1f);
            if(surge <= surgeChance)
            {
                DLog.Log("SURGE spawn", Color.magenta);
                surgeSpawn = true;
                lastSurge = levelNumber;
            }
            else
            {
                surgeChance += .15f;
            }
        }
        // Skipped during a replay so the environment does not cycle through every skipped
        // multiple.
        if (levelNumber > 0 && levelNumber % changeEveryLevels == 0)
		{
            if(hijackLevel == 0)
            {
                int next = TileFadeOut.currentEnviron;
                while (next == TileFadeOut.currentEnviron)
                {
                    next = Random.Range(1, 4);
                }
                spawner.levelChange.ChangeLevelTo(next);
                spawner.bLevelChanged = false;
			}
        }
        waitingForLevel = false;
    }
    /// <summary>
    /// Queued unlocks are returned first and removed from the queue. Otherwise a third repeat of
    /// lastSpawn forces a reroll until a different type comes up. this.gameObject is only a
    /// placeholder before a pick.
    /// </summary>
    GameObject PickEnemy()
    {
        GameObject selection = this.gameObject;

        if(unspawnedEnemies.Count > 0)
        {
            //Spawn all unspawned enemies first
            selection = unspawnedEnemies[0];
            unspawnedEnemies.Remove(selection);
            return selection;
        }

        if (sameSpawn >= 2)
        {
            DLog.Log("Same spawned too many times");
            int iters = 0;
            while (selection == lastSpawn || iters >= 25)
            {
                selection = PickEnemySub();
            }
            sameSpawn = 0;
        }
        else
        {
            selection = PickEnemySub();
        }

        return selection;
    }

    /// <summary>
    /// Tier 0 always returns enemyLvl0. Higher tiers weight the newest slice of allowedEnemies: at
    /// tier 1 with 4 types, 75% pick index 2 or 3 and 25% pick index 0 or 1. Tier 2 with fewer than
    /// 3 types always takes the last one.
    /// </summary>
    GameObject PickEnemySub()
    {
        GameObject selection = this.gameObject;
        float rand = Random.Range(0f, 1f);
        switch(enemyLevel)
        {
            case 0:
                selection = EndlessData.enemyLvl0;
                break;
            case 1:
                if(rand <= .75f)
                {
                    if(allowedEnemies.Count < 2)
                    {
                        selection = allowedEnemies[0];
                    }
                    else
                    { 
                        selection = allowedEnemies[Random.Range(allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 2), allowedEnemies.Count)];
                    }
                }
                else
                {
                    if(allowedEnemies.Count < 2)
                    {
                        selection = allowedEnemies[0];
                    }
                    else
                    {
                        selection = allowedEnemies[Random.Range(0, Mathf.FloorToInt(allowedEnemies.Count / 2))];
                    }
                }
                break;
            case 2:
                if(rand <= .7f)
                {
                    if(allowedEnemies.Count < 3)
                    {
                        selection = allowedEnemies[allowedEnemies.Count - 1];
                    }
                    else
                    {
                        // With 6 types: 70% land on index 4 or 5, 20% on 2 or 3, and 10% on 0 or
                        // 1.
                        selection = allowedEnemies[Random.Range(allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 3), allowedEnemies.Count)];
                    }
                }
                else if(rand > .7f && rand <= .9f)
                {
                    if(allowedEnemies.Count < 3)
                    {
                        selection = allowedEnemies[allowedEnemies.Count - 1];
                    }
                    else
                    {
                        selection = allowedEnemies[Random.Range(Mathf.FloorToInt(allowedEnemies.Count / 3),
                            allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 3))];
                    }
                }
                else
                {
                    if(allowedEnemies.Count < 3)
                    {
                        selection = allowedEnemies[allowedEnemies.Count - 1];
                    }
                    else
                    {
                        selection = allowedEnemies[Random.Range(0,
                            Mathf.FloorToInt(allowedEnemies.Count / 3))];
                    }
                }
                break;
            case 3:
                if(rand <= .7f)
                {
                    // With 8 types: 70% pick 6 or 7, 15% pick 4 or 5, 10% pick 2 or 3, and 5% pick
                    // 0 or 1.
                    selection = allowedEnemies[Random.Range(allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 4), 
                        allowedEnemies.Count)];
                }
                else if(rand > .7f && rand <= .85f)
                {
                    selection = allowedEnemies[Random.Range(Mathf.FloorToInt(allowedEnemies.Count / 4) * 2, 
                        allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 4))];

                }
                else if(rand > .85f && rand <= .95f)
                {
                    selection = allowedEnemies[Random.Range(Mathf.FloorToInt(allowedEnemies.Count / 4), 
                        allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 4) * 2)];

                }
                else
                {
                    selection = allowedEnemies[Random.Range(0, allowedEnemies.Count / 4)];
                }
                break;
            case 4:
				if(rand <= .7f)
				{
					// With 10 types: 70% pick 8 or 9, 15% pick 5 to 9, 10% pick 2 to 7, and 5%
					// pick 0 or 1.
					selection = allowedEnemies[Random.Range(allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 5), 
						allowedEnemies.Count)];
				}
				else if(rand > .7f && rand <= .85f)
				{
					selection = allowedEnemies[Random.Range(Mathf.FloorToInt(allowedEnemies.Count / 2), 
                        allowedEnemies.Count)];

				}
				else if(rand > .85f && rand <= .95f)
				{
					selection = allowedEnemies[Random.Range(Mathf.FloorToInt(allowedEnemies.Count / 5), 
						allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 5))];

				}
				else
				{
					selection = allowedEnemies[Random.Range(0, allowedEnemies.Count / 5)];
				}
                break;
            case 5:
				if(rand <= .7f)
				{
					// With 12 types: 70% pick 10 or 11, 15% pick 6 to 11, 10% pick 4 to 11, and 5%
					// pick any.
					selection = allowedEnemies[Random.Range(allowedEnemies.Count - Mathf.FloorToInt(allowedEnemies.Count / 6), 
						allowedEnemies.Count)];
				}
				else if(rand > .7f && rand <= .85f)
				{
					selection = allowedEnemies[Random.Range(Mathf.FloorToInt(allowedEnemies.Count / 2), 
						allowedEnemies.Count)];

				}
				else if(rand > .85f && rand <= .95f)
				{
					selection = allowedEnemies[Random.Range(Mathf.FloorToInt(allowedEnemies.Count / 3), 
						allowedEnemies.Count)];

				}
				else
				{
					selection = allowedEnemies[Random.Range(0, allowedEnemies.Count)];
				}
				break;
        }

        // Steps down to the previous type while the pick's live count is above its copied cap or
        // has reached its total limit. Index 0 is never replaced, so it is the final fallback; a
        // pick not in fullEnemyList gives -1 and skips the check.
        int idx = EndlessData.fullEnemyList.FindIndex(a => a == selection);
        while(idx > 0 && ((PoolBoss.PrefabSpawnedCount(selection.transform) > maxEnemiesCopy[idx]) ||
              (PoolBoss.PrefabSpawnedCount(selection.transform) >= EndlessData.totalEnemies[idx])))
        {
            idx--;
            selection = EndlessData.fullEnemyList[idx];
        }
    
        return selection;
    }

	/// <summary>
	/// Hooked to gameReset. It stops every coroutine first so nothing spawns during the despawn,
	/// and it restores the starting state, but it does not relaunch the loop; StartEndless has to
	/// run afterwards.
	/// </summary>
	public void StopAndReset()
    {
        enemyID = 0;
        levelNumber = 1;
        surgeChance = originalSurgeChance;
        bossChance = originalBossChance;
        roundsSinceBoss = 6;
        playerDead = false;
        randomWaveSize = startRandWaveSize;
		firstSpawn = true;
		StopAllCoroutines ();
		enemyLevel = 0;
		zeroEnemies = false;
		okToEngage = true;
		originalLevel = levelNumber;
		enemiesToKill = originalEnemiesToKill;
        enemiesKilled = 0;
		spawner.spawners = spawner.forestSpawners;
		spawner.storeSpawnerStarts = spawner.forestStoreStarts;
		spawner.storeSpawnerEnds = spawner.forestStoreEnds;
        DLog.Log("Despawning prefabs");
        // Returns every pooled prefab and deactivates every object tagged Trap, so the next run
        // starts with an empty field.
        PoolBoss.DespawnAllPrefabs();
        GameObject[] tagged = GameObject.FindGameObjectsWithTag("Trap");
        foreach (GameObject toLight in tagged)
        {
            toLight.SetActive(false);
        }
        waitingForLevel = false;
        // Set true so the restarted loop is not held waiting for an environment change.
        spawner.bLevelChanged = true;
        lastSurge = 0;
        enemyNumbers = 0;
        bossCount = 0;
        unspawnedEnemies = new List<GameObject>();
        allowedEnemies = new List<GameObject>();
        allowedEnemies.Add(EndlessData.enemyLvl0);
        surgeSpawn = false;
        bossSpawn = false;
        storeSpawn = false;
        trapSpawn = false;
        waveSpawn = false;
        waveSize = initialWaveSize;
	}
    /// <summary>
    /// The flag stops a second music coroutine from starting while one is active.
    /// </summary>
    public void PlayBossSoundtrack()
    {
        if(!bossSoundPlaying)
        {
            StartCoroutine(EndlessBossSoundtrack());
        }
    }

    IEnumerator EndlessBossSoundtrack()
    {

        bossSoundPlaying = true;
        int pick = 0;
        // bossSpawns must not be empty here, since index 0 is read when it has one entry. Ids 1 to
        // 3 fade the current playlist out over half a second, then start the matching one at the
        // saved music volume; any other id changes nothing but leaves bossSoundPlaying set.
        if(bossSpawns.Count > 1)
        {
            pick = bossSpawns[Random.Range(0, bossSpawns.Count)];
        }
        else
        {
            pick = bossSpawns[0];
        }
        //Check to see if multiple bosses are fighting at the same time and determine music to play
        if(pick == 1)
        {
            MasterAudio.FadePlaylistToVolume(0, .5f);
            yield return new WaitForSeconds(.5f);
            plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
            MasterAudio.StartPlaylist("Slime Playlist");
        }
        else if (pick == 2)
        { 
            MasterAudio.FadePlaylistToVolume(0, .5f);
            yield return new WaitForSeconds(.5f);
            plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
            MasterAudio.StartPlaylist("Knight Playlist");
        }
        else if (pick == 3)
        {
            MasterAudio.FadePlaylistToVolume(0, .5f);
            yield return new WaitForSeconds(.5f);
            plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
            MasterAudio.StartPlaylist("Lich Playlist");
        }
    }

    public void StopBossSoundtrack()
    {
        StartCoroutine(StopSoundtrack());
    }

    /// <summary>
    /// After the fade it either restarts boss music for the bosses still listed or hands music back
    /// to TileFadeOut and clears the flag so a later boss can start it again.
    /// </summary>
    IEnumerator StopSoundtrack()
    {

        MasterAudio.FadePlaylistToVolume(0f, .5f);
        yield return new WaitForSeconds(.5f);
        if(bossSpawns.Count > 0)
        {
            StartCoroutine(EndlessBossSoundtrack());
        }
        else
        {
            tileFade.ResetMusic();
            bossSoundPlaying = false;
        }
    }

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable, so a disabled spawner receives
	/// none of these events.
	/// </summary>
	void OnEnable() {
		GameEvents.monsterKilled += HandleMonsterKilled;
		GameEvents.levelChangeTo += HandleLevelChange;
		GameEvents.bossKillEvent += HandleBossKilled;
        GameEvents.playerDead += HandlePlayerDied;
		GameEvents.gameReset += StopAndReset;
        GameEvents.deathEvent += HandledeathEvent;
        GameEvents.softRes += HandlesoftRes;
	}

    

    /// <summary>
    /// Ends the PauseSpawn wait, but only in endless mode.
    /// </summary>
    void HandlesoftRes()
    {
        if(AppOptions.endless)
        {
            waitingOnDeath = false;
        }
    }

    void OnDisable() {
		GameEvents.monsterKilled -= HandleMonsterKilled;
		GameEvents.levelChangeTo -= HandleLevelChange;
		GameEvents.bossKillEvent -= HandleBossKilled;
        GameEvents.playerDead -= HandlePlayerDied;
		GameEvents.gameReset -= StopAndReset;
        GameEvents.deathEvent -= HandledeathEvent;
        GameEvents.softRes -= HandlesoftRes;
	}

    void HandledeathEvent()
    {
        if(AppOptions.endless)
        {
            PauseSpawning();
        }
    }

	/// <summary>
	/// Captures originalEnemiesToKill from the inspector value so StopAndReset can restore it. It
	/// prepares the lists and forest spawn sets but does not start spawning.
	/// </summary>
	void Start() {

        randomWaveSize = startRandWaveSize;
        unspawnedEnemies = new List<GameObject>();
        allowedEnemies = new List<GameObject>();
        allowedEnemies.Add(EndlessData.enemyLvl0);
		waveSize = initialWaveSize;
        timerStarted = false;
        enemiesKilled = 0;
        originalEnemiesToKill = enemiesToKill;
        firstSpawn = true;
		enemyLevel = 0;
		zeroEnemies = false;
		okToEngage = true;
		originalLevel = levelNumber;
		spawner.spawners = spawner.forestSpawners;
		spawner.storeSpawnerStarts = spawner.forestStoreStarts;
		spawner.storeSpawnerEnds = spawner.forestStoreEnds;

	}

    /// <summary>
    /// playerDead blocks LevelCheck until StopAndReset clears it.
    /// </summary>
    void HandlePlayerDied()
    {
        DLog.Log("Dead Player in spawner detected");
        enableSpawning = false;
        playerDead = true;
    }

	/// <summary>
	/// Moves one pooled tester between random spawn points until it is within closeSpawnDistance of
	/// the player and not blocked. After 30 retries it returns the last point tried even if it
	/// fails both tests.
	/// </summary>
	Vector3 PickCloseSpawnPoint()
    {
		var myTransform = GameObject.FindGameObjectWithTag("Player").transform;
		Vector3 success = myTransform.position;

		Vector3 currentSpawn = spawner.spawners[Random.Range(0, spawner.spawners.Length)].position;
		Transform tester = PoolBoss.SpawnInPool(spawner.spawnTester, currentSpawn, Quaternion.identity);
		PlayerSpawnTester testerScript = tester.GetComponent<PlayerSpawnTester>();
        var looper = 0;
		while (((Vector3.Distance(success, currentSpawn)) > closeSpawnDistance) || (testerScript.blocked))
		{
            
            currentSpawn = spawner.spawners[Random.Range(0, spawner.spawners.Length)].position;
			tester.position = currentSpawn;
			if (testerScript.blocked)
			{
				DLog.Log("Tester is blocked");
			}
            looper++;
            if (looper >= 30)
            {
                break;
		    }
        }
		return currentSpawn;
	}

    /// <summary>
    /// Same retry scheme as PickCloseSpawnPoint, but within midSpawnDistance; it is used for
    /// bosses.
    /// </summary>
    Vector3 PickMidSpawnPoint()
    {
		var myTransform = GameObject.FindGameObjectWithTag("Player").transform;
		Vector3 success = myTransform.position;

		Vector3 currentSpawn = spawner.spawners[Random.Range(0, spawner.spawners.Length)].position;
		Transform tester = PoolBoss.SpawnInPool(spawner.spawnTester, currentSpawn, Quaternion.identity);
		PlayerSpawnTester testerScript = tester.GetComponent<PlayerSpawnTester>();
		var looper = 0;
		while (((Vector3.Distance(success, currentSpawn)) > midSpawnDistance) || (testerScript.blocked))
		{

			currentSpawn = spawner.spawners[Random.Range(0, spawner.spawners.Length)].position;
			tester.position = currentSpawn;
			if (testerScript.blocked)
			{
				DLog.Log("Tester is blocked");
			}
			looper++;
			if (looper >= 30)
			{
				break;
			}
		}
		return currentSpawn;
    }

    /// <summary>
    /// Only checks blockage among the boss spawn points; after 30 blocked retries it falls back to
    /// a non-ghost safe point.
    /// </summary>
    Vector3 PickBossMinSpawnPoint()
    {
        Vector3 success = spawner.bossMinSpawners[Random.Range(0, spawner.bossMinSpawners.Length)].position;

        Transform tester = PoolBoss.SpawnInPool(spawner.spawnTester, success, Quaternion.identity);
        PlayerSpawnTester testerScript = tester.GetComponent<PlayerSpawnTester>();
        int looper = 0;
        while((testerScript.blocked))
        {
            success = spawner.bossMinSpawners[Random.Range(0, spawner.bossMinSpawners.Length)].position;
            tester.position = success;
            if(testerScript.blocked)
            {
                DLog.Log("Tester is blocked");
            }
            looper++;
            if (looper >= 30)
            {
                success = PickSafeSpawnPoint(false);
                break;
            }
        }
        return success;
  
    }

	/// <summary>
	/// Ignores distance to the player and only retries blocked points, up to 30 times. Ghosts draw
	/// from ghostSpawners and everything else from the current environment's spawners.
	/// </summary>
	Vector3 PickSafeSpawnPoint(bool ghost)
    {
		Vector3 success = this.spawner.spawners[Random.Range(0, spawner.spawners.Length)].position;
		if (ghost) {
			 success = spawner.ghostSpawners [Random.Range (0, spawner.ghostSpawners.Length)].position;
		}
		Transform tester = PoolBoss.SpawnInPool(spawner.spawnTester, success, Quaternion.identity);
		PlayerSpawnTester testerScript = tester.GetComponent<PlayerSpawnTester>();
        var looper = 0;
		while (testerScript.blocked)
		{
			if (!ghost) {
				success = spawner.spawners[Random.Range(0, spawner.spawners.Length)].position;
			}
			else {
				success = spawner.ghostSpawners[Random.Range (0, spawner.ghostSpawners.Length)].position;
			}
			tester.position = success;
			if (testerScript.blocked)
			{
				DLog.Log("Tester is blocked");
			}
          
            looper++;
            if (looper >= 30)
            {
                break;
            }
		}
		return success;
	}

	/// <summary>
	/// trapsObj is a tag naming the parent of a trap group. Every child is activated and enabled,
	/// but only children with a breakable script get setup, a sound, spawn FX and the 0.25 second
	/// stagger.
	/// </summary>
	IEnumerator TrapSpawner(string trapsObj) {
        DLog.Log("String: " + trapsObj);
		Transform trapParent = GameObject.FindGameObjectWithTag(trapsObj).transform;
		foreach (Transform child in trapParent) {
            DLog.Log("Trap name: " + child.name);
			child.gameObject.SetActive (true);
			child.GetComponent<TrapTimeOut> ().EnableTrap ();
            TrapBreakableScript trapScript = child.GetComponentInChildren<TrapBreakableScript>();
            if(trapScript != null)
            {
                trapScript.Setup();
                MasterAudio.PlaySound3DAtTransformAndForget(trapScript.spawnSound, null);
                PoolBoss.SpawnInPool(spawnFX, child.position, Quaternion.identity);
                yield return new WaitForSeconds(.25f);
            }
            else
            {
                DLog.LogWarning("Trapscript is null for " + child.name);
            }
		}
	}

	/// <summary>
	/// Counts levelTimer down by frame time, then sets bWaitingForKill so that the next kill sets
	/// bReadyToIncrement.
	/// </summary>
	IEnumerator Timer() {
		while (levelTimer >= 0) {
			levelTimer -= Time.deltaTime;
			yield return null;
		}

		bWaitingForKill = true;
	}

	IEnumerator IndividualTimer() {
		while (true) {
            globalTimer += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Counted only in endless mode outside the tutorial. LevelCheck runs before the decrement, so
	/// WaitForLevelChange's first synchronous check sees the count from before this kill and
	/// rechecks on the next frame.
	/// </summary>
	void HandleMonsterKilled(int num)
    {
        if (!Tutorial.inTutorial && AppOptions.endless)
        {
            enemiesKilled++;
            LevelCheck();
            if(num != 9)
            {
                enemyNumbers -= 1;
            }

            if (bWaitingForPercent)
            {
                float percent = (float)enemyNumbers / maxEnemyNumber;


            }
            else if (bWaitingForKill)
            {
                bReadyToIncrement = true;
            }
        }
	}

	/// <summary>
	/// Boss kills only adjust the live count; they add nothing to enemiesKilled and never call
	/// LevelCheck.
	/// </summary>
	void HandleBossKilled(int num, Vector3 pos)
    {
        if( num != 9)
        {
            DLog.Log("Decrementing enemies from boss");
            enemyNumbers -= 1;
        }

        if (bWaitingForPercent)
        {
			float percent = (float)enemyNumbers / maxEnemyNumber;


		}
		else if (bWaitingForKill)
        {
			bReadyToIncrement = true;
		}


	}

	/// <summary>
	/// Ids 0 to 3 swap in the spawn points and store paths of one environment; any other id leaves
	/// the current arrays in place.
	/// </summary>
	void HandleLevelChange(int id)
    {
		switch (id)
        {
			case 0:
				spawner.spawners = spawner.forestSpawners;
				spawner.storeSpawnerEnds = spawner.forestStoreEnds;
				spawner.storeSpawnerStarts = spawner.forestStoreStarts;
				break;

			case 1:
				spawner.spawners = spawner.townSpawners;
				spawner.storeSpawnerEnds = spawner.townStoreEnds;
				spawner.storeSpawnerStarts = spawner.townStoreStarts;
				break;

			case 2:
				spawner.spawners = spawner.dungeonSpawners;
				spawner.storeSpawnerEnds = spawner.dungeonStoreEnds;
				spawner.storeSpawnerStarts = spawner.dungeonStoreStarts;
				break;

			case 3:
				spawner.spawners = spawner.throneSpawners;
				spawner.storeSpawnerEnds = spawner.throneStoreEnds;
				spawner.storeSpawnerStarts = spawner.throneStoreStarts;
				break;
		}
	}
}
