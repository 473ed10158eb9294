/*
 * Only logs when a collider tagged Player enters the trigger; it deals no damage.
 */
using UnityEngine;

public class FireballDmgTrigger : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.tag == "Player")
            DLog.Log("Trigger enter");
    }
}
