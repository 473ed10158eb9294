/*
 * Holds the settings for one spawn wave as a ScriptableObject asset, so the values live in an
 * editable asset rather than in code. It has no behavior of its own.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpawnLevel : ScriptableObject{
	public string objName = "Level 1 Wave";
	public int levelNumber;
	public int initialWaveDelay;
	public int totalWaveTimeSecs = 60;

	/// <summary>
	/// Per-enemy settings are kept in separate lists rather than one list of records; this class
	/// does not check that their lengths match.
	/// </summary>
	public List<GameObject> enemyList;
	public List<float> enemyDelayTimes;
	public List<int> maxEnemies;
	public List<float> interSpawnDelays;
	public List<int> endMonsterAfter;
	public List<bool> closeSpawns;
	public List<bool> isGhost;
	public List<bool> isStoreGuy;
	public string trapToEnable;
	public bool requireKillAll = false;
	public bool storeSpawn = false;
	public bool firstStore = false;
	public bool trapsStore = false;
	public bool changeLevelAfter = false;
	public bool waitForPercent = false;
	public bool swarmLevel = false;
	public bool skipLevelPause = false;
	public bool spawnNearBoss = false;
	public bool finalLevel = false;
	public int closeSpawnPercent = 50;
	public int completionPercent = 0;
	public int levelKey;
	public bool repeatLevel = false;
	public bool midDistanceSpawn = false;
	public bool isBossLevel = false;

}
