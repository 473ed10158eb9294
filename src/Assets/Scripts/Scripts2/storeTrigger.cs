/*
 * Opens the store when the player enters this trigger, provided no store is open, it is not the
 * tutorial and the player is alive. It marks the shopkeeper visited and disables the trigger so it
 * fires once per spawn. Control scheme 3 is paused for half a second, then nextWave is set.
 */
using UnityEngine;
using System.Collections;

public class storeTrigger : MonoBehaviour {

	public GameplayManager gm;

    public OldManStore oms;
    public OldManStoreTraps omTraps;

    public CircleCollider2D trigger;

    internal bool nextWave = false;

    public bool trapStore;
    public bool tutorial;

    void OnSpawned()
    {
        nextWave = false;

        // Only non-trap stores re-enable the trigger on spawn.
        if (!trapStore) { 
            trigger.enabled = true;
        }

        GameObject go = GameObject.FindGameObjectWithTag("Scripts2");
        gm = go.GetComponent<GameplayManager>();
        uiCop = go.GetComponent<UIIndicatorCop>();

    }


    void OnTriggerEnter2D(Collider2D coll)
    {

        
        if (coll.transform.tag == "Player" && !StoreScript.storeActive && !tutorial && !PlayerHealth.playerIsDead)
        {
            uiCop.DisablePointers();

            trigger.enabled = false;

            if (!trapStore)
            {
                oms.bStoreVisited = true;
                oms.IndicatorOff();
            }
            else {
                omTraps.bStoreVisited = true;
            }


            //disable controls in store
            if (AppOptions.controls == 3) {
               // Control scheme 3 is switched off while the store opens and restored in
               // WaitForDisable.
               gm.DisableControls();
            }


            gm.storeScript.StoreEnable();
            StartCoroutine(WaitForDisable());
            
        }
    }

    private UIIndicatorCop uiCop;

    IEnumerator WaitForDisable()
    {
        yield return new WaitForSeconds(0.5f);
        if (AppOptions.controls == 3) {
            gm.EnableControls();
        }
        nextWave = true;
    }
}
