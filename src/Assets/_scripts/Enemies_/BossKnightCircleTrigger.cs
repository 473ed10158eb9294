/*
 * A trigger that breaks any Breakable it touches with 100 damage, setting its enemyDeath flag
 * first.
 */
using UnityEngine;

public class BossKnightCircleTrigger : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.transform.tag == "Breakable")
        {
            coll.gameObject.GetComponent<BreakableScript>().enemyDeath = true;
            coll.gameObject.GetComponent<BreakableScript>().Damage(coll.transform.position, 100);
        }
    }
}
