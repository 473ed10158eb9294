/*
 * Runs wave-based enemy spawning by walking a list of SpawnLevel entries indexed by levelNumber.
 * Each entry either spawns a store character through SpawnStore or starts one SpawnEnemies
 * coroutine per enemy type, while Timer counts the level's wave time down. When the time runs out,
 * WaitForNextLevel waits on the kill count, a kill percentage or a level change, and then
 * StopWaveAndStartNew advances the index and starts the next entry. Game events feed kills, deaths
 * and area changes into the shared counters and flags, and an area change swaps which spawn-point
 * arrays the pickers draw from. Spawn must be called to begin, and StopAndReset returns to the
 * level captured in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class EnemySpawner : MonoBehaviour {
public LevelLabel levelLabel;
/// <summary>
/// Cleared by HandlePlayerDied and CleanUp; Spawn, StartSpawnLevel and StopWaveAndStartNew all
/// check it, so once it is false no new level starts.
/// </summary>
public bool enableSpawning= true;
public int levelNumber;
public int worldToStartWith=1;
public bool resetLevels= true;
/// <summary>
/// Seconds WaitForNextLevel pauses after the level banner before calling ChangeLevelTo, unless the
/// level sets skipLevelPause.
/// </summary>
public int changeLevelTime= 5;
/// <summary>
/// Interval between SafetyCount checks; two empty checks in a row force the next level.
/// </summary>
public float safetyWait= 5.0f;

public Transform[] forestSpawners;
public Transform[] townSpawners;
public Transform[] dungeonSpawners;
public Transform[] throneSpawners;

public Transform[] forestStoreStarts;
public Transform[] forestStoreEnds;
public Transform[] townStoreStarts;
public Transform[] townStoreEnds;
public Transform[] dungeonStoreStarts;
public Transform[] dungeonStoreEnds;
public Transform[] throneStoreStarts;
public Transform[] throneStoreEnds;

/// <summary>
/// The active area's store paths, reassigned by Start, HandleLevelChange and StopAndReset.
/// </summary>
public Transform[] storeSpawnerStarts;
public Transform[] storeSpawnerEnds;

public Transform[] spawners;

public Transform[] ghostSpawners;
/// <summary>
/// Rebuilt from MinSpawner-tagged objects each time a boss is spawned at index 0 of a spawnNearBoss
/// level.
/// </summary>
public Transform[] bossMinSpawners;

public Transform trapSpawner;

/// <summary>
/// WaitForNextLevel spins until this is true after calling ChangeLevelTo; this class only ever
/// clears it.
/// </summary>
public bool bLevelChanged= false;
public Transform spawnTester;

public List<SpawnLevel> levelObjs;
/// <summary>
/// Seconds left in the current wave, loaded from totalWaveTimeSecs; every SpawnEnemies loop quits
/// once it reaches 0.
/// </summary>
public float levelTimer;

bool bReadyToIncrement= false;
bool bWaitingForKill= false;
bool bWaitingForPercent= false;
/// <summary>
/// Accumulated by IndividualTimer; SpawnEnemies measures elapsed time as differences of this value.
/// </summary>
float globalTimer= 0f;

public float closeSpawnDistance= 20.0f;
public float closeSpawnBossDist= 15.0f;
public float midSpawnDistance= 30.0f;

public Transform spawnFX;

Transform bossRef;

public bool bTestingEnemy;
public bool bTestingCycle;
public bool bTestingGhost;
public int testIndexToStart;
public Transform[] enemiesCycle;

public Transform enemyToTest;
public int testEnemySpawnDelay;
public int testEnemyEndAfter;
public bool testKillAndRespawn;

/// <summary>
/// Live count, raised for each non-store spawn and lowered by kill events; maxEnemyNumber keeps the
/// level's peak as the base for completionPercent.
/// </summary>
public int enemyNumbers;
int maxEnemyNumber= 0;
public bool finalLevel= false;

public bool spawnBreak= false;
public Transform[] safetySpawns;
int originalLevel;

public TileFadeOut levelChange;

public storeTrigger store;
bool levelHijacked;

public Transform firstStoreSpawn;
public Transform firstStoreTarg;

public Transform trapStoreTarg;

public static int currentLevelNumber;
/// <summary>
/// While false, minions on boss levels spawn at MinSpawner points instead of regular spawners.
/// </summary>
public static bool okToEngage;

/// <summary>
/// Set by the first empty SafetyCount check; a second empty check forces a level advance.
/// </summary>
bool zeroEnemies= false;

/// <summary>
/// PauseSpawn loops while this is true; HandlesoftRes clears it.
/// </summary>
bool waitingOnDeath= false;
/// <summary>
/// Makes the next StartSpawnLevel skip the level label update once, so a resumed level is not
/// announced again.
/// </summary>
bool restarting= false;

/// <summary>
/// Prevents a second store character within one level; cleared when a level ends and on reset.
/// </summary>
bool storeSpawned= false;

/// <summary>
/// Inspector level captured in Awake; the first StartSpawnLevel jumps to it once when it is
/// nonzero.
/// </summary>
int editorLevel= 0;

public Transform bossChest;

/// <summary>
/// True while WaitForNextLevel runs, so SafetyCount does not force a skip while the level is
/// legitimately waiting.
/// </summary>
bool inLevelChangeFunc= false;

/// <summary>
/// Stops every coroutine, including spawners, timers and SafetyCount, and then waits for the death
/// to resolve before replaying the same levelNumber.
/// </summary>
void PauseSpawning()
{
StopAllCoroutines();
waitingOnDeath= true;
StartCoroutine("PauseSpawn");
}

IEnumerator PauseSpawn()
{
DLog.Log("Starting wait loop");

while (waitingOnDeath)
{
yield return null;
}

DLog.Log("Ending wait loop");

// Set so the restarted level keeps its existing label.
restarting= true;
StartSpawnLevel();
}

/// <summary>
/// Stopping by name works because PauseSpawning starts PauseSpawn by its string name.
/// </summary>
public void StopPause()
{
StopCoroutine("PauseSpawn");
}

void Awake()
{
// Captured in Awake, before Start copies levelNumber into originalLevel.
editorLevel= levelNumber;
}

void OnEnable()
{
// Each subscription is mirrored in OnDisable so a disabled spawner receives no events.
GameEvents.monsterKilled += HandleMonsterKilled;
GameEvents.levelChangeTo += HandleLevelChange;
GameEvents.bossKillEvent += HandleBossKilled;
GameEvents.playerDead += HandlePlayerDied;
GameEvents.gameReset += StopAndReset;
GameEvents.deathEvent += HandledeathEvent;
GameEvents.softRes += HandlesoftRes;
}

void OnDisable()
{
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
	// In endless mode a death does not pause spawning.
	if (!AppOptions.endless)
	{
		PauseSpawning();
	}
}

void HandlesoftRes()
{
	if (!AppOptions.endless)
	{
		waitingOnDeath= false;
	}
}

void Start () {
zeroEnemies= false;
okToEngage= true;

// Kept so StopAndReset and CleanUp can return to the starting level.
originalLevel= levelNumber;
DLog.Log("Original level number in start: "+originalLevel);
// Play starts in the forest area arrays until a level-change event selects others.
spawners= forestSpawners;
storeSpawnerStarts= forestStoreStarts;
storeSpawnerEnds= forestStoreEnds;
}

void HandlePlayerDied()
{
	if (!AppOptions.endless)
	{
	DLog.Log("Dead Player in spawner detected");
	enableSpawning= false;
	}
}

/// <summary>
/// Entry point for spawning; the test modes bypass the level list entirely.
/// </summary>
public void Spawn()
{
if (enableSpawning)
{
if (bTestingEnemy || bTestingCycle)
{
	StartCoroutine(TestEnemySpawn());
}
else
{
	// SafetyCount runs alongside the level as a watchdog against a wave that spawns nothing.
	StartCoroutine(SafetyCount());
	StartSpawnLevel();
}
}
}


public void StartSpawnLevel()
{
// levelHijacked stays true, so the inspector override is applied only once per component.
if (editorLevel!=0 && !levelHijacked)
{
levelNumber= editorLevel;
levelHijacked= true;
}

if (spawnBreak || !enableSpawning)
return;

// Once levelNumber passes the end of levelObjs, the method only logs and no further waves start.
if (levelNumber<levelObjs.Count)
{
if (levelObjs[levelNumber].finalLevel)
{
MasterAudio.FadeAllPlaylistsToVolume(0f,1f);
finalLevel= true;
}
// Store levels skip the wave timers and run SpawnStore alone.
if (levelObjs[levelNumber].storeSpawn)
{
DLog.Log("1Level up: "+levelObjs[levelNumber].objName+" LVL#: "+levelNumber+"Is Swarm? "+levelObjs[levelNumber].swarmLevel);
levelLabel.UpdateLevel(levelNumber+1,levelObjs[levelNumber].swarmLevel,true);
StartCoroutine("SpawnStore",levelObjs[levelNumber]);
}
else
{
// A fresh IndividualTimer is started per level because StopWaveAndStartNew stops the previous one
// along with every other coroutine.
StartCoroutine(IndividualTimer());
if (levelObjs[levelNumber].waitForPercent)
{
	bWaitingForPercent= true;
}
else
{
	bWaitingForPercent= false;
}
StartCoroutine("WaveSpawner",levelObjs[levelNumber]);
// Setting levelTimer after WaveSpawner starts is still in time, because each SpawnEnemies first
// yields on its start delay before reading levelTimer.
levelTimer= levelObjs[levelNumber].totalWaveTimeSecs;
StartCoroutine(Timer());
DLog.Log("2Level up: "+levelObjs[levelNumber].objName+" LVL#: "+levelNumber+"Is Swarm? "+levelObjs[levelNumber].swarmLevel);

if (!restarting)
levelLabel.UpdateLevel(levelNumber+1,levelObjs[levelNumber].swarmLevel,!levelObjs[levelNumber].changeLevelAfter);
else
restarting= false;
}
// Static copy so other code can read the current level without a reference to the spawner.
currentLevelNumber= levelNumber;
}
else
{
DLog.Log("End of waves");
}
}

public void StopWaveAndStartNew()
{

storeSpawned= false; 

DLog.Log("StopWaveAndStartNew()");

// Ends every running coroutine on this component, including Timer, IndividualTimer and
// SafetyCount, before the next level starts its own.
StopAllCoroutines();


// A repeatLevel entry keeps the same index and replays itself.
if (!levelObjs[levelNumber].repeatLevel)
levelNumber++;

// The bounds check runs first so the boss flag is never read past the end of the list.
if (levelNumber<levelObjs.Count && levelObjs[levelNumber].isBossLevel)
{
DLog.Log("Is boss level",Color.red);
// Before a boss level, each Enemy-tagged object takes 10 damage through Damage when present,
// otherwise through AttackableMod.
GameObject[] enemyGos= GameObject.FindGameObjectsWithTag("Enemy");
for(int i= 0;i<enemyGos.Length;i++)
{
Damage dScript= enemyGos[i].GetComponent<Damage>();

if (dScript!=null)
{
enemyGos[i].GetComponent<Damage>().ReceiveDamage(10,false);
}
else
{
AttackableMod attack= enemyGos[i].GetComponent<AttackableMod>();
if (attack!=null)
attack.ExternalDamage(10,transform.position,false);
else
{
attack= GetComponentInChildren<AttackableMod>();
if (attack!=null)
attack.ExternalDamage(10,transform.position,false);
}
}
}
}

// The peak resets so the next level's percentage is measured only against its own spawns;
// enemyNumbers carries over.
maxEnemyNumber= 0;

if (enableSpawning)
{
StartSpawnLevel();
}
}

/// <summary>
/// Starts one SpawnEnemies per enemy type, one frame apart; the SpawnLevel lists are parallel and
/// indexed by that type.
/// </summary>
IEnumerator WaveSpawner(SpawnLevel obj)
{
for (int i=0;i<obj.enemyList.Count;i++)
{
StartCoroutine(SpawnEnemies(obj,i));
yield return null;
}
}

IEnumerator SpawnStore(SpawnLevel obj)
{

// Store levels reuse the first enemy delay as the wait before the store character appears.
yield return new WaitForSeconds(obj.enemyDelayTimes[0]);

if (levelObjs[levelNumber].firstStore)
{
DLog.Log("Spawning first store guy");
if (!storeSpawned)
{
	storeSpawned= true;
	Transform storeGuy= PoolBoss.SpawnInPool(obj.enemyList[0].transform,firstStoreSpawn.position,Quaternion.identity);
	storeGuy.GetComponent<TargetMod>().target= firstStoreTarg;
	store= storeGuy.gameObject.GetComponent<storeTrigger>();
}
}
else if (levelObjs[levelNumber].trapsStore)
{
// Until TrapsScenePlayed is stored, the trap store character goes to trapStoreTarg; after that, a
// normal store character appears, TrapPoint1 traps are enabled, and the level advances after 3
// seconds.
if (!SPrefs.HasKey("TrapsScenePlayed"))
{
DLog.Log("Spawning traps store guy");
Transform storeGuy= PoolBoss.SpawnInPool(obj.enemyList[0].transform,firstStoreSpawn.position,Quaternion.identity);
storeGuy.GetComponent<TargetMod>().target= trapStoreTarg;
store= storeGuy.gameObject.GetComponent<storeTrigger>();
}
else
{
	DLog.Log("Spawning normal store guy instead of traps guy");
	storeSpawned= true;
	Transform storeGuy= PoolBoss.SpawnInPool(obj.enemyList[0].transform,storeSpawnerStarts[Random.Range(0,storeSpawnerStarts.Length)].position,Quaternion.identity);
	storeGuy.GetComponent<TargetMod>().target= storeSpawnerEnds[Random.Range(0,storeSpawnerEnds.Length)];
	store= storeGuy.gameObject.GetComponent<storeTrigger>();
	StartCoroutine(TrapSpawner("TrapPoint1"));
	StartCoroutine(WaitAndMoveOn());
}
}
else
{

if (!storeSpawned)
{
storeSpawned= true;
Transform storeGuy= PoolBoss.SpawnInPool(obj.enemyList[0].transform,storeSpawnerStarts[Random.Range(0,storeSpawnerStarts.Length)].position,Quaternion.identity);
storeGuy.GetComponent<TargetMod>().target= storeSpawnerEnds[Random.Range(0,storeSpawnerEnds.Length)];
store= storeGuy.gameObject.GetComponent<storeTrigger>();
}
}

yield return new WaitForSeconds(obj.totalWaveTimeSecs);

// With requireKillAll set, the level waits until the store reports nextWave or no pooled instance
// of the store prefab remains.
if (levelObjs[levelNumber].requireKillAll)
{
while (!store.nextWave)
{
if (PoolBoss.PrefabSpawnedCount(obj.enemyList[0].transform)== 0)
break;
yield return null;
}
}

StopWaveAndStartNew();
}

IEnumerator WaitAndMoveOn()
{
yield return new WaitForSeconds(3.0f);

StopWaveAndStartNew();
}

/// <summary>
/// Spawns one enemy type repeatedly until its own time budget or the level timer runs out.
/// </summary>
IEnumerator SpawnEnemies(SpawnLevel obj, int index)
{

if (spawnBreak)
yield break;

float timerHolder= globalTimer;

float waveTimer= obj.endMonsterAfter[index];



// Each enemy type's coroutine triggers the level's trap group, so a level with several types runs
// TrapSpawner once per type.
if (obj.trapToEnable!= string.Empty)
{
StartCoroutine(TrapSpawner(obj.trapToEnable));
}

// An endMonsterAfter of 0 means effectively unlimited, and the type is then bounded only by
// levelTimer.
if (waveTimer== 0)
waveTimer= 99999f;

// The start delay is jittered by up to half the inter-spawn delay: a delay of 4 with an interval
// of 2 gives a wait of 3 to 5 seconds.
int rand= Random.Range(0,2);
if (rand==0)
yield return new WaitForSeconds(obj.enemyDelayTimes[index]+Random.Range(0f,obj.interSpawnDelays[index]/2f));
else
yield return new WaitForSeconds(obj.enemyDelayTimes[index]-Random.Range(0f,obj.interSpawnDelays[index]/2f));


while (waveTimer>= 0)
{
if (levelTimer<= 0f)
{
DLog.Log("Breaking based on level timer - "+obj.objName+" "+obj.enemyList[index].name);
yield break;
}	
// Subtracts the globalTimer time elapsed since the last pass; a 10-second budget with 3-second
// gaps lasts about four passes.
waveTimer -= globalTimer-timerHolder;
timerHolder= globalTimer;

// Spawns only while the pooled count of this prefab is under maxEnemies for the type; otherwise
// the pass just waits for the next interval.
if (PoolBoss.PrefabSpawnedCount(obj.enemyList[index].transform)< obj.maxEnemies[index])
{
Transform newEnemy= null;

// The isStoreGuy list may be empty; store characters leave newEnemy null, so they never count
// toward enemyNumbers.
if (obj.isStoreGuy.Count>0 && obj.isStoreGuy[index])
{
Transform storeGuy= PoolBoss.SpawnInPool(obj.enemyList[index].transform,storeSpawnerStarts[Random.Range(0,storeSpawnerStarts.Length)].position,Quaternion.identity);
storeGuy.GetComponent<TargetMod>().target= storeSpawnerEnds[Random.Range(0,storeSpawnerEnds.Length)];
store= storeGuy.gameObject.GetComponent<storeTrigger>();
}
else if (obj.spawnNearBoss)
{
// On spawnNearBoss levels, index 0 is placed near the player and recorded as bossRef, and it also
// triggers collection of the minion spawn points.
if (index==0)
{
Vector3 newSpawnPoint= PickCloseSpawnPoint();

newEnemy= PoolBoss.SpawnInPool(obj.enemyList[index].transform,newSpawnPoint,Quaternion.identity);

bossRef= newEnemy;

GameObject[] spawncacheGos= GameObject.FindGameObjectsWithTag("MinSpawner");
bossMinSpawners= new Transform[spawncacheGos.Length];
int spawncacheIndex= 0;
foreach(GameObject go in spawncacheGos)
{
bossMinSpawners[spawncacheIndex]= go.transform;
spawncacheIndex++;
}
}
else
{
if (!okToEngage)
{
Vector3 newSpawnPoint= PickBossMinSpawnPoint();
DLog.Log("Spawning at minion point");
newEnemy= PoolBoss.SpawnInPool(obj.enemyList[index].transform,newSpawnPoint,Quaternion.identity);
}
else
{
Vector3 newSpawnPoint= PickSafeSpawnPoint(false);
newEnemy= PoolBoss.SpawnInPool(obj.enemyList[index].transform,newSpawnPoint,Quaternion.identity);
}
}
}
else if (obj.closeSpawns[index] && Random.Range(0f,1f)<obj.closeSpawnPercent/100)
{
Vector3 newSpawnPoint= Vector3.zero;
if (obj.midDistanceSpawn)
{
newSpawnPoint= PickMidSpawnPoint();
}
else
{
newSpawnPoint= PickCloseSpawnPoint();
}
newEnemy= PoolBoss.SpawnInPool(obj.enemyList[index].transform,newSpawnPoint,Quaternion.identity);
}
else //normal spawning
{
Vector3 newSpawnPoint= PickSafeSpawnPoint(obj.isGhost[index]);
newEnemy= PoolBoss.SpawnInPool(obj.enemyList[index].transform,newSpawnPoint,Quaternion.identity);
}

if (obj.isStoreGuy.Count== 0 || obj.isStoreGuy.Count>0 && !obj.isStoreGuy[index])
{
	if (newEnemy!= null)
	{
	DLog.Log("Increasing enemy number with: "+newEnemy.name);
	enemyNumbers++;
	}
}
// Tracks the level's peak live count, which the percentage check uses as its denominator.
if (maxEnemyNumber< enemyNumbers)
maxEnemyNumber= enemyNumbers;
}
// The interval between spawns is jittered by half of itself: an interval of 2 gives waits of 1 to
// 3 seconds.
rand= Random.Range(0,2);


if (rand==0)
yield return new WaitForSeconds(obj.interSpawnDelays[index]+Random.Range(0f,obj.interSpawnDelays[index]/2f));
else
yield return new WaitForSeconds(obj.interSpawnDelays[index]-Random.Range(0f,obj.interSpawnDelays[index]/2f));
}
DLog.Log("Timer over");
}

/// <summary>
/// A pooled tester probes random spawners until one is within closeSpawnDistance of the player and
/// unblocked; after 30 retries, the last candidate is returned regardless.
/// </summary>
Vector3 PickCloseSpawnPoint()
{
Vector3 playerPos= GameObject.FindGameObjectWithTag("Player").transform.position;
Vector3 spawnPoint= spawners[Random.Range(0,spawners.Length)].position;
Transform tester= PoolBoss.SpawnInPool(spawnTester,spawnPoint,Quaternion.identity);
PlayerSpawnTester testScript= tester.GetComponent<PlayerSpawnTester>();

int tries= 0;
while (Vector3.Distance(playerPos,spawnPoint)>closeSpawnDistance || testScript.blocked)
{
spawnPoint= spawners[Random.Range(0,spawners.Length)].position;
tester.position= spawnPoint;
tries++;
if (tries>= 30)
break;
}
return spawnPoint;
}

/// <summary>
/// Same probing as PickCloseSpawnPoint, but it accepts any spawner within midSpawnDistance of the
/// player.
/// </summary>
Vector3 PickMidSpawnPoint()
{
Vector3 playerPos= GameObject.FindGameObjectWithTag("Player").transform.position;
Vector3 spawnPoint= spawners[Random.Range(0,spawners.Length)].position;
Transform tester= PoolBoss.SpawnInPool(spawnTester,spawnPoint,Quaternion.identity);
PlayerSpawnTester testScript= tester.GetComponent<PlayerSpawnTester>();

int tries= 0;
while (Vector3.Distance(playerPos,spawnPoint)>midSpawnDistance || testScript.blocked)
{
spawnPoint= spawners[Random.Range(0,spawners.Length)].position;
tester.position= spawnPoint;
tries++;
if (tries>= 30)
break;
}
return spawnPoint;
}

/// <summary>
/// Checks blocking only; after 30 blocked retries, it falls back to PickSafeSpawnPoint.
/// </summary>
Vector3 PickBossMinSpawnPoint()
{
Vector3 spawnPoint= bossMinSpawners[Random.Range(0,bossMinSpawners.Length)].position;
Transform tester= PoolBoss.SpawnInPool(spawnTester,spawnPoint,Quaternion.identity);
PlayerSpawnTester testScript= tester.GetComponent<PlayerSpawnTester>();

int tries= 0;

while (testScript.blocked)
{
spawnPoint= bossMinSpawners[Random.Range(0,bossMinSpawners.Length)].position;
tester.position= spawnPoint;
if (testScript.blocked)
DLog.Log("Tester is blocked");
tries++;
if (tries>= 30)
{
spawnPoint= PickSafeSpawnPoint(false);
break;
}
}
return spawnPoint;
}

/// <summary>
/// Like PickCloseSpawnPoint but measured from bossRef, with a PickSafeSpawnPoint fallback after 30
/// retries.
/// </summary>
Vector3 PickCloseBossPoint()
{
Vector3 bossPos= bossRef.position;
Vector3 spawnPoint= spawners[Random.Range(0,spawners.Length)].position;
Transform tester= PoolBoss.SpawnInPool(spawnTester,spawnPoint,Quaternion.identity);
PlayerSpawnTester testScript= tester.GetComponent<PlayerSpawnTester>();

int tries= 0;
while (Vector3.Distance(bossPos,spawnPoint)>closeSpawnDistance || testScript.blocked)
{
spawnPoint= spawners[Random.Range(0,spawners.Length)].position;
tester.position= spawnPoint;
if (testScript.blocked)
DLog.Log("Tester is blocked");
tries++;
if (tries>= 30)
{
DLog.Log("Can't find safe point");
spawnPoint= PickSafeSpawnPoint(false);
break;
}
}

return spawnPoint;
}

/// <summary>
/// Ignores distance and only avoids blocked points, drawing from ghostSpawners for ghosts; after 30
/// retries, the last point is returned even if blocked.
/// </summary>
Vector3 PickSafeSpawnPoint(bool ghost)
{
Vector3 spawnPoint= spawners[Random.Range(0,spawners.Length)].position;

if (ghost)
spawnPoint= ghostSpawners[Random.Range(0,ghostSpawners.Length)].position;

Transform tester= PoolBoss.SpawnInPool(spawnTester,spawnPoint,Quaternion.identity);
PlayerSpawnTester testScript= tester.GetComponent<PlayerSpawnTester>();
int whileCount= 0;
while (testScript.blocked)
{
if (!ghost)
spawnPoint= spawners[Random.Range(0,spawners.Length)].position;
else
spawnPoint= ghostSpawners[Random.Range(0,ghostSpawners.Length)].position;

tester.position= spawnPoint;

if (testScript.blocked)
DLog.Log("Tester is blocked");

whileCount++;
if (whileCount>=30)
break;
}
return spawnPoint;
}

/// <summary>
/// Activates every child of the object tagged with the given name, 0.25 seconds apart, so four
/// traps appear at 0, 0.25, 0.5 and 0.75 seconds.
/// </summary>
IEnumerator TrapSpawner(string trapsObj)
{
DLog.Log("String: "+trapsObj);
Transform trapParent= GameObject.FindGameObjectWithTag(trapsObj).transform;

foreach(Transform child in trapParent)
{
child.gameObject.SetActive(true);
child.GetComponent<TrapTimeOut>().EnableTrap();

TrapBreakableScript trapScript= child.GetComponentInChildren<TrapBreakableScript>();
trapScript.Setup();

MasterAudio.PlaySound3DAtTransformAndForget(trapScript.spawnSound,null);
PoolBoss.SpawnInPool(spawnFX,child.position,Quaternion.identity);

yield return new WaitForSeconds(0.25f);
}
}

IEnumerator Timer()
{
// The loop exits just below zero, then hands off to WaitForNextLevel with bWaitingForKill set.
while (levelTimer>=0f)
{
levelTimer -= Time.deltaTime;
yield return null;
}
DLog.Log("Timer done");
bWaitingForKill= true;
StartCoroutine(WaitForNextLevel());
}

IEnumerator IndividualTimer()
{
while (true)
{
globalTimer+= Time.deltaTime;
yield return null;
}
}

/// <summary>
/// A kill reported with 9 does not lower the count; the percentage test compares the share already
/// killed with completionPercent.
/// </summary>
void HandleMonsterKilled(int num)
{
if (!Tutorial.inTutorial)
{
if (num!= 9)
enemyNumbers--;
if (bWaitingForPercent)
{
// With a peak of 20 and 5 left, the ratio is 0.25, so 75 is compared with completionPercent; at
// peak 0 and count 0, the ratio is NaN and the test fails.
float percent= (float)enemyNumbers/(float)maxEnemyNumber;
if (100f-percent*100 >= levelObjs[levelNumber].completionPercent)
{
bReadyToIncrement= true;
}
}
else if (bWaitingForKill)
{
bReadyToIncrement= true;
}
}
}

/// <summary>
/// Mirrors HandleMonsterKilled for boss kill events, including the exemption for 9.
/// </summary>
void HandleBossKilled(int num, Vector3 pos)
{
if (!Tutorial.inTutorial)
{
if  (num!=9)
{
DLog.Log("Decrementing enemies from boss");
enemyNumbers--;
}

if (bWaitingForPercent)
{
float percent= (float)enemyNumbers/(float)maxEnemyNumber;
DLog.Log("levelnumber: "+levelNumber+" LevelObjs name: "+levelObjs[levelNumber].name);
if (100f-percent*100 >= levelObjs[levelNumber].completionPercent)
{
bReadyToIncrement= true;
}
}
else if (bWaitingForKill)
{
bReadyToIncrement= true;
}
}
}

IEnumerator WaitForNextLevel()
{
inLevelChangeFunc= true;
DLog.Log("Waiting for next level! Change? "+levelObjs[levelNumber].changeLevelAfter);

// Level-change entries wait for a zero count, then for the boss chest to break, then the banner,
// pause and scene change.
if (levelObjs[levelNumber].changeLevelAfter)
{

DLog.Log("level change and waiting to kill enemies");
while (enemyNumbers>0)
{
yield return null;
}
DLog.Log("No more enemies to kill");

if (bossChest!= null)
{
BreakableScript bs= bossChest.gameObject.GetComponent<BreakableScript>();
// A missing BreakableScript ends the wait immediately; otherwise the wait lasts until health drops
// to 0 or below.
while (bs != null && bs.health > 0)
	yield return null;

bossChest= null;
yield return new WaitForSeconds(1.0f);
}

yield return StartCoroutine(levelChange.LevelBanner());

DLog.Log("Changing level");
if (!levelObjs[levelNumber].skipLevelPause)
yield return new WaitForSeconds(changeLevelTime);

levelChange.ChangeLevelTo(levelObjs[levelNumber].levelKey);
while (!bLevelChanged)
{
yield return null;
}
}
else
{

// Without requireKillAll, the level advances on the kill flag or a zero count; with it, only at
// zero.
if (!levelObjs[levelNumber].requireKillAll)
{
DLog.Log("Not waiting for kill all?");
while (!bReadyToIncrement && enemyNumbers>0)
	yield return null;
DLog.Log("Ok to increment");
}
else//level don't change, just wait for kill all)
{
DLog.Log("Requiring kill all");
while (enemyNumbers>0)
yield return null;
}
}

DLog.Log("Changing level by bottom of Wait for next level");

// Flags are cleared before advancing so the next level starts with no leftover readiness.
bLevelChanged= false;
bWaitingForKill= false;
bReadyToIncrement= false;
inLevelChangeFunc= false;

StopWaveAndStartNew();

}

/// <summary>
/// In the single-enemy mode, enemyToTest spawns testEnemyEndAfter times; in cycle mode,
/// enemiesCycle is walked forever, wrapping to 0, with the listed indexes spawning at ghost points.
/// </summary>
IEnumerator TestEnemySpawn()
{
if (!bTestingCycle)
{
for (int i=0;i<testEnemyEndAfter;i++)
{
DLog.Log("Spawning test enemy instance");
if (!bTestingGhost)
PoolBoss.SpawnInPool(enemyToTest,trapSpawner.position,Quaternion.identity);
else
{
levelTimer= 60f;
PoolBoss.SpawnInPool(enemyToTest,ghostSpawners[Random.Range(0,ghostSpawners.Length)].position,Quaternion.identity);
}

// With testKillAndRespawn, the next spawn waits until no pooled instance of the tested prefab
// remains.
if (testKillAndRespawn)
yield return StartCoroutine(WaitForTestDeath());
else
yield return new WaitForSeconds(testEnemySpawnDelay);

}
}
else
{
DLog.Log("Spawning test enemy cycle");
while (true)
{
if (testIndexToStart!=15 && testIndexToStart!=16 && testIndexToStart!=17)
PoolBoss.SpawnInPool(enemiesCycle[testIndexToStart],trapSpawner.position,Quaternion.identity);
else
{
levelTimer= 60f;
PoolBoss.SpawnInPool(enemiesCycle[testIndexToStart],ghostSpawners[Random.Range(0,ghostSpawners.Length)].position,Quaternion.identity);
}

if (testKillAndRespawn)
yield return StartCoroutine(WaitForTestCycleDeath());
else
yield return new WaitForSeconds(testEnemySpawnDelay);

testIndexToStart++;
if (testIndexToStart== enemiesCycle.Length)
testIndexToStart= 0;
}
}
}

IEnumerator WaitForTestDeath()
{
while (PoolBoss.PrefabSpawnedCount(enemyToTest) > 0)
{
	yield return null;
}
}

IEnumerator WaitForTestCycleDeath()
{
while (PoolBoss.PrefabSpawnedCount(enemiesCycle[testIndexToStart]) > 0)
yield return null;
}

/// <summary>
/// Ids 0 to 3 select the forest, town, dungeon or throne arrays; any other id leaves the current
/// arrays in place.
/// </summary>
void HandleLevelChange(int id)
{
switch (id)
{
case 0:

spawners= forestSpawners;
storeSpawnerEnds= forestStoreEnds;
storeSpawnerStarts= forestStoreStarts;
break;
case 1:
spawners= townSpawners;
storeSpawnerEnds= townStoreEnds;
storeSpawnerStarts= townStoreStarts;
break;
case 2:
spawners= dungeonSpawners;
storeSpawnerEnds= dungeonStoreEnds;
storeSpawnerStarts= dungeonStoreStarts;
break;
case 3:
spawners= throneSpawners;
storeSpawnerEnds= throneStoreEnds;
storeSpawnerStarts= throneStoreStarts;
break;
}
}

/// <summary>
/// Sets spawnBreak and clears enableSpawning so no further level or spawn loop starts, then
/// despawns Enemy-tagged objects and restores the starting level.
/// </summary>
public void CleanUp()
{
DLog.LogWarning("Clean up called?");
spawnBreak= true;
enableSpawning= false;
GameObject[] enemies= GameObject.FindGameObjectsWithTag("Enemy");
foreach(GameObject go in enemies)
{
PoolBoss.Despawn(go.transform);
}
enemyNumbers = 0;
levelNumber= originalLevel;
}

/// <summary>
/// While in game, two consecutive empty checks outside WaitForNextLevel force the next level: with
/// safetyWait 5, empty at 5 and 10 seconds advances at 10. Because StopWaveAndStartNew stops all
/// coroutines, this watchdog ends once it forces an advance.
/// </summary>
IEnumerator SafetyCount()
{

while (GameplayManager.inGame)
{
yield return new WaitForSeconds(safetyWait);

GameObject[] enemies= GameObject.FindGameObjectsWithTag("Enemy");

if (zeroEnemies && !inLevelChangeFunc)
{
if (enemies.Length==0)
{
DLog.LogError("Zero enemies for too long");
StopWaveAndStartNew();
}
else
{
zeroEnemies= false;
}
}
else if (!zeroEnemies)
{
if (enemies.Length==0)
zeroEnemies= true;
}
}
}

/// <summary>
/// Stops everything and returns to originalLevel with the forest arrays, pooled objects despawned,
/// traps deactivated and the count zeroed; Spawn must be called again to restart.
/// </summary>
public void StopAndReset()
{

storeSpawned= false;

bWaitingForPercent= false;
bWaitingForKill= false;

DLog.Log("Enemy Spawner resetting");

StopAllCoroutines();
zeroEnemies= false;

okToEngage= true;
levelNumber= originalLevel;
DLog.Log("Original level number: "+originalLevel);
spawners= forestSpawners;
storeSpawnerStarts= forestStoreStarts;
storeSpawnerEnds= forestStoreEnds;
DLog.Log("Despawning all prefabs");
PoolBoss.DespawnAllPrefabs();

GameObject[] traps= GameObject.FindGameObjectsWithTag("Trap");
foreach(GameObject go in traps)
{
go.SetActive(false);
}

enemyNumbers= 0;
DLog.Log("3Level number: "+levelNumber);
levelLabel.UpdateLevel(levelNumber+1,levelObjs[levelNumber].swarmLevel,!levelObjs[levelNumber].changeLevelAfter);
}

}
