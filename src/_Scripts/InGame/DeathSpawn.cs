/*
 * OnDeath asks the SpawnCop on the Scripts2-tagged object to drop an item here, unless spawnItem
 * is off or the tutorial is running.
 */
using UnityEngine;

public class DeathSpawn : MonoBehaviour {

    private SpawnCop sc;

    public bool isBreakable;
    public bool isBoss;
    public bool spawnItem = true;

    // Use this for initialization
    void Start()
    {
        sc = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<SpawnCop>();
    }
    public void OnDeath()
    {
        if (spawnItem && !global::Tutorial.inTutorial)
        {
            if (!isBoss)
            {
                // Breakables always drop; other non-boss deaths drop unless Range(0,4) returns 0,
                // a 3-in-4 chance.
                if (isBreakable || UnityEngine.Random.Range(0, 4) != 0)
                {
                    sc.SpawnItem(gameObject.transform, isBreakable);
                }
            }
            else
            {
                sc.SpawnItem(gameObject.transform, isBreakable, true);
            }
        }
    }
}
