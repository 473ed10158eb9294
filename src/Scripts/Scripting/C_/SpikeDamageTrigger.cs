/*
 * Deals 1 damage to the player on each trigger entry and marks the hit with this spike's nameKey
 * on PlayerHealth. If the player has a Rigidbody2D, it also pushes them away from the spike by
 * hitForce, with no cooldown.
 */
using UnityEngine;

public class SpikeDamageTrigger : MonoBehaviour {

	public float hitForce;
	public int nameKey;

	void OnTriggerEnter2D (Collider2D coll) {

		if(coll.transform.tag == "Player"){

			Vector3 v = transform.position - coll.transform.position;

			coll.gameObject.GetComponent<HealthScript>().Damage(1);
			coll.gameObject.GetComponent<PlayerHealth>().hit = true;
			coll.gameObject.GetComponent<PlayerHealth>().projectileHit = true;
			coll.gameObject.GetComponent<PlayerHealth>().killNameKey = nameKey;

			if(coll.gameObject.GetComponent<Rigidbody2D>() != null){

				coll.gameObject.GetComponent<Rigidbody2D>().AddForce(-v.normalized * hitForce);

			}

		}

	}

}
