/*
 * Damages and knocks back the player once per enable, recording nameKey as the kill name key.
 * Breakables take 10 damage on every entry.
 */
using UnityEngine;

public class aoeExplosion : MonoBehaviour {

    public int nameKey;

    public int explosionForce = 1500;
    public int projectileDamage = 1;

    public bool hitOnce;

    void OnEnable()
    {
        hitOnce = false;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.transform.tag == "Player" && !hitOnce)
        {
            hitOnce = true;
            Vector3 dist = transform.position - coll.transform.position;

            // While the player is blocking or invulnerable, they take no damage but are still
            // pushed.
            if (!PlayerControl.blockButton && !PowerUpManager.isInvulnerable)
            {
                coll.gameObject.GetComponent<HealthScript>().Damage(projectileDamage);
                PlayerHealth ph = coll.gameObject.GetComponent<PlayerHealth>();
                ph.hit = true;
                ph.projectileHit = true;
                ph.killNameKey = nameKey;
            }

            Rigidbody2D rb = coll.gameObject.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // The force points from the explosion to the player: with the explosion at (0,0)
                // and the player at (3,4), the push is (0.6, 0.8) × 1500 = (900, 1200).
                rb.AddForce(-dist.normalized * explosionForce);
            }
        }
        else if (coll.transform.tag == "Breakable")
        {
            coll.gameObject.GetComponent<BreakableScript>().Damage(transform.position, 10);
        }
    }
}
