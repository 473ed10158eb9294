/*
 * Each frame this checks a BreakableScript. On the first frame its death flag is set, it spawns
 * one random item from spawnItems, placed under a newly spawned anchor at the chest's position.
 */
using UnityEngine;

public class ChestScript : MonoBehaviour {

    public BreakableScript bs;

    public Transform[] spawnItems;

    bool deathChecked = false;

    // Anchor to be parent of spawned items.
    public Transform anchor;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!deathChecked && bs.death == true)
        {
            deathChecked = true;
            // The integer Range excludes its max, so with three items random is 0, 1 or 2;
            // spawnItems must hold at least one entry.
            int random = UnityEngine.Random.Range(0, spawnItems.Length);
            DLog.Log("Random: " + random + " " + spawnItems[random]);
            Transform spawn = PoolBoss.SpawnInPool(spawnItems[random],transform.position, Quaternion.identity);
            Transform spawnAnchor = PoolBoss.SpawnInPool(anchor, transform.position, Quaternion.identity);
            spawn.transform.parent = spawnAnchor.GetChild(0);
            spawn.localPosition = new Vector3(0, 0, 0);
        }
    }
}
