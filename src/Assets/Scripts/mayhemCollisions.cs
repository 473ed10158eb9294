/*
 * A trigger that takes 5 health from any BreakableScript it touches; a SlimeAI only logs a
 * message.
 */
using UnityEngine;

public class mayhemCollisions : MonoBehaviour {

    void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.gameObject.GetComponent<BreakableScript>() != null)
        {
            DLog.Log("Applying damage");
            // Health is lowered directly; nothing here checks whether it falls to zero or below.
            coll.GetComponent<BreakableScript>().health -= 5;
            DLog.Log("" + coll.GetComponent<BreakableScript>().health);
        }
        else if(coll.gameObject.GetComponent<SlimeAI>() != null)
        {
            DLog.Log("here");
        }
    }
}
