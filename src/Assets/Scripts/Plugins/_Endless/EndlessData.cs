/*
 * Holds data only, as a Unity ScriptableObject asset whose public fields are serialized and set in
 * the inspector: enemy prefabs in numbered tiers plus a combined list, two integer arrays, bosses,
 * per-area trap name lists, a store prefab and an integer list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EndlessData : ScriptableObject {
	public GameObject enemyLvl0;
	public List<GameObject> enemyLvl1List;
	public List<GameObject> enemyLvl2List;
	public List<GameObject> enemyLvl3List;
	public List<GameObject> enemyLvl4List;
	public List<GameObject> enemyLvl5List;
	public List<GameObject> fullEnemyList;
	public int[] maxEnemies;
	public int[] totalEnemies;
	public List<GameObject> bossList;
	public List<string> forestTraps;
	public List<string> throneTraps;
	public List<string> dungeonTraps;
	public List<string> townTraps;
	public GameObject storeNPC;
	public List<int> level;
}
