/*
 * Slides the spike back and forth forever. After a 1-second wait it moves from its local position
 * at enable time to the local origin over 1 second, pauses 0.25 seconds, then returns over 2
 * seconds. A player collision deals 2 damage and pushes the player away by spikeForce, at most
 * once per delayTimer seconds.
 */
using UnityEngine;

using System.Collections;

public class SpikeTrap : MonoBehaviour {

	private bool coroutineSwitch;
	
	private Vector3 homePos;
	private Vector3 target;
	
	private float delay;
	public float delayTimer = 1f;

	public float spikeForce = 500f;

	void Start () {
	
	}
	
	void OnEnable() {
	
		coroutineSwitch = true;

		homePos = transform.localPosition;
		target = new Vector3(0f, 0f, 0f);

	}
	
	void Update () {

		delay += Time.deltaTime;

		// OnEnable sets coroutineSwitch, so the movement coroutine starts on the first Update
		// after each enable.
		if(coroutineSwitch){

			coroutineSwitch = false;

			StartCoroutine(SpikeTrapMove(1f));
		}

	}

	IEnumerator SpikeTrapMove(float time) {

		while (true) {

			float i = 0.0f;
			float rate = 1.0f / time;

			yield return new WaitForSeconds(1f);
		
			while (i < 1.0f) {
			
				i += Time.deltaTime * rate;
			
				transform.localPosition = Vector3.Lerp(homePos, target, i);
			
				yield return null;
			
			}

			yield return new WaitForSeconds(.25f);

			// The return takes twice as long: with time = 1, rate is 0.5 per second, so i reaches
			// 1 after about 2 seconds.
			float returnTime = time*2;
		
			rate = 1.0f/returnTime;
			i=0;
		
			while (i < 1.0f) {
			
				i += Time.deltaTime * rate;
			
				transform.localPosition = Vector3.Lerp(target, homePos, i);
			
				yield return null;
			
			}

			yield return null;
		}
	
	}

	void OnCollisionEnter2D (Collision2D coll) {

		if(coll.contacts[0].collider.tag == "Player" && delay > delayTimer){
			DLog.Log ("Hit the player!!");

			delay = 0;

			Vector3 v = transform.position - coll.contacts[0].collider.transform.position;

			coll.contacts[0].collider.gameObject.GetComponent<HealthScript>().Damage(2);

			if(coll.contacts[0].collider.gameObject.GetComponent<Rigidbody2D>() != null){

				coll.contacts[0].collider.gameObject.GetComponent<Rigidbody2D>().AddForce(-v.normalized * spikeForce);
			}
		}
	}
}
