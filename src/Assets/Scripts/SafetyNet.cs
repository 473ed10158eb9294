/*
 * A trigger volume that catches things that left the play area: during gameplay the player is
 * moved back to the origin, and an enemy not on layer 21 is despawned and counted through
 * MonsterKill(0).
 */
using UnityEngine;

public class SafetyNet : MonoBehaviour {

    public GameEvents events;
	void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.transform.tag == "Player" && GameplayManager.inGame)
        {
            coll.transform.position = Vector2.zero;
            
        }
        else if(coll.transform.tag == "Enemy" && coll.gameObject.layer != 21)
        {
            DLog.Log("Despawning enemy despawntest");
            PoolBoss.Despawn(coll.transform);
            // Reports the removal as a kill with 0, so counts based on kills stay in step with
            // enemies that fall out.
            events.MonsterKill(0);
        }
    }
}
