/*
 * Deals 2 damage to the player on trigger contact, records the hit and nameKey on PlayerHealth,
 * and pushes the player away from the flame by fireForce. A timer that rises every frame limits
 * hits to one per delayTimer seconds.
 */
using UnityEngine;

public class FlameTrigger : MonoBehaviour {

	private float delay;
	public int nameKey;

	public float fireForce = 500f;

	public float delayTimer = 1f;

	void Update () {

		delay += Time.deltaTime;

	}

	void OnTriggerEnter2D (Collider2D coll) {

		if(coll.transform.tag == "Player" && delay > delayTimer){

			delay = 0;

			Vector3 v = transform.position - coll.transform.position;

			coll.gameObject.GetComponent<HealthScript>().Damage(2);
			coll.gameObject.GetComponent<PlayerHealth>().hit = true;
			coll.gameObject.GetComponent<PlayerHealth>().projectileHit = true;
			coll.gameObject.GetComponent<PlayerHealth>().killNameKey = nameKey;

			if(coll.gameObject.GetComponent<Rigidbody2D>() != null){

				coll.gameObject.GetComponent<Rigidbody2D>().AddForce(-v.normalized * fireForce);

			}

		}

	}
}
