/*
 * When a collider tagged Player enters this trigger, it deals 3 damage through the collider's
 * HealthScript. If the collider has a Rigidbody2D, it is also pushed away from the bomb by
 * explosionForce.
 */
using UnityEngine;

public class BombTrigger : MonoBehaviour {

    public float explosionForce;

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.transform.tag == "Player")
        {
            Vector3 dist = transform.position - coll.transform.position;
            coll.gameObject.GetComponent<HealthScript>().Damage(3);
            Rigidbody2D rb = coll.gameObject.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.AddForce(-dist.normalized * explosionForce);
            }
        }
    }
}
