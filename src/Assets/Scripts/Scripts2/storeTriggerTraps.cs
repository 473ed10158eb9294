/*
 * Trap-shop version of the store trigger. When the player enters and no store is open, it marks
 * OldManStoreTraps visited, opens the store, hides the stick for control scheme 3 for half a
 * second, then sets nextWave.
 */
using UnityEngine;
using System.Collections;

public class storeTriggerTraps : MonoBehaviour {

	public GameplayManager gm;
    public OldManStoreTraps oms;
    public CircleCollider2D trigger;

    public bool nextWave;

    void OnSpawned()
    {
        nextWave = false;
        // Re-enabled on every spawn, so a pooled trigger can fire again.
        trigger.enabled = true;

        gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>(); ;

    }


    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.transform.tag == "Player" && !StoreScript.storeActive)
        {
            trigger.enabled = false;
            oms.bStoreVisited = true;

            //disable controls in store
            if (AppOptions.controls == 3)
            {
                gm.stick.SetActive(false);
            }

            gm.storeScript.StoreEnable();
            StartCoroutine(WaitForDisable());

        }
    }

    IEnumerator WaitForDisable()
    {
        yield return new WaitForSeconds(0.5f);
        if (AppOptions.controls == 3)
        {
            gm.stick.SetActive(true);           
        }
        nextWave = true;
    }
}
